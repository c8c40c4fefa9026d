namespace DetailClass
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ListView listView3;
        private System.Windows.Forms.ListView listView4;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView listView2;

        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.TableLayoutPanel flp;
        private System.Windows.Forms.TableLayoutPanel tlp;
        private System.Windows.Forms.TableLayoutPanel tlpr;

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Form1_Load);

            // Initialize all controls
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.listView2 = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.listView3 = new System.Windows.Forms.ListView();
            this.listView4 = new System.Windows.Forms.ListView();

            // Initialize all TableLayoutPanels
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.tlpr = new System.Windows.Forms.TableLayoutPanel();
            this.flp = new System.Windows.Forms.TableLayoutPanel();

            this.tlp.SuspendLayout();
            this.tlpr.SuspendLayout();
            this.flp.SuspendLayout();
            this.SuspendLayout();

            // Configure each control

            // Tree View
            treeView1.BackColor = System.Drawing.SystemColors.ControlLight;
            treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            treeView1.Name = "treeView1";
            treeView1.Size = new System.Drawing.Size(194, 594);
            treeView1.TabIndex = 0;

            // listView1
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                                   this.listView1.HideSelection = false;
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;

            // columnHeader2
            columnHeader1.Width = 300;
            columnHeader2.Width = 194;

            this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader3, this.columnHeader4 });
            this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.listView2.HideSelection = false;
            this.listView2.Name = "listView2";
            this.listView2.TabIndex = 2;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;

            this.columnHeader3.Width = 206;

            this.columnHeader4.Width = 206;

            // listView3
            this.listView3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.listView3.HideSelection = false;
            this.listView3.Location = new System.Drawing.Point(3, 240);
            this.listView3.Name = "listView3";
            this.listView3.Size = new System.Drawing.Size(1148, 172);
            this.listView3.TabIndex = 1;
            this.listView3.UseCompatibleStateImageBehavior = false;
            this.listView3.View = System.Windows.Forms.View.Details;

            // listView4
            this.listView4.Dock = System.Windows.Forms.DockStyle.Fill;

            this.listView4.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.listView4.HideSelection = false;
            this.listView4.Location = new System.Drawing.Point(3, 418);
            this.listView4.Name = "listView4";
            this.listView4.Size = new System.Drawing.Size(1148, 173);
            this.listView4.TabIndex = 2;
            this.listView4.UseCompatibleStateImageBehavior = false;
            this.listView4.View = System.Windows.Forms.View.Details;

            // Configure the TableLayoutPanel
            tlp.ColumnCount = 2;
            tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 800F));

            tlp.Controls.Add((System.Windows.Forms.Control)treeView1, 0, 0);
            tlp.Controls.Add((System.Windows.Forms.Control)tlpr, 1, 0);
            tlp.Dock = System.Windows.Forms.DockStyle.Fill;
            tlp.Location = new System.Drawing.Point(0, 0);
            tlp.Name = "tlp";
            tlp.RowCount = 1;
            tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tlp.Size = new System.Drawing.Size(1360, 600);
            tlp.TabIndex = 0;

            // Configure the TableLayoutPanel for right-side panels
            tlpr.ColumnCount = 1;
            tlpr.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tlpr.Controls.Add((System.Windows.Forms.Control)flp, 0, 0);
            tlpr.Controls.Add((System.Windows.Forms.Control)listView3, 0, 1);
            tlpr.Controls.Add((System.Windows.Forms.Control)listView4, 0, 2);
            tlpr.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpr.Location = new System.Drawing.Point(203, 3);
            tlpr.Name = "tlpr";
            tlpr.RowCount = 3;
            tlpr.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 40F));
            tlpr.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            tlpr.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            tlpr.Size = new System.Drawing.Size(1154, 594);
            tlpr.TabIndex = 1;

            // Configure the TableLayoutPanel for the List Views
            flp.ColumnCount = 2;
            flp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            flp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            flp.Controls.Add((System.Windows.Forms.Control)listView1, 0, 0);
            flp.Controls.Add((System.Windows.Forms.Control)listView2, 1, 0);
            flp.Dock = System.Windows.Forms.DockStyle.Fill;
            flp.Location = new System.Drawing.Point(3, 3);
            flp.Name = "flp";
            flp.RowCount = 1;
            flp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            flp.Size = new System.Drawing.Size(1148, 231);
            flp.TabIndex = 0;
            flp.Margin = new System.Windows.Forms.Padding(0);

            this.BackColor = this.treeView1.BackColor;
            // Configure the main form
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1360, 600);
            this.Controls.Add((System.Windows.Forms.Control)this.tlp);
            this.Name = "Form1";
            this.Text = "Form1";
            this.tlp.ResumeLayout(false);
            this.tlpr.ResumeLayout(false);
            this.flp.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
