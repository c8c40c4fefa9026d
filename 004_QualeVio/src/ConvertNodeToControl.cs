/*
 * Builds WinForms editors that read and write attribute values of an output XML document, one
 * group box per group node of a meta XML. ConvertNode creates an XmlGroupBox, points it at the
 * output node found by the meta node's path, then walks the meta node's children and calls one
 * Create method per child type. Each Create method places a control at the box's running insert
 * point and moves that point down. The editing controls keep a reference to their output node and
 * write its attribute on every user change, so the output XML is updated as the user edits.
 * ConvertNodeToControl._OutXmlHelper is shared by all groups and must be assigned before any group
 * is built.
 */
using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QualeVio
{
    /// <summary>
    /// A flat 150 by 30 button tied to a meta node; clicking forwards to _Click, and Select and
    /// ResetSelect recolor the border of the group box held in _Controls.
    /// </summary>
    public class XmlGroupButton: Button
    {
        public delegate void BtnClick(XmlGroupButton btn);
        /// <summary>
        /// Receives this button on each click; while null, clicks do nothing.
        /// </summary>
        public BtnClick _Click;
        /// <summary>
        /// Select and ResetSelect cast this to XmlGroupBox, so it must hold one before either is
        /// called.
        /// </summary>
        public GroupBox _Controls;
        public XmlNode _XmlNode;

        public XmlGroupButton(XmlNode _Xn,Point _Pt,string _Name)
        {
            _XmlNode = _Xn;
            Text = _Name;
            Location = _Pt;

            Size = new Size(150,30);

            ForeColor = Color.White;
            FlatStyle = FlatStyle.Flat;

            FlatAppearance.BorderSize = 0;

            Click += GroupButton_Click;
        }

        private void GroupButton_Click(object sender, EventArgs e)
        {
            _Click?.Invoke(this);
        }

        /// <summary>
        /// Restores the red that XmlGroupBox uses as its default border color.
        /// </summary>
        public void ResetSelect()
        {
            ((XmlGroupBox)_Controls).BorderColor = Color.Red;
        }
        public void Select()
        {
            ((XmlGroupBox)_Controls).BorderColor = Color.YellowGreen;
        }
    }

    /// <summary>
    /// Mirrors its checked state into the "value" attribute of the node it was given, as lowercase
    /// "true" or "false".
    /// </summary>
    public class XmlCheckBox : CheckBox
    {

        public XmlNode _XmlNode;

        public XmlCheckBox(XmlNode _Xn, Point _Pt, string _Name)
        {
            _XmlNode = _Xn;

            Location = _Pt;

            Text = _Name;

            ForeColor = Color.White;

            AutoSize = true;

            // Attached before the group sets Checked, so loading a true value writes it back at
            // once, e.g. "True" becomes "true"; a false value raises no event because the box
            // starts unchecked.
            CheckedChanged += XmlCheckBox_CheckedChanged;
        }

        private void XmlCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _XmlNode.Attributes["value"].Value = Checked ? "true" : "false";
        }
    }

    /// <summary>
    /// Carries no handler of its own; the owning XmlGroupBox attaches Cb_CheckedChanged in
    /// CreateEnableCheckBox.
    /// </summary>
    public class XmlGroupCheckBox : CheckBox
    {

        public XmlNode _XmlNode;

        public XmlGroupCheckBox(XmlNode _Xn, Point _Pt, string _Name)
        {
            _XmlNode = _Xn;

            Location = _Pt; 

            Text = _Name;

            ForeColor = Color.White;

            AutoSize = true;
        }
    }

    /// <summary>
    /// Edits several attributes of one output node as one comma-separated text; the meta node's
    /// "csvmap" attribute lists the attribute names in order.
    /// </summary>
    public class XmlCsvMap : Panel
    {
        public Label l;
        public TextBox t;
        public XmlNode _OutNode;
        public string _Csv = "";
        public ToolTip _Tip;

        public XmlCsvMap(XmlNode _In, XmlGroupBox _Group, Point _Pt)
        {
            _Csv = XmlHelper.GetAttributeValue(_In,"csvmap");

            // The output node is found by the meta node's path, so it must exist in the output XML
            // and carry every attribute named in csvmap.
            _OutNode = ConvertNodeToControl._OutXmlHelper.GetXmlNodeByXpath(XmlHelper.GetXmlNodePath(_In));

            AutoSize = true;
            BackColor = Color.Transparent;
            Location = _Pt;

            l = new Label();
            t = new TextBox();

            this.Parent = _Group;

            l.Location = new Point(0, 0);
            l.Text = XmlHelper.GetAttributeValue(_In,"name");
            l.AutoSize = true;
            this.Controls.Add(l);

            t.Location = new Point(l.Width, 0);
            // Joins the listed attributes in order, e.g. csvmap "x,y" with x="1" and y="2" gives
            // "1,2,", and the trailing comma is cut off below.
            string[]Csv = _Csv.Split(',');
            string value = "";
            for (int i = 0; i < Csv.Length; i++)
            {
                value += _OutNode.Attributes[Csv[i]].Value + ",";
            }
            t.Text = value.Substring(0,value.Length-1);
            t.Width = 300;
            // The handlers are attached after the initial text is set, so filling the box writes
            // nothing back.
            t.TextChanged += T_TextChanged;
            t.MouseEnter += T_MouseEnter;
            this.Controls.Add(t);

            // Integer division lowers the label by a quarter of the text box height, e.g. 5 px for
            // a 23 px box, to line it up with the text.
            l.Top += t.Height / 4;

            Height = t.Height;

            _Tip = new ToolTip();
            _Tip.ShowAlways = true;
        }

        private void T_MouseEnter(object sender, EventArgs e)
        {
            _Tip.SetToolTip(t, _Csv + "\n" + t.Text);
        }

        private void T_TextChanged(object sender, EventArgs e)
        {
            string[] Csv = _Csv.Split(',');
            string[] Values = t.Text.Split(',');
            // Writes only when the count of values matches the count of names, e.g. "1,2,3"
            // against "x,y" is ignored until the text has two parts again; values are stored as
            // typed, spaces included.
            if(Csv.Length != Values.Length)
            {
                return;
            }
            for (int i = 0; i < Csv.Length; i++)
            {
                _OutNode.Attributes[Csv[i]].Value = Values[i];
            }
        }
    }

    /// <summary>
    /// A label and a 300 px text box bound to the "value" attribute of one output node; each text
    /// change writes the whole text back.
    /// </summary>
    public class XmlEdit : Panel
    {
        public Label l;
        public TextBox t;
        public XmlNode _OutNode;
        public ToolTip _Tip;
        
        public XmlEdit(XmlNode _Out, XmlGroupBox _Group, Point _Pt)
        {
            _OutNode = _Out;

            AutoSize = true;
            BackColor = Color.Transparent;
            Location = _Pt;

            l = new Label();
            t = new TextBox();

            this.Parent = _Group;

            l.Location = new Point(0, 0);
            l.Text = XmlHelper.GetAttributeValue(_Out,"name");
            l.AutoSize = true;
            this.Controls.Add(l);

            t.Location = new Point(l.Width, 0);
            t.Text = XmlHelper.GetAttributeValue(_Out);
            t.Width = 300;
            t.TextChanged += T_TextChanged;
            t.MouseEnter += T_MouseEnter;
            this.Controls.Add(t);

            l.Top += t.Height / 4;

            Height = t.Height;

            _Tip = new ToolTip();
            _Tip.ShowAlways = true;
        }

        private void T_MouseEnter(object sender, EventArgs e)
        {
            _Tip.SetToolTip(t, t.Text);
        }

        private void T_TextChanged(object sender, EventArgs e)
        {
            _OutNode.Attributes["value"].Value = t.Text;
        }
    }

    /// <summary>
    /// Lays out its setting controls top to bottom and sizes itself to the last one. An enable
    /// check box, if created, decides whether the other controls are enabled and mirrors its state
    /// into the "value" attribute of _OutXmlNode.
    /// </summary>
    public class XmlGroupBox : GroupBox
    {
        /// <summary>
        /// Assigning through this property, unlike the GroupBtn field, reapplies the enable box's
        /// state so the button's color matches it at once: red while the group is enabled, white
        /// while disabled.
        /// </summary>
        public XmlGroupButton _GroupBtn
        {
            get
            {
                return GroupBtn;
            }
            set
            {
                GroupBtn = value;
                if(_EnableBox != null)
                {
                    Cb_CheckedChanged(_EnableBox,null);
                }
            }
        }

        public XmlGroupButton GroupBtn;

        
        public XmlGroupCheckBox _EnableBox;
        public XmlSelectFileControl _SFC;
        public XmlEdit _XmlEdit;
        public XmlNode _XmlNode;
        public XmlNode _OutXmlNode;
        public XmlNode _ParentControlNode;

        /// <summary>
        /// Read as each control is added: while false, every control added afterwards starts
        /// disabled.
        /// </summary>
        public bool _EnableCheckBox = true;

        /// <summary>
        /// Top-left of the next control; each Create method moves Y down by the new control's
        /// height, some after a 10 px gap, then sets the box's Height to Y.
        /// </summary>
        public Point _CurControlInsertPt = new Point(20,20);

        private Color _BorderColor = Color.Red;

        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                this._BorderColor = value;
                // Invalidate makes OnPaint redraw the frame in the new color.
                this.Invalidate();
            }
        }

        public XmlGroupBox(XmlNode _Xn, Point _Pt, string _Name)
        {
            _XmlNode = _Xn;
            Location = _Pt;
            Text = _Name;
            AutoSize = true;
            ForeColor = Color.White;
            MinimumSize = new Size(0,0);
            ControlAdded += XmlGroupBox_ControlAdded;
        }

        private void XmlGroupBox_ControlAdded(object sender, ControlEventArgs e)
        {
            // Controls added before the enable box are not affected here; they change only when
            // the enable box is toggled.
            if(!_EnableCheckBox)
            {
                e.Control.Enabled = false;
            }
        }

        public void CreateEnableCheckBox(XmlNode _Xn)
        {
            string name = _Xn.Attributes["name"] != null ? _Xn.Attributes["name"].Value : "";
            _EnableBox = new XmlGroupCheckBox(_Xn,_CurControlInsertPt,name);

            // With no output node the group starts enabled; otherwise "value" is compared
            // case-insensitively, so "True" counts as on and anything but "true" as off.
            string enstr = _OutXmlNode == null ? "true" : _OutXmlNode.Attributes["value"].Value;

            
            _EnableBox.Checked = enstr.ToLower() == "true";

            // Attached after Checked is set, so the initial state is neither written back nor
            // applied to the other controls here.
            _EnableBox.CheckedChanged += Cb_CheckedChanged;

            _CurControlInsertPt.Y += _EnableBox.Height;
            this.Controls.Add(_EnableBox);

            this.Height = _CurControlInsertPt.Y;

            _EnableCheckBox = _EnableBox.Checked;
        }

        public void CreateGroupNumericBox(XmlNode _Xn)
        {
            string name = _Xn.Attributes["name"] != null ? _Xn.Attributes["name"].Value : "";

            // Binds to the group's own output node, not the child's; the attribute edited is the
            // one named as the child element.
            XmlGroupNumeric nc = new XmlGroupNumeric(_OutXmlNode, _CurControlInsertPt, name,_Xn.Name);

            _CurControlInsertPt.Y += nc.Height;

            this.Controls.Add(nc);
            this.Height = _CurControlInsertPt.Y;
        }

        public void CreateNormalCheckBox(XmlNode _Xn, XmlNode _OutNode)
        {
            string name = _Xn.Attributes["name"] != null ? _Xn.Attributes["name"].Value : "";
            XmlCheckBox cb = new XmlCheckBox(_OutNode, _CurControlInsertPt, name);

            // Needs a "value" attribute on the output node; any casing of "true" checks the box.
            string ss = _OutNode.Attributes["value"].Value;
            
            cb.Checked = ss.ToLower() == "true";

            _CurControlInsertPt.Y += cb.Height;
            this.Controls.Add(cb);

            this.Height = _CurControlInsertPt.Y;
        }

        public void CreateAbsSelectFileControl(XmlNode _Xn, string _Filter)
        {
            string name = _Xn.Attributes["name"] != null ? _Xn.Attributes["name"].Value : "";

            _SFC = new XmlSelectFileControl(_Xn,_CurControlInsertPt,name,_XmlNode,true,_Filter);
            this.Controls.Add(_SFC);

            _CurControlInsertPt.Y += _SFC.Height;
            this.Height = _CurControlInsertPt.Y;
        }

        private void Cb_CheckedChanged(object sender, EventArgs e)
        {
            // Also called from the _GroupBtn setter with null EventArgs, which this method does
            // not read.
            XmlGroupCheckBox cb = (XmlGroupCheckBox)sender;
            foreach (Control item in this.Controls)
            {
                // Every control but the enable box follows its state, including controls added
                // before it.
                if (item != cb)
                {
                    item.Enabled = cb.Checked;
                }
            }

            _OutXmlNode.Attributes["value"].Value = cb.Checked ? "true" : "false";

            //Set Parent Button Color
            if(_GroupBtn != null)
            {
                _GroupBtn.ForeColor = cb.Checked ? Color.Red : Color.White;
            }
        }

        public void CreateXmlEdit(XmlNode _OutXmlNode)
        {
            // Edit, option and csvmap controls get a 10 px gap above them; the other types sit
            // directly under the previous control.
            _CurControlInsertPt.Y += 10;
            XmlEdit xe = new XmlEdit(_OutXmlNode,this,_CurControlInsertPt);
            this.Controls.Add(xe);
            _CurControlInsertPt.Y += xe.Height;
            this.Height = _CurControlInsertPt.Y;
        }

        public void CreateOptionBox(XmlNode _InNode)
        {
            _CurControlInsertPt.Y += 10;
            XmlOptionBox xob = new XmlOptionBox(_InNode,_CurControlInsertPt);
            this.Controls.Add(xob);
            _CurControlInsertPt.Y += xob.Height;
            this.Height = _CurControlInsertPt.Y;
        }

        public void CreateCsvmap(XmlNode _InXmlNode,string csv)
        {
            _CurControlInsertPt.Y += 10;

            XmlCsvMap xb = new XmlCsvMap(_InXmlNode, this, _CurControlInsertPt);
            this.Controls.Add(xb);
            _CurControlInsertPt.Y += xb.Height;
            this.Height = _CurControlInsertPt.Y;
        }

        public void CreateParBox(XmlNode _InXmlNode)
        {
            XmlParBox xpb = new XmlParBox(_InXmlNode, this, _CurControlInsertPt);
            this.Controls.Add(xpb);
            _CurControlInsertPt.Y += xpb.Height;
            this.Height = _CurControlInsertPt.Y;
        }

        /// <summary>
        /// Draws its own frame so BorderColor takes effect: the caption at (10, 1), and lines at
        /// half the caption height, leaving a gap from x 8 to the caption width plus 8 for the
        /// caption.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            SizeF sz = e.Graphics.MeasureString(this.Text, this.Font);

            e.Graphics.Clear(this.BackColor);
            e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), 10, 1);
            Pen p = new Pen(_BorderColor);
            e.Graphics.DrawLine(p, 1, sz.Height / 2, 8, sz.Height / 2);
            e.Graphics.DrawLine(p, sz.Width + 8, sz.Height / 2, this.Width - 2, sz.Height / 2);
            e.Graphics.DrawLine(p, 1, sz.Height / 2, 1, this.Height - 2);
            e.Graphics.DrawLine(p, 1, this.Height - 2, this.Width - 2, this.Height - 2);
            e.Graphics.DrawLine(p, this.Width - 2, sz.Height / 2, this.Width - 2, this.Height - 2);
        }
    }

    /// <summary>
    /// A label and a numeric box editing the attribute named _AttriName on _XmlNode, with three
    /// decimals and steps of 0.001.
    /// </summary>
    public class XmlGroupNumeric : Panel
    {
        public XmlNode _XmlNode;
        public NumericUpDown _Num;
        public Label _Label;
        public string _AttriName;

        public XmlGroupNumeric(XmlNode _Xn, Point _Pt, string _Name, string _Attri)
        {
            _AttriName = _Attri;
            this.AutoSize = true;
            this.BackColor = Color.Transparent;
            
            _XmlNode = _Xn;

            _Num = new NumericUpDown();

            _Label = new Label();

            // The label and box are placed at _Pt inside this panel, whose own location is not set
            // here.
            _Label.Location = _Pt;
            _Label.Text = _Name;
            _Label.AutoSize = true;
            _Label.BackColor = Color.Transparent;
            this.Controls.Add(_Label);

            _Num.Location = new Point(_Pt.X + _Label.Width,_Pt.Y);
            _Num.AutoSize = true;
            _Num.DecimalPlaces = 3;
            // This decimal is 1 with scale 3, which is 0.001.
            _Num.Increment = new decimal(1, 0, 0, false, 3);
            // Attached before Value is set, so loading a value other than the initial 0 raises
            // ValueChanged and writes it back.
            _Num.ValueChanged += XmlGroupNumeric_ValueChanged;
            string value = _Xn.Attributes[_AttriName].Value;
            // decimal.Parse uses the current culture, and Minimum and Maximum keep their defaults
            // of 0 and 100, so the stored text must be a number in that range.
            _Num.Value = decimal.Parse(value);

            this.Controls.Add(_Num);

            // The group moves its insert point down by this height: the numeric box plus the
            // panel's bottom margin.
            this.Height = _Num.Height + Margin.Bottom;
        }

        private void XmlGroupNumeric_ValueChanged(object sender, EventArgs e)
        {
            // decimal.ToString also uses the current culture, so the separator written follows the
            // machine's settings.
            _XmlNode.Attributes[_AttriName].Value = _Num.Value.ToString();
        }
    }
}

