// Stand-in for ZwRalbezoConfiger's token file of a cloud storage device: the token value and secret
// kept in a file, each encoded by a SimpleStringEncryptor. The encoding is Base64 of the UTF-8
// text: it keeps the file's format, and hides nothing.
using System;
using System.IO;
using System.Text;

namespace ZwRalbezoConfiger
{
    public class SimpleStringEncryptor
    {
        private readonly int capacity;

        /// <param name="capacity">initial size of the encoding buffer</param>
        /// <param name="key">key of the encoding; none is used here</param>
        public SimpleStringEncryptor(int capacity, byte[] key)
        {
            this.capacity = capacity;
        }

        public string Encrypt(string text) => new StringBuilder(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)), capacity).ToString();

        public string Decrypt(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    /// <summary>
    /// The file holds two lines, "TokenValue=..." and "TokenSecret=...", each value encoded.
    /// </summary>
    public class CloudStorageDeviceAuthorizeTokenFile
    {
        private readonly string fileName;
        private readonly SimpleStringEncryptor encryptor;

        public CloudStorageDeviceAuthorizeTokenFile(string fileName, SimpleStringEncryptor encryptor)
        {
            this.fileName = fileName;
            this.encryptor = encryptor;
            if (!File.Exists(fileName)) return;
            foreach (string line in File.ReadAllLines(fileName))
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string value = encryptor.Decrypt(line.Substring(eq + 1));
                if (line.StartsWith("TokenValue=")) TokenValue = value;
                else if (line.StartsWith("TokenSecret=")) TokenSecret = value;
            }
        }

        public string TokenValue { get; set; }
        public string TokenSecret { get; set; }
        public bool HasToken => !string.IsNullOrEmpty(TokenValue);

        /// <summary>Forgets the token in memory; the file stays.</summary>
        public void ReleaseToken()
        {
            TokenValue = null;
            TokenSecret = null;
        }

        public void WriteTokenFile()
        {
            File.WriteAllLines(fileName, new[]
            {
                "TokenValue=" + encryptor.Encrypt(TokenValue ?? ""),
                "TokenSecret=" + encryptor.Encrypt(TokenSecret ?? "")
            });
        }

        public void Delete()
        {
            if (File.Exists(fileName)) File.Delete(fileName);
        }
    }
}
