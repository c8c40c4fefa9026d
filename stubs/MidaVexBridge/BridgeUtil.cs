// Stand-in for the CAD host's bridge assembly EvnoTec.ZaldeLix.MidaVexBridge: the data-extraction options kept
// for the user (in the registry, as the host keeps its settings), sheet-set file lists, and the host dialogs and
// prompts that the wizard opens, asked on the command line as the host stand-in asks its prompts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using Microsoft.Win32;

namespace EvnoTec.ZaldeLix.MidaVexBridge
{
    public static partial class BridgeUtil
    {
        private const string OptionsKey = @"Software\EvnoTec\ZaldeLix\DataExtraction";

        /// <summary>Option n of the data extraction (0/1 ask before deleting drawings/folders, 2 default extract
        /// flags, 3 export type, 4 Excel file type); -1 when it was never set.</summary>
        public static int GetDxDelConfOption(int option)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(OptionsKey))
            {
                object value = key == null ? null : key.GetValue("Option" + option);
                return value is int ? (int)value : -1;
            }
        }

        public static void SetDxDelConfOption(int option, int value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OptionsKey))
                key.SetValue("Option" + option, value, RegistryValueKind.DWord);
        }

        /// <summary>Empties the in-place text editor's buffer; the stand-in has no in-place editor.</summary>
        public static void ClearActiveDocTextEditorBuffer()
        {
        }

        /// <summary>Asks for a string on the command line; false when cancelled.</summary>
        public static bool GetStringC(bool allowSpaces, string prompt, ref string value)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;
            var result = doc.Editor.GetString(new PromptStringOptions(prompt) { AllowSpaces = allowSpaces });
            if (result.Status != PromptStatus.OK)
                return false;
            value = result.StringResult;
            return true;
        }

        /// <summary>
        /// The drawings of a sheet set. The stand-in's sheet set file is text: one drawing path a line, relative to
        /// the sheet set's folder or absolute; "#" starts a comment.
        /// </summary>
        public static void GetFileListsInSheetSet(string sheetSetPath, List<string> files)
        {
            if (!File.Exists(sheetSetPath))
                return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(sheetSetPath));
            foreach (var line in File.ReadAllLines(sheetSetPath).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal)))
                files.Add(Path.GetFullPath(Path.IsPathRooted(line) ? line : Path.Combine(dir, line)));
        }

        /// <summary>
        /// The table style dialog: asks for the style to use; a new name makes a style of that name (a copy of the
        /// current one's values) in the active drawing.
        /// </summary>
        public static void ShowTableStyleDialogEx(ref string tableStyleName, IntPtr owner)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            var result = doc.Editor.GetString(new PromptStringOptions("Table style name:") { AllowSpaces = true });
            if (result.Status != PromptStatus.OK || string.IsNullOrWhiteSpace(result.StringResult))
                return;
            string name = result.StringResult.Trim();
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var styles = (DBDictionary)tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite);
                if (!styles.Contains(name))
                {
                    var current = (TableStyle)tr.GetObject(db.Tablestyle, OpenMode.ForRead);
                    var style = new TableStyle
                    {
                        Name = name,
                        TitleTextHeight = current.TitleTextHeight,
                        HeaderTextHeight = current.HeaderTextHeight,
                        DataTextHeight = current.DataTextHeight,
                        HorizontalCellMargin = current.HorizontalCellMargin,
                        VerticalCellMargin = current.VerticalCellMargin,
                    };
                    styles.SetAt(name, style);
                    tr.AddNewlyCreatedDBObject(style, true);
                }
                tr.Commit();
            }
            tableStyleName = name;
        }

        /// <summary>
        /// The save dialog of the external file: asks for the path (xlsx, csv or txt); fileType becomes 1, 2 or 3
        /// by its extension. False when cancelled.
        /// </summary>
        public static bool ShowSaveExcelFileDialog(ref string fileName, string title, ref int fileType)
        {
            string line = Editor.Ask(title + " (xlsx;csv;txt)" + (string.IsNullOrEmpty(fileName) ? "" : " <" + fileName + ">") + ":");
            if (line == null)
                return false;
            line = line.Trim();
            if (line.Length == 0)
                line = fileName ?? "";
            if (line.Length == 0)
                return false;
            fileName = line;
            switch (Path.GetExtension(line).ToLowerInvariant())
            {
                case ".csv": fileType = 2; break;
                case ".txt": fileType = 3; break;
                default: fileType = 1; break;
            }
            return true;
        }
    }
}

namespace EvnoTec.ZaldeLix.MidaVexBridge.ViewModels
{
    /// <summary>Only imported by the wizard's output step so far.</summary>
    public static partial class BridgeViewModels
    {
    }
}
