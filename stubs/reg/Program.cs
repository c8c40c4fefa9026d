// Stand-in for Windows' reg.exe (stubs/bin/reg.exe runs this build): "reg EXPORT KEY FILE [/y] [/reg:64|/reg:32]" writes a key with its
// subkeys and values to a .reg file, and "reg IMPORT FILE [/reg:64|/reg:32]" writes one back, both
// on Mono's emulated registry (which has a single view, so /reg: is taken and ignored); "reg DELETE KEY /f"
// removes a key with its subkeys.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

static class Reg
{
    [DllImport("libc")]
    static extern void _exit(int status);

    // Mono's emulated registry writes a key to disk when it is closed, else later from a timer or a finalizer that
    // its shutdown runs under a lock of its own; every key is closed here, so the process ends at once, without that shutdown.
    static int Main(string[] args)
    {
        int code;
        try { code = Run(args); }
        catch (Exception e) { Console.Error.WriteLine("ERROR: " + e.Message); code = 1; }
        Console.Out.Flush();
        Console.Error.Flush();
        _exit(code);
        return code;
    }

    static readonly string[][] Roots = {
        new[] { "HKEY_CURRENT_USER", "HKCU" }, new[] { "HKEY_LOCAL_MACHINE", "HKLM" }, new[] { "HKEY_CLASSES_ROOT", "HKCR" },
        new[] { "HKEY_USERS", "HKU" }, new[] { "HKEY_CURRENT_CONFIG", "HKCC" } };

    static RegistryKey Root(string name)
    {
        switch (Roots.First(r => r.Contains(name.ToUpper()))[0])
        {
            case "HKEY_CURRENT_USER": return Registry.CurrentUser;
            case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
            case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
            case "HKEY_USERS": return Registry.Users;
            default: return Registry.CurrentConfig;
        }
    }

    static string Hex(byte[] bytes) => string.Join(",", bytes.Select(b => b.ToString("x2")));

    /// <summary>
    /// Each value is written on one line however long it is. reg.exe wraps long hex data onto lines
    /// ending in a backslash, which Import below also reads.
    /// </summary>
    static void Write(RegistryKey key, string fullName, StringBuilder text)
    {
        text.Append("\r\n[" + fullName + "]\r\n");
        foreach (string name in key.GetValueNames())
        {
            string left = name == "" ? "@" : "\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            switch (key.GetValueKind(name))
            {
                case RegistryValueKind.DWord: text.Append(left + "=dword:" + ((int)value).ToString("x8") + "\r\n"); break;
                case RegistryValueKind.QWord: text.Append(left + "=hex(b):" + Hex(System.BitConverter.GetBytes((long)value)) + "\r\n"); break;
                case RegistryValueKind.Binary: text.Append(left + "=hex:" + Hex((byte[])value) + "\r\n"); break;
                case RegistryValueKind.MultiString: text.Append(left + "=hex(7):" + Hex(Encoding.Unicode.GetBytes(string.Join("\0", (string[])value) + "\0\0")) + "\r\n"); break;
                case RegistryValueKind.ExpandString: text.Append(left + "=hex(2):" + Hex(Encoding.Unicode.GetBytes(value + "\0")) + "\r\n"); break;
                default: text.Append(left + "=\"" + value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"\r\n"); break;
            }
        }
        foreach (string sub in key.GetSubKeyNames())
            using (RegistryKey child = key.OpenSubKey(sub))
                Write(child, fullName + "\\" + sub, text);
    }

    /// <summary>
    /// FILE is overwritten whether or not /y was given. reg.exe asks before replacing an existing
    /// file unless /y is there.
    /// </summary>
    public static int Export(string keyPath, string file)
    {
        int slash = keyPath.IndexOf('\\');
        string rootName = slash < 0 ? keyPath : keyPath.Substring(0, slash);
        using (RegistryKey key = slash < 0 ? Root(rootName) : Root(rootName).OpenSubKey(keyPath.Substring(slash + 1)))
        {
            if (key == null)
            {
                System.Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
                return 1;
            }
            var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
            Write(key, Roots.First(r => r.Contains(rootName.ToUpper()))[0] + (slash < 0 ? "" : keyPath.Substring(slash)), text);
            File.WriteAllText(file, text + "\r\n", Encoding.Unicode);
        }
        System.Console.WriteLine("The operation completed successfully.");
        return 0;
    }

