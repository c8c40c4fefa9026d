using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;


namespace PdmsVersionControl
{
    public class Utils
    {
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern long GetPrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, //段名
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpKeyName, //关键字
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpDefault, //默认字符串
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpReturnedString, //返回字符
        long nSize, //字符长度
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName //ini文件
        );

        /// <summary>
        /// Lists only the top level of the folder. A non-empty filter is compared exactly against
        /// FileInfo.Extension, including the dot, for example ".dll".
        /// </summary>
        public static System.Collections.Generic.List<string> GetAllFilesInFolder(string folderpath, string filter = "")
        {
            System.Collections.Generic.List<string> res = new System.Collections.Generic.List<string>();
            DirectoryInfo OtherFolder = new DirectoryInfo(folderpath);
            FileInfo[] Allfiles = OtherFolder.GetFiles();
            for (int i = 0; i <= Allfiles.Count() - 1; i++)
            {
                if (filter == "")
                {

                    res.Add(Allfiles[i].FullName);
                }
                else
                {
                    if (Allfiles[i].Extension == filter)
                    {
                        res.Add(Allfiles[i].FullName);
                    }

                }


            }
            return res;
        }

        public static System.Collections.Generic.List<string> GetAllFoldersInFolder(string folderpath)
        {
            System.Collections.Generic.List<string> res = new System.Collections.Generic.List<string>();
            DirectoryInfo OtherFolder = new DirectoryInfo(folderpath);
            DirectoryInfo[] AllNTFolders = OtherFolder.GetDirectories();
            for (int i = 0; i <= AllNTFolders.Count()-1; i++)
            {
                    res.Add(AllNTFolders[i].FullName);
            }
            return res;
        }

        public static string GetPelrilinPath()
        {
            System.Collections.Generic.List<string> sections = new System.Collections.Generic.List<string>();
            // A 256-char buffer is padded with spaces. The API writes a null terminator after the
            // value, so values longer than 255 characters are cut off.
            string temp = new string(' ', 256);
            string sectionName = "PATH";
            string keyName = "ep3dpath";
            string defaultValue = "";
            string iniFileLocation = Path.Combine(Application.StartupPath, "versionbatconfig.ini");
            GetPrivateProfileString(ref sectionName, ref keyName, ref defaultValue, ref temp, 256, ref iniFileLocation);
            // Keeps the text before the first null. InStr is 1-based and returns 0 when no null is
            // found, which makes the length -1 and causes Left to throw.
            temp = Strings.Left(temp, Strings.InStr(temp, "\0") - 1);
            return temp.ToString();
        }

        /// <summary>
        /// The caller's version and user strings are used as the ini section and key. An empty
        /// default means a missing entry returns an empty string.
        /// </summary>
        public static string GetPelrilinDesignBuildPath(string sectionName, string keyName)
        {
            System.Collections.Generic.List<string> sections = new System.Collections.Generic.List<string>();
            string temp = new string(' ', 256);
            string defaultValue = "";
            string iniFileLocation = Path.Combine(Application.StartupPath, "versionbatconfig.ini");
            GetPrivateProfileString(ref sectionName, ref keyName, ref defaultValue, ref temp, 256, ref iniFileLocation);
            temp = Strings.Left(temp, Strings.InStr(temp, "\0") - 1);
            return temp.ToString();
        }
    }
}
