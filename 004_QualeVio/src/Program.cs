using System;
using System.Windows.Forms;

namespace QualeVio
{
    static class Program
    {
        /// <summary>
        /// The host's arguments, as Form1 reads them: Args[1] holds
        /// "inMetaXml|outXml|caption|projectPath|pathLimit[|dwgTemplateDir]".
        /// </summary>
        internal static string[] Args;

        [STAThread]
        static void Main(string[] args)
        {
            Args = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
