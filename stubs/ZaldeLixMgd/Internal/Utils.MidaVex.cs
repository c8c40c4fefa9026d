// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Internal): saving the active drawing, the help center
// and the text of command resources.
using System;
using System.Linq;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;

namespace EvnoTec.ZaldeLix.Internal
{
    public static partial class Utils
    {
        /// <summary>
        /// Saves the active drawing: an unnamed one under a name asked for on the command line (the host's Save As
        /// dialog). False when there is no document or the user cancels.
        /// </summary>
        public static bool SaveMdiActiveDocument()
        {
            var doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;
            string fileName = doc.Database.Filename;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Editor.Ask("Save drawing as:");
                if (string.IsNullOrWhiteSpace(fileName))
                    return false;
            }
            doc.Database.SaveAs(fileName.Trim(), DwgVersion.Current);
            doc.Name = doc.Database.Filename;
            return true;
        }
    }

    public static partial class HelpCenter
    {
        /// <summary>Opens a help topic; the stand-in reports it on standard output.</summary>
        public static void InvokeHelp(string helpFile, string topic, int command)
        {
            Console.WriteLine("; help: " + topic);
        }
    }

    public static partial class SupportResourceUtil
    {
        /// <summary>
        /// The localized text of a resource id. For a command's id (CommandMethod's localized name id) it is the
        /// command's name; an unknown id comes back as it is.
        /// </summary>
        public static string GetString(string id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch { continue; }
                foreach (var type in types)
                {
                    try
                    {
                        foreach (var method in type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance))
                            foreach (Runtime.CommandMethodAttribute a in method.GetCustomAttributes(typeof(Runtime.CommandMethodAttribute), false))
                                if (a.LocalizedNameId == id)
                                    return a.GlobalName;
                    }
                    catch (Exception)
                    {
                        // a type that can't be loaded here (a WPF window under Mono) holds no commands to name
                    }
                }
            }
            return id;
        }
    }
}

namespace EvnoTec.ZaldeLix.Runtime
{
    public static partial class Utilities
    {
        /// <summary>Names that the host keeps in English in the drawing ("_TITLE", "_HEADER", "_DATA") as the user sees them.</summary>
        public static string TranslateReservedString(string reserved)
        {
            switch (reserved)
            {
                case "_TITLE": return "Title";
                case "_HEADER": return "Header";
                case "_DATA": return "Data";
                default: return reserved;
            }
        }
    }
}
