// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Windows): the host's file dialogs. The stand-in asks
// for the file name(s) on the command line (several separated by ";"); an empty answer cancels.
using System;
using System.Linq;
using EvnoTec.ZaldeLix.EditorInput;
using DialogResult = System.Windows.Forms.DialogResult;

namespace EvnoTec.ZaldeLix.Windows
{
    public partial class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            None = 0,
            DefaultIsFolder = 8,
            ForceDefaultFolder = 16,
            SearchPath = 32,
            AllowAnyExtension = 4,
            AllowMultiple = 8192,
            NoUrls = 512,
            NoFtpSites = 1024,
        }

        private string[] m_files = new string[0];

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
        {
            Title = title;
            DefaultName = defaultName;
            Extension = extension;
            DialogName = dialogName;
            Flags = flags;
        }

        public string Title { get; }

        public string DefaultName { get; }

        /// <summary>Extensions separated by ";" ("dwg;dst").</summary>
        public string Extension { get; }

        public string DialogName { get; }

        public OpenFileDialogFlags Flags { get; }

        public string Filename
        {
            get { return m_files.FirstOrDefault() ?? ""; }
        }

        public string[] GetFilenames()
        {
            return (string[])m_files.Clone();
        }

        public DialogResult ShowDialog()
        {
            // Extension only labels the prompt, DefaultName and DialogName go unused and no file
            // is checked, where the host's dialog filters by these extensions and offers the
            // default name.
            string line = Editor.Ask(Title + " (" + Extension + "):");
            if (string.IsNullOrWhiteSpace(line))
                return DialogResult.Cancel;
            m_files = line.Split(';').Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
            if (!Flags.HasFlag(OpenFileDialogFlags.AllowMultiple))
                m_files = m_files.Take(1).ToArray();
            return DialogResult.OK;
        }
    }

    public partial class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            None = 0,
            AllowAnyExtension = 4,
            DefaultIsFolder = 8,
            ForceDefaultFolder = 16,
            DoNotWarnIfFileExist = 32,
            NoUrls = 512,
            NoFtpSites = 1024,
        }

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
        {
            Title = title;
            DefaultName = defaultName;
            Extension = extension;
            DialogName = dialogName;
            Flags = flags;
        }

        public string Title { get; }

        public string DefaultName { get; }

        public string Extension { get; }

        public string DialogName { get; }

        public SaveFileDialogFlags Flags { get; }

        public string Filename { get; private set; } = "";

        public DialogResult ShowDialog()
        {
            // An existing file is accepted without warning whatever DoNotWarnIfFileExist says, and
            // no extension is added; the host's dialog warns before overwriting unless that flag
            // is set.
            string line = Editor.Ask(Title + " (" + Extension + ")" + (string.IsNullOrEmpty(DefaultName) ? "" : " <" + DefaultName + ">") + ":");
            if (line == null)
                return DialogResult.Cancel;
            line = line.Trim();
            if (line.Length == 0)
                line = DefaultName ?? "";
            if (line.Length == 0)
                return DialogResult.Cancel;
            Filename = line;
            return DialogResult.OK;
        }
    }
}
