/*
 * Writes timestamped log lines through System.Diagnostics.Trace into one file, by default one per
 * day under the temp folder. Init replaces the process-wide Trace listeners with a single
 * append-mode file listener. Because of this, whichever LogBase instance initialized last decides
 * where every instance's output goes. The static Log instance gets the default path when the class
 * is first used, and Reset points logging back at the current day's default file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BriteZa.Bases
{
    internal class LogBase
    {
        /// <summary>
        /// 日志文件路径
        /// </summary>
        public string LogFilePath { get; set; } = string.Empty;

        /// <summary>
        /// 日志对象
        /// </summary>
        public static LogBase Log = new LogBase();

        public LogBase(string logFilePath = "")
        {
            // The default path is computed once, here; a process that keeps running into the next
            // day stays on the earlier file until Reset or Init is called.
            logFilePath = string.IsNullOrEmpty(logFilePath) ? GetDefaultLogFilePath() : logFilePath;
            Init(logFilePath);
        }

        /// <summary>
        /// One file per calendar day, for example %TEMP%\BriteZa\BriteZa_20240131.log; every run on
        /// the same day appends to it.
        /// </summary>
        private string GetDefaultLogFilePath()
        {
            // builder a temp file
            var tempDir = Path.GetTempPath();
            var timestamp = DateTime.Now.ToString("yyyyMMdd");
            return Path.Combine(Path.Combine(tempDir, "BriteZa"), "BriteZa_" + timestamp + ".log");
        }

        /// <summary>
        /// 日志初始化
        /// </summary>
        /// <param name="logFilePath">日志文件路径</param>
        public void Init(string logFilePath)
        {
            // Calling Init again with the path already in use does nothing, so the file is not
            // reopened; an empty path is ignored and the current target is kept.
            if (!string.IsNullOrEmpty(logFilePath) && !logFilePath.Equals(LogFilePath))
            {
                LogFilePath = logFilePath;

                // 获取并创建日志目录
                string logDir = Path.GetDirectoryName(logFilePath);
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                // 配置 Trace 监听器
                // 重置监听器，避免重复添加
                Trace.Listeners.Clear();

                // 以共享方式打开文件，允许其他进程读写
                Trace.Listeners.Add(new SharedTextWriterTraceListener(logFilePath));

                // 设置立即写入
                Trace.AutoFlush = true;
            }
        }

        public void Reset()
        {
            Init(GetDefaultLogFilePath());
        }

        /// <summary>
        /// 记录信息日志
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="filePath">类名</param>
        /// <param name="memberName">方法名</param>
        /// <param name="lineNumber">行号</param>
        public void Info(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // File, member and line are filled in at the call site by the caller-info attributes,
            // and only the file name is kept, giving e.g. "... [File: Foo.cs, Method: Run, Line:
            // 42] [INFO] message".
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [INFO] {message}");
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="filePath">类名</param>
        /// <param name="memberName">方法名</param>
        /// <param name="lineNumber">行号</param>
        public void Warn(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [WARN] {message}");
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="filePath">类名</param>
        /// <param name="memberName">方法名</param>
        /// <param name="lineNumber">行号</param>
        public void Error(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [ERROR] {message}");
        }

        public class SharedTextWriterTraceListener : TextWriterTraceListener
        {
            /// <summary>
            /// FileMode.Append keeps lines from earlier runs, and FileShare.ReadWrite lets other
            /// processes open the same file while this stream holds it.
            /// </summary>
            public SharedTextWriterTraceListener(string filePath) : base(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
            }
        }
    }
}
