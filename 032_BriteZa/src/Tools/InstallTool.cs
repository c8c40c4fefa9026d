/*
 * Registers an uninstall entry for a product's derived template ID and applies patch packages to
 * an installed MSI product. InstallUninstaller reads the product's values under the machine
 * Uninstall registry key and finds which related language and resource entries exist there. It
 * then copies the running executable into a folder under the Windows Installer directory and
 * writes a derived uninstall entry that points back at that copy. InstallPatches reads config.json
 * beside the executable and checks the installed product. It then runs msiexec for a core patch
 * and the optional language and resource patches, and rolls the core patch back when a later one
 * fails. After that it removes, copies and runs what the config lists, returning an integer code
 * that is 0 on success. Its two local functions share the method's locals:
 * ReplaceCustomActionPlaceholder expands ${...} tokens in configured strings, and
 * ExecuteCustomActions runs the CustomAction entries that match the current stage.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsShortcutFactory;
using BriteZa.Bases;
using BriteZa.Forms;
using static BriteZa.Bases.ProductBase;
using static BriteZa.Bases.RegistryBase;

namespace BriteZa.Tools
{
    /// <summary>
    /// Holds only static methods, which use the registry helpers imported statically from
    /// RegistryBase and ProductBase. InstallUninstaller cuts product IDs with fixed Substring
    /// offsets, so it expects a braced GUID of 38 characters such as
    /// {11111111-A002-2222-3333-444444444444}.
    /// </summary>
    internal class InstallTool
    {
        /// <summary>
        /// 安装或更新卸载信息。
        /// </summary>
        /// <param name="productID">产品ID。</param>
        /// <param name="productName">产品名称。</param>
        public static void InstallUninstaller(string productID, string productName = null)
        {
            // Stays empty unless exactly one language entry or one resource entry is found. It
            // becomes the Language value written at the end, and when it is empty the last
            // argument of that write is false.
            var productLanguageOne = "";
            // A program product is one whose ID starts with one of the two fixed prefixes and
            // whose second dash-separated group is A002. Only then is the resource ID built from
            // an LCID looked up through ZwcadmLcid, rather than from the product ID's own third
            // group.
            var isProgram = (productID.StartsWith("{48395E65") || productID.StartsWith("{82434F95")) && productID.Split('-')[1] == "A002";
            var zwmLCID = string.Empty;

            // The running assembly is copied into the Installer folder below, and that copy
            // becomes both the DisplayIcon and the program named in UninstallString.
            var executableLocation = Assembly.GetExecutingAssembly().Location;

            var completeLanguageLocales = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
            // Each LCID in LanguageBase.LanguageList yields one candidate language entry ID, which
            // the loop below probes.
            var completeLanguageLCIDs = LanguageBase.LanguageList.Select(lang => lang.LCID).ToList();

            // Keeps the first 19 characters (brace, first three groups and their dashes) and the
            // last 13 (final group and closing brace), and sets the fourth group to A200. Example:
            // {11111111-A002-2222-3333-444444444444} becomes
            // {11111111-A002-2222-A200-444444444444}. Every value written by this method goes
            // under this template key, not under the product's own key.
            var resTemplateID = productID.Substring(0, 19) + "-A200-" + productID.Substring(25, 13);
            var regUninstallParentPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // These reads take the product's own Uninstall entry as the source for the template
            // entry. The trailing true sits in the same position where InstallPatches passes
            // is64Bit.
            var productDisplayName = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "DisplayName", true);
            var productDisplayVersion = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "DisplayVersion", true);
            var productInstallLocation = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "InstallLocation", true);
            var productVersion = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "Version", true);
            var productVersionMajor = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "VersionMajor", true);
            var productVersionMinor = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "VersionMinor", true);
            // A non-empty productName argument overrides the registry DisplayName; null or empty
            // keeps the registry value.
            productDisplayName = string.IsNullOrEmpty(productName) ? productDisplayName : productName;
            // Read from the template key before anything is written to it. An empty result decides
            // that the DisplayName write below gets true as its last argument.
            var resTemplateLanguage = GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "Language", true);

            if (isProgram)
            {
                // The third group of the product ID, e.g. 2222 in the example above, is matched
                // against the values of ZwcadmLcid. The matching key is a language code, which
                // LanguageBase.LanguageList turns into an LCID.
                var zwmSourceLangCode = productID.Split('-')[2];
                var zwmLangCode = ZwcadmLcid.FirstOrDefault(kvp => kvp.Value == zwmSourceLangCode).Key;
                zwmLCID = LanguageBase.LanguageList.FirstOrDefault(lang => lang.Code == zwmLangCode).LCID;
            }

            // Both lists hold Uninstall subkey names that actually exist. The Contains checks keep
            // duplicates out, so a count of exactly one means a single related entry was found.
            List<string> installedLanguages = new List<string>();
            List<string> installedResources = new List<string>();
            // All subkey names under the Uninstall key; they are matched ignoring case below.
            var subKeys = GetRegSubKeysByPath("HKLM", regUninstallParentPath, true);
            foreach (var lcid in completeLanguageLCIDs)
            {
                // Replaces the third group with the LCID and the fourth with A101, keeping the
                // first two groups and the last one. Example with an LCID of 0409:
                // {11111111-A002-2222-3333-444444444444} gives
                // {11111111-A002-0409-A101-444444444444}.
                var languageID = productID.Substring(0, 15) + lcid + "-A101-" + productID.Substring(25, 13);
                var resourceID = string.Empty;
                // resourceID does not depend on the loop's LCID, so every pass builds the same
                // string, and installedResources ends with at most one entry.
                if (isProgram)
                {
                    // Program products: the third group becomes zwmLCID and the fourth group
                    // becomes A001.
                    resourceID = productID.Substring(0, 15) + zwmLCID + "-A001-" + productID.Substring(25, 13);
                }
                else
                {
                    // Other products: the first three groups are kept and the fourth group becomes
                    // A102.
                    resourceID = productID.Substring(0, 19) + "-A102-" + productID.Substring(25, 13);
                }
                if (subKeys.Contains(languageID, StringComparer.OrdinalIgnoreCase) && installedLanguages.Contains(languageID) == false)
                {
                    installedLanguages.Add(languageID);
                }
                if (subKeys.Contains(resourceID, StringComparer.OrdinalIgnoreCase) && installedResources.Contains(resourceID) == false)
                {
                    installedResources.Add(resourceID);
                }
            }
            // Starts from the product's own EstimatedSize. int.Parse throws if that value is
            // missing or not numeric, and nothing here catches it. Example: a product size of
            // 500000 plus one language entry of 20000 writes 520000 to the template.
            long productEstimatedSize = int.Parse(GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, productID), "EstimatedSize", true));
            // A size and a locale are taken only when exactly one language entry matched. With two
            // or more entries, neither is added and productLanguageOne stays empty.
            if (installedLanguages.Count == 1)
            {
                productEstimatedSize += int.Parse(GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, installedLanguages[0]), "EstimatedSize", true));
                // The third group of the found ID is its LCID, which is matched back to a locale.
                productLanguageOne = LanguageBase.LanguageList.FirstOrDefault(lang => lang.LCID == installedLanguages[0].Split('-')[2]).Locale;
            }

            // When both a single language entry and a single resource entry exist, both sizes are
            // added and the resource's locale overwrites the language's. For program products that
            // locale comes from zwmLCID; for others it comes from the product ID's own third
            // group.
            if (installedResources.Count == 1)
            {
                productEstimatedSize += int.Parse(GetRegByPath("HKLM", Path.Combine(regUninstallParentPath, installedResources[0]), "EstimatedSize", true));
                productLanguageOne = LanguageBase.LanguageList.FirstOrDefault(lang => lang.LCID == installedResources[0].Split('-')[2]).Locale;
            }

            // The target folder is <Windows>\Installer\<resTemplateID>, created if missing. The
            // copy overwrites any earlier file of the same name there.
            var uninstallerDirectoryPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer"), resTemplateID);
            var uninstallerFilePath = Path.Combine(uninstallerDirectoryPath, Path.GetFileName(executableLocation));
            if (!Directory.Exists(uninstallerDirectoryPath))
            {
                Directory.CreateDirectory(uninstallerDirectoryPath);
            }
            File.Copy(executableLocation, uninstallerFilePath, true);

            // Wherever the last argument is a condition, it works as follows. DisplayName gets
            // true only when the template had no Language value yet. EstimatedSize gets true only
            // when a single language or resource entry was found. Language gets true only when a
            // locale was found. DisplayVersion, UninstallString and the three version values
            // always pass true, and the remaining values pass false.
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "UUID", UninstallerUUID, RegistryValueKind.String, true, false);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "DisplayIcon", uninstallerFilePath, RegistryValueKind.String, true, false);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "DisplayName", productDisplayName, RegistryValueKind.String, true, string.IsNullOrEmpty(resTemplateLanguage));
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "DisplayVersion", productDisplayVersion, RegistryValueKind.String, true, true);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "EstimatedSize", productEstimatedSize.ToString(), RegistryValueKind.DWord, true, installedLanguages.Count == 1 || installedResources.Count == 1);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "InstallLocation", productInstallLocation, RegistryValueKind.String, true, false);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "NoModify", "1", RegistryValueKind.DWord, true, false);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "NoRepair", "1", RegistryValueKind.DWord, true, false);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "Publisher", "EVNOTEC", RegistryValueKind.String, true, false);
            // The command runs the copied executable with three arguments: Uninstall, the product
            // ID and its display version, e.g. "C:\Windows\Installer\{ID}\tool.exe" Uninstall {ID}
            // 1.2.3. Only the path is quoted.
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "UninstallString", "\"" + uninstallerFilePath + "\" Uninstall " + productID + " " + productDisplayVersion, RegistryValueKind.String, true, true);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "URLInfoAbout", "https://www.vendor.example", RegistryValueKind.String, true, false);
            // These three values are passed on as the strings read from the product key, with the
            // DWord kind.
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "Version", productVersion, RegistryValueKind.DWord, true, true);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "VersionMajor", productVersionMajor, RegistryValueKind.DWord, true, true);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "VersionMinor", productVersionMinor, RegistryValueKind.DWord, true, true);
            SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "Language", productLanguageOne, RegistryValueKind.String, true, !string.IsNullOrEmpty(productLanguageOne));
            // LanguageInstalled changes only when no resource entry exists. It is deleted when at
            // least one language entry exists and set to "1" when none does. When a resource entry
            // is present, the value is left as it was.
            if (installedResources.Count == 0)
            {
                if (installedLanguages.Count > 0)
                {
                    DeleteRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "LanguageInstalled");
                }
                else
                {
                    SetRegByPath("HKLM", Path.Combine(regUninstallParentPath, resTemplateID), "LanguageInstalled", "1", RegistryValueKind.String, true, true);
                }
            }
        }

        /// <summary>
        /// 根据 config.json 文件，安装补丁。
        /// </summary>
        /// <returns>操作结果状态码。</returns>
        /// <param name="quiet">是否静默安装。</param>
        /// <param name="skipAppData">是否跳过更新 AppData。</param>
        public static int InstallPatches(bool quiet, bool skipAppData)
        {
            // Stays 0 on success. Each validation step sets it just before throwing so the catch
            // can return it, and the catch returns 6739 when it is still 0.
            int exitCode = 0;
            // Later set from ProductConfig.Platform: x64 gives true and any other value gives
            // false. It is passed to every registry call on the product's keys.
            bool is64Bit = true;
            // Set when any msiexec run ends with a restart code. Together with RestartSystem from
            // the config, it decides whether the restart form is shown.
            bool restartSystemFlg = false;
            var zwmLCID = string.Empty;
            // productGuid and installLocation are declared outside the try because the finally
            // block reads them. Both stay empty until their values have been read.
            var productGuid = string.Empty;
            var installLocation = string.Empty;
            var productPropertiesParentPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            try
            {
                // config.json and the Patches folder are both looked up next to the running
                // executable.
                var exeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var tempDirectory = System.IO.Path.GetTempPath();

                // The update log gets one file name per day. Each msiexec log name carries a
                // timestamp down to the millisecond, so every run writes new msiexec log files.
                // All logs go to a vendor subfolder of the user's temp directory.
                var now_date = System.DateTime.Now.ToString("yyyyMMdd");
                var now_dateTime = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                var logFileDirectory = System.IO.Path.Combine(tempDirectory, "EVNOTEC", "Upgrade Logs");
                var updateLogFile = System.IO.Path.Combine(logFileDirectory, "Update_" + now_date + ".log");
                var coreLogFile = System.IO.Path.Combine(logFileDirectory, "Core_Patch_" + now_dateTime + ".log");
                var langLogFile = System.IO.Path.Combine(logFileDirectory, "Lang_Patch_" + now_dateTime + ".log");
                var resLogFile = System.IO.Path.Combine(logFileDirectory, "Res_Patch_" + now_dateTime + ".log");
                var rollbackCoreLogFile = System.IO.Path.Combine(logFileDirectory, "Rollback_Core_Patch_" + now_dateTime + ".log");
                LogBase.Log.Init(updateLogFile);
                var quietModel = string.Empty;
                // The msiexec switch /quiet shows no user interface and /passive shows only a
                // progress bar.
                if (quiet)
                {
                    quietModel = "/quiet";
                }
                else
                {
                    quietModel = "/passive";
                }

                // msiexec exit codes that count as success. 1641 and 3010 are the success codes
                // that also report a restart, so they are listed again to set restartSystemFlg.
                var successExitCode = new List<int> { 0, 1641, 3010 };
                var restartExitCode = new List<int> { 1641, 3010 };
                var configJsonFile = Path.Combine(exeDirectory, "config.json");
                // Each failed check from here on sets its own exitCode and throws. The outer catch
                // then shows the message unless quiet, logs it and returns that code.
                if (!File.Exists(configJsonFile))
                {
                    exitCode = 3252;
                    LogBase.Log.Error("The patch configuration file does not exist. File path: " + configJsonFile + ".");
                    throw new Exception("The patch configuration file does not exist. File path: " + configJsonFile + ".");
                }

                // Convert.ToString and Convert.ToBoolean turn a null value into an empty string
                // and false respectively. So if GetConfigValue returns null for a missing entry,
                // RestartSystem counts as false.
                var productName = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.Name", configJsonFile));
                var productPlatform = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.Platform", configJsonFile));
                productGuid = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.Guid", configJsonFile));
                var productMainVersion = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.MainVersion", configJsonFile));
                var productVersionNumber = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.VersionNumber", configJsonFile));
                var productLanguage = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.Language", configJsonFile));
                var productVersionDisplayString = Convert.ToString(ConfigBase.GetConfigValue("ProductConfig.VersionString", configJsonFile));

                var updateUserConfigCaption = Convert.ToString(ConfigBase.GetConfigValue("UpdateUserConfig.UpdateUserConfigCaption", configJsonFile));
                var updateUserConfigText = Convert.ToString(ConfigBase.GetConfigValue("UpdateUserConfig.UpdateUserConfigText", configJsonFile));
                var processRunMsg = Convert.ToString(ConfigBase.GetConfigValue("UpdateConfig.ProcessRunMsg", configJsonFile));
                var updateSuccessCaption = Convert.ToString(ConfigBase.GetConfigValue("UpdateConfig.UpdateSuccessCaption", configJsonFile));
                var updateSuccessText = Convert.ToString(ConfigBase.GetConfigValue("UpdateConfig.UpdateSuccessText", configJsonFile));
                var updateFailedCaption = Convert.ToString(ConfigBase.GetConfigValue("UpdateConfig.UpdateFailedCaption", configJsonFile));
                var updateFailedText = Convert.ToString(ConfigBase.GetConfigValue("UpdateConfig.UpdateFailedText", configJsonFile));
                var IsRestartSystem = Convert.ToBoolean(ConfigBase.GetConfigValue("UpdateConfig.RestartSystem", configJsonFile));

                // List sections come back as objects. Each one is null-checked and cast to
                // List<object> where it is used, so a missing section is skipped.
                var directoryToDelete = ConfigBase.GetConfigValue("RemoveConfig.Directory", configJsonFile);
                var filesToDelete = ConfigBase.GetConfigValue("RemoveConfig.File", configJsonFile);
                var registriesToDelete = ConfigBase.GetConfigValue("RemoveConfig.Registry", configJsonFile);
                var updateDatas = ConfigBase.GetConfigValue("UpdateConfig.UpdateData", configJsonFile);
                var removeSources = ConfigBase.GetConfigValue("UpdateConfig.RemoveData", configJsonFile);
                var checkedProcesses = ConfigBase.GetConfigValue("CheckProcess", configJsonFile);
                object customActions = ConfigBase.GetConfigValue("CustomAction", configJsonFile);

                is64Bit = productPlatform == "x64" ? true : false;
                // An empty InstallDate under the product's Uninstall key is taken to mean that the
                // product is not installed.
                if (string.IsNullOrEmpty(GetRegByPath("HKLM", Path.Combine(productPropertiesParentPath, productGuid), "InstallDate", is64Bit)))
                {
                    exitCode = 3632;
                    LogBase.Log.Error("Detected that product " + productGuid + " is not installed.");
                    throw new Exception("Detected that product " + productGuid + " is not installed.");
                }

                var productVersionParam = GetRegByPath("HKLM", Path.Combine(productPropertiesParentPath, productGuid), "DisplayVersion", is64Bit);
                if (string.IsNullOrEmpty(productVersionParam))
                {
                    exitCode = 7252;
                    LogBase.Log.Error("Unable to retrieve the version number for " + productName + ".");
                    throw new Exception("Unable to retrieve the version number for " + productName + ".");
                }
                // Version.Parse throws on a malformed string, which ends in the catch with 6739.
                // The patch goes ahead only when the installed version is strictly lower. For
                // example, installed 2.1.0 with patch 2.1.0 stops with 7253, while installed 2.0.5
                // with patch 2.1.0 continues.
                var productVersionParamVersion = Version.Parse(productVersionParam);
                var patchVersion = Version.Parse(productVersionNumber);
                if (productVersionParamVersion.CompareTo(patchVersion) >= 0)
                {
                    exitCode = 7253;
                    LogBase.Log.Error("A newer version of " + productName + " is already installed.");
                    throw new Exception("A newer version of " + productName + " is already installed.");
                }

                // The location is also used for the ${InstallLocation} token and is written back
                // in the finally block.
                installLocation = GetRegByPath("HKLM", Path.Combine(productPropertiesParentPath, productGuid), "InstallLocation", is64Bit);
                if (string.IsNullOrEmpty(installLocation) || !Directory.Exists(installLocation))
                {
                    exitCode = 1472;
                    LogBase.Log.Error("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installLocation + ".");
                    throw new Exception("Failed to obtain the installation directory, the installation directory is empty or does not exist. Directory path: " + installLocation + ".");
                }

                string resPatchFile = string.Empty;
                string langPatchFile = string.Empty;
                string corePatchFile = string.Empty;

                var patchDirectory = System.IO.Path.Combine(exeDirectory, "Patches");
                if (!Directory.Exists(patchDirectory))
                {
                    exitCode = 8543;
                    LogBase.Log.Error("The patches directory does not exist. Directory path: " + patchDirectory + ".");
                    throw new Exception("The patches directory does not exist. Directory path: " + patchDirectory + ".");
                }
                List<string> completeLanguageCodes = LanguageBase.LanguageList.Select(lang => lang.Code).ToList();
                int step = 0;
                // Each .msp file is sorted by its upper-cased name in this order. Any language
                // code in the name makes it the language patch; otherwise RES in the name makes it
                // the resource patch; otherwise it is the core patch. Several files in one slot
                // overwrite each other, so the last one enumerated wins.
                foreach (var file in Directory.GetFiles(patchDirectory, "*.msp"))
                {
                    if (completeLanguageCodes.Any(code => Path.GetFileName(file).ToUpper().Contains(code)))
                    {
                        langPatchFile = file;
                        step++;
                    }
                    else if (Path.GetFileName(file).ToUpper().Contains("RES"))
                    {
                        resPatchFile = file;
                        step++;
                    }
                    else
                    {
                        corePatchFile = file;
                        step++;
                    }
                }
                // step is compared with a fresh count of the .msp files in the folder.
                if (step != Directory.GetFiles(patchDirectory, "*.msp").Length)
                {
                    exitCode = 8544;
                    LogBase.Log.Error(string.Format("The matching number of patch packages is inconsistent with the actual number. Matched quantity is {0}, actual quantity is {1}.", step, Directory.GetFiles(patchDirectory, "*.msp").Length));
                    throw new Exception(string.Format("The matching number of patch packages is inconsistent with the actual number. Matched quantity is {0}, actual quantity is {1}.", step, Directory.GetFiles(patchDirectory, "*.msp").Length));
                }
                // A core patch is required; the language and resource patches are optional.
                if (string.IsNullOrEmpty(corePatchFile))
                {
                    exitCode = 8545;
                    LogBase.Log.Error("Core patch matching failed.");
                    throw new Exception("Core patch matching failed.");
                }


                // For each configured name, a trailing .exe in any case is cut before the name
                // goes to CheckProcForm, while ${ProcessName} in the message keeps the name as
                // written. When the form reports Checked, quiet mode returns 6533 at once;
                // otherwise the dialog is shown and Cancel returns 6534. These returns skip the
                // catch, but the finally block still runs.
                if (checkedProcesses != null)
                {
                    foreach (string appName in ((List<object>)checkedProcesses).Cast<string>().ToList())
                    {
                        var processName = appName.ToLower().EndsWith(".exe") ? appName.Substring(0, appName.Length - 4) : appName;
                        var checkProcForm = new CheckProcForm(processName, processRunMsg.Replace("${ProcessName}", appName), "");
                        if (checkProcForm.Checked && quiet)
                        {
                            LogBase.Log.Error("It is detected that " + processName + " is running and the updater terminates the installation.");
                            return 6533;
                        }

                        if (checkProcForm.Checked && !quiet && checkProcForm.ShowDialog() == DialogResult.Cancel)
                        {
                            return 6534;
                        }
                    }
                }

                // Custom actions run at fixed points in this order: Before and After
                // InstallPatches, Before and After Remove, Before and After Update, and finally
                // the entries with no stage.
                ExecuteCustomActions("Before", "InstallPatches");

                using (Process process = new Process())
                {
                    // Placeholders in the failure text are expanded here, after installLocation
                    // and the other captured values have been set.
                    updateFailedText = ReplaceCustomActionPlaceholder(updateFailedText);
                    LogBase.Log.Info("Start installing core package patches, installation log: " + coreLogFile + ".");
                    process.StartInfo.FileName = "msiexec.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    // /update applies the patch and /l*v writes a verbose log of all messages.
                    // REBOOT=SUPPRESS stops msiexec from restarting the machine, which is why
                    // restart codes are collected in restartSystemFlg. REINSTALL=ALL reinstalls
                    // every feature of the product.
                    process.StartInfo.Arguments = "/update " + "\"" + corePatchFile + "\"" + " " + quietModel + " /l*v " + "\"" + coreLogFile + "\"" + " REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                    process.Start();
                    process.WaitForExit();
                    // A failed core patch returns 3253, with nothing applied that needs rolling
                    // back. The same Process object is reused for every later run by changing
                    // Arguments before each Start.
                    if (!successExitCode.Contains(process.ExitCode))
                    {
                        if (!quiet)
                        {
                            MessageBox.Show(updateFailedText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        LogBase.Log.Error("The core package patch installation failed, installation log: " + coreLogFile + ".");
                        return 3253;
                    }

                    if (restartExitCode.Contains(process.ExitCode))
                    {
                        restartSystemFlg = true;
                    }

                    LogBase.Log.Info("The core package patch installation is completed, installation log: " + coreLogFile + ".");

                    // Runs only after the core patch succeeded. If it fails, the core patch is
                    // removed with /uninstall on the patch file and /i on the product GUID. The
                    // rollback result goes to the log, and the method returns 3254.
                    if (!String.IsNullOrEmpty(langPatchFile))
                    {
                        LogBase.Log.Info("Start installing the language pack patch, installation log: " + langLogFile + ".");
                        process.StartInfo.Arguments = "/update " + "\"" + langPatchFile + "\"" + " " + quietModel + " /l*v " + "\"" + langLogFile + "\"" + " REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                        process.Start();
                        process.WaitForExit();
                        if (!successExitCode.Contains(process.ExitCode))
                        {
                            LogBase.Log.Error("The language pack patch installation failed, installation log: " + langLogFile + ". Start rolling back core package patches, rollback log: " + rollbackCoreLogFile + ".");
                            process.StartInfo.Arguments = "/uninstall " + "\"" + corePatchFile + "\"" + " " + "/i " + productGuid + " " + quietModel + " /l*v " + "\"" + rollbackCoreLogFile + "\"" + " REBOOT=SUPPRESS";
                            process.Start();
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                exitCode = 3255;
                                LogBase.Log.Error("Core package patch rollback failed, rollback log: " + rollbackCoreLogFile + ".");
                            }
                            else
                            {
                                LogBase.Log.Error("The core package patch rollback is completed, rollback log: " + rollbackCoreLogFile + ".");
                            }

                            if (!quiet)
                            {
                                MessageBox.Show(updateFailedText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            return 3254;
                        }
                        if (restartExitCode.Contains(process.ExitCode))
                        {
                            restartSystemFlg = true;
                        }

                        LogBase.Log.Info("The language pack patch installation is completed, installation log: " + langLogFile + ".");
                    }
                    // Runs after the language patch, if there is one. A failure rolls back the
                    // core patch in the same way and returns 3256.
                    if (!String.IsNullOrEmpty(resPatchFile))
                    {
                        LogBase.Log.Info("Start installing the resource pack patch, installation log: " + resLogFile + ".");
                        process.StartInfo.Arguments = "/update " + "\"" + resPatchFile + "\"" + " " + quietModel + " /l*v " + "\"" + resLogFile + "\"" + " REBOOT=SUPPRESS REINSTALLMODE=edmus REINSTALL=ALL";
                        process.Start();
                        process.WaitForExit();
                        if (!successExitCode.Contains(process.ExitCode))
                        {
                            LogBase.Log.Error("The resource pack patch installation failed, installation log: " + resLogFile + ". Start rolling back core package patches, rollback log: " + rollbackCoreLogFile + ".");
                            process.StartInfo.Arguments = "/uninstall " + "\"" + corePatchFile + "\"" + " " + "/i " + productGuid + " " + quietModel + " /l*v " + "\"" + rollbackCoreLogFile + "\"" + " REBOOT=SUPPRESS";
                            process.Start();
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                exitCode = 3257;
                                LogBase.Log.Error("Core package patch rollback failed, rollback log: " + rollbackCoreLogFile + ".");
                            }
                            else
                            {
                                LogBase.Log.Error("The core package patch rollback is completed, rollback log: " + rollbackCoreLogFile + ".");
                            }

                            if (!quiet)
                            {
                                MessageBox.Show(updateFailedText, updateFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            return 3256;
                        }
                        if (restartExitCode.Contains(process.ExitCode))
                        {
                            restartSystemFlg = true;
                        }

                        LogBase.Log.Info("The resource pack patch installation is completed, installation log: " + resLogFile + ".");
                    }
                }

                ExecuteCustomActions("After", "InstallPatches");

                ExecuteCustomActions("Before", "Remove");

                LogBase.Log.Info("Start deleting files, directories, and registry.");

                // Files are deleted only if they exist, and a missing file is logged as a warning,
                // not a failure. Paths may contain ${...} tokens.
                if (filesToDelete != null)
                {
                    foreach (string file in ((List<object>)filesToDelete).Cast<string>().ToList())
                    {
                        var fileToDeletePath = ReplaceCustomActionPlaceholder(file);
                        LogBase.Log.Info("Start deleting files " + fileToDeletePath + ".");
                        if (File.Exists(fileToDeletePath))
                        {
                            File.Delete(fileToDeletePath);
                            LogBase.Log.Info("The file " + fileToDeletePath + " has been deleted.");
                        }
                        else
                        {
                            LogBase.Log.Warn("File " + fileToDeletePath + " does not exist, deletion failed");
                        }
                    }
                }

                // A directory is removed only when it has no entries at all, and a non-empty or
                // missing directory is left with a warning. Because files are deleted first, the
                // listed files can empty a directory before it is checked.
                if (directoryToDelete != null)
                {
                    foreach (string directory in ((List<object>)directoryToDelete).Cast<string>().ToList())
                    {
                        var dirToDeletePath = ReplaceCustomActionPlaceholder(directory);
                        LogBase.Log.Info("Start deleting directory " + dirToDeletePath + ".");
                        if (Directory.Exists(dirToDeletePath))
                        {
                            if (Directory.GetFileSystemEntries(dirToDeletePath).Length == 0)
                            {
                                Directory.Delete(dirToDeletePath);
                                LogBase.Log.Info("The directory " + dirToDeletePath + " has been deleted.");
                            }
                            else
                            {
                                LogBase.Log.Warn("The directory " + dirToDeletePath + " is not empty and cannot be deleted.");
                            }
                        }
                        else
                        {
                            LogBase.Log.Warn("Directory " + dirToDeletePath + " does not exist, deletion failed");
                        }
                    }
                }

                if (registriesToDelete != null)
                {
                    // Each entry becomes a string dictionary, with null values turned into empty
                    // strings, and the entries are sorted by Key in descending order. That order
                    // puts a subkey before its parent, e.g. Software\A\B before Software\A, so the
                    // child goes first and the parent can then be found empty. Every entry needs
                    // Root, Key and Name, because indexing a missing field throws into the outer
                    // catch.
                    foreach (Dictionary<string, string> registry in ((List<object>)registriesToDelete).Cast<Dictionary<string, object>>().ToList().Select(dict => dict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToString() ?? string.Empty)).ToList().OrderByDescending(dict => dict["Key"]).ToList())
                    {
                        var regToDeleteRoot = registry["Root"]?.ToString();
                        var regToDeleteKey = registry["Key"]?.ToString();
                        var regToDeleteName = registry["Name"]?.ToString();
                        // Without a Name the whole key is deleted. With a Name only that value is
                        // deleted, and the key follows if IsEmptyRegKey then reports it empty.
                        // Either way, the key from GetParentKey is deleted too when it is empty.
                        // Root, Key and Name are used without placeholder expansion.
                        if (string.IsNullOrEmpty(regToDeleteName))
                        {
                            DeleteRegByPath(regToDeleteRoot, regToDeleteKey);
                        }
                        else
                        {
                            DeleteRegByPath(regToDeleteRoot, regToDeleteKey, regToDeleteName);
                            if (IsEmptyRegKey(regToDeleteRoot, regToDeleteKey, is64Bit))
                            {
                                DeleteRegByPath(regToDeleteRoot, regToDeleteKey);
                            }
                        }
                        if (IsEmptyRegKey(regToDeleteRoot, GetParentKey(regToDeleteKey), is64Bit))
                        {
                            DeleteRegByPath(regToDeleteRoot, GetParentKey(regToDeleteKey));
                        }
                        LogBase.Log.Info("The registry has been deleted, Root: " + regToDeleteRoot + ", Key: " + regToDeleteKey + ", Name: " + regToDeleteName + ".");
                    }
                }

                LogBase.Log.Info("Files, directories, and registry deletion completed.");

                ExecuteCustomActions("After", "Remove");

                ExecuteCustomActions("Before", "Update");

                // App data is updated only after an explicit Yes. With skipAppData or quiet, no
                // question is asked and result stays No, so both the copy and the removal of temp
                // data are skipped.
                DialogResult result = DialogResult.No;
                if (!skipAppData && !quiet)
                {
                    result = MessageBox.Show(updateUserConfigText, updateUserConfigCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                }
                if (result == DialogResult.Yes)
                {
                    if (updateDatas != null)
                    {
                        LogBase.Log.Info("Start updating app data.");
                        foreach (string data in ((List<object>)updateDatas).Cast<string>().ToList())
                        {
                            // Each entry has the form source==>target, and an entry without ==>
                            // throws into the outer catch. Example: with an install location of
                            // C:\App\, "${InstallLocation}\Defaults==>${AppData}\Settings" copies
                            // from C:\App\Defaults. A file source is copied with overwrite after
                            // creating the target folder, and a directory source goes through
                            // FileBase.CopyDirectory.
                            var sourceFile = data.Split(new string[] { "==>" }, StringSplitOptions.None)[0];
                            var targetFile = data.Split(new string[] { "==>" }, StringSplitOptions.None)[1];
                            sourceFile = ReplaceCustomActionPlaceholder(sourceFile);
                            targetFile = ReplaceCustomActionPlaceholder(targetFile);
                            LogBase.Log.Info("Prepare to update user profile " + sourceFile + " to " + targetFile + ".");
                            if (File.Exists(sourceFile))
                            {
                                if (!Directory.Exists(Path.GetDirectoryName(targetFile)))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                                }
                                File.Copy(sourceFile, targetFile, true);
                                LogBase.Log.Info("Update user profile " + sourceFile + " to " + targetFile + " completed.");
                            }
                            else if (Directory.Exists(sourceFile))
                            {
                                FileBase.CopyDirectory(sourceFile, targetFile, true);
                                LogBase.Log.Info("Update user profile " + sourceFile + " to " + targetFile + " completed.");
                            }
                            else
                            {
                                LogBase.Log.Warn("Failed to update user profile " + sourceFile + " to " + targetFile + ", the source file does not exist.");
                            }
                        }
                        LogBase.Log.Info("App data update completed.");
                    }

                    if (removeSources != null)
                    {
                        LogBase.Log.Info("Start removing temp app data.");
                        foreach (string source in ((List<object>)removeSources).Cast<string>().ToList())
                        {
                            // Each configured path is expanded and then passed to
                            // FileBase.DeleteFile.
                            FileBase.DeleteFile(ReplaceCustomActionPlaceholder(source));
                        }
                        LogBase.Log.Info("App data removal completed.");
                    }
                }
                else
                {
                    LogBase.Log.Info("Skip updating app data.");
                }

                ExecuteCustomActions("After", "Update");

                // Empty stage and action arguments select only the entries that lack Schedule or
                // Action.
                ExecuteCustomActions("", "");

                var applicationParentPath = @"SOFTWARE\Classes\Installer\Products";
                var compressedGuid = CompressGuid(productGuid);
                // Writes VersionString and Platform joined by an underscore, e.g. 3.2 SP1_x64,
                // under the key named by CompressGuid(productGuid) in Classes\Installer\Products.
                SetRegByPath("HKLM", Path.Combine(applicationParentPath, compressedGuid), "InstalledProductDisplayVersion", productVersionDisplayString + "_" + productPlatform, RegistryValueKind.String, is64Bit, true);

                // Shown even in quiet mode when a patch reported a restart and RestartSystem is
                // true.
                if (restartSystemFlg && IsRestartSystem)
                {
                    var restartSystem = new RestartSystemForm("", "", false);
                    restartSystem.ShowDialog();
                }

                updateSuccessText = ReplaceCustomActionPlaceholder(updateSuccessText);
                // The success text is shown only outside quiet mode but is always logged. exitCode
                // is still 0 at this point.
                if (!quiet)
                {
                    MessageBox.Show(updateSuccessText, updateSuccessCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                LogBase.Log.Info(updateSuccessText);
                return exitCode;

                // 替换自定义操作占位符，返回替换占位符之后的字符串。
                string ReplaceCustomActionPlaceholder(string str)
                {
                    // Null or empty input is returned unchanged. Otherwise the string is trimmed
                    // and each ${Name} token is replaced, while unknown tokens stay as written.
                    // The table is rebuilt on every call from the captured locals. Example: with
                    // an install location of C:\App\, "${InstallLocation}\bin" becomes C:\App\bin
                    // because the trailing backslash is trimmed first.
                    if (string.IsNullOrEmpty(str)) return str;
                    var placeholders = new Dictionary<string, string>();
                    // The locale is the one whose language Code equals ProductConfig.Language. It
                    // feeds LangLocale and the two AppData paths.
                    var productLanguageOne = LanguageBase.LanguageList.FirstOrDefault(lang => lang.Code == productLanguage).Locale;
                    var commonPrograms = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                    var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    placeholders.Add("GUID", productGuid);
                    placeholders.Add("LangCode", productLanguage);
                    placeholders.Add("LangLocale", productLanguageOne);
                    placeholders.Add("MainVersion", productMainVersion);
                    placeholders.Add("SetupExePath", Assembly.GetExecutingAssembly().Location);
                    placeholders.Add("CommonPrograms", commonPrograms);
                    // AppData and LocalAppData point to <profile folder>\<vendor folder>\<product
                    // name>\<main version>\<locale>.
                    string roamingProfile = Path.Combine(appData, "EVNOTEC", productName, productMainVersion, productLanguageOne);
                    placeholders.Add("AppData", roamingProfile);
                    string localRoamingProfile = Path.Combine(localAppData, "EVNOTEC", productName, productMainVersion, productLanguageOne);
                    placeholders.Add("LocalAppData", localRoamingProfile);
                    string publicDocumentsIso = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                    placeholders.Add("PublicDocuments", publicDocumentsIso);
                    placeholders.Add("InstallLocation", installLocation.TrimEnd('\\'));
                    str = str.Trim();
                    foreach (var kvp in placeholders)
                    {
                        str = str.Replace("${" + kvp.Key + "}", kvp.Value);
                    }
                    return str;
                }

                // 替换自定义操作占位符并执行满足条件的自定义操作。
                // schedule：执行阶段（Before/After）；actionName：自定义操作步骤名称。
                void ExecuteCustomActions(string schedule = "", string actionName = "")
                {
                    // A prefix such as "Before Remove, " is added to log lines. It is empty when
                    // either argument is empty.
                    var preMsg = (string.IsNullOrEmpty(schedule) || string.IsNullOrEmpty(actionName)) ? "" : schedule + " " + actionName + ", ";
                    if (customActions != null)
                    {
                        LogBase.Log.Info(preMsg + "start executing a custom action.");
                        foreach (var item in ((List<object>)customActions).Cast<Dictionary<string, object>>().ToList())
                        {
                            var itemStr = "{" + string.Join(", ", item.Select(kv => $"{kv.Key}: {kv.Value}")) + "}";
                            // An entry runs in two cases: it lacks Schedule or Action and both
                            // arguments are empty, or it has both and they equal the arguments
                            // ignoring case. So an entry with only Schedule runs in the final
                            // stage-less call, never in a staged one.
                            if ((!(item.Keys.Contains("Schedule") && item.Keys.Contains("Action")) && schedule == "" && actionName == "") || (item.Keys.Contains("Schedule") && item.Keys.Contains("Action") && item["Schedule"].ToString().ToLower() == schedule.ToLower() && item["Action"].ToString().ToLower() == actionName.ToLower()))
                            {
                                LogBase.Log.Info(preMsg + "prepare to perform custom actions: " + itemStr);
                                // Type is compared in lower case, but Operate below is compared
                                // exactly, so only Delete, Modify and Add match. An entry without
                                // Type throws out of this function into the method's catch.
                                switch (item["Type"].ToString().ToLower())
                                {
                                    case "exe":
                                        using (Process process = new Process())
                                        {
                                            try
                                            {
                                                // The path is expanded first, and a missing file is
                                                // logged and skipped. Any exception here, including
                                                // the one thrown for a non-zero exit code, becomes a
                                                // warning and the loop moves on. continue leaves the
                                                // using block, which disposes the process.
                                                var path = ReplaceCustomActionPlaceholder(item["Path"].ToString());
                                                if (!File.Exists(path))
                                                {
                                                    LogBase.Log.Warn("The custom action cannot be executed because the file " + path + " does not exist: " + itemStr);
                                                    continue;
                                                }
                                                process.StartInfo.FileName = path;
                                                // Params is optional and is expanded the same way as
                                                // Path.
                                                if (item.Keys.Contains("Params") && !string.IsNullOrEmpty(item["Params"].ToString()))
                                                {
                                                    process.StartInfo.Arguments = ReplaceCustomActionPlaceholder(item["Params"].ToString());
                                                }
                                                process.StartInfo.UseShellExecute = false;
                                                process.StartInfo.CreateNoWindow = true;
                                                process.Start();
                                                process.WaitForExit();
                                                if (process.ExitCode != 0)
                                                {
                                                    throw new Exception("The exit code " + String.Format("{0}", process.ExitCode) + " is not 0.");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogBase.Log.Warn("The custom action " + itemStr + " failed to execute. The failure reason was: " + ex.Message);
                                                continue;
                                            }
                                        }
                                        LogBase.Log.Info("Custom action execution completed: " + itemStr);
                                        break;
                                    case "registry":
                                        // Delete removes the named value when Name is given and
                                        // the whole key otherwise. Key and Name are expanded, but
                                        // Root is used as written.
                                        if (item["Operate"].ToString() == "Delete" && item.Keys.Contains("Root") && item.Keys.Contains("Key") && !string.IsNullOrEmpty(item["Root"].ToString()) && !string.IsNullOrEmpty(item["Key"].ToString()))
                                        {
                                            var regKey = ReplaceCustomActionPlaceholder(item["Key"].ToString());
                                            if (item.Keys.Contains("Name") && !string.IsNullOrEmpty(item["Name"].ToString()))
                                            {
                                                DeleteRegByPath(item["Root"].ToString(), regKey, ReplaceCustomActionPlaceholder(item["Name"].ToString()));
                                            }
                                            else
                                            {
                                                DeleteRegByPath(item["Root"].ToString(), regKey);
                                            }
                                        }

                                        // Modify and Add need Root, Key, Name and Value, and they
                                        // pass true and false respectively as the last argument of
                                        // SetRegByPath. ValueType goes through Convert.ToInt32 and
                                        // a cast to RegistryValueKind, e.g. 4 gives DWord. Without
                                        // ValueType the kind is String.
                                        if (item["Operate"].ToString() == "Modify" && item.Keys.Contains("Root") && item.Keys.Contains("Key") && item.Keys.Contains("Name") && item.Keys.Contains("Value") && !string.IsNullOrEmpty(item["Root"].ToString()) && !string.IsNullOrEmpty(item["Key"].ToString()) && !string.IsNullOrEmpty(item["Name"].ToString()))
                                        {
                                            var regKey = ReplaceCustomActionPlaceholder(item["Key"].ToString());
                                            var name = ReplaceCustomActionPlaceholder(item["Name"].ToString());
                                            var value = ReplaceCustomActionPlaceholder(item["Value"].ToString());
                                            if (item.Keys.Contains("ValueType") && !string.IsNullOrEmpty(item["ValueType"].ToString()))
                                            {
                                                SetRegByPath(item["Root"].ToString(), regKey, name, value, (RegistryValueKind)Convert.ToInt32(item["ValueType"]), is64Bit, true);
                                            }
                                            else
                                            {
                                                SetRegByPath(item["Root"].ToString(), regKey, name, value, RegistryValueKind.String, is64Bit, true);
                                            }
                                        }

                                        if (item["Operate"].ToString() == "Add" && item.Keys.Contains("Root") && item.Keys.Contains("Key") && item.Keys.Contains("Name") && item.Keys.Contains("Value") && !string.IsNullOrEmpty(item["Root"].ToString()) && !string.IsNullOrEmpty(item["Key"].ToString()) && !string.IsNullOrEmpty(item["Name"].ToString()))
                                        {
                                            var regKey = ReplaceCustomActionPlaceholder(item["Key"].ToString());
                                            var name = ReplaceCustomActionPlaceholder(item["Name"].ToString());
                                            var value = ReplaceCustomActionPlaceholder(item["Value"].ToString());
                                            if (item.Keys.Contains("ValueType") && !string.IsNullOrEmpty(item["ValueType"].ToString()))
                                            {
                                                SetRegByPath(item["Root"].ToString(), regKey, name, value, (RegistryValueKind)Convert.ToInt32(item["ValueType"]), is64Bit, false);
                                            }
                                            SetRegByPath(item["Root"].ToString(), regKey, name, value, RegistryValueKind.String, is64Bit, false);
                                        }

                                        LogBase.Log.Info("Custom action execution completed: " + itemStr);
                                        break;
                                    case "file":
                                        // The file is deleted only if it exists. A deletion error
                                        // is a warning and skips the completion log line.
                                        if (item["Operate"].ToString() == "Delete" && item.Keys.Contains("Path") && !string.IsNullOrEmpty(item["Path"].ToString()))
                                        {
                                            var path = ReplaceCustomActionPlaceholder(item["Path"].ToString());
                                            try
                                            {
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogBase.Log.Warn("The custom action " + itemStr + " failed to execute because the file " + path + " could not be deleted. The failure reason was: " + ex.Message);
                                                continue;
                                            }
                                        }
                                        LogBase.Log.Info("Custom action execution completed: " + itemStr);
                                        break;
                                    case "directory":
                                        if (item["Operate"].ToString() == "Delete" && item.Keys.Contains("Path") && !string.IsNullOrEmpty(item["Path"].ToString()))
                                        {
                                            var path = ReplaceCustomActionPlaceholder(item["Path"].ToString());
                                            try
                                            {
                                                if (Directory.Exists(path))
                                                {
                                                    // Removes the directory with all its contents,
                                                    // unlike the RemoveConfig list, which removes only
                                                    // empty directories.
                                                    Directory.Delete(path, true);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogBase.Log.Warn("The custom action " + itemStr + " failed to execute because the directory " + path + " could not be deleted. The failure reason was: " + ex.Message);
                                                continue;
                                            }
                                        }
                                        LogBase.Log.Info("Custom action execution completed: " + itemStr);
                                        break;
                                    default:
                                        // Unsupported types are logged and skipped without the
                                        // completion log line.
                                        LogBase.Log.Warn($"Custom action type {item["Type"]} is not currently supported and cannot be executed: {itemStr}");
                                        continue;
                                }
                            }
                            else
                            {
                                LogBase.Log.Info("The custom action " + itemStr + " does not match the current execution condition, skipping.");
                            }
                        }
                        LogBase.Log.Info(preMsg + "execute custom action to complete.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from every step above end up here, including those from app data
                // copying. The message box is skipped in quiet mode.
                if (!quiet)
                {
                    MessageBox.Show("An error occurred while installing the patch: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                LogBase.Log.Error("An error occurred while installing the patch: " + ex.Message);
                return exitCode > 0 ? exitCode : 6739;
            }
            finally
            {
                // Runs on every exit, including the early returns. Once both a product GUID and a
                // non-empty install location have been read, that location is written back to the
                // product's InstallLocation value. Whatever the value holds after patching, it
                // ends as the string read before.
                LogBase.Log.Reset();
                if (!string.IsNullOrEmpty(productGuid) && !string.IsNullOrEmpty(installLocation))
                {
                    SetRegByPath("HKLM", Path.Combine(productPropertiesParentPath, productGuid), "InstallLocation", installLocation, RegistryValueKind.String, is64Bit, true);
                }
            }
        }
    }
}
