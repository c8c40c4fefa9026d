/*
 * Prepares a chosen installation folder so that a set of bundled macros and data files can be
 * loaded into a project. Main shows a folder picker owned by an invisible form, preselecting the
 * folder remembered from the last run, and quits unless the choice holds pdms.bat. It then copies
 * the Pelrilin macro folder and ProjectCreation.exe into that folder, derives ep3dproject.bat from
 * ProjectCreation.bat, and writes start.pml with absolute paths to the text files beside this
 * program. Last, it runs ep3dproject.bat, which calls the renamed executable, so the copy step
 * must precede the run.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PdmsImport
{
    class Program
    {    
        /// <summary>
        /// Shell launch used by ExcBat; its return value is a handle-typed result, not a process.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ShellExecute(
          IntPtr hwnd,
          string lpOperation,
          string lpFile,
          string lpParameters,
          string lpDirectory,
          ShowCommands nShowCmd);
        /// <summary>
        /// Show-window constants passed as the last ShellExecute argument; several names share a
        /// value, such as SW_SHOWNORMAL and SW_NORMAL, both 1.
        /// </summary>
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int WinExec(string exeName, int operType);
        /// <summary>
        /// Opens file with the "Open" verb in a normal window; the result is discarded, so a failed
        /// launch goes unreported.
        /// </summary>
        public static void ExcBat(string file, string param)
        {
            IntPtr MyIntPtr = ShellExecute(IntPtr.Zero, "Open", file, param, "", ShowCommands.SW_SHOWNORMAL);
        }
        /// <summary>
        /// Copies srcPath recursively into a folder named after its last segment under desPath, so
        /// Pelrilin\a\b.txt ends up as PMLLIB\Pelrilin\a\b.txt.
        /// </summary>
        private static void CopyFolder(string srcPath, string desPath)
        {
            // Takes the last path segment as the folder name, so "C:\a\Pelrilin" is copied into
            // desPath\Pelrilin. A path without a backslash gives the whole string, since LastIndexOf
            // returns -1.
            string sourceFolderName = srcPath.Substring(srcPath.LastIndexOf(Path.DirectorySeparatorChar) + 1, srcPath.Length - srcPath.LastIndexOf(Path.DirectorySeparatorChar) - 1);
            // Files already in the destination that the source lacks are left in place; only
            // same-named files are overwritten below.
            if (!Directory.Exists(Path.Combine(desPath, sourceFolderName)))
            {
                Directory.CreateDirectory(Path.Combine(desPath, sourceFolderName));
            }
            desPath = Path.Combine(desPath, sourceFolderName);
            DirectoryInfo source = new DirectoryInfo(srcPath);
            foreach (FileInfo file in source.GetFiles())
            {
                File.Copy(file.FullName, Path.Combine(desPath, file.Name), true);
            }

            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                // Passes the already extended desPath, so each subfolder nests one level deeper
                // instead of landing beside its parent.
                CopyFolder(dir.FullName, desPath);
            }
        }
        /// <summary>
        /// Absolute paths resolved from the program folder when the type is initialized; they are
        /// written verbatim into start.pml, so the script finds the files whatever its working
        /// folder.
        /// </summary>
        private static string udatxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "uda.txt"));
        private static string cocotxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "conntable.txt"));
        private static string catatxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "cata.txt"));
        private static string speccreatetxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "SpecCreate.txt"));
        private static string pipecomptxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "PipeCompSpecGenerator.txt"));
        private static string nozzlespectxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "nozzlespec.txt"));
        private static string tempspectxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "TempSpecGenerator.txt"));
        private static string siteandzone = Path.GetFullPath(Path.Combine(Application.StartupPath, "sitezone.txt"));        
        private static string structtxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "struct.txt"));
        private static string axistxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "axisline.txt"));
        private static string equiptxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "equip.txt"));
        private static string pipetxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "pipe.txt"));
        private static string suptxt = Path.GetFullPath(Path.Combine(Application.StartupPath, "sup.txt"));
        [STAThread]
        static void Main(string[] args)
        {

            // Log entries are appended with no separator, so messages from all steps and runs join
            // on one line.
            string logfilename = Path.Combine(Application.StartupPath, "log.txt");
            // A borderless zero-size form is shown only to own the folder dialog and is closed
            // once a valid folder is chosen.
            var hiddenForm = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                Size = new System.Drawing.Size(0,0)
            };
            hiddenForm.Show();
            FolderBrowserDialog openfolder = new FolderBrowserDialog();
            // lastpath.txt, written after a valid choice, preselects the folder from the previous
            // run.
            if (File.Exists(Path.Combine(Application.StartupPath, "lastpath.txt")))
            {
                openfolder.SelectedPath = File.ReadAllText(Path.Combine(Application.StartupPath, "lastpath.txt"), Encoding.UTF8);

            }
            openfolder.Description = "请选择PDMS安装目录:";
            openfolder.ShowDialog(hiddenForm);


            // Either exit happens before any file is written or logged, and both return code 0.
            if (openfolder.SelectedPath == "")
            {
                Environment.Exit(0);
            }
            if (!File.Exists(Path.Combine(openfolder.SelectedPath, "pdms.bat")))
            {
                Environment.Exit(0);
            }
            hiddenForm.Close();
            // The folder is remembered before the copying starts, so the next run preselects it
            // even if a later step throws.
            File.WriteAllText(Path.Combine(Application.StartupPath, "lastpath.txt"), openfolder.SelectedPath, Encoding.UTF8);
            CopyFolder(Path.Combine(Application.StartupPath, "Pelrilin"), Path.Combine(openfolder.SelectedPath, "PMLLIB"));
            File.AppendAllText(logfilename, "拷贝系统宏文件成功");
            // Copied under a new name because the generated ep3dproject.bat calls
            // PelrilinProjectCreation.exe by that name.
            File.Copy(Path.Combine(Application.StartupPath, "ProjectCreation.exe"), Path.Combine(openfolder.SelectedPath, "PelrilinProjectCreation.exe"), true);
            MakeProjPML(openfolder.SelectedPath);
            File.AppendAllText(logfilename, "创建项目生成文件成功");
            // start.pml goes to the program folder, not the selected one, next to the text files
            // it loads.
            MakeStartPML();
            File.AppendAllText(logfilename, "创建启动文件成功");

            // The working directory is the selected folder, so the bare executable name in
            // ep3dproject.bat resolves there; WaitForExit blocks until the batch ends.
            Process cmd = new Process();
            cmd.StartInfo = new ProcessStartInfo()
            {
                FileName = Path.Combine(openfolder.SelectedPath, "ep3dproject.bat"),
                WorkingDirectory = openfolder.SelectedPath,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            cmd.Start();
            cmd.WaitForExit();
            // An exit code of 2 logs that the project folder variable was not set; other codes log
            // nothing.
            if (cmd.ExitCode == 2)
			{
                File.AppendAllText(logfilename, "项目文件夹变量未设置成功");
			}

        }

        private static void MakeProjPML(string pdmspath)
        {
            string projfile = Path.Combine(pdmspath, "ep3dproject.bat");
            // Throws if the selected folder has no ProjectCreation.bat; by then the macros and
            // executable are already copied.
            string[] ss = File.ReadAllLines(Path.Combine(pdmspath, "ProjectCreation.bat"));
            string newcont = "";
            // Every line of ProjectCreation.bat except the last is kept; the last is replaced by a
            // call to the copied PelrilinProjectCreation.exe with this program's folder as its
            // argument. A file with one line yields only that call; an empty file still yields it.
            for (int i = 0; i < ss.Length - 1; i++)
            {
                newcont += ss[i] + "\n";
            }
            // Because every kept line already ends in \n, the extra \n leaves a blank line before
            // the call; the program folder is quoted so a path with spaces stays one argument.
            newcont += "\nPelrilinProjectCreation.exe \"" + Application.StartupPath +"\"";
            File.WriteAllText(projfile,newcont);
        }
        /// <summary>
        /// Builds a fixed script that switches modules and databases and loads each text file with
        /// $m, in the order written. The files uda, conntable, cata, SpecCreate,
        /// PipeCompSpecGenerator and sitezone are always listed; the others are listed only if
        /// present when the script is generated.
        /// </summary>
        private static void MakeStartPML()
        {
            string startfile = Path.Combine(Application.StartupPath, "start.pml");
            string txt = "Monitor\n";
            txt += "pml rehash all\n";
            txt += "Admin\n";
            txt += "call !!PELRILINCommonCreateTrueType()\n";
            txt += "call !!PELRILINCommonSetProject('MDB_DESI', 'MDB_CATA')\n";
            txt += "Monitor\n";
            txt += "/MDB_DESI\n";
            txt += "Lexicon\n";
            txt += "call !!PELRILINCommonCreateUDA()\n";
            txt += "$m " + udatxt +"\n";
            txt += "Monitor\n";
            txt += "/MDB_CATA\n";
            txt += "Paragon\n";
            txt += "$m " + cocotxt + "\n";
            txt += "$m " + catatxt + "\n";
            txt += "$m " + speccreatetxt + "\n";
            txt += "$m " + pipecomptxt + "\n";
            if (File.Exists(tempspectxt))
            {
                txt += "$m " + tempspectxt + "\n";
            }
            if (File.Exists(nozzlespectxt))
            {
                txt += "$m " + nozzlespectxt + "\n";
            }
            txt += "Monitor\n";
            txt += "/MDB_DESI\n";
            txt += "Design\n";
            txt += "$m " + siteandzone + "\n";
            if (File.Exists(structtxt))
            {
                txt += "$m " + structtxt + "\n";
            }
            if (File.Exists(axistxt))
            {
                txt += "$m " + axistxt + "\n";
            }
            if (File.Exists(equiptxt))
			{ 
                txt += "$m " + equiptxt + "\n";
            }
            if (File.Exists(pipetxt))
            {
                txt += "$m " + pipetxt + "\n";
            }
            if (File.Exists(suptxt))
            {
                txt += "$m " + suptxt + "\n";
            }
            // The script ends with two quit commands; WriteAllText replaces any start.pml from a
            // previous run.
            txt += "quit\n";
            txt += "quit\n";
            File.WriteAllText(startfile,txt);

        }
    }
}
