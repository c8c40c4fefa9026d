/*
 * Appends timestamped lines to EldeTo.log in an EVNOTEC\Update Logs folder under the user temp
 * directory. The folder is created on every call if missing, and a failed write goes to the
 * console instead of throwing.
 */
using System;
using System.IO;

namespace WelnoRa.Model
{
    public static class Logger
    {
        private static readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "EVNOTEC", "Update Logs");
        private static readonly string LogFilePath = Path.Combine(LogDirectory, "EldeTo.log");

        public static void Log(string message)
        {
            try
            {
                Directory.CreateDirectory(LogDirectory);
                File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} 40f1f5be20d - {message}{Environment.NewLine}");
            }
            catch (Exception ex)
            {
                // 避免日志写入失败，导致程序崩溃
                Console.WriteLine($"日志写入失败: {ex.Message}");
            }
        }
    }
}
