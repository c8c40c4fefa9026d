using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WelnoRa.Model;

namespace WelnoRa.View
{
    /// <summary>
    /// Checks made before a download or an install: free disk space, and the CAD and other
    /// processes that must be closed first.
    /// </summary>
    static class ZwPreInstallValidator
    {
        public enum ResultCode
        {
            Success,
            ShutdownProcessException
        }

        private const int CloseWaitMs = 10000;

        public static bool VerifyDiskSpaceBeforeDownload(string path, long size)
        {
            return HasFreeSpace(path, size);
        }

        public static bool VerifyDiskSpaceBeforeInstall(string path, long size)
        {
            return HasFreeSpace(path, size);
        }

        /// <summary>
        /// The drive (mount point) that holds path, e.g. "C:\" or "/".
        /// </summary>
        public static string GetDriveName(string path)
        {
            DriveInfo drive = GetDrive(path);
            return drive == null ? string.Empty : drive.Name;
        }

        public static bool CheckWhetherTheZALDELIXExists(out List<int> processIdVec)
        {
            return ProcessFinder.FindProcessByName(LocalConfig.Instance.ZALDELIXExeName, out processIdVec);
        }

        public static bool CheckWhetherTheProcessExists(string processName, out List<int> processIdVec)
        {
            return ProcessFinder.FindProcessByName(processName, out processIdVec);
        }

        /// <summary>
        /// Asks the process to close its main window, so that the user can save, and waits for it
        /// to end. A process that is not running counts as closed.
        /// </summary>
        public static ResultCode CloseTheZALDELIXMainWindow(int processId)
        {
            Process process = GetProcess(processId);
            if (process == null)
            {
                return ResultCode.Success;
            }
            try
            {
                if (process.CloseMainWindow() && process.WaitForExit(CloseWaitMs))
                {
                    return ResultCode.Success;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("close " + processId + ": " + ex.Message);
            }
            return ResultCode.ShutdownProcessException;
        }

        public static ResultCode KillTheProcess(int processId)
        {
            Process process = GetProcess(processId);
            if (process == null)
            {
                return ResultCode.Success;
            }
            try
            {
                process.Kill();
                return process.WaitForExit(CloseWaitMs) ? ResultCode.Success : ResultCode.ShutdownProcessException;
            }
            catch (Exception ex)
            {
                Logger.Log("kill " + processId + ": " + ex.Message);
                return ResultCode.ShutdownProcessException;
            }
        }

        private static Process GetProcess(int processId)
        {
            try
            {
                Process process = Process.GetProcessById(processId);
                return process.HasExited ? null : process;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool HasFreeSpace(string path, long size)
        {
            DriveInfo drive = GetDrive(path);
            return drive != null && drive.IsReady && drive.AvailableFreeSpace >= size;
        }

        private static DriveInfo GetDrive(string path)
        {
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return DriveInfo.GetDrives()
                .Where(d => fullPath.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Name.Length)
                .FirstOrDefault();
        }
    }
}
