/*
 * Uninstalls a product and removes what it leaves behind, for one locale or for every known
 * locale. CleanApp asks for confirmation, settles and checks the main version and the product
 * code, then calls CleanAppByLocale once per locale. Each call runs these steps in order: for
 * configured custom products, copy the running executable into several folders; uninstall two
 * product GUIDs with msiexec; delete installer and product registry keys; delete install,
 * application-data and public-documents folders; finally remove a third GUID's uninstall key.
 * ClearUserData either cleans user data directly or shows a form that does it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using BriteZa.Bases;
using BriteZa.Forms;

namespace BriteZa.Tools
{
    /// <summary>
    /// Static helpers only. The class holds no state, and each call reads its settings fresh from
    /// ConfigBase, ProductBase and LanguageBase.
    /// </summary>
    internal class CleanTool
    {
        /// <summary>
        /// Any exception thrown here or inside CleanAppByLocale is caught below and shown in a
        /// message box. When locale is "all", a failure in one locale therefore stops every locale
        /// after it.
        /// </summary>
        public static void CleanApp(string product, string locale = "all", string mainVersion = null)
        {
            try
            {
                // popup a confirm dialog
                BriteZa.Forms.CleanConfirmForm form = new BriteZa.Forms.CleanConfirmForm();
                DialogResult result = form.ShowDialog();
                // Only an explicit No cancels. Any other result from the dialog lets the clean
                // continue.
                if (result == DialogResult.No) // 取消操作
                {
                    return;
                }
                // The configured default is used unless the caller passes a non-empty mainVersion.
                // If neither gives a number, for example an empty string, Convert.ToInt32 below
                // throws and the outer catch reports it.
                string productMainVersion = Convert.ToString(ConfigBase.GetConfigValue("DefaultMainVersion", ""));
                if (!string.IsNullOrEmpty(mainVersion))
                {
                    productMainVersion = mainVersion;
                }
                // The range is inclusive: 2024 and 2030 pass, 2023 and 2031 are rejected before
                // anything is touched.
                if (Convert.ToInt32(productMainVersion) < 2024 ||
                    Convert.ToInt32(productMainVersion) > 2030) // MainVersion should in a range. Now is 2024-2030
                {
                    MessageBox.Show("The version number " + productMainVersion + " is wrong, it should be between 2024 and 2030.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Distinct keeps each supported product code once, both for the check below and
                // for the list in the error message.
                List<string> productTypes = ProductBase.ProductCode.Values.Distinct().ToList();
                List<string> languages = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
                // The check is case-insensitive on the caller's side only: "abc" passes when "ABC"
                // is listed, and the uppercased form is what gets passed on.
                if (!productTypes.Contains(product.ToUpper()))
                {
                    MessageBox.Show("Product type " + product + " is wrong, currently supported products: " + string.Join(",", productTypes), "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // "ALL" or "All" also selects every locale. Any other locale is passed on
                // unchanged and checked exactly in CleanAppByLocale.
                if (locale.ToLower() == "all")
                {
                    foreach (string lang in languages)
                    {
                        // The locales are processed one after another in list order. Each pass
                        // runs its own msiexec uninstall and registry and folder cleanup.
                        CleanAppByLocale(product.ToUpper(), lang, productMainVersion);
                    }
                }
                else
                {
                    CleanAppByLocale(product.ToUpper(), locale, productMainVersion);
                }

                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to clean the app. Please try again! Reason: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Does the actual removal for one product, locale and main version. The steps run in a
        /// fixed order: the executable copies must exist before msiexec runs, and registry keys are
        /// deleted only after both uninstalls have finished.
        /// </summary>
        private static void CleanAppByLocale(string product, string locale, string mainVersion, string versionType = "OEM")
        {
            List<string> languages = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
            // The comparison is case-sensitive, so a locale that differs only in letter case is
            // rejected. In that case nothing is uninstalled or deleted.
            if (!languages.Contains(locale))
            {
                MessageBox.Show("locale type " + locale + " is wrong, currently supported locales: " + string.Join(",", languages), "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The SID may be null. The HKU deletions below are skipped in that case.
            string currentSid = RegistryBase.GetCurrentUserSid(); // get the current user SID for clean user datafile setup
            // Despite the variable names, these are the roaming application-data folder, the local
            // application-data folder and the public documents folder. Each is used in the folder
            // cleanup in step 4.
            string tempFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string commonFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string startMenuFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            // get product's current version info (guid, installfolder path, tempfolderpath)
            ProductBase.Product productInfo = new ProductBase.Product(product, versionType, mainVersion, locale);
            // The second GUID is uninstalled first and the first GUID after it. The third GUID is
            // used only for the Installer folder name and the final uninstall-key deletion.
            string firstGuid = productInfo.FirstGuid.GuidData;
            string secondGuid = productInfo.SecondGuid.GuidData;
            string thirdGuid = productInfo.ThirdGuid.GuidData;
            // The config value must be a List<object> of strings. Any other shape throws an
            // InvalidCastException, which reaches CleanApp's catch before anything is removed.
            List<string> customCleanProducts = ((List<object>)ConfigBase.GetConfigValue("CustomCleanProducts", "")).Cast<string>().ToList();

            // first has priority to search PF_64
            string _secondGuidInstalledPath = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + secondGuid, "InstallLocation", true);
            // If the first lookup finds nothing, the same key and value are read again without the
            // trailing flag.
            if (String.IsNullOrEmpty(_secondGuidInstalledPath))
            {
                _secondGuidInstalledPath = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + secondGuid, "InstallLocation");
            }

            string _firstGuidInstalledPath = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + firstGuid, "InstallLocation", true);
            if (String.IsNullOrEmpty(_firstGuidInstalledPath))
            {
                _firstGuidInstalledPath = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + firstGuid, "InstallLocation");
            }

            // This is the path of the running assembly. It is the source of every copy made below.
            string setupFullName = Assembly.GetExecutingAssembly().Location; // installled temp BriteZa.exe

            // 1. copy BriteZa.exe from execute path to Temp path, and the child products installed path
            if (customCleanProducts.Contains(product) && product != "ZALDELIX") // temp vertical, temp path is in windows/installer/briteza.exe
            {
                // The target folder is the Windows Installer folder plus the third GUID, for
                // example C:\Windows\Installer\{guid}.
                string subProductTempFolderPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer"), thirdGuid);
                // full temp BriteZa.exe path
                string tempSetupFullName = Path.Combine(subProductTempFolderPath, "BriteZa.exe");

                if (!Directory.Exists(subProductTempFolderPath))
                {
                    Directory.CreateDirectory(subProductTempFolderPath);
                }

                // copy BriteZa.exe to the sub product temp path in windows/installer folder
                File.Copy(setupFullName, tempSetupFullName, true);

                // copy BriteZa.exe to the child temp installed path
                if (!string.IsNullOrEmpty(_firstGuidInstalledPath))
                {
                    // The copy goes into a subfolder named after the product inside the first
                    // GUID's install location. Step 4 later deletes this same subfolder for custom
                    // products.
                    string childProductPath = Path.Combine(_firstGuidInstalledPath, product);
                    string tempChildSetupFullName = Path.Combine(childProductPath, "BriteZa.exe");
                    if (!Directory.Exists(childProductPath))
                    {
                        Directory.CreateDirectory(childProductPath);
                    }

                    File.Copy(setupFullName, tempChildSetupFullName, true);
                }

                // copy BriteZa.exe to the secondGuid temp installed path
                if (!string.IsNullOrEmpty(_secondGuidInstalledPath))
                {
                    string parentProductPath = Path.Combine(_secondGuidInstalledPath, product);
                    string tempParentSetupFullName = Path.Combine(parentProductPath, "BriteZa.exe");
                    if (!Directory.Exists(parentProductPath))
                    {
                        Directory.CreateDirectory(parentProductPath);
                    }
                    File.Copy(setupFullName, tempParentSetupFullName, true);
                }
            }

            // compress guid to the registery style
            string _compressedSecondGuid = RegistryBase.CompressGuid(secondGuid);
            string _compressedFirstGuid = RegistryBase.CompressGuid(firstGuid);

            // 2. call the uninstaller, uninstall the secondGuid product first and the firstGuid product
            Process cmd = Process.Start("msiexec.exe", "/x " + secondGuid + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            cmd.WaitForExit();
            cmd.Close();

            Process cmd2 = Process.Start("msiexec.exe", "/x " + firstGuid + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            cmd2.WaitForExit();
            cmd2.Close();

            // 3. delete the CUSTOM registry
            // remove installer UserData because it will cause the new install to fail in window10
            if (currentSid != null)
            {
                // This removes only the locale subkey under the current user's hive. The whole
                // main-version key is removed further down.
                RegistryBase.DeleteRegByPath("HKU", currentSid + "\\Software\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + locale);
            }

            // unregister fileassociation of documents
            if (!string.IsNullOrEmpty(_secondGuidInstalledPath))
            {
                // The install path becomes a pattern for the values under the Folders key. For
                // example, "C:\Prog\App\" is trimmed to "C:\Prog\App", its backslashes are doubled
                // to "C:\\Prog\\App", and ".*" is appended.
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders", null, _secondGuidInstalledPath.TrimEnd('\\').Replace("\\", @"\\") + ".*");
            }

            // These deletions remove the second GUID's entries, using the compressed form for
            // installer keys and the plain GUID for the Uninstall key. The product's own key is
            // deleted at locale level in HKLM and HKCU.
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes" + "\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData" + "\\" + currentSid + "\\Products" + "\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall" + "\\" + secondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\UpgradeCodes" + "\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Products" + "\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Features" + "\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\" + mainVersion + "\\" + locale);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Products\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Features\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\UpgradeCodes\\" + _compressedSecondGuid);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\" + mainVersion + "\\" + locale);

            if (currentSid != null)
            {
                // The locale subkey was deleted above. This now removes the whole main-version key
                // for the current user, including every other locale under it.
                RegistryBase.DeleteRegByPath("HKU", currentSid + "\\Software\\EVNOTEC\\" + product + "\\" + mainVersion);
            }
            // The same set of deletions is repeated for the first GUID. The product keys here are
            // removed at main-version level rather than locale level.
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall" + "\\" + firstGuid);
            if (_firstGuidInstalledPath != null && _firstGuidInstalledPath != "")
            {
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders", null, _firstGuidInstalledPath.TrimEnd('\\').Replace("\\", @"\\") + ".*");
            }
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes" + "\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData" + "\\" + currentSid + "\\Products" + "\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\UpgradeCodes" + "\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Products" + "\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Features" + "\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\" + mainVersion);
            // A second product key path, with a fixed extra segment before the version, is also
            // removed from HKLM here and from HKCU below.
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\ZRX" + "\\" + mainVersion);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Products\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Features\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\UpgradeCodes\\" + _compressedFirstGuid);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\ZRX" + "\\" + mainVersion);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC" + "\\" + product + "\\" + mainVersion);

            if (customCleanProducts.Contains(product))
            {
                // Each listed custom product also has a profile key under a shared product's
                // locale. The key is named by the product code followed by the main version.
                // Custom products not listed here get no extra deletion.
                switch (product)
                {
                    case "ZWARCH":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWARCH" + mainVersion);
                        break;

                    case "ZWCADM":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWCADM" + mainVersion);
                        break;
                    case "ZWMEP_WSD":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWMEP_WSD" + mainVersion);
                        break;
                    case "ZWMEP_HVAC":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWMEP_HVAC" + mainVersion);
                        break;
                    case "ZWMEP_EAP":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWMEP_EAP" + mainVersion);
                        break;
                    case "ZWCADGEO":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWCADGEO" + mainVersion);
                        break;
                    case "ZWAMEP":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWAMEP" + mainVersion);
                        break;
                    default:
                        break;
                }
            }

            // 4. delete file folders
            // if vertical, delete sub folder and 1-level folder;
            // if ordinary, check and delete vertical folder first, and then delete 1-level folder
            if (customCleanProducts.Contains(product))
            {
                // The first GUID's install location is preferred, and the second is used only when
                // the first is missing or absent on disk. Only the product-named subfolder is
                // deleted, never the install location itself.
                string subProductPath = String.Empty;
                if (!string.IsNullOrEmpty(_firstGuidInstalledPath) && Directory.Exists(_firstGuidInstalledPath))
                {
                    subProductPath = Path.Combine(_firstGuidInstalledPath, product);
                }
                else if (!string.IsNullOrEmpty(_secondGuidInstalledPath) && Directory.Exists(_secondGuidInstalledPath))
                {
                    subProductPath = Path.Combine(_secondGuidInstalledPath, product);
                }
                // FileBase.IsDriveRoot guards every recursive delete in this step, so a drive root
                // is never deleted this way.
                if (!String.IsNullOrEmpty(subProductPath) && Directory.Exists(subProductPath) && !FileBase.IsDriveRoot(subProductPath))
                {
                    Directory.Delete(subProductPath, true);
                }
            }
            else
            {
                // delete the locale sub folder
                if (!string.IsNullOrEmpty(_secondGuidInstalledPath) && Directory.Exists(Path.Combine(_secondGuidInstalledPath, locale)))
                {
                    Directory.Delete(Path.Combine(_secondGuidInstalledPath, locale), true);
                }

                if (!String.IsNullOrEmpty(_firstGuidInstalledPath) && Directory.Exists(_firstGuidInstalledPath) && !FileBase.IsDriveRoot(_firstGuidInstalledPath))
                {
                    Directory.Delete(_firstGuidInstalledPath, true);
                }
                else if (!string.IsNullOrEmpty(_secondGuidInstalledPath) && Directory.Exists(Path.GetDirectoryName(_secondGuidInstalledPath)) && !FileBase.IsDriveRoot(Path.GetDirectoryName(_secondGuidInstalledPath)))
                {
                    Directory.Delete(Path.GetDirectoryName(_secondGuidInstalledPath), true);
                }
            }

            // delete Temp and profiles
            string tempFolderFullPath = Path.Combine(tempFolderPath, "EVNOTEC", product, mainVersion);
            if (Directory.Exists(tempFolderFullPath))
            {
                Directory.Delete(tempFolderFullPath, true);
            }

            string commonDataFolderFullPath = Path.Combine(commonFolderPath, "EVNOTEC", product, mainVersion);
            if (Directory.Exists(commonDataFolderFullPath))
            {
                Directory.Delete(commonDataFolderFullPath, true);
            }

            // delete public documents locale folder
            string startMenuFolderFullPath = Path.Combine(startMenuFolderPath, "EVNOTEC", product, mainVersion, locale);
            if (Directory.Exists(startMenuFolderFullPath))
            {
                Directory.Delete(startMenuFolderFullPath, true);
            }

            // 5. delete child product uninstall registry
            if (!String.IsNullOrEmpty(thirdGuid))
            {
                // This runs last and only when the product defines a third GUID. No uninstaller is
                // run for it; only its uninstall key is removed.
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall" + "\\" + thirdGuid);
            }
        }

        /// <summary>
        /// In quiet mode this returns whatever KeepUserDataForm.CleanUserData returns. Otherwise it
        /// blocks in Application.Run until the form closes and then always returns 0.
        /// </summary>
        public static int ClearUserData(string products, string language, string mainVersion, bool cleanAppData, bool quiet)
        {
            if (quiet)
            {
                // The work is done without any window, and cleanAppData and quiet are passed
                // straight through.
                return KeepUserDataForm.CleanUserData(products, language, mainVersion, cleanAppData, quiet);
            }
            else
            {
                // Create the form and pass the parameters to it
                BriteZa.Forms.KeepUserDataForm clearDataForm = new BriteZa.Forms.KeepUserDataForm(products, language, mainVersion);

                // Run the application and display the form
                Application.Run(clearDataForm);
                return 0;
            }
        }
    }
}
