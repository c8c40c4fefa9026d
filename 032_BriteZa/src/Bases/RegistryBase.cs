/*
 * Wraps Windows registry access in static helpers that open one of five root hives by short name,
 * in a 64-bit or 32-bit view, and then test, read, write or delete a key or value at a backslash
 * path. The read, test and write methods each use a single view chosen from their is64Bit flag.
 * The three delete overloads walk a list of views and default to All, so copies in both views are
 * removed. Export and import start the system reg.exe, found by RegExePath, instead of using the
 * registry API, and judge success by its exit code. The methods that touch the registry or reg.exe
 * catch their exceptions and report failure through false, null, an empty list or nothing at all.
 * CompressGuid, GetParentKey and GetCurrentUserSid are string helpers that build names and paths
 * for the other methods.
 */
using System;
using System.Security.Principal;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BriteZa.Bases
{
    /// <summary>
    /// All members are static. Each method that opens keys through the API repeats the same switch.
    /// That switch upper-cases the root and accepts only HKLM, HKCU, HKCR, HKU and HKCC, so "hklm"
    /// works. "HKEY_LOCAL_MACHINE" throws, and the method turns that into its failure result.
    /// </summary>
    internal class RegistryBase
    {

        /// <summary>
        /// Checks if the registry key has no subkeys and no values.
        /// Returns true if the key does not exist as well.
        /// </summary>
        public static bool IsEmptyRegKey(string root, string path, bool is64Bit = true)
        {
            // The view is 64-bit only when both the OS and is64Bit say so, so on a 32-bit OS
            // is64Bit=true falls back to Registry32.
            try
            {
                // Determine the registry view based on the OS bitness and input.
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit)
                    ? RegistryView.Registry64
                    : RegistryView.Registry32;

                // Open the base registry key based on the root name.
                RegistryKey baseKey;
                string entryKey = root.ToUpper();
                switch (entryKey)
                {
                    case "HKLM":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        // An unknown root throws inside the try, so this method returns false for
                        // it, while a missing key returns true.
                        throw new ArgumentException("Invalid root key.");
                }

                // Open the subkey; if it does not exist, consider it empty.
                using (RegistryKey subKey = baseKey.OpenSubKey(path))
                {
                    // A missing key counts as empty here, the same as a key that exists with
                    // nothing in it.
                    if (subKey == null)
                    {
                        return true;
                    }

                    // Both counts must be zero. A key with no subkeys but one value, even only a
                    // set default value, is not empty.
                    return subKey.SubKeyCount == 0 && subKey.ValueCount == 0;
                }
            }
            catch
            {
                // Failures such as denied read access report false, so the key is then treated as
                // not empty.
                return false;
            }
        }


        /// <summary>
        /// Retrieves the list of subkey names for the specified registry key.
        /// Returns an empty list if the key does not exist or an error occurs.
        /// </summary>
        public static List<string> GetRegSubKeysByPath(string root, string path, bool is64Bit = true)
        {
            // The list is created before the try, so the missing-key path and the catch both hand
            // back a list rather than null.
            List<string> subKeyNames = new List<string>();
            try
            {
                // Determine the registry view based on the OS bitness.
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit)
                    ? RegistryView.Registry64
                    : RegistryView.Registry32;

                // Open the base registry key based on the root name.
                RegistryKey baseKey;
                string entryKey = root.ToUpper();
                switch (entryKey)
                {
                    case "HKLM":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }

                // Open the specified subkey.
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // Only the names of the immediate children are returned, not full paths. A
                        // key whose child B has its own child C gives B but not C.
                        subKeyNames = key.GetSubKeyNames().ToList();
                    }
                }
                return subKeyNames;
            }
            catch
            {
                // Errors, including an unknown root, return the empty list, so callers cannot tell
                // a failure from a key with no children.
                return subKeyNames;
            }
        }


        /// <summary>
        /// Retrieves the value from the specified registry path.
        /// Returns null if the key/value does not exist or an error occurs.
        /// </summary>
        public static string GetRegByPath(string root, string path, string name, bool is64Bit = true)
        {
            try
            {
                // Determine the registry view based on OS bitness and input.
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit)
                    ? RegistryView.Registry64
                    : RegistryView.Registry32;

                // Open the base registry key based on the root name.
                RegistryKey baseKey;
                string entryKey = root.ToUpper();
                switch (entryKey)
                {
                    case "HKLM":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }

                // Open the subkey; if it doesn't exist, return null.
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    // A null result can mean a missing key, a missing value or an error. The data
                    // becomes text through ToString, so a REG_DWORD of 42 reads as "42".
                    // REG_BINARY and REG_MULTI_SZ data read as type names such as System.Byte[]. A
                    // null or empty name reads the key's default value.
                    if (key == null)
                    {
                        return null;
                    }
                    // Return the string value of the specified registry entry.
                    return key.GetValue(name)?.ToString();
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Recursively deletes the specified registry path, including all subkeys and values.
        /// </summary>
        public static void DeleteRegByPath(string root, string path, List<RegistryView> regViews = null)
        {
            // The try wraps the whole loop. A failure in one view, such as an unknown root or
            // denied write access, ends the call, and the later views are not visited.
            try
            {
                // With no list given, both views are processed, 64-bit first.
                regViews ??= All;

                // Each pass opens its own base key because the view is fixed when the base key is
                // opened. Opening the subkey with write access also serves as the existence check,
                // and it throws into the catch when the process may read the key but not change
                // it.
                foreach (var regView in regViews)
                {
                    // 0. 创建对应架构的根注册表句柄
                    RegistryKey baseKey;
                    string entryKey = root.ToUpper();
                    switch (entryKey)
                    {
                        case "HKLM":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }

                    // 1.基础操作要求调用API后获取一次当次操作环境的注册表句柄
                    using (RegistryKey key = baseKey.OpenSubKey(path, true))
                    {
                        // 1.1.跳过不存在的注册表项
                        if (key == null)
                        {
                            // When both views reach the same physical key, the first pass deletes
                            // it and the second pass finds nothing and skips. DeleteSubKeyTree is
                            // given throwOnMissingSubKey false and removes the key with all its
                            // values and descendants.
                            continue;
                        }

                        // 1.2.使用调用API获取到的注册表句柄进行递归删除当前注册表项
                        baseKey.DeleteSubKeyTree(path, false);
                    }

                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Deletes a specific value from the registry at the given path.
        /// </summary>
        public static void DeleteRegByPath(string root, string path, string name, List<RegistryView> regViews = null)
        {
            try
            {
                // Views work as in the tree overload: All by default, and any exception stops the
                // remaining views.
                regViews ??= All;

                // In each view the value is deleted only after GetValue finds it. DeleteValue
                // without a throw flag raises an exception for a missing name, and the catch would
                // then skip the views that remain.
                foreach (var regView in regViews)
                {
                    // 1. 创建对应架构的根注册表句柄
                    RegistryKey baseKey;
                    string entryKey = root.ToUpper();
                    switch (entryKey)
                    {
                        case "HKLM":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }

                    // 2.基础操作要求调用API后获取一次当次操作环境的注册表句柄
                    using (RegistryKey key = baseKey.OpenSubKey(path, true))
                    {
                        // 2.1.跳过不存在的注册表项
                        if (key is null)
                        {
                            continue;
                        }
                        // 2.2.使用调用API获取到的注册表句柄检查注册表值是否存在并删除

                        if (key.GetValue(name) != null)
                            key.DeleteValue(name);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Deletes all values in the registry at the specified path that match the provided regex patterns.
        /// </summary>
        public static void DeleteRegByPath(string root, string path, string nameRegexPattern, string valueRegexPattern,
            List<RegistryView> regViews = null)
        {
            // With neither pattern there is nothing to match, so the call returns before opening
            // anything. An empty pattern counts as absent, so only the other pattern is applied.
            if (string.IsNullOrEmpty(nameRegexPattern) && string.IsNullOrEmpty(valueRegexPattern))
            {
                return;
            }

            // An invalid pattern makes Regex.IsMatch throw into the catch, which ends the call
            // after any values already deleted.
            try
            {
                // Views default to All, as in the other delete overloads.
                regViews ??= All;

                foreach (var regView in regViews)
                {
                    // 1. 创建对应架构的根注册表句柄
                    RegistryKey baseKey;
                    string entryKey = root.ToUpper();
                    switch (entryKey)
                    {
                        case "HKLM":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }

                    // 2.基础操作要求调用API后获取一次当次操作环境的注册表句柄
                    using (RegistryKey key = baseKey.OpenSubKey(path, true))
                    {
                        // 2.1.跳过不存在的注册表项
                        if (key is null)
                        {
                            continue;
                        }

                        // 2.2通过API获取到的注册表句柄获取当前注册表节点下所有Name枚举，并进行正则匹配
                        foreach (var name in key.GetValueNames())
                        {
                            // 使用Regex检查当前Value名是否符合正则
                            if (!string.IsNullOrEmpty(nameRegexPattern) && Regex.IsMatch(name, nameRegexPattern))
                            {
                                // The name pattern is tested first and wins, so a value whose name
                                // matches is deleted without its data being read. IsMatch is
                                // unanchored and case-sensitive, so pattern "tmp" matches the name
                                // "old_tmp_1" but not "TMP". GetValueNames returns an array, so
                                // deleting inside the loop does not disturb the iteration.
                                key.DeleteValue(name);
                            }
                            // 使用Regex检查当前Value值是否符合正则
                            else if (!string.IsNullOrEmpty(valueRegexPattern) && key.GetValue(name) != null)
                            {
                                // Only data that comes back as System.String is tested against the
                                // value pattern, which means REG_SZ and REG_EXPAND_SZ, the latter
                                // already expanded by GetValue. DWORD, QWORD and binary values are
                                // never deleted by it. Example: the pattern "^C:" deletes a REG_SZ
                                // holding C:\App\run.exe but leaves a DWORD of 1.
                                if (key.GetValue(name).GetType().Name == "String" &&
                                    Regex.IsMatch(key.GetValue(name).ToString(), valueRegexPattern))
                                {
                                    key.DeleteValue(name);
                                }
                                else if (key.GetValue(name).GetType().Name == "String[]")
                                {
                                    // REG_MULTI_SZ values are left in place, and the value pattern
                                    // is not applied to their entries.
                                    continue;
                                }
                            }
                        }

                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Sets a value in the registry at the specified path.
        /// </summary>
        public static void SetRegByPath(string root, string path, string name, string value,
            RegistryValueKind type, bool is64Bit = true, bool overWrite = false)
        {
            // The outcome depends on what already exists. A missing key is created with the value,
            // and a missing value is added. An existing value is replaced only when overWrite is
            // true; otherwise the call changes nothing.
            try
            {
                // 0.尝试通过is64Bit的值确定进程架构，进而创建64、32位检测选项
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit)
                    ? RegistryView.Registry64
                    : RegistryView.Registry32;
                // 1. 创建对应架构的根注册表句柄
                RegistryKey baseKey;
                string entryKey = root.ToUpper();
                switch (entryKey)
                {
                    case "HKLM":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }

                // 2.1.获取给定path的注册表节点（可写操作实例）
                using (RegistryKey key = baseKey.OpenSubKey(path, true))
                {
                    // 2.1.1.下面是为了处理复杂情况，如果没有path及name都不存在的情况则创建
                    if (key == null)
                    {
                        // CreateSubKey creates every missing level of the path, so "SOFTWARE\A\B"
                        // works even when A is absent. The value is written regardless of
                        // overWrite because the key is new.
                        using (RegistryKey creatKey = baseKey.CreateSubKey(path))
                        {
                            creatKey.SetValue(name, value, type);
                        }
                        // 2.1.3 终止后续流程
                        return;
                    }
                    // 2.1.2.依据有没有要写入的KEY节点存在进行判断，如果没有就直接创建新节点，并写入注册表
                    if (key.GetValue(name) == null)
                    {
                        // GetValue returning null is taken to mean the value does not exist yet.
                        key.SetValue(name, value, type);
                    }
                    // 2.1.3.如果存在且允许覆盖则直接覆盖写入注册表
                    else if (overWrite)
                    {
                        // The string goes to SetValue with the requested kind, which converts it
                        // for numeric kinds such as DWord. A failed conversion lands in the catch,
                        // and nothing is written.
                        key.SetValue(name, value, type);
                    }
                }
            }
            catch {

            }
        }


        /// <summary>
        /// Gets the parent key path from a full registry path.
        /// Returns null if there is no parent (e.g., already at root).
        /// </summary>
        public static string GetParentKey(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            // Example: "SOFTWARE\Vendor\App" gives "SOFTWARE\Vendor". A single segment like
            // "SOFTWARE" has no backslash, so the index is -1 and the result is null.
            int lastSlashIndex = path.LastIndexOf('\\');
            // Index 0 means a leading backslash with nothing before it, as in "\SOFTWARE", which
            // also has no parent. A trailing backslash, as in "A\B\", gives "A\B".
            if (lastSlashIndex <= 0)
                return null;
            return path.Substring(0, lastSlashIndex);
        }


        /// <summary>
        /// 将带花括号的标准 GUID 压缩为 32 位无分隔符格式（用于安装包注册表标识）。
        /// <para><b>操作流程：</b></para>
        /// <list type="number">
        ///   <item><description>去掉首尾的花括号。</description></item>
        ///   <item><description>按固定的索引序列对 Data1–Data3 逆序，对 Data4 每个字节交换高低半字节。</description></item>
        ///   <item><description>移除连字符，得到 32 位十六进制字符串。</description></item>
        /// </list>
        /// <para>输入为 null 或空字符串时返回空字符串。</para>
        /// </summary>
        /// <param name="standardGuid">带花括号的标准 GUID 字符串</param>
        /// <returns>压缩后的 32 位十六进制字符串（无分隔符）</returns>
        public static string CompressGuid(string standardGuid)
        {
            // Null and empty inputs return "" before the brace strip, which would throw on a
            // string shorter than two characters.
            if (standardGuid == null || standardGuid == "")
            {
                return "";
            }

            // The input must be the 38-character braced form. Stripping the first and last
            // characters leaves 36 characters with hyphens at indexes 8, 13, 18 and 23, which the
            // table never reads. A shorter string makes the loop throw, and nothing here catches
            // it.
            standardGuid = standardGuid.Substring(1, standardGuid.Length - 2);
            char[] dataArray = new char[32];
            // Example: "{12345678-ABCD-EF01-2345-6789ABCDEF01}" becomes
            // "87654321DCBA10FE32547698BADCFE10". The first three groups are reversed character by
            // character, and each character pair in the last two groups is swapped. Letter case is
            // kept as given.
            int[] m = {
                    7, 6, 5, 4, 3, 2, 1, 0,   // Data1 逆序
                    12, 11, 10, 9,            // Data2 逆序
                    17, 16, 15, 14,           // Data3 逆序
                    20, 19, 22, 21,           // Data4[0..1] 交换
                    25, 24, 27, 26, 29, 28, 31, 30, 33, 32, 35, 34  // Data4[2..7] 交换
        };
            // The table has exactly 32 entries, one for each output character, so dataArray is
            // filled completely.
            for (int i = 0; i < m.Length; ++i)
            {
                dataArray[i] = standardGuid[m[i]];
            }
            return new string(dataArray);
        }


        /// <summary>
        /// Retrieves the SID (Security Identifier) of the current user.
        /// </summary>
        public static string GetCurrentUserSid()
        {
            // 获取当前用户的 WindowsIdentity
            var userIdentity = WindowsIdentity.GetCurrent();
            if (userIdentity == null) return null;
            SecurityIdentifier sid;
            // Mono has no Windows SIDs (User is not implemented there): no SID, as without an identity.
            try { sid = userIdentity.User; }
            catch (NotImplementedException) { return null; }
            // Value is the textual S-1-... form of the SID, the same form HKU uses for its
            // per-user subkey names.
            return sid?.Value;
        }


        /// <summary>
        /// Checks if a registry key exists at the specified path.
        /// </summary>
        public static bool ExistRegKey(string root, string path, bool is64Bit = true)
        {
            // A null root or path returns false before any registry access.
            if (root is null)
            {
                return false;
            }
            if (path is null)
            {
                return false;
            }

            // Unlike the other single-view methods, the view here follows is64Bit alone, without
            // checking the OS bitness.
            try
            {
                // 0.尝试通过is64Bit的值确定进程架构，进而创建64、32位检测选项
                RegistryView regView = is64Bit ? RegistryView.Registry64 : RegistryView.Registry32;
                // 1. 创建对应架构的根注册表句柄
                RegistryKey baseKey;
                string entryKey = root.ToUpper();
                switch (entryKey)
                {
                    case "HKLM":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }

                // 2.1.获取给定path的注册表节点尝试打开以验证存在（只读操作实例）
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    // 2.1.1.当前path的注册表节点不存在返回false
                    if (key == null)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                // Errors, including an unknown root or denied read access, also report false, so
                // false can mean absent or unreadable.
                return false;
            }
        }


        /// <summary>
        /// The system's reg.exe. Mono has no system folder (SystemDirectory is empty), so there it
        /// is looked up on PATH.
        /// </summary>
        private static string RegExePath()
        {
            // On Windows the path is built in the system folder without checking the file, because
            // callers test File.Exists themselves.
            if (Environment.SystemDirectory.Length > 0)
            {
                return Path.Combine(Environment.SystemDirectory, "reg.exe");
            }
            // Otherwise the first PATH folder holding reg.exe wins. If none does, the bare name is
            // returned, and the callers' File.Exists resolves it against the current directory.
            return (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator).Select(dir => Path.Combine(dir, "reg.exe")).FirstOrDefault(File.Exists) ?? "reg.exe";
        }

        /// <summary>
        /// Exports the specified registry key to a .reg file.
        /// </summary>
        public static bool ExportRegKey(string root, string path, string exportFilePath, bool is64Bit = true)
        {
            try
            {
                // 1.获取Windows默认的reg.exe的完整路径
                string regExe = RegExePath();
                // A missing reg.exe gives false before any folder is created or any process is
                // run.
                if (!File.Exists(regExe))
                {
                    return false;
                }

                // 2.检测exportFilePath所在文件夹如果没有就创建
                if (!Directory.Exists(Path.GetDirectoryName(exportFilePath)))
                {
                    // Creating the folder lets the export target a path that did not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(exportFilePath));
                }

                // 3.直接通过Process.Start执行reg.exe命令进行注册表文件导出
                using (Process regProcess = new Process())
                {
                    regProcess.StartInfo.FileName = regExe;
                    // 导出需然不需要关闭shell但是需要无界面先对导不导致阻塞进程，卡死程序
                    regProcess.StartInfo.UseShellExecute = false;
                    regProcess.StartInfo.CreateNoWindow = true;
                    // Example: root "HKLM", path "SOFTWARE\Vendor", file "C:\out\v.reg" and
                    // is64Bit true give EXPORT "HKLM\SOFTWARE\Vendor" "C:\out\v.reg" /y /reg:64.
                    // The /y switch overwrites an existing file without prompting. The root is
                    // passed unchecked, so long names like HKEY_CURRENT_USER also reach reg.exe.
                    regProcess.StartInfo.Arguments = $"EXPORT \"{root}\\{path}\" \"{exportFilePath}\" /y {(is64Bit ? "/reg:64" : "/reg:32")}";
                    // WaitForExit blocks the calling thread until reg.exe ends, with no timeout.
                    regProcess.Start();
                    // 等待导出的进程结束，后续流程需要检测文件是否生成了
                    regProcess.WaitForExit();
                    // 4.检测 reg.exe 的退出码是否为0（正常）
                    if (regProcess.ExitCode != 0)
                    {
                        // Any non-zero exit code is reported as false. Whether the file was
                        // written is not checked here.
                        return false;
                    }

                    // 默认真不用在这里检测文件，放在上层调用该函数的外部去检测
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Imports a .reg file into the Windows registry.
        /// </summary>
        public static bool ImportRegFile(string importFilePath, bool is64Bit = true)
        {
            try
            {
                // 1.检测importFilePath是否存在
                if (!File.Exists(importFilePath))
                {
                    // The .reg file must exist before reg.exe is looked up or started.
                    return false;
                }

                // 2.获取Windows默认的reg.exe的完整路径
                string regExe = RegExePath();
                if (!File.Exists(regExe))
                {
                    return false;
                }

                // 3.直接通过Process.Start执行reg.exe命令进行注册表文件导入
                using (Process regProcess = new Process())
                {
                    regProcess.StartInfo.FileName = regExe;
                    // 不需要ShellExecute但是需要隐藏界面，避免导入时卡死的情况
                    regProcess.StartInfo.UseShellExecute = false;
                    regProcess.StartInfo.CreateNoWindow = true;
                    // Example: "C:\in\v.reg" with is64Bit false gives IMPORT "C:\in\v.reg"
                    // /reg:32, so the keys in the file go to the 32-bit view.
                    regProcess.StartInfo.Arguments = $"IMPORT \"{importFilePath}\" {(is64Bit ? "/reg:64" : "/reg:32")}";
                    regProcess.Start();
                    // 等待导入的进程结束
                    regProcess.WaitForExit();
                    // 4.检测 reg.exe 的退出码是否为0（正常）
                    if (regProcess.ExitCode != 0)
                    {
                        // Only the exit code decides the result; reg.exe output is neither
                        // redirected nor read.
                        return false;
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }


        // 支持多架构的注册表注册遍历列表已知32位和64位软件
        public static readonly List<RegistryView> All = new List<RegistryView>
        {
            RegistryView.Registry64,
            RegistryView.Registry32
        };

        /// <summary>
        /// Passing x64 or Win32 to a delete overload limits it to one view, while passing null uses
        /// All, which visits 64-bit before 32-bit.
        /// </summary>
        public static readonly List<RegistryView> x64 = new List<RegistryView> { RegistryView.Registry64 };

        /// <summary>
        /// On a 32-bit OS a Registry64 request opens the 32-bit view, so All visits the same
        /// registry twice there, and the second pass finds deleted keys already gone.
        /// </summary>
        public static readonly List<RegistryView> Win32 = new List<RegistryView> { RegistryView.Registry32 };

    }
}
