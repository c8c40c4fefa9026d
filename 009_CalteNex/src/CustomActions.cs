/*
 * Windows Installer custom actions for a setup package. Most features run in two steps: a Prepare
 * action reads session properties and writes a batch script, data file or XML file at a fixed name
 * in the temp folder, and a matching action later reads or runs that file. The pair share nothing
 * but the static temp paths, so the Prepare action must run first; the batch-based actions
 * silently do nothing if their script is missing. User data setup copies cached files from the
 * install folder into the running user's AppData folders and records each target path in a list
 * file, which removal later replays to delete those files and prune empty folders. Other actions
 * add firewall rules, grant directory rights, import registry files and delete registry keys and
 * values.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;          //Process
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace CalteNex
{
    /// <summary>
    /// Every member is static and the class holds no instance state; the only state shared between
    /// actions is the set of temp file paths below.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// Each path is built once from Path.GetTempPath, so a Prepare action and its matching run
        /// action only meet at the same file if both see the same temp folder.
        /// </summary>
        private static string sAddFirewallFileName = Path.GetTempPath() + "ZwAddFirewall.bat";
        private static string sRemoveFirewallFileName = Path.GetTempPath() + "ZwRemoveFirewall.bat";

        /// <summary>
        /// These scripts are written in Create mode, so each Prepare call replaces the previous
        /// script instead of adding to it.
        /// </summary>
        private static string sInstallFNPDriverFileName = Path.GetTempPath() + "ZwInstallFNPDriver.bat";
        private static string sInstallEpsPrinterFileName = Path.GetTempPath() + "ZwInstallEpsPrinter.bat";
        private static string sRegisterAddRemoveItemFileName = Path.GetTempPath() + "ZwRegisterAddRemoveItem.bat";
        private static string sImportRegFileFileName = Path.GetTempPath() + "ZwImportRegFileFileName.bat";

        /// <summary>
        /// Holds four plain text lines (product string, year version, language, install folder)
        /// passed from ZwPrepareInitUserDataEx to ZwInitUserDataEx.
        /// </summary>
        private static string sInitUserDataFileName = Path.GetTempPath() + "ZwInitUserData.dat";

        /// <summary>
        /// Holds the XML document written by ZwPrepareAddDirectorySecurityEx and read back, then
        /// deleted, by ZwAddDirectorySecurityEx.
        /// </summary>
        private static string sAddDirectorySecurityFileName = Path.GetTempPath() + "ZwAddDirectorySecurity.dat";

        /// <summary>
        /// Holds the single reg delete command written by ZwPrepareForCleaning and run by
        /// ZwCleaningForUninstall.
        /// </summary>
        private static string sDelHKLMRegFileName = Path.GetTempPath() + "ZwDelHKLMRegFileName.bat";

        /// <summary>
        /// Runs the firewall script built by ZwPrepareAddFirewallEx; if that action wrote nothing,
        /// ExecBatFile finds no file and this returns Success without doing anything.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwAddFirewallEx(Session session)
        {
            string sBatFileName = sAddFirewallFileName;

            // 1000*60 is 60000 milliseconds, so the action waits at most one minute for cmd before
            // the script is deleted.
            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ZwRemoveFirewallEx(Session session)
        {
            string sBatFileName = sRemoveFirewallFileName;

            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        /// <summary>
        /// Builds the add-firewall script from the comma-separated AddFireWallList, each entry
        /// being a file name relative to the install folder; it always returns Success, even when
        /// nothing is written.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareAddFirewallEx(Session session)
        {
            session.Log("Begin ZwPrepareAddFirewallEx");
            LogProp(session, "ProductName");
            LogProp(session, "FireWallTitle");
            LogProp(session, "VersionNT64");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");
            LogProp(session, "AddFireWallList");

            string sProductName = session["ProductName"];
            string sFireWallTitle = session["FireWallTitle"];
            string sVersionNT64 = session["VersionNT64"];
            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];
            string sAddFireWallList = session["AddFireWallList"];
            
            // An empty FireWallTitle falls back to ProductName, which becomes the prefix of every
            // rule name.
            if( sFireWallTitle.Length==0 )
            {
                sFireWallTitle = sProductName;
            }
            // INSTALLFOLDER falls back to TARGETDIR when it is unset or empty.
            if(sINSTALLFOLDER.Length==0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }
            bool bOS64 = false;
            // Any non-empty VersionNT64 selects the advfirewall command syntax; an empty value
            // selects the older netsh firewall syntax.
            if(sVersionNT64.Length>0)
            {
                bOS64 = true;
            }
            // With an empty list no script is created, so ZwAddFirewallEx later finds no file and
            // does nothing.
            if(sAddFireWallList.Length>0)
            {
                string sPath = sINSTALLFOLDER;
                // Makes sure the folder ends with a separator so a file name can be appended
                // directly, e.g. C:\App becomes C:\App\ and C:\App\a.exe follows.
                if( Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length-1) )
                {
                    sPath += Path.DirectorySeparatorChar;
                }
                // Entries are not trimmed: "a.exe, b.exe" yields " b.exe" with its leading space
                // kept in the rule name and path.
                string[] sExecutableArr = sAddFireWallList.Split(new char[1]{','});

                string sExecutable;
                string sTempFileName = sAddFirewallFileName;
                session.Log("AddFirewall Temp file: "+sTempFileName);
                // Append mode means repeated runs before ZwAddFirewallEx add more lines to the
                // same script rather than replacing it.
                FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Append);
                Encoding encoding;
                try
                {
                    // The script is encoded with the package database's code page; if that code
                    // page cannot be resolved, Encoding.Default is used instead.
                    encoding = Encoding.GetEncoding(session.Database.CodePage);
                }
                catch
                {
                    encoding = Encoding.Default;
                }
                StreamWriter sw = new StreamWriter(fs, encoding);
                for(int i=0;i<sExecutableArr.Length;i++)
                {
                    sExecutable = sExecutableArr[i];
                    session.Log("AddFirewall " + sFireWallTitle + " " + sPath + sExecutable);
                    DoPrepareAddFireWall(sw, sFireWallTitle, sExecutable, sPath, bOS64);
                }
                // Closing the writer first flushes buffered text into the stream before the stream
                // itself is closed.
                sw.Close();
                fs.Close();
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes the netsh lines that allow one program through the firewall. On 64-bit systems it
        /// writes two inbound allow rules with the same name, one for TCP and one for UDP;
        /// otherwise it writes one legacy allowedprogram entry.
        /// </summary>
        public static void DoPrepareAddFireWall(StreamWriter sw, string sTitle, string sFileName, string sFilePath, bool bIsWin64)
        {
            // All three values pass through BatchSafe, so quotes cannot end the quoted arguments
            // early and percent signs stay literal when cmd reads the script.
            sTitle = BatchSafe(sTitle);
            sFileName = BatchSafe(sFileName);
            sFilePath = BatchSafe(sFilePath);
            if (bIsWin64)
            {
                string sCmd64 = "netsh advfirewall firewall add rule";
                // Example: title App, file a.exe, path C:\P\ gives name="App(a.exe)" dir=in
                // program="C:\P\a.exe" action=allow.
                string sRule64 = " name=\"" + sTitle + "(" + sFileName + ")\" dir=in program=\"" + sFilePath + sFileName + "\" action=allow";

                string sProtocol;
                sProtocol = " protocol=TCP";
                sw.WriteLine(sCmd64 + sRule64 + sProtocol);
                sProtocol = " protocol=UDP";
                string strData = sCmd64 + sRule64 + sProtocol;
                sw.WriteLine(strData);
                return;
            }
            // The legacy form uses the same name pattern but has no direction or protocol
            // arguments.
            string strCmd = "netsh firewall add allowedprogram name=\"" + sTitle + "(" + sFileName + ")\" program=\"" + sFilePath + sFileName + "\"";
            sw.WriteLine(strCmd);
        }

        /// <summary>
        /// Mirrors ZwPrepareAddFirewallEx using RemoveFireWallList, appending delete commands to
        /// the remove-firewall script that ZwRemoveFirewallEx later runs.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareRemoveFirewallEx(Session session)
        {
            session.Log("Begin ZwPrepareRemoveFirewallEx");
            LogProp(session, "ProductName");
            LogProp(session, "FireWallTitle");
            LogProp(session, "VersionNT64");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");
            LogProp(session, "RemoveFireWallList");

            string sProductName = session["ProductName"];
            string sFireWallTitle = session["FireWallTitle"];
            string sVersionNT64 = session["VersionNT64"];
            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];
            string sRemoveFireWallList = session["RemoveFireWallList"];
            
            if (sFireWallTitle.Length == 0)
            {
                sFireWallTitle = sProductName;
            }
            if(sINSTALLFOLDER.Length==0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }
            bool bOS64 = false;
            if(sVersionNT64.Length>0)
            {
                bOS64 = true;
            }

            // An empty list writes nothing, leaving ZwRemoveFirewallEx with no script to run.
            if(sRemoveFireWallList.Length>0)
            {
                string sPath = sINSTALLFOLDER;
                if( Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length-1) )
                {
                    sPath += Path.DirectorySeparatorChar;
                }
                string[] sExecutableArr = sRemoveFireWallList.Split(new char[1] { ',' });

                string sExecutable;
                string sTempFileName = sRemoveFirewallFileName;
                session.Log("RemoveFirewall Temp file: " + sTempFileName);
                // Append mode, as with the add script, so lines from repeated runs accumulate
                // until the script is run and deleted.
                FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Append);
                Encoding encoding;
                try
                {
                    encoding = Encoding.GetEncoding(session.Database.CodePage);
                }
                catch
                {
                    encoding = Encoding.Default;
                }
                StreamWriter sw = new StreamWriter(fs, encoding);
                for(int i=0;i<sExecutableArr.Length;i++)
                {
                    sExecutable = sExecutableArr[i];
                    session.Log("RemoveFirewall " + sFireWallTitle + " " + sPath + sExecutable);
                    DoPrepareRemoveFireWall(sw, sFireWallTitle, sExecutable, sPath, bOS64);
                }
                sw.Close();
                fs.Close();
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes one netsh delete line per program, choosing the same syntax family that
        /// DoPrepareAddFireWall used for the given bitness.
        /// </summary>
        public static void DoPrepareRemoveFireWall(StreamWriter sw, string sTitle, string sFileName, string sFilePath, bool bIsWin64)
        {
            sTitle = BatchSafe(sTitle);
            sFileName = BatchSafe(sFileName);
            sFilePath = BatchSafe(sFilePath);
            if (bIsWin64)
            {
                // Deletes by rule name and direction only; both the TCP and UDP rules share the
                // name Title(File), so this one line covers both.
                string strCmd = "netsh advfirewall firewall delete rule name=\"" + sTitle + "(" + sFileName + ")\" dir=in";
                sw.WriteLine(strCmd);
            }
            else
            {
                // The legacy delete matches by program path, so the title is not used on this
                // branch.
                string strCmd = "netsh firewall delete allowedprogram program=\"" + sFilePath + sFileName + "\"";
                sw.WriteLine(strCmd);
            }
        }

        /// <summary>
        /// Saves the four values that ZwInitUserDataEx needs into the temp data file, writing it
        /// only when all four are non-empty after the INSTALLFOLDER fallback.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareInitUserDataEx(Session session)
        {
            session.Log("Begin ZwPrepareInitUserDataEx");
            LogProp(session, "ProductString");
            LogProp(session, "ProductYearVersion");
            LogProp(session, "ProductLanguageString");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");

            string sProductString = session["ProductString"];
            string sProductYearVersion = session["ProductYearVersion"];
            string sProductLanguage = session["ProductLanguageString"];
            string sInstallFolder = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];

            if(sInstallFolder.Length==0)
            {
                sInstallFolder = sTARGETDIR;
            }
            if(sProductString.Length>0 && sProductYearVersion.Length>0 && sProductLanguage.Length>0 && sInstallFolder.Length>0 )
            {
                string sTempFileName = sInitUserDataFileName;

                session.Log("ZwPrepareInitUserDataEx Temp file: "+sTempFileName);
                // Create mode overwrites any earlier data file, so the file always holds exactly
                // the last four values written.
                FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Create);
                // No encoding is given, so StreamWriter uses UTF-8, which the StreamReader in
                // ZwInitUserDataEx reads back by default.
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(sProductString);
                sw.WriteLine(sProductYearVersion);
                sw.WriteLine(sProductLanguage);
                sw.WriteLine(sInstallFolder);
                sw.Close();
                fs.Close();
            }
            session.Log("End ZwPrepareInitUserDataEx");

            return ActionResult.Success;
        }

        /// <summary>
        /// Reads the four lines saved by ZwPrepareInitUserDataEx, deletes the file and copies user
        /// data. Every failure, such as a missing file or a short file, is swallowed and Success is
        /// returned.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwInitUserDataEx(Session session)
        {
            try
            {
                string sProductString;
                string sProductYearVersion;
                string sProductLanguage;
                string sInstallFolder;

                string sTempFileName = sInitUserDataFileName;

                // Opening a missing file throws and lands in the empty catch; so does a null line
                // from a short file once its Length is read.
                FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Open);
                StreamReader sr = new StreamReader(fs);
                sProductString = sr.ReadLine();
                sProductYearVersion = sr.ReadLine();
                sProductLanguage = sr.ReadLine();
                sInstallFolder = sr.ReadLine();
                sr.Close();
                fs.Close();

                // The data file is deleted before the copy starts, so it is not reused even if the
                // copy fails.
                DelOneFile(sTempFileName);

                // The year version is not checked here, unlike in the Prepare action; an empty
                // value simply produces an empty path segment.
                if (sProductString.Length > 0 && sProductLanguage.Length > 0 && sInstallFolder.Length > 0)
                {
                    DoInitUserData(sProductString, sProductYearVersion, sProductLanguage, sInstallFolder);
                }
            }
            catch
            { }

            return ActionResult.Success;
        }

        /// <summary>
        /// Populates the user's profile from the install folder's UserDataCache and rebuilds the
        /// list of copied files that DoRemoveUserData later replays. Existing user files are not
        /// overwritten, except for two menu files that are always refreshed.
        /// </summary>
        public static void DoInitUserData(string sProductString, string sProductYearVersion, string sProductLanguage, string sInstallFolder )
        {
            // Both roots end with a separator, e.g. ApplicationData\<fixed segment>\P\2019\en-US\;
            // the same roots are rebuilt identically in DoRemoveUserData.
            string sUserProfileLocalAppDataZaldelixPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "EVNOTEC" + Path.DirectorySeparatorChar + sProductString + Path.DirectorySeparatorChar + sProductYearVersion + Path.DirectorySeparatorChar + sProductLanguage + Path.DirectorySeparatorChar;
            string sUserProfileAppDataZaldelixPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "EVNOTEC" + Path.DirectorySeparatorChar + sProductString + Path.DirectorySeparatorChar + sProductYearVersion + Path.DirectorySeparatorChar + sProductLanguage + Path.DirectorySeparatorChar;

            // The install folder is concatenated directly, so it is expected to end with a
            // separator already.
            string sPath = sInstallFolder + "UserDataCache" + Path.DirectorySeparatorChar;
            // The list folder sits under the Windows Installer folder; a failure to create it is
            // ignored, and CopyDirectory then just copies without recording.
            string sZwFileListFilePathName = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "Installer", "MSI27CAD.tmp") + Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(sZwFileListFilePathName))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(sZwFileListFilePathName);
                }
                catch
                { }
            }
            // Example: product p, year 2019, language en-us gives FILELIST.P.2019.EN-US.db,
            // because each part is upper-cased.
            sZwFileListFilePathName = sZwFileListFilePathName + "FILELIST." + sProductString.ToUpper() + "." + sProductYearVersion.ToUpper() + "." + sProductLanguage.ToUpper() + ".db";

            // Deleting the old list first means CopyDirectory's appended lines describe only this
            // run.
            DelOneFile(sZwFileListFilePathName);

            string sSrcDir;
            string sTagDir;

            // Language-specific templates go under the LocalAppData root and are recorded with the
            // %LocalAppData% token.
            sSrcDir = sPath + sProductLanguage + Path.DirectorySeparatorChar + "Template" + Path.DirectorySeparatorChar;
            sTagDir = sUserProfileLocalAppDataZaldelixPath+"Template" + Path.DirectorySeparatorChar;
            CopyDirectory(sSrcDir, sTagDir, sZwFileListFilePathName, sUserProfileLocalAppDataZaldelixPath, "%LocalAppData%");

            // The common Support folder is copied before the language Support folder into the same
            // target; since CopyDirectory never overwrites, a file present in both keeps the
            // common copy.
            sSrcDir = sPath + "Support" + Path.DirectorySeparatorChar;
            sTagDir = sUserProfileAppDataZaldelixPath+"Support" + Path.DirectorySeparatorChar;
            CopyDirectory(sSrcDir, sTagDir, sZwFileListFilePathName, sUserProfileAppDataZaldelixPath, "%AppData%");

            sSrcDir = sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar;
            CopyDirectory(sSrcDir, sTagDir, sZwFileListFilePathName, sUserProfileAppDataZaldelixPath, "%AppData%");

            // Plotters come only from the language folder, while Printstyle below comes only from
            // the common cache.
            sSrcDir = sPath + sProductLanguage + Path.DirectorySeparatorChar + "Plotters" + Path.DirectorySeparatorChar;
            sTagDir = sUserProfileAppDataZaldelixPath + "Plotters" + Path.DirectorySeparatorChar;
            CopyDirectory(sSrcDir, sTagDir, sZwFileListFilePathName, sUserProfileAppDataZaldelixPath, "%AppData%");

            sSrcDir = sPath + "Printstyle" + Path.DirectorySeparatorChar;
            sTagDir = sUserProfileAppDataZaldelixPath + "Printstyle" + Path.DirectorySeparatorChar;
            CopyDirectory(sSrcDir, sTagDir, sZwFileListFilePathName, sUserProfileAppDataZaldelixPath, "%AppData%");

            // These two menu files are copied with overwrite on, so the language versions replace
            // any earlier copy from the common Support folder or an existing user copy.
            CopyOneFile(sPath+sProductLanguage+Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.CUIX", sUserProfileAppDataZaldelixPath+"Support" + Path.DirectorySeparatorChar + "ZALDELIX.CUIX", true);
            CopyOneFile(sPath+sProductLanguage+Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.mnu", sUserProfileAppDataZaldelixPath+"Support" + Path.DirectorySeparatorChar + "ZALDELIX.mnu", true);
            // The .menuc, .menur and .mns files for three menu base names are removed from the
            // user Support folder, and then from the cache Support folder below.
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menuc");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menur");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.mns");

            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menuc");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menur");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.mns");

            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menuc");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menur");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.mns");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menuc");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menur");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.mns");

            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menuc");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menur");
            DelOneFile(sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.mns");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menuc");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menur");
            DelOneFile(sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.mns");
        }

        /// <summary>
        /// Recursively copies srcDir into tgtDir without overwriting, appending each target file
        /// path to the list file with sRootPath replaced by sRootPattern. A failure on one file is
        /// skipped and the loop goes on.
        /// </summary>
        public static void CopyDirectory(string srcDir, string tgtDir, string sZwFileListFilePathName, string sRootPath, string sRootPattern)
        {
            DirectoryInfo source = new DirectoryInfo(srcDir);
            DirectoryInfo target = new DirectoryInfo(tgtDir);

            // A target inside the source would be found again while recursing, so that case
            // returns at once; the check is a case-insensitive prefix test.
            if (target.FullName.StartsWith(source.FullName, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }
            // A missing source is not an error; nothing is copied or recorded.
            if(!source.Exists)
            {
                return;
            }
            if (!target.Exists)
            {
                target.Create();
            }

            FileInfo[] files = source.GetFiles();
            // The list file is opened per directory level only when that level has files, and
            // closed again before recursing.
            if(files.Length>0)
            {
                FileStream fsZwFileList = null;
                StreamWriter swZwFileList = null;
                try
                {
                    // If the list cannot be opened, the writer stays null and files are still
                    // copied, just not recorded.
                    fsZwFileList = new FileStream(sZwFileListFilePathName, System.IO.FileMode.Append);
                    swZwFileList = new StreamWriter(fsZwFileList);
                }
                catch
                { }
                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        string sTgtPath = target.FullName;
                        // DirectoryInfo.FullName may lack a trailing separator, so one is added
                        // before the file name.
                        if (sTgtPath.Substring(sTgtPath.Length-1) != Path.DirectorySeparatorChar.ToString())
                        {
                            sTgtPath += Path.DirectorySeparatorChar;
                        }
                        sTgtPath += files[i].Name;
                        if(swZwFileList!=null)
                        {
                            // The path is recorded before the copy, so a file that already existed
                            // or failed to copy is still listed. Example: root
                            // C:\U\Roaming\X\P\2019\en-US\ with target ...\en-US\Support\a.lin is
                            // written as %AppData%Support\a.lin.
                            swZwFileList.WriteLine(sTgtPath.Replace(sRootPath, sRootPattern));
                        }
                        // Overwrite is off, so an existing target throws, is caught and left
                        // unchanged.
                        System.IO.File.Copy(files[i].FullName, sTgtPath, false);
                    }
                    catch
                    { }
                }
                // Closing the writer flushes the appended lines before the stream is released.
                if(swZwFileList!=null)
                {
                    swZwFileList.Close();
                }
                if(fsZwFileList!=null)
                {
                    fsZwFileList.Close();
                }
            }

            // Subdirectories are handled after this level's files, each with the same list file
            // and root mapping.
            DirectoryInfo[] dirs = source.GetDirectories();
            for (int j = 0; j < dirs.Length; j++)
            {
                CopyDirectory(dirs[j].FullName, target.FullName + Path.DirectorySeparatorChar + dirs[j].Name, sZwFileListFilePathName, sRootPath, sRootPattern);
            }
        }

        /// <summary>
        /// Decides whether to delete per-user data on uninstall. KEEPUSERDATA set to yes keeps data
        /// and no removes it without asking; any other value asks the user when the conditions
        /// below hold.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwRemoveUserDataEx(Session session)
        {
            session.Log("Begin ZwRemoveUserDataEx");
            LogProp(session, "ProductFullName");
            LogProp(session, "ProductString");
            LogProp(session, "ProductYearVersion");
            LogProp(session, "ProductLanguageString");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");

            LogProp(session, "KEEPUSERDATA");
            LogProp(session, "UILevel");
            LogProp(session, "REMOVE");
            LogProp(session, "PATCH");

            string sProductFullName = session["ProductFullName"];
            string sProductString = session["ProductString"];
            string sProductYearVersion = session["ProductYearVersion"];
            string sProductLanguage = session["ProductLanguageString"];
            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"]; 

            // INSTALLFOLDER falls back to TARGETDIR, as in the other actions.
            if (sINSTALLFOLDER.Length == 0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }

            if (sProductString.Length> 0 && sProductLanguage.Length > 0 && sINSTALLFOLDER.Length > 0)
            {
                string sKEEPUSERDATA = session["KEEPUSERDATA"]; // Yes,No
                string sUILevel = session["UILevel"]; // 2:none, 5:full
                string sREMOVE = session["REMOVE"]; // ALL:Uninstall, "":Modify
                string sPATCH = session["PATCH"];

                // The dialog appears only when KEEPUSERDATA is neither yes nor no
                // (case-insensitive), the UI level is not 2, REMOVE is ALL and PATCH is empty;
                // otherwise the property value is used as it stands.
                if (sKEEPUSERDATA.ToLower() != "yes" && sKEEPUSERDATA.ToLower() != "no" && sUILevel!="2" && sREMOVE.ToUpper()=="ALL" && sPATCH=="" )
                {
                    // Need Ask from user

                    string sMsgTitle;
                    string sMsg;
                    string sMsgBoxBtnTextYes;
                    string sMsgBoxBtnTextNo;
                    // Simplified and traditional Chinese get their own resource strings; en-us and
                    // every other language get the English ones.
                    if(sProductLanguage.ToLower()=="zh-cn")
                    {
                        sMsgTitle =  Properties.CalteNexRes.IDS_MSG_TITLE_CHS;
                        sMsg = Properties.CalteNexRes.IDS_MSG_KEEPUSERDATA_CHS;
                        sMsgBoxBtnTextYes = Properties.CalteNexRes.IDS_MSG_BTN_YES_CHS;
                        sMsgBoxBtnTextNo = Properties.CalteNexRes.IDS_MSG_BTN_NO_CHS;
                    }
                    else if (sProductLanguage.ToLower()=="zh-tw")
                    {
                        sMsgTitle =  Properties.CalteNexRes.IDS_MSG_TITLE_CHT;
                        sMsg = Properties.CalteNexRes.IDS_MSG_KEEPUSERDATA_CHT;
                        sMsgBoxBtnTextYes = Properties.CalteNexRes.IDS_MSG_BTN_YES_CHT;
                        sMsgBoxBtnTextNo = Properties.CalteNexRes.IDS_MSG_BTN_NO_CHT;
                    }
                    else if(sProductLanguage.ToLower()=="en-us")
                    {
                        sMsgTitle =  Properties.CalteNexRes.IDS_MSG_TITLE_ENU;
                        sMsg = Properties.CalteNexRes.IDS_MSG_KEEPUSERDATA_ENU;
                        sMsgBoxBtnTextYes = Properties.CalteNexRes.IDS_MSG_BTN_YES_ENU;
                        sMsgBoxBtnTextNo = Properties.CalteNexRes.IDS_MSG_BTN_NO_ENU;
                    }
                    else
                    {
                        sMsgTitle =  Properties.CalteNexRes.IDS_MSG_TITLE_ENU;
                        sMsg = Properties.CalteNexRes.IDS_MSG_KEEPUSERDATA_ENU;
                        sMsgBoxBtnTextYes = Properties.CalteNexRes.IDS_MSG_BTN_YES_ENU;
                        sMsgBoxBtnTextNo = Properties.CalteNexRes.IDS_MSG_BTN_NO_ENU;
                    }

                    // A non-empty ProductFullName replaces the localized title.
                    if(sProductFullName.Length>0)
                    {
                        sMsgTitle = sProductFullName;
                    }

                    // The dialog's label and buttons are filled before ShowDialog, which blocks
                    // until the user closes it.
                    KeepUserDataForm frmKeepUserData = new KeepUserDataForm();
                    frmKeepUserData.Text = sMsgTitle;
                    frmKeepUserData.labelMsg.Text = sMsg;
                    frmKeepUserData.btnYes.Text = sMsgBoxBtnTextYes;
                    frmKeepUserData.btnNo.Text = sMsgBoxBtnTextNo;
                    DialogResult dlgRet = frmKeepUserData.ShowDialog();
                    // Only the No result turns removal on; Yes, or closing the dialog, leaves the
                    // value unchanged, so data is kept.
                    if( DialogResult.No==dlgRet )
                    {
                        sKEEPUSERDATA = "no";
                    }

                }
                // 以上Ask from user

                if (sKEEPUSERDATA.ToLower() == "no")
                {
                    // Removal runs only when the final value is no in any case, whether preset or
                    // chosen in the dialog.
                    DoRemoveUserData(session, sProductString, sProductYearVersion, sProductLanguage, sINSTALLFOLDER);
                }
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Deletes per-user data created by DoInitUserData: derived menu files, the Recent and
        /// Profiles folders, every path in the list file and shortcut files. It then prunes empty
        /// folders and climbs toward the AppData base, removing folders left empty.
        /// </summary>
        public static void DoRemoveUserData(Session session, string sProductString, string sProductYearVersion, string sProductLanguage, string sInstallFolder)
        {
            string sUserProfileLocalAppDataZaldelixPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "EVNOTEC" + Path.DirectorySeparatorChar + sProductString + Path.DirectorySeparatorChar + sProductYearVersion + Path.DirectorySeparatorChar + sProductLanguage + Path.DirectorySeparatorChar;
            string sUserProfileAppDataZaldelixPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "EVNOTEC" + Path.DirectorySeparatorChar + sProductString + Path.DirectorySeparatorChar + sProductYearVersion + Path.DirectorySeparatorChar + sProductLanguage + Path.DirectorySeparatorChar;
            string sPath = sInstallFolder + "UserDataCache" + Path.DirectorySeparatorChar;
            string sZwFileListFilePathName = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "Installer", "MSI27CAD.tmp") + Path.DirectorySeparatorChar;
            sZwFileListFilePathName = sZwFileListFilePathName + "FILELIST." + sProductString.ToUpper() + "." + sProductYearVersion.ToUpper() + "." + sProductLanguage.ToUpper() + ".db";

            // The same derived .menuc, .menur and .mns files are removed here as in
            // DoInitUserData, in both the user and cache Support folders.
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menuc" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menur" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.mns" );

            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menuc" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.menur" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZALDELIX.mns" );

            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menuc" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menur" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.mns" );

            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menuc" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.menur" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADSTD.mns" );

            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menuc" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menur" );
            DelOneFile( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.mns" );

            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menuc" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.menur" );
            DelOneFile( sPath + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "ZWCADLT.mns" );

            // These two folders are deleted recursively with all their contents, whether listed or
            // not.
            DelOneDirectory( sUserProfileAppDataZaldelixPath + @"Recent", true);
            DelOneDirectory( sUserProfileAppDataZaldelixPath + "Support" + Path.DirectorySeparatorChar + "Profiles", true);
            

            // Each listed line has its token expanded back to a full path. Example:
            // %AppData%Support\a.lin becomes ...\Roaming\X\P\2019\en-US\Support\a.lin, because the
            // root kept its trailing separator when it was replaced.
            if ( File.Exists( sZwFileListFilePathName ) )
            {
                FileStream fsZwFileList = new FileStream( sZwFileListFilePathName, FileMode.Open, FileAccess.Read );
                StreamReader srZwFileList = new StreamReader( fsZwFileList );
                while( !srZwFileList.EndOfStream)
                {
                    string sFileNamePathName = srZwFileList.ReadLine();
                    sFileNamePathName = sFileNamePathName.Replace("%LocalAppData%", sUserProfileLocalAppDataZaldelixPath);
                    sFileNamePathName = sFileNamePathName.Replace("%AppData%", sUserProfileAppDataZaldelixPath);
                    DelOneFile(sFileNamePathName);
                }
                srZwFileList.Close();
                fsZwFileList.Close();
            }

            {
                try
                {
                    // If the AppData root no longer exists, GetFiles throws and the catch skips
                    // the rest of this block, including deleting the list file.
                    string[] sFiles = Directory.GetFiles(sUserProfileAppDataZaldelixPath, @"*.lnk", SearchOption.AllDirectories);
                    foreach (string sDstLnkFile in sFiles)
                    {
                        File.Delete(sDstLnkFile);
                    }

                    DelOneFile(sUserProfileAppDataZaldelixPath + @"OPMPaletteSet.xml");
                    DelOneFile(sUserProfileAppDataZaldelixPath + @"appload.dfs");
                    DelOneFile(sUserProfileAppDataZaldelixPath + @"defpro.arg");

                    // Case 54354: 删除文件夹时检测是否为空文件夹，为空则删除
                    DeleteEmptyDir(sUserProfileLocalAppDataZaldelixPath);
                    // DeleteEmptyDir removes only folders with no files left at any depth, so
                    // user-created files keep their folders.
                    DeleteEmptyDir(sUserProfileAppDataZaldelixPath);

                    {
                        string sAppDataPrepath = sUserProfileAppDataZaldelixPath;
                        sAppDataPrepath = sAppDataPrepath.TrimEnd(Path.DirectorySeparatorChar);
                        // Trimming the trailing separator and then the last segment gives the
                        // parent of the root: ...\X\P\2019\en-US\ becomes ...\X\P\2019.
                        sAppDataPrepath = sAppDataPrepath.Substring(0, sAppDataPrepath.LastIndexOf(Path.DirectorySeparatorChar));
                        // Under AppData a folder whose only file name ends with zwco.log still
                        // counts as empty; that file is deleted with the folder.
                        CleanAppData(sAppDataPrepath, "zwco.log");
                    }
                    {
                        string sLocalAppDataPrepath = sUserProfileLocalAppDataZaldelixPath;
                        sLocalAppDataPrepath = sLocalAppDataPrepath.TrimEnd(Path.DirectorySeparatorChar);
                        sLocalAppDataPrepath = sLocalAppDataPrepath.Substring(0, sLocalAppDataPrepath.LastIndexOf(Path.DirectorySeparatorChar));
                        // No file name can end with these characters, so only truly empty folders
                        // are removed under LocalAppData.
                        CleanAppData(sLocalAppDataPrepath, @"/:*?");
                    }
                    // The list file is deleted last, after the files it names are gone.
                    DelOneFile(sZwFileListFilePathName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks up from strPath deleting each folder that is empty, or holds only a file ending
        /// with strSpecialFile, and stops at the first folder with other content.
        /// </summary>
        private static void CleanAppData(string strPath, string strSpecialFile = @"/:*?")
        {
            string sUserPath = strPath;
            // The base is the roaming AppData folder when strPath contains it, and the local
            // AppData folder otherwise.
            string sDefPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            if ( !sUserPath.Contains(sDefPath) )
            {
                sDefPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            }
            // While strPath lies under the base it sorts after it; once trimmed back to the base
            // the comparison gives zero, so the base itself is not deleted.
            while (sUserPath.CompareTo(sDefPath) > 0)
            {
                try
                {
                    var files = Directory.GetFiles(sUserPath);
                    // Two or more files, any subfolder, or one file not ending with the special
                    // name stops the walk.
                    if (files.Length > 1 || Directory.GetDirectories(sUserPath).Length > 0
                        || (files.Length == 1 && !files[0].EndsWith(strSpecialFile, StringComparison.OrdinalIgnoreCase)))
                    {
                        break;
                    }
                    if (files.Length == 1 && files[0].EndsWith(strSpecialFile,StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(files[0]);
                    }
                    // A non-recursive delete fails on a folder that still has entries; that error
                    // is caught and the walk moves up anyway.
                    Directory.Delete(sUserPath, false);
                }
                catch
                { 
                }
                // Drops the last path segment, e.g. ...\X\P\2019 becomes ...\X\P.
                sUserPath = sUserPath.Substring(0, sUserPath.LastIndexOf(Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Runs the reg delete script written by ZwPrepareForCleaning, with the usual one-minute
        /// wait and deletion afterward.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwCleaningForUninstall(Session session)
        {
            ExecBatFile(sDelHKLMRegFileName, false, 1000*60, true);

			return ActionResult.Success;
        }

        /// <summary>
        /// Writes a one-line script that force-deletes the product's HKLM key built from
        /// ProductString, ProductYearVersion and ProductLanguageString.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareForCleaning(Session session)
        {
            string sProductString = session["ProductString"];
            string sProductYearVersion = session["ProductYearVersion"];
            string sProductLanguage = session["ProductLanguageString"];

            // Create mode replaces any earlier script, unlike the Append mode used by the firewall
            // actions.
            FileStream fs = new FileStream(sDelHKLMRegFileName, System.IO.FileMode.Create);
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(session.Database.CodePage);
            }
            catch
            {
                encoding = Encoding.Default;
            }
            StreamWriter sw = new StreamWriter(fs, encoding);

            // Example: P, 2019, en-us give reg delete "HKLM\SOFTWARE\<fixed segment>\P\2019\en-us"
            // /f, where /f suppresses the confirmation prompt.
            string sCmd = @"reg delete ""HKLM\SOFTWARE\EVNOTEC\" + BatchSafe(sProductString) + @"\" + BatchSafe(sProductYearVersion) + @"\" + BatchSafe(sProductLanguage) + @""" /f";
            sw.WriteLine(sCmd);

            sw.Close();
            fs.Close();

            return ActionResult.Success;
        }

        /// <summary>
        /// Undoes a copy by walking the source tree and deleting, in tgtDir, each file with the
        /// same relative name, then removing each emptied target folder from the bottom up. Every
        /// step is written to the installer log.
        /// </summary>
        private static void RemoveDirectory(Session session, string srcDir, string tgtDir)
        {
            session.Log("Begin RemoveDirectory");
            session.Log("  srcDir: " + srcDir);
            session.Log("  tgtDir: " + tgtDir);

            System.IO.DirectoryInfo source = new System.IO.DirectoryInfo(srcDir);
            System.IO.DirectoryInfo target = new System.IO.DirectoryInfo(tgtDir);

            // A target inside the source would recurse into itself, so that case is logged and
            // skipped.
            if (target.FullName.StartsWith(source.FullName, StringComparison.CurrentCultureIgnoreCase))
            {
                session.Log("  nested dir.");
                return;
            }
            if(!source.Exists)
            {
                session.Log("  srcDir not found.");
                return;
            }
            // A missing target leaves nothing to delete and ends this level.
            if (!target.Exists)
            {
                session.Log("  tgtDir not found.");
                return;
            }

            // Delete each matching file from the target directory.
            System.IO.FileInfo[] files = source.GetFiles();
            // Only names found in the source are deleted; other files in the target stay and keep
            // it from being removed below.
            for (int i = 0; i < files.Length; i++)
            {
                string sTgtPath = target.FullName;
                if (sTgtPath.Substring(sTgtPath.Length-1) != @"\")
                {
                    sTgtPath += @"\";
                }
                sTgtPath += files[i].Name;
                if (System.IO.File.Exists(sTgtPath))
                {
                    session.Log("  Found file: " + sTgtPath);
                    try
                    {
                        System.IO.File.Delete(sTgtPath);
                        session.Log("  Delete file success");
                    }
                    catch
                    {
                        session.Log("  Delete file failure");
                    }
                }
                else
                {
                    session.Log("  File not found: " + sTgtPath);
                }
            }

            // Process subdirectories.
            System.IO.DirectoryInfo[] dirs = source.GetDirectories();
            // Child folders are processed before this folder is deleted so that they can empty it
            // first.
            for (int j = 0; j < dirs.Length; j++)
            {
                // Get destination directory.
                string sTgtPath = target.FullName;
                if (sTgtPath.Substring(sTgtPath.Length-1) != @"\")
                {
                    sTgtPath += @"\";
                }
                sTgtPath += dirs[j].Name;

                // Call RemoveDirectory() recursively.
                RemoveDirectory(session, dirs[j].FullName, sTgtPath);
            }

            try
            {
                session.Log("  Delete directory: " + tgtDir);
                // Directory.Delete without the recursive flag fails on a non-empty folder; the
                // failure is only logged.
                Directory.Delete(tgtDir);
                session.Log("  Delete directory success");
            }
            catch
            {
                session.Log("  Delete directory failure");
            }

            session.Log("End RemoveDirectory");
        }

        /// <summary>
        /// Post-order cleanup: subfolders are pruned first, then this folder is deleted if it has
        /// no files and no subfolders left. Any listing error stops work on this folder without
        /// deleting it.
        /// </summary>
        public static void DeleteEmptyDir(string path)
        {
            try
            {
                string[] sDirArr = Directory.GetDirectories(path);
                if (sDirArr.Length > 0)
                {
                    for (int i = 0; i < sDirArr.Length; i++)
                    {
                        // Example: A\B\C with a file only in A\B deletes C, keeps B, and therefore
                        // keeps A.
                        DeleteEmptyDir(sDirArr[i]);
                    }
                }
            }
            catch
            {
                return;
            }
            try
            {
                // A single file keeps the folder.
                string[] sFileArr = Directory.GetFiles(path);
                if (sFileArr.Length > 0)
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            try
            {
                // Subfolders are listed again because the recursive calls above may have removed
                // them.
                string[] sDirArr = Directory.GetDirectories(path);
                if (sDirArr.Length == 0)
                {
                    Directory.Delete(path);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Copies only when the source exists; any copy error, such as an existing target with
        /// canoverride false, is swallowed.
        /// </summary>
        public static void CopyOneFile(string srcFileName, string tgtFileName, bool canoverride)
        {
            try
            {
                if (System.IO.File.Exists(srcFileName))
                {
                    System.IO.File.Copy(srcFileName, tgtFileName, canoverride);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Deletes a file if it exists and swallows any error, so callers can name files that may
        /// be absent.
        /// </summary>
        public static void DelOneFile(string filename)
        {
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Deletes a folder if it exists; with recursive false a non-empty folder throws and is
        /// ignored.
        /// </summary>
        public static void DelOneDirectory(string dirname, bool recursive)
        {
            try
            {
                if (System.IO.Directory.Exists(dirname))
                {
                    System.IO.Directory.Delete(dirname, recursive);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Logs TARGETDIR and INSTALLFOLDER to the installer log and always returns Success.
        /// </summary>
        [CustomAction]
        public static ActionResult LogProps(Session session)
        {
            session.Log("Begin LogProps");

            LogProp(session, "TARGETDIR");
            LogProp(session, "INSTALLFOLDER");

            session.Log("End LogProps");

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes one line of the form LogProp: NAME = value to the installer log.
        /// </summary>
        private static void LogProp(Session session, string prop)
        {
            string fmt = "LogProp: {0} = {1}";
            session.Log(string.Format(fmt, prop, session[prop]));
        }

        /// <summary>
        /// Makes a value safe to place inside a quoted argument in a batch script: null becomes an
        /// empty string, double quotes are removed and each percent sign is doubled.
        /// </summary>
        private static string BatchSafe(string value)
        {
            if (value == null)
            {
                return "";
            }
            // Example: 50%"off becomes 50%%off, which cmd reads back as 50%off.
            return value.Replace("\"", "").Replace("%", "%%");
        }

        /// <summary>
        /// Runs the driver install script from ZwPrepareInstallFNPDriverEx, waiting up to one
        /// minute and then deleting it.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwInstallFNPDriverEx(Session session)
        {
            string sBatFileName = sInstallFNPDriverFileName;

            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes a one-line script that runs an installer executable from the install folder with
        /// /Install, followed by the quoted ProductString when that is non-empty.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareInstallFNPDriverEx(Session session)
        {
            session.Log("Begin ZwPrepareInstallFNPDriverEx");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");
            LogProp(session, "ProductString");

            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];
            string sProductString = session["ProductString"];

            if(sINSTALLFOLDER.Length==0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }

            // The folder gets a trailing separator so the executable name can be appended
            // directly.
            string sPath = sINSTALLFOLDER;
            if( Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length-1) )
            {
                sPath += Path.DirectorySeparatorChar;
            }

            string sTempFileName = sInstallFNPDriverFileName;
            session.Log("InstallFNPDriver Temp file: "+sTempFileName);
            FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Create);
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(session.Database.CodePage);
            }
            catch
            {
                encoding = Encoding.Default;
            }
            StreamWriter sw = new StreamWriter(fs,encoding);
            // The executable path is quoted so install folders with spaces stay a single argument.
            string strCmd = "\"" + BatchSafe(sPath) + @"ZwLmInstallDriver.exe"+"\" /Install";
            if(sProductString.Length>0)
            {
                strCmd = strCmd + " \"" + BatchSafe(sProductString) + "\"";
            }
            session.Log("PrepareInstallFNPDriver: " + strCmd);
            sw.WriteLine(strCmd);
            sw.Close();
            fs.Close();

            return ActionResult.Success;
        }

        /// <summary>
        /// Runs the printer install script from ZwPrepareInstallEpsPrinterEx, waiting up to one
        /// minute and then deleting it.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwInstallEpsPrinterEx(Session session)
        {
            string sBatFileName = sInstallEpsPrinterFileName;

            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes a one-line script that runs an executable from the install folder with the
        /// install argument.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareInstallEpsPrinterEx(Session session)
        {
            session.Log("Begin ZwPrepareInstallEpsPrinterEx");
            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");
            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];
            if(sINSTALLFOLDER.Length==0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }
            string sPath = sINSTALLFOLDER;
            if( Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length-1) )
            {
                sPath += Path.DirectorySeparatorChar;
            }

            string sTempFileName = sInstallEpsPrinterFileName;
            session.Log("InstallEpsPrinter Temp file: "+sTempFileName);
            FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Create);
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(session.Database.CodePage);
            }
            catch
            {
                encoding = Encoding.Default;
            }
            StreamWriter sw = new StreamWriter(fs,encoding);
            string strCmd = "\"" + BatchSafe(sPath) + @"ZwEpsInstaller.exe"+"\" install";
            session.Log("PrepareInstallEpsPrinter: " + strCmd);
            sw.WriteLine(strCmd);
            sw.Close();
            fs.Close();

            return ActionResult.Success;
        }

        /// <summary>
        /// Runs a script through cmd /c without a window when bShowWindow is false, waits up to the
        /// given time, then deletes the script if asked. A missing script is not an error: nothing
        /// happens.
        /// </summary>
        private static void ExecBatFile( string sBatFileName, bool bShowWindow, int WaitForExitMilliSeconds, bool bDeleteBatFile)
        {
            if ( System.IO.File.Exists(sBatFileName) )
            {
                // The script path is quoted so a temp folder containing spaces stays one argument
                // to cmd.
                ProcessStartInfo info = new ProcessStartInfo("cmd", "/c \"" + sBatFileName + "\"");
                info.UseShellExecute = false;
                info.CreateNoWindow = !bShowWindow;
                Process p = new Process();
                p.StartInfo = info;
                p.Start();
                // A zero or negative timeout skips waiting, so the script could be deleted while
                // cmd is still starting.
                if ( WaitForExitMilliSeconds > 0 )
	            {
                    p.WaitForExit(WaitForExitMilliSeconds);
	            }
                // Deletion follows the wait whether or not the process has exited by then.
                if (bDeleteBatFile)
                {
                    DelOneFile(sBatFileName);
                }
            }
        }

        /// <summary>
        /// Runs the script from ZwPrepareRegisterAddRemoveItemEx, waiting up to one minute and then
        /// deleting it.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwRegisterAddRemoveItemEx(Session session)
        {
            string sBatFileName = sRegisterAddRemoveItemFileName;

            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        /// <summary>
        /// Writes a script that runs the install folder's uninstaller with /install, the language
        /// and the full product name, then deletes the user's default Profile.xml.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareRegisterAddRemoveItemEx(Session session)
        {
            session.Log("Begin ZwPrepareRegisterAddRemoveItemEx");

            LogProp(session, "INSTALLFOLDER");
            LogProp(session, "TARGETDIR");
            LogProp(session, "ProductFullName");
            LogProp(session, "ProductLanguageString");

            string sINSTALLFOLDER = session["INSTALLFOLDER"];
            string sTARGETDIR = session["TARGETDIR"];

            string sProductFullName = session["ProductFullName"];
            string sProductLanguage = session["ProductLanguageString"];
            string sProductString = session["ProductString"];
            string sProductYearVersion = session["ProductYearVersion"];

	        // The profile path uses the same AppData root layout as DoInitUserData, extended with
	        // Support\Profiles\Default\Profile.xml.
	        string sZwFileListFilePathName = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "EVNOTEC" + Path.DirectorySeparatorChar + sProductString + Path.DirectorySeparatorChar + sProductYearVersion + Path.DirectorySeparatorChar + sProductLanguage + Path.DirectorySeparatorChar + "Support" + Path.DirectorySeparatorChar + "Profiles" + Path.DirectorySeparatorChar + "Default" + Path.DirectorySeparatorChar + "Profile.xml";
            // Without a full name or a language no script is written, so ZwRegisterAddRemoveItemEx
            // finds nothing to run.
            if( sProductFullName.Length==0 || sProductLanguage.Length==0 )
            {
                return ActionResult.Success;
            }

            if (sINSTALLFOLDER.Length == 0)
            {
                sINSTALLFOLDER = sTARGETDIR;
            }
            string sPath = sINSTALLFOLDER;
            if (Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length - 1))
            {
                sPath += Path.DirectorySeparatorChar;
            }

            string sTempFileName = sRegisterAddRemoveItemFileName;

            session.Log("RegisterAddRemoveItem Temp file: "+sTempFileName);
            FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Create);
            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(session.Database.CodePage);
            }
            catch
            {
                encoding = Encoding.Default;
            }
            StreamWriter sw = new StreamWriter(fs, encoding);
            string strCmd = "\"" + BatchSafe(sPath) + @"uninstall.exe"+"\" /install \"" + BatchSafe(sProductLanguage) + "\" \"" + BatchSafe(sProductFullName) + "\"";
            session.Log("RegisterAddRemoveItem: " + strCmd);
            sw.WriteLine(strCmd);
	        // del with /q and /f removes the file without prompting, including a read-only copy.
	        sw.WriteLine("del /q /f \"" + BatchSafe(sZwFileListFilePathName) + "\"");
            sw.Close();
            fs.Close();

            return ActionResult.Success;
        }

        /// <summary>
        /// Runs the registry import script from ZwPrepareImportRegFileEx, waiting up to one minute
        /// and then deleting it.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwImportRegFileEx(Session session)
        {
            string sBatFileName = sImportRegFileFileName;

            ExecBatFile(sBatFileName, false, 1000*60, true);

            return ActionResult.Success;
        }

        /// <summary>
        /// Appends one silent REGEDIT import line for each comma-separated name in RegFileList,
        /// each resolved against RegFileBasePath.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareImportRegFileEx(Session session)
        {
            // Sets the current thread's culture to LCID 1033, English (United States), for the
            // rest of this action's code on that thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(1033);

            session.Log("Begin ZwPrepareImportRegFileEx");

            LogProp(session, "RegFileBasePath");
            LogProp(session, "RegFileList");
            
            string sRegFileBasePath = session["RegFileBasePath"];
            string sRegFileList = session["RegFileList"];


            // Both properties must be non-empty; otherwise no script is written.
            if (sRegFileBasePath.Length > 0 && sRegFileList.Length > 0)
            {
                string sPath = sRegFileBasePath;
                if( Path.DirectorySeparatorChar.ToString() != sPath.Substring(sPath.Length-1) )
                {
                    sPath += Path.DirectorySeparatorChar;
                }
                // Entries are used as written; an empty entry from "a.reg,,b.reg" produces a line
                // that points at the base folder itself.
                string[] sRegIndexArr = sRegFileList.Split(new char[1] { ',' });

                string sTempFileName = sImportRegFileFileName;

                session.Log("ImportRegFile Temp file: "+sTempFileName);
                // Append mode lets several runs add imports to one script until it is executed and
                // deleted.
                FileStream fs = new FileStream(sTempFileName, System.IO.FileMode.Append);
                Encoding encoding;
                try
                {
                    encoding = Encoding.GetEncoding(session.Database.CodePage);
                }
                catch
                {
                    encoding = Encoding.Default;
                }
                StreamWriter sw = new StreamWriter(fs, encoding);

                foreach (string strRegIndex in sRegIndexArr)
                {
                    session.Log("ImportRegFile " + sPath + strRegIndex);
                    string strCmd;
                    // REGEDIT /S imports the file without a confirmation dialog.
                    strCmd = "REGEDIT.EXE /S \"" + BatchSafe(sPath + strRegIndex) + "\"";
                    sw.WriteLine(strCmd);
                }
                sw.Close();
                fs.Close();
            }

            session.Log("End ZwPrepareImportRegFileEx");

            return ActionResult.Success;
        }

        /// <summary>
        /// Saves the directory, account and rights properties as one Directory entry in an XML file
        /// for ZwAddDirectorySecurityEx; nothing is written unless all three are non-empty, and
        /// save errors are swallowed.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwPrepareAddDirectorySecurityEx(Session session)
        {
            LogProp(session, "AddDirectorySecurityDirectory");
            LogProp(session, "AddDirectorySecurityAccount");
            LogProp(session, "AddDirectorySecurityRights");
            string sAddDirectorySecurityDirectory = session["AddDirectorySecurityDirectory"];
            string sAddDirectorySecurityAccount = session["AddDirectorySecurityAccount"];
            string sAddDirectorySecurityRights = session["AddDirectorySecurityRights"];

            if (sAddDirectorySecurityDirectory.Length > 0 && sAddDirectorySecurityAccount.Length > 0 && sAddDirectorySecurityRights.Length > 0)
            {
                try
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                    doc.AppendChild(dec);

                    // The layout is /AddDirectorySecurity/Directory with Path, Account and Rights
                    // children, the exact paths the reader queries.
                    System.Xml.XmlElement ele = doc.CreateElement("AddDirectorySecurity");
                    doc.AppendChild(ele);

                    System.Xml.XmlElement ele1 = doc.CreateElement("Directory");
                    ele.AppendChild(ele1);

                    System.Xml.XmlElement ele2 = doc.CreateElement("Path");
                    ele2.InnerText = sAddDirectorySecurityDirectory;
                    ele1.AppendChild(ele2);

                    ele2 = doc.CreateElement("Account");
                    ele2.InnerText = sAddDirectorySecurityAccount;
                    ele1.AppendChild(ele2);

                    ele2 = doc.CreateElement("Rights");
                    ele2.InnerText = sAddDirectorySecurityRights;
                    ele1.AppendChild(ele2);

                    // Save overwrites any earlier file, so the document holds only this one entry.
                    doc.Save(sAddDirectorySecurityFileName);
                }
                catch
                {
                }
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Reads the saved XML and adds an inherited allow rule for each Directory entry, then
        /// deletes the file. Load is not guarded, so the Prepare action must have saved the file
        /// first.
        /// </summary>
        [CustomAction]
        public static ActionResult ZwAddDirectorySecurityEx(Session session)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(sAddDirectorySecurityFileName);

            // SelectNodes returns an empty list when nothing matches, so a document without
            // entries does nothing.
            System.Xml.XmlNodeList dirList = doc.SelectNodes("/AddDirectorySecurity/Directory");
            if(dirList!=null)
            {
                foreach (System.Xml.XmlNode dirNode in dirList)
                {
                    string sSecurityDirectory = dirNode.SelectSingleNode("Path").InnerText;
                    string sSecurityAccount = dirNode.SelectSingleNode("Account").InnerText;
                    string sSecurityRights = dirNode.SelectSingleNode("Rights").InnerText;
                    // A new FileSystemRights starts with no bits set; letters in the Rights text
                    // add bits below.
                    System.Security.AccessControl.FileSystemRights allowFileSystemRights = new System.Security.AccessControl.FileSystemRights();
                    // Letter tests are case-sensitive: R adds Read, C ChangePermissions, F
                    // FullControl and W Write; e.g. RW gives Read|Write, and text with none of
                    // these letters grants no rights.
                    if(sSecurityRights.IndexOf("R")>=0 )
                    {
                        allowFileSystemRights |= System.Security.AccessControl.FileSystemRights.Read;
                    }
                    if(sSecurityRights.IndexOf("C")>=0 )
                    {
                        allowFileSystemRights |= System.Security.AccessControl.FileSystemRights.ChangePermissions;
                    }
                    if(sSecurityRights.IndexOf("F")>=0 )
                    {
                        allowFileSystemRights |= System.Security.AccessControl.FileSystemRights.FullControl;
                    }
                    if(sSecurityRights.IndexOf("W")>=0 )
                    {
                        allowFileSystemRights |= System.Security.AccessControl.FileSystemRights.Write;
                    }
                    try
                    {
                        System.IO.DirectoryInfo palDir = new System.IO.DirectoryInfo(sSecurityDirectory);
                        System.Security.AccessControl.DirectorySecurity dSecurity = palDir.GetAccessControl();
                        System.Security.AccessControl.InheritanceFlags inherits = System.Security.AccessControl.InheritanceFlags.None;
                        // ContainerInherit and ObjectInherit with no propagation flags apply the
                        // rule to the folder and to all subfolders and files beneath it.
                        inherits = System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;
                        // The account is given as a name string, which the rule resolves to an
                        // NTAccount.
                        System.Security.AccessControl.FileSystemAccessRule fileSystemAccessRule = new System.Security.AccessControl.FileSystemAccessRule(sSecurityAccount, allowFileSystemRights, inherits, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow);
                        bool bModified;
                        // Add merges the rights into an existing matching allow rule for the
                        // account, or adds a new rule; the out flag is not checked.
                        dSecurity.ModifyAccessRule(System.Security.AccessControl.AccessControlModification.Add, fileSystemAccessRule, out bModified);
                        // Rule changes take effect only when the modified descriptor is written
                        // back here; errors for this entry are swallowed and the loop continues.
                        palDir.SetAccessControl(dSecurity);
                    }
                    catch
                    {
                    }
                }
            }
            // The XML file is deleted after all entries are processed, even when some of them
            // failed.
            DelOneFile(sAddDirectorySecurityFileName);
            return ActionResult.Success;
        }

		/// <summary>
		/// Removes a class key tree under HKEY_CLASSES_ROOT and then clears a value from several
		/// other keys; all errors are swallowed and Success is returned.
		/// </summary>
		[CustomAction]
        public static ActionResult PatchAction(Session session)
        {
			try
			{
                Microsoft.Win32.RegistryKey rootkey = Registry.ClassesRoot;
                // DeleteSubKeyTree throws when the key is absent; the catch then also skips every
                // DeleteReg call below.
                rootkey.DeleteSubKeyTree("ZALDELIX.ZPVB.2019");

                // Each call uses the default value name, so it deletes a value literally named
                // null, not a key's default value.
                DeleteReg(Registry.ClassesRoot, @".zpvb");

                DeleteReg(Registry.ClassesRoot, @"ZALDELIX.Application.2019");

                DeleteReg(Registry.ClassesRoot, @"ZALDELIX.Application.2019\CLSID");

                DeleteReg(Registry.ClassesRoot, @"ZALDELIX.ZcCmColor\CLSID");
			}
			catch
			{}
			return ActionResult.Success;
        }

		/// <summary>
		/// Deletes the value named strValue from strRegPath and from each ancestor key, walking
		/// upward one segment at a time; missing keys and missing values are skipped.
		/// </summary>
		public static void DeleteReg(Microsoft.Win32.RegistryKey regRoot, string strRegPath, string strValue="null")
		{
			while(strRegPath.Length>0 )
			{				
				// Opening writable returns null for a missing key, which only skips the delete for
				// that level.
				RegistryKey subKey = regRoot.OpenSubKey(strRegPath, true); // 不能设为false以免无权读写注册表
				if (subKey != null)
				{
					// Passing false makes DeleteValue ignore a value that is not there instead of
					// throwing.
					subKey.DeleteValue(strValue, false);
					subKey.Close();
				}
				// Example: A\B\C is processed, then A\B, then A; at A no backslash remains, pos is
				// -1 and the loop ends.
				int pos = strRegPath.LastIndexOf(@"\");
				if(pos<=0 )
				{
					break;
				}
				strRegPath = strRegPath.Substring(0,pos);
			}
		}
    }//public class CustomActions
}//namespace CalteNex