    static byte[] Bytes(string hex) => hex.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(h => System.Convert.ToByte(h.Trim(), 16)).ToArray();

    static string Unquote(string s) => s.Substring(1, s.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");

    public static int Run(string[] args)
    {
        var words = args.Where(a => !(a.ToLower() == "/y" || a.ToLower().StartsWith("/reg:"))).ToArray();
        string verb = words.Length > 0 ? words[0].ToUpper() : "";
        if (verb == "EXPORT" && words.Length >= 3) return Export(words[1], words[2]);
        if (verb == "IMPORT" && words.Length >= 2) return Import(words[1]);
        if (verb == "DELETE" && words.Length >= 2) return Delete(words[1]);
        System.Console.Error.WriteLine("ERROR: Invalid syntax.");
        return 1;
    }

    /// <summary>"reg DELETE KEY /f": removes the key with its subkeys.</summary>
    public static int Delete(string keyPath)
    {
        int slash = keyPath.IndexOf('\\');
        RegistryKey root = Root(slash < 0 ? keyPath : keyPath.Substring(0, slash));
        string sub = slash < 0 ? "" : keyPath.Substring(slash + 1);
        using (RegistryKey key = sub.Length == 0 ? null : root.OpenSubKey(sub))
            if (key == null)
            {
                System.Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
                return 1;
            }
        // The key is deleted without a question whether /f is given or not. reg.exe asks for
        // confirmation unless /f is there.
        root.DeleteSubKeyTree(sub);
        System.Console.WriteLine("The operation completed successfully.");
        return 0;
    }

    public static int Import(string file)
    {
        if (!File.Exists(file)) { System.Console.Error.WriteLine("ERROR: Error opening the file."); return 1; }
        RegistryKey key = null;
        // Lines ending in a backslash go on in the next line.
        string text = File.ReadAllText(file).Replace("\\\r\n", "").Replace("\\\n", "");
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.StartsWith("[-"))
            {
                string path = line.Substring(2, line.Length - 3);
                int slash = path.IndexOf('\\');
                key?.Close();
                key = null;
                Root(path.Substring(0, slash)).DeleteSubKeyTree(path.Substring(slash + 1), false);
            }
            else if (line.StartsWith("["))
            {
                string path = line.Substring(1, line.Length - 2);
                int slash = path.IndexOf('\\');
                key?.Close();
                key = Root(path.Substring(0, slash)).CreateSubKey(path.Substring(slash + 1));
            }
            else if (key != null && (line.StartsWith("\"") || line.StartsWith("@=")))
            {
                int eq = line.StartsWith("@") ? 1 : line.IndexOf("\"=", 1) + 1;
                string name = line.StartsWith("@") ? "" : Unquote(line.Substring(0, eq));
                string data = line.Substring(eq + 1);
                if (data == "-") key.DeleteValue(name, false);
                else if (data.StartsWith("\"")) key.SetValue(name, Unquote(data), RegistryValueKind.String);
                else if (data.StartsWith("dword:")) key.SetValue(name, System.Convert.ToInt32(data.Substring(6), 16), RegistryValueKind.DWord);
                else if (data.StartsWith("hex(b):")) key.SetValue(name, System.BitConverter.ToInt64(Bytes(data.Substring(7)), 0), RegistryValueKind.QWord);
                else if (data.StartsWith("hex(7):")) key.SetValue(name, Encoding.Unicode.GetString(Bytes(data.Substring(7))).TrimEnd('\0').Split('\0'), RegistryValueKind.MultiString);
                else if (data.StartsWith("hex(2):")) key.SetValue(name, Encoding.Unicode.GetString(Bytes(data.Substring(7))).TrimEnd('\0'), RegistryValueKind.ExpandString);
                else if (data.StartsWith("hex:")) key.SetValue(name, Bytes(data.Substring(4)), RegistryValueKind.Binary);
            }
        }
        // Closing writes the key to disk, so that the caller reads it.
        key?.Close();
        System.Console.WriteLine("The operation completed successfully.");
        return 0;
    }
}
