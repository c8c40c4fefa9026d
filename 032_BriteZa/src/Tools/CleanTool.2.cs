/*
 * Removes an installed product edition for one locale or for every known locale. CleanApp checks
 * the version and product, then calls CleanAppByLocale once per locale. That method reads the
 * install folders from the uninstall keys before anything is removed. It then runs msiexec on two
 * product GUIDs and deletes the matching Installer and vendor registry keys. Last, it deletes
 * install folders, per-user and public data folders, and the uninstall key of the third GUID.
 * ClearUserData is a separate entry point that hands user-data cleanup to KeepUserDataForm, either
 * silently or through its window.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using BriteZa.Bases;
using BriteZa.Forms;

namespace BriteZa.Tools
{
    class CleanTool
    {
        /// <summary>
        /// Reports every failure in a message box instead of throwing. An empty mainVersion falls
        /// back to the "DefaultMainVersion" config value. Product is upper-cased before matching,
        /// but locale is passed on unchanged.
        /// </summary>
        public static void CleanApp(string product, string locale = "all", string mainVersion = null)
        {
            try
            {
                var defaultMainVersion = Convert.ToString(ConfigBase.GetConfigValue("DefaultMainVersion", ""));
                mainVersion = string.IsNullOrEmpty(mainVersion)? defaultMainVersion: mainVersion;
                // Only 2024 through 2099 pass, so "2023" is rejected and "2025" continues. A
                // non-numeric version makes Convert.ToInt32 throw FormatException, which the catch
                // below reports. An empty string does the same.
                if (2024 > Convert.ToInt32(mainVersion) || Convert.ToInt32(mainVersion) > 2099)
                {
                    MessageBox.Show("The version number " + mainVersion + " is wrong, it should be between 2024 and 2099.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Distinct removes duplicates, so the error text lists each product code once.
                var products = ProductBase.ProductCode.Values.Distinct().ToList();
                var locales = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();

                if (!products.Contains(product.ToUpper()))
                {
                    MessageBox.Show("Product type " + product + " is wrong, currently supported products: " + string.Join(",", products), "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // "all" is matched without regard to case. An exception thrown in one locale ends
                // the loop, so the locales after it are not cleaned.
                if(locale.ToLower()== "all")
                {
                    foreach (var lo in locales)
                    {
                        CleanAppByLocale(product.ToUpper(), lo, mainVersion);
                    }
                    return;
                }
                CleanAppByLocale(product.ToUpper(), locale, mainVersion);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to clean the app. Please try again! Reason: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Has no try/catch of its own, so any registry, file or process error goes back to
        /// CleanApp's handler. The locale check uses List.Contains and is case-sensitive. The only
        /// shown callers leave versionType at "OEM".
        /// </summary>
        private static void CleanAppByLocale(string product, string locale, string mainVersion,string versionType="OEM")
        {
            var locales = LanguageBase.LanguageList.Select(lang => lang.Locale).ToList();
            if (!locales.Contains(locale))
            {
                MessageBox.Show("locale type " + locale + " is wrong, currently supported locales: " + string.Join(",", locales), "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The SID may be null. The HKU deletions check for that, but the UserData paths
            // further down still join it in.
            var sid = RegistryBase.GetCurrentUserSid();
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var prodDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var publicDocumentPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            // The three GUIDs are derived from product, version type, main version and locale, so
            // each locale gets its own set.
            var productInfo = new ProductBase.Product(product, versionType, mainVersion, locale);
            var firstGuid = productInfo.FirstGuid.GuidData;
            var secondGuid = productInfo.SecondGuid.GuidData;
            var thirdGuid = productInfo.ThirdGuid.GuidData;
            // The config value must be a List<object> of strings, or the cast throws
            // InvalidCastException. Products in this list take the copy, profile and subfolder
            // branches below.
            var newInstallProductsLst = ((List<object>)ConfigBase.GetConfigValue("CustomCleanProducts", "")).Cast<string>().ToList();

            // Calls the lookup with the flag set to true, then calls it again with false only when
            // that returns null or empty.
            var installFolder = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + secondGuid, "InstallLocation", true);
            if (string.IsNullOrEmpty(installFolder))
            {
                installFolder = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + secondGuid, "InstallLocation", false);
            }

            //可能32位注册表的路径和64位注册表的路径不同，因此再读取一遍
            var installFolder64 = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + firstGuid, "InstallLocation", true);
            if (string.IsNullOrEmpty(installFolder64))
            {
                installFolder64 = RegistryBase.GetRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + firstGuid, "InstallLocation", false);
            }

            var currentFile = Assembly.GetExecutingAssembly().Location;
            // Copies the running assembly into a folder under the Windows Installer directory
            // named by the third GUID. An existing file there is overwritten. The missing
            // directory is created first, because File.Copy does not create it.
            if (newInstallProductsLst.Contains(product)&& product!="ZALDELIX")
            {
                var installerPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer"), thirdGuid);
                var desFile = Path.Combine(installerPath, Path.GetFileName(currentFile));
                if (!Directory.Exists(installerPath))
                {
                    Directory.CreateDirectory(installerPath);
                }
                File.Copy(currentFile, desFile, true);

                if (!string.IsNullOrEmpty(installFolder64))
                {

                    // A copy also goes into each install folder's product subfolder. Both copies
                    // are made before msiexec runs, and both are skipped for ZALDELIX.
                    var installLocation = Path.Combine(installFolder64, product);
                    var desInstallFile = Path.Combine(installLocation, Path.GetFileName(currentFile));
                    if (!Directory.Exists(installLocation))
                    {
                        Directory.CreateDirectory(installLocation);
                    }
                    File.Copy(currentFile, desInstallFile, true);
                }
                if (!string.IsNullOrEmpty(installFolder))
                {
                    var installLocation2 = Path.Combine(installFolder, product);
                    var desInstallFile2 = Path.Combine(installLocation2, Path.GetFileName(currentFile));
                    if (!Directory.Exists(installLocation2))
                    {
                        Directory.CreateDirectory(installLocation2);
                    }
                    File.Copy(currentFile, desInstallFile2, true);
                }


            }



            // The Installer Products, Features and UpgradeCodes keys below use these compressed
            // forms, while the Uninstall keys use the GUIDs as they are.
            string x86Guid = RegistryBase.CompressGuid(secondGuid);
            string x64Guid = RegistryBase.CompressGuid(firstGuid);

            //卸载两个注册表路径下的产品
            var uninstall1 = Process.Start("msiexec.exe", "/x " + secondGuid + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            uninstall1.WaitForExit();
            uninstall1.Close();
            var uninstall2 = Process.Start("msiexec.exe", "/x " + firstGuid + " /quiet /norestart keepuserdata=no QUIET=\" --quiet\"");
            uninstall2.WaitForExit();
            uninstall2.Close();

            // Deletes only the locale subkey here. The version-level key under the same SID is
            // deleted further down.
            if (sid != null)
            {
                RegistryBase.DeleteRegByPath("HKU", sid + "\\Software\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + locale);
            }

            if (!string.IsNullOrEmpty(installFolder))
            {
                // The null third argument and the pattern fourth argument target entries under
                // Folders, not a subkey. For example, "C:\P\App\" becomes "C:\\P\\App.*": the
                // trailing separator is trimmed, each backslash is doubled, and ".*" is appended.
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders", null, installFolder.TrimEnd('\\').Replace("\\", "\\\\") + ".*");
            }
            // The keys for the second GUID are deleted first, and the ones after the first
            // Uninstall deletion belong to the first GUID.
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + sid + "\\Products\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + secondGuid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\UpgradeCodes\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Products\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Features\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + locale);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Products\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Features\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\UpgradeCodes\\" + x86Guid);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\" + product + "\\" + mainVersion + "\\" + locale);
            if (sid != null)
            {
                RegistryBase.DeleteRegByPath("HKU", sid + "\\Software\\EVNOTEC\\" + product + "\\" + mainVersion);
            }

            // From here on the vendor keys are removed at version level, together with their "ZRX"
            // variants. This also removes the keys of every other locale of the same version.
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + firstGuid);

            if (installFolder64 != null && installFolder64 != "")
            {
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders", null, installFolder64.TrimEnd('\\').Replace("\\", "\\\\") + ".*");
            }
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + sid + "\\Products\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\UpgradeCodes\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Products\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Classes\\Installer\\Features\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC\\" + product + "\\" + mainVersion);
            RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\EVNOTEC\\" + product + "\\ZRX\\" + mainVersion);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Products\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\Features\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKCR", "Installer\\UpgradeCodes\\" + x64Guid);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\" + product + "\\ZRX\\" + mainVersion);
            RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\" + product + "\\" + mainVersion);
            // For a listed product, also deletes its profile key under the "ZALDELIX" key for this
            // version and locale. Listed products without a case here skip this step.
            if (newInstallProductsLst.Contains(product))
            {
                switch (product)
                {
                    case "LORDAREN":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\LORDAREN" + mainVersion);
                        break;
                    case "ZWCADM":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWCADM" + mainVersion);
                        break;
                    case "NORRALIA_WSD":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\NORRALIA_WSD" + mainVersion);
                        break;
                    case "NORRALIA_HVAC":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\NORRALIA_HVAC" + mainVersion);
                        break;
                    case "NORRALIA_EAP":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\NORRALIA_EAP" + mainVersion);
                        break;
                    case "ZWCADGEO":
                        RegistryBase.DeleteRegByPath("HKCU", "SOFTWARE\\EVNOTEC\\ZALDELIX\\" + mainVersion + "\\" + locale + "\\Profiles\\ZWCADGEO" + mainVersion);
                        break;
                    default:
                        break;
                }
            }
            // Listed products lose only their product subfolder. The folder from the first GUID is
            // used when it exists, and otherwise the folder from the second GUID.
            if (newInstallProductsLst.Contains(product))
            {
                string installLocation = string.Empty;
                if (!string.IsNullOrEmpty(installFolder64) && Directory.Exists(installFolder64))
                {
                    installLocation = Path.Combine(installFolder64, product);
                }
                else if (!string.IsNullOrEmpty(installFolder) && Directory.Exists(installFolder))
                {
                    installLocation = Path.Combine(installFolder, product);
                }
                if (!string.IsNullOrEmpty(installLocation) && Directory.Exists(installLocation))
                {
                    Directory.Delete(installLocation, true);
                }
            }
            else
            {
                // Other products lose the locale subfolder, and then either the whole first-GUID
                // folder or the parent of the second-GUID folder. For example, "C:\A\B" removes
                // "C:\A". A trailing separator changes this: "C:\A\B\" removes "C:\A\B".
                if (!string.IsNullOrEmpty(installFolder) && Directory.Exists(Path.Combine(installFolder, locale)))
                {
                    Directory.Delete(Path.Combine(installFolder, locale), true);
                }
                if (!string.IsNullOrEmpty(installFolder64) && Directory.Exists(installFolder64))
                {
                    Directory.Delete(installFolder64, true);
                }
                else if (!string.IsNullOrEmpty(installFolder) && Directory.Exists(Path.GetDirectoryName(installFolder)))
                {
                    Directory.Delete(Path.GetDirectoryName(installFolder), true);
                }
            }

            // These roaming, local and public-documents folders are kept per version, not per
            // locale. Cleaning any one locale therefore removes the data of all locales of that
            // version.
            var appDataFolder = Path.Combine(appDataPath, "EVNOTEC", product, mainVersion);
            if (Directory.Exists(appDataFolder))
            {
                Directory.Delete(appDataFolder, true);
            }

            var prodDataFolder = Path.Combine(prodDataPath, "EVNOTEC", product, mainVersion);
            if (Directory.Exists(prodDataFolder))
            {
                Directory.Delete(prodDataFolder, true);
            }

            var publicFolder = Path.Combine(publicDocumentPath, "EVNOTEC", product, mainVersion);
            if (Directory.Exists(publicFolder))
            {
                Directory.Delete(publicFolder, true);
            }
            // The third GUID's uninstall key is removed last, after all folders have been deleted.
            // It is skipped when that GUID is null or empty.
            if (thirdGuid != null && thirdGuid != "")
            {
                RegistryBase.DeleteRegByPath("HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + thirdGuid);
            }
        }

        /// <summary>
        /// In quiet mode, returns whatever KeepUserDataForm.CleanUserData returns. Otherwise,
        /// Application.Run blocks until the form closes, and the method then returns 0 whatever the
        /// form did.
        /// </summary>
        public static int ClearUserData(string products,string language, string mainVersion,bool cleanAppData,bool quiet)
        {
            if (quiet)
            {
                return KeepUserDataForm.CleanUserData(products, language, mainVersion, cleanAppData, quiet);
            }
            else
            {
                Application.Run(new KeepUserDataForm(products, language, mainVersion));
                return 0;
            }
            
        }           
    }
}
