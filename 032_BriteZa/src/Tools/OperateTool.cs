/*
 * Performs setup maintenance for an installed product. It renames the ZwAecKernal.zrx file to a
 * backup and back while removing or rewriting its registry load values, and it copies or removes
 * bundled fonts, one doc .lsp file and the style files. After an uninstall it prunes empty
 * registry keys and AppData folders and deletes matching pinned shortcuts, it can force-delete a
 * fixed file list, and it shows or skips the process-check and restart forms. Every method is
 * static and the class keeps no state. The install location comes from an Uninstall registry
 * entry, named either by an upgrade code or by a product GUID. Failures in the cleanup methods are
 * logged, while exceptions from the file moves and copies reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsShortcutFactory;
using BriteZa.Bases;
using BriteZa.Forms;
using static System.Environment;

namespace BriteZa.Tools
{
    /// <summary>
    /// Holds only static methods and no fields, so calls need no setup and no particular order.
    /// </summary>
    class OperateTool
    {
        /// <summary>
        /// Operate the AecKernal.zrx
        /// </summary>
        /// <param name="operateType">Recover,Delete</param>
        /// <param name="mainVersion">Main version based on year release, e.g. 2024, 2025</param>
        /// <param name="upgradeCode">Upgrade code for uninstall record</param>
        public static void AecKernalOperate(string operateType, string mainVersion, string upgradeCode)
        {
            // Matching is exact and case-sensitive, so "delete" falls through to the error box;
            // ZwcadmOperate, by contrast, lower-cases its operation type.
            if (operateType == "Delete")
            {
                DeleteAecKernal(mainVersion, upgradeCode);
            }
            else if (operateType == "Recover")
            {
                RecoverAecKernal(mainVersion, upgradeCode);
            }
            else
            {
                // Only the message box is shown, listing the two allowed values and the received
                // one; the bool results of the two workers are discarded in this method.
                MessageBox.Show("The operation type is wrong. It should be: [" + String.Join(", ", "Delete", "Recover") + "], but it is actually: " + operateType, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Returns true only when the live file existed and was renamed to the backup. The three
        /// registry values are removed in every case, including when the install location is
        /// unknown or the user cancels.
        /// </summary>
        public static bool DeleteAecKernal(string mainVersion, string upgradeCode)
        {
            // A null result means the Uninstall entry or its InstallLocation value is missing; the
            // empty-string fallbacks keep Path.Combine from throwing, and the null check below
            // keeps those relative paths from being used.
            string? installPath = RegistryBase.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + upgradeCode, "InstallLocation");
            string AecKernalPath = Path.Combine(installPath ?? "", "ZwAecKernal.zrx");
            string AecKernalBackupPath = Path.Combine(installPath ?? "", "ZwAecKernal_backup.zrx");
            bool ret = false;
            if (installPath != null && File.Exists(AecKernalPath))
            {
                // Starting at Retry makes the loop body run at least once; it repeats only while
                // the user answers Retry to a lock warning.
                var result = DialogResult.Retry;
                while (result == DialogResult.Retry)
                {
                    // A locked file is reported instead of moved, since renaming it would throw.
                    if (FileBase.IsFileInUse(AecKernalPath))
                    {
                        var lockingProcesses = FileBase.GetProcessesLockingFile(AecKernalPath);
                        // Each entry returned by GetProcessesLockingFile is read by its "exeName"
                        // key so the names can be listed one per line.
                        var exeNames = lockingProcesses.Select(match => match["exeName"]).ToArray();
                        // With no identified process a generic message is shown; otherwise the
                        // executable names are appended under the message.
                        if (lockingProcesses.Count == 0)
                        {
                            result = MessageBox.Show("The file " + AecKernalPath + " is occupied, please terminate the occupied process and try again.", "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                        }
                        else
                        {
                            result = MessageBox.Show("The file " + AecKernalPath + " is occupied by the following processes. Please terminate the occupied processes and try again.\n\n" + string.Join("\n", exeNames), "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                        }
                        // Retry re-checks the lock from the top of the loop; Cancel leaves ret
                        // false and skips the rename, but the registry values are still removed
                        // afterwards.
                        if (result != DialogResult.Cancel)
                        {
                            continue;
                        }
                        break;
                    }
                    // An older backup is removed first because File.Move throws when the
                    // destination exists, so the current live file always becomes the backup.
                    if (File.Exists(AecKernalBackupPath))
                    {
                        File.Delete(AecKernalBackupPath);
                    }
                    File.Move(AecKernalPath, AecKernalBackupPath);
                    ret = true;
                    break;
                }
            }

            // These deletes run whether or not the rename happened. With mainVersion 2025 they
            // target the TCH_KERNAL key under the 2025\zh-CN branch; no other language branch is
            // touched.
            RegistryBase.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION");
            RegistryBase.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS");
            RegistryBase.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADER");
            return ret;
        }

        /// <summary>
        /// Reverses DeleteAecKernal and returns true only when a backup was moved back. The three
        /// registry values are written in every case.
        /// </summary>
        public static bool RecoverAecKernal(string mainVersion, string upgradeCode)
        {
            string? installPath = RegistryBase.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + upgradeCode, "InstallLocation");
            string AecKernalPath = Path.Combine(installPath ?? "", "ZwAecKernal.zrx");
            string AecKernalBackupPath = Path.Combine(installPath ?? "", "ZwAecKernal_backup.zrx");
            bool ret = false;
            // The live file must be absent, so an existing ZwAecKernal.zrx is never overwritten;
            // in that case the backup stays where it is.
            if (installPath != null && File.Exists(AecKernalBackupPath) && !File.Exists(AecKernalPath))
            {
                File.Move(AecKernalBackupPath, AecKernalPath);
                ret = true;
            }
            // Writes back the three values DeleteAecKernal removes: DESCRIPTION as an empty
            // string, LOADCTRLS passed as the text "9" with DWord kind, and LOADER naming the file
            // restored above.
            RegistryBase.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION", "", RegistryValueKind.String);
            RegistryBase.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS", "9", RegistryValueKind.DWord);

            RegistryBase.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADER", "ZwAecKernal.zrx", RegistryValueKind.String);
            return ret;
        }

        /// <summary>
        /// The form is constructed first so that its Checked result decides what happens; when
        /// Checked is false nothing is shown or logged.
        /// </summary>
        public static void CheckProc(string procName, string msg, string language, bool quiet)
        {
            //Start CheckProcForm
            CheckProcForm cpf = new CheckProcForm(procName, msg, language);
            if (cpf.Checked)
            {
                if (quiet)
                {
                    // In quiet mode the process name and message are only logged as a warning and
                    // the form is never run.
                    LogBase.Log.Warn(procName + " " + msg);
                }
                else
                {
                    // Application.Run blocks until the user closes the form.
                    Application.Run(cpf);
                }
            }
        }

        /// <summary>
        /// Perform installation and uninstallation operations on Zwcadm fonts in the ZALDELIX directory
        /// </summary>
        /// <param name="installPath"> The installation path of ZALDELIX</param>
        /// <param name="documentPath"> The document path of ZALDELIX</param>
        /// <param name="language"> Language type, such as zh-CN, en-US</param>
        /// <param name="operateType">Install, Uninstall</param>
        public static void ZwcadmOperate(string installPath, string documentPath, string language, string operateType, bool plugin)
        {
            // Both folders must exist; otherwise the method returns silently, with no log entry.
            if (!Directory.Exists(installPath) || !Directory.Exists(documentPath))
            {
                return;
            }
            var languages = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
            // The language must exactly match one of LanguageBase's locales, because it also names
            // the Support subfolder that receives the .lsp file.
            if (string.IsNullOrEmpty(language) || !languages.Contains(language))
            {
                return;
            }
            string installFontsPath = Path.Combine(installPath, "fonts");
            string zwcadmFontsPath = Path.Combine(installPath, "Zwcadm", "Fonts");
            // zh-CN selects the GB style set and every other supported language the ISO set; for
            // example, en-US copies documentPath\styles\ISO into documentPath\FixedStyles.
            string supportType = language == "zh-CN" ? "GB" : "ISO";
            string installSupportPath = Path.Combine(documentPath, "styles", supportType);
            string destinationFixedStylesPath = Path.Combine(documentPath, "FixedStyles");
            // The comparison ignores case, and any value other than install or uninstall does
            // nothing.
            if (operateType.ToLower() == "install")
            {
                // When plugin is true, fonts and the .lsp file are skipped and only the style
                // files are handled.
                if (!plugin)
                {
                    if (Directory.Exists(zwcadmFontsPath))
                    {
                        // Copies the Zwcadm\Fonts tree into installPath\fonts; whether existing
                        // files are overwritten is up to FileBase.CopyDirectory.
                        FileBase.CopyDirectory(zwcadmFontsPath, installFontsPath);
                    }

                    // Probes ZWCADM2000doc.lsp through ZWCADM2999doc.lsp and copies only the first
                    // one found. For example, if ZWCADM2024doc.lsp exists, it goes to
                    // installPath\Support\zh-CN\ZWCADM2024doc.lsp and replaces any earlier copy.
                    for (int i = 2000; i < 3000; i++)
                    {
                        string zwcadmDocLsp = string.Format("ZWCADM{0}doc.lsp", i);
                        string zwcadmDocPath = Path.Combine(installPath, "Zwcadm", zwcadmDocLsp);
                        if (File.Exists(zwcadmDocPath))
                        {
                            string destinationPath = Path.Combine(installPath, "Support", language, zwcadmDocLsp);
                            // Creates the Support\<language> folder when needed so that File.Copy
                            // does not fail on a missing directory.
                            if (!Directory.Exists(Path.GetDirectoryName(destinationPath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                            }
                            File.Copy(zwcadmDocPath, destinationPath, true);
                            break;
                        }
                    }
                }
                // Style files are copied in both plugin and non-plugin mode, as long as the chosen
                // GB or ISO folder exists.
                if (Directory.Exists(installSupportPath))
                {
                    FileBase.CopyDirectory(installSupportPath, destinationFixedStylesPath);
                }
            }
            else if (operateType.ToLower() == "uninstall")
            {
                if (!plugin)
                {
                    // Uninstall mirrors install: each file in the source fonts tree yields a
                    // relative path, and only the file with that path under installPath\fonts is
                    // deleted, so fonts from elsewhere stay.
                    foreach (var file in Directory.GetFiles(zwcadmFontsPath, "*.*", SearchOption.AllDirectories))
                    {
                        string relativePath = FileBase.GetRelativePath(zwcadmFontsPath, file);
                        string destinationPath = Path.Combine(installFontsPath, relativePath);
                        string directoryPath = Path.GetDirectoryName(destinationPath);
                        if (File.Exists(destinationPath))
                        {
                            File.Delete(destinationPath);
                        }
                        // The deleted file's own folder, which can be installPath\fonts itself, is
                        // removed when empty; parent folders above it are not walked.
                        if (Directory.Exists(directoryPath) && FileBase.IsDirectoryEmpty(directoryPath))
                        {
                            Directory.Delete(directoryPath);
                        }
                    }
                    // Deletes only the first ZWCADM<number>doc.lsp found in Support\<language>,
                    // matching the single copy made at install.
                    for (int i = 2000; i < 3000; i++)
                    {
                        string zwcadmDocLsp = string.Format("ZWCADM{0}doc.lsp", i);
                        string destinationPath = Path.Combine(installPath, "Support", language, zwcadmDocLsp);
                        if (File.Exists(destinationPath))
                        {
                            File.Delete(destinationPath);
                            break;
                        }
                    }
                }
                // Same mirrored removal for style files: only files under FixedStyles with a path
                // matching the GB or ISO source tree are deleted, along with their emptied folder.
                foreach (var file in Directory.GetFiles(installSupportPath, "*.*", SearchOption.AllDirectories))
                {
                    string relativePath = FileBase.GetRelativePath(installSupportPath, file);
                    string destinationPath = Path.Combine(destinationFixedStylesPath, relativePath);
                    string directoryPath = Path.GetDirectoryName(destinationPath);
                    if (File.Exists(destinationPath))
                    {
                        File.Delete(destinationPath);
                    }
                    if (Directory.Exists(directoryPath) && FileBase.IsDirectoryEmpty(directoryPath))
                    {
                        Directory.Delete(directoryPath);
                    }
                }
            }
        }

        /// <summary>
        /// Romove the leftover data
        /// </summary>
        /// <param name="manufacturer"> The manufacturer of the software, such as EVNOTEC</param>
        /// <param name="product"> The product name of the software, such as ZALDELIX</param>
        /// <param name="mainVersion"> The first version based on a year release, e.g. 2024, 2025</param>
        public static void RomoveLeftoverData(string? manufacturer, string? product, string mainVersion, string? installPath)
        {
            // The product name is upper-cased once, so the registry paths, folder paths and
            // shortcut name test all use that form.
            product = product.ToUpper();

            // Romove registry data for manufacturer keys in HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER
            List<string> rootKeyNames = new List<string>() { "HKLM", "HKCU" };
            List<string> manufactureNames = new List<string>();
            string? appDataFolder = GetFolderPath(SpecialFolder.ApplicationData);
            string? localAppDataFolder = GetFolderPath(SpecialFolder.LocalApplicationData);
            // The given manufacturer is always included, and EVNOTEC is added unless it is that
            // one already. This way EVNOTEC leftovers are checked in both cases and no name is
            // listed twice.
            manufactureNames.Add(manufacturer.ToUpper());
            if (manufacturer.ToLower() != "evnotec")
            {
                manufactureNames.Add("EVNOTEC");
            }
            // A single outer try means an exception in the registry or folder pass skips every
            // later step and is only logged as an error.
            try
            {
                foreach (var name in manufactureNames)
                {
                    // Three nested keys per manufacturer name are tried from deepest to
                    // shallowest, so each parent can become childless before it is checked:
                    // SOFTWARE\<name>\<PRODUCT>\<mainVersion>, then SOFTWARE\<name>\<PRODUCT>,
                    // then SOFTWARE\<name>.
                    string productNameMainVersion = @"SOFTWARE\" + name + @"\" + product + @"\" + mainVersion;
                    string productName = @"SOFTWARE\" + name + @"\" + product;
                    string manufacturerPath = @"SOFTWARE\" + name;
                    // HKLM and HKCU are each checked in both the 64-bit and 32-bit views. A key is
                    // deleted only when GetRegSubKeysByPath reports zero subkeys, so another
                    // version or product keeps its parent key in place.
                    foreach (var rootKeyName in rootKeyNames)
                    {
                        //Delete the key of product and manufactures included in Registry.Opened X64
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, productNameMainVersion, true).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, productNameMainVersion, RegistryBase.x64);
                            LogBase.Log.Info("x64 registry has been deleted: " + rootKeyName + @"\" + productNameMainVersion);
                        }
                        //Delete the key of product and manufactures included in Registry.Opened X86
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, productNameMainVersion, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, productNameMainVersion, RegistryBase.Win32);
                            LogBase.Log.Info("Win32 registry has been deleted: " + rootKeyName + @"\" + productNameMainVersion);
                        }
                        //Delete the product key in Registry if there are no other versions opened X64
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, productName, true).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, productName, RegistryBase.x64);
                            LogBase.Log.Info("x64 registry has been deleted: " + rootKeyName + @"\" + productName);
                        }
                        //Delete the product key in Registry if there are no other versions opened X86
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, productName, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, productName, RegistryBase.Win32);
                            LogBase.Log.Info("Win32 registry has been deleted: " + rootKeyName + @"\" + productName);
                        }
                        //Delete the manufacturers key in Registry if there are no other products opened X64
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, manufacturerPath, true).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, manufacturerPath, RegistryBase.x64);
                            LogBase.Log.Info("x64 registry has been deleted: " + rootKeyName + @"\" + manufacturerPath);
                        }
                        //Delete the manufacturers key in Registry if there are no other products opened X86
                        if (RegistryBase.GetRegSubKeysByPath(rootKeyName, manufacturerPath, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(rootKeyName, manufacturerPath, RegistryBase.Win32);
                            LogBase.Log.Info("Win32 registry has been deleted: " + rootKeyName + @"\" + manufacturerPath);
                        }
                    }
                }
                // Romove directories and files for manufacturers in AppData and LocalAppData
                List<string?> manufacturerRootPaths = new List<string?>();
                // Roaming and local AppData get the same folder pruning.
                manufacturerRootPaths.Add(appDataFolder);
                manufacturerRootPaths.Add(localAppDataFolder);
                foreach (var manufacturerRootPath in manufacturerRootPaths)
                {
                    foreach (var name in manufactureNames)
                    {
                        // Folders are removed from the bottom up (version, then product, then
                        // manufacturer), and each only when it has no files and no subfolders.
                        // Directory.Delete is not recursive here, so a version folder that still
                        // has content keeps all three folders.
                        string productPath = Path.Combine(manufacturerRootPath, name, product, mainVersion);
                        if (Directory.Exists(productPath))
                        {
                            string[] files = Directory.GetFiles(productPath);
                            string[] subDirectories = Directory.GetDirectories(productPath);
                            if (files.Length == 0 && subDirectories.Length == 0)
                            {
                                Directory.Delete(productPath);
                            }
                        }
                        string manufacturerPath = Path.Combine(manufacturerRootPath, name, product);
                        if (Directory.Exists(manufacturerPath))
                        {
                            string[] files = Directory.GetFiles(manufacturerPath);
                            string[] subDirectories = Directory.GetDirectories(manufacturerPath);
                            if (files.Length == 0 && subDirectories.Length == 0)
                            {
                                Directory.Delete(manufacturerPath);
                            }
                        }
                        string productRootPath = Path.Combine(manufacturerRootPath, name);
                        if (Directory.Exists(productRootPath))
                        {
                            string[] files = Directory.GetFiles(productRootPath);
                            string[] subDirectories = Directory.GetDirectories(productRootPath);
                            if (files.Length == 0 && subDirectories.Length == 0)
                            {
                                Directory.Delete(productRootPath);
                            }
                        }
                    }
                }
                //Clean up pinned shortcuts and task bar buttons
                LogBase.Log.Info("Starting to clean up the shortcut cache for product " + product + "...");
                // Shortcut cleanup has its own try, so a failure here is logged as a warning
                // without reaching the outer error log.
                try
                {
                    // Without an existing install folder no shortcut can be matched, so this step
                    // is skipped with a warning.
                    if (Directory.Exists(installPath))
                    {
                        // Only the User Pinned folder under roaming AppData is scanned,
                        // recursively, for .lnk files.
                        List<string> roamingPaths = new List<string> { 
                            Path.Combine(appDataFolder, "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned"), 
                        };
                        foreach (var roamingPath in roamingPaths)
                        {
                            foreach (var file in Directory.GetFiles(roamingPath, "*.lnk", SearchOption.AllDirectories))
                            {
                                // Each shortcut has its own try: a file that cannot be loaded or
                                // deleted is logged and the scan continues with the next one.
                                try
                                {
                                    WindowsShortcut shortcut = WindowsShortcut.Load(file);
                                    // Both the working directory and the target must lie under
                                    // installPath before the three name tests are tried.
                                    if (FileBase.IsSubPath(shortcut.WorkingDirectory, installPath) && FileBase.IsSubPath(shortcut.Path, installPath))
                                    {
                                        // Any one of three matches is enough. With product "ZALDELIX"
                                        // and mainVersion "2025", these are: a file name of "ZALDELIX
                                        // 2025" (case-insensitive); a target under
                                        // installPath\ZALDELIX; or arguments that contain "/p
                                        // ZALDELIX2025 /cp ZALDELIX" once quotes are removed.
                                        if (Path.GetFileNameWithoutExtension(file).ToUpper() == product + " " + mainVersion ||
                                            FileBase.IsSubPath(shortcut.Path, Path.Combine(installPath, product)) ||
                                            shortcut.Arguments
                                                .Replace("\"", "")
                                                .Replace("'", "")
                                                .Contains("/p " + product + mainVersion + " /cp " + product))
                                        {
                                            // The shortcut is deleted before its folder is
                                            // checked, so the emptiness test sees the folder
                                            // without it.
                                            File.Delete(file);
                                            var parentDirectory = Directory.GetParent(file);
                                            // Only the direct parent folder is removed, and only
                                            // when it is empty and not named ImplicitAppShortcuts.
                                            if (FileBase.IsDirectoryEmpty(parentDirectory.FullName) && (parentDirectory.Name != "ImplicitAppShortcuts"))
                                            {
                                                parentDirectory.Delete();
                                            }
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    LogBase.Log.Warn("Failed to process shortcut file: " + file + ", skipping this file, error: " + exception.Message);
                                }
                            }

                        }
                        
                        LogBase.Log.Info("The shortcut cache for product " + product + " has been cleaned up.");
                    }
                    else
                    {
                        LogBase.Log.Warn("Clearing shortcut cache failed: unable to retrieve the installation path.");
                    }

                }
                catch (Exception exception)
                {
                    LogBase.Log.Warn("Failed to clear the shortcut cache for product " + product + ", error: " + exception.Message);
                }

            }
            catch (Exception exception)
            {
                LogBase.Log.Error("Failed to romove leftover data, Reason for failure:" + exception.Message);
            }
        }

        /// <summary>
        /// Proceed a forced clean by removing specific files and directories.
        /// </summary>
        /// <param name="product">The product name to clean.</param>
        /// <param name="mainVersion">The main version of the product.</param>
        /// <param name="language">Language type, such as zh-CN, en-US</param>
        /// <param name="versonType">The version type of the product.</param>
        public static void ForceClean(string product, string mainVersion, string language, string versonType)
        {
            // Validation failures are logged and the method returns; any later exception,
            // including the missing-install one thrown below, lands in the outer catch and is only
            // logged.
            try
            {
                LogBase.Log.Info("Force clean started…");
                var languages = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
                // The product must equal one of the distinct values of ProductBase.ProductCode,
                // compared case-sensitively.
                var supportedProducts = ProductBase.ProductCode.Values.Distinct().ToList();
                if (!supportedProducts.Contains(product))
                {
                    LogBase.Log.Error("Product " + product + " is wrong, currently supported products: " + string.Join(",", supportedProducts));
                    return;
                }

                // The same locale check as ZwcadmOperate, except that here a bad value is logged
                // as an error with the supported list.
                if (string.IsNullOrEmpty(language) || !languages.Contains(language))
                {
                    LogBase.Log.Error("Language type " + language + " is wrong, currently supported languages: " + string.Join(",", languages));
                    return;
                }

                string appDataFolder = GetFolderPath(SpecialFolder.ApplicationData);
                string localAppDataFolder = GetFolderPath(SpecialFolder.LocalApplicationData);
                // Paths are scoped to version and language; for example, with mainVersion 2025 and
                // language en-US the roaming path ends in <product>\2025\en-US.
                string appDataProductPath = Path.Combine(appDataFolder, "EVNOTEC", product, mainVersion, language);
                string localProductPath = Path.Combine(localAppDataFolder, "EVNOTEC", product, mainVersion, language);
                string uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                ProductBase.Product product1 = new ProductBase.Product(product, versonType, mainVersion, language);
                // The install location is looked up in the Uninstall entry named by the Product's
                // FirstGuid, and it must exist for the clean to continue.
                string? installPath = RegistryBase.GetRegByPath("HKLM", Path.Combine(uninstallRegPath, product1.FirstGuid.ToString()), "InstallLocation");
                if (string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath))
                {
                    LogBase.Log.Error("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installPath + ".");
                    throw new Exception("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installPath + ".");
                }

                List<string> errors = new List<string>();
                // Runs up to four passes (attempt 0 through 3), sleeping 500 ms after each pass
                // that throws. A failure on the last pass is rethrown with only its message and
                // then logged by the outer catch.
                for (int attempt = 0; attempt <= 3; attempt++)
                {
                    try
                    {
                        // Only ZWARCH has a file list; for any other product a pass records no
                        // errors and the loop exits after the first attempt.
                        if (product.ToUpper() == "ZWARCH")
                        {
                            List<string> filesPath = new List<string>();
                            // Two DLLs sit at the language folder root and seven files under
                            // Support. Each entry is deleted as a file, or recursively as a folder
                            // when a directory has that name and is not a drive root.
                            filesPath.Add(Path.Combine(appDataProductPath, "libcrypto-1_1-x64.dll"));
                            filesPath.Add(Path.Combine(appDataProductPath, "libssl-1_1-x64.dll"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZWARCHMenu.mnc"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZWARCHMenu.mnu"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZwAtkw.idx"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZALDELIX.CUIX"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZWARCH.cuix"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZWARCHToolbar.cuix"));
                            filesPath.Add(Path.Combine(appDataProductPath, "Support", "ZWARCHEarly.cuix"));

                            foreach (var filePath in filesPath)
                            {
                                try
                                {
                                    if (File.Exists(filePath))
                                    {
                                        File.Delete(filePath);
                                    }
                                    else if (Directory.Exists(filePath) && !FileBase.IsDriveRoot(filePath))
                                    {
                                        Directory.Delete(filePath, true);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // An identical message is stored only once, so the combined
                                    // text names each failure a single time.
                                    var error = "Unable to delete file: " + filePath + ", " + filePath + ", Reason for failure: " + exception.Message;
                                    if (!errors.Contains(error))
                                    {
                                        errors.Add(error);
                                    }
                                }
                            }
                        }

                        // Any recorded error turns the pass into an exception, so the catch below
                        // can wait and retry.
                        if (errors.Count == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception((string.Join("\n", errors)));
                        }
                    }
                    catch (Exception exception)
                    {
                        
                        if (attempt == 3)
                        {
                            throw new Exception(exception.Message);
                        }
                        Thread.Sleep(500);
                    }
                }
                LogBase.Log.Info("Force clean completed.");
            }
            catch (Exception exception)
            {
                LogBase.Log.Error("Failed to force clean, Reason for failure: " + exception.Message);
            }
        }

        /// <summary>
        /// Quiet mode never shows the form: it calls rsf.RestartSystem only when restartSystem is
        /// true and otherwise just logs. In interactive mode the restartSystem flag is not read and
        /// the form is run until it closes.
        /// </summary>
        public static void RestartSystem(string language, string msg, bool quiet, bool useTiming, bool restartSystem)
        {
            //Start RestartSystemForm
            RestartSystemForm rsf = new RestartSystemForm(msg, language, useTiming);
            if (quiet)
            {
                if (restartSystem)
                {
                    LogBase.Log.Info("The program executes silently and will restart the system.");
                    rsf.RestartSystem();
                }
                else
                {
                    LogBase.Log.Info("The program executes silently and does not restart the system.");
                }
            }
            else
            {
                Application.Run(rsf);
            }
        }
    }
}
