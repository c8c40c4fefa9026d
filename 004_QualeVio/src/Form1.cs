/*
 * Builds a borderless, always-on-top settings dialog from an XML description. The source and
 * target XML paths, title and project settings come from the second command-line argument. It also
 * opens a named pipe server. Each valid child of the source root becomes a group button in a
 * left-hand scrolling panel and a group of controls in a right-hand scrolling panel. Clicking a
 * group button scrolls the right panel to that group. OK saves the target XML and Cancel does not;
 * either one hides the form and posts a close message to the pipe server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using QualeVio.DWG;
using Timer = System.Windows.Forms.Timer;

namespace QualeVio
{
    /// <summary>
    /// 一级配置对话框
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Default paths, replaced by InitialInOutXml on every normal start.
        /// </summary>
        public string _InXml = @"C:\PELRILIN\project\ep3d示例项目\template\psotherdimoption_meta.xml";
        public string _OutXml = @"C:\PELRILIN\project\ep3d示例项目\template\psotherdimoption.xml";

        string _Caption = " ";
        XmlHelper _InXmlHelper;
        XmlHelper _OutXmlHelper;
        
        Panel Container;
        Panel BtnContainer;
        Button OkBtn;
        Button CloseBtn;

        DwgPreview Preview;
        
        /// <summary>
        /// Holds one button per converted group, in source XML order; ConvertNode reads the last
        /// entry to stack the next button 40 pixels lower.
        /// </summary>
        List<XmlGroupButton> GroupButtons = new List<XmlGroupButton>();

        Label title;

        Pelrilin.NamedPipeServer _Server;

        private IContainer components = null;

        public Form1()
        {
            Initialize();
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape ends the whole process at once, so nothing is saved and no close message
            // reaches the pipe server.
            if (e.KeyCode == Keys.Escape)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                return;
            }

            //设置界面预览
            if (e.Modifiers.CompareTo(Keys.Control) == 0 && e.KeyCode == Keys.P)
            {
                // Without a drawing template there is nothing to preview, so the shortcut does
                // nothing.
                if (ConvertNodeToControl._DwgTemplatePath == "")
                {
                    return;
                }

                // The preview is shown as an owned window. Any exception is swallowed so the
                // dialog stays open.
                try
                {            
                    this.Preview.Show(this);
                    Preview.Refresh();
                    Preview.Invalidate();
                }
                catch (Exception)
                {
                }
            }
        }

        void Initialize(bool test = false)
        {           
            // The pipe server is created first; Ok_Click and Close_Click later add their close
            // messages to its _QuestMsg list.
            _Server = new Pelrilin.NamedPipeServer("NetXmlDialog");
            _Server.CreateServer();

            InitializeComponent();
           
            // This must run before CreateTitle, which reads _Caption, and before ConvertMetaXml,
            // which needs the XML helpers and the static paths it sets.
            InitialInOutXml();

            this.TopMost = true;

            KeyPreview = true;
            KeyDown += new KeyEventHandler(Form1_KeyDown);
            FormBorderStyle = FormBorderStyle.None;
            this.Size = new Size(800, 600);
            this.CenterToScreen();

            BackColor = Color.FromArgb(40, 40, 40);

            CreateOkButton();
            CreateTitle(_Caption);

            BtnContainer = new Panel();
            BtnContainer.Anchor = AnchorStyles.Left;
            BtnContainer.Top = 30;
            BtnContainer.AutoScroll = true;

            Container = new Panel();
            Container.Anchor = AnchorStyles.Right;
            Container.Top = 30;
            Container.AutoScroll = true;
            Container.Width = this.Width;
            Container.Height = this.Height-30;

            ConvertMetaXml();
            Controls.Add(Container);
            Controls.Add(BtnContainer);

            if (test == false)
            {
                Preview = new DwgPreview();
            }
        }

        /// <summary>
        /// Expects Program.Args[1] as a '|'-separated list: input XML, output XML, caption, project
        /// path, path limit, and an optional drawing template path in a sixth field. Fewer than
        /// five fields shows a message and kills the process.
        /// </summary>
        private void InitialInOutXml()
        {
            var args = Program.Args;
            string[] infos = args[1].Split('|');

            //至少5个参数
            if (infos.Length < 5)
            {
                MessageBox.Show("参数不足");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            _InXml = infos[0];
            _OutXml = infos[1];
            _Caption = infos[2];
            ConvertNodeToControl._ProjectPath = infos[3];
            if (infos.Length > 4)
            {
                ConvertNodeToControl._PathLimit = infos[4];
            }

            // An empty sixth field leaves the template path unchanged, which keeps the Ctrl+P
            // preview and the startup toast turned off.
            if (infos.Length > 5 && infos[5] != "")
            {
                ConvertNodeToControl._DwgTemplatePath = infos[5];
            }

            
            _InXmlHelper = new XmlHelper(_InXml);
            _OutXmlHelper = new XmlHelper(_OutXml);
            // The helpers are shared through static fields, so the control conversion reads from
            // and writes to the same documents that Ok_Click saves.
            ConvertNodeToControl._InXmlHelper = _InXmlHelper;
            ConvertNodeToControl._OutXmlHelper = _OutXmlHelper;
        }

        /// <summary>
        /// Skips the XML declaration and comment siblings to reach the first real element. It
        /// returns null if only such nodes remain.
        /// </summary>
        private XmlNode FindRootNode(XmlNode xn)
        {
            if (xn == null)
            {
                return xn;
            }

            if (xn.Name == "xml" || xn.Name == "#comment")
            {

                return FindRootNode(xn.NextSibling);
            }

            return xn;
        }

        /// <summary>
        /// 转换源XML
        /// </summary>
        void ConvertMetaXml()
        {
            // Each child of the root element is one group. pt_start carries the next group's
            // top-left position, and maxsize collects the furthest right and bottom edges over all
            // controls.
            XmlNode xn = FindRootNode(_InXmlHelper.GetXmlRootNode()).FirstChild;

            Point pt_start = new Point(10, 10);
            Size maxsize = new Size(0,0);
            for (; xn != null; xn = xn.NextSibling)
            {
                if (XmlHelper.CheckNodeIsInValid(xn))
                {
                    continue;
                }

                ConvertNode(xn, ref pt_start, ref maxsize);
            }

            AjustLayout(maxsize);
        }

        XmlGroupButton CreateButton(XmlNode xn, string name, Point pt)
        {
            var btn = new XmlGroupButton(xn, pt, name);
            btn._Click = new XmlGroupButton.BtnClick(GroupBtnClick);
            BtnContainer.Controls.Add(btn);
            return btn;
        }

        XmlGroupButton _LastGroupButton;
        void GroupBtnClick(XmlGroupButton _Btn)
        {
            // Converts the group box's content position into a scroll value. v1 is the scroll
            // range. v2 is the box top plus the current scroll offset. The result is the range
            // scaled by v2 over the content height. Example: range 1000, box top 300 while
            // DisplayRectangle.Y is -200, content height 2000, gives v2 500 and value
            // 1000*500/2000 = 250.
            int v1 = Container.VerticalScroll.Maximum - Container.VerticalScroll.Minimum;
            int v2 = _Btn._Controls.Top;
            if (Container.DisplayRectangle.Y < 0)
            {
                v2 = v2 + Math.Abs(Container.DisplayRectangle.Y);
            }
            Container.VerticalScroll.Value = (int)(v1 * (v2 / (float)Container.DisplayRectangle.Height));

            // Only one group button stays highlighted: the previous one is reset before the new
            // one is selected.
            if (_LastGroupButton != null)
            {
                _LastGroupButton.ResetSelect();
            }
            _Btn.Select();

            _LastGroupButton = _Btn;
        }

        /// <summary>
        /// 转换节点
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="pt"></param>
        void ConvertNode(XmlNode xn,ref Point pt,ref Size maxsize)
        {            
            Point pt_btn = new Point(10, 10);      
            if (GroupButtons.Count > 0)
            {             
               // The first group's button sits at (10,10), and each later one sits 40 pixels below
               // the one before it.
               pt_btn.Y = GroupButtons[GroupButtons.Count - 1].Location.Y + 40;                
            }
            var name = xn.Attributes["name"] != null ? xn.Attributes["name"].Value : "";
            var _Btn = CreateButton(xn, name,pt_btn);
            GroupButtons.Add(_Btn);

            // This advances pt by reference. The code below indexes the first and last returned
            // controls, so the list must not be empty. The first control must be an XmlGroupBox.
            var controls = ConvertNodeToControl.ConvertNode(xn, ref pt);

            for (int i = 0; i < controls.Count; i++)
            {
                this.Container.Controls.Add(controls[i]);
                CacuMaxSize(controls[i] , ref maxsize);
            }

            // This leaves a 20-pixel gap before the next group. The two-way link lets a button
            // scroll to its box and the box reach its button.
            pt.Y = controls[controls.Count-1].Bottom + 20;
            _Btn._Controls = (GroupBox)controls[0];
            ((XmlGroupBox)(controls[0]))._GroupBtn = _Btn;
        }

        /// <summary>
        /// Keeps a running maximum of the right and bottom edges. Example: a control at (10,500)
        /// sized 300x120 raises maxsize to at least 310x620.
        /// </summary>
        void CacuMaxSize(Control c, ref Size maxsize)
        {
            maxsize.Width = maxsize.Width > (c.Location.X + c.Width) ? maxsize.Width : c.Location.X + c.Width;
            maxsize.Height = maxsize.Height > (c.Location.Y + c.Height) ? maxsize.Height : c.Location.Y + c.Height;
        }

        /// <summary>
        /// 调整下布局
        /// </summary>
        void AjustLayout(Size maxsize)
        {
            // Width and height are capped at the form's current size, 800x600 from Initialize.
            // Smaller content gets 200 extra pixels of width for the button panel. Example:
            // content 500x400 gives 700x400, then 730x430 after the 30-pixel additions below.
            this.Width = maxsize.Width > Width ? Width : maxsize.Width + 200;
            this.Height = maxsize.Height > Height ? Height : maxsize.Height;

            Container.Height = this.Height;

            BtnContainer.Height = this.Height;
            this.Width += 30;
            this.Height += 30;
            // The right panel starts 30 pixels inside the button panel's width and widens by the
            // same 30, so the two panels overlap.
            Container.Left = BtnContainer.Width - 30;
            Container.Width = this.Width - BtnContainer.Width+30;
            // Keeps Cancel and OK in the top-right corner after the resize, with OK outermost.
            OkBtn.Left = this.Width - 60;
            CloseBtn.Left = this.Width - 30;

            // The toast about the Ctrl+P shortcut only appears when a drawing template was given.
            if (ConvertNodeToControl._DwgTemplatePath != "")
            {
                ToastNotification.ToastFont = new Font("宋体", 15, FontStyle.Regular);
                 ToastNotification.Show(this, "当前设置可通过Ctrl+P预览图框文件样式", null, 5000, DevComponents.DotNetBar.eToastGlowColor.Green, DevComponents.DotNetBar.eToastPosition.TopCenter);
            }
        }

        private void CreateTitle(string caption)
        {
            CreateCloseButton();
            title = new Label();
            title.Width = this.Width;
            title.Left = 0;
            title.Height = 30;
            title.Text = " " + caption;
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.BackColor = Color.FromArgb(80, 80, 80);
            title.ForeColor = System.Drawing.Color.White;
            title.Font = new Font("黑体", 12F, FontStyle.Bold);

            // The title bar is the drag handle for the borderless form, through the mouse handlers
            // below.
            title.MouseDown += new MouseEventHandler(Form1_MouseDown);
            title.MouseUp += new MouseEventHandler(Form1_MouseUp);
            title.MouseMove += new MouseEventHandler(Form1_MouseMove);

            Controls.Add(title);
        }

        //创建ok按钮
        void CreateOkButton()
        {
            OkBtn = new Button();
            OkBtn.MouseEnter += new EventHandler(Btn_MouseEnter);
            OkBtn.Tag = "确认";
            OkBtn.Width = 30;
            OkBtn.Height = 30;
            OkBtn.Left = this.Width - 30;
            OkBtn.Top = 0;
            OkBtn.BackgroundImage = global::QualeVio.Properties.Resources.Ok;
            OkBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            OkBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            OkBtn.ForeColor = System.Drawing.Color.Transparent;
            OkBtn.BackColor = Color.Transparent;
            OkBtn.FlatAppearance.BorderSize = 0;
            OkBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            OkBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            OkBtn.BringToFront();
            Controls.Add(OkBtn);
            OkBtn.Click += new System.EventHandler(Ok_Click);
        }

        void CreateCloseButton()
        {
            CloseBtn = new Button();
            CloseBtn.MouseEnter += new EventHandler(Btn_MouseEnter);
            CloseBtn.Tag = "取消";
            CloseBtn.Width = 30;
            CloseBtn.Height = 30;
            CloseBtn.Left = this.Width - 60;
            CloseBtn.Top = 0;
            CloseBtn.BackgroundImage = global::QualeVio.Properties.Resources.closebtn;
            CloseBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            CloseBtn.ForeColor = System.Drawing.Color.Transparent;
            CloseBtn.BackColor = Color.Transparent;
            CloseBtn.FlatAppearance.BorderSize = 0;
            CloseBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            CloseBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            CloseBtn.BringToFront();
            Controls.Add(CloseBtn);
            CloseBtn.Click += new System.EventHandler(Close_Click);
        }

        private void Btn_MouseEnter(object sender,EventArgs e)
        {
            // A new ToolTip is made on each hover, and the button's Tag text is the tip.
            ToolTip toolTip = new ToolTip();
            toolTip.ShowAlways = true;
            toolTip.SetToolTip((Button)sender,((Button)sender).Tag.ToString());
        }

        /// <summary>
        /// Saves the target XML, hides the form instead of closing it, and reports "close|ok"
        /// through the pipe server.
        /// </summary>
        void Ok_Click(object sender, EventArgs e)
        {
            Preview.Close();
            Preview = null;            
            _OutXmlHelper.SaveDocument();
            this.Hide();
            _Server._QuestMsg.Add("close|ok");
        }

        /// <summary>
        /// Like Ok_Click but without saving, and it reports "close|cancel".
        /// </summary>
        void Close_Click(object sender,EventArgs e)
        {
            Preview.Close();
            Preview = null;
            this.Hide();
            _Server._QuestMsg.Add("close|cancel");

        }

        static void WaitData()
        {
        }

        private void Form1_Load(object sender, EventArgs e)
        {         
            var thread = new Thread(WaitData);
            thread.Start();
        }

        private bool isMove = false;
        private Point point;
        /// <summary>
        /// point stays the grab position in title-bar coordinates. Since the title moves with the
        /// form, each move shifts the form by the cursor's offset from that grab point.
        /// </summary>
        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMove)
            {
                Point current_point = e.Location;
                int a = current_point.X - point.X;
                int b = current_point.Y - point.Y;

                Location = new Point(Location.X + a, Location.Y + b);
            }


        }

        private void Form1_MouseUp(object sender, MouseEventArgs e)
        {
            isMove = false;
            point = e.Location;
        }
 
        /// <summary>
        /// Starts a drag and records where in the title bar the press happened.
        /// </summary>
        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            isMove = true;
            point = e.Location;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the base scaling, the icon from resources and the Load handler; Initialize later
        /// replaces the size and border style.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

    }
}
