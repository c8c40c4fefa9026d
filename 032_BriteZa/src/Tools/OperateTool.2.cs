/*
 * Static helpers for an installer tool that disable, restore, copy, clean up and prompt around an
 * installed product. DeleteAecKernal renames a .zrx module to a _backup name and removes three
 * loader registry values. RecoverAecKernal renames the file back and rewrites those values. Both
 * find the folder through the InstallLocation value under the Uninstall key named by the given
 * code. Other methods copy or delete font, style and .lsp files, remove empty registry keys and
 * AppData folders, delete matching pinned shortcuts, force-delete a fixed file list with retries,
 * and show a check or restart form unless running quiet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsShortcutFactory;
using BriteZa.Bases;
using BriteZa.Forms;
using File = System.IO.File;
namespace BriteZa.Tools
{
    /// <summary>
    /// All members are static and keep no instance state, so every call reads the registry and file
    /// system again.
    /// </summary>
    internal class OperateTool
    {
        /// <summary>
        /// 安图凯进程相关操作 包括删除安图凯注册表和文件 以及恢复注册表和文件
        /// </summary>
        /// <param name="operateType">操作类型:[Delete,Recover]</param>
        /// <param name="mainVersion"></param>
        public static void AecKernalOperate(string operateType, string mainVersion, string upgradeCode)
        {
            // operateType is compared case-sensitively, so "delete" or "recover" in lower case
            // falls through to the error box; the bool results of both calls are discarded here.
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
                // Only an informational message box is shown; nothing is thrown or returned, so
                // the caller gets no signal that the request was rejected.
                MessageBox.Show("The operation type is wrong. It should be: [Delete, Recover], but it is actually: " + operateType, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 安图凯进程相关操作 包括删除安图凯注册表和文件 以及恢复注册表和文件
        /// </summary>
        public static bool DeleteAecKernal(string mainVersion, string upgradeCode)
        {
            // InstallLocation is read from HKLM under the Uninstall subkey named by upgradeCode;
            // the final true is passed through to RegistryBase.
            var installLocation = RegistryBase.GetRegByPath(@"HKLM", $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{upgradeCode}", "InstallLocation", true);


            // The module is disabled by renaming it to the _backup name rather than deleting it,
            // so RecoverAecKernal can move the same file back.
            var sourceKernal = Path.Combine(installLocation, "ZwAecKernal.zrx");
            var targetKernal = Path.Combine(installLocation, "ZwAecKernal_backup.zrx");

            var isSuccessDelete = false;
            // The rename is attempted only when the module exists, but the registry values below
            // are removed in every case, even when no file was renamed.
            if (installLocation != null && File.Exists(sourceKernal))
            {
                // Starting at Retry enters the loop once. Each pass ends in one of three ways: a
                // rename, which succeeds; Cancel; or another pass after the user clicks Retry.
                var result = DialogResult.Retry;
                while (result == DialogResult.Retry)
                {
                    // A locked file cannot be moved, so the user is asked to close the locking
                    // processes before File.Move runs.
                    if (FileBase.IsFileInUse(sourceKernal))
                    {
                        // 获取占用进程得字典列表
                        var matchesList = FileBase.GetProcessesLockingFile(sourceKernal);

                        // 取出字典中的某个键对应的列表
                        var filteredProcessInfo = matchesList.Select(match => match["exeName"]).ToArray();


                        // Each entry in the locking-process list is a dictionary, and only its
                        // exeName value is shown, one per line. An empty list still gets the
                        // generic prompt, because IsFileInUse has already reported a lock.
                        if (matchesList.Count == 0)
                        {
                            result = MessageBox.Show($"The file {sourceKernal} is occupied, please terminate the occupied process and try again.", "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                        }
                        else
                        {
                            result = MessageBox.Show($"The file {sourceKernal} is occupied by the following processes. Please terminate the occupied processes and try again.\n\n{string.Join("\n", filteredProcessInfo)}", "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                        }


                        // Cancel leaves isSuccessDelete false, so the method reports failure but
                        // still deletes the registry values below.
                        if (result == DialogResult.Cancel)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // File.Move throws when the destination exists, so any older backup is
                        // deleted first and replaced by the current module.
                        if (File.Exists(targetKernal))
                        {
                            File.Delete(targetKernal);
                        }

                        File.Move(sourceKernal, targetKernal);
                        isSuccessDelete = true;
                        break;
                    }
                }
            }



            // These are the same three values under the TCH_KERNAL key for mainVersion that
            // RecoverAecKernal writes back, so disable and restore match on the registry side.
            RegistryBase.DeleteRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION");
            RegistryBase.DeleteRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS");
            RegistryBase.DeleteRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "LOADER");


            // The result is true only when the file was renamed; a missing module and a cancelled
            // prompt both return false.
            return isSuccessDelete;
        }


        /// <summary>
        /// Reverses DeleteAecKernal: it moves the _backup file back to the module name and rewrites
        /// the three loader values. It returns true only when the file was moved.
        /// </summary>
        public static bool RecoverAecKernal(string mainVersion, string upgradeCode)
        {

            var installLocation = RegistryBase.GetRegByPath(@"HKLM", $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{upgradeCode}", "InstallLocation", true);


            var sourceKernal = Path.Combine(installLocation, "ZwAecKernal.zrx");
            var targetKernal = Path.Combine(installLocation, "ZwAecKernal_backup.zrx");

            var isSuccessRecover = false;
            // The move happens only when the backup exists and the module does not. An install
            // that was already restored, or never disabled, is left alone, and File.Move cannot
            // meet an existing destination.
            if (installLocation != null && File.Exists(targetKernal) && !File.Exists(sourceKernal))
            {
                File.Move(targetKernal, sourceKernal);
                isSuccessRecover = true;
            }

            // The values are written even when no file was moved, and LOADER names the same file
            // the rename restores. DESCRIPTION is written as an empty string and LOADCTRLS as a
            // DWord from the string "9"; SetRegByPath handles the conversion.
            RegistryBase.SetRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION", "", RegistryValueKind.String);
            RegistryBase.SetRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS", "9", RegistryValueKind.DWord);
            RegistryBase.SetRegByPath(@"HKLM", $@"SOFTWARE\EvnoTec\ZALDELIX\{mainVersion}\zh-CN\Applications\TCH_KERNAL", "LOADER", "ZwAecKernal.zrx", RegistryValueKind.String);


            return isSuccessRecover;
        }

        /// <summary>
        /// 检测参数进程
        /// </summary>
        /// <param name="procName">进程名称</param>
        /// <param name="msg">弹出消息内容</param>
        /// <param name="language">语言Locale zh-CN等</param>
        /// <param name="quiet">静默运行</param>
        public static void CheckProc(string procName, string msg, string language, bool quiet)
        {


            // Checked is read right after construction, so whatever check CheckProcForm performs
            // must already have run in its constructor. When Checked is false, nothing is logged
            // or shown.
            var checkForm = new CheckProcForm(procName, msg, language);

            if (checkForm.Checked)
            {
                // In quiet mode the message goes to the warning log instead of a window, and the
                // method returns without running the form.
                if (quiet)
                {
                    LogBase.Log.Warn($"{procName} {msg}");
                    return;
                }

                // Application.Run shows the form and blocks this thread until the form closes.
                Application.Run(checkForm);
            }

        }


        /// <summary>
        /// ZWCADM相关操作,主要复制或删除ZWCADM字体文件至安装目录
        /// </summary>
        /// <param name="installPath">安装目录</param>
        /// <param name="documentPath">用户文档目录</param>
        /// <param name="language">产品语言:zh-CN, etc</param>
        /// <param name="operateType">操作类型:[install, uninstall]</param>
        /// <param name="plugin">是否作为插件运行</param>
        public static void ZwcadmOperate(string installPath, string documentPath, string language, string operateType, bool plugin)
        {
            // If either folder is missing, the method returns silently before any copy or delete.
            if (!Directory.Exists(installPath) || !Directory.Exists(documentPath))
            {
                return;
            }
            // language must be one of the locales in LanguageBase.LanguageList; otherwise the
            // method does nothing.
            var languageList = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
            if (string.IsNullOrEmpty(language) || !languageList.Contains(language))
            {
                return;
            }
            // zaldelix_fonts receives the files from zwcadm_fonts on install. On uninstall, only
            // files whose relative paths also exist in zwcadm_fonts are deleted from it.
            string zaldelix_fonts = Path.Combine(installPath, "fonts");
            string zwcadm_fonts = Path.Combine(installPath, @"Zwcadm\Fonts");

            // 获取体系, 判断是 iso 还是 GB
            string zwStyleDirName = language == "zh-CN" ? "GB" : "ISO";


            // Only zh-CN selects the GB style folder; every other supported locale uses ISO. For
            // example, documentPath D:\Docs with zh-CN gives D:\Docs\styles\GB as the source and
            // D:\Docs\FixedStyles as the target.
            string userStyle = Path.Combine(documentPath, "styles", zwStyleDirName);
            string userFixedStyle = Path.Combine(documentPath, "FixedStyles");


            // operateType is lowered, so Install or INSTALL also match. Any other value does
            // nothing after the checks above.
            if (operateType.ToLower() == "install")
            {
                // When running as a plugin, the install-folder steps are skipped and only the user
                // style copy runs.
                if (!plugin)
                {

                    //ZWCADM版本
                    if (Directory.Exists(zwcadm_fonts))
                    {
                        // The font folder is merged into the existing fonts folder, with the true
                        // flag passed through to FileBase.CopyDirectory.
                        FileBase.CopyDirectory(zwcadm_fonts, zaldelix_fonts, true);
                    }


                    // Probes the numbered doc.lsp names from 2000 through 2999 and copies only the
                    // first one found. For example, if 2024 is the lowest present, that file alone
                    // is copied under Support\<language> with the same name, replacing any
                    // existing copy.
                    for (int i = 2000; i < 3000; i++)
                    {
                        var doc_name = $"ZWCADM{i}doc.lsp";
                        string src_docName = Path.Combine(installPath, "Zwcadm", doc_name);
                        if (File.Exists(src_docName))
                        {
                            string dest_docName = Path.Combine(installPath, "Support", language, doc_name);
                            // The Support\<language> folder may not exist yet, so it is created
                            // first; File.Copy would otherwise fail on the missing folder.
                            if (!Directory.Exists(Path.GetDirectoryName(dest_docName)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(dest_docName));
                            }
                            File.Copy(src_docName, dest_docName, true);
                            break;
                        }
                    }
                }

                // 复制新体系字体至用户文档体系文件夹
                if (Directory.Exists(userStyle))
                {
                    // Copies the GB or ISO style folder into FixedStyles with the same true flag
                    // as the font copy. This runs for plugin and non-plugin installs alike.
                    FileBase.CopyDirectory(userStyle, userFixedStyle, true);
                }
            }
            else if (operateType.ToLower() == "uninstall")
            {
                // Uninstall mirrors install: only files whose relative path exists in the source
                // folder are deleted, so other files in the target folder stay.
                if (!plugin)
                {
                    //ZWCADM版本的
                    var fileFullSourcePaths = Directory.GetFiles(zwcadm_fonts, "*.*", SearchOption.AllDirectories);


                    // For each source file, e.g. Zwcadm\Fonts\sub\a.shx, the relative path
                    // sub\a.shx is joined to the fonts folder and that file is deleted.
                    foreach (var tmp_fileFullSourcePath in fileFullSourcePaths)
                    {
                        // 获取相对路径
                        var fixedRelativePath = FileBase.GetRelativePath(zwcadm_fonts, tmp_fileFullSourcePath);


                        var targetFilePath = Path.Combine(zaldelix_fonts, fixedRelativePath);
                        var targetFolder = Path.GetDirectoryName(targetFilePath);

                        if (File.Exists(targetFilePath))
                        {
                            File.Delete(targetFilePath);
                        }

                        // The folder holding the deleted file is removed once it is empty. This
                        // non-recursive delete removes just that one level, which can be the fonts
                        // folder itself when a top-level file was the last one.
                        if (Directory.Exists(targetFolder) && FileBase.IsDirectoryEmpty(targetFolder))
                        {
                            Directory.Delete(targetFolder);
                        }
                    }

                    // Deletes only the first numbered doc.lsp found under Support\<language>,
                    // matching the single file that install copied.
                    for (int i = 2000; i < 3000; i++)
                    {

                        var doc_name = $"ZWCADM{i}doc.lsp";
                        var dest_docName = Path.Combine(installPath, "Support", language, doc_name);
                        if (File.Exists(dest_docName))
                        {
                            File.Delete(dest_docName);
                            break;
                        }
                    }
                }

                // 将新体系字体删除
                var userFixedFullSourcePaths = Directory.GetFiles(userStyle, "*.*", SearchOption.AllDirectories);
                // The user style files get the same relative-path deletion: each file under the GB
                // or ISO folder removes its namesake in FixedStyles, and any folder left empty
                // there is deleted.
                foreach (var tmp_fileFullSourcePath in userFixedFullSourcePaths)
                {
                    // 获取相对路径
                    var fixedRelativePath = FileBase.GetRelativePath(userStyle, tmp_fileFullSourcePath);


                    var targetFilePath = Path.Combine(userFixedStyle, fixedRelativePath);
                    var targetFolder = Path.GetDirectoryName(targetFilePath);

                    if (File.Exists(targetFilePath))
                    {
                        File.Delete(targetFilePath);
                    }

                    if (Directory.Exists(targetFolder) && FileBase.IsDirectoryEmpty(targetFolder))
                    {
                        Directory.Delete(targetFolder);
                    }
                }



            }


        }



        /// <summary>
        /// 尝试移除残留数据
        /// </summary>
        /// <param name="manufacturer"></param>
        /// <param name="product"></param>
        /// <param name="mainVersion"></param>
        /// <param name="installPath"></param>
        public static void RomoveLeftoverData(string manufacturer, string product, string mainVersion, string installPath)
        {
            // 将product转换成大写
            product = product.ToUpper();
            // Both hives are cleaned, and they are passed by name for RegistryBase to resolve.
            var regKeys = new List<string> { "HKLM", "HKCU" };
            var manufacturerList = new List<string>();

            var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var localAppdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // The list holds the given manufacturer, plus the built-in vendor name unless the
            // input already equals it (case-insensitively). Another name therefore gives two
            // entries; the vendor name itself gives one.
            manufacturerList.Add(manufacturer.ToUpper());

            if (manufacturer.ToLower() != "evnotec")
            {
                manufacturerList.Add("EVNOTEC");

            }

            // One try wraps all the cleanup, so the first exception outside the shortcut block
            // skips every later step and is only logged as an error.
            try
            {
                // 删除乱七八糟的注册表
                foreach (string tmp_manu in manufacturerList)
                {
                    // Keys are pruned from the deepest level up: version, then product, then
                    // manufacturer. Deleting a child that has no subkeys can leave its parent with
                    // none, so the parent is removed in the same pass. For example, SOFTWARE\M\P\V
                    // goes first, then SOFTWARE\M\P if it has no subkeys left.
                    var tmp_manufacturerPath = $"SOFTWARE\\{tmp_manu}";
                    var tmp_productPath = $"{tmp_manufacturerPath}\\{product}";
                    var tmp_productVersionPath = $"{tmp_productPath}\\{mainVersion}";

                    foreach (var tmp_key in regKeys)
                    {
                        // 主版本
                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_productVersionPath).Count == 0)
                        {

                            // Each level is checked and deleted twice: once through the default
                            // subkey lookup with the x64 delete, and once through the lookup with
                            // false paired with the Win32 delete, so both registry views are
                            // covered.
                            RegistryBase.DeleteRegByPath(tmp_key, tmp_productVersionPath, RegistryBase.x64);
                            LogBase.Log.Info($"x64 registry has been deleted: {tmp_key}\\{tmp_productVersionPath}");
                        }

                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_productVersionPath, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(tmp_key, tmp_productVersionPath, RegistryBase.Win32);
                            LogBase.Log.Info($"Win32 registry has been deleted: {tmp_key}\\{tmp_productVersionPath}");
                        }

                        // 产品名
                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_productPath).Count == 0)
                        {

                            RegistryBase.DeleteRegByPath(tmp_key, tmp_productPath, RegistryBase.x64);
                            LogBase.Log.Info($"x64 registry has been deleted: {tmp_key}\\{tmp_productPath}");
                        }

                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_productPath, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(tmp_key, tmp_productPath, RegistryBase.Win32);
                            LogBase.Log.Info($"Win32 registry has been deleted: {tmp_key}\\{tmp_productPath}");
                        }

                        // 厂商
                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_manufacturerPath).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(tmp_key, tmp_manufacturerPath, RegistryBase.x64);
                            LogBase.Log.Info($"x64 registry has been deleted: {tmp_key}\\{tmp_manufacturerPath}");
                        }

                        if (RegistryBase.GetRegSubKeysByPath(tmp_key, tmp_manufacturerPath, false).Count == 0)
                        {
                            RegistryBase.DeleteRegByPath(tmp_key, tmp_manufacturerPath, RegistryBase.Win32);
                            LogBase.Log.Info($"Win32 registry has been deleted: {tmp_key}\\{tmp_manufacturerPath}");
                        }
                    }
                }

                // 删除空文件夹

                var paths = new List<string>();
                // The Roaming and Local AppData roots get the same bottom-up pass as the registry.
                // The version, product and manufacturer folders are each deleted only when they
                // hold no files and no subfolders.
                paths.Add(appdata);
                paths.Add(localAppdata);

                foreach (var tmp_path in paths)
                {

                    foreach (var tmp_man in manufacturerList)
                    {
                        // Paths take the form root\manufacturer\product\mainVersion with both
                        // names upper-cased; Windows paths ignore case, so existing folders still
                        // match.
                        var productMainVersion = Path.Combine(tmp_path, tmp_man, product, mainVersion);

                        if (Directory.Exists(productMainVersion))
                        {
                            var filesInSubfolder = Directory.GetFiles(productMainVersion);
                            var directoriesInSubfolder = Directory.GetDirectories(productMainVersion);
                            if (filesInSubfolder.Length == 0 && directoriesInSubfolder.Length == 0)
                            {
                                Directory.Delete(productMainVersion);
                            }
                        }

                        var productRoot = Path.Combine(tmp_path, tmp_man, product);

                        if (Directory.Exists(productRoot))
                        {
                            var filesInSubfolder = Directory.GetFiles(productRoot);
                            var directoriesInSubfolder = Directory.GetDirectories(productRoot);
                            if (filesInSubfolder.Length == 0 && directoriesInSubfolder.Length == 0)
                            {
                                Directory.Delete(productRoot);
                            }
                        }

                        var manufacturerPath = Path.Combine(tmp_path, tmp_man);

                        if (Directory.Exists(manufacturerPath))
                        {
                            var filesInSubfolder = Directory.GetFiles(manufacturerPath);
                            var directoriesInSubfolder = Directory.GetDirectories(manufacturerPath);
                            if (filesInSubfolder.Length == 0 && directoriesInSubfolder.Length == 0)
                            {
                                Directory.Delete(manufacturerPath);
                            }

                        }

                    }

                }

                // The install folder is removed only when it is completely empty, because
                // Directory.Delete here is not recursive.
                if (Directory.Exists(installPath))
                {
                    var filesInSubfolder = Directory.GetFiles(installPath);
                    var directoriesInSubfolder = Directory.GetDirectories(installPath);
                    if (filesInSubfolder.Length == 0 && directoriesInSubfolder.Length == 0)
                    {
                        LogBase.Log.Info($"Start deleting the installation directory: {installPath}");
                        Directory.Delete(installPath);
                        LogBase.Log.Info($"The installation directory has been deleted: {installPath}");
                    }
                }


                // 桌面快捷方式不好判断什么情况，有些用户可能不属于我们安装，我们只删除快速启动栏中的
                LogBase.Log.Info($"Starting to clean up the shortcut cache for product {product}...");

                // A nested try makes a failure in shortcut cleanup a logged warning that does not
                // reach the outer error handler.
                try
                {
                    // 1. 删除 Quick Launch（任务栏快速启动图标）
                    if (Directory.Exists(installPath))
                    {
                        // Pinned taskbar shortcuts are searched recursively under the roaming User
                        // Pinned folder. If that folder is missing, GetFiles throws into the
                        // warning catch below.
                        var quickLaunchPath2 = Path.Combine(
                            appdata,
                            "Microsoft",
                            "Internet Explorer",
                            "Quick Launch",
                            "User Pinned"
                        );

                        var quicklaunchFiles = Directory.GetFiles(
                            quickLaunchPath2,
                            "*.lnk",
                            SearchOption.AllDirectories);

                        foreach (var shortcutFile in quicklaunchFiles)
                        {
                            try
                            {
                                // Each shortcut is handled in its own try, so one unreadable .lnk
                                // only skips that file.
                                var shortcut = WindowsShortcut.Load(shortcutFile);

                                // A shortcut qualifies only when both its working directory and
                                // its target lie under installPath, and it must then also pass one
                                // of the three tests below.
                                if (FileBase.IsSubPath(shortcut.WorkingDirectory, installPath) && FileBase.IsSubPath(shortcut.Path, installPath))
                                {
                                    // The tests are: the file name in upper case equals product, a
                                    // space and mainVersion, e.g. "ABC 2024" for product ABC and
                                    // version 2024; the target lies under installPath\product; or
                                    // the arguments, with quotes stripped, contain "/p ABC2024 /cp
                                    // ABC".
                                    if (Path.GetFileNameWithoutExtension(shortcutFile).ToUpper() == product + " " + mainVersion
                                        || FileBase.IsSubPath(shortcut.Path, Path.Combine(installPath, product))
                                        || shortcut.Arguments.Replace("\"", "").Replace("'", "").Contains($"/p {product + mainVersion} /cp {product}"))
                                    {
                                        File.Delete(shortcutFile);

                                        var parentDirectory = Directory.GetParent(shortcutFile);

                                        // After a deletion the parent folder is removed once
                                        // empty, except a folder named ImplicitAppShortcuts, which
                                        // is kept.
                                        if (FileBase.IsDirectoryEmpty(parentDirectory.FullName) && parentDirectory.Name != "ImplicitAppShortcuts")
                                        {
                                            parentDirectory.Delete();
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                LogBase.Log.Warn(
                                    $"Failed to process shortcut file: {shortcutFile}, skipping this file, error: {ex.Message}"
                                );
                            }
                        }

                        LogBase.Log.Info($"The shortcut cache for product {product} has been cleaned up.");
                    }
                    else
                    {
                        // This branch runs whenever installPath no longer exists, including when
                        // it was just deleted as empty above.
                        LogBase.Log.Warn("Clearing shortcut cache failed: unable to retrieve the installation path.");
                    }
                }
                catch (Exception ex)
                {
                    LogBase.Log.Warn(
                        $"Failed to clear the shortcut cache for product {product}, error: {ex.Message}"
                    );
                }


            }
            catch (Exception ex)
            {

                // Any failure in the registry or folder pruning ends up here as a single error log
                // entry; nothing is rethrown to the caller.
                LogBase.Log.Error($"Failed to romove leftover data, Reason for failure:{ex.Message}");
            }
        }



        /// <summary>
        /// 强制清理，主要针对ZWARCH
        /// </summary>
        /// <param name="product"></param>
        /// <param name="mainVersion"></param>
        /// <param name="language"></param>
        /// <param name="versonType"></param>
        public static void ForceClean(string product, string mainVersion, string language, string versonType)
        {
            try
            {
                LogBase.Log.Info($"Force clean started…");

                // The product and the language are both validated against the known lists before
                // anything is touched; an unknown value logs an error and returns.
                var languageList = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
                // Distinct removes repeated names, since several product codes can map to the same
                // product.
                var productList = ProductBase.ProductCode.Values.Distinct().ToList();
                if (!productList.Contains(product))
                {
                    LogBase.Log.Error($"Product {product} is wrong, currently supported products: {string.Join(",", productList)}");
                    return;
                }
                if (string.IsNullOrEmpty(language) || !languageList.Contains(language))
                {

                    LogBase.Log.Error($"Language type {language} is wrong, currently supported languages: {string.Join(",", languageList)}");
                    return;
                }

                var appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                // Per-user files are looked up under Roaming\<fixed vendor
                // folder>\product\mainVersion\language.
                var mainfolderInAppData = Path.Combine(appdata, $"EVNOTEC\\{product}\\{mainVersion}\\{language}");




                var uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";


                // The Product built from these four arguments supplies FirstGuid, which names the
                // Uninstall subkey whose InstallLocation must exist.
                var productInfoBase = new ProductBase.Product(product, versonType, mainVersion, language);

                var installDir = RegistryBase.GetRegByPath(@"HKLM", Path.Combine(uninstallRegPath, productInfoBase.FirstGuid.ToString()), "InstallLocation", true);

                // A missing or empty install folder is fatal: the exception goes straight to the
                // outer catch and is logged there as a force-clean failure.
                if (string.IsNullOrEmpty(installDir) || !Directory.Exists(installDir))
                {
                    LogBase.Log.Error($"Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: {installDir}.");
                    throw new Exception($"Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: {installDir}.");
                }

                var errList = new List<string>();
                // Allows up to four attempts, i from 0 to 3, with a 500 ms pause after each
                // failure. The fourth failure rethrows its message to the outer catch.
                for (int i = 0; i <= 3; i++)
                {
                    try
                    {
                        // Only this one product name, compared in upper case, has a file list. For
                        // any other product nothing is deleted and the loop exits on its first
                        // pass.
                        if (product.ToUpper() == "ZWARCH")
                        {
                            var fileList = new List<string>();

                            fileList.Add(Path.Combine(mainfolderInAppData, @"libcrypto-1_1-x64.dll"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"libssl-1_1-x64.dll"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZWARCHMenu.mnc"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZWARCHMenu.mnu"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZwAtkw.idx"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZALDELIX.CUIX"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZWARCH.cuix"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZWARCHToolbar.cuix"));
                            fileList.Add(Path.Combine(mainfolderInAppData, @"Support\ZWARCHEarly.cuix"));


                            foreach (var tmp_path in fileList)
                            {
                                try
                                {
                                    // Each entry is deleted as a file, or recursively as a folder
                                    // if a folder has that name; a missing path is skipped without
                                    // error.
                                    if (File.Exists(tmp_path))
                                    {
                                        File.Delete(tmp_path);
                                    }
                                    else if (Directory.Exists(tmp_path))
                                    {
                                        Directory.Delete(tmp_path, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    var msg = $"Unable to delete file: {tmp_path}, {tmp_path}, Reason for failure: {ex.Message}";
                                    // Messages are added only once, so the same failure on a later
                                    // attempt does not produce a second line.
                                    if (!errList.Contains(msg))
                                    {
                                        errList.Add(msg);
                                    }

                                }
                            }



                        }

                        // An empty error list ends the loop. Otherwise the joined messages are
                        // thrown into the catch below, which triggers the next attempt.
                        if (errList.Count == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception(string.Join("\n", errList));
                        }

                    }
                    catch (Exception ex)
                    {
                        // On the last attempt only the message is rethrown, in a new Exception, so
                        // the outer catch logs the joined error lines.
                        if (i == 3)
                        {
                            throw new Exception(ex.Message);
                        }
                        System.Threading.Thread.Sleep(500);
                        continue;
                    }
                }
                LogBase.Log.Info($"Force clean completed.");




            }
            catch (Exception ex)
            {

                LogBase.Log.Error($"Failed to force clean, Reason for failure: {ex.Message}");

            }
        }

        /// <summary>
        /// 重启系统
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="quiet"></param>
        /// <param name="useTiming"></param>
        /// <param name="restartSystem"></param>
        public static void RestartSystem(string language, string msg, bool quiet, bool useTiming, bool restartSystem)
        {
            // The form is created even in quiet mode, because its RestartSystem method is the one
            // called there, without Application.Run.
            var restartSystemForm = new RestartSystemForm(msg, language, useTiming);

            // In quiet mode the restartSystem flag alone decides whether a restart is requested.
            // Otherwise the form runs modally on this thread and restartSystem is not consulted.
            if (quiet)
            {
                if (restartSystem)
                {
                    LogBase.Log.Info($"The program executes silently and will restart the system.");
                    restartSystemForm.RestartSystem();
                }
                else
                {
                    LogBase.Log.Info($"The program executes silently and does not restart the system.");
                }
            }
            else
            {
                Application.Run(restartSystemForm);
            }
        }

    }
}
