/*
 * Loads three delimited text files from a temp\pdms folder two levels above the startup directory
 * into editable grids, one per tab, and writes them back to those files on request. Form1_Load
 * builds the tab control and calls the three Read methods in a fixed order, so tab indices 0, 1
 * and 2 hold Color, CompToSkey and SkeyToType, which the save-all handler depends on. The Read
 * methods set the three path fields that the save methods later write to. A single context menu is
 * attached to every panel, and each handler finds its grid as the first control of the selected
 * panel.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.SuperGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace pdmsconfig
{

    public partial class Form1 : Office2007Form
    {
        /// <summary>
        /// Holds the three tabs; Form1_Load fills it and adds it to the form.
        /// </summary>
        SuperTabControl tab = new SuperTabControl();
        /// <summary>
        /// Shared by all three panels, so its handlers work out which grid to act on from
        /// tab.SelectedPanel rather than from the sender.
        /// </summary>
        ContextMenuStrip contextMenu = new ContextMenuStrip();
        /// <summary>
        /// File paths stay empty until a Read method runs, so the save methods rely on Form1_Load
        /// having completed.
        /// </summary>
        string colorIdx = "";
        string compIdx = "";
        string typeIdx = "";
        public Form1()
        {
            // InitializeComponent hooks up Form1_Load, which is where the tabs and grids are
            // built, after this constructor returns.
            InitializeComponent();

            // 启用玻璃窗体
            this.EnableGlass = true;
            // 展示在窗体中心位置
            this.StartPosition = FormStartPosition.CenterScreen;

            // The order of these items in AddRange sets the menu order: save current tab, save
            // all, insert row, delete row.
            ToolStripMenuItem StripMenuItem0 = new ToolStripMenuItem();
            ToolStripMenuItem StripMenuItem1 = new ToolStripMenuItem();
            ToolStripMenuItem StripMenuItem2 = new ToolStripMenuItem();
            ToolStripMenuItem StripMenuItem3 = new ToolStripMenuItem();

            this.contextMenu.Items.AddRange(new ToolStripItem[] {
            StripMenuItem0,
            StripMenuItem1,
            StripMenuItem2,
            StripMenuItem3});

            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new Size(181, 70);

            // Each item's Click event is wired to the handler of the same name further down.
            StripMenuItem0.Name = "保存当前页ToolStripMenuItem";
            StripMenuItem0.Size = new Size(180, 22);
            StripMenuItem0.Text = "保存当前页";
            StripMenuItem0.Click += new System.EventHandler(this.保存当前页ToolStripMenuItem_Click);

            StripMenuItem1.Name = "保存所有ToolStripMenuItem";
            StripMenuItem1.Size = new Size(180, 22);
            StripMenuItem1.Text = "保存所有";
            StripMenuItem1.Click += new System.EventHandler(this.保存所有ToolStripMenuItem_Click);

            StripMenuItem2.Name = "插入行ToolStripMenuItem";
            StripMenuItem2.Size = new Size(180, 22);
            StripMenuItem2.Text = "插入行";
            StripMenuItem2.Click += new System.EventHandler(this.插入行ToolStripMenuItem_Click);

            StripMenuItem3.Name = "删除行ToolStripMenuItem";
            StripMenuItem3.Size = new Size(180, 22);
            StripMenuItem3.Text = "删除行";
            StripMenuItem3.Click += new System.EventHandler(this.删除行ToolStripMenuItem_Click);
        }

        /// <summary>
        /// Treats null, or any value whose ToString is empty, as blank; a freshly inserted row has
        /// null cells and counts as blank.
        /// </summary>
        bool checkValid(object v)
        {
            if(v == null || v.ToString() == "")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the whole file from the grid: each row with at least one nonblank cell becomes
        /// "col0|col1" plus CRLF, and rows where both cells are blank are dropped. A null cell
        /// concatenates as empty text, so ACAD "1" with an empty PDMS gives "1|".
        /// </summary>
        void saveColor(SuperTabControlPanel p)
        {
            SuperGridControl grid = (SuperGridControl)p.Controls[0];
            string guanxian = "";
            for (int i = 0; i < grid.PrimaryGrid.Rows.Count; i++)
            {
                if( checkValid(grid.PrimaryGrid.GetCell(i, 0).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 1).Value))
                {
                    guanxian += grid.PrimaryGrid.GetCell(i, 0).Value;
                    guanxian += '|';
                    guanxian += grid.PrimaryGrid.GetCell(i, 1).Value;
                    guanxian += "\r\n";
                }
            }
            // WriteAllText replaces the file's contents, so a grid with no kept rows leaves an
            // empty file.
            File.WriteAllText(colorIdx, guanxian);
        }

        /// <summary>
        /// Writes the first six cells joined by commas, then '|' and the seventh cell, matching the
        /// layout ReadCompConfig splits. For example, cells a, b, c, d, e, f, g produce the line
        /// "a,b,c,d,e,f|g". A row is kept when any of its first six cells is nonblank.
        /// </summary>
        void saveComp(SuperTabControlPanel p)
        {
            SuperGridControl grid = (SuperGridControl)p.Controls[0];
            string guanxian = "";
            for (int i = 0; i < grid.PrimaryGrid.Rows.Count; i++)
            {
                if (checkValid(grid.PrimaryGrid.GetCell(i, 0).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 1).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 2).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 3).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 4).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 5).Value))
                {
                    guanxian += grid.PrimaryGrid.GetCell(i, 0).Value;
                    guanxian += ',';
                    guanxian += grid.PrimaryGrid.GetCell(i, 1).Value;
                    guanxian += ',';
                    guanxian += grid.PrimaryGrid.GetCell(i, 2).Value;
                    guanxian += ',';
                    guanxian += grid.PrimaryGrid.GetCell(i, 3).Value;
                    guanxian += ',';
                    guanxian += grid.PrimaryGrid.GetCell(i, 4).Value;
                    guanxian += ',';
                    guanxian += grid.PrimaryGrid.GetCell(i, 5).Value;
                    guanxian += '|';
                    guanxian += grid.PrimaryGrid.GetCell(i, 6).Value;
                    guanxian += "\r\n";
                }
            }
            File.WriteAllText(compIdx, guanxian);
        }

        /// <summary>
        /// Uses the same "col0|col1" line format and blank-row rule as saveColor, writing to the
        /// SkeyToType file.
        /// </summary>
        void saveType(SuperTabControlPanel p)
        {
            SuperGridControl grid = (SuperGridControl)p.Controls[0];
            string guanxian = "";
            for (int i = 0; i < grid.PrimaryGrid.Rows.Count; i++)
            {
                if (checkValid(grid.PrimaryGrid.GetCell(i, 0).Value) || checkValid(grid.PrimaryGrid.GetCell(i, 1).Value))
                {
                    guanxian += grid.PrimaryGrid.GetCell(i, 0).Value;
                    guanxian += '|';
                    guanxian += grid.PrimaryGrid.GetCell(i, 1).Value;
                    guanxian += "\r\n";
                }
            }
            File.WriteAllText(typeIdx, guanxian);
        }


        /// <summary>
        /// Chooses the save routine by tab caption. The captions must match the text set in the
        /// Read methods exactly; any other caption saves nothing.
        /// </summary>
        private void 保存当前页ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SuperTabItem tabp = tab.SelectedTab;
            if(tabp.Text == "Color")
            {
                saveColor(tab.SelectedPanel);
            }
            else if (tabp.Text == "CompToSkey")
            {
                saveComp(tab.SelectedPanel);
            }
            else if (tabp.Text == "SkeyToType")
            {
                saveType(tab.SelectedPanel);
            }
        }

        /// <summary>
        /// Looks up the panels by position, so it depends on Form1_Load creating the tabs in Color,
        /// CompToSkey, SkeyToType order and on each tab's AttachedControl being set to its panel.
        /// </summary>
        private void 保存所有ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SuperTabControlPanel p;
            p = (SuperTabControlPanel)((SuperTabItem)tab.Tabs[0]).AttachedControl;
            saveColor(p);

            p = (SuperTabControlPanel)((SuperTabItem)tab.Tabs[1]).AttachedControl;
            saveComp(p);

            p = (SuperTabControlPanel)((SuperTabItem)tab.Tabs[2]).AttachedControl;
            saveType(p);
        }

        /// <summary>
        /// Inserts a new row at the index of the first selected row. If no row is selected, it uses
        /// the row of the first selected cell, and with nothing selected it inserts at index 0.
        /// </summary>
        private void 插入行ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SuperGridControl g = (SuperGridControl)tab.SelectedPanel.Controls[0];    
            if(g.PrimaryGrid.SelectedRowCount > 0)
            {
                g.PrimaryGrid.InsertRow(((GridRow)g.PrimaryGrid.GetSelectedRows()[0]).RowIndex);
            }
            else if(g.PrimaryGrid.SelectedCellCount > 0)
            {
                g.PrimaryGrid.InsertRow(((GridCell)g.PrimaryGrid.GetSelectedCells()[0]).RowIndex);
            }
            else
            {
                g.PrimaryGrid.InsertRow(0);
            }
        }

        /// <summary>
        /// Acts only on whole-row selections; when only cells are selected, this returns without
        /// removing anything.
        /// </summary>
        private void 删除行ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SuperGridControl g = (SuperGridControl)tab.SelectedPanel.Controls[0];
            if (g.PrimaryGrid.SelectedRowCount <= 0)
            {
                return;
            }
            // Each selected row is removed from the grid's Rows; the change reaches the file only
            // after a save.
            foreach (GridElement r in g.PrimaryGrid.GetSelectedRows())
            {
                g.PrimaryGrid.Rows.Remove(r);
            }
        }

        /// <summary>
        /// 创建TAB
        /// </summary>
        void ReadColorConfig()
        {
            colorIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "coloridx.dat");
            compIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "CompDataToSkey.dat");
            typeIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "SkeyToType.dat");

            SuperTabItem tabItem = new SuperTabItem();
            tabItem.GlobalItem = false;
            tabItem.Text = "Color";

            SuperTabControlPanel top = new SuperTabControlPanel();
            SuperGridControl grid = new SuperGridControl();
            grid.LicenseKey = "YOUR-SUPERGRID-LICENSE-KEY";
            
            // The column order must match the field order saveColor writes: column 0 is written
            // before the '|' and column 1 after it.
            grid.PrimaryGrid.Columns.Add(new GridColumn("ACAD"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("PDMS"));

            grid.Dock = DockStyle.Fill;
            grid.PrimaryGrid.ShowWhitespaceRowLines = true;
            grid.PrimaryGrid.UseAlternateColumnStyle = true;
            grid.PrimaryGrid.GridLines = GridLines.Both;
            grid.PrimaryGrid.ShowRowGridIndex = true;
            grid.PrimaryGrid.EnableColumnFiltering = false;
            grid.PrimaryGrid.ColumnAutoSizeMode = ColumnAutoSizeMode.DisplayedCellsAndColumnHeader;

            // A missing file makes ReadAllLines throw, and the exception propagates out of
            // Form1_Load.
            string[] a = File.ReadAllLines(colorIdx);

            foreach (string i in a)
            {
                // Splitting on '|' gives one cell per field, so "1|2" fills ACAD with "1" and PDMS
                // with "2".
                string[] j = i.Split('|');

                grid.PrimaryGrid.Rows.Add(new GridRow(j));
            }

            top.Dock = DockStyle.Fill;
            top.Location = new Point(0, 0);
            top.TabIndex = 0;
            top.TabItem = tabItem;
            // Attaching the shared menu here lets a right-click on any tab's panel open the same
            // four commands.
            top.ContextMenuStrip = contextMenu;

            // The save-all handler reads this link back through tab.Tabs[n] to find the panel, and
            // from it the grid.
            tabItem.AttachedControl = top;

            // The grid must be the panel's first control, because every handler reads it as
            // Controls[0].
            top.Controls.Add(grid);
            tab.Tabs.Add(tabItem);
            tab.Controls.Add(top);
        }

        void ReadCompConfig()
        {
            colorIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "coloridx.dat");
            compIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "CompDataToSkey.dat");
            typeIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "SkeyToType.dat");

            SuperTabItem tabItem = new SuperTabItem();
            tabItem.GlobalItem = false;
            // Caption must stay "CompToSkey" to match the save-current-tab dispatch.
            tabItem.Text = "CompToSkey";

            SuperTabControlPanel top = new SuperTabControlPanel();
            SuperGridControl grid = new SuperGridControl();
            grid.LicenseKey = "YOUR-SUPERGRID-LICENSE-KEY";
            
            // The seven columns map to the six comma fields and the trailing '|' field that
            // saveComp writes back.
            grid.PrimaryGrid.Columns.Add(new GridColumn("ITEM"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("TYPE"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("END1"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("END2"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("END3"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("END4"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("SKEY"));

            grid.Dock = DockStyle.Fill;
            grid.PrimaryGrid.ShowWhitespaceRowLines = true;
            grid.PrimaryGrid.UseAlternateColumnStyle = true;
            grid.PrimaryGrid.GridLines = GridLines.Both;
            grid.PrimaryGrid.ShowRowGridIndex = true;
            grid.PrimaryGrid.EnableColumnFiltering = false;
            // Sizes columns by all rows rather than only the displayed ones, unlike the other two
            // grids.
            grid.PrimaryGrid.ColumnAutoSizeMode = ColumnAutoSizeMode.AllCellsAndColumnHeader;
            
            string[] a = File.ReadAllLines(compIdx);

            foreach (string i in a)
            {
                // Splits the line on commas first, then splits only the last comma field on '|' to
                // separate the sixth value from the seventh. For "a,b,c,d,e,f|g", j has six parts
                // and k is ["f","g"]. The loop copies a through e, then f and g are appended,
                // giving seven cells.
                string[] j = i.Split(',');
                string[] k = j[j.Length - 1].Split('|');
                List<string> w = new List<string>();
                for(int r = 0; r < j.Length-1; r++)
                {
                    w.Add(j[r]);
                }
                w.Add(k[0]);
                w.Add(k[1]);
                grid.PrimaryGrid.Rows.Add(new GridRow(w.ToArray()));
            }

            top.Dock = DockStyle.Fill;
            top.Location = new Point(0, 0);
            top.TabIndex = 0;
            top.TabItem = tabItem;
            top.ContextMenuStrip = contextMenu;

            tabItem.AttachedControl = top;

            top.Controls.Add(grid);
            tab.Tabs.Add(tabItem);
            tab.Controls.Add(top);
        }

        void ReadTypeConfig()
        {
            colorIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "coloridx.dat");
            compIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "CompDataToSkey.dat");
            typeIdx = Path.Combine(Application.StartupPath, "..", "..", "temp", "pdms", "SkeyToType.dat");

            SuperTabItem tabItem = new SuperTabItem();
            tabItem.GlobalItem = false;
            tabItem.Text = "SkeyToType";

            SuperTabControlPanel top = new SuperTabControlPanel();
            SuperGridControl grid = new SuperGridControl();
            grid.LicenseKey = "YOUR-SUPERGRID-LICENSE-KEY";
            
            // SKEY becomes the part before '|' and TYPE the part after it, mirroring saveType.
            grid.PrimaryGrid.Columns.Add(new GridColumn("SKEY"));
            grid.PrimaryGrid.Columns.Add(new GridColumn("TYPE"));

            grid.Dock = DockStyle.Fill;
            grid.PrimaryGrid.ShowWhitespaceRowLines = true;
            grid.PrimaryGrid.UseAlternateColumnStyle = true;
            grid.PrimaryGrid.GridLines = GridLines.Both;
            grid.PrimaryGrid.ShowRowGridIndex = true;
            grid.PrimaryGrid.EnableColumnFiltering = false;
            grid.PrimaryGrid.ColumnAutoSizeMode = ColumnAutoSizeMode.DisplayedCellsAndColumnHeader;

            string[] a = File.ReadAllLines(typeIdx);

            foreach (string i in a)
            {
                // Parsed like the Color file: each '|' field goes into the next column in order.
                string[] j = i.Split('|');

                grid.PrimaryGrid.Rows.Add(new GridRow(j));
            }

            top.Dock = DockStyle.Fill;
            top.Location = new Point(0, 0);
            top.TabIndex = 0;
            top.TabItem = tabItem;
            top.ContextMenuStrip = contextMenu;

            tabItem.AttachedControl = top;

            top.Controls.Add(grid);
            tab.Tabs.Add(tabItem);
            tab.Controls.Add(top);
        }

        /// <summary>
        /// The three Read calls run in this order so that tab indices match what the save-all
        /// handler expects. The tab control is added to the form only after all three tabs are
        /// populated.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // FixedDialog stops the user from resizing the window, so it stays at the ClientSize
            // set in InitializeComponent.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            tab.Location = new Point(0, 0);
            tab.Dock = DockStyle.Fill;
            tab.TabAlignment = eTabStripAlignment.Top;
            ReadColorConfig();
            ReadCompConfig();
            ReadTypeConfig();
            this.Controls.Add(tab);
        }
    }
}
