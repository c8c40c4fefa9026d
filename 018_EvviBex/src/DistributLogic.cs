/*
 * Restores a packed configuration archive onto this machine. GetDirectoryInfo reads and validates
 * the directory-information XML extracted into the distributor's TempPath, then stores the packing
 * machine's roaming, local, temp, desktop, documents, user name and install values on the
 * distributor. BuildReplacePair reads those stored values to map each original folder to this
 * machine's equivalent in distributor.ReplaceRecord, so it relies on GetDirectoryInfo having run
 * first. The distribution routines find each packed file under TempPath with
 * GetSourceFileLocation, rewrite its target through ReplaceRecord with ReplaceUserPath or
 * ReplacePath, create folders and copy. DeleteTemporaryFiles removes the whole TempPath folder,
 * after which no source lookup can succeed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;

using ZwBase;
using ZwWinBase;

using ZwXML;
using ZwXMLWin;

using WelroVex;
using WelroVex.Distributor;

namespace EvviBex
{
    /// <summary>
    /// Holds no state of its own; every method works on what is passed in, chiefly the
    /// distributor's TempPath, ReplaceRecord and Original* fields.
    /// </summary>
    internal static class DistributLogic
    {
        /// <summary>
        /// DistributeFiles reads the target path of each child element from this attribute and
        /// skips children that lack it.
        /// </summary>
        public static readonly string sSubValueAttName = "ParentValue";

        /// <summary>
        /// Extensions are stored with their leading dot, the form Path.GetExtension returns.
        /// </summary>
        public static readonly string[] sMnuExts = { ".mnu", ".mns", ".dll", ".mnl" };

        /// <summary>
        /// Fills distributor.ReplaceRecord only once: a non-null record returns at once, so later
        /// calls keep the first mapping. Each key is a path recorded by the packing machine and
        /// each value is the matching folder here. A pair is added only when the two differ
        /// case-insensitively, so an unchanged folder produces no rewrite.
        /// </summary>
        public static void BuildReplacePair(ZwAppConfigZipFileDistributorBase distributor)
        {
            if (distributor == null) { return; }
            if (distributor.ReplaceRecord != null) { return; }
            
            distributor.ReplaceRecord = new Dictionary<string, string>();

            //Roaming
            String szRoaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Separators are normalised and trailing backslashes dropped from the current folder
            // before the comparison; the stored original is compared exactly as it was read.
            szRoaming = szRoaming.Replace('/', Path.DirectorySeparatorChar);           
            szRoaming = szRoaming.TrimEnd(new char[] { '\\' });
            if(!szRoaming.Equals(distributor.OriginalRoaming, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalRoaming, szRoaming);
            }
            //Local
            String szLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            szLocal = szLocal.Replace('/', Path.DirectorySeparatorChar);

            szLocal = szLocal.TrimEnd(new char[] { '\\' });
            if (!szLocal.Equals(distributor.OriginalLocal, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalLocal, szLocal);
            }
            //Temp
            String szTemp = System.IO.Path.GetTempPath();
            szTemp = szTemp.Replace('/', Path.DirectorySeparatorChar);

            szTemp = szTemp.TrimEnd(new char[] { '\\' });
            if (!szTemp.Equals(distributor.OriginalTemp, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalTemp, szTemp);
            }
            //Desktop
            String szDesktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            szDesktop = szDesktop.Replace('/', Path.DirectorySeparatorChar);

            szDesktop = szDesktop.TrimEnd(new char[] { '\\' });
            if (!szDesktop.Equals(distributor.OriginalDesktop, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalDesktop, szDesktop);
            }
            //My Documents
            String szMyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            szMyDocuments = szMyDocuments.Replace('/', Path.DirectorySeparatorChar);

            szMyDocuments = szMyDocuments.TrimEnd(new char[] { '\\' });
            if (!szMyDocuments.Equals(distributor.OriginalMyDocuments, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalMyDocuments, szMyDocuments);
            }
            //Install
            String szCurInstall = distributor.MigrateContext.ZaldeLixProductInstallPath(distributor.Version, distributor.Language,false);

            // The install folder must exist and contain the product executable. Otherwise
            // distribution stops with an exception carrying the product's display name, or a fixed
            // name when no product info is found.
            if (string.IsNullOrEmpty(szCurInstall) ||
                !Directory.Exists(szCurInstall) ||
                !File.Exists(szCurInstall + Path.DirectorySeparatorChar + "zaldelix.exe")) {
                ZaldeLixMigrateContext.BasicProductInfo bpi = distributor.MigrateContext.GetProductInfo(distributor.Version, distributor.Language);

                if (bpi != null) {
                    throw new MissingApplicationInstallPathException(bpi.displayName);
                }
                throw new MissingApplicationInstallPathException("ZALDELIX");
            }

            szCurInstall = szCurInstall.Replace('/', Path.DirectorySeparatorChar);
            szCurInstall = szCurInstall.TrimEnd(new char[] { '\\' });
            if (!szCurInstall.Equals(distributor.OriginalInstallPath, StringComparison.CurrentCultureIgnoreCase)) {
                distributor.ReplaceRecord.Add(distributor.OriginalInstallPath, szCurInstall);
            }
            //Storage
            distributor.ReplaceRecord.Add("%RoamableRootFolder%", distributor.MigrateContext.ZaldeLixConfigFilesRoot(distributor.Version, distributor.Language, false));
        }
        
        /// <summary>
        /// Loads the directory-information XML and checks, in order, its format version, that it
        /// was packed for migration between identical versions, and that its product version,
        /// language and edition match the distributor's. These checks throw
        /// InvalidInputPackException or DirectoryInfoVersionException before any distributor field
        /// is set. After them, the seven original-machine values are copied onto the distributor,
        /// each required to be present and non-empty. The parsed document is returned for the
        /// caller to walk.
        /// </summary>
        public static ZwXML.Document GetDirectoryInfo(ZwAppConfigZipFileDistributorBase distributor)
        {
            if (distributor == null) { return null; }
         
            ZwXML.Document doc = new ZwXML.Document(new ZwXMLWin.ValidatorFactory());

            // The entry name is joined to TempPath by plain concatenation, with no separator
            // added.
            String szTmpFileName = distributor.TempPath + MigrateConstant.sDirectoryInfoXMLEntry;

            using (XMLFileDeserializer deseria = new XMLFileDeserializer(szTmpFileName)) {
                doc.Deserialize(deseria);
            }

            //解析.diri文件

            Element elmRoot = doc.Root;

            if (elmRoot == null ||
                elmRoot.Attributs == null) {
                throw new InvalidInputPackException("unrecognized data");
            }

            //包信息版本
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sDirInfoVerName)) {
                throw new DirectoryInfoVersionException();
            }
            // Only the exact string "0.1" is accepted; any other format version, newer ones
            // included, is rejected.
            string szDirInfoVersion = elmRoot.Attributs[MigrateConstant.sDirInfoVerName];

            //v0.1
            if (string.IsNullOrEmpty(szDirInfoVersion) ||
                szDirInfoVersion != "0.1") {
                throw new DirectoryInfoVersionException();
            }

            //版本适用标识
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sMigrateBetweenName)) {
                throw new InvalidInputPackException(
                    string.Format(MigResourceUtil.GetString("InvaildPack"), distributor.MigrateContext.CurrentDisplayName));
            }
            string szMigrateBetween = elmRoot.Attributs[MigrateConstant.sMigrateBetweenName];

            //SameVersion
            if (string.IsNullOrEmpty(szMigrateBetween) ||
                szMigrateBetween != "SameVersion") {
                throw new InvalidInputPackException(
                    string.Format(MigResourceUtil.GetString("InvaildPack"), distributor.MigrateContext.CurrentDisplayName));
            }
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sAppVerName)) {
                throw new InvalidInputPackException("unrecognized product version");
            }
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sAppLangName)) {
                throw new InvalidInputPackException("unrecognized product version");
            }
            string szPackVerName = elmRoot.Attributs[MigrateConstant.sAppVerName];
            string szPackLang = elmRoot.Attributs[MigrateConstant.sAppLangName];
            if (string.IsNullOrEmpty(szPackVerName) ||
                string.IsNullOrEmpty(szPackLang)) {
                throw new InvalidInputPackException("unrecognized product version");
            }

            //version
            ZaldeLixVer verFromContent = new ZaldeLixVer(
                Convert.ToInt32(ProductVerMgr.Instance().GetObject(szPackVerName)),
                szPackVerName);
            // This initial value only satisfies the out parameter; TryParse overwrites it.
            AppLanguage langFromContent = AppLanguage.enu;

            if (verFromContent.key() == 0 ||
                !Enum.TryParse<AppLanguage>(szPackLang, out langFromContent)) {
                throw new InvalidInputPackException("unrecognized product version");
            }

            // Versions are compared by registry names and edition rather than directly, so two
            // version objects that share both count as the same product.
            if (langFromContent != distributor.Language ||
                MigrateVersioning.VersionRegNames(verFromContent) != MigrateVersioning.VersionRegNames(distributor.Version) ||
                MigrateFileUtility.AcquireEditionFromVer(verFromContent) != MigrateFileUtility.AcquireEditionFromVer(distributor.Version)) {
                //不同版本/语言的包
                throw new InvalidInputPackException(
                    String.Format(MigResourceUtil.GetString("InvaildPack"), distributor.MigrateContext.CurrentDisplayName));
            }

            //roaming
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerRoamingName)) {
                throw new InvalidInputPackException("missing roaming path");
            }
            // Each original value is stored on the distributor before its emptiness check, so a
            // later throw can leave earlier fields already assigned.
            distributor.OriginalRoaming = elmRoot.Attributs[MigrateConstant.sPackerRoamingName];
            if (string.IsNullOrEmpty(distributor.OriginalRoaming)) {
                throw new InvalidInputPackException("missing roaming path");
            }
            //local
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerLocalName)) {
                throw new InvalidInputPackException("missing local path");
            }
            distributor.OriginalLocal = elmRoot.Attributs[MigrateConstant.sPackerLocalName];
            if (string.IsNullOrEmpty(distributor.OriginalLocal)) {
                throw new InvalidInputPackException("missing local path");
            }

            //temp
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerTempName)) {
                throw new InvalidInputPackException("missing temp path");
            }
            distributor.OriginalTemp = elmRoot.Attributs[MigrateConstant.sPackerTempName];
            if (string.IsNullOrEmpty(distributor.OriginalTemp)) {
                throw new InvalidInputPackException("missing temp path");
            }

            //desktop
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerDesktopName)) {
                throw new InvalidInputPackException("missing desktop path");
            }
            distributor.OriginalDesktop = elmRoot.Attributs[MigrateConstant.sPackerDesktopName];
            if (string.IsNullOrEmpty(distributor.OriginalDesktop)) {
                throw new InvalidInputPackException("missing desktop path");
            }

            //mydocuments
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerMyDocuments)) {
                throw new InvalidInputPackException("missing my documents path");
            }
            distributor.OriginalMyDocuments = elmRoot.Attributs[MigrateConstant.sPackerMyDocuments];
            if (string.IsNullOrEmpty(distributor.OriginalMyDocuments)) {
                throw new InvalidInputPackException("missing my documents path");
            }

            //username
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerUserName)) {
                throw new InvalidInputPackException("missing user name");
            }
            distributor.OriginalUserName = elmRoot.Attributs[MigrateConstant.sPackerUserName];
            if (string.IsNullOrEmpty(distributor.OriginalUserName)) {
                throw new InvalidInputPackException("missing user name");
            }
            //install path
            if (!elmRoot.Attributs.ContainsKey(MigrateConstant.sPackerZaldeLixInstallPath)) {
                throw new InvalidInputPackException("missing install path");
            }
            distributor.OriginalInstallPath = elmRoot.Attributs[MigrateConstant.sPackerZaldeLixInstallPath];
            if (string.IsNullOrEmpty(distributor.OriginalInstallPath)) {
                throw new InvalidInputPackException("missing install path");
            }

            return doc;
        }

        /// <summary>
        /// Rewrites every case-insensitive occurrence of each key in str with its value. The
        /// dictionary is walked in enumeration order, so a later pair can match text produced by an
        /// earlier one. After each replacement the search resumes just past the inserted value, so
        /// a value containing its own key is not replaced again. Example: key "C:\Old" with value
        /// "D:\New" turns "c:\old\a.mnu" into "D:\New\a.mnu". Null or empty input, or a null
        /// dictionary, returns str unchanged.
        /// </summary>
        public static string ReplaceUserPath(Dictionary<string,string> repDic, string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return str;
            }

            if (repDic == null) {
                return str;
            }

            foreach (KeyValuePair<string, string> pr in repDic) {
                int i;
                int ilengh = pr.Key.Length;
                int iStart = 0;
                // The bound lets iStart equal str.Length, where IndexOf simply finds nothing and
                // the loop ends.
                while (iStart <= str.Length &&
                    (i = str.IndexOf(pr.Key, iStart, StringComparison.CurrentCultureIgnoreCase)) >= 0) {
                    str = str.Remove(i, ilengh);
                    str = str.Insert(i, pr.Value);
                    iStart = i + pr.Value.Length;
                }
            }

            return str;
        }
 
        /// <summary>
        /// Turns an archive entry name into a relative path: the first colon is removed, forward
        /// slashes become the platform separator, and backslashes are trimmed from both ends.
        /// Example on Windows: "C:/Prog/a.xml" becomes "C\Prog\a.xml". Null or empty names throw.
        /// </summary>
        public static string ConvertEntry(string entry)
        {
            if (string.IsNullOrEmpty(entry)) {
                throw new InvalidInputPackException("null entry name");
            }

            int i = entry.IndexOf(':');
            if (i >= 0) {
                entry = entry.Remove(i, 1);
            }

            entry = entry.Replace('/', Path.DirectorySeparatorChar);
            entry = entry.Trim(new char[] { '\\' });

            return entry;
        }

        /// <summary>
        /// Copies one packed binary file from its extracted location to the target recorded for it,
        /// after rewriting that target through ReplaceRecord. With no record, the target is used as
        /// recorded. An existing target throws FileNotOverwirteException unless bOverwrite is set;
        /// a missing target has its folder created first.
        /// </summary>
        public static void DecompressDirectBin(ZwAppConfigZipFileDistributorBase distributor, Element elm, bool bOverwrite)
        {           
            if (distributor == null) { return; }

            if (elm == null ||
                elm.Attributs == null) {
                throw new InvalidInputPackException("missing menu file directory information");
            }

            string szTrgPathName = distributor.GetEntryNameFromDirInfo(elm); 
            // The source is looked up under TempPath from the recorded target name, and entity
            // references are then turned back into punctuation.
            string szSouPathName = MigrateFileUtility.EntityRefToPunctuaton(GetSourceFileLocation(distributor, szTrgPathName));

            if (!File.Exists(szSouPathName)) {
                throw new FileNotExistsException("EvviBex.DistributLogic", "DecompressDirectBin", szSouPathName);
            }

            String szActTargetName = ReplaceUserPath(distributor.ReplaceRecord, szTrgPathName);

            if (File.Exists(szActTargetName)) {
                if (!bOverwrite) {
                    throw new FileNotOverwirteException(szActTargetName);
                }
            }
            else {
                try {
                    ZwWinBase.FileSystem.Path.CreateDirectory(Path.GetDirectoryName(szActTargetName));
                }
                catch (ZwWinBase.FileSystem.FileSystemException ex) {
                    // A folder-creation failure goes to the distributor's handler, and the copy
                    // below is attempted only if that handler returns.
                    distributor.HandleZwException(ex);
                }
            }
            //Decompress菜单文件(.mnu)到指定目录
            ZwWinBase.FileSystem.File.Copy(szSouPathName, szActTargetName, bOverwrite);
        }
        /// <summary>
        /// 解压Direct方式的文件(DLL/MNU/MNS/MNL)
        /// </summary>
        public static void ConfigSingleDirectBinFiles(ZwAppConfigZipFileDistributorBase distributor,  Element elm, bool bOverwrite)
        {
            // Any exception is routed to HandleSysException, so one bad file does not abort the
            // loop over its siblings in ConfigMuiltyDirectBinFiles unless the handler itself
            // throws.
            try {
                DecompressDirectBin(distributor, elm,bOverwrite);
            }
            catch (Exception ex) {
                distributor.HandleSysException(ex);
            }
        }
        /// <summary>
        /// Distributes every child element of elm as a Direct binary file. The migration method is
        /// read from elm itself, and only Direct or LispCopy is accepted; any other method throws
        /// UnsupportedMigMethodException. An element with no children returns without checking the
        /// method.
        /// </summary>
        public static void ConfigMuiltyDirectBinFiles(ZwAppConfigZipFileDistributorBase distributor, Element elm, bool bOverwrite)
        {
            if (distributor == null) { return; }

            if (elm == null ||
                elm.Attributs == null) {
                throw new InvalidArgException("EvviBex.DistributLogic", "ConfigMuiltyDirectBinFiles", "Element has not attributes");
            }

            Dictionary<string, Element> elmSubs = elm.SubElements;
            if (elmSubs != null && elmSubs.Count > 0) { 
                //获取目录信息
                MigrateMethod mm = distributor.GetMigMethodFromDirInfo(elm);
                if (mm == MigrateMethod.Direct ||
                    mm == MigrateMethod.LispCopy) {
                    foreach (KeyValuePair<string, Element> pr in elmSubs) {
                       ConfigSingleDirectBinFiles(distributor, pr.Value,bOverwrite);
                    }
                    return;
                }
                throw new UnsupportedMigMethodException("unable to distribute the file");
            }
        }
        /// <summary>
        /// 解压UserConfig.xml到指定路径
        /// </summary>
        public static void ConfigSettingProfileStorageDir(ZwAppConfigZipFileDistributorBase distributor, Element elm)
        {
            if (distributor == null) { return; }

            if (elm == null ||
                elm.Attributs == null) {
                throw new InvalidArgException("EvviBex.DistributLogic", "ConfigSettingProfileStorageDir", "null profile storage directory information");
            }
            MigrateMethod mm = distributor.GetMigMethodFromDirInfo(elm);
            if (mm == MigrateMethod.Direct ||
                mm == MigrateMethod.LispCopy) {
                // The target comes from the registry. An existing ProfileStorage value is used as
                // is. When the Config key cannot be opened the first way, a second open is tried
                // and ProfileStorage is written with the default support path plus
                // Profiles\UserConfig.xml. The packed file is then copied over that target, always
                // overwriting.
                string szRegPath = distributor.MigrateContext.ZaldeLixProductSettingUserConfigRegistryEntry(distributor.Version, distributor.Language) + "\\Config";
                Microsoft.Win32.RegistryKey keySys = null;
                try {
                    string szTrgPathName = distributor.GetEntryNameFromDirInfo(elm);
                    // An element with no entry name has nothing to copy, so the method returns
                    // quietly.
                    if (string.IsNullOrEmpty(szTrgPathName)) {
                            return;
                    }
                    // The two OpenRegistry calls pass their boolean flags in opposite orders, and
                    // only the second branch writes a value.
                    keySys = SystemRegistry.OpenRegistry(szRegPath, true, false);

                    string strAbsolutePath = distributor.MigrateContext.SupportPath(distributor.Version, distributor.Language, false) + "\\Profiles\\UserConfig.xml";
                    if (keySys == null) {
                        keySys = SystemRegistry.OpenRegistry(szRegPath, false, true);
                        if (keySys == null) {
                            distributor.MigrateContext.LogMedia.RecordWarning(
                                String.Format("unable to access registry key: \"{0}\"", szRegPath));
                            return;
                        }
                        keySys.SetValue("ProfileStorage", strAbsolutePath, Microsoft.Win32.RegistryValueKind.String);
                    }
                    else {
                        // A null result means the value could not be read, while an empty one
                        // means it is unset. Each case logs its own warning and skips the copy.
                        strAbsolutePath  = MigrateFileUtility.GetAbsolutePathFromRegister(distributor.ZwMigrateContext, szRegPath, "ProfileStorage");
                        if (strAbsolutePath == null) {
                            distributor.MigrateContext.LogMedia.RecordWarning(
                                String.Format("unable to access registry key: \"{0}\"", szRegPath + "\\ProfileStorage"));
                            return;
                        }
                        if (string.IsNullOrEmpty(strAbsolutePath)) {
                            distributor.MigrateContext.LogMedia.RecordWarning(
                                            String.Format("profile storage was not specified"));
                            return;
                        }
                    }  
                    if (string.IsNullOrEmpty(strAbsolutePath)) {
                        distributor.MigrateContext.LogMedia.RecordWarning(
                                            String.Format("unable to distribute profile storage"));
                        return;
                    }

                    // Example: entry "C:/P/UserConfig.xml" with TempPath "T:\tmp\" gives the
                    // source "T:\tmp\C\P\UserConfig.xml", because ConvertEntry drops the drive
                    // colon.
                    string szSrcPathName = distributor.TempPath +  ConvertEntry(szTrgPathName);
                    string szTrgPathName1 = strAbsolutePath;

                    ZwWinBase.FileSystem.File.Copy(szSrcPathName, szTrgPathName1, true);

                }
                catch (Exception ex) {
                    // Registry, lookup and copy errors all go to HandleSysException, after which
                    // the method returns normally.
                    distributor.HandleSysException(ex);
                }
                return;
            }
            // This is reached only for methods other than Direct and LispCopy.
            throw new UnsupportedMigMethodException("unable to distribute profile storage file");
        }

        public static void DeleteTemporaryFiles(ZwAppConfigZipFileDistributorBase distributor)
        {
            if (distributor == null) { return; }

            // Removes the whole extraction folder, so paths later built by GetSourceFileLocation
            // point at files that no longer exist.
            ZwWinBase.FileSystem.Path.DeleteADirectory(distributor.TempPath);
        }

        /// <summary>
        /// Rewrites only a leading match. The first usable pair whose key, with outer backslashes
        /// trimmed, starts path case-insensitively has that prefix replaced by its value, and the
        /// loop stops. Pairs with an empty key or value are skipped. Example: key "C:\Old\" with
        /// value "D:\New" on "c:\old\sub" removes six characters and yields "D:\New\sub". Once a
        /// usable pair is seen, path comes back with its outer backslashes trimmed even when
        /// nothing matched.
        /// </summary>
        public static string ReplacePath(Dictionary<string, string> replaceDic, string path)
        {
            if (replaceDic == null) { return path; }
            if (string.IsNullOrEmpty(path)) { return path; }

            foreach (KeyValuePair<string, string> pair in replaceDic) {
                if(string.IsNullOrEmpty(pair.Key) || string.IsNullOrEmpty(pair.Value)) {
                    continue;
                }
                int i = 0;
                path = path.Trim(new char[] { '\\' });
                string key = pair.Key.Trim(new char[] { '\\' });
                if ((i = path.IndexOf(key, StringComparison.CurrentCultureIgnoreCase)) == 0) {
                    // The removal length is the key's length minus one when the key ends with a
                    // backslash, so it equals the length of the trimmed key that was found.
                    if (pair.Key.LastIndexOf("\\") == (pair.Key.Length - 1)) {
                        path = path.Remove(0, pair.Key.Length - 1);
                    }
                    else {
                        path = path.Remove(0, pair.Key.Length);
                    }
                    path = pair.Value + path;
                    break;
                }
            }

            return path;
        }

        /// <summary>
        /// Moves a file from under originalPath to under replacePath and keeps its relative
        /// subfolders. Example: "C:\A\" with "C:\A\b\c.txt" and "D:\X" gives "D:\X\b\c.txt". When
        /// the file is not under originalPath, only its file name is placed in replacePath. Any
        /// empty argument returns replacePath as given.
        /// </summary>
        public static string ReplacePath(string originalPath, string originalFileName, string replacePath)
        {
            if (string.IsNullOrEmpty(originalPath) ||
                string.IsNullOrEmpty(originalFileName) ||
                string.IsNullOrEmpty(replacePath)) {
                return replacePath;
            }
         
            originalPath = originalPath.Trim(new char[] { '\\' });
            if (originalFileName.IndexOf(originalPath, StringComparison.CurrentCultureIgnoreCase) == 0) {
                string lastFilename = originalFileName.Remove(0, originalPath.Length);
                return replacePath.Trim(new char[] { '\\' }) + lastFilename;
            }

            return ReplacePath(originalFileName, replacePath);
        }
        /// <summary>
        /// x:\a\b\c.txt, y:\d -> y:\d\c.txt
        /// </summary>
        /// <param name="strToReplace"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        public static string ReplacePath(string strToReplace, string replace)
        {
            // An empty replace or strToReplace returns strToReplace unchanged.
            if (string.IsNullOrEmpty(replace)) {
                return strToReplace;
            }
            if (string.IsNullOrEmpty(strToReplace)) {
                return strToReplace;
            }            
            string szLastName = Path.GetFileName(strToReplace);
            // A path ending in a separator has no file name, so the result is null.
            if (string.IsNullOrEmpty(szLastName)) {
                return null;
            }
            return replace.Trim(new char[] { '\\' }) + Path.DirectorySeparatorChar + szLastName;
        }

        /// <summary>
        /// Maps a path recorded on the packing machine to where its copy was extracted under
        /// TempPath. For an entry such as "C:\a\b.mnu" with TempPath "T:\tmp\", three layouts are
        /// tried in order. A "C_" folder gives "T:\tmp\C_\a\b.mnu". Failing that, an existing
        /// "T:\tmp\a\b.mnu", with the drive dropped, is used. Otherwise the result is
        /// "T:\tmp\C\a\b.mnu". An entry without a drive prefix is simply appended to TempPath.
        /// </summary>
        public static string GetSourceFileLocation(ZwAppConfigZipFileDistributorBase distributor, string entry)
        {
            if (distributor == null || string.IsNullOrEmpty(entry)) { return entry; }
            
            // No location can be formed without TempPath, so this throws LogicalException; a null
            // distributor or empty entry has already been passed back unchanged.
            if (string.IsNullOrEmpty(distributor.TempPath)) {
                throw new LogicalException("EvviBex.DistributLogic", "GetSourceFileLocation", "lost of decompress temp path");
            }

            int i = entry.IndexOf(":\\");
            if (i != -1) {
                // This existence check joins TempPath untrimmed, while the returned paths trim it
                // and add one backslash.
                if (Directory.Exists(distributor.TempPath + entry.Substring(0, i) + "_")) {
                    entry = entry.Replace(":\\", "_\\");
                    return distributor.TempPath.Trim(new char[] { '\\' }) + "\\" + entry;
                }

                // Only this candidate is unescaped and checked for existence; the other two
                // results are returned as built.
                string szCmbine = MigrateFileUtility.EntityRefToPunctuaton(
                    distributor.TempPath.Trim(new char[] { '\\' }) + entry.Substring(i + 1));
                if (File.Exists(szCmbine)) {
                    return szCmbine;
                }                
            }
            entry = entry.Replace(":\\", "\\");
            return distributor.TempPath.Trim(new char[] { '\\' }) + Path.DirectorySeparatorChar + entry;
        }

        /// <summary>
        /// Distributes each child of elm to the folder named in its ParentValue attribute.
        /// Afterwards, elm's children are replaced by a semicolon-separated list of the folders
        /// actually used, or full file paths when bIsFileName is set. For each child, the roamable
        /// root is resolved, the path is rewritten through ReplaceRecord, and the folder is
        /// created, falling back once to relocation when creation fails. Files then go to
        /// fileHandler if one is given; otherwise each grandchild value is copied from TempPath.
        /// fileDesc defaults to elm.Name and only labels log messages.
        /// </summary>
        public static void DistributeFiles(ZwAppConfigZipFileDistributorBase distributor, 
            Element elm, 
            string fileDesc, 
            bool bIsFileName, 
            bool bOverwriteWhenDistribute, 
            string relocation, 
            HandlePackedFileDelegate fileHandler)
        {
            if (elm == null || distributor == null) { return; }
            if (string.IsNullOrEmpty(fileDesc)) {
                fileDesc = elm.Name;
            }
            if (string.IsNullOrEmpty(fileDesc)) { return; }

            Dictionary<string, Element> subDic = elm.SubElements;
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> targetChecked = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Element> pair in subDic) {
                Element eachPath = pair.Value;
                // A child without the ParentValue attribute is logged and skipped, and the
                // remaining children still run.
                if (eachPath == null || eachPath.Attributs == null || !eachPath.Attributs.ContainsKey(sSubValueAttName)) {
                    distributor.MigrateContext.LogMedia.RecordError(string.Format("{0} was not found", fileDesc));
                    continue;
                }

                //分发目标路径
                string szValueForFile = ZwXMLWin.Rules.EntityRefToPunctuaton(eachPath.Attributs[sSubValueAttName]);
                if(string.IsNullOrEmpty(szValueForFile)) {
                    continue;
                }
                string szOriVal = szValueForFile;
               
                string szDistributPath = CommonLogic.ReplaceRoamalerRootFolder(distributor.MigrateContext, distributor.Version, distributor.Language, szValueForFile);
                String file = string.Empty;
                // With bIsFileName the value names a file: its folder part is created and
                // distributed to, and the name is appended back later for the result list.
                if (bIsFileName) {
                    string t = szDistributPath;
                    //asd/qwe/123.txt->asd/qwe+123.txt
                    szDistributPath = Path.GetDirectoryName(t);
                    //123.txt
                    file = Path.GetFileName(t);
                }
                               
                if (string.IsNullOrEmpty(szDistributPath)) {
                    distributor.MigrateContext.LogMedia.RecordError(string.Format("{0} was not specified", fileDesc));
                    continue;
                }
                // Only a leading original-machine folder is swapped here; a path that does not
                // start with a recorded key keeps its location.
                szDistributPath = ReplacePath(distributor.ReplaceRecord, szDistributPath);
                szDistributPath = szDistributPath.Trim(new char[] { '\\' });

                //创建目标文件夹：
                //如果创建失败，则替换目标路径
                string szPath = szDistributPath;
                bool bRelocated = false;
                bool bIsFail = false;

                // The loop runs at most twice: once for the rewritten path and, if that fails,
                // once for relocation. A second failure finds szPath already equal to relocation
                // and ends with bIsFail set.
                while (true) {
                    bool haveException = false;
                    try {
                        CommonLogic.CreateDirectory(szPath);
                    }
                    catch (ZwException ex) {
                        haveException = true;
                        distributor.HandleZwException(ex);
                    }
                    catch (Exception) {
                        haveException = true;
                        distributor.MigrateContext.LogMedia.RecordWarning(string.Format("unable to create path: \n\"{0}\"", szPath));
                    }
                    if (!haveException) {
                        break;
                    }
                    //重新定位目标路径
                    if (string.IsNullOrEmpty(relocation)) {
                        distributor.MigrateContext.LogMedia.RecordError(string.Format("unable to distribute path: \n\"{0}\"", szPath));
                        bIsFail = true; 
                        break;
                    }
                    relocation = relocation.Trim(new char[] { '\\' });
                    // relocation is trimmed and lower-cased in place, so a relocated path appears
                    // in lower case in the result list and the logs.
                    relocation = relocation.ToLower(CultureInfo.CurrentUICulture);
                    if (szPath.Equals(relocation, StringComparison.CurrentCultureIgnoreCase)) {
                        distributor.MigrateContext.LogMedia.RecordError(string.Format("unable to distribute path: \n\"{0}\"", szPath));
                        bIsFail = true; 
                        break; 
                    }

                    bRelocated = true;
                    szPath = relocation;
                }

                if (bRelocated && !bIsFail) {
                    distributor.MigrateContext.LogMedia.RecordEvent(string.Format("unable to create directory: \n\"{0}\"\n {1} have been put at: \n\"{2}\"", szDistributPath, fileDesc, szPath));
                }

                //用于生成MigrateControlMgr的安装结果
                if (!bIsFail)
                {
                    string szResultPath;
                    if (bIsFileName)
                    {
                        szResultPath = szPath + Path.DirectorySeparatorChar + file;
                    }
                    else
                    {
                        szResultPath = szPath;
                    }
                    // targetChecked keeps each result path once, compared case-sensitively, so
                    // several children sharing a folder add it to the list a single time.
                    if (!targetChecked.ContainsKey(szResultPath))
                    {
                        sb.Append(szResultPath);
                        sb.Append(';');
                        targetChecked.Add(szResultPath, null);
                    }

                    //分发节点
                    if (fileHandler != null) {
                        // The handler receives the original value and the folder actually used,
                        // and it takes over all copying for this child.
                        fileHandler(eachPath, bIsFileName, szOriVal, szPath);
                    }
                    //分发非节点文件
                    else if (eachPath.SubElements != null) {
                        foreach (KeyValuePair<string, Element> ePair in eachPath.SubElements) {
                            Element eachElem = ePair.Value;
                            if (eachElem == null || string.IsNullOrEmpty(eachElem.Value)) { continue; }

                            //得到目标文件路径
                            string eachDistribFile = bIsFileName ?
                                ReplacePath(eachElem.Value, szPath) :
                                ReplacePath(szOriVal, eachElem.Value, szPath);

                            //得到源文件路径
                            string szSourceLocation = GetSourceFileLocation(distributor, eachElem.Value);

                            //每个解压文件都拷贝一次
                            try {
                                // Copy errors go to HandleSysException file by file, so the
                                // remaining files of this child are still attempted.
                                CommonLogic.CopyFile(szSourceLocation, eachDistribFile, bOverwriteWhenDistribute);
                            }
                            catch (Exception ex) {
                                distributor.HandleSysException(ex);
                            }
                        }
                    }
                }
            }

            // Both branches clear the children. When the list is non-empty, elm's value becomes,
            // for example, "D:\X;D:\Y" once the trailing semicolon is trimmed.
            string s = sb.ToString();
            if (string.IsNullOrEmpty(s))
            {
                elm.RemoveAllSubElement();
            }
            else
            {
                s = s.Trim(new char[] { ';' });
                elm.RemoveAllSubElement();
                elm.Value = s;
            }
        }
    }
}
