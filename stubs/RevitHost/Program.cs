// Stand-in for the Revit host program: RevitHost <manifest.addin> <command> <model file> [--save <file>]
// reads the add-in manifest, loads the command's assembly, opens the model (the stand-in's text form),
// runs IExternalCommand.Execute, keeps the add-in's windows running until they close, prints the
// model as the command left it and saves it where asked.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: RevitHost <manifest.addin> <command name or class> <model file> [--save <file>]");
                return 2;
            }
            string save = args.Length > 4 && args[3] == "--save" ? args[4] : null;
            Document doc = Document.Open(args[2]);
            Result r = Run(args[0], args[1], doc, out string message);
            Console.WriteLine("Result: " + r + (string.IsNullOrEmpty(message) ? "" : " (" + message + ")"));
            string tmp = Path.GetTempFileName();
            doc.SaveAs(tmp);
            Console.Write(File.ReadAllText(tmp));
            File.Delete(tmp);
            if (save != null)
                doc.SaveAs(save);
            return r == Result.Failed ? 1 : 0;
        }

        /// <summary>Runs the command that the manifest names (by Name or FullClassName) on the document.</summary>
        public static Result Run(string manifest, string command, Document doc, out string message)
        {
            XElement addIn = XDocument.Load(manifest).Root.Elements("AddIn")
                .Where(a => (string)a.Attribute("Type") == "Command")
                .FirstOrDefault(a => (string)a.Element("Name") == command || (string)a.Element("FullClassName") == command);
            if (addIn == null)
                throw new ArgumentException("No command " + command + " in " + manifest);
            string asm = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly"));
            var cmd = (IExternalCommand)Assembly.LoadFrom(asm).CreateInstance((string)addIn.Element("FullClassName"));
            var app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };
            message = "";
            Result r = cmd.Execute(new ExternalCommandData(app), ref message, new ElementSet());
            while (Application.OpenForms.Count > 0)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return r;
        }
    }
}
