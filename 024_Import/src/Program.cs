/*
 * Prepares a set of exported text files and hands them to an external importer. It first
 * re-encodes the known files in the temp/pdms folder as UTF-8 with a byte order mark. It then asks
 * the user for a target folder, preselecting the last one used, and copies the source tree into it
 * after deleting stale copies of the same file names. Two helper executables are copied beside the
 * data, and PdmsImport.exe is started and awaited. ConvertFile must run before CopyFolder so that
 * the copies carry the converted text.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Import
{
    static class Program
    {
        /// <summary>
        /// Every path is relative to the startup folder, two levels up under temp/pdms.
        /// Path.Combine keeps the ".." segments as they are, and the OS resolves them when the file
        /// is opened.
        /// </summary>
        static string udatxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "uda.txt");
        static string cocotxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "conntable.txt");
        static string catatxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "cata.txt");
        static string speccreatetxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "SpecCreate.txt");
        static string pipecomptxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "PipeCompSpecGenerator.txt");
        static string nozzlespectxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "nozzlespec.txt");
        static string tempspectxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "TempSpecGenerator.txt");
        static string siteandzone = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "sitezone.txt");
        static string structtxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "struct.txt");
        static string axistxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "axisline.txt");
        static string equiptxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "equip.txt");
        static string pipetxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "pipe.txt");
        static string suptxt = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "sup.txt");
        static void ConvertFileToUtf8(string file)
        {
            // ReadAllText still honours a byte order mark. A file already saved as UTF-8 with a
            // BOM is read correctly and rewritten unchanged, while only BOM-less files are read
            // using Encoding.Default.
            string output = File.ReadAllText(file, Encoding.Default);
            // Passing true makes WriteAllText emit the UTF-8 byte order mark. That mark is what
            // lets a later run read the file back as UTF-8.
            var utf8 = new UTF8Encoding(true);
            File.WriteAllText(file, output, utf8);
        }
        static void ConvertFile()
        {
            // Each file is converted only if present, so a missing export is skipped silently. The
            // files are independent, so the order of these checks has no effect.
            if (File.Exists(udatxt))
            {
                ConvertFileToUtf8(udatxt);
            }
            if (File.Exists(siteandzone))
            {
                ConvertFileToUtf8(siteandzone);
            }
            if (File.Exists(structtxt))
            {
                ConvertFileToUtf8(structtxt);
            }
            if (File.Exists(axistxt))
            {
                ConvertFileToUtf8(axistxt);
            }
            if (File.Exists(equiptxt))
            {
                ConvertFileToUtf8(equiptxt);
            }
            if (File.Exists(pipetxt))
            {
                ConvertFileToUtf8(pipetxt);
            }
            if (File.Exists(suptxt))
            {
                ConvertFileToUtf8(suptxt);
            }
            if (File.Exists(cocotxt))
            {
                ConvertFileToUtf8(cocotxt);
            }
            if (File.Exists(catatxt))
            {
                ConvertFileToUtf8(catatxt);
            }
            if (File.Exists(speccreatetxt))
            {
                ConvertFileToUtf8(speccreatetxt);
            }
            if (File.Exists(pipecomptxt))
            {
                ConvertFileToUtf8(pipecomptxt);
            }
            if (File.Exists(nozzlespectxt))
            {
                ConvertFileToUtf8(nozzlespectxt);
            }
            if (File.Exists(tempspectxt))
            {
                ConvertFileToUtf8(tempspectxt);
            }

        }
        static void CleanDirectory(string directoryPath)
        {
            // These locals shadow the static fields of the same names and point into directoryPath
            // instead. Only the thirteen known file names are deleted, and any other file there is
            // kept.
            string udatxt = Path.Combine(directoryPath, "uda.txt");
            string cocotxt = Path.Combine(directoryPath, "conntable.txt");
            string catatxt = Path.Combine(directoryPath, "cata.txt");
            string speccreatetxt = Path.Combine(directoryPath, "SpecCreate.txt");
            string pipecomptxt = Path.Combine(directoryPath, "PipeCompSpecGenerator.txt");
            string nozzlespectxt = Path.Combine(directoryPath, "nozzlespec.txt");
            string tempspectxt = Path.Combine(directoryPath, "TempSpecGenerator.txt");
            string siteandzone = Path.Combine(directoryPath, "sitezone.txt");
            string structtxt = Path.Combine(directoryPath, "struct.txt");
            string axistxt = Path.Combine(directoryPath, "axisline.txt");
            string equiptxt = Path.Combine(directoryPath, "equip.txt");
            string pipetxt = Path.Combine(directoryPath, "pipe.txt");
            string suptxt = Path.Combine(directoryPath, "sup.txt");
            if (File.Exists(udatxt))
            {
                File.Delete(udatxt);
            }
            if (File.Exists(cocotxt))
            {
                File.Delete(cocotxt);
            }
            if (File.Exists(catatxt))
            {
                File.Delete(catatxt);
            }
            if (File.Exists(speccreatetxt))
            {
                File.Delete(speccreatetxt);
            }
            if (File.Exists(pipecomptxt))
            {
                File.Delete(pipecomptxt);
            }
            if (File.Exists(nozzlespectxt))
            {
                File.Delete(nozzlespectxt);
            }
            if (File.Exists(tempspectxt))
            {
                File.Delete(tempspectxt);
            }
            if (File.Exists(siteandzone))
            {
                File.Delete(siteandzone);
            }
            if (File.Exists(structtxt))
            {
                File.Delete(structtxt);
            }
            if (File.Exists(axistxt))
            {
                File.Delete(axistxt);
            }
            if (File.Exists(equiptxt))
            {
                File.Delete(equiptxt);
            }
            if (File.Exists(pipetxt))
            {
                File.Delete(pipetxt);
            }
            if (File.Exists(suptxt))
            {
                File.Delete(suptxt);
            }
        }
        static void CopyFolder(string srcPath, string desPath)
        {
            // The folder name is the text after the last directory separator. For C:\a\temp\pdms,
            // LastIndexOf gives 9, so Substring(10, 14 - 9 - 1) yields "pdms". A path ending in a
            // separator gives an empty name, and files then land directly in desPath.
            String folderName = srcPath.Substring(srcPath.LastIndexOf(Path.DirectorySeparatorChar) + 1, srcPath.Length - srcPath.LastIndexOf(Path.DirectorySeparatorChar) - 1);
            if (!Directory.Exists(Path.Combine(desPath, folderName)))
            {
                Directory.CreateDirectory(Path.Combine(desPath, folderName));
            }
            desPath = Path.Combine(desPath, folderName);
            // Known files are deleted from the destination before copying, so a file missing from
            // the source does not linger from an earlier run. The recursion repeats this for every
            // subfolder.
            CleanDirectory(desPath);
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // Overwrite is true, so an existing file with the same name is replaced.
                System.IO.File.Copy(file.FullName, Path.Combine(desPath, file.Name), true);
            }
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo info in dirs)
            {
                // The recursion receives the new destination folder, so src\sub ends up as
                // des\pdms\sub and the tree is mirrored.
                CopyFolder(info.FullName, desPath);
            }
        }
        /// <summary>
        /// FolderBrowserDialog needs a single-threaded apartment thread. Without this attribute,
        /// showing the dialog throws ThreadStateException.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ConvertFile();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            if (File.Exists(Path.Combine(Application.StartupPath, "lastpack.txt")))
            {
                // Preselects the folder remembered in lastpack.txt beside the executable.
                dialog.SelectedPath = File.ReadAllText(Path.Combine(Application.StartupPath, "lastpack.txt"), Encoding.UTF8);
            }
            // The DialogResult is not examined and only an empty SelectedPath exits. Dismissing
            // the dialog while a remembered path is preselected therefore continues with that
            // path.
            dialog.ShowDialog();
            if (dialog.SelectedPath == "")
            {
                Environment.Exit(0);
            }
            // The path is saved before checking that the folder exists, so the next run preselects
            // it even if nothing was copied.
            File.WriteAllText(Path.Combine(Application.StartupPath, "lastpack.txt"), dialog.SelectedPath, Encoding.UTF8);
            if (Directory.Exists(dialog.SelectedPath))
            {
                string logurl = Path.Combine(dialog.SelectedPath, "pdms", "log.txt");
                // GetFullPath collapses the ".." segments, so CopyFolder receives a path ending in
                // pdms. That name becomes the subfolder created inside the chosen folder.
                CopyFolder(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "..", "..", "temp", "pdms")), dialog.SelectedPath);
                // Both executables must exist in the startup folder. Otherwise File.Copy throws
                // FileNotFoundException, after the data files have already been copied.
                System.IO.File.Copy(Path.Combine(Application.StartupPath, "PdmsImport.exe"), Path.Combine(dialog.SelectedPath, "pdms", "PdmsImport.exe"), true);
                System.IO.File.Copy(Path.Combine(Application.StartupPath, "ProjectCreation.exe"), Path.Combine(dialog.SelectedPath, "pdms", "ProjectCreation.exe"), true);
                // The log is written after the copies, so it overwrites any log.txt brought over
                // from the source folder.
                File.WriteAllText(logurl, "Ep3d目录拷贝文件成功\n");
                Process P = new Process();
                P.StartInfo.FileName = Path.Combine(dialog.SelectedPath, "pdms", "PdmsImport.exe");
                // The working directory is the chosen folder itself, not the pdms subfolder where
                // the executable lives.
                P.StartInfo.WorkingDirectory = dialog.SelectedPath;
                // UseShellExecute must be false for RedirectStandardOutput to be allowed;
                // otherwise Start throws InvalidOperationException.
                P.StartInfo.UseShellExecute = false;
                P.StartInfo.RedirectStandardOutput = true;
                P.Start();
                // Blocks until the importer exits, so this program finishes only after the import
                // has ended.
                P.WaitForExit();
            }
        }
    }
}
