/*
 * Sends log lines through System.Diagnostics.Trace into a single text file. Init replaces every
 * trace listener with one file writer and turns on AutoFlush. Info, Warn and Error each write one
 * line stamped with time, caller file, member and line. Trace listeners are process-wide, so the
 * most recently initialised LogTool decides where all Trace output goes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace BriteZa.Tools
{
    public class LogTool
    {
        public string LogFilePath { get; set; } = string.Empty;
        /// <summary>
        /// Default path is %TEMP%\BriteZa\BriteZa_yyyyMMdd.log, e.g. BriteZa_20240315.log, so runs
        /// on the same day append to one file.
        /// </summary>
        public LogTool(string logFilePath = "")
        {
            string tempPath = Path.GetTempPath();
            string currentData = DateTime.Now.ToString("yyyyMMdd");
            string tempLogPath = Path.Combine(Path.Combine(tempPath, "BriteZa"), $"BriteZa_{currentData}.log");
            // A null or empty argument falls back to the daily temp path built above.
            logFilePath = string.IsNullOrEmpty(logFilePath) ? tempLogPath : logFilePath;
            Init(logFilePath);
        }
        public void Init(string logFilePath)
        {
            // Calling Init again with the current path does nothing, so no second writer is opened
            // on the same file.
            if (!string.IsNullOrEmpty(logFilePath) && !logFilePath.Equals(LogFilePath))
            {
                LogFilePath = logFilePath;
                string logDir = Path.GetDirectoryName(logFilePath);
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                // Clearing removes every listener, including any default one, so all Trace output
                // in the process goes only to this file from now on.
                Trace.Listeners.Clear();
                Trace.Listeners.Add(new TextWriterTraceListener(logFilePath));
                // Each line is written to disk as soon as it is traced, so entries already logged
                // are not lost if the process ends abruptly.
                Trace.AutoFlush = true;
            }
        }
        /// <summary>
        /// The caller parameters are filled in at each call site; a line looks like "2024-03-15
        /// 09:30:00 [File: Main.cs, Method: Run, Line: 42] [INFO] started", and only the file name
        /// is kept, not its directory.
        /// </summary>
        public void Info(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [INFO] {message}");
        }

        public void Warn(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [WARN] {message}");
        }

        public void Error(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [File: {Path.GetFileName(filePath)}, Method: {memberName}, Line: {lineNumber}] [ERROR] {message}");
        }
    }
}
