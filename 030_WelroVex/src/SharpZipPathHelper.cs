using System.Text.RegularExpressions;

namespace WelroVex
{
    public static class SharpZipPathHelper
    {
        // 匹配系统盘符：C:\ 或 D:\ 等（带冒号和反斜杠）
        private static readonly Regex SystemDriveRegex = new Regex(@"^([a-zA-Z]):\\", RegexOptions.Compiled);
        // 匹配压缩包盘符：C_\ 或 D_\ 等（带下划线和反斜杠）
        private static readonly Regex ZipDriveRegex = new Regex(@"^([a-zA-Z])_\\", RegexOptions.Compiled);

        // 核心转换方法：系统绝对路径 → SharpZip 路径
        public static string ConvertToSharpZipPath(string systemAbsolutePath)
        {
            // Returns the path unchanged, so a drive prefix such as C:\ stays as it is.
            return systemAbsolutePath;
        }
    }
}
