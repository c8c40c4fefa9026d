/*
 * Describes one update package: its versions, source and destination, the base versions it applies
 * to, its size and its owning product. UpdateConfig builds these from XML or from registry data.
 * BUpdHost sets the updater's own package apart by its product name. Serialize and Deserialize
 * round-trip an instance through a file in the shared temp folder, copying the values read into
 * the existing object.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;

namespace WelnoRa.Model
{
    [Serializable]
    class UpdateInfo
    {
        /// <summary>
        /// The base-version array is copied into a new array, so later changes to the caller's
        /// array do not reach this object; a null array stays null.
        /// </summary>
        public UpdateInfo
        (
            string sVersion,
            string sDisplayVersion,
            string sContent,
            string sVernum,
            string sName,
            string sSourceUrl,
            string sDestinationPath,
            string[] arrBaseVersionArray,
            string sUpLoadInfoUrl,
            string prdName
        )
        {
            version = sVersion;
            displayVersion = sDisplayVersion;
            content = sContent;
            vernum = sVernum;
            name = sName;
            sourceUrl = sSourceUrl;
            destinationPath = sDestinationPath;
            if (arrBaseVersionArray != null)
            {
                baseVersionArray = new string[arrBaseVersionArray.Length];
                Array.Copy(arrBaseVersionArray, baseVersionArray, (arrBaseVersionArray.Length));
            }
            upLoadInfoUrl = sUpLoadInfoUrl;

            productName = prdName;
        }
        /// <summary>
        /// 拷贝
        /// 用于对象反序列化时设置对象
        /// </summary>
        public void CopyFrom(UpdateInfo updateConfig)
        {
            version = updateConfig.Version;
            content = updateConfig.Content;
            vernum = updateConfig.Vernum;
            name = updateConfig.Name;
            sourceUrl = updateConfig.SourceUrl;
            destinationPath = updateConfig.DestinationPath;
            // A null source array leaves the current array unchanged instead of clearing it.
            if (updateConfig.BaseVersionArray != null)
            {
                baseVersionArray = new string[updateConfig.BaseVersionArray.Length];
                Array.Copy(updateConfig.BaseVersionArray, baseVersionArray, (updateConfig.BaseVersionArray.Length));
            }
            upLoadInfoUrl = updateConfig.UpLoadInfoUrl;
        }

        public string Version { get { return version; } }
        public string DisplayVersion { get { return displayVersion; } }
        /// <summary>
        /// True only when productName is exactly ZWUPDHOST, the name UpdateConfig gives updater
        /// entries.
        /// </summary>
        public bool BUpdHost { get { return productName == updHostName; } }
        public string ProductName { get { return productName; } set { productName = value; } }
        public string Content { get { return content; } }
        public string Vernum { get { return vernum; } }
        public string Name { get { return name; } }
        public string SourceUrl { get { return sourceUrl; } }
        public string UpLoadInfoUrl { get { return upLoadInfoUrl; } }
        public string DestinationPath { get { return destinationPath; } set { destinationPath = value; } }
        public string[] BaseVersionArray { get { return baseVersionArray; } }
        public int PackageSize { get { return packageSize; } set { packageSize = value; } }
        public bool IsDownloaded { get { return isDownloaded; } set { isDownloaded = value; } }
        public void GetPackageSize()
        {
            // Overwrites packageSize with whatever Download.FileSizeM returns for sourceUrl.
            packageSize = Download.FileSizeM(sourceUrl);
        }
        /// <summary>
        /// 对象序列化
        /// </summary>
        public void Serialize()
        {
            string serializeTempath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(serializeTempath))
            {
                Directory.CreateDirectory(serializeTempath);
            }
            // As in UpdateConfig, the file is named after the full type name. All UpdateInfo
            // instances therefore share one snapshot file, and each Serialize overwrites the last.
            string serializeFile = serializeTempath + ToString();

            DataContractSerializer serializer = new DataContractSerializer(typeof(UpdateInfo));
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
                // False only when the folder is missing; a missing file throws from FileMode.Open.
                return false;
            }
            string serializeFile = serializeTempath + ToString();

            DataContractSerializer serializer = new DataContractSerializer(typeof(UpdateInfo));
            using(Stream stream = new FileStream(serializeFile, FileMode.Open))
            {
                CopyFrom((UpdateInfo)serializer.ReadObject(stream));
            }
            return true;
        }

        readonly string updHostName = "ZWUPDHOST";
        string version = "24.0.3.6";
        string displayVersion = "ZALDELIX2026 1.1";
        string content;
        string vernum;
        string name;
        string sourceUrl;
        string upLoadInfoUrl;
        string destinationPath;
        string[] baseVersionArray;

        /// <summary>
        /// Empty by default, so an object is not treated as the updater unless it is given that
        /// product name.
        /// </summary>
        string productName = string.Empty;
        int packageSize = 0;
        bool isDownloaded = false;
    }
}
