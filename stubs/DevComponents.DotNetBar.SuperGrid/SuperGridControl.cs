// Stand-in for DevComponents DotNetBar SuperGrid's SuperGridControl: a control that shows its
// primary grid in a WinForms DataGridView.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.SuperGrid
{
    public class SuperGridControl : Control
    {
        public SuperGridControl()
        {
            var view = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                BackgroundColor = System.Drawing.SystemColors.Window
            };
            Controls.Add(view);
            PrimaryGrid = new GridPanel(view);
        }

        public GridPanel PrimaryGrid { get; }

        /// <summary>The library's licence key; the stand-in keeps it and checks nothing.</summary>
        public string LicenseKey { get; set; }
    }
}
