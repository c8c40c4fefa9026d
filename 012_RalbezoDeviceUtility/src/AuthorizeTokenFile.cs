/*
 * Wraps a stored token value and secret pair, reading both from a token file when the object is
 * built. Each setter rebuilds the underlying token file object rather than editing it in place.
 * Before rebuilding, it sizes the encryptor from the combined length of the two strings and
 * deletes the file on disk. The private fields mirror the last values set and decide whether a set
 * changes anything, while the getters read from the wrapped object.
 */
using System;
using System.IO;
using ZwRalbezoConfiger;

namespace Ralbezo.DeviceUtility
{
    public class AuthorizeTokenFile
    {
        CloudStorageDeviceAuthorizeTokenFile m_tokenFile;
        /// <summary>
        /// Capacity multiplier per character: a 40-character value with a 32-character secret gives
        /// 40*10 + 32*10 = 720.
        /// </summary>
        const int factor = 10;

        public string fileName;
        string tokenValue;
        string tokenSecret;

        public AuthorizeTokenFile(string filename)
        {
            this.fileName = filename;
            // A missing file gets a default capacity of 1024; an existing one uses its byte
            // length.
            long cap = 1024;
            if (File.Exists(filename))
            {
                FileInfo fi = new FileInfo(filename);
                cap = fi.Length;
            }
            m_tokenFile = new CloudStorageDeviceAuthorizeTokenFile(filename, new SimpleStringEncryptor((int)cap, null));
            this.tokenValue = m_tokenFile.TokenValue;
            this.tokenSecret = m_tokenFile.TokenSecret;
        }

        public string TokenValue
        {
            get { return m_tokenFile.TokenValue; }
            set
            {
                // Repeating the current value, or passing null or empty, leaves the file object
                // and disk untouched.
                if (!string.IsNullOrEmpty(tokenValue) && tokenValue.Equals(value)) return;

                if (string.IsNullOrEmpty(value)) return;

                int cap = value.Length * factor;

                if (m_tokenFile.TokenSecret != null) cap += m_tokenFile.TokenSecret.Length * factor;

                // The file on disk is removed, and the setter calls no write, so only
                // WriteTokenFile here writes it.
                if (File.Exists(fileName))
                    File.Delete(fileName);

                m_tokenFile = new CloudStorageDeviceAuthorizeTokenFile(fileName, new SimpleStringEncryptor(cap, null));
                m_tokenFile.TokenValue = this.tokenValue = value;
                // The secret is carried over from the mirrored field, not read back from the old
                // file object.
                m_tokenFile.TokenSecret = this.tokenSecret;
            }
        }
        public string TokenSecret
        {
            get { return m_tokenFile.TokenSecret; }
            set
            {
                // Mirrors the value setter; the value is carried over from the mirrored field.
                if (!string.IsNullOrEmpty(tokenSecret) && tokenSecret.Equals(value)) return;

                if (string.IsNullOrEmpty(value)) return;

                int cap = value.Length * factor;

                if (m_tokenFile.TokenValue != null) cap += m_tokenFile.TokenValue.Length * factor;

                if (File.Exists(fileName))
                    File.Delete(fileName);

                m_tokenFile = new CloudStorageDeviceAuthorizeTokenFile(fileName, new SimpleStringEncryptor(cap, null));
                m_tokenFile.TokenValue = this.tokenValue;
                m_tokenFile.TokenSecret = this.tokenSecret = value;
            }
        }

        public bool HasToken { get { return m_tokenFile.HasToken; } }

        public void ReleaseToken()
        {
            m_tokenFile.ReleaseToken();
        }

        public void WriteTokenFile()
        {
            m_tokenFile.WriteTokenFile();
        }

        public void Delete()
        {
            m_tokenFile.Delete();
        }

    }
}
