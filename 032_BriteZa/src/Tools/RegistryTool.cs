/*
 * Reads, writes and deletes Windows registry keys and values, naming the hive by abbreviation
 * (HKLM, HKCU, HKCR, HKU, HKCC). The read and set methods pick one registry view from is64Bit and
 * the operating system's bitness, while the delete methods loop over a list of views that defaults
 * to both. Every method except the helpers swallows exceptions and returns a fallback or nothing,
 * so callers cannot tell a failure from a missing key. Small helpers also return a parent path, a
 * reordered GUID and the current user's SID.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace BriteZa.Tools
{
    internal class RegistryTool
    {
        /// <summary>
        /// View lists for the delete methods; All visits the 64-bit view and then the 32-bit view.
        /// </summary>
        public static readonly List<RegistryView> All = new List<RegistryView> { RegistryView.Registry64, RegistryView.Registry32 };
        public static readonly List<RegistryView> x64 = new List<RegistryView> { RegistryView.Registry64 };
        public static readonly List<RegistryView> Win32 = new List<RegistryView> { RegistryView.Registry32 };
        /// <summary>
        /// 检查注册表项是否为空
        /// </summary>
        public bool IsEmptyRegKey(string root, string path, bool is64Bit = true)
        {
            try
            {
                // The 64-bit view is used only when the OS is 64-bit and the caller asks for it;
                // otherwise the 32-bit view is read.
                var regView = (Environment.Is64BitOperatingSystem && is64Bit) ? RegistryView.Registry64 : RegistryView.Registry32;
                RegistryKey registryKey;
                switch (root.ToUpper())
                {
                    case "HKLM":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }
                // Opened read-only, so a check needs only read access.
                using(RegistryKey key = registryKey.OpenSubKey(path))
                {
                    if (key == null)
                    {
                        return true;
                    }
                    else
                    {
                        return key.SubKeyCount == 0 && key.ValueCount == 0;
                    }
                }
            }
            catch 
            {
                return false;
            }
        }
        /// <summary>
        /// 通过某父路径获得下一级子项名称
        /// </summary>
        public List<string> GetRegSubKeysByPath(string root, string path, bool is64Bit = true)
        {
            List<string> result = new List<string>();
            try
            {
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit) ? RegistryView.Registry64 : RegistryView.Registry32;
                RegistryKey regKey;
                switch (root.ToUpper())
                {
                    case "HKLM":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }
                using (var key = regKey.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        result = key.GetSubKeyNames().ToList();
                    }
                }
                return result;
            }
            catch {
                return result;
            }
        }
        /// <summary>
        /// 获取某注册表路径的值
        /// </summary>
        public string GetRegByPath(string root, string path, string name, bool is64Bit = true)
        {
            try
            {
                RegistryView regView = (Environment.Is64BitOperatingSystem && is64Bit) ? RegistryView.Registry64 : RegistryView.Registry32;
                RegistryKey regKey;
                switch (root.ToUpper())
                {
                    case "HKLM":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }
                using (var key = regKey.OpenSubKey(path))
                {
                    if (key == null)
                    {
                        return null;
                    }
                    else
                    {
                        return key.GetValue(name)?.ToString();
                    }
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 删除某注册表路径
        /// </summary>
        public void DeleteRegByPath(string root, string path, List<RegistryView> regViews = null)
        {
            try
            {
                regViews = regViews ?? All;
                foreach(var regView in regViews)
                {
                    RegistryKey registryKey;
                    switch (root.ToUpper())
                    {
                        case "HKLM":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }
                    // Opening with write access first means the key is deleted only if it exists,
                    // and an access failure lands in the catch before any delete.
                    using (var key = registryKey.OpenSubKey(path, true))
                    {
                        if (key != null)
                        {
                            registryKey.DeleteSubKeyTree(path, false);
                        }
                    }
                }
            }
            catch {
            }
        }
        /// <summary>
        /// 删除某注册表值
        /// </summary>
        public void DeleteRegByPath(string root, string path, string name, List<RegistryView> regViews = null)
        {
            try
            {
                regViews = regViews ?? All;
                foreach(var regView in regViews)
                {
                    RegistryKey registryKey;
                    switch (root.ToUpper())
                    {
                        case "HKLM":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }
                    using (var key = registryKey.OpenSubKey(path, true))
                    {
                        if (key != null && key.GetValue(name) != null)
                        {
                            key.DeleteValue(name);
                        }
                    }
                }
            }
            catch {
            }
        }
        /// <summary>
        /// 删除某注册表路径中Name匹配nameRegex的注册表值
        /// </summary>
        public void DeleteRegByPath(string root, string path, string nameRegexPattern, string valueRegexPattern, List<RegistryView> regViews = null)
        {
            // With both patterns empty there is nothing to match, so nothing is deleted.
            if(string.IsNullOrEmpty(nameRegexPattern) && string.IsNullOrEmpty(valueRegexPattern))
            {
                return;
            }
            try
            {
                regViews = regViews ?? All;
                foreach(var regView in regViews)
                {
                    RegistryKey registryKey;
                    switch (root.ToUpper())
                    {
                        case "HKLM":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                            break;
                        case "HKCU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                            break;
                        case "HKCR":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                            break;
                        case "HKU":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                            break;
                        case "HKCC":
                            registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                            break;
                        default:
                            throw new ArgumentException("Invalid root key.");
                    }
                    using (var key = registryKey.OpenSubKey(path, true))
                    {
                        if (key != null)
                        {
                            // GetValueNames returns an array copied beforehand, so deleting values
                            // inside the loop does not disturb the iteration.
                            foreach (var valueName in key.GetValueNames())
                            {
                                if (!string.IsNullOrEmpty(nameRegexPattern) && Regex.IsMatch(valueName, nameRegexPattern))
                                {
                                    key.DeleteValue(valueName);
                                }
                                else if (!string.IsNullOrEmpty(valueRegexPattern) && key.GetValue(valueName) != null)
                                {
                                    // Only values read back as String are tested against the value
                                    // pattern; multi-string and all other types are never deleted
                                    // by value.
                                    switch (key.GetValue(valueName).GetType().Name)
                                    {
                                        case "String":
                                            if (Regex.IsMatch(key.GetValue(valueName).ToString(), valueRegexPattern))
                                            {
                                                key.DeleteValue(valueName);
                                            }
                                            break;
                                        case "String[]":
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
            }
        }
        /// <summary>
        /// 设置某注册表路径的值
        /// </summary>
        public void SetRegByPath(string root, string path, string name, string value, RegistryValueKind type, bool is64Bit = true, bool overWrite = false)
        {
            try
            {
                var regView = (Environment.Is64BitOperatingSystem && is64Bit) ? RegistryView.Registry64 : RegistryView.Registry32;
                RegistryKey registryKey;
                switch (root.ToUpper())
                {
                    case "HKLM":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView);
                        break;
                    case "HKCU":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                        break;
                    case "HKCR":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, regView);
                        break;
                    case "HKU":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.Users, regView);
                        break;
                    case "HKCC":
                        registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, regView);
                        break;
                    default:
                        throw new ArgumentException("Invalid root key.");
                }

                using (var key = registryKey.OpenSubKey(path, true))
                {
                    // 如果文件路径不存在则新建
                    if (key == null)
                    {
                        // CreateSubKey also creates any missing intermediate keys along the path.
                        using (var newKey = registryKey.CreateSubKey(path))
                        {
                            newKey.SetValue(name, value, type);
                        }
                    }
                    // key存在但不存在name
                    else if (key != null && key.GetValue(name) == null)
                    {
                        key.SetValue(name, value, type);
                    }
                    // key存在但存在name且允许覆写
                    else if(key != null && overWrite == true)
                    {
                        key.SetValue(name, value, type);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获取父注册表路径
        /// </summary>
        public string GetParentKey(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            int lastBackslashIndex = path.LastIndexOf('\\');
            // 没找到反斜杠或只有根路径
            if (lastBackslashIndex <= 0) 
            {
                return null;
            }
            return path.Substring(0, lastBackslashIndex);
        }
        /// <summary>
        /// guid压缩，pid转sid
        /// </summary>
        public string CompressGuid(string standardGuid)
        {
            if (standardGuid == null || standardGuid == "")
            {
                return "";
            }
            //获得用连字符连接的32位guid字符串并去掉大括号
            standardGuid = standardGuid.Substring(1, standardGuid.Length - 2);
            char[] charGuid = new char[32];
            //不规则交换位置
            int[] intArray = new int[]
            {
                7, 6, 5, 4, 3, 2, 1, 0, 12, 11,
                10, 9, 17, 16, 15, 14, 20, 19, 22, 21,
                25, 24, 27, 26, 29, 28, 31, 30, 33, 32, 35, 34
            };
            for (int i = 0; i < intArray.Length; i++)
            {
                charGuid[i] = standardGuid[intArray[i]];
            }
            return new string(charGuid);
        }
        /// <summary>
        /// 获取当前用户的SID
        /// </summary>
        public string GetCurrentUserSid()
        {
            WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
            if (currentUser == null) return null;
            return currentUser.User?.Value;
        }
    }
}
