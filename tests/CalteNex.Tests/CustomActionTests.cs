/*
 * Drives the custom actions through MsiHost.Program, which finds each action by name and runs it
 * against a Session built from "name=value" strings. Most tests pair a Prepare action, which
 * writes a batch or data file into the temp folder, with its executing action, which is often
 * called with no properties at all; the test then checks the file's content and that the file is
 * gone afterwards. Each test instance gets its own working folder and a random product string, so
 * AppData folders, registry keys and files from other runs do not collide. Tests that write to the
 * registry or the roaming profile delete what they created at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace CalteNex.Tests
{
    /// <summary>Runs the actions as the installer stand-in (MsiHost) does; the batches run through stubs/bin (cmd, netsh, reg.exe, REGEDIT.EXE).</summary>
    public class CustomActionTests : IDisposable
    {
        /// <summary>
        /// "cnt_" plus 32 hex digits, so the folder is unique per instance; the constructor creates
        /// it and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "cnt_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// "T" plus the first 8 hex digits, for example "T3f9a0c12", used as the product name in
        /// AppData and registry paths so no real product data is touched.
        /// </summary>
        private readonly string m_product = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public CustomActionTests()
        {
            Directory.CreateDirectory(m_dir);
            // The working directory is process-wide; Dispose moves it back to the temp path before
            // deleting, because Windows may refuse to delete a folder that is some process's
            // current directory.
            Environment.CurrentDirectory = m_dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(m_dir, true);
        }

        private static ActionResult Run(string action, out Session session, params string[] props)
        {
            // The key is the text before the first '=' and the value is everything after it, so
            // "INSTALLFOLDER=C:\a=b" gives INSTALLFOLDER and "C:\a=b"; a repeated key makes
            // ToDictionary throw.
            session = new Session(props.ToDictionary(p => p.Split('=')[0], p => p.Substring(p.IndexOf('=') + 1)));
            // The action is looked up by name in the assembly that holds CustomActions, and its
            // result is returned unchanged.
            return MsiHost.Program.Run(MsiHost.Program.FindAction(typeof(CustomActions).Assembly, action), session);
        }

        private static ActionResult Run(string action, params string[] props)
        {
            Session s;
            return Run(action, out s, props);
        }

        private static string TempFile(string name) { return Path.Combine(Path.GetTempPath(), name); }

        /// <summary>
        /// Per-user folder for this test's product under roaming application data; the year and
        /// language folders sit below it.
        /// </summary>
        private string UserData { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EVNOTEC", m_product); } }

        [Fact]
        public void UserDataIsSeededAndRemovedWhenTheUserAnswersNo()
        {
            // Source tree inside the install folder: both the language Support folder and the
            // shared Support folder end up under UserData\2024\en-US\Support, as the checks on
            // f.shx and ZALDELIX.CUIX show.
            string cache = Path.Combine(m_dir, "UserDataCache");
            Directory.CreateDirectory(Path.Combine(cache, "en-US", "Support"));
            File.WriteAllText(Path.Combine(cache, "en-US", "Support", "ZALDELIX.CUIX"), "<Cuix/>");
            Directory.CreateDirectory(Path.Combine(cache, "Support", "Fonts"));
            File.WriteAllText(Path.Combine(cache, "Support", "Fonts", "f.shx"), "font");
            // INSTALLFOLDER ends with a separator here, matching the form the other tests use for
            // paths built from it.
            var product = new[] { "ProductString=" + m_product, "ProductYearVersion=2024", "ProductLanguageString=en-US", "INSTALLFOLDER=" + m_dir + Path.DirectorySeparatorChar };

            Assert.Equal(ActionResult.Success, Run("ZwPrepareInitUserDataEx", product));
            // Called with no properties, so it can only act on what the prepare step left behind.
            Assert.Equal(ActionResult.Success, Run("ZwInitUserDataEx"));
            string font = Path.Combine(UserData, "2024", "en-US", "Support", "Fonts", "f.shx");
            Assert.Equal("font", File.ReadAllText(font));
            Assert.True(File.Exists(Path.Combine(UserData, "2024", "en-US", "Support", "ZALDELIX.CUIX")));

            // Answers the dialog whenever it shows, however slow the machine, until the action has ended.
            var ended = new ManualResetEventSlim();
            // Without this thread the modal keep-data dialog would block Run forever; it polls
            // every 50 ms and stops after one click or once the action has ended.
            var answer = new Thread(() =>
            {
                while (!ended.Wait(50))
                {
                    var form = Application.OpenForms.OfType<KeepUserDataForm>().FirstOrDefault();
                    // BeginInvoke runs the click on the form's own UI thread rather than on this
                    // polling thread.
                    if (form != null && form.Visible) { form.BeginInvoke(new Action(() => form.btnNo.PerformClick())); return; }
                }
            });
            answer.Start();
            // UILevel=5 (full UI) and REMOVE=ALL (complete uninstall) are added; finally sets the
            // event and joins, so the thread ends even if the assert fails.
            try { Assert.Equal(ActionResult.Success, Run("ZwRemoveUserDataEx", product.Concat(new[] { "UILevel=5", "REMOVE=ALL" }).ToArray())); }
            finally { ended.Set(); answer.Join(); }

            Assert.False(File.Exists(font));
            // The whole product folder is removed, not only the year folder below it.
            Assert.False(Directory.Exists(UserData));
        }

        [Fact]
        public void UserDataStaysWhenKeepUserDataIsYes()
        {
            Directory.CreateDirectory(Path.Combine(UserData, "2024", "en-US", "Recent"));
            // No answering thread is started here: with KEEPUSERDATA=Yes the folder is expected to
            // survive without any dialog being answered.
            Assert.Equal(ActionResult.Success, Run("ZwRemoveUserDataEx", "ProductString=" + m_product, "ProductYearVersion=2024",
                "ProductLanguageString=en-US", "INSTALLFOLDER=" + m_dir, "KEEPUSERDATA=Yes", "UILevel=5", "REMOVE=ALL"));
            Assert.True(Directory.Exists(Path.Combine(UserData, "2024", "en-US", "Recent")));
            // Cleans up the folder the test created, as the action was meant to leave it.
            Directory.Delete(UserData, true);
        }

        [Fact]
        public void FirewallBatchHasARulePerProtocolAndExeAndRunsOnce()
        {
            // A leftover batch from an earlier run would otherwise satisfy the checks below.
            File.Delete(TempFile("ZwAddFirewall.bat"));
            Assert.Equal(ActionResult.Success, Run("ZwPrepareAddFirewallEx", "ProductName=Zal", "VersionNT64=100", "INSTALLFOLDER=" + m_dir, "AddFireWallList=a.exe,b.exe"));
            string[] lines = File.ReadAllLines(TempFile("ZwAddFirewall.bat"));
            // Two programs times two protocols gives 4 lines; lines[3], the last one, is b.exe
            // with UDP, using the advfirewall syntax chosen when VersionNT64 is set.
            Assert.Equal(4, lines.Length);
            Assert.EndsWith("netsh advfirewall firewall add rule name=\"Zal(b.exe)\" dir=in program=\"" + m_dir + Path.DirectorySeparatorChar + "b.exe\" action=allow protocol=UDP", lines[3]);

            Assert.Equal(ActionResult.Success, Run("ZwAddFirewallEx"));
            Assert.False(File.Exists(TempFile("ZwAddFirewall.bat")));
        }

        [Fact]
        public void FirewallRemovalOnOldWindowsNamesTheProgram()
        {
            File.Delete(TempFile("ZwRemoveFirewall.bat"));
            // With no VersionNT64 the batch uses the older "netsh firewall delete allowedprogram"
            // form.
            Assert.Equal(ActionResult.Success, Run("ZwPrepareRemoveFirewallEx", "FireWallTitle=Zal", "INSTALLFOLDER=" + m_dir, "RemoveFireWallList=a.exe"));
            Assert.EndsWith("netsh firewall delete allowedprogram program=\"" + m_dir + Path.DirectorySeparatorChar + "a.exe\"", File.ReadAllText(TempFile("ZwRemoveFirewall.bat")).Trim());
            Assert.Equal(ActionResult.Success, Run("ZwRemoveFirewallEx"));
            Assert.False(File.Exists(TempFile("ZwRemoveFirewall.bat")));
        }

        /// <summary>reg.exe (stubs/bin) in a process of its own, as the batches use it: this process keeps no view of the key.</summary>
        private int Reg(params string[] args)
        {
            // Each argument is wrapped in quotes and joined with spaces; with UseShellExecute off,
            // reg.exe is found through PATH.
            var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("reg.exe", string.Join(" ", args.Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.WaitForExit();
            return p.ExitCode;
        }

        [Fact]
        public void CleaningDeletesTheProductsMachineKey()
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\EVNOTEC\" + m_product + @"\2024\en-US";
            File.WriteAllText(Path.Combine(m_dir, "k.reg"), "Windows Registry Editor Version 5.00\r\n\r\n[" + key + "]\r\n\"InstallPath\"=\"x\"\r\n");
            Assert.Equal(0, Reg("IMPORT", Path.Combine(m_dir, "k.reg")));
            Assert.Equal(ActionResult.Success, Run("ZwPrepareForCleaning", "ProductString=" + m_product, "ProductYearVersion=2024", "ProductLanguageString=en-US"));
            Assert.Equal(ActionResult.Success, Run("ZwCleaningForUninstall"));
            // reg.exe EXPORT exits with 1 when the key no longer exists, so 1 here means the
            // cleaning removed it.
            Assert.Equal(1, Reg("EXPORT", key, Path.Combine(m_dir, "out.reg")));
            // Removes the product's whole machine key, including any parent left behind by the
            // import.
            Reg("DELETE", @"HKEY_LOCAL_MACHINE\SOFTWARE\EVNOTEC\" + m_product, "/f");
        }

        [Fact]
        public void RegFilesAreImported()
        {
            File.Delete(TempFile("ZwImportRegFileFileName.bat"));
            File.WriteAllText(Path.Combine(m_dir, "a.reg"), "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\" + m_product + "]\r\n\"Imported\"=\"yes\"\r\n");
            Assert.Equal(ActionResult.Success, Run("ZwPrepareImportRegFileEx", "RegFileBasePath=" + m_dir, "RegFileList=a.reg"));
            Assert.Equal(ActionResult.Success, Run("ZwImportRegFileEx"));
            // Registry.GetValue returns the given default, null, when the key or value is missing,
            // so a failed import fails this assert.
            Assert.Equal("yes", Registry.GetValue(@"HKEY_CURRENT_USER\Software\" + m_product, "Imported", null));
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + m_product, false);
        }

        [Fact]
        public void ProductInstallersAreCalledFromTheInstallFolder()
        {
            // Copies the first match found in the PATH entries, split on ':'; First throws if no
            // entry holds the file.
            foreach (string name in new[] { "ZwLmInstallDriver.exe", "ZwEpsInstaller.exe" })
                File.Copy(Environment.GetEnvironmentVariable("PATH").Split(':').Select(d => Path.Combine(d, name)).First(File.Exists), Path.Combine(m_dir, name));
            Assert.Equal(ActionResult.Success, Run("ZwPrepareInstallFNPDriverEx", "INSTALLFOLDER=" + m_dir, "ProductString=Zal"));
            // Byte order mark and line endings are trimmed so only the single command line is
            // compared.
            Assert.Equal("\"" + m_dir + Path.DirectorySeparatorChar + "ZwLmInstallDriver.exe\" /Install \"Zal\"", File.ReadAllText(TempFile("ZwInstallFNPDriver.bat")).Trim('\uFEFF', '\r', '\n'));
            Assert.Equal(ActionResult.Success, Run("ZwInstallFNPDriverEx"));
            Assert.False(File.Exists(TempFile("ZwInstallFNPDriver.bat")));

            // The EPS printer batch takes its folder from TARGETDIR, not INSTALLFOLDER.
            Assert.Equal(ActionResult.Success, Run("ZwPrepareInstallEpsPrinterEx", "TARGETDIR=" + m_dir));
            Assert.Equal("\"" + m_dir + Path.DirectorySeparatorChar + "ZwEpsInstaller.exe\" install", File.ReadAllText(TempFile("ZwInstallEpsPrinter.bat")).Trim('\uFEFF', '\r', '\n'));
            Assert.Equal(ActionResult.Success, Run("ZwInstallEpsPrinterEx"));
            Assert.False(File.Exists(TempFile("ZwInstallEpsPrinter.bat")));
        }

        [Fact]
        public void AddRemoveRegistrationDropsTheDefaultProfileFile()
        {
            string profile = Path.Combine(UserData, "2024", "en-US", "Support", "Profiles", "Default", "Profile.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(profile));
            File.WriteAllText(profile, "<Profile/>");
            // The default profile file exists before registration so the test can show that
            // registering removes it.
            Assert.Equal(ActionResult.Success, Run("ZwPrepareRegisterAddRemoveItemEx", "INSTALLFOLDER=" + m_dir, "ProductFullName=Zal 2024",
                "ProductLanguageString=en-US", "ProductString=" + m_product, "ProductYearVersion=2024"));
            Assert.Contains("uninstall.exe\" /install \"en-US\" \"Zal 2024\"", File.ReadAllText(TempFile("ZwRegisterAddRemoveItem.bat")));
            Assert.Equal(ActionResult.Success, Run("ZwRegisterAddRemoveItemEx"));
            Assert.False(File.Exists(profile));
            Directory.Delete(UserData, true);
        }

        [Fact]
        public void DirectorySecurityRequestIsHandedOverAndConsumed()
        {
            // The request is written as an XML data file that the second action reads and then
            // deletes.
            Assert.Equal(ActionResult.Success, Run("ZwPrepareAddDirectorySecurityEx", "AddDirectorySecurityDirectory=" + m_dir,
                "AddDirectorySecurityAccount=Users", "AddDirectorySecurityRights=RW"));
            Assert.Contains("<Rights>RW</Rights>", File.ReadAllText(TempFile("ZwAddDirectorySecurity.dat")));
            Assert.Equal(ActionResult.Success, Run("ZwAddDirectorySecurityEx"));
            Assert.False(File.Exists(TempFile("ZwAddDirectorySecurity.dat")));
        }

        [Fact]
        public void PatchActionCleansTheProgIdKeys()
        {
            RegistryKey cr = Registry.ClassesRoot;
            cr.CreateSubKey(@"ZALDELIX.ZPVB.2019\shell").Close();
            // A value literally named "null" is created so the test can check that PatchAction
            // removes that value while keeping the CLSID key.
            using (var clsid = cr.CreateSubKey(@"ZALDELIX.Application.2019\CLSID")) clsid.SetValue("null", "{1}");
            Assert.Equal(ActionResult.Success, Run("PatchAction"));
            // The ZPVB ProgID key is deleted outright, while the Application key survives without
            // the value.
            Assert.Null(cr.OpenSubKey("ZALDELIX.ZPVB.2019"));
            using (var clsid = cr.OpenSubKey(@"ZALDELIX.Application.2019\CLSID")) Assert.DoesNotContain("null", clsid.GetValueNames());
            // Removes the key the test created, which PatchAction leaves in place.
            cr.DeleteSubKeyTree("ZALDELIX.Application.2019", false);
        }

        [Fact]
        public void EmptyPropertiesWriteNothingOrFailWhereThePathIsCut()
        {
            File.Delete(TempFile("ZwAddFirewall.bat"));
            Session session;
            // Run with no properties at all: the property is logged with an empty value and no
            // batch is written.
            Assert.Equal(ActionResult.Success, Run("ZwPrepareAddFirewallEx", out session));
            Assert.False(File.Exists(TempFile("ZwAddFirewall.bat")));
            Assert.Contains("LogProp: AddFireWallList = ", session.LogLines);

            // Without INSTALLFOLDER the action fails with an ArgumentOutOfRangeException, which is
            // logged and returned as Failure rather than thrown out of Run.
            Assert.Equal(ActionResult.Failure, Run("ZwPrepareInstallFNPDriverEx", out session));
            Assert.Contains(session.LogLines, l => l.Contains("ArgumentOutOfRangeException"));
        }
    }
}
