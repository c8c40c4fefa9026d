// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Internal): the host's UI helpers that its WPF pieces
// (part 017) call: file titles, running commands on a document, system variables, the visual tree, commands, Win32
// wrappers, the screen scale, closing drawing windows, and the Live Preview contracts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.Internal
{
    public static partial class Util
    {
        /// <summary>The file name without its folder, and without its extension when that is one of the given ones (any case).</summary>
        public static string GetFileNameWithoutExtension(string fileName, List<string> extensions)
        {
            string name = Path.GetFileName(fileName ?? "");
            string extension = Path.GetExtension(name);
            if (extensions != null && extensions.Exists(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase)))
                return name.Substring(0, name.Length - extension.Length);
            return name;
        }

        /// <summary>
        /// Runs a command on a document. The stand-in knows the save commands: _qsave saves to the drawing's file,
        /// _saveas asks for a file name; both raise the drawing's SaveComplete, and every command raises CommandEnded.
        /// </summary>
        public static void RunCommand(Document document, string command, bool activateDoc, bool echoCommand, bool echoToCmdline)
        {
            if (activateDoc)
                ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = document;
            string name = command.TrimStart('_', '.').ToUpperInvariant();
            if (echoCommand)
                document.Editor.WriteMessage("\nCommand: " + command + "\n");
            string fileName = null;
            if (name == "QSAVE")
                fileName = string.IsNullOrEmpty(document.Database.Filename) ? document.Name : document.Database.Filename;
            else if (name == "SAVEAS")
            {
                var result = document.Editor.GetString(new EditorInput.PromptStringOptions("\nFile name: ") { AllowSpaces = true });
                if (result.Status == EditorInput.PromptStatus.OK && !string.IsNullOrEmpty(result.StringResult))
                    fileName = result.StringResult;
            }
            if (fileName != null)
            {
                document.Database.SaveAs(fileName, DwgVersion.Current);
                document.Name = document.Database.Filename;
                document.Database.RaiseSaveComplete(document.Database.Filename);
            }
            document.RaiseCommandEnded(name);
        }

        /// <summary>The first descendant of that type in the visual tree, depth first; null when there is none.</summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A system variable as a short; the default when it is missing or not a number.</summary>
        public static short GetSysVarSafely(string name, short defaultValue)
        {
            try
            {
                object value = ApplicationServices.Core.Application.TryGetSystemVariable(name);
                return value == null ? defaultValue : Convert.ToInt16(value);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static ICommand CreateDelegateCommand(Action execute)
        {
            return new ActionCommand(execute);
        }

        private sealed class ActionCommand : ICommand
        {
            private readonly Action m_execute;

            internal ActionCommand(Action execute)
            {
                m_execute = execute;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return m_execute != null;
            }

            public void Execute(object parameter)
            {
                m_execute?.Invoke();
            }
        }
    }

    public static partial class Utils
    {
        private static readonly Dictionary<int, bool> s_flags = new Dictionary<int, bool>();

        /// <summary>A host flag by number (the host sets them, e.g. 276: customization locked); the default when unset.</summary>
        public static bool IsFlagOn(int flag, bool defaultValue)
        {
            bool value;
            return s_flags.TryGetValue(flag, out value) ? value : defaultValue;
        }

        public static void SetFlag(int flag, bool value)
        {
            s_flags[flag] = value;
        }

        /// <summary>The document's DBMOD: the system variable for the active document, else 0.</summary>
        public static int GetDbmodFromDocument(Document document)
        {
            if (document == null || document != ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                return 0;
            object value = ApplicationServices.Core.Application.TryGetSystemVariable("DBMOD");
            return value == null ? 0 : Convert.ToInt32(value);
        }

        /// <summary>Opens dropped drawing files, each in its own window.</summary>
        public static void DropFiles(List<string> files)
        {
            foreach (string file in files)
            {
                Document document = ApplicationServices.Core.Application.DocumentManager.Open(file);
                ApplicationServices.Application.DocumentWindowCollection.Add(document);
            }
        }
    }

    public static partial class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>Whether a file or folder exists at the path.</summary>
        public static bool PathFileExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }

    public static partial class ScaleFactor
    {
        /// <summary>Pixels per device-independent unit of the screen.</summary>
        public static double System
        {
            get { return ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().GetSystemDPIScale(); }
        }
    }

    public static partial class ThicknessExtensions
    {
        /// <summary>The horizontal room a margin takes: left plus right.</summary>
        public static double Width(this Thickness thickness)
        {
            return thickness.Left + thickness.Right;
        }
    }

    public static partial class DocumentWindowUtil
    {
        /// <summary>Closes the document and its window.</summary>
        public static void CloseDocWindow(Document document)
        {
            foreach (var window in new List<ZaldeLix.Windows.DocumentWindow>(ApplicationServices.Application.DocumentWindowCollection))
            {
                if (window.Document == document)
                    ApplicationServices.Application.DocumentWindowCollection.Remove(window);
            }
            ApplicationServices.Core.Application.DocumentManager.Close(document);
        }
    }

    /// <summary>A named Live Preview context (a command's rules or a control).</summary>
    public partial interface IPreviewContext
    {
        string Name { get; set; }

        string Description { get; set; }
    }

    public partial interface ILivePreviewControl
    {
        string Name { get; set; }

        string Description { get; set; }

        PreviewControlType ControlType { get; set; }

        string Rule { get; set; }

        short PreviewDelay { get; set; }
    }

    public partial interface ILivePreviewRule
    {
    }

    public enum PreviewControlType
    {
        Standard = 0,
        Custom = 1,
    }
}

namespace EvnoTec.ZaldeLix.EditorInput
{
    /// <summary>One entry of the command line's history.</summary>
    public partial class CommandHistory
    {
    }
}