namespace QualeVio
{
    /// <summary>
    /// Turns a group of the meta XML into its controls. Each child element of the group is one
    /// setting, its "type" attribute choosing the control and its "name" the caption:
    /// enable (switches the group on and off, as the group's output "value"), number (a numeric
    /// attribute of the group's output node, named as the element), check, edit, option (one of
    /// its item children), csvmap (attributes listed in "csvmap"), file (a file chosen by
    /// "filter") and par (a text attribute of the group's output node, named as the element).
    /// The output XML has the meta XML's shape, the values in its attributes.
    /// </summary>
    public static class ConvertNodeToControl
    {
        public static string _DwgTemplatePath = "";
        public static string _ProjectPath = "";
        public static string _PathLimit = "";
        public static XmlHelper _InXmlHelper;
        /// <summary>
        /// Resolves output nodes for OutNode and XmlCsvMap by the meta node's path.
        /// </summary>
        public static XmlHelper _OutXmlHelper;

        /// <summary>
        /// The output node at the place of a meta node.
        /// </summary>
        static XmlNode OutNode(XmlNode _In)
        {
            return _OutXmlHelper.GetXmlNodeByXpath(XmlHelper.GetXmlNodePath(_In));
        }

        /// <summary>
        /// The controls of one group, the group box first; pt is where the group is placed.
        /// </summary>
        public static List<Control> ConvertNode(XmlNode _Xn, ref Point pt)
        {
            XmlGroupBox group = new XmlGroupBox(_Xn, pt, XmlHelper.GetAttributeValue(_Xn, "name"));
            // Set before the children are read because CreateEnableCheckBox and
            // CreateGroupNumericBox use it.
            group._OutXmlNode = OutNode(_Xn);
            for (XmlNode child = _Xn.FirstChild; child != null; child = child.NextSibling)
            {
                // Children the helper marks invalid are skipped, and a type not listed below adds
                // nothing.
                if (XmlHelper.CheckNodeIsInValid(child))
                {
                    continue;
                }
                switch (XmlHelper.GetAttributeValue(child, "type"))
                {
                    case "enable": group.CreateEnableCheckBox(child); break;
                    case "number": group.CreateGroupNumericBox(child); break;
                    case "check": group.CreateNormalCheckBox(child, OutNode(child)); break;
                    case "edit": group.CreateXmlEdit(OutNode(child)); break;
                    case "option": group.CreateOptionBox(child); break;
                    case "csvmap": group.CreateCsvmap(child, XmlHelper.GetAttributeValue(child, "csvmap")); break;
                    case "file": group.CreateAbsSelectFileControl(child, XmlHelper.GetAttributeValue(child, "filter")); break;
                    case "par": group.CreateParBox(child); break;
                }
            }
            // The list holds only the group box; its child controls are already inside it.
            return new List<Control> { group };
        }
    }
}
