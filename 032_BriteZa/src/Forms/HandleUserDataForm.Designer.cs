namespace BriteZa.Forms
{
    partial class HandleUserDataForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.rtbMsg = new System.Windows.Forms.RichTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ckbBackup = new System.Windows.Forms.CheckBox();
            this.lbProduct = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.cmbProduct = new System.Windows.Forms.ComboBox();
            this.lbLanguage = new System.Windows.Forms.Label();
            this.lbMainVersion = new System.Windows.Forms.Label();
            this.nudMainVersion = new System.Windows.Forms.NumericUpDown();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnBackup = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.btnClean = new System.Windows.Forms.Button();
            this.ckbCleanBackup = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMainVersion)).BeginInit();
            this.panel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rtbMsg);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(491, 93);
            this.panel1.TabIndex = 0;
            // 
            // rtbMsg
            // 
            this.rtbMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbMsg.BackColor = System.Drawing.SystemColors.Control;
            this.rtbMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbMsg.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtbMsg.Location = new System.Drawing.Point(12, 12);
            this.rtbMsg.Name = "rtbMsg";
            this.rtbMsg.ReadOnly = true;
            this.rtbMsg.Size = new System.Drawing.Size(467, 75);
            this.rtbMsg.TabIndex = 0;
            this.rtbMsg.Text = "";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tableLayoutPanel1);
            this.panel2.Controls.Add(this.tableLayoutPanel2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 93);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(491, 138);
            this.panel2.TabIndex = 1;
            // 
            // ckbBackup
            // 
            this.ckbBackup.AutoSize = true;
            this.ckbBackup.Checked = true;
            this.ckbBackup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckbBackup.Location = new System.Drawing.Point(3, 3);
            this.ckbBackup.Name = "ckbBackup";
            this.ckbBackup.Size = new System.Drawing.Size(132, 16);
            this.ckbBackup.TabIndex = 6;
            this.ckbBackup.Text = "清理前备份用户数据";
            this.ckbBackup.UseVisualStyleBackColor = true;
            this.ckbBackup.CheckedChanged += new System.EventHandler(this.ckbBackup_CheckedChanged);
            // 
            // lbProduct
            // 
            this.lbProduct.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbProduct.AutoSize = true;
            this.lbProduct.Location = new System.Drawing.Point(3, 7);
            this.lbProduct.Name = "lbProduct";
            this.lbProduct.Size = new System.Drawing.Size(65, 12);
            this.lbProduct.TabIndex = 0;
            this.lbProduct.Text = "产品名称：";
            this.lbProduct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Location = new System.Drawing.Point(74, 58);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(121, 20);
            this.cmbLanguage.TabIndex = 5;
            // 
            // cmbProduct
            // 
            this.cmbProduct.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmbProduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProduct.FormattingEnabled = true;
            this.cmbProduct.Location = new System.Drawing.Point(74, 3);
            this.cmbProduct.Name = "cmbProduct";
            this.cmbProduct.Size = new System.Drawing.Size(144, 20);
            this.cmbProduct.TabIndex = 1;
            // 
            // lbLanguage
            // 
            this.lbLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbLanguage.AutoSize = true;
            this.lbLanguage.Location = new System.Drawing.Point(3, 62);
            this.lbLanguage.Name = "lbLanguage";
            this.lbLanguage.Size = new System.Drawing.Size(65, 12);
            this.lbLanguage.TabIndex = 4;
            this.lbLanguage.Text = "语言类型：";
            this.lbLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbMainVersion
            // 
            this.lbMainVersion.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbMainVersion.AutoSize = true;
            this.lbMainVersion.Location = new System.Drawing.Point(3, 33);
            this.lbMainVersion.Name = "lbMainVersion";
            this.lbMainVersion.Size = new System.Drawing.Size(65, 12);
            this.lbMainVersion.TabIndex = 2;
            this.lbMainVersion.Text = "年度版本：";
            this.lbMainVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudMainVersion
            // 
            this.nudMainVersion.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.nudMainVersion.Location = new System.Drawing.Point(74, 29);
            this.nudMainVersion.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.nudMainVersion.Minimum = new decimal(new int[] {
            2024,
            0,
            0,
            0});
            this.nudMainVersion.Name = "nudMainVersion";
            this.nudMainVersion.Size = new System.Drawing.Size(72, 21);
            this.nudMainVersion.TabIndex = 3;
            this.nudMainVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudMainVersion.Value = new decimal(new int[] {
            2024,
            0,
            0,
            0});
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.btnBackup);
            this.panel3.Controls.Add(this.btnRestore);
            this.panel3.Controls.Add(this.btnClean);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 231);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(491, 43);
            this.panel3.TabIndex = 2;
            // 
            // btnBackup
            // 
            this.btnBackup.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnBackup.Location = new System.Drawing.Point(208, 11);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(75, 23);
            this.btnBackup.TabIndex = 2;
            this.btnBackup.Text = "备份";
            this.btnBackup.UseVisualStyleBackColor = true;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRestore.Location = new System.Drawing.Point(289, 11);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(75, 23);
            this.btnRestore.TabIndex = 1;
            this.btnRestore.Text = "恢复";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnClean
            // 
            this.btnClean.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnClean.Location = new System.Drawing.Point(127, 11);
            this.btnClean.Name = "btnClean";
            this.btnClean.Size = new System.Drawing.Size(75, 23);
            this.btnClean.TabIndex = 0;
            this.btnClean.Text = "清理";
            this.btnClean.UseVisualStyleBackColor = true;
            this.btnClean.Click += new System.EventHandler(this.buttonClean_Click);
            // 
            // ckbCleanBackup
            // 
            this.ckbCleanBackup.AutoSize = true;
            this.ckbCleanBackup.Location = new System.Drawing.Point(3, 25);
            this.ckbCleanBackup.Name = "ckbCleanBackup";
            this.ckbCleanBackup.Size = new System.Drawing.Size(108, 16);
            this.ckbCleanBackup.TabIndex = 7;
            this.ckbCleanBackup.Text = "恢复后清理备份";
            this.ckbCleanBackup.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cmbLanguage, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbLanguage, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.nudMainVersion, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbMainVersion, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbProduct, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbProduct, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(491, 83);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.ckbBackup, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ckbCleanBackup, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 83);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(491, 55);
            this.tableLayoutPanel2.TabIndex = 10;
            // 
            // HandleUserDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 274);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "HandleUserDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "处理用户数据";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.HandleUserDataForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMainVersion)).EndInit();
            this.panel3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnBackup;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Button btnClean;
        private System.Windows.Forms.ComboBox cmbProduct;
        private System.Windows.Forms.Label lbProduct;
        private System.Windows.Forms.Label lbMainVersion;
        private System.Windows.Forms.Label lbLanguage;
        private System.Windows.Forms.NumericUpDown nudMainVersion;
        private System.Windows.Forms.ComboBox cmbLanguage;
        private System.Windows.Forms.CheckBox ckbBackup;
        private System.Windows.Forms.RichTextBox rtbMsg;
        private System.Windows.Forms.CheckBox ckbCleanBackup;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
