/*
 * Two version comparisons on strings, each returning true only when the first version is strictly
 * greater.
 */
using System;
using System.Linq;

namespace WelnoRa.Model
{
    static class StringExtensions
    {
        /// <summary>
        /// Removes every dot and compares what is left as one Int64: "1.2.4" becomes 124, which
        /// beats 123. Non-numeric text makes Int64.Parse throw.
        /// </summary>
        public static bool VersionCompare(this string version1, string version2)
        {
            if (version1.Contains("."))
            {
                version1 = version1.Replace(".", "");
            }
            if (version2.Contains("."))
            {
                version2 = version2.Replace(".", "");
            }
            Int64 iVersion1 = Int64.Parse(version1);
            Int64 iVersion2 = Int64.Parse(version2);

            return iVersion1 > iVersion2;
        }

        /// <summary>
        /// Compares the dot-separated parts numerically from the left and treats missing parts as
        /// 0, so "1.10" &gt; "1.9" holds and "1.2" against "1.2.0" gives false. A part that fails
        /// to parse is logged and gives false.
        /// </summary>
        public static bool VersionCompareMSI(this string version1, string version2)
        {
            // 将版本字符串按点分割成数字数组
            var parts1 = version1.Split('.');
            var parts2 = version2.Split('.');

            // 确定最大长度以便逐位比较，但不超出实际的长度
            int maxLength = Math.Max(parts1.Length, parts2.Length);

            for (int i = 0; i < maxLength; i++)
            {
                try
                {
                    // 尝试解析数字，如果索引超出范围则视为0
                    long n1 = i < parts1.Length ? long.Parse(parts1[i]) : 0;
                    long n2 = i < parts2.Length ? long.Parse(parts2[i]) : 0;

                    // 如果当前部分不同，则直接返回比较结果
                    if (n1 != n2)
                    {
                        return n1 > n2;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("VersionCompareMSI " + ex.Message);
                    // 解析失败，返回 false
                    return false;
                }
            }

            return false;
        }


    }
}
