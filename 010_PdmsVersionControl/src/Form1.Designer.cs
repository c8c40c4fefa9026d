namespace PdmsVersionControl
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbReport = new System.Windows.Forms.TextBox();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.lbUser = new System.Windows.Forms.ListBox();
            this.lbVersion = new System.Windows.Forms.ListBox();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.btok = new System.Windows.Forms.Button();
            this.btconfig = new System.Windows.Forms.Button();
            this.tvfileconfig = new System.Windows.Forms.TreeView();
            this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
            this.加密dllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GroupBox1.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            this.MenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbReport
            // 
            this.tbReport.Location = new System.Drawing.Point(12, 409);
            this.tbReport.Multiline = true;
            this.tbReport.Name = "tbReport";
            this.tbReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbReport.Size = new System.Drawing.Size(851, 213);
            this.tbReport.TabIndex = 0;
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.lbUser);
            this.GroupBox1.Controls.Add(this.lbVersion);
            this.GroupBox1.Location = new System.Drawing.Point(12, 46);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(459, 357);
            this.GroupBox1.TabIndex = 1;
            this.GroupBox1.TabStop = false;
            // 
            // lbUser
            // 
            this.lbUser.FormattingEnabled = true;
            this.lbUser.ItemHeight = 12;
            this.lbUser.Location = new System.Drawing.Point(3, 159);
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(450, 184);
            this.lbUser.TabIndex = 1;
            // 
            // lbVersion
            // 
            this.lbVersion.FormattingEnabled = true;
            this.lbVersion.ItemHeight = 12;
            this.lbVersion.Location = new System.Drawing.Point(3, 17);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.Size = new System.Drawing.Size(450, 136);
            this.lbVersion.TabIndex = 0;
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.btok);
            this.GroupBox2.Controls.Add(this.btconfig);
            this.GroupBox2.Controls.Add(this.tvfileconfig);
            this.GroupBox2.Location = new System.Drawing.Point(477, 46);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(386, 357);
            this.GroupBox2.TabIndex = 2;
            this.GroupBox2.TabStop = false;
            // 
            // btok
            // 
            this.btok.Location = new System.Drawing.Point(296, 46);
            this.btok.Name = "btok";
            this.btok.Size = new System.Drawing.Size(90, 23);
            this.btok.TabIndex = 3;
            this.btok.Text = "制作版本";
            this.btok.UseVisualStyleBackColor = true;
            // 
            // btconfig
            // 
            this.btconfig.Location = new System.Drawing.Point(296, 17);
            this.btconfig.Name = "btconfig";
            this.btconfig.Size = new System.Drawing.Size(90, 23);
            this.btconfig.TabIndex = 2;
            this.btconfig.Text = "刷新配置文件";
            this.btconfig.UseVisualStyleBackColor = true;
            // 
            // tvfileconfig
            // 
            this.tvfileconfig.Location = new System.Drawing.Point(6, 17);
            this.tvfileconfig.Name = "tvfileconfig";
            this.tvfileconfig.Size = new System.Drawing.Size(271, 326);
            this.tvfileconfig.TabIndex = 1;
            // 
            // MenuStrip1
            // 
            this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.加密dllToolStripMenuItem});
            this.MenuStrip1.Location = new System.Drawing.Point(0, 0);
            this.MenuStrip1.Name = "MenuStrip1";
            this.MenuStrip1.Size = new System.Drawing.Size(875, 25);
            this.MenuStrip1.TabIndex = 3;
            this.MenuStrip1.Text = "MenuStrip1";
            // 
            // 加密dllToolStripMenuItem
            // 
            this.加密dllToolStripMenuItem.Name = "加密dllToolStripMenuItem";
            this.加密dllToolStripMenuItem.Size = new System.Drawing.Size(58, 21);
            this.加密dllToolStripMenuItem.Text = "加密dll";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(875, 665);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.GroupBox1);
            this.Controls.Add(this.tbReport);
            this.Controls.Add(this.MenuStrip1);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox2.ResumeLayout(false);
            this.MenuStrip1.ResumeLayout(false);
            this.MenuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox _tbReport;

        internal virtual System.Windows.Forms.TextBox tbReport
        {
            get
            {
                return _tbReport;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _tbReport = value;
            }
        }

        private System.Windows.Forms.GroupBox _GroupBox1;

        internal virtual System.Windows.Forms.GroupBox GroupBox1
        {
            get
            {
                return _GroupBox1;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox1 = value;
            }
        }

        private System.Windows.Forms.ListBox _lbUser;

        internal virtual System.Windows.Forms.ListBox lbUser
        {
            get
            {
                return _lbUser;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = this.lbUser_SelectedIndexChanged;
                if (_lbUser != null)
                {
                    _lbUser.SelectedIndexChanged -= handler;
                }
                _lbUser = value;
                if (_lbUser != null)
                {
                    _lbUser.SelectedIndexChanged += handler;
                }
            }
        }

        private System.Windows.Forms.ListBox _lbVersion;

        internal virtual System.Windows.Forms.ListBox lbVersion
        {
            get
            {
                return _lbVersion;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = this.lbVersion_SelectedIndexChanged;
                if (_lbVersion != null)
                {
                    _lbVersion.SelectedIndexChanged -= handler;
                }
                _lbVersion = value;
                if (_lbVersion != null)
                {
                    _lbVersion.SelectedIndexChanged += handler;
                }
            }
        }

        private System.Windows.Forms.GroupBox _GroupBox2;

        internal virtual System.Windows.Forms.GroupBox GroupBox2
        {
            get
            {
                return _GroupBox2;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox2 = value;
            }
        }

        private System.Windows.Forms.TreeView _tvfileconfig;

        internal virtual System.Windows.Forms.TreeView tvfileconfig
        {
            get
            {
                return _tvfileconfig;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.Windows.Forms.TreeNodeMouseClickEventHandler handler = this.tvfileconfig_NodeMouseClick;
                if (_tvfileconfig != null)
                {
                    _tvfileconfig.NodeMouseClick -= handler;
                }
                _tvfileconfig = value;
                if (_tvfileconfig != null)
                {
                    _tvfileconfig.NodeMouseClick += handler;
                }
            }
        }

        private System.Windows.Forms.Button _btok;

        internal virtual System.Windows.Forms.Button btok
        {
            get
            {
                return _btok;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = this.btok_Click;
                if (_btok != null)
                {
                    _btok.Click -= handler;
                }
                _btok = value;
                if (_btok != null)
                {
                    _btok.Click += handler;
                }
            }
        }

        private System.Windows.Forms.Button _btconfig;

        internal virtual System.Windows.Forms.Button btconfig
        {
            get
            {
                return _btconfig;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = this.btconfig_Click;
                if (_btconfig != null)
                {
                    _btconfig.Click -= handler;
                }
                _btconfig = value;
                if (_btconfig != null)
                {
                    _btconfig.Click += handler;
                }
            }
        }

        private System.Windows.Forms.MenuStrip _MenuStrip1;

        internal virtual System.Windows.Forms.MenuStrip MenuStrip1
        {
            get
            {
                return _MenuStrip1;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _MenuStrip1 = value;
            }
        }

        private System.Windows.Forms.ToolStripMenuItem _加密dllToolStripMenuItem;

        internal virtual System.Windows.Forms.ToolStripMenuItem 加密dllToolStripMenuItem
        {
            get
            {
                return _加密dllToolStripMenuItem;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler handler = this.加密dllToolStripMenuItem_Click;
                if (_加密dllToolStripMenuItem != null)
                {
                    _加密dllToolStripMenuItem.Click -= handler;
                }
                _加密dllToolStripMenuItem = value;
                if (_加密dllToolStripMenuItem != null)
                {
                    _加密dllToolStripMenuItem.Click += handler;
                }
            }
        }
    }
}
