using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetControl;

namespace AutoSpecGenParse
{
    /// <summary>
    /// Holds the spec table: the spreadsheet control rg into which it is loaded, and for each
    /// sheet (by name, in sheet order) the text of its cells by position.
    /// </summary>
    class ParseExcelCells
    {
        public static GridControl rg = new GridControl();
        public static Dictionary<string, Dictionary<KeyValuePair<int, int>, string>> AllContents = new Dictionary<string, Dictionary<KeyValuePair<int, int>, string>>();
        /// <summary>The column of the values beside the heading being parsed.</summary>
        public static int dnBeginColumn;

        public static void LoadFile(string filename)
        {
            rg.Load(filename);
            AllContents.Clear();
            foreach (Worksheet sheet in rg.Worksheets)
            {
                Dictionary<KeyValuePair<int, int>, string> contents = new Dictionary<KeyValuePair<int, int>, string>();
                foreach (Cell cell in sheet.Cells.Where(c => c.Data != null).OrderBy(c => c.Row).ThenBy(c => c.Column))
                {
                    contents.Add(new KeyValuePair<int, int>(cell.Row, cell.Column), cell.Data.ToString());
                }
                AllContents.Add(sheet.Name, contents);
            }
        }

        /// <summary>Row and column of the first cell of the sheet whose text is item; -1, -1 when none.</summary>
        public static KeyValuePair<int, int> getCellFormSheet(string item, string sheetName)
        {
            foreach (KeyValuePair<KeyValuePair<int, int>, string> cell in AllContents[sheetName])
            {
                if (cell.Value == item)
                {
                    return cell.Key;
                }
            }
            return new KeyValuePair<int, int>(-1, -1);
        }

        /// <summary>
        /// The English item name of a heading, from section [ItemCnToEn] of settings.ini (heading=name);
        /// "" when it has none.
        /// </summary>
        public static string transItemCnToEn(string item)
        {
            return Utils.OperateIniFile.ReadIniData("ItemCnToEn", item, "", Path.Combine(Application.StartupPath, "settings.ini"));
        }

        /// <summary>The next row below row whose cell in column col is shown (row not hidden, cell not inside a merged range).</summary>
        public static KeyValuePair<int, int> getNextRowVisibleCell(Worksheet sheet, int row, int col)
        {
            int next = row + 1;
            while (!sheet.IsRowVisible(next) || sheet.Cells[next, col].GetRowspan() == 0)
            {
                next++;
            }
            return new KeyValuePair<int, int>(next, col);
        }
    }
}
