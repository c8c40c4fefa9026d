using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace WelnoRa.Model
{
    /// <summary>
    /// Finds running processes by executable name and ends them, for the install that must close
    /// the CAD first.
    /// </summary>
    static class ProcessFinder
    {
        /// <summary>
        /// Collects the ids of the processes named processName ("zaldelix.exe" or "zaldelix", any
        /// case); true when there is at least one.
        /// </summary>
        public static bool FindProcessByName(string processName, out List<int> processIdVec)
        {
            processIdVec = new List<int>();
            string name = Path.GetFileNameWithoutExtension(processName);
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (string.Equals(process.ProcessName, name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                    {
                        processIdVec.Add(process.Id);
                    }
                }
                catch (Exception)
                {
                    // The process ended while the list was read.
                }
            }
            return processIdVec.Count > 0;
        }

        public static void TerminateProcesses(List<int> processIdVec)
        {
            foreach (int id in processIdVec)
            {
                try
                {
                    Process.GetProcessById(id).Kill();
                }
                catch (Exception ex)
                {
                    Logger.Log("terminate " + id + ": " + ex.Message);
                }
            }
        }
    }
}
