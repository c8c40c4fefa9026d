using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DetailClass
{
    /// <summary>
    /// Reads and writes the INI files (GBK) section by section. Section and key names match
    /// without regard to case, as in the Windows profile functions; the order of sections and
    /// keys is kept.
    /// </summary>
    public static class FileOpr
    {
        private static readonly Encoding Gbk = Encoding.GetEncoding("GBK");

        private class Section
        {
            public string Name;
            public List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();
            public int Find(string key)
            {
                return Items.FindIndex(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase));
            }
        }

        private static List<Section> Load(string file)
        {
            List<Section> sections = new List<Section>();
            if (!File.Exists(file))
            {
                return sections;
            }
            Section cur = null;
            foreach (string raw in File.ReadAllLines(file, Gbk))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    cur = new Section { Name = line.Substring(1, line.Length - 2).Trim() };
                    sections.Add(cur);
                }
                else if (cur != null && line.Contains("=") && !line.StartsWith(";"))
                {
                    int eq = line.IndexOf('=');
                    string key = line.Substring(0, eq).Trim();
                    if (cur.Find(key) < 0)
                    {
                        cur.Items.Add(new KeyValuePair<string, string>(key, line.Substring(eq + 1).Trim()));
                    }
                }
            }
            return sections;
        }

        private static void Save(string file, List<Section> sections)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Section s in sections)
            {
                sb.Append("[").Append(s.Name).Append("]\r\n");
                foreach (KeyValuePair<string, string> kv in s.Items)
                {
                    sb.Append(kv.Key).Append("=").Append(kv.Value).Append("\r\n");
                }
            }
            File.WriteAllText(file, sb.ToString(), Gbk);
        }

        private static Section Get(List<Section> sections, string section, bool create)
        {
            Section s = sections.Find(x => string.Equals(x.Name, section, StringComparison.OrdinalIgnoreCase));
            if (s == null && create)
            {
                s = new Section { Name = section };
                sections.Add(s);
            }
            return s;
        }

        /// <summary>All keys and values of a section, in file order; empty when there is none.</summary>
        public static Dictionary<string, string> ReadAllItems(string file, string section)
        {
            Dictionary<string, string> items = new Dictionary<string, string>();
            Section s = Get(Load(file), section, false);
            if (s != null)
            {
                foreach (KeyValuePair<string, string> kv in s.Items)
                {
                    items[kv.Key] = kv.Value;
                }
            }
            return items;
        }

        public static string ReadItemValue(string file, string section, string key, string def)
        {
            Section s = Get(Load(file), section, false);
            int i = s == null ? -1 : s.Find(key);
            return i < 0 ? def : s.Items[i].Value;
        }

        /// <summary>Sets a key, adding the section and the key at their ends when missing.</summary>
        public static void WriteValue(string file, string section, string key, string val)
        {
            List<Section> sections = Load(file);
            Section s = Get(sections, section, true);
            int i = s.Find(key);
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(key, val);
            if (i < 0)
            {
                s.Items.Add(kv);
            }
            else
            {
                s.Items[i] = kv;
            }
            Save(file, sections);
        }

        public static void DeleteSection(string file, string section)
        {
            List<Section> sections = Load(file);
            if (sections.RemoveAll(x => string.Equals(x.Name, section, StringComparison.OrdinalIgnoreCase)) > 0)
            {
                Save(file, sections);
            }
        }

        public static void DeleteKey(string file, string section, string key)
        {
            List<Section> sections = Load(file);
            Section s = Get(sections, section, false);
            int i = s == null ? -1 : s.Find(key);
            if (i >= 0)
            {
                s.Items.RemoveAt(i);
                Save(file, sections);
            }
        }

        /// <summary>Writes every key of section from into section to.</summary>
        public static void CopySection(string file, string from, string to)
        {
            foreach (KeyValuePair<string, string> kv in ReadAllItems(file, from))
            {
                WriteValue(file, to, kv.Key, kv.Value);
            }
        }

        /// <summary>Writes the value of fromKey under toKey in the same section.</summary>
        public static void CopyItem(string file, string section, string fromKey, string toKey)
        {
            string val = ReadItemValue(file, section, fromKey, null);
            if (val != null)
            {
                WriteValue(file, section, toKey, val);
            }
        }
    }
}
