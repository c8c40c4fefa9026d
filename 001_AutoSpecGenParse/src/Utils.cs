/*
 * Windows helpers shared by the parser. It provides a file-open dialog that returns only the
 * chosen path, an IWin32Window wrapper that returns the current foreground window's handle, INI
 * access through the kernel32 private-profile functions, and a process-wide log that collects
 * lines in memory and writes them to a file on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace AutoSpecGenParse
{
    class Utils
    {
        /// <summary>
        /// Shared instance; because the record list is static, every log instance writes to the
        /// same set of lines.
        /// </summary>
        public static log logger = new log();


        /// <summary>
        /// Returns the chosen path, or "" on cancel, because FileName is cleared before the dialog
        /// opens and the dialog result is not checked.
        /// </summary>
        public static string SelectFile(string caption,string filter="")
        {
            OpenFileDialog op1 = new OpenFileDialog();
            op1.InitialDirectory = Application.StartupPath;

            op1.Title = caption;
            op1.Filter = filter;
            op1.FileName = "";
            op1.Multiselect = false;
            op1.ShowDialog();

            return op1.FileName;
        }

        /// <summary>
        /// Singleton with a private constructor; use Instance.
        /// </summary>
        public class ForegroundWindow : IWin32Window
        {
            [DllImport("user32.dll")]
            static extern IntPtr GetForegroundWindow();

            private static ForegroundWindow _window = new ForegroundWindow();

            private ForegroundWindow() { }

            public static IWin32Window Instance { get { return _window; } }

            IntPtr IWin32Window.Handle
            {
                // Queried on every access, so it gives whichever window is in the foreground at
                // that moment, not when the object was made.
                get { return GetForegroundWindow(); }
            }
        }
        public class OperateIniFile
        {
            /// <summary>
            /// 写入INI文件
            /// </summary>
            /// <param name="section">段落</param>
            /// <param name="key">key</param>
            /// <param name="val">值</param>
            [System.Runtime.InteropServices.DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
            /// <summary>
            /// 读出INI文件
            /// </summary>
            /// <param name="section">段落</param>
            /// <param name="key">key</param>
            /// <param name="def">默认值</param>
            /// <param name="retVal">值</param>
            /// <param name="size">长度</param>
            /// <param name="filePath">路径</param>
            [System.Runtime.InteropServices.DllImport("kernel32")]
            private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
            [DllImport("kernel32")]
            private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, byte[] lpReturnedString, uint nSize, string lpFileName);
            /// <summary>
            /// 读取INI文件指定
            /// </summary>
            /// <param name="Section">项目名称(如 [TypeName] )</param>
            /// <param name="Key">键</param>
            /// <param name="NoText">默认值</param>
            /// <param name="iniFilePath">INI路径</param>
            public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
            {
                // When the file does not exist, this returns an empty string, not NoText.
                if (System.IO.File.Exists(iniFilePath))
                {
                    // Values longer than the 1024-character buffer come back cut short.
                    StringBuilder temp = new StringBuilder(1024);
                    GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                    return temp.ToString();
                }
                else
                {
                    return String.Empty;
                }
            }
            /// <summary>
            /// 指定Section写入值
            /// </summary>
            /// <param name="Section">项目名称(如 [TypeName] )</param>
            /// <param name="Key">键</param>
            /// <param name="Value">值</param>
            /// <param name="iniFilePath">INI路径</param>
            public static bool WriteIniData(string Section, string Key, string Value, string iniFilePath)
            {
                // Writes only to an ini file that already exists, and returns false otherwise.
                if (System.IO.File.Exists(iniFilePath))
                {
                    long OpStation = WritePrivateProfileString(Section, Key, Value, iniFilePath);
                    // WritePrivateProfileString returns zero on failure.
                    if (OpStation == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }

            }
            /// <summary>
            /// 读取所有的Section列表
            /// </summary>
            public static List<string> ReadSections(string iniFilename)
            {
                // With null section and key, GetPrivateProfileString fills the buffer with all
                // section names, each ending in a NUL byte; names past 65536 bytes are lost.
                List<string> result = new List<string>();
                Byte[] buf = new Byte[65536];
                uint len = GetPrivateProfileString(null, null, null, buf, (uint)buf.Length, iniFilename);
                int j = 0;
                // Each NUL ends one name. Example: buffer "A\0B\0" with len 4 gives "A" and "B".
                for (int i = 0; i < len; i++)
                    if (buf[i] == 0)
                    {
                        result.Add(Encoding.Default.GetString(buf, j, i - j));
                        j = i + 1;
                    }
                return result;
            }

            /// <summary>
            /// Despite its name, this returns the key names in the section, not their values,
            /// because the key argument is null.
            /// </summary>
            public static List<string> ReadSingleSection(string Section, string iniFilename)
            {
                List<string> result = new List<string>();
                Byte[] buf = new Byte[65536];
                // Uses the same NUL-separated layout and 65536-byte limit as ReadSections, decoded
                // with Encoding.Default.
                uint len = GetPrivateProfileString(Section, null, null, buf, (uint)buf.Length, iniFilename);
                int j = 0;
                for (int i = 0; i < len; i++)
                    if (buf[i] == 0)
                    {
                        result.Add(Encoding.Default.GetString(buf, j, i - j));
                        j = i + 1;
                    }
                return result;
            }
        }


        /// <summary>
        /// Collects lines in memory until save is called; filename must be set first.
        /// </summary>
        public class log
        {
            /// <summary>
            /// Static, so records from every instance are mixed into one list, and save writes all
            /// of them.
            /// </summary>
            static List<string> records = new List<string>();

            public string filename;

            public void AddLog(string record)
            {
                records.Add(record);
            }
            public void save()
            {


                // Overwrites any existing file; the records stay in memory, so the next save
                // writes them again.
                System.IO.File.WriteAllLines(filename, records.ToArray());
            }

        }
    }
}
