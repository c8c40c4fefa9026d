/*
 * Holds one record of update statistics and converts it to and from a flat JSON string, and to and
 * from AES-encrypted Base64 text. ToJson and FromJson are paired: the parser only understands the
 * flat, string-valued form that ToJson emits. Encrypt and Decrypt wrap that string for storage,
 * which is how UploadInfoOperator keeps it in the registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace WelnoRa.Model
{
    internal class UploadInfo
    {
        public DateTime date { get; set; }
        public string yearVersion { get; set; }
        public string baseVersion { get; set; }
        public string targetVersion { get; set; }
        public string languageVersion { get; set; }
        public string updatePackageSize { get; set; }
        public string ToJson()
        {
            StringBuilder json = new StringBuilder();
            json.Append("{");
            // The time part uses hyphens, so the date holds no colon that FromJson would split on.
            json.Append("\"Date\":\"" + date.ToString("yyyy-MM-dd HH-mm-ss") + "\",");
            json.Append("\"YearVersion\":\"" + yearVersion + "\",");
            // Values must not contain quotes, commas or colons: they are inserted unescaped and
            // FromJson splits on those characters.
            json.Append("\"BaseVersion\":\"" + baseVersion + "\",");
            json.Append("\"TargetVersion\":\"" + targetVersion + "\",");
            json.Append("\"LanguageVersion\":\"" + languageVersion + "\",");
            json.Append("\"UpdatePackageSize\":\"" + updatePackageSize + "\"");
            json.Append("}");            
            return json.ToString();
        }
        public static UploadInfo FromJson(string json)
        {
            UploadInfo info = new UploadInfo();
            // A split-based reader, not a full JSON parser: it trims the braces, splits pairs on
            // commas, then splits each pair on colons. Example: {"YearVersion":"X"} yields key
            // YearVersion and value X.
            string[] kvPairs = json.Trim('{', '}').Split(',');
            foreach (string kv in kvPairs)
            {
                string[] keyValue = kv.Split(':');
                string key = keyValue[0].Trim('"');
                // Only the second colon-separated piece is taken, so a value with a colon is cut
                // there, and a pair with no colon throws IndexOutOfRangeException.
                string value = keyValue[1].Trim('"');
                // Unknown keys are ignored, and keys that are absent leave their property null.
                switch (key)
                {
                    case "Date":
                        try
                        {
                            // 指定日期字符串的格式
                            string format = "yyyy-MM-dd HH-mm-ss";
                            // 使用 ParseExact 方法转换日期字符串
                            info.date = DateTime.ParseExact(value, format, null);
                        }
                        catch(System.FormatException)
                        {
                            // On a bad date the failure goes to the console and date keeps the
                            // default DateTime value.
                            Console.WriteLine("使用 ParseExact 方法转换失败");
                        }
                        break;
                    case "YearVersion":
                        info.yearVersion = value;
                        break;
                    case "BaseVersion":
                        info.baseVersion = value;
                        break;
                    case "TargetVersion":
                        info.targetVersion = value;
                        break;
                    case "LanguageVersion":
                        info.languageVersion = value;
                        break;
                    case "UpdatePackageSize":
                        info.updatePackageSize = value;
                        break;
                }
            }
            return info;
        }
        // 加密方法
        public static string Encrypt(string plainText, string key, string iv)
        {
            byte[] encryptedBytes;
            using (Aes aesAlg = Aes.Create())
            {
                // Key and IV are the UTF-8 bytes of the strings, so their byte lengths must suit
                // AES or the setters throw. Aes.Create defaults to CBC with PKCS7 padding, which
                // Decrypt relies on.
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = Encoding.UTF8.GetBytes(iv);

                // 创建加密器
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                // 创建流
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // ToArray runs after the StreamWriter is disposed, which also closes the
                        // CryptoStream and writes the final padded block; reading earlier would
                        // miss it. MemoryStream.ToArray still works on a closed stream.
                        encryptedBytes = msEncrypt.ToArray();
                    }
                }
            }
            return Convert.ToBase64String(encryptedBytes);
        }

        // 解密方法
        public static string Decrypt(string cipherText, string key, string iv)
        {
            // 检查输入是否为 null 或空字符串
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText), "密文不能为空");
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key), "密钥不能为空");
            if (string.IsNullOrEmpty(iv))
                throw new ArgumentNullException(nameof(iv), "初始化向量不能为空");

            // 确保 key 和 iv 长度正确
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // Length is counted in UTF-8 bytes, not characters: 16 ASCII characters select AES-128
            // and 32 select AES-256, while one non-ASCII character takes several bytes.
            if (keyBytes.Length != 16 && keyBytes.Length != 24 && keyBytes.Length != 32)
                throw new ArgumentException("密钥长度必须为16、24或32字节", nameof(key));

            byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
            if (ivBytes.Length != 16)
                throw new ArgumentException("初始化向量长度必须为16字节", nameof(iv));

            // 尝试解码 Base64 字符串
            byte[] cipherBytes;
            try
            {
                // Bad Base64 is rethrown as a FormatException carrying the original one as its
                // inner exception.
                cipherBytes = Convert.FromBase64String(cipherText);
            }
            catch (FormatException ex)
            {
                throw new FormatException("密文不是有效的Base64字符串", ex);
            }

            string plainText = null;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;

                try
                {
                    // 创建解密器
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                    // 创建流
                    using (MemoryStream msDecrypt = new MemoryStream(cipherBytes))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // StreamReader decodes UTF-8 by default, matching the writer in
                                // Encrypt. A wrong key or IV usually surfaces as a padding
                                // CryptographicException, which is rethrown with a message.
                                plainText = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                catch (CryptographicException ex)
                {
                    throw new CryptographicException("解密过程中发生错误，可能是密钥、IV或数据错误", ex);
                }
            }

            return plainText;
        }
    }
}
