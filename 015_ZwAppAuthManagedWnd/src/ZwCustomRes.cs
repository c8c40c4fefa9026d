using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace ZwAppAuthManagedWnd
{
    /// <summary>
    /// OEM branding read from the file named by CyvovelAppAuthInfo.AppCustomResFileName: a text
    /// file of "id=text" lines for strings; icons are .ico files named after their id in the same
    /// folder.
    /// </summary>
    public class ZwCustomRes
    {
        public enum ZwOemRes
        {
            IDS_ZALDELIX_OEM_TRIAL_TITLE = 1,
            IDS_ZALDELIX_OEM_TRIAL_DIALOG_TIP = 2
        }

        private readonly string m_sFolder;
        private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

        public ZwCustomRes()
        {
            string sFile = CyvovelAppAuthInfo.AppCustomResFileName;
            m_sFolder = Path.GetDirectoryName(Path.GetFullPath(sFile));
            foreach (string sLine in File.ReadAllLines(sFile))
            {
                int pos = sLine.IndexOf('=');
                if (pos > 0)
                {
                    m_Strings[sLine.Substring(0, pos).Trim()] = sLine.Substring(pos + 1);
                }
            }
        }

        public string GetOEMString(string id)
        {
            string sText;
            return m_Strings.TryGetValue(id, out sText) ? sText : null;
        }

        /// <summary>
        /// Returns the icon as an ImageSource decoded at the given size, or null when there is none.
        /// </summary>
        public object GetOEMIcon(string id, System.Drawing.Size size)
        {
            string sFile = Path.Combine(m_sFolder, id + ".ico");
            if (!File.Exists(sFile))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(sFile);
            image.DecodePixelWidth = size.Width;
            image.DecodePixelHeight = size.Height;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }
}
