using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace BriteZa.Tests
{
    /// <summary>
    /// Runs the commands as Main hands them on (Program.ParseParameters, without the process exit)
    /// against Mono's registry, the user's folders and the msiexec/reg stand-ins on PATH. Each test
    /// uses a year version or product of its own.
    /// </summary>
    public class BriteZaTests
    {
        const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// BriteZa's assembly, reached through one of its form types. Its private Program class and
        /// form members are found in it by name.
        /// </summary>
        static readonly Assembly App = typeof(BriteZa.Forms.BriteZaForm).Assembly;
        static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        static readonly string LocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        static BriteZaTests()
        {
            // Walks up from the test assembly's folder to the one holding Parts.sln. Outside such
            // a tree GetDirectoryName reaches null and Path.Combine throws, so the class fails to
            // load.
            string dir = Path.GetDirectoryName(typeof(BriteZaTests).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "Parts.sln"))) dir = Path.GetDirectoryName(dir);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        static int Run(params string[] args)
        {
            // ParseParameters is private and static. Its int is the code Main would end the
            // process with. An exception it throws arrives wrapped in TargetInvocationException.
            var parse = App.GetType("BriteZa.Program").GetMethod("ParseParameters", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)parse.Invoke(null, new object[] { args });
        }

        static string TempDir()
        {
            // A fresh folder under the temp folder for each call, left in place afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "BriteZaTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void Touch(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
        }

        /// <summary>
        /// Opens the key if it exists, else creates it along with any missing parents. The caller
        /// closes it.
        /// </summary>
        static RegistryKey Key(RegistryKey root, string path) => root.CreateSubKey(path);

        static bool KeyExists(RegistryKey root, string path)
        {
            using (var key = root.OpenSubKey(path)) return key != null;
        }

        /// <summary>Registers an installed product under the Uninstall key.</summary>
        static void RegisterProduct(string guid, string version, string installLocation)
        {
            using (var key = Key(Registry.LocalMachine, Uninstall + guid))
            {
                key.SetValue("DisplayName", "Product " + guid);
                key.SetValue("DisplayVersion", version);
                key.SetValue("InstallLocation", installLocation);
                key.SetValue("InstallDate", "20250101");
                key.SetValue("EstimatedSize", 4096, RegistryValueKind.DWord);
                key.SetValue("Version", 1, RegistryValueKind.DWord);
                key.SetValue("VersionMajor", 25, RegistryValueKind.DWord);
                key.SetValue("VersionMinor", 0, RegistryValueKind.DWord);
                key.Flush();
            }
        }

        /// <summary>Answers the modal forms of type T that open while action runs.</summary>
        static void WithDialogs<T>(Action<T> answer, Action action) where T : Form
        {
            // A Windows Forms timer ticks only on this thread's message loop, which runs while
            // action shows a modal form. Every 300 ms each open T is passed to answer, more than
            // once if it stays open. The timer is disposed, and so stopped, once action returns or
            // throws.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.OfType<T>().ToList()) answer(form);
            };
            timer.Start();
            try { action(); } finally { timer.Dispose(); }
        }

        /// <summary>
        /// Today's log, named by the date. A test that runs past midnight reads the new day's file.
        /// </summary>
        static string Log() => File.ReadAllText(Path.Combine(Path.GetTempPath(), "BriteZa", "BriteZa_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));

        /// <summary>
        /// The running sleep process is found by name. In quiet mode the check returns 0 and writes
        /// the name and the message to the log. The process is killed before the log is read.
        /// </summary>
        [Fact]
        public void CheckProc_Quiet_LogsTheRunningProcess()
        {
            using (var sleep = Process.Start("sleep", "30"))
            {
                string msg = "must be closed " + Guid.NewGuid();
                Assert.Equal(0, Run("CheckProc", "sleep", msg, "--quiet"));
                sleep.Kill();
                Assert.Contains("sleep " + msg, Log());
            }
        }

        /// <summary>
        /// Delete renames ZwAecKernal.zrx in the product's InstallLocation to
        /// ZwAecKernal_backup.zrx and removes LOADER from the TCH_KERNAL key of 2901. Recover
        /// brings the file back and writes LOADER again, with LOADCTRLS 9. The random GUID tail
        /// keeps other tests off this product.
        /// </summary>
        [Fact]
        public void AecKernalOperate_DeleteMovesThePlugInAsideAndRecoverBringsItBack()
        {
            string guid = "{82434F95-A001-0000-A001-" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper() + "}";
            string install = TempDir();
            Touch(Path.Combine(install, "ZwAecKernal.zrx"));
            RegisterProduct(guid, "25.0.0.1", install);
            string loader = @"SOFTWARE\EvnoTec\ZALDELIX\2901\zh-CN\Applications\TCH_KERNAL";
            using (var key = Key(Registry.LocalMachine, loader)) key.SetValue("LOADER", "ZwAecKernal.zrx");

            Run("AecKernalOperate", "Delete", "2901", guid);
            Assert.True(File.Exists(Path.Combine(install, "ZwAecKernal_backup.zrx")));
            Assert.False(File.Exists(Path.Combine(install, "ZwAecKernal.zrx")));
            using (var key = Registry.LocalMachine.OpenSubKey(loader)) Assert.Null(key.GetValue("LOADER"));

            Run("AecKernalOperate", "Recover", "2901", guid);
            Assert.True(File.Exists(Path.Combine(install, "ZwAecKernal.zrx")));
            using (var key = Registry.LocalMachine.OpenSubKey(loader))
            {
                Assert.Equal("ZwAecKernal.zrx", key.GetValue("LOADER"));
                Assert.Equal(9, key.GetValue("LOADCTRLS"));
            }
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + guid);
        }

        /// <summary>
        /// Install makes three copies: the Fonts folder under Zwcadm into fonts with its
        /// subfolders, the .lsp into Support/en-US, and the .dwt from styles/ISO into FixedStyles
        /// without its subfolder. Uninstall removes the copies and keeps the sources under Zwcadm.
        /// </summary>
        [Fact]
        public void ZwcadmOperate_InstallCopiesFilesAndUninstallRemovesThem()
        {
            string install = TempDir(), documents = TempDir();
            Touch(Path.Combine(install, "Zwcadm", "Fonts", "sub", "a.shx"));
            Touch(Path.Combine(install, "Zwcadm", "ZWCADM2025doc.lsp"));
            Touch(Path.Combine(documents, "styles", "ISO", "iso.dwt"));

            Run("ZwcadmOperate", install, documents, "en-US", "Install");
            Assert.True(File.Exists(Path.Combine(install, "fonts", "sub", "a.shx")));
            Assert.True(File.Exists(Path.Combine(install, "Support", "en-US", "ZWCADM2025doc.lsp")));
            Assert.True(File.Exists(Path.Combine(documents, "FixedStyles", "iso.dwt")));

            Run("ZwcadmOperate", install, documents, "en-US", "Uninstall");
            Assert.False(Directory.Exists(Path.Combine(install, "fonts", "sub")));
            Assert.False(File.Exists(Path.Combine(install, "Support", "en-US", "ZWCADM2025doc.lsp")));
            Assert.False(Directory.Exists(Path.Combine(documents, "FixedStyles")));
            Assert.True(File.Exists(Path.Combine(install, "Zwcadm", "Fonts", "sub", "a.shx")));
        }

        /// <summary>
        /// With --cleanAppData, the zh-CN folders of ZWCADM 2902 go from roaming and local AppData.
        /// So do its zh-CN key and the ZWCADM2902 profile under ZALDELIX. The en-US key of the same
        /// version stays.
        /// </summary>
        [Fact]
        public void ClearUserData_Quiet_RemovesTheFoldersAndKeysOfProductAndVersion()
        {
            string roaming = Path.Combine(AppData, "EVNOTEC", "ZWCADM", "2902", "zh-CN");
            string local = Path.Combine(LocalAppData, "EVNOTEC", "ZWCADM", "2902", "zh-CN");
            Touch(Path.Combine(roaming, "Support", "user.lsp"));
            Touch(Path.Combine(local, "cache.dat"));
            Key(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZWCADM\2902\zh-CN").Close();
            Key(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZALDELIX\2902\zh-CN\Profiles\ZWCADM2902").Close();
            Key(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZWCADM\2902\en-US").Close();

            Assert.Equal(0, Run("ClearUserData", "ZWCADM", "zh-CN", "2902", "--cleanAppData", "--quiet"));
            Assert.False(Directory.Exists(roaming));
            Assert.False(Directory.Exists(local));
            Assert.False(KeyExists(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZWCADM\2902\zh-CN"));
            Assert.False(KeyExists(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZALDELIX\2902\zh-CN\Profiles\ZWCADM2902"));
            Assert.True(KeyExists(Registry.CurrentUser, @"SOFTWARE\EVNOTEC\ZWCADM\2902\en-US"));
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\EVNOTEC\ZWCADM\2902");
        }

        /// <summary>
        /// Without --cleanAppData the profile stays, but ZWARCH.cuix and the Database folder go.
        /// mine.lsp, a file not among them, is kept.
        /// </summary>
        [Fact]
        public void ClearUserData_KeepingData_StillRemovesTheListedZwarchFiles()
        {
            string profile = Path.Combine(AppData, "EVNOTEC", "ZWARCH", "2903", "zh-CN");
            Touch(Path.Combine(profile, "Support", "ZWARCH.cuix"));
            Touch(Path.Combine(profile, "Database", "a.db"));
            Touch(Path.Combine(profile, "Support", "mine.lsp"));

            Assert.Equal(0, Run("ClearUserData", "ZWARCH", "zh-CN", "2903", "--quiet"));
            Assert.False(File.Exists(Path.Combine(profile, "Support", "ZWARCH.cuix")));
            Assert.False(Directory.Exists(Path.Combine(profile, "Database")));
            Assert.True(File.Exists(Path.Combine(profile, "Support", "mine.lsp")));
            Directory.Delete(Path.Combine(AppData, "EVNOTEC", "ZWARCH", "2903"), true);
        }

        /// <summary>
        /// An unknown name among comma-separated products gives 1730, and an unknown language gives
        /// 1731. Both codes come before anything is deleted.
        /// </summary>
        [Fact]
        public void ClearUserData_UnknownProductOrLanguage_ReturnsItsCodeAndDeletesNothing()
        {
            string roaming = Path.Combine(AppData, "EVNOTEC", "ZWCADM", "2904", "zh-CN");
            Touch(Path.Combine(roaming, "user.lsp"));
            Assert.Equal(1730, Run("ClearUserData", "ZWCADM,NOSUCH", "zh-CN", "2904", "--cleanAppData", "--quiet"));
            Assert.Equal(1731, Run("ClearUserData", "ZWCADM", "xx-XX", "2904", "--cleanAppData", "--quiet"));
            Assert.True(Directory.Exists(roaming));
            Directory.Delete(Path.Combine(AppData, "EVNOTEC", "ZWCADM", "2904"), true);
        }

        /// <summary>
        /// The first run's confirm form is closed with no answer, so the Uninstall registration and
        /// the user key remain. In the second run, setting DialogResult to Yes closes the modal
        /// form as confirmed, and both keys are then gone. Each run works in a fresh current
        /// folder, which is put back afterwards.
        /// </summary>
        [Fact]
        public void CleanApp_UninstallsAndCleansOnlyOnceConfirmed()
        {
            string guid = "{E3EF45C8-A002-1033-A001-4C588D515586}";
            string userKey = @"SOFTWARE\EVNOTEC\ZWCADM\2029\en-US";
            RegisterProduct(guid, "29.0.0.1", TempDir());
            Key(Registry.CurrentUser, userKey).Close();
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TempDir();
            try
            {
                WithDialogs<BriteZa.Forms.CleanConfirmForm>(form => form.Close(), () => Run("CleanApp", "ZWCADM", "en-US", "2029"));
                Assert.True(KeyExists(Registry.LocalMachine, Uninstall + guid));
                Assert.True(KeyExists(Registry.CurrentUser, userKey));

                WithDialogs<BriteZa.Forms.CleanConfirmForm>(form => { form.DialogResult = DialogResult.Yes; }, () => Run("CleanApp", "ZWCADM", "en-US", "2029"));
                Assert.False(KeyExists(Registry.LocalMachine, Uninstall + guid));
                Assert.False(KeyExists(Registry.CurrentUser, userKey));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        /// <summary>
        /// The uninstaller's GUID is the product's with A200 in place of A001. Its key gets a fixed
        /// UUID, the given display name, an icon file that exists, and an UninstallString that runs
        /// BriteZa.exe Uninstall with the product and its DisplayVersion. UninstallUninstaller
        /// removes that key and not the product's.
        /// </summary>
        [Fact]
        public void InstallUninstaller_WritesTheUninstallKeyAndUninstallUninstallerRemovesIt()
        {
            string tail = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            string product = "{82434F95-A001-0000-A001-" + tail + "}";
            string uninstaller = "{82434F95-A001-0000-A200-" + tail + "}";
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TempDir();
            try
            {
                RegisterProduct(product, "25.0.1.100", TempDir());
                Run("InstallUninstaller", product, "Test Product");
                using (var key = Registry.LocalMachine.OpenSubKey(Uninstall + uninstaller))
                {
                    Assert.Equal("{40D4439F-3158-45A8-894F-EC820EB11B6C}", key.GetValue("UUID"));
                    Assert.Equal("Test Product", key.GetValue("DisplayName"));
                    Assert.EndsWith("BriteZa.exe\" Uninstall " + product + " 25.0.1.100", (string)key.GetValue("UninstallString"));
                    Assert.True(File.Exists(((string)key.GetValue("DisplayIcon"))));
                }

                Run("UninstallUninstaller", product);
                Assert.False(KeyExists(Registry.LocalMachine, Uninstall + uninstaller));
                Assert.True(KeyExists(Registry.LocalMachine, Uninstall + product));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + product, false);
            }
        }

        /// <summary>
        /// A key at the uninstaller's GUID is not removed when its UUID differs from the one
        /// BriteZa writes.
        /// </summary>
        [Fact]
        public void UninstallUninstaller_KeepsAKeyThatIsNotItsOwn()
        {
            string tail = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            string other = "{82434F95-A001-0000-A200-" + tail + "}";
            using (var key = Key(Registry.LocalMachine, Uninstall + other)) key.SetValue("UUID", "{00000000-0000-0000-0000-000000000000}");
            Run("UninstallUninstaller", "{82434F95-A001-0000-A001-" + tail + "}");
            Assert.True(KeyExists(Registry.LocalMachine, Uninstall + other));
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + other);
        }

        /// <summary>
        /// The language pack's GUID carries 2052 and A101 in place of 0000 and A001. The quiet run
        /// stops at the licence check, the shown run stops there too, and neither the product nor
        /// the language pack is removed.
        /// </summary>
        [Fact]
        public void Uninstall_StopsAtTheLicenceCheck_QuietOrAnswered()
        {
            string tail = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            string product = "{82434F95-A001-0000-A001-" + tail + "}";
            string language = "{82434F95-A001-2052-A101-" + tail + "}";
            RegisterProduct(product, "25.0.1.100", TempDir());
            RegisterProduct(language, "25.0.1.100", TempDir());

            Run("Uninstall", product, "25.0.1.100", "--quiet");
            // Shown, the check is answered as a user can: by asking to return the licence
            // (refused) and then closing the window.
            WithDialogs<BriteZa.Forms.CheckLicenseForm>(form =>
            {
                form.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<Button>()).First(b => b.Text == "Return licence").PerformClick();
                form.Close();
            }, () => Run("Uninstall", product, "25.0.1.100"));

            Assert.True(KeyExists(Registry.LocalMachine, Uninstall + product));
            Assert.True(KeyExists(Registry.LocalMachine, Uninstall + language));
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + product);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + language);
        }

        [Fact]
        public void UninstallLanguage_HandsTheLanguagePackOfTheSameMajorVersionToMsiexec()
        {
            string tail = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            string product = "{82434F95-A001-0000-A001-" + tail + "}";
            string chinese = "{82434F95-A001-2052-A101-" + tail + "}";
            string english = "{82434F95-A001-1033-A101-" + tail + "}";
            RegisterProduct(chinese, "25.0.1.100", TempDir());
            RegisterProduct(english, "24.0.1.100", TempDir());

            Run("UninstallLanguage", product, "all", "25.0.1.100");
            Assert.False(KeyExists(Registry.LocalMachine, Uninstall + chinese));
            Assert.True(KeyExists(Registry.LocalMachine, Uninstall + english));
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + english);
        }

        [Fact]
        public void InstallPatches_ReadsTheConfigBesideTheExeAndHandsThePatchesToMsiexec()
        {
            string exeDir = Path.GetDirectoryName(App.Location);
            string config = Path.Combine(exeDir, "config.json"), patches = Path.Combine(exeDir, "Patches");
            Assert.Equal(3252, Run("InstallPatches", "--quiet"));

            string guid = "{82434F95-A001-0000-A001-" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper() + "}";
            RegisterProduct(guid, "25.0.1.100", TempDir());
            File.WriteAllText(config, "{ \"ProductConfig\": { \"Name\": \"ZALDELIX\", \"Platform\": \"x64\", \"Guid\": \"" + guid + "\", \"MainVersion\": \"2025\","
                + " \"VersionNumber\": \"25.0.2.200\", \"Language\": \"CHS\", \"VersionString\": \"2025 SP1\" }, \"UpdateConfig\": { \"UpdateSuccessText\": \"done\" } }");
            Touch(Path.Combine(patches, "ZALDELIX_SP1.msp"));
            Touch(Path.Combine(patches, "ZALDELIX_SP1_CHS.msp"));
            try
            {
                Assert.Equal(0, Run("InstallPatches", "--quiet"));
                string logs = Path.Combine(Path.GetTempPath(), "EVNOTEC", "Upgrade Logs");
                string core = Directory.GetFiles(logs, "Core_Patch_*.log").OrderBy(File.GetLastWriteTime).Last();
                Assert.Contains("/update " + Path.Combine(patches, "ZALDELIX_SP1.msp"), File.ReadAllText(core));
                string lang = Directory.GetFiles(logs, "Lang_Patch_*.log").OrderBy(File.GetLastWriteTime).Last();
                Assert.Contains("ZALDELIX_SP1_CHS.msp", File.ReadAllText(lang));

                // The same version again is refused.
                using (var key = Registry.LocalMachine.OpenSubKey(Uninstall + guid, true)) key.SetValue("DisplayVersion", "25.0.2.200");
                Assert.Equal(7253, Run("InstallPatches", "--quiet"));
            }
            finally
            {
                File.Delete(config);
                Directory.Delete(patches, true);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + guid);
            }
        }

        /// <summary>
        /// The company is given as BriteZaTest while the keys and folders are upper case. The
        /// ZWCADM key goes entirely because nothing is left under it, while ZWCADL still holds
        /// zh-CN and stays. The empty roaming chain goes up to BRITEZATEST, and the local folder
        /// holding kept.txt stays.
        /// </summary>
        [Fact]
        public void RomoveLeftoverData_RemovesEmptyKeysAndFoldersOnly()
        {
            Key(Registry.CurrentUser, @"SOFTWARE\BRITEZATEST\ZWCADM\2905").Close();
            Key(Registry.CurrentUser, @"SOFTWARE\BRITEZATEST\ZWCADL\2905\zh-CN").Close();
            Directory.CreateDirectory(Path.Combine(AppData, "BRITEZATEST", "ZWCADM", "2905"));
            Touch(Path.Combine(LocalAppData, "BRITEZATEST", "ZWCADM", "2905", "kept.txt"));

            Run("RomoveLeftoverData", "BriteZaTest", "ZWCADM", "2905", TempDir());
            Assert.False(KeyExists(Registry.CurrentUser, @"SOFTWARE\BRITEZATEST\ZWCADM"));
            Assert.True(KeyExists(Registry.CurrentUser, @"SOFTWARE\BRITEZATEST\ZWCADL\2905\zh-CN"));
            Assert.False(Directory.Exists(Path.Combine(AppData, "BRITEZATEST")));
            Assert.True(File.Exists(Path.Combine(LocalAppData, "BRITEZATEST", "ZWCADM", "2905", "kept.txt")));
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\BRITEZATEST");
            Directory.Delete(Path.Combine(LocalAppData, "BRITEZATEST"), true);
        }

        /// <summary>
        /// Earlier runs write to the same day's log, so only the part after the last "will restart
        /// the system." is checked. That part must report the restart and no failure.
        /// </summary>
        [Fact]
        public void RestartSystem_QuietWithRestart_RunsTheSystemRestart()
        {
            Assert.Equal(0, Run("RestartSystem", "en-US", "", "--quiet", "--restartSystem"));
            string log = Log();
            string tail = log.Substring(log.LastIndexOf("will restart the system."));
            Assert.Contains("Restarting the system.", tail);
            Assert.DoesNotContain("Failed to restart the system", tail);
        }

        /// <summary>
        /// With ZWARCH 2028 registered under a fixed GUID, ForceClean removes files such as the
        /// libssl DLL and ZWARCHMenu.mnu from the en-US profile and keeps mine.lsp.
        /// </summary>
        [Fact]
        public void ForceClean_RemovesTheListedZwarchFilesOfAnInstalledProduct()
        {
            string guid = "{ED2E3E37-A003-0000-A001-D41FDDB09373}";
            RegisterProduct(guid, "28.0.0.1", TempDir());
            string profile = Path.Combine(AppData, "EVNOTEC", "ZWARCH", "2028", "en-US");
            Touch(Path.Combine(profile, "libssl-1_1-x64.dll"));
            Touch(Path.Combine(profile, "Support", "ZWARCHMenu.mnu"));
            Touch(Path.Combine(profile, "Support", "mine.lsp"));

            Run("ForceClean", "ZWARCH", "2028", "en-US", "OEM");
            Assert.False(File.Exists(Path.Combine(profile, "libssl-1_1-x64.dll")));
            Assert.False(File.Exists(Path.Combine(profile, "Support", "ZWARCHMenu.mnu")));
            Assert.True(File.Exists(Path.Combine(profile, "Support", "mine.lsp")));
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + guid);
            Directory.Delete(Path.Combine(AppData, "EVNOTEC", "ZWARCH", "2028"), true);
        }

        [Fact]
        public void MissingArgument_EndsWithTheParsersMessage()
        {
            var error = new StringWriter();
            // Console.Error is swapped for a StringWriter to catch the parser's message. It is put
            // back even if the assert fails.
            var saved = Console.Error;
            Console.SetError(error);
            try { Assert.NotEqual(0, Run("UninstallUninstaller")); }
            finally { Console.SetError(saved); }
            Assert.Contains("Required argument missing for command: 'UninstallUninstaller'", error.ToString());
        }

        /// <summary>
        /// The form's private fields are read by name through Field, and btnOk_Click is invoked
        /// with a null sender. The combo box must list the six actions in this order, and each
        /// click leaves a status line in lbLogInfo.
        /// </summary>
        [Fact]
        public void Window_ListsTheConfiguredActionsAndDispatchesThemToTheirTools()
        {
            var window = new BriteZa.Forms.BriteZaForm();
            var combo = (ComboBox)Field(window, "cbActionType");
            var status = (Label)Field(window, "lbLogInfo");
            Assert.Equal(new[] { "Uninstall ZWCADM", "Uninstall ZALDELIX", "Uninstall LORDAREN", "Check Process", "Handle User Data", "Check License" },
                combo.Items.Cast<string>().ToArray());

            var click = typeof(BriteZa.Forms.BriteZaForm).GetMethod("btnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            combo.SelectedItem = "Check Process";
            // boxes[0] takes the process name and boxes[2] the language, in the order the panel
            // holds its text boxes.
            var boxes = ((Panel)Field(window, "panelParameters")).Controls.OfType<TextBox>().ToList();
            // The check waits while any process of that name runs: a copy of sleep under a name of
            // its own, so that other processes on the machine named sleep don't keep it open.
            string name = "bz" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string sleepCopy = Path.Combine(TempDir(), name);
            File.Copy("/bin/sleep", sleepCopy);
            boxes[0].Text = name;
            boxes[2].Text = "en-US";
            using (var sleep = Process.Start(sleepCopy, "30"))
            {
                // The process check stays open until the process has gone.
                WithDialogs<BriteZa.Forms.CheckProcForm>(form => { if (!sleep.HasExited) sleep.Kill(); }, () => click.Invoke(window, new object[] { null, EventArgs.Empty }));
            }
            Assert.Equal("Action Check Process execution completed.", status.Text);

            combo.SelectedItem = "Check License";
            WithDialogs<BriteZa.Forms.CheckLicenseForm>(form => form.Close(), () => click.Invoke(window, new object[] { null, EventArgs.Empty }));
            // Closing the licence form without acting leaves the action reported as not executed.
            Assert.Equal("Action Check License execution was not executed.", status.Text);
            window.Dispose();
        }

        [Fact]
        public void HandleUserData_BackUpAndRestore_CopyFoldersAndRegistryThroughRegExe()
        {
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string roaming = Path.Combine(AppData, "EVNOTEC", "ZWCADM", "2906", "zh-CN");
            string machine = Path.Combine(common, "EVNOTEC", "ZWCADM", "2906", "zh-CN");
            string key = @"Software\EVNOTEC\ZWCADM\2906\zh-CN";
            // A backup left by a run that was stopped would make the backup fail with 1740.
            foreach (string dir in new[] { roaming + "_Bak", machine + "_Bak" })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Touch(Path.Combine(roaming, "user.lsp"));
            Touch(Path.Combine(machine, "machine.cfg"));
            using (var k = Key(Registry.CurrentUser, key))
            {
                k.SetValue("Workspace", "mine");
                // reg.exe reads the registry from disk in its own process.
                k.Flush();
            }
            try
            {
                Assert.Equal(0, BriteZa.Forms.HandleUserDataForm.BackupAndRestoreUserData("ZWCADM", "zh-CN", "2906", "backup", quiet: true));
                Assert.True(File.Exists(Path.Combine(roaming + "_Bak", "BriteZaBackup", "CU_User_Config_64.reg")));
                Assert.True(File.Exists(Path.Combine(machine + "_Bak", "machine.cfg")));

                File.Delete(Path.Combine(roaming, "user.lsp"));
                Registry.CurrentUser.DeleteSubKeyTree(key);
                Assert.Equal(0, BriteZa.Forms.HandleUserDataForm.BackupAndRestoreUserData("ZWCADM", "zh-CN", "2906", "restore", cleanBackupAfterRestore: true, quiet: true));
                Assert.True(File.Exists(Path.Combine(roaming, "user.lsp")));
                using (var k = Registry.CurrentUser.OpenSubKey(key)) Assert.Equal("mine", k.GetValue("Workspace"));
                Assert.False(Directory.Exists(roaming + "_Bak"));
            }
            finally
            {
                // false keeps DeleteSubKeyTree from throwing when the key is already gone.
                Directory.Delete(Path.Combine(AppData, "EVNOTEC", "ZWCADM", "2906"), true);
                Directory.Delete(Path.Combine(common, "EVNOTEC", "ZWCADM", "2906"), true);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\EVNOTEC\ZWCADM\2906", false);
            }
        }

        /// <summary>
        /// Reads a private instance field by name, and throws if the type has no field of that
        /// name.
        /// </summary>
        static object Field(object target, string name) => target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
