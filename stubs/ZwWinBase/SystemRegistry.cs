// Stand-in for the product's ZwWinBase library: registry keys by full path ("HKEY_CURRENT_USER\Software\..."), file helpers that throw ZwBase exceptions, and %NAME% placeholders.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace ZwWinBase
{
    public static class SystemRegistry
    {
        /// <summary>Opens a key by its full path; null when it is missing and create is false.</summary>
        public static RegistryKey OpenRegistry(string path, bool readOnly, bool create)
        {
            if (string.IsNullOrEmpty(path)) return null;
            int i = path.IndexOf('\\');
            string hive = i < 0 ? path : path.Substring(0, i);
            string sub = i < 0 ? "" : path.Substring(i + 1).Trim('\\');
            RegistryKey root = Hive(hive);
            if (root == null) return null;
            if (sub.Length == 0) return root;
            RegistryKey key = root.OpenSubKey(sub, !readOnly);
            if (key == null && create) key = root.CreateSubKey(sub);
            return key;
        }

        public static void SetValue(RegistryKey key, string name, object value, RegistryValueKind kind)
        {
            key.SetValue(name, value, kind);
        }

        private static RegistryKey Hive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT": case "HKCR": return Registry.ClassesRoot;
                case "HKEY_USERS": return Registry.Users;
                default: return null;
            }
        }
    }

    /// <summary>Replaces %NAME% placeholders by the folders given for them.</summary>
    public class ZwEnvironmentVarHandle
    {
        private readonly Dictionary<string, string> m_vars;

        public ZwEnvironmentVarHandle(Dictionary<string, string> vars)
        {
            m_vars = vars ?? new Dictionary<string, string>();
        }

        public string Replace(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            foreach (var kv in m_vars)
            {
                string token = "%" + kv.Key.Trim('%') + "%";
                int i;
                while ((i = text.IndexOf(token, StringComparison.OrdinalIgnoreCase)) >= 0)
                    text = text.Remove(i, token.Length).Insert(i, kv.Value ?? "");
            }
            return text;
        }
    }
}

namespace ZwWinBase.FileSystem
{
    public class FileSystemException : ZwBase.ZwException
    {
        public FileSystemException(string cls, string func, string desc)
            : base(cls, func, desc, ZwBase.FaultLevel.fatal) { }
    }

    public static class Path
    {
        public static void CreateDirectory(string path)
        {
            try { System.IO.Directory.CreateDirectory(path); }
            catch (Exception e) { throw new FileSystemException("ZwWinBase.FileSystem.Path", "CreateDirectory", e.Message); }
        }

        public static void DeleteADirectory(string path)
        {
            if (System.IO.Directory.Exists(path)) System.IO.Directory.Delete(path, true);
        }
    }

    public static class File
    {
        public static void Copy(string source, string dest, bool overwrite)
        {
            try { System.IO.File.Copy(source, dest, overwrite); }
            catch (Exception e) { throw new FileSystemException("ZwWinBase.FileSystem.File", "Copy", e.Message); }
        }
    }
}
