using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PrileDor.Tests
{
    /// <summary>
    /// Runs the add-in's commands through the Revit host stand-in as the user would, answering
    /// its windows (file dialogs, message boxes, forms) from a timer while their modal loops run.
    /// </summary>
    static class Driver
    {
        public static readonly string Root = FindRoot();
        public static readonly string AddinDir = Path.Combine(Root, "003_PrileDor", "bin", "Debug", "net48");
        public static readonly string ConfigDir = Path.GetFullPath(Path.Combine(AddinDir, ".."));
        public static readonly string Manifest = Path.Combine(AddinDir, "PrileDor.addin");

        static string FindRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "Parts.sln"))) d = Path.GetDirectoryName(d);
            return d;
        }

        public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>Runs a command on a document, calling answer for each visible window until it closes.</summary>
        public static Result Run(string command, Document doc, Action<Form> answer)
        {
            Exception failed = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.Visible && f.Tag as string != "answered")
                    {
                        f.Tag = "answered";
                        f.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                answer(f);
                            }
                            catch (Exception ex)
                            {
                                // A failed answer closes every window, so the command ends and the test reports it.
                                failed = failed ?? ex;
                                foreach (Form o in Application.OpenForms.Cast<Form>().ToList()) o.Close();
                            }
                        }));
                    }
            };
            timer.Start();
            try
            {
                Result r = RevitHost.Program.Run(Manifest, command, doc, out string message);
                if (failed != null) throw new Exception("answering a window failed", failed);
                return r;
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>The file dialog behind a dialog form, when it is one.</summary>
        public static FileDialog FileDialogOf(Form f)
        {
            FieldInfo owner = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
            return owner?.GetValue(f) as FileDialog;
        }

        /// <summary>Types a file name into Mono's file dialog and presses its Open/Save button.</summary>
        public static void Choose(FileDialog d, string path)
        {
            var combo = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
            combo.Text = path;
            typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { null, EventArgs.Empty });
        }

        public static void WriteConfig(string name, string text)
        {
            File.WriteAllText(Path.Combine(ConfigDir, name), text, System.Text.Encoding.GetEncoding("GB2312"));
        }

        public static string ReadConfig(string name) => File.ReadAllText(Path.Combine(ConfigDir, name), System.Text.Encoding.GetEncoding("GB2312"));
    }
}
