/*
 * Holds the process-wide set of pending update packages, keyed by version, and moves that set
 * between update-description XML files, the registry, a temp-file snapshot and a named mutex.
 * Entries come in two ways. LoadUpdateConfig parses a package's XML, reading either the updater's
 * own node or the product/language node according to LocalConfig. GetInstallInfo reads back the
 * registry values that setAutoInstallReg writes, and those two methods share one
 * semicolon-delimited, index-aligned format. Aggregate properties take version, content and upload
 * URL from the first entry and sum or join the non-updater entries for size and display version.
 * Serialize and Deserialize write and merge the whole object through a temp folder, and
 * SetInstallState holds a named mutex while an install runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Threading;

namespace WelnoRa.Model
{
    /// <summary>
    /// The private constructor and the Lazy field make Instance the only object of this type.
    /// DataContractSerializer honours [Serializable] by writing every instance field, the
    /// dictionary included, so Serialize captures the whole state.
    /// </summary>
    [Serializable]
    class UpdateConfig
    {
        /// <summary>
        /// Lazy builds the object on the first read of Instance, and with its default mode
        /// concurrent first reads still run the factory only once.
        /// </summary>
        private static readonly Lazy<UpdateConfig> lazyInstance = new Lazy<UpdateConfig>(() => new UpdateConfig());
        private UpdateConfig()
        {
        }
        /// <summary>
        /// Removes the first entry whose product is the updater itself. Remove inside the foreach
        /// works only because the break leaves the loop before the enumerator advances; dropping
        /// the break would make the next MoveNext throw InvalidOperationException.
        /// </summary>
        public void removeUpdHost()
        {
            foreach(var item in UpdataInfoDictionary)
            {
                if (item.Value.BUpdHost)
                {
                    UpdataInfoDictionary.Remove(item.Key);
                    break;
                }
            }
        }
        public void removeZALDELIX()
        {
            // Keys are collected first so the dictionary is not changed while it is being
            // enumerated; the break means at most one ZALDELIX entry is removed.
            List<string> removeKeys = new List<string>();
            foreach (var item in UpdataInfoDictionary)
            {
                if (item.Value.ProductName == "ZALDELIX")
                {
                    removeKeys.Add(item.Key);
                    break;
                }
            }
            foreach(var key in removeKeys)
            {
                UpdataInfoDictionary.Remove(key);
            }
        }
        /// <summary>
        /// 复制功能
        /// </summary>
        /// <param name="updateConfig">拷贝对象</param>
        public void CopyFrom(UpdateConfig updateConfig)
        {
            // Merges rather than replaces: entries under the same version key are overwritten and
            // entries present only here remain. The UpdateInfo objects are shared by reference
            // with the source, not cloned.
            foreach (var value in updateConfig.UpdataInfoDictionary)
            {
                UpdataInfoDictionary[value.Key] = value.Value;
            }
            // Only the dictionary and the downloaded counter are taken over; curUpdateIndex keeps
            // its current value.
            packageDownloaded = updateConfig.PackageDownloaded;
        }
        /// <summary>
        /// 静态变量
        /// </summary>
        public static UpdateConfig Instance { get { return lazyInstance.Value; } }
        /// <summary>
        /// 只有第一个值有用，作为安装版本检查的基准，确保几个组件都是来自同一个版本
        /// </summary>
        public string Version { get => UpdataInfoDictionary.FirstOrDefault().Value.Version; }
        public int CurUpdateIndex { get { return curUpdateIndex; } set { curUpdateIndex = value; } }
        /// <summary>
        /// 显示版本号，多个以空格隔开
        /// </summary>
        public string DisplayVersion
        {
            get
            {
                string displayVersion = string.Empty;
                // Collects one display version per product name and skips the updater entry. Two
                // entries of the same product therefore leave only the one enumerated last. The
                // values are joined with a trailing space, so products A ("1.1") and B ("2.0")
                // give "1.1 2.0 ", and an empty dictionary gives an empty string.
                Dictionary<string, string> dicName2DisplayVer = new Dictionary<string, string>();
                foreach (var item in UpdataInfoDictionary)
                {
                    if (item.Value.BUpdHost)
                    {
                        continue;
                    }
                    dicName2DisplayVer[item.Value.ProductName] = item.Value.DisplayVersion;
                }
                foreach (var item in dicName2DisplayVer)
                {
                    displayVersion += item.Value;
                    displayVersion += " ";
                }
                return displayVersion;
            }
        }
        /// <summary>
        /// 描述只存第一个，所有组件的描述都是一样的，所有产品更新描述完全一致，第二不同组件升级可能会叠加进度条，体验也不好
        /// </summary>
        public string Content { get => UpdataInfoDictionary.FirstOrDefault().Value.Content; }
        /// <summary>
        /// 只有第一个值有用，作为安装版本检查的基准，确保几个组件都是来自同一个版本
        /// </summary>
        public string Vernum { get => UpdataInfoDictionary.FirstOrDefault().Value.Vernum; }
        public int PackageSize
        {
            get
            {
                // Sums PackageSize over the non-updater entries only, so the updater's own package
                // never adds to the total shown to the user.
                int packageSize = 0;
                foreach (var item in UpdataInfoDictionary)
                {
                    if (item.Value.BUpdHost)
                    {
                        continue;
                    }
                    packageSize += item.Value.PackageSize;
                }
                return packageSize;
            }
        }
        /// <summary>
        /// 只有第一个值有用，作为安装版本检查的基准，确保几个组件都是来自同一个版本
        /// </summary>
        public string UpLoadInfoUrl { get => UpdataInfoDictionary.FirstOrDefault().Value.UpLoadInfoUrl; }
        /// <summary>
        /// CopyFrom carries this value over, so it survives a Serialize/Deserialize round trip.
        /// </summary>
        public int PackageDownloaded { get { return packageDownloaded; } set { packageDownloaded = value; } }
        /// <summary>
        /// 仅读取更新程序自身pack中的更新信息
        /// </summary>
        public UpdateInfo LoadSelfUpdateInfo(string filePath)
        {
            // Every direct child of the root named ZWUPDHOST (ZWUPDHOST_X64 on x64) is applied in
            // document order, so a later matching node overwrites values from an earlier one. A
            // missing file, an empty document or any exception while loading yields null.
            try
            {
                XmlDocument document = new XmlDocument();
                if (File.Exists(filePath))
                {
                    document.Load(filePath);
                }
                else
                {
                    Logger.Log(filePath + " not exist");
                    return null;
                }
                XmlNode root = document.DocumentElement;
                if (root == null)
                {
                    return null;
                }
                string version = string.Empty;
                string sourceUrl = string.Empty;
                string upLoadInfoUrl = string.Empty;
                string destinationPath = string.Empty;
                string[] baseVersionArray = null;
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name != (LocalConfig.Instance.Platform == "x64" ? "ZWUPDHOST" + ProductX64 : "ZWUPDHOST"))
                    {
                        continue;
                    }
                    XmlAttribute v = node.Attributes["version"];
                    if (v != null)
                    {
                        version = v.Value;
                    }
                    XmlAttribute u = node.Attributes["mspSourceUrl"];
                    if (u != null)
                    {
                        sourceUrl = u.Value;
                    }
                    // SourceUrl is read after mspSourceUrl, so when a node carries both, SourceUrl
                    // wins.
                    XmlAttribute surl = node.Attributes["SourceUrl"];
                    if (surl != null)
                    {
                        sourceUrl = surl.Value;
                    }
                    XmlAttribute b = node.Attributes["baseVersion"];
                    if (b != null)
                    {
                        string baseVers = b.Value;
                        // Example: baseVersion "1.0;1.1" becomes ["1.0", "1.1"]; without the
                        // attribute the array stays null.
                        baseVersionArray = baseVers.Split(';');
                    }
                    XmlAttribute iArg = node.Attributes["upLoadInfoUrl"];
                    if (iArg != null)
                    {
                        upLoadInfoUrl = iArg.Value;
                    }
                }
                // The updater package always lands in ZWUPDHOST.zip in the system temp folder,
                // whatever the source URL's extension.
                destinationPath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), "ZWUPDHOST.zip");
                // Version doubles as display version, and content and vernum stay empty. The
                // product name ZWUPDHOST makes the result's BUpdHost true. If no node matched, an
                // entry with empty strings and a null base-version array is still returned, not
                // null.
                return new UpdateInfo(version, version, string.Empty, string.Empty, "ZWUPDHOST.zip", sourceUrl, destinationPath, baseVersionArray, upLoadInfoUrl, "ZWUPDHOST");
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 读取更新信息
        /// </summary>
        public UpdateInfo LoadUpdateInfo(string filePath)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                if (!File.Exists(filePath))
                {
                    Logger.Log("LoadUpdateInfo file " + filePath + " not exist");
                    return null;
                }
                document.Load(filePath);
                XmlNode root = document.DocumentElement;
                if (root == null)
                {
                    return null;
                }
                string version = string.Empty;
                string displayVersion = string.Empty;
                string content = string.Empty;
                string vernum = string.Empty;
                string sourceUrl = string.Empty;
                string name = string.Empty;
                string destinationPath = string.Empty;
                string[] baseVersionArray = null;
                string upLoadInfoUrl = string.Empty;
                // Module name is the plug-in when one is configured, otherwise the product. It is
                // passed as the entry's product name without the x64 suffix.
                string curModuleName = string.IsNullOrEmpty(LocalConfig.Instance.PlugIn) ? LocalConfig.Instance.Product : LocalConfig.Instance.PlugIn;
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Only the product node named after the module, with _X64 appended on x64, is
                    // considered.
                    if (node.Name != (LocalConfig.Instance.Platform == "x64" ? (string.IsNullOrEmpty(LocalConfig.Instance.PlugIn) ? LocalConfig.Instance.Product : LocalConfig.Instance.PlugIn) + ProductX64 : (string.IsNullOrEmpty(LocalConfig.Instance.PlugIn) ? LocalConfig.Instance.Product : LocalConfig.Instance.PlugIn)))
                    {
                        continue;
                    }
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        // Within that node, only the child named after the configured language
                        // supplies attributes.
                        if (child.Name != LocalConfig.Instance.Language)
                        {
                            continue;
                        }
                        XmlAttribute v = child.Attributes["version"];
                        if (v != null)
                        {
                            version = v.Value;
                        }
                        XmlAttribute dv = child.Attributes["displayVersion"];
                        if (dv != null)
                        {
                            displayVersion = dv.Value;
                        }
                        else
                        {
                            // A missing displayVersion falls back to version, so the version
                            // attribute has to be read before this point.
                            displayVersion = version;
                        }
                        XmlAttribute vn = child.Attributes["vernum"];
                        if (vn != null)
                        {
                            vernum = vn.Value;
                        }
                        XmlAttribute u = child.Attributes["mspSourceUrl"];
                        if (u != null)
                        {
                            sourceUrl = u.Value;
                        }
                        XmlAttribute surl = child.Attributes["SourceUrl"];
                        if (surl != null)
                        {
                            sourceUrl = surl.Value;
                        }
                        XmlAttribute c = child.Attributes["content"];
                        if (c != null)
                        {
                            content = c.Value;
                        }
                        XmlAttribute b = child.Attributes["baseVersion"];
                        if (b != null)
                        {
                            string baseVers = b.Value;
                            baseVersionArray = baseVers.Split(';');
                        }
                        XmlAttribute iArg = child.Attributes["upLoadInfoUrl"];
                        if (iArg != null)
                        {
                            upLoadInfoUrl = iArg.Value;
                        }
                        // The two breaks stop at the first matching language child and at the
                        // first matching product node. This happens even if that node had no child
                        // for the language, and later duplicates are ignored.
                        break;
                    }
                    break;
                }
                // The extension is the text after the last dot of the source URL: a URL ending in
                // pkg.msp gives msp. With no source URL the suffix is empty and the file name ends
                // in a dot.
                var urlSplit = sourceUrl.Split('.');
                string urlSuffix = urlSplit[urlSplit.Length - 1];
                // Both product and plug-in go into the name. Example: Product A, PlugIn B, Year Y,
                // Language en, vernum 7 and extension zip give A_BY_en_7.zip; with no plug-in the
                // name is A_Y_en_7.zip.
                name = LocalConfig.Instance.Product + "_" + LocalConfig.Instance.PlugIn + LocalConfig.Instance.Year + "_" + LocalConfig.Instance.Language + "_" + vernum + "." + urlSuffix;
                if (LocalConfig.Instance.Platform == "x64")
                {
                    // On x64 the suffix goes after the language, for example A_BY_en_X64_7.zip.
                    name = LocalConfig.Instance.Product + "_" + LocalConfig.Instance.PlugIn + LocalConfig.Instance.Year + "_" + LocalConfig.Instance.Language + ProductX64 + "_" + vernum + "." + urlSuffix;
                }
                destinationPath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), name);
                return new UpdateInfo(version, displayVersion, content, vernum, name, sourceUrl, destinationPath, baseVersionArray, upLoadInfoUrl, curModuleName);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 加载更新程序与产品pack中的版本信息
        /// </summary>
        /// <param name="filePath">*.pack路径</param>
        /// <param name="updateInfoDict">更新信息列表</param>
        public bool LoadUpdateConfig(string filePath, Dictionary<string, UpdateInfo> updateInfoDict)
        {
            // The reader is chosen only by LocalConfig.IsUpdHostInfo, not by what the file
            // contains; a null result from either reader returns false.
            UpdateInfo updateInfo = LocalConfig.Instance.IsUpdHostInfo ? LoadSelfUpdateInfo(filePath) : LoadUpdateInfo(filePath);
            if (updateInfo == null)
            {
                return false;
            }
            // Entries are keyed by version, so a second package with the same version replaces the
            // first. The caller's dictionary is filled, not UpdataInfoDictionary.
            updateInfoDict[updateInfo.Version] = updateInfo;
            return true;
        }
        /// <summary>
        /// 对象序列化
        /// </summary>
        public void Serialize()
        {
            // The snapshot folder is the ZALDELIXSerializeTemp subfolder of the system temp path
            // and is created on demand; UpdateInfo writes to the same folder.
            string serializeTempath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(serializeTempath))
            {
                Directory.CreateDirectory(serializeTempath);
            }
            // This class does not override ToString, so the name is the full type name and fixed.
            // FileMode.Create makes each call overwrite the same file.
            string serializeFile = serializeTempath + ToString();

            DataContractSerializer serializer = new DataContractSerializer(typeof(UpdateConfig));
            using (Stream stream = new FileStream(serializeFile, FileMode.Create))
            {
                serializer.WriteObject(stream, this);
            }
        }
        /// <summary>
        /// 对象反序列化
        /// </summary>
        public bool Deserialize()
        {
            string serializeTempath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(serializeTempath))
            {
                // Returns false only when the folder is missing. A missing file inside it makes
                // FileMode.Open throw FileNotFoundException to the caller.
                return false;
            }
            string serializeFile = serializeTempath + ToString();

            DataContractSerializer serializer = new DataContractSerializer(typeof(UpdateConfig));
            using (Stream stream = new FileStream(serializeFile, FileMode.Open))
            {
                // The read object is merged into this instance through CopyFrom, so the singleton
                // keeps its identity and code holding Instance sees the restored entries.
                CopyFrom((UpdateConfig)serializer.ReadObject(stream));
            }
            return true;
        }
        /// <summary>
        /// 写命名互斥体,用于不同进程中表示正在安装
        /// </summary>
        public void SetInstallState(bool bInstalling)
        {
            try
            {//创建一个Mutex实例
                // Calling with true while a mutex is already held does nothing. The new Mutex asks
                // for initial ownership under a fixed name, and the static field keeps it alive
                // for the whole install.
                if (bInstalling)
                {
                    if (installingMutex == null)
                    {
                        installingMutex = new Mutex(true, InstallingMutexName);
                    }
                }
                else
                {
                    if (installingMutex != null)
                    {
                        // Release, dispose and clear run in this order so a later true call
                        // creates a fresh mutex. ReleaseMutex throws unless the calling thread
                        // owns the mutex, and any exception here is only logged.
                        installingMutex.ReleaseMutex();
                        installingMutex.Dispose();
                        installingMutex = null;
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Log(err.ToString());
            }
        }
        /// <summary>
        /// 读注册表，获取更新信息，执行更新
        /// </summary>
        public bool GetInstallInfo()
        {
            // Reads back the record setAutoInstallReg writes under HKCU and merges it into
            // UpdataInfoDictionary. It returns false if the key is missing, a required value is
            // empty, or the per-entry lists differ in length.
            string subKey = LocalConfig.Instance.ProductRegistryRootKey + "\\" + "Settings" + "\\" + "UserConfig" + "\\" + "OnlineUpdate";
            RegistryKey updateInstallNode = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (updateInstallNode == null)
            {
                return false;
            }
            string baseVersion = string.Empty;
            string newVersion = string.Empty;
            string displayVersion = string.Empty;
            string exeFileName = string.Empty;
            string hashKey = string.Empty;
            string downloadPath = string.Empty;
            string packageSize = string.Empty;
            string productName = string.Empty;
            baseVersion = (string)updateInstallNode.GetValue("baseVersion");
            newVersion = (string)updateInstallNode.GetValue("newVersion");
            displayVersion = (string)updateInstallNode.GetValue("displayVersion");
            exeFileName = (string)updateInstallNode.GetValue("exeFileName");
            hashKey = (string)updateInstallNode.GetValue("hashKey");
            downloadPath = (string)updateInstallNode.GetValue("downloadPath");
            packageSize = (string)updateInstallNode.GetValue("packageSize");
            productName = (string)updateInstallNode.GetValue("productName");
            if (string.IsNullOrEmpty(baseVersion) || string.IsNullOrEmpty(newVersion) || string.IsNullOrEmpty(displayVersion) ||
                string.IsNullOrEmpty(exeFileName) || string.IsNullOrEmpty(hashKey))
                { return false; }
            if(string.IsNullOrEmpty(downloadPath))
            {
                return false;
            }
            // Each list is semicolon-terminated, and RemoveEmptyEntries drops the empty piece
            // after the last semicolon, so "1.2;1.3;" gives two versions.
            string[] exeFileNames = exeFileName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] newVersions = newVersion.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] displayVersions = displayVersion.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] hashKeys = hashKey.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] packageSizes = packageSize.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] productNames = productName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // baseVersion holds one brace group per entry, because one entry can have several base
            // versions. The lazy pattern captures each group's inside: "{1.0;1.1;}{1.2;}" yields
            // "1.0;1.1;" and "1.2;", which are split again below.
            var baseVersions = Regex.Matches(baseVersion, "{(.*?)}").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            int curUpdateNum = exeFileNames.Count();
            // All lists are matched by index, so their counts must agree; one mismatch rejects the
            // whole registry record.
            if (curUpdateNum != newVersions.Count() || 
                curUpdateNum != displayVersions.Count() || 
                curUpdateNum != hashKeys.Count() || 
                curUpdateNum != baseVersions.Count() ||
                curUpdateNum != packageSizes.Count() ||
                curUpdateNum != productNames.Count()
                )
            {
                return false;//有时候此函数会进到这里，说明注册表设置工具执行时写得不匹配的
            }
            for (int i = 0; i < curUpdateNum; i++)
            {
                string newVersion_ = newVersions[i];
                string displayVersion_ = displayVersions[i];
                string baseVersions_ = baseVersions[i];
                var baseVersions_temp = baseVersions_.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                string exeFileName_ = exeFileNames[i];
                int packageSize_ = Convert.ToInt32(packageSizes[i]);
                string productName_ = productNames[i];
                // Plain concatenation, so downloadPath must already end in a separator. Content,
                // vernum, file name, source URL and upload URL are not in the registry and come
                // back null.
                string destinationPath = downloadPath + exeFileName_;
                UpdateInfo updateInfo = new UpdateInfo(newVersion_, displayVersion_, null, null, null, null, destinationPath, baseVersions_temp, null, productName_);
                // The updater entry points instead at downloadPath, then a ZWUPDHOST folder, then
                // ZWUPDHOST.exe, built from its product name.
                if(updateInfo.BUpdHost)
                {
                    updateInfo.DestinationPath = Path.Combine(downloadPath, productName_, productName_ + ".exe");
                }
                updateInfo.PackageSize = packageSize_;
                // Entries are keyed by new version and merged into the existing dictionary, so
                // entries loaded earlier under other versions remain.
                UpdataInfoDictionary[newVersion_] = updateInfo;
            }
            return true;
        }
        /// <summary>
        /// 获取文件的 SHA256 哈希值。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        /// <returns>文件的 SHA256 哈希值字符串表示。</returns>
        private static string GetFileSHA256(string filePath)
        {
            // Hashes the whole file and formats it as lowercase hex with no separators:
            // BitConverter gives "0A-FF", which becomes "0aff".
            using (SHA256 sha256 = SHA256.Create())
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] hashBytes = sha256.ComputeHash(stream);
                    return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
                }
            }
        }
        /// <summary>
        /// 获取文件的 SHA1 哈希值。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        /// <returns>文件的 SHA1 哈希值字符串表示。</returns>
        private static string GetFileSH1(string filePath)
        {
            // Same formatting as GetFileSHA256 but with SHA-1. This is the form setAutoInstallReg
            // stores in hashKey, so anything compared with hashKey has to be lowercase SHA-1 hex.
            using (SHA1 sha1 = SHA1.Create())
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] hashBytes = sha1.ComputeHash(stream);
                    return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
                }
            }
        }
        /// <summary>
        /// 写注册表，写安装信息，等待更新
        /// </summary>
        public void setAutoInstallReg()
        {
            // Writes the pending-install record that GetInstallInfo reads back. Because the values
            // are blanked first, an exception partway through leaves empty values, which
            // GetInstallInfo rejects, rather than a stale record.
            string subKey = LocalConfig.Instance.ProductRegistryRootKey + "\\" + "Settings" + "\\" + "UserConfig" + "\\" + "OnlineUpdate";
            RegistryKey updateInstallNode = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (updateInstallNode == null)
            {
                updateInstallNode = Registry.CurrentUser.CreateSubKey(subKey);
            }
            updateInstallNode.SetValue("baseVersion", "");
            updateInstallNode.SetValue("newVersion", "");
            updateInstallNode.SetValue("displayVersion", "");
            updateInstallNode.SetValue("exeFileName", "");
            updateInstallNode.SetValue("hashKey", "");
            updateInstallNode.SetValue("packageSize", "");
            updateInstallNode.SetValue("productName", "");
            // This reads the singleton's dictionary, which is this object whenever the method is
            // called on Instance.
            Dictionary<string, UpdateInfo> curUpdataInfo = Instance.UpdataInfoDictionary;
            string baseVersion = string.Empty;
            string newVersion = string.Empty;
            string displayVersion = string.Empty;
            string exeFileName = string.Empty;
            string hashKey = string.Empty;
            string packageSize = string.Empty;
            string productName = string.Empty;
            // One pass builds every list in the same enumeration order, which keeps index i of
            // each list on the same entry. Example: entries 1.2 (bases 1.0, 1.1) and 1.3 (base
            // 1.2) give newVersion "1.2;1.3;" and baseVersion "{1.0;1.1;}{1.2;}".
            foreach (var info in curUpdataInfo)
            {
                string[] baseVersions_temp = info.Value.BaseVersionArray;
                baseVersion += "{";
                foreach (var baseVersions in baseVersions_temp)
                {
                    baseVersion += baseVersions + ";";
                }
                baseVersion += "}";
                string newVersion_ = info.Value.Version;
                newVersion += newVersion_ + ";";
                string displayVersion_ = info.Value.DisplayVersion;
                displayVersion += displayVersion_ + ";";
                string exeFileName_ = info.Value.Name;
                exeFileName += exeFileName_ + ";";
                string destinationPath = info.Value.DestinationPath;
                // Hashes the file already at DestinationPath, so every package must be downloaded
                // before this call or File.OpenRead throws.
                hashKey += GetFileSH1(destinationPath) + ";";
                int packageSize_ = info.Value.PackageSize;
                packageSize += packageSize_.ToString() + ";";
                string productName_ = info.Value.ProductName;
                productName += productName_ + ";";
            }
            updateInstallNode.SetValue("baseVersion", baseVersion);
            updateInstallNode.SetValue("newVersion", newVersion);
            updateInstallNode.SetValue("displayVersion", displayVersion);
            updateInstallNode.SetValue("exeFileName", exeFileName);
            updateInstallNode.SetValue("hashKey", hashKey);
            updateInstallNode.SetValue("packageSize", packageSize);
            updateInstallNode.SetValue("productName", productName);
        }
        /// <summary>
        /// 更新完复位
        /// </summary>
        public void clearAutoInstallReg()
        {
            // Blanking baseVersion and the other lists makes GetInstallInfo return false
            // afterwards, and SetInstallState(false) releases the installing mutex.
            string subKey = LocalConfig.Instance.ProductRegistryRootKey + "\\" + "Settings" + "\\" + "UserConfig" + "\\" + "OnlineUpdate";
            RegistryKey updateInstallNode = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (updateInstallNode == null)
            {
                updateInstallNode = Registry.CurrentUser.CreateSubKey(subKey);
            }
            updateInstallNode.SetValue("baseVersion", "");
            updateInstallNode.SetValue("newVersion", "");
            updateInstallNode.SetValue("exeFileName", "");
            updateInstallNode.SetValue("hashKey", "");
            updateInstallNode.SetValue("packageSize", "");
            SetInstallState(false);
        }
        /// <summary>
        /// Suffix appended to XML node names and package file names on an x64 platform.
        /// </summary>
        public readonly string ProductX64 = "_X64";
        /// <summary>
        /// Keyed by package version and filled by GetInstallInfo, CopyFrom and direct callers. The
        /// aggregate properties and setAutoInstallReg read it in enumeration order, so the first
        /// entry enumerated supplies Version, Content, Vernum and UpLoadInfoUrl.
        /// </summary>
        public Dictionary<string, UpdateInfo> UpdataInfoDictionary = new Dictionary<string, UpdateInfo>();
        private int curUpdateIndex = 0;
        private int packageDownloaded = 0;
        string InstallingMutexName = "ZWUpdHostInstalling";
        /// <summary>
        /// Static, so it is left out of serialization and lives as long as the process.
        /// </summary>
        private static Mutex installingMutex = null;
    }
}
