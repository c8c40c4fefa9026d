// Stand-in for DevComponents DotNetBar SuperGrid's GridPanel, its column and row collections and
// the enums of its look: the rows and cells are those of the DataGridView that shows them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.SuperGrid
{
    public enum GridLines { None, Horizontal, Vertical, Both }

    public enum ColumnAutoSizeMode { None, AllCellsAndColumnHeader, DisplayedCellsAndColumnHeader }

    public class GridPanel
    {
        readonly DataGridView view;
        bool showRowGridIndex;

        internal GridPanel(DataGridView view)
        {
            this.view = view;
            Columns = new GridColumnCollection(view);
            Rows = new GridRowCollection(view);
            view.RowPostPaint += PaintRowIndex;
        }

        public GridColumnCollection Columns { get; }

        public GridRowCollection Rows { get; }

        /// <summary>The cell at a row and column, or null where there is none.</summary>
        public GridCell GetCell(int rowIndex, int columnIndex)
        {
            if (rowIndex < 0 || rowIndex >= view.Rows.Count || columnIndex < 0 || columnIndex >= view.Columns.Count) return null;
            return new GridCell(view.Rows[rowIndex].Cells[columnIndex]);
        }

        /// <summary>Inserts an empty row at the index.</summary>
        public void InsertRow(int index)
        {
            view.Rows.Insert(index, Rows.NewViewRow(new GridRow()));
        }

        public int SelectedRowCount { get { return view.SelectedRows.Count; } }

        public int SelectedCellCount { get { return view.SelectedCells.Count; } }

        /// <summary>The selected rows, top down, as they are now.</summary>
        public List<GridElement> GetSelectedRows()
        {
            return view.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => (GridElement)GridRowCollection.RowOf(r)).ToList();
        }

        /// <summary>The selected cells, top down and left to right, as they are now.</summary>
        public List<GridElement> GetSelectedCells()
        {
            return view.SelectedCells.Cast<DataGridViewCell>().OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).Select(c => (GridElement)new GridCell(c)).ToList();
        }

        /// <summary>Lines in the empty area below the rows; a DataGridView draws none there.</summary>
        public bool ShowWhitespaceRowLines { get; set; }

        /// <summary>
        /// SuperGrid's property shades alternate columns. This stub instead shades alternate rows
        /// through the DataGridView, and it reads true only while that back colour is AliceBlue.
        /// </summary>
        public bool UseAlternateColumnStyle
        {
            get { return view.AlternatingRowsDefaultCellStyle.BackColor == Color.AliceBlue; }
            set { view.AlternatingRowsDefaultCellStyle.BackColor = value ? Color.AliceBlue : Color.Empty; }
        }

        public GridLines GridLines
        {
            get
            {
                switch (view.CellBorderStyle)
                {
                    case DataGridViewCellBorderStyle.None: return GridLines.None;
                    case DataGridViewCellBorderStyle.SingleHorizontal: return GridLines.Horizontal;
                    case DataGridViewCellBorderStyle.SingleVertical: return GridLines.Vertical;
                    default: return GridLines.Both;
                }
            }
            set
            {
                view.CellBorderStyle = value == GridLines.None ? DataGridViewCellBorderStyle.None
                    : value == GridLines.Horizontal ? DataGridViewCellBorderStyle.SingleHorizontal
                    : value == GridLines.Vertical ? DataGridViewCellBorderStyle.SingleVertical
                    : DataGridViewCellBorderStyle.Single;
            }
        }

        /// <summary>Numbers the rows from 1 in their headers.</summary>
        public bool ShowRowGridIndex
        {
            get { return showRowGridIndex; }
            set { showRowGridIndex = value; view.Invalidate(); }
        }

        /// <summary>Filter rows under the column headers; the DataGridView offers none, so it stays off.</summary>
        public bool EnableColumnFiltering { get; set; }

        public ColumnAutoSizeMode ColumnAutoSizeMode
        {
            get
            {
                return view.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.AllCells ? ColumnAutoSizeMode.AllCellsAndColumnHeader
                    : view.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.DisplayedCells ? ColumnAutoSizeMode.DisplayedCellsAndColumnHeader
                    : ColumnAutoSizeMode.None;
            }
            set
            {
                view.AutoSizeColumnsMode = value == ColumnAutoSizeMode.AllCellsAndColumnHeader ? DataGridViewAutoSizeColumnsMode.AllCells
                    : value == ColumnAutoSizeMode.DisplayedCellsAndColumnHeader ? DataGridViewAutoSizeColumnsMode.DisplayedCells
                    : DataGridViewAutoSizeColumnsMode.None;
            }
        }

        void PaintRowIndex(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (!showRowGridIndex) return;
            var header = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, view.RowHeadersWidth, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), view.RowHeadersDefaultCellStyle.Font ?? view.Font,
                header, view.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }
    }

    public class GridColumnCollection
    {
        readonly DataGridView view;

        internal GridColumnCollection(DataGridView view) { this.view = view; }

        public void Add(GridColumn column)
        {
            view.Columns.Add(new DataGridViewTextBoxColumn { Name = column.Name, HeaderText = column.Name });
        }
    }

    public class GridRowCollection
    {
        readonly DataGridView view;

        internal GridRowCollection(DataGridView view) { this.view = view; }

        public int Count { get { return view.Rows.Count; } }

        /// <summary>Appends the row; values beyond the columns are left out.</summary>
        public void Add(GridRow row)
        {
            view.Rows.Add(NewViewRow(row));
        }

        public void Remove(GridElement row)
        {
            view.Rows.Remove(((GridRow)row).ViewRow);
        }

        internal DataGridViewRow NewViewRow(GridRow row)
        {
            var viewRow = new DataGridViewRow();
            viewRow.CreateCells(view);
            for (int i = 0; i < Math.Min(row.Values.Length, viewRow.Cells.Count); i++) viewRow.Cells[i].Value = row.Values[i];
            viewRow.Tag = row;
            row.ViewRow = viewRow;
            return viewRow;
        }

        internal static GridRow RowOf(DataGridViewRow viewRow)
        {
            return (GridRow)viewRow.Tag;
        }
    }
}
