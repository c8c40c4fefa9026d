/*
 * Writes timestamped log lines through System.Diagnostics.Trace to a single file. The static Log
 * instance is built at type initialization with a per-day default file in the temp folder. Init
 * switches the target by replacing every Trace listener with one appending file listener, and
 * Reset returns to the default path for the current day. Info, Warn and Error differ only in the
 * level tag, and each takes the caller's file, member and line from compiler-filled attributes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace BriteZa.Bases
{
    internal class LogBase
    {
        public static LogBase Log = new LogBase();

        // 可读写属性
        public string LogFilePath { get; set; } = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LogBase(string logFilePath = "")
        {
            logFilePath = string.IsNullOrEmpty(logFilePath) ? GetDefaultLogFilePath() : logFilePath;
            Init(logFilePath);
        }

        // 生成默认日志文件路径
        private string GetDefaultLogFilePath()
        {
            string tempPath = Path.GetTempPath();
            // The yyyyMMdd stamp gives one file per day; the path is recomputed on each call, so a
            // Reset after midnight moves to a new file.
            string currentDate = DateTime.Now.ToString("yyyyMMdd");
            string logDirectory = Path.Combine(tempPath, "BriteZa");
            return Path.Combine(logDirectory, $"BriteZa_{currentDate}.log");
        }

        /// <summary>
        /// 初始化日志系统
        /// </summary>
        public void Init(string logFilePath)
        {
            // Nothing happens when the path is empty or equals the current one, so repeated calls
            // do not reopen the file. Otherwise every existing Trace listener, including any added
            // elsewhere, is cleared, so only this file receives Trace output afterwards.
            if (!string.IsNullOrEmpty(logFilePath) && !logFilePath.Equals(LogFilePath))
            {
                // 更新属性
                LogFilePath = logFilePath;

                // 确保日志目录存在
                string logDirectory = Path.GetDirectoryName(logFilePath);
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }

                // 清除旧的监听器
                Trace.Listeners.Clear();

                // 自定义 FileStream 打开方式，总是更新日志文件
                Trace.Listeners.Add(new SharedTextWriterTraceListener(logFilePath));

                // 配置 Trace 输出
                Trace.AutoFlush = true; // 自动刷新，确保日志立即写入
            }
        }

        /// <summary>
        /// 重置日志系统
        /// </summary>
        public void Reset()
        {
            Init(GetDefaultLogFilePath()); // 重置为默认日志文件
        }

        #region 记录日志方法
        // 记录INFO级别日志
        public void Info(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Only the file name part of the compiler-supplied caller path is written, followed by
            // the member name and line number.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [INFO] {message}");
        }

        // 记录WARN级别日志
        public void Warn(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [WARN] {message}");
        }

        // 记录ERROR级别日志
        public void Error(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [ERROR] {message}");
        }
        #endregion

        // 自定义 TextWriterTraceListener，替换 FileStream 初始化
        public class SharedTextWriterTraceListener : TextWriterTraceListener
        {
            /// <summary>
            /// FileMode.Append creates the file if needed and writes at its end;
            /// FileShare.ReadWrite lets other handles read and write the same file while this
            /// listener keeps it open.
            /// </summary>
            public SharedTextWriterTraceListener(string filePath)
                : base(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
            }
        }
    }
}
