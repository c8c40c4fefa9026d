/*
 * Helpers shared by the exporter and importer: millimetre conversion to and from Revit internal
 * units, arithmetic evaluation of a string through DataTable.Compute, INI file access through
 * native functions in readIni.dll, and a GB2312 text log. The INI wrappers copy strings to
 * unmanaged memory, call the native function and read back the returned pointers, passing some of
 * them to the library's own free functions. Log writes to Export.log in the folder above the
 * assembly's directory.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using XYZ = Autodesk.Revit.DB.XYZ;
using Document = Autodesk.Revit.DB.Document;
using System.Security;


namespace PrileDor
{
    internal class Utils
    {

        /// <summary>
        /// Joins the assembly's folder with "..", giving its parent folder unresolved; Log builds
        /// its file path from this.
        /// </summary>
        public static String GetAssemblyPath()
        {
            string filePath = Assembly.GetExecutingAssembly().Location;
            return Path.Combine(Path.GetDirectoryName(filePath), "..");

        }


        /// <summary>
        /// Revit internal lengths are in feet, so this yields millimetres; 1.0 becomes 304.8.
        /// </summary>
        public static double ConvertRevitInternalValToCad(double val)
        {
            return UnitUtils.ConvertFromInternalUnits(val, UnitTypeId.Millimeters);
        }

        public static XYZ ConvertRevitInternalPointToCad(XYZ pt)
        {
            return new XYZ(UnitUtils.ConvertFromInternalUnits(pt.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(pt.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(pt.Z, UnitTypeId.Millimeters));
        }

        /// <summary>
        /// Inverse of the conversion above: 304.8 mm becomes 1.0 internal unit.
        /// </summary>
        public static double ConvertCadValToRevitInternal(double val)
        {
            return UnitUtils.ConvertToInternalUnits(val, UnitTypeId.Millimeters);
        }

        public static XYZ ConvertCadPointToRevitInternal(XYZ pt)
        {
            return new XYZ(Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(pt.X, UnitTypeId.Millimeters),
                    Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(pt.Y, UnitTypeId.Millimeters),
                    Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(pt.Z, UnitTypeId.Millimeters));
        }


        /// <summary>
        /// Semicolons are removed and the rest is evaluated by DataTable.Compute, so "2*3;" gives
        /// 6. Any failure is rethrown as an undeclared-variable error, naming the text between the
        /// first '[' and the first ']' of the original message. A message without brackets makes
        /// that Substring throw instead.
        /// </summary>
        public static Object Eval(string Expression)
        {
            try
            {
                Expression = Expression.Replace(";", "");
                Object result = new DataTable().Compute(Expression, null);

                return result;
            }
            catch (Exception ex)
            {
                int startIndex = ex.Message.IndexOf('[');
                int endIndex = ex.Message.IndexOf(']');
                string varName = ex.Message.Substring(startIndex + 1, endIndex - startIndex - 1);
                //表达式含有变量无法计算
                throw new Exception("未声明变量“" + varName + "”");
            }
        }







    }

    class INI
    {
        /// <summary>
        /// The conversion and key-data functions return native strings that the wrappers read with
        /// Marshal; FreeConvertedString and FreeSections return memory to the library.
        /// </summary>
        [DllImport("readIni.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Utf8ToGbk(string utf8Str);

        [DllImport("readIni.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GbkToUtf8(string gbkStr);

        [DllImport("readIni.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void FreeConvertedString(IntPtr ptr);


        [DllImport("readIni.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetAllSections(string filename, out int count);

        [DllImport("readIni.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void FreeSections(IntPtr sections, int count);

        [DllImport("readIni.dll", CharSet = CharSet.Unicode)]
        static extern int GetIniKeyCount(string iniFile, string section);

        [DllImport("readIni.dll", CharSet = CharSet.Unicode)]
        static extern void GetIniKeys(string iniFile, string section, StringBuilder keyBuffer, int bufferSize);

        [DllImport("readIni.dll")]
        static extern IntPtr GetIniKeyData(IntPtr iniFile, IntPtr section, IntPtr key);


        [DllImport("readIni.dll")]
        static extern void WriteIniKeyData(IntPtr iniFile, IntPtr section, IntPtr key,IntPtr val);

        public static string ConvertUtf8ToGbk(string utf8Text)
        {

            IntPtr gbkText = Utf8ToGbk(utf8Text);
            string managedString = Marshal.PtrToStringAnsi(gbkText);
            FreeConvertedString(gbkText);

            return managedString;
        }

        /// <summary>
        /// Reads the returned text as UTF-16, then decodes those UTF-16 bytes as UTF-8 to build the
        /// result.
        /// </summary>
        public static string ConvertGbkToUtf8(string gbkText)
        {
            IntPtr utf8TextPtr = GbkToUtf8(gbkText);
            // 将C风格字符串转换为.NET字符串
            string utf8Text = Marshal.PtrToStringUni(utf8TextPtr);
            byte[] bytes = Encoding.Unicode.GetBytes(utf8Text);
            return Encoding.UTF8.GetString(bytes);

        }



        /// <summary>
        /// The path, section and key are copied to unmanaged ANSI strings for the native lookup;
        /// the returned string is read as ANSI and then freed by the library.
        /// </summary>
        public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {

            IntPtr p = GetIniKeyData(Marshal.StringToHGlobalAnsi(iniFilePath), Marshal.StringToHGlobalAnsi(Section), Marshal.StringToHGlobalAnsi(Key));
            string managedString = Marshal.PtrToStringAnsi(p);
            FreeConvertedString(p);

            return managedString;

        }



        /// <summary>
        /// The native call returns an array of count string pointers. They are copied into a
        /// managed array, each is read as ANSI, empty names are skipped, and the array is freed
        /// with FreeSections. A null array or a zero count gives an empty list.
        /// </summary>
        public static List<string> ReadSections(string filePath)
        {
            List<string> sections = new List<string>();
            IntPtr sectionsPtr;
            int count;
            sectionsPtr = GetAllSections(filePath, out count);



            if (sectionsPtr != IntPtr.Zero && count > 0)
            {
                IntPtr[] sectionPtrArray = new IntPtr[count];


                Marshal.Copy(sectionsPtr, sectionPtrArray, 0, count);

                // 遍历节区段名的指针数组，并将字符串转换为C#的字符串
                foreach (var sectionPtr in sectionPtrArray)
                {
                    string section = Marshal.PtrToStringAnsi(sectionPtr);
                    if (!string.IsNullOrEmpty(section))
                    {
                        sections.Add(section);
                    }
                }

                FreeSections(sectionsPtr, count);
            }

            return sections;




        }



        /// <summary>
        /// Allocates 256 characters per key (3 keys → 768), has the library fill the buffer with
        /// newline-separated names, and splits them, dropping empty entries. A count of zero or
        /// less returns an empty list.
        /// </summary>
        public static List<string> ReadKeys(string SectionName ,string iniFilename)
        {
            string buffer = SectionName;
            List<string> lines=new List<string>();;
            int keyCount = GetIniKeyCount(iniFilename,buffer);
            if (keyCount > 0)
            {
                int bufferSize = keyCount * 256; // 假设每个键名不会超过255个字符
                StringBuilder keyBuffer = new StringBuilder(bufferSize);
                GetIniKeys(iniFilename, buffer, keyBuffer, bufferSize);

                // 分割并输出每个键名
                 lines = keyBuffer.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            }

            return lines;
        }






        /// <summary>
        /// Writes each dictionary entry as key and value in section sec of file ini, one native
        /// call per entry.
        /// </summary>
        public static void WriteSections(string sec, Dictionary<string,string> vals ,string ini)
        {
     
            foreach(var x in vals)
                WriteIniKeyData(Marshal.StringToHGlobalAnsi(ini), Marshal.StringToHGlobalAnsi(sec), Marshal.StringToHGlobalAnsi(x.Key), Marshal.StringToHGlobalAnsi(x.Value));
           
        }



    };





    class Log
    {
        /// <summary>
        /// Fixed when Log is first used: Export.log in the folder given by GetAssemblyPath.
        /// </summary>
        public static string logFile = Path.Combine(Utils.GetAssemblyPath(), "Export.log");


        public static void InitialLog()
        {


            // Truncates the log to empty.
            File.WriteAllText(logFile, "");


        }



        public static void LogStr(string text)
        {
            // Each entry is preceded by a newline, so after InitialLog the file starts with an
            // empty line.
            File.AppendAllText(logFile, "\n" + text, Encoding.GetEncoding("GB2312"));
        }

        public static void OpenLog()
        {

            // Opens the log in Notepad without waiting for it to close.
            Process.Start("notepad.exe", logFile);
        }




    };
}
