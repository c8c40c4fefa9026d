// Stand-in for the spreadsheet control that holds 001's spec table: a control with worksheets of
// cells (value, address, row and column spans of merged ranges, hidden rows), loaded from .xlsx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetControl
{
    public class GridControl : Control
    {
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();

        /// <summary>The sheet shown; the first one after a load.</summary>
        public Worksheet CurrentWorksheet { get; set; }

        /// <summary>Replaces the worksheets with those of an .xlsx file, in workbook order.</summary>
        public void Load(string path)
        {
            Worksheets.Clear();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, false))
            {
                WorkbookPart book = doc.WorkbookPart;
                List<string> shared = book.SharedStringTablePart == null ? new List<string>()
                    : book.SharedStringTablePart.SharedStringTable.Elements<X.SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (X.Sheet sheet in book.Workbook.Sheets.Elements<X.Sheet>())
                {
                    Worksheet ws = new Worksheet(sheet.Name);
                    X.Worksheet data = ((WorksheetPart)book.GetPartById(sheet.Id)).Worksheet;
                    foreach (X.Row row in data.Descendants<X.Row>())
                    {
                        if (row.Hidden != null && row.Hidden.Value) ws.HiddenRows.Add((int)row.RowIndex.Value - 1);
                        foreach (X.Cell c in row.Elements<X.Cell>())
                        {
                            int[] rc = Worksheet.Position(c.CellReference);
                            ws.Cells[rc[0], rc[1]].Data = Value(c, shared);
                        }
                    }
                    foreach (X.MergeCell merge in data.Descendants<X.MergeCell>())
                    {
                        string[] ends = merge.Reference.Value.Split(':');
                        ws.Merge(Worksheet.Position(ends[0]), Worksheet.Position(ends[1]));
                    }
                    Worksheets.Add(ws);
                }
            }
            CurrentWorksheet = Worksheets.FirstOrDefault();
        }

        private static object Value(X.Cell c, List<string> shared)
        {
            string text = c.CellValue?.Text;
            if (c.DataType != null && c.DataType.Value == X.CellValues.SharedString) return shared[int.Parse(text)];
            if (c.DataType != null && c.DataType.Value == X.CellValues.InlineString) return c.InlineString?.InnerText;
            if (text == null) return null;
            double d;
            if ((c.DataType == null || c.DataType.Value == X.CellValues.Number)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            return text;
        }
    }

    public class Worksheet
    {
        public string Name { get; }
        public CellCollection Cells { get; }
        internal HashSet<int> HiddenRows = new HashSet<int>();

        public Worksheet(string name)
        {
            Name = name;
            Cells = new CellCollection();
        }

        public bool IsRowVisible(int row) => !HiddenRows.Contains(row);

        /// <summary>Row and column (from 0) of an address such as "B3".</summary>
        internal static int[] Position(string address)
        {
            Match m = Regex.Match(address, "^([A-Z]+)([0-9]+)$");
            int col = m.Groups[1].Value.Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1) - 1;
            return new[] { int.Parse(m.Groups[2].Value) - 1, col };
        }

        /// <summary>The first cell of a range spans it; the cells it covers span nothing.</summary>
        internal void Merge(int[] from, int[] to)
        {
            for (int r = from[0]; r <= to[0]; r++)
                for (int c = from[1]; c <= to[1]; c++)
                    Cells[r, c].rowspan = Cells[r, c].colspan = 0;
            Cells[from[0], from[1]].rowspan = to[0] - from[0] + 1;
            Cells[from[0], from[1]].colspan = to[1] - from[1] + 1;
        }
    }

    public class CellCollection : IEnumerable<Cell>
    {
        private readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();

        /// <summary>The cell at row and column (from 0); an empty one where nothing was loaded.</summary>
        public Cell this[int row, int col]
        {
            get
            {
                Cell cell;
                if (!cells.TryGetValue(((long)row << 32) | (uint)col, out cell))
                {
                    cell = new Cell(row, col);
                    cells[((long)row << 32) | (uint)col] = cell;
                }
                return cell;
            }
        }

        /// <summary>The cells that hold something or were asked for, in the order they came.</summary>
        public IEnumerator<Cell> GetEnumerator() => cells.Values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Cell
    {
        internal int rowspan = 1, colspan = 1;
        public int Row { get; }
        public int Column { get; }
        public object Data { get; set; }

        public Cell(int row, int col)
        {
            Row = row;
            Column = col;
        }

        /// <summary>The address such as "B3".</summary>
        public string Address
        {
            get
            {
                string letters = "";
                for (int c = Column + 1; c > 0; c = (c - 1) / 26) letters = (char)('A' + (c - 1) % 26) + letters;
                return letters + (Row + 1);
            }
        }

        public int GetRowspan() => rowspan;
        public int GetColspan() => colspan;
    }
}
