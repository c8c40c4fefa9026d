// Stand-in for DevComponents DotNetBar SuperGrid's grid elements: column, row and cell.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.SuperGrid
{
    public abstract class GridElement
    {
    }

    public class GridColumn : GridElement
    {
        public GridColumn(string name) { Name = name; }

        public string Name { get; }
    }

    public class GridRow : GridElement
    {
        public GridRow(params object[] values) { Values = values ?? new object[0]; }

        internal object[] Values { get; }

        internal DataGridViewRow ViewRow { get; set; }

        /// <summary>The row's position in its grid, -1 before it is added.</summary>
        public int RowIndex { get { return ViewRow == null ? -1 : ViewRow.Index; } }
    }

    public class GridCell : GridElement
    {
        readonly DataGridViewCell cell;

        internal GridCell(DataGridViewCell cell) { this.cell = cell; }

        public object Value
        {
            get { return cell.Value; }
            set { cell.Value = value; }
        }

        public int RowIndex { get { return cell.RowIndex; } }
    }
}
