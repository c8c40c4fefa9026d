/*
 * Removes an installed product through msiexec by deriving related MSI product codes from the
 * product ID: language packs (fourth group A101, LCID in the third group), an optional resource
 * pack (A001 or A102), the core package itself, and finally the uninstaller's own Uninstall
 * registry entry (fourth group A200). Uninstall drives the whole sequence. It first checks for a
 * license that must be returned, then calls UninstallLanguage, which runs
 * UninstallLanguageByLocale once per supported locale. Each msiexec run writes a verbose log under
 * the temp BriteZa folder. Exit codes in a shared allow-list count as success, and the registry
 * entry is removed only if every step succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriteZa.Bases;
using BriteZa.Forms;
using static BriteZa.Bases.LanguageBase;
using static BriteZa.Bases.LogBase;
using static BriteZa.Bases.ProductBase;
using static BriteZa.Bases.RegistryBase;

namespace BriteZa.Tools
{
    class UninstallTool
    {
        public static void UninstallUninstaller(string productID)
        {
            string uninstallerPath = Assembly.GetExecutingAssembly().Location;

            // Takes the first 19 characters, inserts "-A200-" as the fourth group, and keeps the
            // last 13 characters. For example, {48395E65-1033-B102-7414-156707080111} becomes
            // {48395E65-1033-B102-A200-156707080111}. Any ID shorter than 38 characters makes
            // Substring throw.
            string uninstallUUID = productID.Substring(0,19) + "-A200-" + productID.Substring(25, 13);

            string uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            string regUUID = GetRegByPath("HKLM", Path.Combine(uninstallRegPath, uninstallUUID), "UUID", true);

            string uninstallerTargetPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Installer"), uninstallUUID), Path.GetFileName(uninstallerPath));

            // The key is removed only when its UUID value matches UninstallerUUID, so an unrelated
            // Uninstall entry at the same path is left untouched.
            if (!string.IsNullOrEmpty(regUUID) && regUUID == UninstallerUUID)
            {
                DeleteRegByPath("HKLM", Path.Combine(uninstallRegPath, uninstallUUID));
            }
        }
        /// <summary>
        /// According to the given productID, the corresponding product in the registry is uninstalled, together with its language packs and resource pack.
        /// </summary>
        /// <param name="productID"> Product ID, such as:{48395E65-1033-B102-7414-156707080111} . </param>
        /// <param name="version"> Version number to uninstall, e.g. 26.5.10.1034. </param>
        /// <param name="quiet"> Whether to silently uninstall the product.</param>
        /// <param name="display"> MSI's display mode mode, which can be "qn"/"passive"/"qb".</param>
        public static void Uninstall(string productID, string version, bool quiet, string display = "passive")
        {
            string logFolder = Path.GetTempPath();

            string logDateFolder = DateTime.Now.ToString("yyyyMMdd");

            string logTargetFolder = Path.Combine(logFolder, "BriteZa");

            // The resource pack and the core package each get their own random log file name, so
            // the second msiexec run cannot overwrite the first one's log.
            string logFilePath = Path.Combine(logTargetFolder, Guid.NewGuid().ToString("N") + ".log");

            string finishFilePath = Path.Combine(logTargetFolder, Guid.NewGuid().ToString("N") + ".log");

            Log.Info($"Starting to uninstall product {productID} (version number: {version}, display mode: {display})...");

            bool uninstallFlag = true;

            ZWGuid pGuid = new ZWGuid(productID);
            // These msiexec exit codes are not treated as failures. Besides 0, they are the
            // standard Windows codes for "product not installed" (1605), "reboot initiated" (1641)
            // and "reboot required" (3010).
            List<int> whiteList = new List<int> { 0, 1605, 1641, 3010 };

            // True only for the two listed prefixes when the second dash-separated group is A002.
            // In that case the LCID is taken from ZwcadmLcid rather than from the ID, and the
            // resource pack uses A001 instead of A102.
            bool isSelectTypical = (productID.StartsWith(@"{48395E65") || productID.StartsWith(@"{82434F95")) && productID.Split('-')[1] == "A002";
            string lcid = string.Empty;

            try
            {
                Guid parsedProductID;
                // Format "B" requires the braced 38-character form, which also guarantees that the
                // Substring calls further down stay in range.
                if (!Guid.TryParseExact(productID, "B", out parsedProductID))
                {
                    throw new Exception($"The productID ({productID}) is not a valid product code.");
                }

                string quietFlag = "";
                // Quiet mode overrides any display argument with qn and passes a QUIET property to
                // the MSI packages.
                if (quiet)
                {
                    display = "qn";
                    quietFlag = @"QUIET="" --quiet""";
                    Log.Info($"Currently using silent uninstall, updated display mode: {display})...");
                }

                string pCode = ProductCode.ContainsKey(pGuid.GuidData2) ? ProductCode[pGuid.GuidData2] : string.Empty;
                if (string.IsNullOrEmpty(pCode))
                {
                    throw new Exception($"No corresponding product was found based on productID ({productID}).");
                }

                Log.Info($"Match product {pCode} based on productID ({productID}).");

                if (isSelectTypical)
                {
                    // Reverse lookup: finds the language code whose ZwcadmLcid value equals
                    // GuidData3, then maps that code to its LCID through LanguageList.
                    string zwmLangCode = ZwcadmLcid.FirstOrDefault(kvp => kvp.Value == pGuid.GuidData3).Key;
                    lcid = LanguageList.FirstOrDefault(lang => lang.Code == zwmLangCode).LCID;
                }

                string uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

                GetRegByPath("HKLM", Path.Combine(uninstallRegPath, productID), "InstallLocation", true);

                Log.Info($"Start checking whether a return authorization is required...");

                // The year passed to the form is "20" plus the major version number, so version
                // 26.5.10.1034 gives "2026".
                CheckLicenseForm checkLicenseForm = new CheckLicenseForm(pCode, "20" + version.Split('.')[0]);
                // Both return statements below leave the method with uninstallFlag still true. The
                // finally block therefore logs the uninstall as completed, even though nothing was
                // removed.
                if (checkLicenseForm.Checked)
                {
                    if (quiet)
                    {
                        Log.Info($"It is detected that the authorization needs to be returned, and the uninstall process terminates.");
                        return;
                    }
                    if (checkLicenseForm.ShowDialog() == DialogResult.No)
                    {
                        Log.Info($"It is detected that the authorization needs to be returned, and the user chooses to return the authorization manually, and the uninstall process terminates.");
                        return;
                    }
                    else
                    {
                        Log.Info($"It was detected that the authorization needed to be returned, and the user chose to continue uninstalling.");
                    }
                }
                else
                { 
                    Log.Info($"No authorizations were detected that needed to be returned.");
                }

                // Language packs are removed before the resource pack and the core package. A
                // failure there only clears the flag and does not stop the later steps.
                uninstallFlag = (UninstallLanguage(productID, "all", version, display, quietFlag) && uninstallFlag);

                Log.Info($"Starting to uninstall resource pack for product {productID}...");
                Process uninstallProcess = new Process();
                uninstallProcess.StartInfo.FileName = "msiexec.exe";

                // Splitting {48395E65-1033-B102-7414-156707080111} gives five parts, where index 2
                // is B102 and index 3 is 7414. Only these two parts are rewritten to form the
                // resource pack code.
                string[] resolvedProductID = productID.Split('-');
                if (pCode != "ZWCADM")
                {
                    Log.Info($"According to productID ({productID}), it is determined that there is no side resource pack for the current product, and the resource pack uninstallation is skipped.");
                }
                else
                {
                    // For a non-typical ID, the example above becomes
                    // {48395E65-1033-B102-A102-156707080111}. A typical ID gets A001 here, and its
                    // third group is replaced by the LCID found earlier.
                    resolvedProductID[3] = isSelectTypical ? "A001" : "A102";
                    resolvedProductID[2] = isSelectTypical ? lcid : resolvedProductID[2];
                    // The QUIET property is added to the argument string only when quiet mode set
                    // it.
                    if (string.IsNullOrEmpty(quietFlag))
                    {
                        uninstallProcess.StartInfo.Arguments = $@"/x {string.Join("-", resolvedProductID)} /{display} /norestart /l*v ""{logFilePath}""";
                    }
                    else
                    {
                        uninstallProcess.StartInfo.Arguments = $@"/x {string.Join("-", resolvedProductID)} /{display} /norestart {quietFlag} /l*v ""{logFilePath}""";
                    }
                    uninstallProcess.StartInfo.UseShellExecute = false;
                    uninstallProcess.StartInfo.CreateNoWindow = true;
                    uninstallProcess.Start();
                    uninstallProcess.WaitForExit();
                    if (uninstallProcess.ExitCode != 0)
                    {
                        Log.Info($"The Resource package {string.Join("-", resolvedProductID)} failed to uninstall, exit code: {uninstallProcess.ExitCode}. The uninstallation log can be found at: {logFilePath} .");
                        // A nonzero code still clears the overall flag only when it is not in the
                        // allow-list.
                        if (!whiteList.Contains(uninstallProcess.ExitCode))
                        {

                            uninstallFlag = false;
                        }
                    }
                    else
                    {
                        Log.Info($"The resource pack {string.Join("-", resolvedProductID)} has been uninstalled. The uninstallation log can be found at: {logFilePath} .");
                    }
                }

                

                // The same Process object is reused for the core package. Only its Arguments are
                // replaced, and the StartInfo settings from the resource pack branch stay as they
                // were.
                Log.Info($"Starting uninstall of core packages for product {productID}...");
                if (string.IsNullOrEmpty(quietFlag))
                {
                    // The core package is removed by the original product ID itself and logs to
                    // finishFilePath.
                    uninstallProcess.StartInfo.Arguments = $@"/x {productID} /{display} /norestart /l*v ""{finishFilePath}""";
                }
                else
                {
                    uninstallProcess.StartInfo.Arguments = $@"/x {productID} /{display} /norestart {quietFlag} /l*v ""{finishFilePath}""";
                }

                uninstallProcess.Start();
                uninstallProcess.WaitForExit();
                if (uninstallProcess.ExitCode != 0)
                {
                    Log.Info($"The core package for product {productID} failed to uninstall, exit code: {uninstallProcess.ExitCode}. The uninstallation log can be found at: {finishFilePath} .");
                    if (!whiteList.Contains(uninstallProcess.ExitCode))
                    {

                        uninstallFlag = false;
                    }
                }
                else
                {
                    Log.Info($"The core package for product {productID} has been uninstalled. The uninstallation log can be found at: {finishFilePath} .");
                }

                // Close is called only here, after both possible runs of this Process object.
                uninstallProcess.Close();



                // The uninstaller's registry entry is deleted only when every earlier step
                // succeeded or ended with an allowed exit code. Otherwise it stays in place.
                if (uninstallFlag)
                {
                    Log.Info($"Start deleting the uninstaller information in the registry...");
                    // Builds the same A200 key name as UninstallUninstaller does, relative to the
                    // Uninstall registry path.
                    string uninstallUUID = Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", productID.Substring(0, 19) + "-A200-" + productID.Substring(25, 13));

                    DeleteRegByPath("HKLM", uninstallUUID);

                    Log.Info($"The uninstaller information in the registry is deleted.");

                }

                
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including the validation and product lookup
                // throws, ends the sequence and marks the uninstall as failed.
                Log.Error($"Product {productID} uninstall failed, failure reason: {ex.Message}");
                uninstallFlag = false;
            }
            finally
            {
                // Runs on every exit path, including the early returns after the license check.
                if (uninstallFlag)
                {
                    Log.Info($"Product {productID} uninstall completed.");
                }
                else
                {
                    // In quiet mode a failure is only logged, and no dialog is shown.
                    if (!quiet)
                    {
                        MessageBox.Show($"Product {productID} uninstall failed, for more details, please refer to the log file:\n\n{Log.LogFilePath}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                    Log.Error($"Product {productID} uninstall failed, for more details, please refer to the log file: {Log.LogFilePath}");
                }

            }

        }

        /// <summary>
        /// According to the given productID, uninstall the corresponding language pack of the product in the registry
        /// </summary>
        /// <param name="productID"> The product ID for which the language pack is to be uninstalled, Such as: {48395E65-1033-B102-7414-156707080111}. </param>
        /// <param name="language"> The language type of the language pack to be uninstalled, Supported languages can be obtained from LanguageList: en-US,zh-CN,zh-TW,ja-JP,ko-KR,ru-RU, is all if you want to uninstall all .</param>
        /// <param name="version"> Version number to uninstall, e.g. 26.5.10.1034. </param>
        /// <param name="display"> The display mode of msi, which can be "qn"/"passive"/"qb". </param>
        /// <param name="propertyString"> Custom MSI properties, for example: QUIET=" --quiet". </param>
        public static bool UninstallLanguage(string productID, string language, string version, string display = "passive", string propertyString = "")
        {
            bool uninstallFlag = true;

            Log.Info($"Starting to uninstall language packs for product {productID}...");

            


            try
            {
                Guid parsedProductID;
                if (!Guid.TryParseExact(productID, "B", out parsedProductID))
                {
                    throw new Exception($"The productID ({productID}) is not a valid product code.");
                }

                ZWGuid pGuid = new ZWGuid(productID);
                // Products with either of these GuidData2 values have no language packs. They
                // return true, so the caller's combined flag is not affected.
                if (pGuid.GuidData2 == "A002" || pGuid.GuidData2 == "B002")
                {
                    Log.Info($"According to productID ({productID}), it is determined that there is no language pack for the current product, and the language pack uninstallation is skipped.");
                    return uninstallFlag;
                }
                
                List<string> supportLocales = LanguageList.Select(lang => lang.Locale).ToList();
                // The comparison is case-insensitive. Every supported locale is attempted even
                // after one fails, and the method returns false if any single locale failed.
                if (language.ToLower() == "all")
                {
                    
                    foreach (string locale in supportLocales)
                    {
                        var result = UninstallLanguageByLocale(productID, locale, version, display, propertyString);
                        if (!result)
                        {
                            uninstallFlag = result;
                        }
                    }
                    // The "all" path returns here, so the summary log line below is written only
                    // when a single language was given.
                    return uninstallFlag;
                }

                uninstallFlag = UninstallLanguageByLocale(productID, language, version, display, propertyString);

                Log.Info($"The language pack for product {productID} has been uninstalled.");
            }
            catch (Exception ex)
            {
                Log.Error($"Uninstalling the language pack failed. Reason for failure: {ex.Message}");

                // An exception is reported as failure to the caller instead of being rethrown.
                return false;
            }

            return uninstallFlag;
        }

        private static bool UninstallLanguageByLocale(string productID, string locale, string version, string display = "passive", string propertyString = "")
        {
            List<int> whiteList = new List<int> { 0, 1605, 1641, 3010 };
            List<string> supportLocales = LanguageList.Select(lang => lang.Locale).ToList();
            // An unsupported locale shows a dialog, even in quiet mode, and then returns true, so
            // it does not count as a failed uninstall.
            if (!supportLocales.Contains(locale))
            {
                MessageBox.Show($"locale type {locale} is wrong, currently supported locales: {string.Join(",", supportLocales)}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return true;
            }



            string logFilePath = Path.Combine(Path.GetTempPath(), "BriteZa", Guid.NewGuid().ToString("N") + ".log");

            string uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            string lcid = LanguageList.FirstOrDefault(lang => lang.Locale == locale).LCID;

            // Keeps the first 15 characters, inserts the LCID as the third group and A101 as the
            // fourth, then keeps the last 13 characters. With an LCID of 1033,
            // {48395E65-1033-B102-7414-156707080111} becomes
            // {48395E65-1033-1033-A101-156707080111}.
            string productGuid = productID.Substring(0, 15) + lcid + "-A101-" + productID.Substring(25, 13);

            // The pack is removed only if an Uninstall subkey with that code exists, compared
            // case-insensitively, and its DisplayVersion has the same major number as the
            // requested version. Otherwise the method falls through and returns true.
            if (GetRegSubKeysByPath("HKLM", uninstallRegPath, true).Contains(productGuid, StringComparer.OrdinalIgnoreCase))
            {
                string uninstallLcidRegPath = Path.Combine(uninstallRegPath, productGuid);
                string uninstallVersion = GetRegByPath("HKLM", uninstallLcidRegPath, "DisplayVersion", true);

                if (!string.IsNullOrEmpty(uninstallVersion) && uninstallVersion.Split('.')[0] == version.Split('.')[0])
                {
                    Process uninstallProcess = new Process();
                    uninstallProcess.StartInfo.FileName = "msiexec.exe";
                    if (string.IsNullOrEmpty(propertyString))
                    {
                        uninstallProcess.StartInfo.Arguments = $@"/x {productGuid} /{display} /norestart /l*v ""{logFilePath}""";
                    }
                    else
                    {
                        uninstallProcess.StartInfo.Arguments = $@"/x {productGuid} /{display} /norestart {propertyString} /l*v ""{logFilePath}""";
                    }
                    uninstallProcess.StartInfo.UseShellExecute = false;
                    uninstallProcess.StartInfo.CreateNoWindow = true;
                    uninstallProcess.Start();
                    uninstallProcess.WaitForExit();
                    if (uninstallProcess.ExitCode != 0)
                    {
                        Log.Warn($"Uninstallation of {locale} language pack of product {productID} failed, exit code: {uninstallProcess.ExitCode}. The uninstallation log can be found at: {logFilePath} .");
                        // The exit code is copied before Close, because Process.ExitCode can no
                        // longer be read once the process resources are released.
                        int exitCode = uninstallProcess.ExitCode;
                        uninstallProcess.Close();
                        if (!whiteList.Contains(exitCode))
                        {

                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        Log.Info($"The {locale} language pack for product {productID} has been uninstalled. The uninstallation log can be found at: {logFilePath} .");
                    }



                    uninstallProcess.Close();
                }

            }
            // A missing pack, a version mismatch and a successful removal all return true.
            return true;

        }

    }
}
