using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Diagnostics;
using BriteZa.Tools;
using BriteZa.Forms;

namespace BriteZa
{
    class ToolsClass
    {
        public LanguageTool LanguageT = new LanguageTool();
        public ConfigTool ConfigT = new ConfigTool();
        public FileTool FileT = new FileTool();
        public RegistryTool RegistryT = new RegistryTool();
        /// <summary>
        /// Created with an empty path. InstallPatches calls Init on this same instance with a dated
        /// log file before it writes anything.
        /// </summary>
        public LogTool LogT = new LogTool("");
        public FtpTool FtpT = new FtpTool("", "", "");
        public ProductTool ProductT = new ProductTool();

        // BriteZa安装器卸载程序UUID，不可轻易修改
        string UninstallerUUID = "{40D4439F-3158-45A8-894F-EC820EB11B6C}";

        /// <summary>
        /// 删除CAD联网许可接管程序
        /// </summary>
        /// <param name="mainVersion">产品8位年份</param>
        /// <param name="upgradeCode">产品升级码GUID</param>
        public bool DeleteAecKernal(string mainVersion, string upgradeCode)
        {
            // Reads the product's InstallLocation from the HKLM uninstall entry named by
            // upgradeCode. If that value is missing the result is null, and both paths below
            // shrink to bare file names, which is why the existence check tests productInstallPath
            // first.
            string? productInstallPath = RegistryT.GetRegByPath("HKLM", Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", upgradeCode), "InstallLocation");
            string zrxPath = Path.Combine(productInstallPath ?? string.Empty, "ZwAecKernal.zrx");
            string backupZrxPath = Path.Combine(productInstallPath ?? string.Empty, "ZwAecKernal_backup.zrx");
            bool flag = false;

            // The rename runs only when the product folder is known and the add-on file is
            // present. Otherwise flag stays false, but the three registry values below are removed
            // anyway.
            if (productInstallPath != null && System.IO.File.Exists(zrxPath))
            {
                // while 循环来处理文件占用情况，并让用户选择重试或取消
                DialogResult result = DialogResult.Retry;
                // Loops until the file is free and has been renamed, or until the user picks
                // Cancel. IsFileInUse is checked again on every pass, so Retry sees the lock state
                // as it is after the user closes the programs that hold the file.
                while (result == DialogResult.Retry)
                {
                    if (FileT.IsFileInUse(zrxPath))
                    {
                        // Each entry is a dictionary with an exeName key, and the names are joined
                        // one per line into the prompt. An empty list still means the file is
                        // locked, only no holder could be named, so the shorter prompt is shown.
                        var lockingProcesses = FileT.GetProcessesLockingFile(zrxPath);
                        var exeNames = lockingProcesses.Select(match => match["exeName"]).ToArray();
                        if (lockingProcesses.Count == 0)
                        {
                            result = MessageBox.Show($@"The file {zrxPath} is occupied, please terminate the occupied process and try again.", "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Asterisk);
                        } else
                        {
                            result = MessageBox.Show($"The file {zrxPath} is occupied by the following processes. Please terminate the occupied processes and try again.\n\n{string.Join("\n", exeNames)}", "Tips", MessageBoxButtons.RetryCancel, MessageBoxIcon.Asterisk);
                        }

                        if (result == DialogResult.Cancel)
                        {
                            break;
                        }
                    } else
                    {
                        // File.Move fails when its target already exists, so any older backup is
                        // deleted first. Only one backup copy is ever kept, and each successful
                        // call replaces it.
                        if(System.IO.File.Exists(backupZrxPath))
                        {
                            System.IO.File.Delete(backupZrxPath);
                        }
                        System.IO.File.Move(zrxPath, backupZrxPath);
                        // True tells the caller that the live file now carries the backup name and
                        // can be put back by RecoverAecKernal.
                        flag = true;
                        break;
                    }
                }
            }

            // 删除注册表中的键值
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION");
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS");
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADER");
            // Returns true only when the rename happened. DESCRIPTION, LOADCTRLS and LOADER are
            // deleted in every case, so a false result can still mean the loader entry is gone.
            return flag;
        }

        /// <summary>
        /// 恢复CAD联网许可接管程序
        /// </summary>
        /// <param name="mainVersion">产品8位年份</param>
        /// <param name="upgradeCode">产品升级码GUID</param>
        public bool RecoverAecKernal(string mainVersion, string upgradeCode)
        {
            // Uses the same InstallLocation lookup and the same two file names as DeleteAecKernal,
            // so the two methods undo each other.
            string? productInstallPath = RegistryT.GetRegByPath("HKLM", Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", upgradeCode), "InstallLocation");
            string zrxPath = Path.Combine(productInstallPath ?? string.Empty, "ZwAecKernal.zrx");
            string backupZrxPath = Path.Combine(productInstallPath ?? string.Empty, "ZwAecKernal_backup.zrx");
            bool flag = false;

            // Moves the backup back only when no live file exists, so an existing file is never
            // overwritten. For example, if a reinstall has already restored the file, the backup
            // stays where it is and flag remains false.
            if (productInstallPath != null && System.IO.File.Exists(backupZrxPath) && !System.IO.File.Exists(zrxPath))
            {
                System.IO.File.Move(backupZrxPath, zrxPath);
                flag = true;
            }

            // 恢复注册表中的键值
            RegistryT.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "DESCRIPTION", "", RegistryValueKind.String, true, false);
            // Together with the write just above, these calls rebuild the three values that
            // DeleteAecKernal deletes, with LOADER naming the restored file. They run even when
            // nothing was moved.
            RegistryT.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADCTRLS", "9", RegistryValueKind.DWord, true, false);
            RegistryT.SetRegByPath("HKLM", @"SOFTWARE\EvnoTec\ZALDELIX" + "\\" + mainVersion + @"\zh-CN\Applications\TCH_KERNAL", "LOADER", "ZwAecKernal.zrx", RegistryValueKind.String, true, false);
            return flag;
        }

        /// <summary>
        /// 部署Zwcadm文件
        /// </summary>
        /// <param name="installPath">产品的安装目录路径</param>
        /// <param name="documentPath">公共文档路径</param>
        /// <param name="language">语言</param>
        /// <param name="operateType">操作类型，install表示安装，uninstall表示卸载</param>
        /// <param name="plugin">是否是插件版</param>
        public void ZwcadmOperate(string installPath, string documentPath, string language, string operateType, bool plugin)
        {
            // Both folders must already exist. Otherwise nothing is copied or removed, and because
            // the method returns void the caller gets no signal.
            if (!Directory.Exists(installPath) || !Directory.Exists(documentPath))
            {
                return;
            }

            // The language has to be one of the LanguageList locales. It becomes a folder name
            // under Support, so an unknown or empty value returns early and no folder is created
            // for it.
            List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
            if (string.IsNullOrEmpty(language) || !supportedLocales.Contains(language))
            {
                return;
            }

            string fontsPath = Path.Combine(installPath, "fonts");
            string zwcadmFontsPath = Path.Combine(installPath, "Zwcadm", "Fonts");

            // Picks the style set by language: zh-CN uses the GB folder and every other supported
            // locale uses ISO. Install copies that set into FixedStyles, and uninstall deletes the
            // same relative files from there.
            string styles = language == "zh-CN" ? "GB" : "ISO";
            string sourceStylesPath = Path.Combine(documentPath, "styles", styles);
            string destinationStylesPath = Path.Combine(documentPath, "FixedStyles");

            // operateType is compared without regard to case. Any value other than install or
            // uninstall leaves everything untouched.
            if (operateType.ToLower() == "install")
            {
                // Plugin builds skip the fonts and the lsp document file; they handle the style
                // set only.
                if (!plugin)
                {
                    if (Directory.Exists(zwcadmFontsPath))
                    {
                        FileT.CopyDirectory(zwcadmFontsPath, fontsPath, true);
                    }

                    // Tries ZWCADM2000doc.lsp through ZWCADM2999doc.lsp in ascending order and
                    // copies only the first one that exists. For example, if files for 2024 and
                    // 2025 both exist, only the 2024 file is copied.
                    for (int i = 2000; i < 3000; i++)
                    {
                        string lspDocFileName = string.Format("ZWCADM{0}doc.lsp", i);
                        string lspDocFilePath = Path.Combine(installPath, "Zwcadm", lspDocFileName);
                        if (System.IO.File.Exists(lspDocFilePath))
                        {
                            string lspDocDestinationPath = Path.Combine(installPath, "Support", language, lspDocFileName);
                            // The Support\<language> folder may not exist yet on a new install. It
                            // is created before File.Copy, which does not create missing folders.
                            if (!Directory.Exists(Path.GetDirectoryName(lspDocDestinationPath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(lspDocDestinationPath));
                            }
                            System.IO.File.Copy(lspDocFilePath, lspDocDestinationPath, true);
                            break;
                        }
                    }
                }

                // Styles are copied for plugin and full builds alike, and existing files in
                // FixedStyles are overwritten.
                if (Directory.Exists(sourceStylesPath))
                {
                    FileT.CopyDirectory(sourceStylesPath, destinationStylesPath, true);
                }
            }
            else if (operateType.ToLower() == "uninstall")
            {
                if (!plugin)
                {
                    // Lists the source font files so that only the files install copied are
                    // removed from fonts; other fonts there stay. Directory.GetFiles requires this
                    // source folder to exist.
                    string[] sourceFiles = Directory.GetFiles(zwcadmFontsPath, "*.*", SearchOption.AllDirectories);
                    foreach (string filePath in sourceFiles)
                    {
                        // Maps each source file to the same relative path under fonts. For
                        // example, Zwcadm\Fonts\sub\a.shx becomes fonts\sub\a.shx.
                        string relativePath = FileT.GetRelativePath(zwcadmFontsPath, filePath);
                        string destinationFilePath = Path.Combine(fontsPath, relativePath);
                        string destinationDirPath = Path.GetDirectoryName(destinationFilePath);

                        if (System.IO.File.Exists(destinationFilePath))
                        {
                            System.IO.File.Delete(destinationFilePath);
                        }

                        // Only the file's own parent folder is removed, and only once it is empty.
                        // For a file directly under fonts, that parent is the fonts folder itself,
                        // which is deleted if nothing else remains in it.
                        if (Directory.Exists(destinationDirPath) && FileT.IsDirectoryEmpty(destinationDirPath))
                        {
                            Directory.Delete(destinationDirPath);
                        }
                    }

                    // Uses the same year range as install and deletes only the first matching file
                    // in Support\<language>.
                    for (int i = 2000; i < 3000; i++)
                    {
                        string lspDocFileName = string.Format("ZWCADM{0}doc.lsp", i);
                        string lspDocFilePath = Path.Combine(installPath, "Support", language, lspDocFileName);
                        if (System.IO.File.Exists(lspDocFilePath))
                        {
                            System.IO.File.Delete(lspDocFilePath);
                            break;
                        }
                    }
                }

                // Runs for plugin and full builds alike. It removes from FixedStyles each file
                // that mirrors the GB or ISO source set, and drops an emptied parent folder one
                // level up as it goes.
                string[] stylesSourceFiles = Directory.GetFiles(sourceStylesPath, "*.*", SearchOption.AllDirectories);
                foreach (string filePath in stylesSourceFiles)
                {
                    string relativePath = FileT.GetRelativePath(sourceStylesPath, filePath);
                    string destinationFilePath = Path.Combine(destinationStylesPath, relativePath);
                    string destinationDirPath = Path.GetDirectoryName(destinationFilePath);

                    if (System.IO.File.Exists(destinationFilePath))
                    {
                        System.IO.File.Delete(destinationFilePath);
                    }

                    if (Directory.Exists(destinationDirPath) && FileT.IsDirectoryEmpty(destinationDirPath))
                    {
                        Directory.Delete(destinationDirPath);
                    }
                }
            }
        }

        /// <summary>
        /// 清除已安装的应用程序文件
        /// </summary>
        /// <param name="product">产品标识</param>
        /// <param name="locale">语言标识</param>
        /// <param name="mainVersion">产品版本号</param>
        public void CleanApp(string product, string locale = "all", string mainVersion = null)
        {
            // Any exception, including one from Convert.ToInt32 on text that is not a number, is
            // shown in one error box and is not passed to the caller.
            try
            {
                // The configured DefaultMainVersion is used only when the caller passes no
                // version. The value is then checked to lie in 2024 to 2099 inclusive: 2023 or
                // 2100 is refused with a message, and text such as abc makes Convert.ToInt32 throw
                // into the catch.
                var defaultMainVersion = Convert.ToString(ConfigT.GetConfigValue("DefaultMainVersion", ""));
                // 如果版本号未指定则采用配置文件中指定的值
                mainVersion = string.IsNullOrEmpty(mainVersion) ? defaultMainVersion : mainVersion;

                // 校验版本号
                if (2024 > Convert.ToInt32(mainVersion) || Convert.ToInt32(mainVersion) > 2099)
                {
                    MessageBox.Show("The version number " + mainVersion + " is wrong, it should be between 2024 and 2099.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Valid products are the distinct values of ProductTool.ProductCode. The check
                // upper-cases the input, so lower-case names pass and are passed on in upper case.
                List<string> supportedProducts = ProductTool.ProductCode.Values.Distinct().ToList();
                List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();

                // 验证参数
                if (!supportedProducts.Contains(product.ToUpper()))
                {
                    MessageBox.Show("Product type " + product + " is wrong, currently supported products: " + string.Join(",", supportedProducts), "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return ;
                }
                // The word all, in any case, cleans each supported locale in turn. Any other value
                // goes to CleanAppByLocale, which validates it and shows its own message if it is
                // unknown.
                if (locale.ToLower() == "all")
                {
                    foreach (string supportedLocale in supportedLocales)
                    {
                        CleanAppByLocale(product.ToUpper(), supportedLocale, mainVersion);
                    }
                    return;
                } else
                {
                    CleanAppByLocale(product.ToUpper(), locale, mainVersion);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to clean the app. Please try again! Reason: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 清除已安装的应用程序文件
        /// </summary>
        /// <param name="product">产品标识</param>
        /// <param name="locale">语言标识</param>
        /// <param name="mainVersion">产品版本号</param>
        /// <param name="versionType">产品版本类型</param>
        private void CleanAppByLocale(string product, string locale, string mainVersion, string versionType = "OEM")
        {
            // 验证参数
            List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
            // An unknown locale stops here with a message. When CleanApp is called with all, every
            // locale it passes comes from the same list and passes this check.
            if (!supportedLocales.Contains(locale))
            {
                MessageBox.Show("locale type " + locale + " is wrong, currently supported locales: " + string.Join(",", supportedLocales), "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // 获取系统关键路径
            string currentUserSid = RegistryT.GetCurrentUserSid();
            // These folders resolve for the account that runs the process, so the data folders
            // deleted later belong to that account.
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string publicDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            // 获取产品代码与升级代码
            ProductTool.Product product_class = new ProductTool.Product(product, versionType, mainVersion, locale);
            // The Product object turns product, versionType, mainVersion and locale into three
            // GUIDs. The first is the main product code, the second the kernel package code, and
            // the third the upgrade code, used for the Installer folder copy and the final
            // uninstall key.
            string productCode = product_class.FirstGuid.GuidData;
            string productCode_kernal = product_class.SecondGuid.GuidData;
            string upgradeCode = product_class.ThirdGuid.GuidData;

            // CustomCleanProducts from the configuration picks two branches below: it decides
            // whether profile keys are removed and whether folder removal is limited to
            // <install>\<product>. The cast requires the configured value to be a list.
            List<string> customCleanProducts = ((List<object>)ConfigT.GetConfigValueV2("CustomCleanProducts", "")).Cast<string>().ToList();

            // 获取安装路径，优先读取64位注册表，未找到时读取32位注册表
            string? productInstallPath_kernal = RegistryT.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode_kernal, "InstallLocation");
            // An empty result, and not only null, starts the second lookup, so an entry with a
            // blank InstallLocation is also looked up in the other registry view.
            if (string.IsNullOrEmpty(productInstallPath_kernal))
            {
                productInstallPath_kernal = RegistryT.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode_kernal, "InstallLocation", false);
            }
            string? productInstallPath = RegistryT.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode, "InstallLocation");
            if (string.IsNullOrEmpty(productInstallPath))
            {
                productInstallPath = RegistryT.GetRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode, "InstallLocation", false);
            }

            // 如果是ZWARCH，则需要复制安装器自身，以确保卸载所需的文件存在
            if (product == "ZWARCH")
            {
                // Location is the file path of this running executable. It is copied into
                // Windows\Installer\<upgradeCode> and into the product folders, so a copy of the
                // tool exists there before the packages are removed.
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Path.Combine with a single argument returns it unchanged, so the outer call only
                // wraps the Windows\Installer\<upgradeCode> path.
                string upgradeCodeInfoSetpPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer", upgradeCode));
                string upgradeCodeInfoDestinationPath = Path.Combine(upgradeCodeInfoSetpPath, Path.GetFileName(path));

                // 确保目录存在
                if (!Directory.Exists(upgradeCodeInfoSetpPath))
                {
                    Directory.CreateDirectory(upgradeCodeInfoSetpPath);
                }

                // 复制 安装包信息
                System.IO.File.Copy(path, upgradeCodeInfoDestinationPath, true);

                // A copy goes into <install>\<product> under each of the two install paths that
                // was found. Either path, or both, may be missing, in which case that copy is
                // skipped.
                if (!string.IsNullOrEmpty(productInstallPath))
                {
                    string destinationInstallPath = Path.Combine(productInstallPath, product);
                    string destinationInstallPathFile = Path.Combine(destinationInstallPath, Path.GetFileName(path));
                    if (!Directory.Exists(destinationInstallPath))
                    {
                        Directory.CreateDirectory(destinationInstallPath);
                    }
                    System.IO.File.Copy(path, destinationInstallPathFile, true);
                }
                if (!string.IsNullOrEmpty(productInstallPath_kernal))
                {
                    string destinationInstallPath = Path.Combine(productInstallPath_kernal, product);
                    string destinationInstallPathFile = Path.Combine(destinationInstallPath, Path.GetFileName(path));
                    if (!Directory.Exists(destinationInstallPath))
                    {
                        Directory.CreateDirectory(destinationInstallPath);
                    }
                    System.IO.File.Copy(path, destinationInstallPathFile, true);
                }
            }

            // 计算压缩 GUID 格式
            string productCode_kernal_compressed = RegistryT.CompressGuid(productCode_kernal);
            // The compressed forms are the key names used for the Installer UpgradeCodes, Products
            // and Features entries below. The plain GUIDs name the Uninstall entries.
            string productCode_compressed = RegistryT.CompressGuid(productCode);

            // 执行卸载命令
            Process process_kernal_uninstall = Process.Start("msiexec.exe", "/x " + productCode_kernal + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            process_kernal_uninstall.WaitForExit();
            process_kernal_uninstall.Close();
            Process process_uninstall = Process.Start("msiexec.exe", "/x " + productCode + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            process_uninstall.WaitForExit();
            process_uninstall.Close();

            // 删除相关的注册表
            // Kernal 相关清理
            if (currentUserSid != null)
            {
                // HKU
                RegistryT.DeleteRegByPath("HKU", $@"{currentUserSid}\Software\EVNOTEC\{product}\{mainVersion}\{locale}");
            }
            // Builds a pattern in regular-expression form from the install path: trailing
            // backslashes are dropped, each backslash is doubled and .* is appended. For example,
            // C:\App\ becomes C:\\App.*, which matches every Folders value under that path.
            if (!string.IsNullOrEmpty(productInstallPath_kernal))
            {
                // HKLM
                RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders", null, productInstallPath_kernal.TrimEnd('\\').Replace(@"\", @"\\") + @".*");
            }
            // HKLM
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\" + productCode_kernal_compressed);
            // The UserData branch is keyed by the current user's SID, so only that user's product
            // registration under HKLM is removed here.
            RegistryT.DeleteRegByPath("HKLM", $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\" + productCode_kernal_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode_kernal); // 卸载信息
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\UpgradeCodes\" + productCode_kernal_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\Products\" + productCode_kernal_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\Features\" + productCode_kernal_compressed);
            // HKLM 应用相关配置
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EVNOTEC\" + product + "\\" + mainVersion + @"\" + locale); // 应用注册表配置
            // HKCR
            RegistryT.DeleteRegByPath("HKCR", @"Installer\Products\" + productCode_kernal_compressed);
            RegistryT.DeleteRegByPath("HKCR", @"Installer\Features\" + productCode_kernal_compressed);
            RegistryT.DeleteRegByPath("HKCR", @"Installer\UpgradeCodes\" + productCode_kernal_compressed);
            // 当前Windows账户
            RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\" + product + "\\" + mainVersion + @"\" + locale); // 应用注册表配置
            // Removes this user's whole mainVersion subtree, after the locale-only key deleted
            // earlier. Settings of the same version for other locales go with it.
            if (currentUserSid != null)
            {
                RegistryT.DeleteRegByPath("HKU", $@"{currentUserSid}\Software\EVNOTEC\{product}\{mainVersion}");
            }

            // Patch 相关清理
            // HKLM
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode); // 卸载信息
            if (productInstallPath != null && productInstallPath != "")
            {
                // HKLM
                RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders", null, productInstallPath.TrimEnd('\\').Replace(@"\", @"\\") + @".*");
            }
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKLM", $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\UpgradeCodes\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\Products\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Classes\Installer\Features\" + productCode_compressed);
            // HKLM 应用相关配置
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EVNOTEC\" + product + "\\" + mainVersion); // 应用注册表配置
            RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\EVNOTEC\" + product + @"\ZRX\" + mainVersion); // 如果存在 HKLM\SOFTWARE\EVNOTEC\<product>\ZRX\<mainVersion> 注册表信息，也需要删除
            // HKCR
            RegistryT.DeleteRegByPath("HKCR", @"Installer\Products\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKCR", @"Installer\Features\" + productCode_compressed);
            RegistryT.DeleteRegByPath("HKCR", @"Installer\UpgradeCodes\" + productCode_compressed);
            // 当前Windows账户
            RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\" + product + @"\ZRX\" + mainVersion); // 如果存在 HKCU\SOFTWARE\EVNOTEC\<product>\ZRX\<mainVersion> 注册表信息，那么也直接删除
            RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\" + product + "\\" + mainVersion); // 应用注册表配置

            // Only products listed in CustomCleanProducts lose their profile key, named
            // <product><mainVersion> under the locale's Profiles key. For example, mainVersion
            // 2025 gives Profiles\<product>2025. A listed product that has no case in the switch
            // keeps its profile key.
            if (customCleanProducts.Contains(product))
            {
                switch (product)
                {
                    case "ZWARCH":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWARCH" + mainVersion);
                        break;
                    case "ZWCADM":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWCADM" + mainVersion);
                        break;
                    case "ZWMEP_WSD":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWMEP_WSD" + mainVersion);
                        break;
                    case "ZWMEP_HVAC":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWMEP_HVAC" + mainVersion);
                        break;
                    case "ZWMEP_EAP":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWMEP_EAP" + mainVersion);
                        break;
                    case "ZWGEO":
                        RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + mainVersion + @"\" + locale + @"\Profiles\ZWGEO" + mainVersion);
                        break;
                }
            }

            // 删除文件及目录
            if (customCleanProducts.Contains(product))
            {
                // 基于产品分类清除对应安装目录
                string customCleanInstallPath = string.Empty;
                // Custom products share one install root, so only their <product> subfolder is
                // deleted. It is taken from the main install path when that folder exists, and
                // from the kernel path otherwise.
                if (!string.IsNullOrEmpty(productInstallPath) && Directory.Exists(productInstallPath))
                {
                    customCleanInstallPath = Path.Combine(productInstallPath, product); // <安装路径>/<product>
                }
                else if (!string.IsNullOrEmpty(productInstallPath_kernal) && Directory.Exists(productInstallPath_kernal))
                {
                    customCleanInstallPath = Path.Combine(productInstallPath_kernal, product); // <安装路径>/<product>
                }
                if (!string.IsNullOrEmpty(customCleanInstallPath) && Directory.Exists(customCleanInstallPath))
                {
                    Directory.Delete(customCleanInstallPath, true);
                }
            }
            else
            {
                // 清除语言中转目录或安装目录
                if (!string.IsNullOrEmpty(productInstallPath_kernal) && Directory.Exists(Path.Combine(productInstallPath_kernal, locale)))
                {
                    Directory.Delete(Path.Combine(productInstallPath_kernal, locale), true); // <安装路径>/<locale>
                }
                // Otherwise the whole main install folder is deleted. If that is unknown or
                // already gone, the parent of the kernel path is deleted instead: kernel path
                // C:\App\2025 removes C:\App, but C:\App\2025\ with a trailing backslash removes
                // C:\App\2025 itself.
                if (!string.IsNullOrEmpty(productInstallPath) && Directory.Exists(productInstallPath))
                {
                    Directory.Delete(productInstallPath, true);
                }
                else if (!string.IsNullOrEmpty(productInstallPath_kernal) && Directory.Exists(Path.GetDirectoryName(productInstallPath_kernal)))
                {
                    Directory.Delete(Path.GetDirectoryName(productInstallPath_kernal), true); // <安装路径>
                }
            }

            // AppData数据路径：${AppData} = C:\Users\Administrator\AppData\Roaming\EVNOTEC\<Product>\<mainVersion>\<locale>
            string appDataProductMainVersionPath = Path.Combine(appDataPath, @"EVNOTEC", product, mainVersion);
            // Deletes the whole mainVersion folder for the product, which covers every locale and
            // not only the one being cleaned. With locale all, the calls for later locales find it
            // already gone.
            if (Directory.Exists(appDataProductMainVersionPath))
            {
                Directory.Delete(appDataProductMainVersionPath, true); // C:\Users\Administrator\AppData\Roaming\EVNOTEC\<Product>\<mainVersion>
            }

            // LocalAppData数据路径：${LocalAppData} = C:\Users\Administrator\AppData\Local\EVNOTEC\<Product>\<mainVersion>\<locale>
            string localAppDataProductMainVersionPath = Path.Combine(localDataPath, @"EVNOTEC", product, mainVersion);
            if (Directory.Exists(localAppDataProductMainVersionPath))
            {
                Directory.Delete(localAppDataProductMainVersionPath, true); // C:\Users\Administrator\AppData\Local\EVNOTEC\<Product>\<mainVersion>
            }

            // 公共文档
            string publicDocumentsProductMainVersionPath = Path.Combine(publicDocumentsPath, @"EVNOTEC", product, mainVersion);
            if (Directory.Exists(publicDocumentsProductMainVersionPath))
            {
                Directory.Delete(publicDocumentsProductMainVersionPath, true); // C:\Users\Public\Documents\EVNOTEC\<Product>\<mainVersion>
            }

            // 删除升级代码相关的注册表
            if (upgradeCode != null && upgradeCode != "")
            {
                // The uninstall entry named by the upgrade code itself is removed last. It is
                // skipped when the Product object gave no third GUID value.
                RegistryT.DeleteRegByPath("HKLM", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + upgradeCode); // 卸载信息
            }
        }

        /// <summary>
        /// 手动安装软件卸载器
        /// </summary>
        /// <param name="productID">产品GUID</param>
        /// <param name="productName">软件名称</param>
        public void InstallUninstaller(string productID, string? productName = null)
        {
            string productLanguage = "";
            List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
            List<string> supportedLanguageCodes = LanguageT.LanguageList.Select(lang => lang.LCID).ToList();
            // zwmgroup的读取，由于其结构与其他产品不同，需要做特殊处理
            bool isGroupPackage = (productID.StartsWith("{48395E65") || productID.StartsWith("{82434F95")) && productID.Split('-')[1] == "A002";
            // isGroupPackage is true for two fixed prefixes whose second GUID group is A002. For
            // those, the third group is looked up as a value in ProductTool.ZwcadmLcid, its key is
            // matched against LanguageList codes, and that language's LCID is used. An unknown
            // value leaves FirstOrDefault null, and reading LCID from it then throws.
            string productLanguageCode_zwm = string.Empty;
            // 全路径名
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // 获取产品核心包的Code
            string resourceCode = productID.Substring(0, 19) + "-A200-" + productID.Substring(25, 13);

            // The resource code above keeps the first three groups and the last group of productID
            // and puts A200 in the fourth. For example, {11111111-2222-3333-4444-555555555555}
            // gives {11111111-2222-3333-A200-555555555555}. The fixed substring offsets assume the
            // 38-character braced GUID form.
            string regSubPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // All these values come from the product's own uninstall entry and are copied onto the
            // resourceCode entry. The new entry therefore shows the same name, version and
            // location.
            string productName_product = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "DisplayName");
            string displayVersion = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "DisplayVersion");
            string installLocation = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "InstallLocation");
            string version = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "Version"); // DWord
            string versionMajor = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "VersionMajor"); // DWord
            string versionMinor = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "VersionMinor"); // DWord
            // An explicit productName wins; null or empty falls back to the DisplayName read
            // above.
            productName = string.IsNullOrEmpty(productName) ? productName_product : productName;

            // A Language value already present on the resourceCode entry decides the last argument
            // passed when DisplayName is written below.
            string installedLanguage = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, resourceCode), "Language");

            // 如果是集合包，则读取语言的LCID
            if (isGroupPackage)
            {
                // 获取集合包路径形式的Code
                string? zwmSourceLangCode = productID.Split('-')[2];
                // 基于集合包语言码查找对应的语言Code
                string? zwmLangCode = ProductTool.ZwcadmLcid.FirstOrDefault(kvp => kvp.Value == zwmSourceLangCode).Key;
                // 基于语言Code得到LCID
                productLanguageCode_zwm = LanguageT.LanguageList.FirstOrDefault(lang => lang.Code == zwmLangCode).LCID;
            }

            // 收集 Language 和 Resource GUID
            List<string> installedLanguages = new List<string>();
            // installedLanguages collects the language-package GUIDs that exist as uninstall
            // subkeys. For each supported LCID, the third group is replaced by that LCID and the
            // fourth by A101: with LCID LLLL, {11111111-2222-3333-4444-555555555555} becomes
            // {11111111-2222-LLLL-A101-555555555555}.
            List<string> installedResources = new List<string>();
            // All uninstall subkey names are read once and then matched in memory.
            List<string?> regSubKeys = RegistryT.GetRegSubKeysByPath("HKLM", regSubPath);

            foreach (string lcid in supportedLanguageCodes)
            {
                string languageGuid = productID.Substring(0, 15) + lcid + "-A101-" + productID.Substring(25, 13);
                string resourceGuid = string.Empty;
                // 如果是集合包，则获取父集合包的注册名称
                if (isGroupPackage)
                {
                    // Group packages build the resource GUID from their own LCID with A001; other
                    // products keep the third group and use A102. Neither form depends on the
                    // loop's LCID, so the same GUID is tested on every pass and the Contains guard
                    // lists it at most once.
                    resourceGuid = productID.Substring(0, 15) + productLanguageCode_zwm + "-A001-" + productID.Substring(25, 13);
                } else
                {
                    resourceGuid = productID.Substring(0, 19) + "-A102-" + productID.Substring(25, 13);
                }

                if (regSubKeys.Contains(languageGuid) && !installedLanguages.Contains(languageGuid))
                    installedLanguages.Add(languageGuid);

                if (regSubKeys.Contains(resourceGuid) && !installedResources.Contains(resourceGuid))
                    installedResources.Add(resourceGuid);
            }

            // 计算 EstimatedSize 值
            long estimatedSize = int.Parse(RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "EstimatedSize"));

            // EstimatedSize starts from the core entry, which int.Parse needs to be present and
            // numeric. A language or resource package's size is added only when exactly one of
            // that kind is installed: 500000 + 20000 + 30000 = 550000. With two language packages,
            // neither of their sizes is added.
            if (installedLanguages.Count == 1)
            {
                estimatedSize += int.Parse(RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, installedLanguages[0]), "EstimatedSize"));

                // The third group of the package GUID holds the LCID, which is mapped back to a
                // locale through LanguageList.
                productLanguage = LanguageT.LanguageList.FirstOrDefault(lang => lang.LCID == installedLanguages[0].Split('-')[2]).Locale;
            }

            if (installedResources.Count == 1)
            {
                estimatedSize += int.Parse(RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, installedResources[0]), "EstimatedSize"));
                // When there is a single resource package, its LCID replaces the locale taken from
                // a single language package.
                productLanguage = LanguageT.LanguageList.FirstOrDefault(lang => lang.LCID == installedResources[0].Split('-')[2]).Locale;
            }

            // The copy goes to Windows\Installer\<resourceCode>\<own file name>. The folder is
            // created first because File.Copy does not create folders, and an existing copy is
            // overwritten.
            string installerDirPath = System.IO.Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer"), resourceCode);
            string uninstallerDestPath = System.IO.Path.Combine(installerDirPath, Path.GetFileName(path));

            // 确保目录存在
            if (!Directory.Exists(installerDirPath))
            {
                Directory.CreateDirectory(installerDirPath);
            }

            // 将自身文件复制到新目录
            System.IO.File.Copy(path, uninstallerDestPath, true);

            // The UUID value marks entries written by this method. UninstallUninstaller deletes an
            // entry only when this value matches, and Uninstall removes the same key once it has
            // fully succeeded.
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "UUID", UninstallerUUID, RegistryValueKind.String, true, false);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "DisplayIcon", uninstallerDestPath, RegistryValueKind.String, true, false);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "DisplayName", productName, RegistryValueKind.String,
                true, string.IsNullOrEmpty(installedLanguage)
                );
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "DisplayVersion", displayVersion, RegistryValueKind.String, true, true);
            // EstimatedSize is passed as its decimal text and written as a DWord.
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "EstimatedSize", estimatedSize.ToString(), RegistryValueKind.DWord,
                true, installedLanguages.Count == 1 || installedResources.Count == 1
                );
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "InstallLocation", installLocation, RegistryValueKind.String, true, false);
            // NoModify and NoRepair set to 1 leave only removal on offer for this entry in the
            // installed-programs list.
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "NoModify", "1", RegistryValueKind.DWord, true, false);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "NoRepair", "1", RegistryValueKind.DWord, true, false);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "Publisher", "EVNOTEC", RegistryValueKind.String, true, false);
            // The command line quotes the copied executable and passes the verb Uninstall, the
            // core product GUID and its display version, in that order.
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "UninstallString", $@"""{uninstallerDestPath}"" Uninstall {productID} {displayVersion}", RegistryValueKind.String,
                true, true
                );
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "URLInfoAbout", "https://www.evnotec.example", RegistryValueKind.String, true, false);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "Version", version, RegistryValueKind.DWord, true, true);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "VersionMajor", versionMajor, RegistryValueKind.DWord, true, true);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "VersionMinor", versionMinor, RegistryValueKind.DWord, true, true);
            RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "Language", productLanguage, RegistryValueKind.String,
                true, !string.IsNullOrEmpty(productLanguage)
                ); // 用于在控制面板中展示

            // 该判断用于当未安装资源包且已安装1个或多个语言包时的控制面板展示
            if (installedResources.Count == 0)
            {
                // With no resource package, LanguageInstalled is removed when language packages
                // exist and set to 1 when there are none. With a resource package, the value is
                // left as it was.
                if (installedLanguages.Count > 0)
                {
                    RegistryT.DeleteRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "LanguageInstalled");
                }
                else
                {
                    RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, resourceCode), "LanguageInstalled", "1", RegistryValueKind.String, true, true);
                }
            }
        }

        /// <summary>
        /// Removes the uninstall entry that InstallUninstaller created for productID, using the
        /// same A200 resource-code derivation. An entry whose UUID is missing or different is left
        /// alone, so entries written by another installer are not deleted.
        /// </summary>
        public void UninstallUninstaller(string productID)
        {
            // 全路径名
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // 获取产品核心包的Code
            string resourceCode = productID.Substring(0, 19) + "-A200-" + productID.Substring(25, 13);

            string regSubPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string? resCodeUuid = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, resourceCode), "UUID");
            // 安装包信息暂存路径
            string installerDirPath = System.IO.Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer"), resourceCode);
            string uninstallerDestPath = System.IO.Path.Combine(installerDirPath, Path.GetFileName(path));
            if (!string.IsNullOrEmpty(resCodeUuid) && resCodeUuid == UninstallerUUID)
            {
                RegistryT.DeleteRegByPath("HKLM", System.IO.Path.Combine(regSubPath, resourceCode));
            }
        }

        // 卸载产品核心包
        public void Uninstall(string productID, string version, bool quiet, string display = "passive")
        {

            // 默认的 Windows 临时目录通常位于：
            // 用户级：C:\Users\<用户名>\AppData\Local\Temp
            // 系统级：C:\Windows\Temp
            string logSavePath = System.IO.Path.GetTempPath();
            string dateString = DateTime.Now.ToString("yyyyMMdd");
            string briteZaTempPath = System.IO.Path.Combine(logSavePath, "BriteZa");
            // Each run gets two fresh log names in a subfolder of the temp folder, one for the
            // core package and one for the resource pack, so repeated uninstalls never overwrite
            // earlier logs.
            string coreUninstallLogPath = System.IO.Path.Combine(briteZaTempPath, Guid.NewGuid().ToString("N") + ".log");
            string langUninstallLogPath = System.IO.Path.Combine(briteZaTempPath, Guid.NewGuid().ToString("N") + ".log");

            LogT.Info("Starting to uninstall product " + productID + " (version number: " + version + ", display mode: " + display + ")...");

            // status starts true and is cleared by any failure that is not ignorable, and by any
            // exception. The finally block uses it to choose between the success log and the error
            // report.
            bool status = true;

            ProductTool.ZWGuid productGuid = new ProductTool.ZWGuid(productID);

            // Exit codes in this list do not clear status, though any non-zero one is still
            // logged. Any other non-zero code counts as a failure.
            List<int> ignorableExitCodes = new List<int> { 0, 1605, 1641, 3010 };

            // zwmgroup的读取，由于其结构与其他产品不同，需要做特殊处理
            bool isGroupPackage = (productID.StartsWith("{48395E65") || productID.StartsWith("{82434F95")) && productID.Split('-')[1] == "A002";
            // 集合包语言码处理
            string productLanguageCode_zwm = string.Empty;

            try
            {
                // 如果是静默则修改控制参数
                string propertyString = "";
                // Quiet mode switches msiexec to /qn and adds a QUIET property passed to each
                // package. Interactive runs keep the caller's display mode, which is passive by
                // default.
                if (quiet)
                {
                    display = "qn";
                    propertyString = "QUIET=\" --quiet\"";
                    LogT.Info("Currently using silent uninstall, updated display mode: " + display + ")...");
                }

                // 获取产品的代号
                string productCode_core = ProductTool.ProductCode.ContainsKey(productGuid.GuidData2) ? ProductTool.ProductCode[productGuid.GuidData2] : string.Empty;
                // An ID whose GuidData2 is not a key in ProductTool.ProductCode gives an empty
                // code. It aborts through the catch, which marks the run as failed.
                if (string.IsNullOrEmpty(productCode_core))
                {
                    throw new Exception("No corresponding product was found based on productID (" + productID + ").");
                }
                LogT.Info("Match product " + productCode_core + " based on productID (" + productID + ").");

                // zwmgroup的读取，由于其结构与其他产品不同，需要做特殊处理
                if (isGroupPackage)
                {
                    // 基于集合包语言码查找对应的语言Code
                    string? zwmLangCode = ProductTool.ZwcadmLcid.FirstOrDefault(kvp => kvp.Value == productGuid.GuidData3).Key;
                    // 基于语言Code得到LCID
                    productLanguageCode_zwm = LanguageT.LanguageList.FirstOrDefault(lang => lang.Code == zwmLangCode).LCID;
                }

                // 获取产品的安装目录，后续用来清理快捷方式
                string regSubPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                // Read before the core package is removed, because msiexec /x deletes this
                // uninstall entry and the later shortcut cleanup still needs the path.
                string? installLocation = RegistryT.GetRegByPath("HKLM", System.IO.Path.Combine(regSubPath, productID), "InstallLocation");

                // 检查程序是否占用，请求返回授权
                LogT.Info("Start checking whether a return authorization is required...");
                // The form receives the product code and a four-digit year built from the
                // version's first part, so version 25.0.1 gives 2025. When it reports Checked,
                // quiet runs stop without uninstalling, and interactive runs stop if the user
                // answers No.
                CheckLicenseForm form = new CheckLicenseForm(productCode_core, "20" + version.Split('.')[0], "", "");
                if (form.Checked)
                {
                    if (quiet)
                    {
                        LogT.Info("It is detected that the authorization needs to be returned, and the uninstall process terminates.");
                        return;
                    }
                    else
                    {
                        if (form.ShowDialog() == DialogResult.No)
                        {
                            LogT.Info("It is detected that the authorization needs to be returned, and the user chooses to return the authorization manually, and the uninstall process terminates.");
                            return;
                        }
                        LogT.Info("It was detected that the authorization needed to be returned, and the user chose to continue uninstalling.");
                    }
                }
                else
                {
                    LogT.Info("No authorizations were detected that needed to be returned.");
                }
                
                // 卸载语言
                status = (UninstallLanguage(productID, "all", version, display, propertyString) && status) ? true : false;

                // Language packages are removed first, before the resource pack and the core
                // package. A language failure only clears status; the core removal still goes
                // ahead.
                LogT.Info("Starting to uninstall resource pack for product " + productID + "...");

                // 卸载资源中心包
                Process process = new Process();
                // One Process object serves both the resource pack and the core package. StartInfo
                // settings made for the first run carry over to the second.
                process.StartInfo.FileName = "msiexec.exe";

                // The GUID is split into its five groups so the resource pack code can be rebuilt
                // in place. parts[0] and parts[4] keep the braces.
                string[] parts = productID.Split('-');
                // 如果是zwmgroup，则需要进行处理
                if (productCode_core != "ZWCADM")
                {
                    LogT.Info("According to productID (" + productID + "), it is determined that there is no side resource pack for the current product, and the resource pack uninstallation is skipped.");
                } else
                {
                    // Only one product code has a resource pack. Its fourth group becomes A001 for
                    // group packages and A102 otherwise, and group packages also take their LCID
                    // as the third group. These are the same names InstallUninstaller tests for.
                    parts[3] = isGroupPackage ? "A001" : "A102";
                    parts[2] = isGroupPackage ? productLanguageCode_zwm : parts[2];

                    if (string.IsNullOrEmpty(propertyString))
                    {
                        process.StartInfo.Arguments = "/x " + string.Join("-", parts) + " /" + display + " /norestart /l*v \"" + langUninstallLogPath + "\"";
                    }
                    else
                    {
                        process.StartInfo.Arguments = "/x " + string.Join("-", parts) + " /" + display + " /norestart " + propertyString + " /l*v \"" + langUninstallLogPath + "\"";
                    }

                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        LogT.Info(string.Format("The Resource package {0} failed to uninstall, exit code: {1}. The uninstallation log can be found at: {2} .", string.Join("-", parts), process.ExitCode, langUninstallLogPath));
                        if (!ignorableExitCodes.Contains(process.ExitCode))
                        {
                            status = false;
                        }
                    }
                    else
                    {
                        LogT.Info("The resource pack " + string.Join("-", parts) + " has been uninstalled. The uninstallation log can be found at: " + langUninstallLogPath + " .");
                    }
                }
                
                LogT.Info("Starting uninstall of core packages for product " + productID + "...");

                // 卸载核心包
                if (string.IsNullOrEmpty(propertyString))
                {
                    // Core removal runs for every product, with its own log file, and passes the
                    // core product GUID unchanged.
                    process.StartInfo.Arguments = "/x " + productID + " /" + display + " /norestart /l*v \"" + coreUninstallLogPath + "\"";
                }
                else
                {
                    process.StartInfo.Arguments = "/x " + productID + " /" + display + " /norestart " + propertyString + " /l*v \"" + coreUninstallLogPath + "\"";
                }
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    LogT.Info(string.Format("The core package for product {0} failed to uninstall, exit code: {1}. The uninstallation log can be found at: {2} .", productID, process.ExitCode, coreUninstallLogPath));
                    if (!ignorableExitCodes.Contains(process.ExitCode))
                    {
                        status = false;
                    }
                }
                else
                {
                    LogT.Info("The core package for product " + productID + " has been uninstalled. The uninstallation log can be found at: " + coreUninstallLogPath + " .");
                }
                process.Close();

                LogT.Info("Starting to clean up the shortcut cache for product " + productID + "...");

                // 清理快捷方式
                try
                {
                    // Shortcut cleanup does not affect status. A failing .lnk file is logged and
                    // skipped, and any other error here only produces a warning.
                    string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // installLocation is null when the uninstall entry had none. Directory.Exists
                    // then returns false and the warning branch runs.
                    if (Directory.Exists(installLocation))
                    {
                        // Scans the user's taskbar-pinned shortcut folder, including all its
                        // subfolders.
                        string[] shortcutPaths = Directory.GetFiles(Path.Combine(appDataPath, "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned"), "*.lnk", SearchOption.AllDirectories);
                        foreach (string linkPath in shortcutPaths)
                        {
                            try
                            {
                                WindowsShortcutFactory.WindowsShortcut link = WindowsShortcutFactory.WindowsShortcut.Load(linkPath);
                                // A shortcut is removed only when both its working directory and
                                // its target lie under the install folder. It must also either be
                                // named <product code> 20<major> in upper case, such as <code>
                                // 2025, or have its target under <install>\<product code>.
                                if (FileT.IsSubPath(link.WorkingDirectory, installLocation) && FileT.IsSubPath(link.Path, installLocation))
                                {
                                    if (Path.GetFileNameWithoutExtension(linkPath).ToUpper() == productCode_core + " 20" + version.Split('.')[0] || FileT.IsSubPath(link.Path, Path.Combine(installLocation, productCode_core)))
                                    {
                                        System.IO.File.Delete(linkPath);

                                        // 检查并删除空文件夹
                                        DirectoryInfo parentDir = Directory.GetParent(linkPath);
                                        // The emptied parent folder is removed too, unless it is
                                        // the ImplicitAppShortcuts folder, which is kept even when
                                        // empty.
                                        if (FileT.IsDirectoryEmpty(parentDir.FullName) && parentDir.Name != "ImplicitAppShortcuts")
                                        {
                                            parentDir.Delete();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogT.Warn("Failed to process shortcut file: " + linkPath + ", skipping this file, error: " + ex.Message);
                            }
                        }
                        LogT.Info("The shortcut cache for product " + productID + " has been cleaned up.");
                    } else
                    {
                        LogT.Warn("Clearing shortcut cache failed: unable to retrieve the installation path.");
                    }
                }
                catch (Exception ex)
                {
                    LogT.Warn("Failed to clear the shortcut cache for product " + productID + ", error: " + ex.Message);
                }

                LogT.Info("Starting to clean up the registry remnants for product " + productID + "...");

                // 清除注册表残留
                List<string> customCleanProducts = ((List<object>)ConfigT.GetConfigValueV2("CustomCleanProducts", "")).Cast<string>().ToList();
                // For listed custom products, the profile key <code>20<major> is deleted under
                // every supported locale, because the installed locale is not known here. For
                // example, version 25.x deletes ...\2025\<locale>\Profiles\<code>2025 for each
                // locale.
                List<string> localeList = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
                if (customCleanProducts.Contains(productCode_core))
                {
                    switch (productCode_core)
                    {
                        case "ZWARCH":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWARCH" + "20" + version.Split('.')[0]);
                            }
                            break;
                        case "ZWMEP_WSD":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWMEP_WSD" + "20" + version.Split('.')[0]);
                            }
                            break;
                        case "ZWMEP_HVAC":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWMEP_HVAC" + "20" + version.Split('.')[0]);
                            }
                            break;
                        case "ZWMEP_EAP":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWMEP_EAP" + "20" + version.Split('.')[0]);
                            }
                            break;
                        case "ZWGEO":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWGEO" + "20" + version.Split('.')[0]);
                            }
                            break;
                        case "ZWCADM":
                            foreach (string locale in localeList)
                            {
                                RegistryT.DeleteRegByPath("HKCU", @"SOFTWARE\EVNOTEC\ZALDELIX\" + "20" + version.Split('.')[0] + @"\" + locale + @"\Profiles\ZWCADM" + "20" + version.Split('.')[0]);
                            }
                            break;
                    }
                }
                LogT.Info("The registry remnants for product " + productID + " has been cleaned up.");

                // 如果卸载成功，则清理安装时写入的卸载信息
                if (status)
                {
                    // Only a fully successful run removes the A200 entry written by
                    // InstallUninstaller. After a failure the entry stays, so the uninstall can be
                    // started again from it.
                    LogT.Info("Start deleting the uninstaller information in the registry...");
                    string customUninstallRegPath = System.IO.Path.Combine(regSubPath, productID.Substring(0, 19) + "-A200-" + productID.Substring(25, 13));
                    RegistryT.DeleteRegByPath("HKLM", customUninstallRegPath);
                    LogT.Info("The uninstaller information in the registry is deleted.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the unknown-product case, are logged and set status to
                // false, so finally reports the failure.
                LogT.Error("Product " + productID + " uninstall failed, failure reason: " + ex.Message);
                status = false;
            }
            finally
            {
                if (status)
                {
                    LogT.Info("Product " + productID + " uninstall completed.");
                }
                else
                {
                    // The error box appears only in interactive mode. Quiet runs leave the log
                    // entry as the only record.
                    if (!quiet)
                    {
                        MessageBox.Show("Product " + productID + " uninstall failed, for more details, please refer to the log file:\n\n" + LogT.LogFilePath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    LogT.Error("Product " + productID + " uninstall failed, for more details, please refer to the log file: " + LogT.LogFilePath);
                }
            }
        }

        // 卸载语言包
        public bool UninstallLanguage(string productID, string language, string version, string display = "passive", string propertyString = "")
        {
            bool status = true;

            LogT.Info("Starting to uninstall language packs for product " + productID + "...");

            try
            {
                ProductTool.ZWGuid productGuid = new ProductTool.ZWGuid(productID);

                // zwmgroup的读取，由于其结构与其他产品不同，需要做特殊处理
                if(productGuid.GuidData2 == "A002" || productGuid.GuidData2 == "B002")
                {
                    // IDs whose GuidData2 is A002 or B002 have no language packages, so the method
                    // reports success without running msiexec.
                    LogT.Info("According to productID (" + productID + "), it is determined that there is no language pack for the current product, and the language pack uninstallation is skipped.");
                    return status;
                }

                List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
                // With all, each supported locale is tried in turn. Any false result makes the
                // overall result false, but the remaining locales are still processed.
                if (language.ToLower() == "all")
                {
                    foreach (string locale in supportedLocales)
                    {
                        bool _status = UninstallLanguageByLocale(productID, locale, version, display, propertyString);
                        if (!_status)
                        {
                            status = _status;
                        }
                    }
                }
                else
                {
                    status = UninstallLanguageByLocale(productID, language, version, display, propertyString);
                    LogT.Info("The language pack for product " + productID + " has been uninstalled.");
                }

                return status;
            }
            catch (Exception ex)
            {
                // An exception from any step is logged and returned as false, which Uninstall
                // folds into its status.
                LogT.Error("Uninstalling the language pack failed. Reason for failure: " + ex.Message);
                return false;
            }
        }

        private bool UninstallLanguageByLocale(string productID, string locale, string version, string display = "passive", string propertyString = "")
        {
            List<int> ignorableExitCodes = new List<int> { 0, 1605, 1641, 3010 };

            List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
            // An unsupported locale shows a message but returns true, so it never marks the
            // uninstall as failed.
            if (!supportedLocales.Contains(locale))
            {
                MessageBox.Show("locale type " + locale + " is wrong, currently supported locales: " + string.Join(",", supportedLocales), "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return true;
            }

            // Each locale gets its own fresh log file name.
            string logPath = Path.Combine(Path.GetTempPath(), "BriteZa", Guid.NewGuid().ToString("N") + ".log");
            string regSubPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // 获取语言包的Guid
            string languageCode = LanguageT.LanguageList.FirstOrDefault(lang => lang.Locale == locale).LCID;
            // Builds the language package code the same way InstallUninstaller does: the third
            // group becomes the locale's LCID and the fourth becomes A101.
            string productCode_language = productID.Substring(0, 15) + languageCode + "-A101-" + productID.Substring(25, 13);

            List<string?> installKeys = RegistryT.GetRegSubKeysByPath("HKLM", regSubPath);
            // A package that is not registered in the uninstall list means there is nothing to do,
            // and the method returns true.
            if (installKeys.Contains(productCode_language))
            {
                // 检查语言包的主版本号与产品一致
                string productCode_language_subPath = Path.Combine(regSubPath, productCode_language);
                string? displayVersion = RegistryT.GetRegByPath("HKLM", productCode_language_subPath, "DisplayVersion");
                // The package is removed only when the major part of its DisplayVersion equals the
                // product version's. For example, 25.1.0 against 25.0.3 matches, but 24.9.0 is
                // left installed and still reported as success.
                if (!string.IsNullOrEmpty(displayVersion) && displayVersion.Split('.')[0] == version.Split('.')[0])
                {
                    Process process = new Process();
                    process.StartInfo.FileName = "msiexec.exe";

                    if (string.IsNullOrEmpty(propertyString))
                    {
                        process.StartInfo.Arguments = "/x " + productCode_language + " /" + display + " /norestart /l*v \"" + logPath + "\"";
                    }
                    else
                    {
                        process.StartInfo.Arguments = "/x " + productCode_language + " /" + display + " /norestart " + propertyString + " /l*v \"" + logPath + "\"";
                    }

                    // 隐藏窗口
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;

                    process.Start();
                    process.WaitForExit();
                    // A non-zero code outside the ignorable list returns false. Ignorable codes
                    // fall through to the final true.
                    if (process.ExitCode != 0)
                    {
                        LogT.Warn(string.Format("Uninstallation of {0} language pack of product {1} failed, exit code: {2}. The uninstallation log can be found at: {3} .", locale, productID, process.ExitCode, logPath));
                        process.Close();
                        if (!ignorableExitCodes.Contains(process.ExitCode))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        LogT.Info("The " + locale + " language pack for product " + productID + " has been uninstalled. The uninstallation log can be found at: " + logPath + " .");
                        process.Close();
                    }
                }
            }
            return true;
        }

        public void CleanUserData(string products, string language, string mainVersion, bool quiet, bool clean)
        {
            List<string> supportedLocales = LanguageT.LanguageList.Select(lang => lang.Locale).ToList();
            // products is a comma-separated list that is upper-cased, with empty entries dropped,
            // so "a,,b" yields A and B. Every entry must be a known product code, and an empty
            // list is rejected.
            List<string> supportedProducts = products.ToUpper().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> productList = ProductTool.ProductCode.Values.Distinct().ToList();

            if (supportedProducts.Count == 0 || !supportedProducts.All(item => productList.Contains(item)))
            {
                LogT.Error("Products " + products + " is wrong, currently supported products: " + string.Join(",", productList));
                if (!quiet)
                {
                    MessageBox.Show("Products " + products + " is wrong, currently supported products: " + string.Join(",", productList),
                                    "Error",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk
                                    );
                }
                return;
            }

            // Exactly one concrete locale is accepted here; unlike CleanApp, there is no all
            // option.
            if (string.IsNullOrEmpty(language) || !supportedLocales.Contains(language))
            {
                LogT.Error("Language type " + language + " is wrong, currently supported languages: " + string.Join(",", supportedLocales));
                if (!quiet)
                {
                    MessageBox.Show("Language type " + language + " is wrong, currently supported languages: " + string.Join(",", supportedLocales),
                                    "Error",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk
                                    );
                }
                return;
            }

            // 获取系统关键路径
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // 标准的ZWSOFT根路径
            string evnotecAppDataPath = Path.Combine(appDataPath, "EVNOTEC");
            string evnotecLocalAppDataPath = Path.Combine(localAppDataPath, "EVNOTEC");


            // 如果是清理，去删除配置信息
            if (clean)
            {
                List<string> deleteDirErrors = new List<string>();

                // 尝试4次，每次500毫秒，避免文件被占用
                for (int attempts = 0; attempts <= 3; attempts++)
                {
                    // Each attempt goes through every product again. Collected errors are thrown
                    // as one exception so that the catch can wait 500 ms and retry, up to four
                    // attempts in total. Only the failure on the last attempt is logged and shown.
                    try
                    {
                        foreach (string product in supportedProducts)
                        {
                            // 分离目录结构：AppData数据路径
                            string appDataProductMainVersionLocalePath = Path.Combine(Path.Combine(evnotecAppDataPath, product), mainVersion, language);
                            // 清理路径：C:\Users\Administrator\AppData\Roaming\EVNOTEC\<Product>\<mainVersion>\<locale>
                            if (Directory.Exists(appDataProductMainVersionLocalePath))
                            {
                                try
                                {
                                    // The \\?\ prefix lets the recursive delete handle paths
                                    // longer than the usual Windows path length limit. The
                                    // prefixed path also appears in any error message.
                                    appDataProductMainVersionLocalePath = @"\\?\" + appDataProductMainVersionLocalePath;
                                    Directory.Delete(appDataProductMainVersionLocalePath, true);
                                }
                                catch (Exception ex)
                                {
                                    string message = "Unable to delete directory: " + appDataProductMainVersionLocalePath + ", " + ex.Message;
                                    if (!deleteDirErrors.Contains(message))
                                    {
                                        deleteDirErrors.Add(message);
                                    }
                                }
                            }

                            // LocalAppData数据路径：${LocalAppData} = C:\Users\Administrator\AppData\Local\EVNOTEC\<Product>\<mainVersion>\<locale>
                            string localAppDataProductMainVersionLocalePath = Path.Combine(Path.Combine(evnotecLocalAppDataPath, product), mainVersion, language);
                            // 清理路径：C:\Users\Administrator\AppData\Local\EVNOTEC\<Product>\<mainVersion>\<locale>
                            if (Directory.Exists(localAppDataProductMainVersionLocalePath))
                            {
                                try
                                {
                                    localAppDataProductMainVersionLocalePath = @"\\?\" + localAppDataProductMainVersionLocalePath;
                                    Directory.Delete(localAppDataProductMainVersionLocalePath, true);
                                }
                                catch (Exception ex)
                                {
                                    string message = "Unable to delete directory: " + localAppDataProductMainVersionLocalePath + ", " + ex.Message;
                                    if (!deleteDirErrors.Contains(message))
                                    {
                                        deleteDirErrors.Add(message);
                                    }
                                }
                            }

                            // 注册表键路径： HKCU\SOFTWARE\EVNOTEC\<Product>\<mainVersion>\<locale>
                            string registrySubKey = @"Software\EVNOTEC\" + product + "\\" + mainVersion + "\\" + language;

                            // 执行注册表清理
                            RegistryT.DeleteRegByPath("HKCU", registrySubKey);
                        }

                        // A pass with no errors leaves the retry loop at once.
                        if (deleteDirErrors.Count == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception(string.Join("\n", deleteDirErrors));
                        }

                    }
                    catch (Exception ex)
                    {
                        if (attempts == 3)
                        {
                            LogT.Error("Failed to delete user data. Reason for failure:\n" + ex.Message);
                            if (!quiet)
                            {
                                MessageBox.Show("Failed to delete user data. Reason for failure:" + "\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
            }

            // This second pass runs whether or not clean is set. For the one product code tested
            // in the loop, it removes the listed cached files and the Database folder from the
            // roaming locale folder, with the same four-attempt retry.
            List<string> deleteFileErrors = new List<string>();

            // 尝试4次，每次500毫秒，避免文件被占用
            for (int attempts = 0; attempts <= 3; attempts++)
            {
                try
                {
                    foreach (string product in supportedProducts)
                    {
                        // 针对ZwArch重置问题的修复
                        if (product.ToUpper() == "ZWARCH")
                        {
                            // 分离目录结构：AppData数据路径：C:\Users\<Windows_User_Account>\AppData\Roaming\EVNOTEC\<Product>\mainVersion\locale
                            string appDataProductMainVersionLocalePath = Path.Combine(Path.Combine(evnotecAppDataPath, product), mainVersion, language);

                            // 清除文件
                            List<string> deleteItemPaths = new List<string>()
                            {
                                Path.Combine(appDataProductMainVersionLocalePath, "libcrypto-1_1-x64.dll"),
                                Path.Combine(appDataProductMainVersionLocalePath, "libssl-1_1-x64.dll"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZWARCHMenu.mnc"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZWARCHMenu.mnu"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZwAtkw.idx"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZALDELIX.CUIX"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZWARCH.cuix"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZWARCHToolbar.cuix"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Support", "ZWARCHEarly.cuix"),
                                Path.Combine(appDataProductMainVersionLocalePath, "Database")
                            };

                            // Each path may name a file or a folder. Missing paths are skipped
                            // without a message, and the error for one path is collected without
                            // stopping the rest of the list.
                            foreach (string deleteItemPath in deleteItemPaths)
                            {
                                try
                                {
                                    if (System.IO.File.Exists(deleteItemPath))
                                    {
                                        System.IO.File.Delete(deleteItemPath);
                                    }
                                    else if (Directory.Exists(deleteItemPath))
                                    {
                                        Directory.Delete(deleteItemPath, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string message = "Unable to delete file: " + deleteItemPath + ", " + deleteItemPath + ", Reason for failure: " + ex.Message;
                                    if (!deleteFileErrors.Contains(message))
                                    {
                                        deleteFileErrors.Add(message);
                                    }
                                }
                            }
                        }
                    }

                    if (deleteFileErrors.Count == 0)
                    {
                        break;
                    }
                    else
                    {
                        throw new Exception(string.Join("\n", deleteFileErrors));
                    }

                }
                catch (Exception ex)
                {
                    if (attempts == 3)
                    {
                        LogT.Error("Failed to delete user data. Reason for failure:\n" + ex.Message);
                        if (!quiet)
                        {
                            MessageBox.Show("Failed to delete user data. Reason for failure:" + "\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                }
            }
        }

        // 安装patch
        public void InstallPatches(bool quiet, bool skipAppData)
        {
            // These locals are declared outside the try block so that replaceStr, customActionsP
            // and the finally block can read them. The local functions see the values these
            // variables hold at the moment of each call.
            string productLanguage = string.Empty;
            string productPlatform = string.Empty;
            Boolean is64Bit = true;
            string mainVersion = string.Empty;
            string installLocation = string.Empty;
            string productGuid = string.Empty;
            string productName = string.Empty;
            string coreUpgradeMsgText = string.Empty;
            string regSubPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            object customActions = null;

            try
            {
                string currentExecutePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string tempPath = System.IO.Path.GetTempPath();
                // 补丁安装日志
                string logDate = DateTime.Now.ToString("yyyyMMdd");
                // Patch logs carry a millisecond timestamp, so each run's core, language, resource
                // and rollback logs are distinct, while the main log is one file per day.
                string logTime = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                string transLogTempDir = System.IO.Path.Combine(tempPath, "EVNOTEC", "InstallPatchLogs");

                string logSavePath = System.IO.Path.Combine(transLogTempDir, "Install_" + logDate + ".log");
                string reinstallLogPath_core = System.IO.Path.Combine(transLogTempDir, "Core_Patch_" + logTime + ".log");
                string reinstallLogPath_lang = System.IO.Path.Combine(transLogTempDir, "Lang_Patch_" + logTime + ".log");
                string reinstallLogPath_res = System.IO.Path.Combine(transLogTempDir, "Res_Patch_" + logTime + ".log");
                string rollBackLogPath = System.IO.Path.Combine(transLogTempDir, "Rollback_Core_Patch_" + logTime + ".log");

                // 初始化日志类路径，后续会直接使用
                LogT.Init(logSavePath);

                // 初始化参数
                string uiModel = string.Empty;
                // Quiet runs pass /quiet to msiexec and suppress every message box below;
                // otherwise /passive shows progress only.
                if (quiet)
                {
                    uiModel = "/quiet";
                }
                else
                {
                    uiModel = "/passive";
                }

                // 配置文件路径
                string configPath = System.IO.Path.Combine(currentExecutePath, "config.json");

                // 确保配置文件存在
                if (!System.IO.File.Exists(configPath))
                {
                    LogT.Error("The patch configuration file does not exist. File path: " + configPath + ".");
                    throw new Exception("The patch configuration file does not exist. File path: " + configPath + ".");
                }

                // 加载配置文件，用于通过配置文件进行升级安装
                productName = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:Name", configPath));
                // Together with the line above and those below, ProductConfig supplies the target
                // product's name, platform, GUID, main version, new version number and language
                // code. All later lookups and placeholder values depend on them.
                productPlatform = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:Platform", configPath));
                productGuid = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:Guid", configPath));
                mainVersion = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:MainVersion", configPath));
                var currentVersionNumber = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:VersionNumber", configPath));
                productLanguage = Convert.ToString(ConfigT.GetConfigValue("ProductConfig:Language", configPath));
                // 升级配置项
                var updateUserConfigCaption = Convert.ToString(ConfigT.GetConfigValue("UpdateUserConfig:UpdateUserConfigCaption", configPath));
                var updateUserConfigText = Convert.ToString(ConfigT.GetConfigValue("UpdateUserConfig:UpdateUserConfigText", configPath));
                // 安装消息配置项
                var processRunMsg = Convert.ToString(ConfigT.GetConfigValue("UpdateConfig:ProcessRunMsg", configPath));
                var updateSuccessCaption = Convert.ToString(ConfigT.GetConfigValue("UpdateConfig:UpdateSuccessCaption", configPath));
                var updateSuccessText = Convert.ToString(ConfigT.GetConfigValue("UpdateConfig:UpdateSuccessText", configPath));
                var updateFailedCaption = Convert.ToString(ConfigT.GetConfigValue("UpdateConfig:UpdateFailedCaption", configPath));
                coreUpgradeMsgText = Convert.ToString(ConfigT.GetConfigValue("UpdateConfig:UpdateFailedText", configPath));
                // 文件夹配置处理
                var removeDirList = ConfigT.GetConfigValueV2("RemoveConfig.Directory", configPath);
                var removeFileList = ConfigT.GetConfigValueV2("RemoveConfig.File", configPath);
                var removeRegList = ConfigT.GetConfigValueV2("RemoveConfig.Registry", configPath);
                // Each of these lists is null when it is absent from the configuration, and every
                // later use checks for null first. UpdateData entries are source==>target pairs,
                // and RemoveConfig.Registry entries are objects with Root, Key and Name.
                var updateUserDataList = ConfigT.GetConfigValueV2("UpdateConfig.UpdateData", configPath);
                var removeUserDataList = ConfigT.GetConfigValueV2("UpdateConfig.RemoveData", configPath);

                // 升级检查的进程配置
                var checkProcessList = ConfigT.GetConfigValueV2("CheckProcess", configPath);
                // Assigned to the outer variable so that customActionsP can reach it.
                customActions = ConfigT.GetConfigValueV2("CustomAction", configPath);

                // Only the exact string x64 passes true to the product's registry lookups; any
                // other platform value passes false.
                is64Bit = productPlatform == "x64" ? true : false;

                // The product counts as installed only if its uninstall entry has an InstallDate;
                // without one the run stops with an error.
                if (String.IsNullOrEmpty(RegistryT.GetRegByPath("HKLM", Path.Combine(regSubPath, productGuid), "InstallDate", is64Bit)))
                {
                    LogT.Error("Detected that product " + productGuid + " is not installed.");
                    throw new Exception("Detected that product " + productGuid + " is not installed.");
                }

                string? displayVersion = RegistryT.GetRegByPath("HKLM", Path.Combine(regSubPath, productGuid), "DisplayVersion", is64Bit);
                // Patching goes ahead only when the installed DisplayVersion is strictly lower
                // than VersionNumber. Installed 25.0.1 against 25.0.2 compares as -1 and
                // continues, while an equal or higher version throws. Version.Parse also throws on
                // text that is not a dotted version.
                if (!String.IsNullOrEmpty(displayVersion))
                {
                    Version version1 = Version.Parse(displayVersion);
                    Version version2 = Version.Parse(currentVersionNumber);

                    // 检查 已安装的程序是否高于新安装的程序，如果高于则抛出异常
                    if (version1.CompareTo(version2) >= 0)
                    {
                        LogT.Error("A newer version of " + productName + " is already installed.");
                        throw new Exception("A newer version of " + productName + " is already installed.");
                    }
                }

                // 获取软件的安装目录
                installLocation = RegistryT.GetRegByPath("HKLM", Path.Combine(regSubPath, productGuid), "InstallLocation", is64Bit);
                // The install folder must exist, since placeholders and the later removals are
                // resolved against it.
                if (String.IsNullOrEmpty(installLocation) || !Directory.Exists(installLocation))
                {
                    LogT.Error("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installLocation + ".");
                    throw new Exception("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installLocation + ".");
                }

                // 文件路径
                string filePath_core = string.Empty;
                string filePath_lang = string.Empty;
                string filePath_res = string.Empty;

                // 检测补丁
                string patchesPath = System.IO.Path.Combine(currentExecutePath, "Patches");
                if (!System.IO.Directory.Exists(patchesPath))
                {
                    LogT.Error("The patches directory does not exist. Directory path: " + patchesPath + ".");
                    throw new Exception("The patches directory does not exist. Directory path: " + patchesPath + ".");
                }

                // 补丁文件名称匹配，会匹配三个值
                // Language & Resource & Core
                // Language 为语言包匹配补丁
                // Resource 为资源包匹配补丁
                // Core 为核心产品包匹配补丁
                List<string> supportedLanguageLocales = LanguageT.LanguageList.Select(lang => lang.Code).ToList();
                // Each .msp file is sorted by its upper-cased file name. If the name contains any
                // language Code it is the language patch, else if it contains RES it is the
                // resource patch, else it is the core patch. So CORE_RES.msp counts as the
                // resource patch, and when several files fall in one class the last one found
                // wins.
                int matchedQuantity = 0;
                foreach (string file in System.IO.Directory.GetFiles(patchesPath, "*.msp"))
                {
                    if (supportedLanguageLocales.Any(code => System.IO.Path.GetFileName(file).ToUpper().Contains(code)))
                    {
                        filePath_lang = file;
                        matchedQuantity += 1;
                    }
                    else if (System.IO.Path.GetFileName(file).ToUpper().Contains("RES"))
                    {
                        filePath_res = file;
                        matchedQuantity += 1;
                    }
                    else
                    {
                        filePath_core = file;
                        matchedQuantity += 1;
                    }
                }

                // The tally is compared with a second listing of the folder. A core patch is
                // required, while the language and resource patches are optional.
                if (matchedQuantity != System.IO.Directory.GetFiles(patchesPath, "*.msp").Length)
                {
                    LogT.Error(string.Format("The matching number of patch packages is inconsistent with the actual number. Matched quantity is {0}, actual quantity is {1}.", matchedQuantity, System.IO.Directory.GetFiles(patchesPath, "*.msp").Length));
                    throw new Exception(string.Format("The matching number of patch packages is inconsistent with the actual number. Matched quantity is {0}, actual quantity is {1}.", matchedQuantity, System.IO.Directory.GetFiles(patchesPath, "*.msp").Length));
                }
                else
                {
                    if (string.IsNullOrEmpty(filePath_core))
                    {
                        LogT.Error("Core patch matching failed.");
                        throw new Exception("Core patch matching failed.");
                    }
                }

                // 如果有检查的程序参数，则开始执行检查
                if (checkProcessList != null)
                {
                    // A trailing .exe in any case is stripped from each configured name before the
                    // check, so Tool.EXE becomes Tool. The message template receives the name as
                    // written, through ${ProcessName}.
                    foreach (string processName in ((List<object>)checkProcessList).Cast<string>().ToList())
                    {
                        string _processName = processName.ToLower().EndsWith(".exe") ? processName.Substring(0, processName.Length - 4) : processName;
                        var frm = new CheckProcForm(_processName, processRunMsg.Replace("${ProcessName}", processName), "");
                        // A running process aborts quiet runs, and interactive runs show the form
                        // and abort on Cancel. These returns happen inside the try block, so
                        // finally still writes InstallLocation back.
                        if (frm.Checked && quiet)
                        {
                            LogT.Error("It is detected that " + _processName + " is running and the updater terminates the installation.");
                            return;
                        }
                        else if (frm.Checked && !quiet && frm.ShowDialog() == DialogResult.Cancel)
                        {
                            return;
                        }
                    }
                }

                // # 执行自定义命令
                customActionsP("Before", "InstallPatches");

                // 执行命令
                // 安装核心补丁包
                using (Process process = new Process())
                {
                    // 当升级失败时，需要提示的消息
                    coreUpgradeMsgText = replaceStr(coreUpgradeMsgText);

                    // 安装核心包
                    LogT.Info("Start installing core package patches, installation log: " + reinstallLogPath_core + ".");
                    // REINSTALL=ALL with REINSTALLMODE=edmus reapplies every feature from the
                    // patched package, and REBOOT=SUPPRESS keeps msiexec from restarting the
                    // machine.
                    process.StartInfo.FileName = "msiexec.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.Arguments = "/update \"" + filePath_core + "\" " + uiModel + " /l*v \"" + reinstallLogPath_core + "\" REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                    process.Start();
                    process.WaitForExit();
                    // A failed core patch stops here with nothing to roll back. The removals, data
                    // updates and later custom actions are all skipped.
                    if (process.ExitCode != 0)
                    {
                        if (!quiet)
                        {
                            MessageBox.Show(coreUpgradeMsgText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        LogT.Error("The core package patch installation failed, installation log: " + reinstallLogPath_core + ".");
                        return;
                    }
                    else
                    {
                        LogT.Info("The core package patch installation is completed, installation log: " + reinstallLogPath_core + ".");
                    }

                    // 安装语言包
                    if (!string.IsNullOrEmpty(filePath_lang))
                    {
                        // The language patch is applied only after the core patch has succeeded,
                        // and it reuses the same Process object with new arguments.
                        LogT.Info("Start installing the language pack patch, installation log: " + reinstallLogPath_lang + ".");
                        process.StartInfo.Arguments = "/update \"" + filePath_lang + "\" " + uiModel + " /l*v \"" + reinstallLogPath_lang + "\" REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                        process.Start();
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            LogT.Error("The language pack patch installation failed, installation log: " + reinstallLogPath_lang + ". Start rolling back core package patches, rollback log: " + rollBackLogPath + ".");
                            // 回滚产品核心包
                            process.StartInfo.Arguments = "/uninstall \"" + filePath_core + "\" /i " + productGuid + " " + uiModel + " /l*v \"" + rollBackLogPath + "\" REBOOT=SUPPRESS";
                            // On failure, the core patch is removed from the product with
                            // /uninstall <patch> /i <product GUID>. The run then ends after the
                            // failure message.
                            process.Start();
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                LogT.Error("Core package patch rollback failed, rollback log: " + rollBackLogPath + ".");
                            }
                            else
                            {
                                LogT.Error("The core package patch rollback is completed, rollback log: " + rollBackLogPath + ".");
                            }

                            if (!quiet)
                            {
                                MessageBox.Show(coreUpgradeMsgText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return;
                        }
                        else
                        {
                            LogT.Info("The language pack patch installation is completed, installation log: " + reinstallLogPath_lang + ".");
                        }
                    }

                    // 安装资源包
                    if (!string.IsNullOrEmpty(filePath_res))
                    {
                        // The resource patch comes after the language patch. If it fails, the
                        // rollback command targets the core patch alone, so a language patch
                        // applied just before stays in place.
                        LogT.Info("Start installing the resource pack patch, installation log: " + reinstallLogPath_res + ".");
                        process.StartInfo.Arguments = "/update \"" + filePath_res + "\" " + uiModel + " /l*v \"" + reinstallLogPath_res + "\" REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                        process.Start();
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            LogT.Error("The resource pack patch installation failed, installation log: " + reinstallLogPath_res + ". Start rolling back core package patches, rollback log: " + rollBackLogPath + ".");

                            // 回滚产品核心包
                            process.StartInfo.Arguments = "/uninstall \"" + filePath_core + "\" /i " + productGuid + " " + uiModel + " /l*v \"" + rollBackLogPath + "\" REBOOT=SUPPRESS";
                            process.Start();
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                LogT.Error("Core package patch rollback failed, rollback log: " + rollBackLogPath + ".");
                            }
                            else
                            {
                                LogT.Error("The core package patch rollback is completed, rollback log: " + rollBackLogPath + ".");
                            }

                            if (!quiet)
                            {
                                MessageBox.Show(coreUpgradeMsgText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return;
                        }
                        else
                        {
                            LogT.Info("The resource pack patch installation is completed, installation log: " + reinstallLogPath_res + ".");
                        }
                    }
                }

                // # 执行自定义命令
                customActionsP("After", "InstallPatches");


                // # 执行自定义命令
                customActionsP("Before", "Remove");

                // 删除相关的文件、文件夹和注册表
                LogT.Info("Start deleting files, directories, and registry.");

                // 删除文件
                if (removeFileList != null)
                {
                    // Each configured path is expanded by replaceStr first, so
                    // ${InstallLocation}\old.dll with install folder C:\App\ becomes
                    // C:\App\old.dll. A missing file only logs a warning.
                    foreach (string filePath in ((List<object>)removeFileList).Cast<string>().ToList())
                    {
                        string _filePath = replaceStr(filePath);
                        LogT.Info("Start deleting files " + _filePath + ".");
                        if (System.IO.File.Exists(_filePath))
                        {
                            System.IO.File.Delete(_filePath);
                            LogT.Info("The file " + _filePath + " has been deleted.");
                        }
                        else
                        {
                            LogT.Warn("File " + _filePath + " does not exist, deletion failed");
                        }
                    }
                }

                // 删除空文件夹
                if (removeDirList != null)
                {
                    foreach (string filePath in ((List<object>)removeDirList).Cast<string>().ToList())
                    {
                        string _filePath = replaceStr(filePath);
                        LogT.Info("Start deleting directory " + _filePath + ".");
                        if (System.IO.Directory.Exists(_filePath))
                        {
                            // A folder is removed only when it has no entries at all; non-empty
                            // folders are kept and logged. Entries are handled in list order, so a
                            // parent listed before its child is still non-empty when it is
                            // checked.
                            if (System.IO.Directory.GetFileSystemEntries(_filePath).Length == 0)
                            {
                                System.IO.Directory.Delete(_filePath);
                                LogT.Info("The directory " + _filePath + " has been deleted.");
                            }
                            else
                            {
                                LogT.Warn("The directory " + _filePath + " is not empty and cannot be deleted.");
                            }

                        }
                        else
                        {
                            LogT.Warn("Directory " + _filePath + " does not exist, deletion failed");
                        }
                    }
                }

                // 删除注册表
                if (removeRegList != null)
                {
                    // Each entry's values are turned into strings, with null becoming empty, and
                    // the entries are sorted by Key in descending order. A child such as A\B\C is
                    // therefore handled before A\B, and the parent check for A\B sees the child
                    // already gone.
                    foreach (Dictionary<string, string> dict in ((List<object>)removeRegList)
                                .Cast<Dictionary<string, object>>()
                                .ToList()
                                .Select(item => item.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToString() ?? string.Empty))
                                .OrderByDescending(item => item["Key"]) // 降序
                            )
                    {
                        string _root = dict["Root"]?.ToString();
                        string _key = dict["Key"]?.ToString();
                        string _name = dict["Name"]?.ToString();

                        // 删除Name项，如果没有Name项则删除Key指定的节点
                        if (string.IsNullOrEmpty(_name))
                        {
                            // 删除Key指定的节点
                            RegistryT.DeleteRegByPath(_root, _key);
                        }
                        else
                        {
                            // 删除Key节点下指定的Name
                            RegistryT.DeleteRegByPath(_root, _key, _name);

                            // 如果Key为空，则删除Key
                            if (RegistryT.IsEmptyRegKey(_root, _key, is64Bit))
                            {
                                RegistryT.DeleteRegByPath(_root, _key);
                            }
                        }

                        // 如果Key和Name操作后，其父Key为空，则删除父Key
                        if (RegistryT.IsEmptyRegKey(_root, RegistryT.GetParentKey(_key), is64Bit))
                        {
                            // After each entry, its parent key is removed if it is now empty; this
                            // climbs only one level per entry.
                            RegistryT.DeleteRegByPath(_root, RegistryT.GetParentKey(_key));
                        }
                        LogT.Info("The registry has been deleted, Root: " + _root + ", Key: " + _key + ", Name: " + _name + ".");
                    }
                }
                LogT.Info("Files, directories, and registry deletion completed.");

                // # 执行自定义命令
                customActionsP("After", "Remove");


                // # 执行自定义命令
                customActionsP("Before", "Update");

                // 判断是否更新用户配置信息
                DialogResult updateFlag = DialogResult.No;
                // The user-data update is offered only in interactive runs without skipAppData.
                // Quiet runs and skipAppData leave updateFlag at No, so nothing is copied or
                // removed.
                if (!skipAppData && !quiet)
                {
                    updateFlag = MessageBox.Show(updateUserConfigText, updateUserConfigCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                }

                if (updateFlag == DialogResult.Yes)
                {
                    // 用户数据的更新
                    if (updateUserDataList != null)
                    {
                        LogT.Info("Start updating app data.");
                        foreach (string filePath in ((List<object>)updateUserDataList).Cast<string>().ToList())
                        {
                            // Each entry is split on ==> into a source and a target, as in
                            // ${LocalAppData}\a.xml==>${AppData}\a.xml. An entry without the
                            // separator throws when index 1 is read, which ends the run in the
                            // catch.
                            string _sourcePath = filePath.Split(new string[] { "==>" }, StringSplitOptions.None)[0];
                            string _targetPath = filePath.Split(new string[] { "==>" }, StringSplitOptions.None)[1];
                            _sourcePath = replaceStr(_sourcePath);
                            _targetPath = replaceStr(_targetPath);

                            LogT.Info("Prepare to update user profile " + _sourcePath + " to " + _targetPath + ".");

                            // 复制文件
                            if (System.IO.File.Exists(_sourcePath))
                            {
                                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(_targetPath)))
                                {
                                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_targetPath));
                                }
                                System.IO.File.Copy(_sourcePath, _targetPath, true);
                                LogT.Info("Update user profile " + _sourcePath + " to " + _targetPath + " completed.");
                            }
                            else if (System.IO.Directory.Exists(_sourcePath))
                            {
                                FileT.CopyDirectory(_sourcePath, _targetPath, true);
                                LogT.Info("Update user profile " + _sourcePath + " to " + _targetPath + " completed.");
                            }
                            else
                            {
                                LogT.Warn("Failed to update user profile " + _sourcePath + " to " + _targetPath + ", the source file does not exist.");
                            }

                        }
                        LogT.Info("App data update completed.");
                    }

                    // 清理暂存区的配置信息
                    if (removeUserDataList != null)
                    {
                        // The temporary copies listed under RemoveData are deleted only when the
                        // update was accepted, so declining the update keeps them.
                        LogT.Info("Start removing temp app data.");
                        foreach (string filePath in ((List<object>)removeUserDataList).Cast<string>().ToList())
                        {
                            string _filePath = replaceStr(filePath);
                            FileT.DeleteFile(_filePath);
                        }
                        LogT.Info("App data removal completed.");
                    }
                }
                else
                {
                    LogT.Info("Skip updating app data.");
                }

                // # 执行自定义命令
                customActionsP("After", "Update");

                // # 执行自定义命令
                customActionsP();

                // 安装完成消息
                updateSuccessText = replaceStr(updateSuccessText);
                if (!quiet)
                {
                    MessageBox.Show(updateSuccessText, updateSuccessCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                LogT.Info(updateSuccessText);

                return;
            }
            catch (Exception ex)
            {
                // Any thrown error, including the configuration, install and version checks above,
                // is shown in interactive mode and logged. msiexec failures do not reach this
                // point, because those branches return.
                if (!quiet)
                {
                    MessageBox.Show("An error occurred while installing the patch: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                LogT.Error("An error occurred while installing the patch: " + ex.Message);
                return;
            }
            finally
            {
                // Runs on every exit path once productGuid and installLocation are both known. It
                // writes the InstallLocation read before patching back into the product's
                // uninstall entry.
                if (!string.IsNullOrEmpty(productGuid) && !string.IsNullOrEmpty(installLocation))
                {
                    RegistryT.SetRegByPath("HKLM", Path.Combine(regSubPath, productGuid), "InstallLocation", installLocation, RegistryValueKind.String, is64Bit, true);
                }
            }

            // 替换字符串的公共方法
            string replaceStr(string str)
            {
                // Null or empty text is returned unchanged. Otherwise the dictionary is rebuilt on
                // every call from the current values of the outer variables.
                if (string.IsNullOrEmpty(str))
                {
                    return str;
                }

                // 构建参数字典
                Dictionary<string, string> paraDict = new Dictionary<string, string>();

                // 安装目录语言
                string locale = LanguageT.LanguageList.FirstOrDefault(lang => lang.Code == productLanguage).Locale;
                // 公共程序图标
                string commonPrograms = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                // AppData数据路径：${AppData} = C:\Users\Administrator\AppData\Roaming\EVNOTEC\<Product>\<mainVersion>\<locale>
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // LocalAppData数据路径：${LocalAppData} = C:\Users\Administrator\AppData\Local\EVNOTEC\<Product>\<mainVersion>\<locale>
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // 参数初始化
                paraDict.Add("GUID", productGuid);
                // LangLocale comes from the LanguageList entry whose Code equals the configured
                // language. An unmatched code leaves FirstOrDefault null, and reading Locale from
                // it throws.
                paraDict.Add("LangCode", productLanguage);
                paraDict.Add("LangLocale", locale);
                paraDict.Add("MainVersion", mainVersion);
                paraDict.Add("SetupExePath", System.Reflection.Assembly.GetExecutingAssembly().Location);
                paraDict.Add("CommonPrograms", commonPrograms);
                // The ${AppData} and ${LocalAppData} placeholders use the configured product name,
                // so they point to <root>\EVNOTEC\<Name>\<MainVersion>\<locale>.
                string appDataPath = Path.Combine(new string[] { appData, "EVNOTEC", productName, mainVersion, locale });
                paraDict.Add("AppData", appDataPath);
                string locaLlAppDatapath = Path.Combine(new string[] { localAppData, "EVNOTEC", productName, mainVersion, locale });
                paraDict.Add("LocalAppData", locaLlAppDatapath);
                string publicDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                paraDict.Add("PublicDocuments", publicDocumentsPath);
                // Trailing backslashes are removed so that a template such as ${InstallLocation}\x
                // gives a single separator; C:\App\ becomes C:\App.
                paraDict.Add("InstallLocation", installLocation.TrimEnd('\\'));

                // Leading and trailing whitespace is trimmed before the substitution.
                str = str.Trim();

                foreach (var kvp in paraDict)
                {
                    // Each ${Name} token is replaced literally and case-sensitively, and unknown
                    // tokens stay in the text. With mainVersion 2025, ${MainVersion} becomes 2025.
                    str = str.Replace($"${{{kvp.Key}}}", kvp.Value);
                }
                return str;
            }

            // 执行自定义命令的公共方法
            void customActionsP(string schedule = "", string actionName = "")
            {
                // forPrint prefixes the log lines with the stage, such as Before Remove, but only
                // when both arguments are given.
                string forPrint = (string.IsNullOrEmpty(schedule) || string.IsNullOrEmpty(actionName)) ? "" : schedule + " " + actionName + ", ";

                // 执行自定义命令
                if (customActions != null)
                {
                    LogT.Info(forPrint + "start executing a custom action.");

                    // Each action is a dictionary from the configuration. actionString renders it
                    // as {Key: Value, ...} for the logs.
                    foreach (Dictionary<string, object> action in ((List<object>)customActions).Cast<Dictionary<string, object>>().ToList())
                    {
                        string actionString = "{" + string.Join(", ", action.Select(kv => string.Format("{0}: {1}", kv.Key, kv.Value))) + "}";

                        // 执行条件为"", ""; Schedule, Action两个参数均存在，且匹配
                        if (((!action.Keys.Contains("Schedule") || !action.Keys.Contains("Action")) && (schedule == "" && actionName == "")
                            || (action.Keys.Contains("Schedule") && action.Keys.Contains("Action")
                                && action["Schedule"].ToString().ToLower() == schedule.ToLower() && action["Action"].ToString().ToLower() == actionName.ToLower())))
                        {
                            // On a staged call, an action runs only when it has both Schedule and
                            // Action and both match without regard to case. Actions lacking either
                            // key run only on the final call, the one with no arguments. So
                            // {Schedule: After, Action: Remove} runs after the removals, while an
                            // action without Schedule runs last.
                            LogT.Info(forPrint + "prepare to perform custom actions: " + actionString);
                            // Every matching action needs a Type key. Without one, the lookup
                            // throws and the patch run ends through the outer catch.
                            string actionType = action["Type"].ToString().ToLower();

                            switch (actionType)
                            {
                                case "exe":
                                    using (Process process = new Process())
                                    {
                                        try
                                        {
                                            // The executable path is expanded with replaceStr. A
                                            // missing file logs a warning, and continue moves to
                                            // the next action without the completion log.
                                            string filePath = replaceStr(action["Path"].ToString());
                                            if (!System.IO.File.Exists(filePath))
                                            {
                                                LogT.Warn("The custom action cannot be executed because the file " + filePath + " does not exist: " + actionString);
                                                continue;
                                            }

                                            process.StartInfo.FileName = filePath;
                                            if (action.Keys.Contains("Params") && !string.IsNullOrEmpty(action["Params"].ToString()))
                                            {
                                                process.StartInfo.Arguments = replaceStr(action["Params"].ToString());
                                            }
                                            process.StartInfo.UseShellExecute = false;
                                            process.StartInfo.CreateNoWindow = true;
                                            process.Start();
                                            // The process is awaited but its exit code is not
                                            // read, so a failing custom program does not stop the
                                            // patch run.
                                            process.WaitForExit();
                                        }
                                        catch (Exception ex)
                                        {
                                            LogT.Warn("The custom action " + actionString + " failed to execute. The failure reason was: " + ex.Message);
                                            continue;
                                        }
                                    }
                                    break;
                                case "registry":
                                    // Delete needs a non-empty Root and Key. With a Name only that
                                    // value is removed, otherwise the whole key. Operate is
                                    // compared case-sensitively.
                                    if (action["Operate"].ToString() == "Delete" && action.Keys.Contains("Root") && action.Keys.Contains("Key")
                                        && !(String.IsNullOrEmpty(action["Root"].ToString())) && !(String.IsNullOrEmpty(action["Key"].ToString())))
                                    {
                                        string key = replaceStr(action["Key"].ToString());
                                        if (action.Keys.Contains("Name") && !(string.IsNullOrEmpty(action["Name"].ToString())))
                                        {
                                            RegistryT.DeleteRegByPath(action["Root"].ToString(), key, replaceStr(action["Name"].ToString()));
                                        }
                                        else
                                        {
                                            RegistryT.DeleteRegByPath(action["Root"].ToString(), key);
                                        }
                                    }

                                    // 添加或修改注册表
                                    if (action["Operate"].ToString() == "Modify" && action.Keys.Contains("Root") && action.Keys.Contains("Key") && action.Keys.Contains("Name") && action.Keys.Contains("Value")
                                                && !(String.IsNullOrEmpty(action["Root"].ToString())) && !(String.IsNullOrEmpty(action["Key"].ToString())) && !(String.IsNullOrEmpty(action["Name"].ToString())))
                                    {
                                        // Modify writes Name=Value with the given ValueType, or
                                        // String when none is given, and passes true as the last
                                        // argument; the Add branch below passes false. ValueType
                                        // is a RegistryValueKind number, for example 4 for DWord.
                                        string key = replaceStr(action["Key"].ToString());
                                        string name = replaceStr(action["Name"].ToString());
                                        string value = replaceStr(action["Value"].ToString());

                                        if (action.Keys.Contains("ValueType") && !string.IsNullOrEmpty(action["ValueType"].ToString()))
                                        {
                                            RegistryT.SetRegByPath(action["Root"].ToString(), key, name, value, (RegistryValueKind)Convert.ToInt32(action["ValueType"]), is64Bit, true);
                                        }
                                        else
                                        {
                                            RegistryT.SetRegByPath(action["Root"].ToString(), key, name, value, RegistryValueKind.String, is64Bit, true);
                                        }
                                    }

                                    if (action["Operate"].ToString() == "Add" && action.Keys.Contains("Root") && action.Keys.Contains("Key") && action.Keys.Contains("Name") && action.Keys.Contains("Value")
                                                && !(String.IsNullOrEmpty(action["Root"].ToString())) && !(String.IsNullOrEmpty(action["Key"].ToString())) && !(String.IsNullOrEmpty(action["Name"].ToString())))
                                    {
                                        string key = replaceStr(action["Key"].ToString());
                                        string name = replaceStr(action["Name"].ToString());
                                        string value = replaceStr(action["Value"].ToString());

                                        if (action.Keys.Contains("ValueType") && !string.IsNullOrEmpty(action["ValueType"].ToString()))
                                        {
                                            RegistryT.SetRegByPath(action["Root"].ToString(), key, name, value, (RegistryValueKind)Convert.ToInt32(action["ValueType"]), is64Bit, false);
                                        }

                                        RegistryT.SetRegByPath(action["Root"].ToString(), key, name, value, RegistryValueKind.String, is64Bit, false);
                                    }

                                    break;
                                case "file":
                                    // File and directory deletes expand Path first and ignore
                                    // missing targets; the directory delete is recursive. A
                                    // failure logs a warning and skips the completion log.
                                    if (action["Operate"].ToString() == "Delete" && action.Keys.Contains("Path") && !(String.IsNullOrEmpty(action["Path"].ToString())))
                                    {
                                        string path = replaceStr(action["Path"].ToString());
                                        try
                                        {
                                            if (System.IO.File.Exists(path))
                                            {
                                                System.IO.File.Delete(path);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LogT.Warn("The custom action " + actionString + " failed to execute because the file " + path + " could not be deleted. The failure reason was: " + ex.Message);
                                            continue;
                                        }
                                    }

                                    break;
                                case "directory":
                                    if (action["Operate"].ToString() == "Delete" && action.Keys.Contains("Path") && !(String.IsNullOrEmpty(action["Path"].ToString())))
                                    {
                                        string path = replaceStr(action["Path"].ToString());
                                        try
                                        {
                                            if (System.IO.Directory.Exists(path))
                                            {
                                                System.IO.Directory.Delete(path, true);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LogT.Warn("The custom action " + actionString + " failed to execute because the directory " + path + " could not be deleted. The failure reason was: " + ex.Message);
                                            continue;
                                        }
                                    }

                                    break;
                                default:
                                    // An unknown type is logged and skipped without failing the
                                    // run.
                                    LogT.Warn(string.Format("Custom action type {0} is not currently supported and cannot be executed: {1}", action["Type"], actionString));
                                    continue;
                            }
                            LogT.Info("Custom action execution completed: " + actionString);
                        }
                        else
                        {
                            LogT.Info("The custom action " + actionString + " does not match the current execution condition, skipping.");
                        }
                    }

                    LogT.Info(forPrint + "execute custom action to complete.");
                }
            }
        }

        // 删除安装时自动生成的残留目录
        public void RomoveLeftoverData(string manufacturer, string product, string mainVersion, string installPath)
        {
            // Names are upper-cased before they are used in key and folder paths; registry and
            // file-system lookups on Windows ignore case, so existing entries are still found.
            product = product.ToUpper();
            List<string> regRoots = new List<string>() { "HKLM", "HKCU" };
            List<string> manufacturers = new List<string>();
            manufacturers.Add(manufacturer.ToUpper());
            // EVNOTEC is always checked as well as the given manufacturer, without listing it
            // twice.
            if (manufacturer.ToLower() != "evnotec")
            {
                manufacturers.Add("EVNOTEC");
            }
            try
            {
                // 注册表清理
                // 针对mainVersion相关的注册表进行判断
                foreach (string man in manufacturers)
                {
                    // Three nested keys are built for each manufacturer: SOFTWARE\<man>, then
                    // SOFTWARE\<man>\<product>, then SOFTWARE\<man>\<product>\<mainVersion>.
                    string productCompanyRootKey = @"SOFTWARE\" + man;
                    string productRootKey = productCompanyRootKey + "\\" + product;
                    string productMainVersionKey = productRootKey + "\\" + mainVersion;

                    foreach (string regRoot in regRoots)
                    {
                        // 针对mainVersion节点项
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productMainVersionKey).Count == 0)
                        {
                            // Keys are checked deepest first, in both HKLM and HKCU and in the
                            // 64-bit and 32-bit views separately. Removing an empty mainVersion
                            // key can thus leave the product key empty in time for its own check.
                            // A key counts as removable when it has no subkeys; its values are not
                            // counted.
                            RegistryT.DeleteRegByPath(regRoot, productMainVersionKey, RegistryTool.x64);
                            LogT.Info("x64 registry has been deleted: " + regRoot + "\\" + productMainVersionKey);
                        }
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productMainVersionKey, false).Count == 0)
                        {
                            RegistryT.DeleteRegByPath(regRoot, productMainVersionKey, RegistryTool.Win32);
                            LogT.Info("Win32 registry has been deleted: " + regRoot + "\\" + productMainVersionKey);
                        }

                        // 针对product节点项
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productRootKey).Count == 0)
                        {
                            RegistryT.DeleteRegByPath(regRoot, productRootKey, RegistryTool.x64);
                            LogT.Info("x64 registry has been deleted: " + regRoot + "\\" + productRootKey);
                        }
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productRootKey, false).Count == 0)
                        {
                            RegistryT.DeleteRegByPath(regRoot, productRootKey, RegistryTool.Win32);
                            LogT.Info("Win32 registry has been deleted: " + regRoot + "\\" + productRootKey);
                        }

                        // 针对company节点项
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productCompanyRootKey).Count == 0)
                        {
                            RegistryT.DeleteRegByPath(regRoot, productCompanyRootKey, RegistryTool.x64);
                            LogT.Info("x64 registry has been deleted: " + regRoot + "\\" + productCompanyRootKey);
                        }
                        if (RegistryT.GetRegSubKeysByPath(regRoot, productCompanyRootKey, false).Count == 0)
                        {
                            RegistryT.DeleteRegByPath(regRoot, productCompanyRootKey, RegistryTool.Win32);
                            LogT.Info("Win32 registry has been deleted: " + regRoot + "\\" + productCompanyRootKey);
                        }
                    }

                }

                // 文件路径
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                List<string> appDatas = new List<string>();
                appDatas.Add(appData);
                appDatas.Add(localAppData);

                foreach (string data in appDatas)
                {
                    foreach (string man in manufacturers)
                    {
                        // Folder cleanup follows the same order under AppData and LocalAppData:
                        // <man>\<product>\<mainVersion> first, then <product>, then <man>. Each
                        // folder is deleted only when it holds no files and no subfolders.
                        string productCompanyRootKeyPath = Path.Combine(data, man);
                        string productRootKeyPath = Path.Combine(data, man, product);
                        string productMainVersionKeyPath = Path.Combine(data, man, product, mainVersion);

                        // 针对mainVersion节点项
                        if (Directory.Exists(productMainVersionKeyPath))
                        {
                            string[] files = Directory.GetFiles(productMainVersionKeyPath);
                            string[] directories = Directory.GetDirectories(productMainVersionKeyPath);
                            if (files.Length == 0 && directories.Length == 0)
                            {
                                Directory.Delete(productMainVersionKeyPath);
                            }
                        }

                        // 针对product节点项
                        if (Directory.Exists(productRootKeyPath))
                        {
                            string[] files = Directory.GetFiles(productRootKeyPath);
                            string[] directories = Directory.GetDirectories(productRootKeyPath);
                            if (files.Length == 0 && directories.Length == 0)
                            {
                                Directory.Delete(productRootKeyPath);
                            }
                        }

                        // 针对company节点项
                        if (Directory.Exists(productCompanyRootKeyPath))
                        {
                            string[] files = Directory.GetFiles(productCompanyRootKeyPath);
                            string[] directories = Directory.GetDirectories(productCompanyRootKeyPath);
                            if (files.Length == 0 && directories.Length == 0)
                            {
                                Directory.Delete(productCompanyRootKeyPath);
                            }
                        }

                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure stops the rest of the cleanup and is only logged.
                LogT.Error("Failed to romove leftover data, Reason for failure:" + ex.Message);
                return;
            }
        }
    }
}
