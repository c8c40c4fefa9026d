/*
 * Keeps the single decoded UploadInfo read from the upLoadInfo registry value under the product's
 * OnlineUpdate key in HKCU. The constructor loads it once. SetUpLoadInfo replaces both the stored
 * encrypted text and the object in memory. Stored or supplied text that fails to decrypt or parse
 * is replaced by an empty value and a null object.
 */
using System;
using Microsoft.Win32;

namespace WelnoRa.Model
{
    class UploadInfoOperator
    {
        private static readonly Lazy<UploadInfoOperator> lazyInstance = new Lazy<UploadInfoOperator>(() => new UploadInfoOperator());
        UploadInfo upLoadInfo;
        public UploadInfo UpLoadInfo { get { return upLoadInfo; } }

        public static UploadInfoOperator  Instance { get { return lazyInstance.Value; } }

        private UploadInfoOperator()
        {
            LoadSettingRegreditCfg();
        }
        /// <summary>
        /// Set only when the product's root key exists; SetUpLoadInfo reopens this path later.
        /// </summary>
        private string subKey = string.Empty;
        public void LoadSettingRegreditCfg()
        {
            // Without the product's root key nothing is created and upLoadInfo stays null.
            RegistryKey productRegistry = Registry.CurrentUser.OpenSubKey(LocalConfig.Instance.ProductRegistryRootKey);
            if (productRegistry == null)
            {
                return;
            }            
            subKey = LocalConfig.Instance.ProductRegistryRootKey + "\\" + "Settings" + "\\" + "UserConfig" + "\\" + "OnlineUpdate";
            RegistryKey node = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (node == null)
            {
                // A fresh key starts with an empty value, which means no record.
                node = Registry.CurrentUser.CreateSubKey(subKey);
                node.SetValue("upLoadInfo", string.Empty);
            }
            string strUpLoadInfoEncode = (string)node.GetValue("upLoadInfo");
            if (strUpLoadInfoEncode == null)
            {
                // A key that exists without the value gets an empty one, so the steps below always
                // have a string.
                node.SetValue("upLoadInfo", string.Empty);
                strUpLoadInfoEncode = (string)node.GetValue("upLoadInfo");
            }
            if (strUpLoadInfoEncode != string.Empty)
            {
                string key = "KEY_PLACEHOLDER_";
                string iv = "UPLOADUPDATEINFO";
                try
                {
                    // Any failure here, whether bad Base64, wrong key length, bad padding or a
                    // malformed pair, clears the stored value so later loads do not retry the same
                    // text.
                    string strUpLoadInfo = UploadInfo.Decrypt(strUpLoadInfoEncode, key, iv);
                    upLoadInfo = UploadInfo.FromJson(strUpLoadInfo);
                }
                catch
                {
                    node.SetValue("upLoadInfo", string.Empty);
                    upLoadInfo = null;
                }
            }
            // Closes the key on every path that reaches here; the early return above never opened
            // one.
            node.Close();
        }

        public void SetUpLoadInfo(string strUpLoadInfoEncode)
        {
            // Only text that decrypts and parses is stored, and empty input clears the record.
            // When the key cannot be opened nothing changes, including upLoadInfo.
            RegistryKey node = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (node == null)
            {
                return;
            }
          
            if (strUpLoadInfoEncode == string.Empty)
            {
                upLoadInfo = null;
                node.SetValue("upLoadInfo", string.Empty);
            }
            else
            {
                string key = "KEY_PLACEHOLDER_";
                string iv = "UPLOADUPDATEINFO";
                try
                {
                    string strUpLoadInfo = UploadInfo.Decrypt(strUpLoadInfoEncode, key, iv);
                    upLoadInfo = UploadInfo.FromJson(strUpLoadInfo);
                    node.SetValue("upLoadInfo", strUpLoadInfoEncode);
                }
                catch
                {
                    upLoadInfo = null;
                    node.SetValue("upLoadInfo", string.Empty);
                }
            }
            node.Close();
        }
    }
}
