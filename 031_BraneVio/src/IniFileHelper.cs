using System;
using System.IO;
using System.Text;

namespace BraneVio
{
    /// <summary>
    /// Reads values from an INI file ([section] lines and key=value lines) as the Windows profile
    /// functions do: section and key names ignore case and surrounding blanks, the first match
    /// wins, and a missing file, section or key gives the default.
    /// </summary>
    public class IniFileHelper
    {
        private readonly string m_filePath;

        public IniFileHelper(string filePath)
        {
            m_filePath = filePath;
        }

        public string Read(string section, string key, string defaultValue)
        {
            if (!File.Exists(m_filePath))
            {
                return defaultValue;
            }
            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(m_filePath, Encoding.Default))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int pos = line.IndexOf('=');
                if (inSection && pos > 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(pos + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
