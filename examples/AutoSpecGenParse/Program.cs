// Example for 001_AutoSpecGenParse: loads a spec table, reads settings.ini (beside the exe) and a rule
// file chosen in the dialog, and writes specs.txt and the five category files under temp/autospec.
using System;
using System.IO;
using System.Windows.Forms;

namespace AutoSpecGenParse
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            ParseExcelCells.LoadFile(args[0]);
            Settings.initSettings();
            if (!Settings.initSpecFile(0))
            {
                return;
            }
            string output = Path.GetFullPath(Path.Combine(Application.StartupPath, "..", "..", "..", "temp", "autospec"));
            Directory.CreateDirectory(output);
            Utils.logger.filename = Path.Combine(output, "log.txt");
            ParseTemplate1.OutPutSpecstxt();
            ParseTemplate1.OutPutPipeSpectxt();
            ParseTemplate1.OutPutFittingsSpectxt();
            ParseTemplate1.OutPutFlanSpectxt();
            ParseTemplate1.OutPutValveSpectxt();
            ParseTemplate1.OutPutBoltNutSpectxt();
            Utils.logger.save();
            Console.WriteLine("written to " + output);
        }
    }
}
