// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): table entities (a grid of text
// cells with row heights, column widths, merged ranges and cell styles), table styles and cell ranges.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public enum RowType
    {
        Unknown = 0,
        DataRow = 1,
        TitleRow = 2,
        HeaderRow = 4,
    }

    public partial class Table : BlockReference
    {
        private List<List<string>> m_cells = new List<List<string>>();
        private List<double> m_rowHeights = new List<double>();
        private List<double> m_columnWidths = new List<double>();
        private List<string> m_rowStyles = new List<string>();
        private readonly List<CellRange> m_merged = new List<CellRange>();
        private readonly Dictionary<long, ObjectId> m_dataLinks = new Dictionary<long, ObjectId>();

        public Table()
        {
            Rows = new RowsCollection(this);
            Columns = new ColumnsCollection(this);
            Cells = new CellsCollection(this);
        }

        public ObjectId TableStyle { get; set; }

        public string TableStyleName
        {
            get
            {
                var style = TableStyle.IsNull ? null : TableStyle.GetObject(OpenMode.ForRead) as TableStyle;
                return style == null ? "" : style.Name;
            }
        }

        public Vector3d Direction { get; set; } = Vector3d.XAxis;

        public RowsCollection Rows { get; }

        public ColumnsCollection Columns { get; }

        public CellsCollection Cells { get; }

        public int NumRows
        {
            get { return m_cells.Count; }
        }

        public int NumColumns
        {
            get { return m_columnWidths.Count; }
        }

        public double Height
        {
            get { return m_rowHeights.Sum(); }
            set { Scale(m_rowHeights, value); }
        }

        public double Width
        {
            get { return m_columnWidths.Sum(); }
            set { Scale(m_columnWidths, value); }
        }

        private static void Scale(List<double> sizes, double total)
        {
            double sum = sizes.Sum();
            for (int i = 0; i < sizes.Count; i++)
                sizes[i] = sum > 0 ? sizes[i] * total / sum : total / sizes.Count;
        }

        public Extents3d? Bounds
        {
            get { return m_cells.Count == 0 ? (Extents3d?)null : GeometricExtents; }
        }

        /// <summary>The table hangs down and right from Position (its top left corner).</summary>
        public override Extents3d GeometricExtents
        {
            get { return new Extents3d(new Point3d(Position.X, Position.Y - Height, Position.Z), new Point3d(Position.X + Width, Position.Y, Position.Z)); }
        }

        public void SetSize(int rows, int columns)
        {
            if (rows < 1 || columns < 1)
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            var cells = new List<List<string>>();
            for (int r = 0; r < rows; r++)
            {
                var row = new List<string>();
                for (int c = 0; c < columns; c++)
                    row.Add(r < m_cells.Count && c < m_cells[r].Count ? m_cells[r][c] : "");
                cells.Add(row);
            }
            m_cells = cells;
            m_rowHeights = Resize(m_rowHeights, rows, DefaultRowHeight);
            m_columnWidths = Resize(m_columnWidths, columns, 2.5 * DefaultRowHeight * 4);
            m_rowStyles = Enumerable.Range(0, rows).Select(r => r < m_rowStyles.Count ? m_rowStyles[r] : "").ToList();
        }

        private static List<double> Resize(List<double> list, int count, double value)
        {
            return Enumerable.Range(0, count).Select(i => i < list.Count ? list[i] : value).ToList();
        }

        private double DefaultRowHeight
        {
            get
            {
                var style = StyleObject;
                return style == null ? 9.0 : 2 * style.VerticalCellMargin + style.TextHeight(RowType.DataRow) * 4.0 / 3.0;
            }
        }

        private TableStyle StyleObject
        {
            get { return TableStyle.IsNull || TableStyle.Database == null ? null : TableStyle.GetObject(OpenMode.ForRead) as TableStyle; }
        }

        private void Check(int row, int column)
        {
            if (row < 0 || row >= m_cells.Count || column < 0 || column >= m_columnWidths.Count)
                throw new Runtime.Exception(ErrorStatus.InvalidIndex, "cell " + row + "," + column);
        }

        public void SetValue(int row, int column, object value)
        {
            Check(row, column);
            m_cells[row][column] = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string TextString(int row, int column)
        {
            Check(row, column);
            return m_cells[row][column];
        }

        public void SetTextString(int row, int column, string text)
        {
            SetValue(row, column, text);
        }

        public void SetRowHeight(double height)
        {
            for (int i = 0; i < m_rowHeights.Count; i++)
                m_rowHeights[i] = height;
        }

        public void SetRowHeight(int row, double height)
        {
            m_rowHeights[row] = height;
        }

        public void SetColumnWidth(double width)
        {
            for (int i = 0; i < m_columnWidths.Count; i++)
                m_columnWidths[i] = width;
        }

        public void SetColumnWidth(int column, double width)
        {
            m_columnWidths[column] = width;
        }

        public void MergeCells(CellRange range)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            m_merged.Add(range);
        }

        public IList<CellRange> MergedRanges
        {
            get { return m_merged; }
        }

        /// <summary>The cell style of a row (column -1), or of each cell of the row.</summary>
        public void SetCellStyle(int row, int column, string styleName)
        {
            if (row >= 0 && row < m_rowStyles.Count)
                m_rowStyles[row] = styleName ?? "";
        }

        public string CellStyle(int row, int column)
        {
            return m_rowStyles[row];
        }

        public ObjectId TextStyle(int row, int column)
        {
            Check(row, column);
            return ObjectId.Null;
        }

        public double GetTextHeight(int row, int column, int contentIndex)
        {
            Check(row, column);
            var style = StyleObject;
            string cellStyle = m_rowStyles[row];
            RowType rt = cellStyle == "_TITLE" ? RowType.TitleRow : cellStyle == "_HEADER" ? RowType.HeaderRow : RowType.DataRow;
            return style == null ? 2.5 : style.TextHeight(rt);
        }

        /// <summary>Links the cell to a data link; with update the link's source fills the table from that cell.</summary>
        public void SetDataLink(int row, int column, ObjectId dataLinkId, bool update)
        {
            Check(row, column);
            m_dataLinks[((long)row << 32) | (uint)column] = dataLinkId;
            if (update && !dataLinkId.IsNull)
                FillLinkedCells(dataLinkId, ((DataLink)dataLinkId.GetObject(OpenMode.ForRead)).ReadSource());
        }

        /// <summary>Writes the linked data into the cells from each cell linked to the link, growing the table as needed.</summary>
        internal void FillLinkedCells(ObjectId dataLinkId, TableContent content)
        {
            foreach (var link in m_dataLinks.Where(l => l.Value == dataLinkId).ToList())
            {
                int row = (int)(link.Key >> 32), column = (int)link.Key;
                SetSize(Math.Max(NumRows, row + content.NumberOfRows), Math.Max(NumColumns, column + content.NumberOfColumns));
                for (int r = 0; r < content.NumberOfRows; r++)
                    for (int c = 0; c < content.NumberOfColumns; c++)
                        SetValue(row + r, column + c, content.GetValue(r, c));
            }
        }

        public ObjectId GetDataLink(int row, int column)
        {
            ObjectId id;
            return m_dataLinks.TryGetValue(((long)row << 32) | (uint)column, out id) ? id : ObjectId.Null;
        }

        public bool HasDataLink
        {
            get { return m_dataLinks.Count > 0; }
        }

        public void GenerateLayout() { }

        public void RecomputeTableBlock(bool forceUpdate) { }

        internal override void WriteExtraFields(List<KeyValuePair<string, string>> fields)
        {
            Func<IEnumerable<double>, string> join = v => string.Join(",", v.Select(d => d.ToString("R", CultureInfo.InvariantCulture)));
            fields.Add(new KeyValuePair<string, string>("RowHeights", join(m_rowHeights)));
            fields.Add(new KeyValuePair<string, string>("ColumnWidths", join(m_columnWidths)));
            for (int r = 0; r < m_cells.Count; r++)
            {
                if (m_rowStyles[r] != "")
                    fields.Add(new KeyValuePair<string, string>("RowStyle" + r, m_rowStyles[r]));
                for (int c = 0; c < m_cells[r].Count; c++)
                    if (m_cells[r][c] != "")
                        fields.Add(new KeyValuePair<string, string>("Cell" + r + "_" + c, m_cells[r][c]));
            }
            foreach (var m in m_merged)
                fields.Add(new KeyValuePair<string, string>("Merged", m.TopRow + "," + m.LeftColumn + "," + m.BottomRow + "," + m.RightColumn));
            foreach (var dl in m_dataLinks)
                fields.Add(new KeyValuePair<string, string>("DataLink" + (dl.Key >> 32) + "_" + (int)dl.Key, dl.Value.Handle.ToString()));
        }

        internal override bool ReadExtraField(string key, string value)
        {
            Func<string, List<double>> split = v => v.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
            if (key == "RowHeights")
            {
                var heights = split(value);
                SetSize(Math.Max(1, heights.Count), Math.Max(1, m_columnWidths.Count));
                m_rowHeights = heights;
            }
            else if (key == "ColumnWidths")
            {
                var widths = split(value);
                SetSize(Math.Max(1, m_rowHeights.Count), Math.Max(1, widths.Count));
                m_columnWidths = widths;
            }
            else if (key.StartsWith("RowStyle", StringComparison.Ordinal))
                m_rowStyles[int.Parse(key.Substring(8), CultureInfo.InvariantCulture)] = value;
            else if (key.StartsWith("Cell", StringComparison.Ordinal))
            {
                var rc = key.Substring(4).Split('_');
                SetValue(int.Parse(rc[0], CultureInfo.InvariantCulture), int.Parse(rc[1], CultureInfo.InvariantCulture), value);
            }
            else if (key == "Merged")
            {
                var v = value.Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                m_merged.Add(CellRange.Create(this, v[0], v[1], v[2], v[3]));
            }
            else if (key.StartsWith("DataLink", StringComparison.Ordinal))
            {
                var rc = key.Substring(8).Split('_');
                m_dataLinks[((long)int.Parse(rc[0]) << 32) | (uint)int.Parse(rc[1])] = new ObjectId(Database, long.Parse(value, NumberStyles.HexNumber));
            }
            else
                return false;
            return true;
        }

        public partial class RowsCollection
        {
            private readonly Table m_table;

            internal RowsCollection(Table table)
            {
                m_table = table;
            }

            public int Count
            {
                get { return m_table.m_cells.Count; }
            }

            public Row this[int index]
            {
                get { return new Row(m_table, index); }
            }
        }

        public partial class Row
        {
            private readonly Table m_table;
            private readonly int m_index;

            internal Row(Table table, int index)
            {
                m_table = table;
                m_index = index;
            }

            public double Height
            {
                get { return m_table.m_rowHeights[m_index]; }
                set { m_table.m_rowHeights[m_index] = value; }
            }
        }

        public partial class ColumnsCollection
        {
            private readonly Table m_table;

            internal ColumnsCollection(Table table)
            {
                m_table = table;
            }

            public int Count
            {
                get { return m_table.m_columnWidths.Count; }
            }

            public Column this[int index]
            {
                get { return new Column(m_table, index); }
            }
        }

        public partial class Column
        {
            private readonly Table m_table;
            private readonly int m_index;

            internal Column(Table table, int index)
            {
                m_table = table;
                m_index = index;
            }

            public double Width
            {
                get { return m_table.m_columnWidths[m_index]; }
                set { m_table.m_columnWidths[m_index] = value; }
            }
        }

        public partial class CellsCollection
        {
            private readonly Table m_table;

            internal CellsCollection(Table table)
            {
                m_table = table;
            }

            public Cell this[int row, int column]
            {
                get { m_table.Check(row, column); return new Cell(m_table, row, column); }
            }
        }

        public partial class Cell
        {
            private readonly Table m_table;

            internal Cell(Table table, int row, int column)
            {
                m_table = table;
                Row = row;
                Column = column;
            }

            public int Row { get; }

            public int Column { get; }

            public string TextString
            {
                get { return m_table.TextString(Row, Column); }
                set { m_table.SetValue(Row, Column, value); }
            }

            public object Value
            {
                get { return m_table.TextString(Row, Column); }
                set { m_table.SetValue(Row, Column, value); }
            }
        }
    }

    /// <summary>A rectangle of cells of a table.</summary>
    public partial class CellRange
    {
        private CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            ParentTable = table;
            TopRow = topRow;
            LeftColumn = leftColumn;
            BottomRow = bottomRow;
            RightColumn = rightColumn;
        }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (topRow < 0 || leftColumn < 0 || bottomRow < topRow || rightColumn < leftColumn)
                throw new Runtime.Exception(ErrorStatus.InvalidIndex);
            return new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        }

        public Table ParentTable { get; }

        public int TopRow { get; }

        public int LeftColumn { get; }

        public int BottomRow { get; }

        public int RightColumn { get; }
    }

    /// <summary>A table style: text heights of title, header and data rows, and cell margins.</summary>
    public partial class TableStyle : DBObject
    {
        public string Name { get; set; } = "";

        public double TitleTextHeight { get; set; } = 4.5;

        public double HeaderTextHeight { get; set; } = 3.5;

        public double DataTextHeight { get; set; } = 2.5;

        public double HorizontalCellMargin { get; set; } = 1.5;

        public double VerticalCellMargin { get; set; } = 1.5;

        public bool IsTitleSuppressed { get; set; }

        public bool IsHeaderSuppressed { get; set; }

        /// <summary>The cell style names, "|"-separated.</summary>
        public string CellStyleNames { get; set; } = "_TITLE|_HEADER|_DATA";

        public System.Collections.Specialized.StringCollection CellStyles
        {
            get
            {
                var c = new System.Collections.Specialized.StringCollection();
                c.AddRange(CellStyleNames.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                return c;
            }
        }

        public double TextHeight(RowType rowType)
        {
            switch (rowType)
            {
                case RowType.TitleRow: return TitleTextHeight;
                case RowType.HeaderRow: return HeaderTextHeight;
                default: return DataTextHeight;
            }
        }
    }
}
