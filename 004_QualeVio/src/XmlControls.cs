using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace QualeVio
{
    /// <summary>
    /// A file setting: caption, the chosen path and a button that opens a file dialog with the
    /// meta node's filter. The path goes to the output node's "value", absolute or relative to
    /// the project path. When the path limit names a folder, the dialog starts there and a file
    /// outside it is refused.
    /// </summary>
    public class XmlSelectFileControl : Panel
    {
        public Label l;
        public TextBox t;
        public Button b;
        public XmlNode _OutNode;
        public XmlNode _GroupNode;
        public bool _Abs;
        public string _Filter;

        public XmlSelectFileControl(XmlNode _Xn, Point _Pt, string _Name, XmlNode _Group, bool _AbsPath, string _FileFilter)
        {
            _OutNode = ConvertNodeToControl._OutXmlHelper.GetXmlNodeByXpath(XmlHelper.GetXmlNodePath(_Xn));
            _GroupNode = _Group;
            _Abs = _AbsPath;
            _Filter = _FileFilter;

            AutoSize = true;
            BackColor = Color.Transparent;
            Location = _Pt;

            l = new Label();
            l.Text = _Name;
            l.AutoSize = true;
            this.Controls.Add(l);

            t = new TextBox();
            t.Location = new Point(l.Width, 0);
            t.Width = 300;
            t.ReadOnly = true;
            t.Text = XmlHelper.GetAttributeValue(_OutNode);
            this.Controls.Add(t);

            b = new Button();
            b.Text = "...";
            b.Location = new Point(t.Right + 5, 0);
            b.Size = new Size(30, t.Height);
            b.Click += B_Click;
            this.Controls.Add(b);

            l.Top += t.Height / 4;
            Height = t.Height;
        }

        private void B_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = _Filter;
            string limit = ConvertNodeToControl._PathLimit;
            bool limited = limit != "" && Directory.Exists(limit);
            if (limited)
            {
                dialog.InitialDirectory = Path.GetFullPath(limit);
            }
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            SetPath(dialog.FileName);
        }

        /// <summary>
        /// Takes a chosen file; returns false, leaving the value, when it lies outside the limit.
        /// </summary>
        public bool SetPath(string _File)
        {
            string file = Path.GetFullPath(_File);
            string limit = ConvertNodeToControl._PathLimit;
            if (limit != "" && Directory.Exists(limit) && !file.StartsWith(Path.GetFullPath(limit).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
            {
                MessageBox.Show(this, "请选择" + Path.GetFullPath(limit) + "下的文件");
                return false;
            }
            string project = ConvertNodeToControl._ProjectPath == "" ? "" : Path.GetFullPath(ConvertNodeToControl._ProjectPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!_Abs && project != "" && file.StartsWith(project))
            {
                file = file.Substring(project.Length);
            }
            t.Text = file;
            _OutNode.Attributes["value"].Value = file;
            return true;
        }
    }

    /// <summary>
    /// A choice among the meta node's item children (attributes name and value); the value of the
    /// chosen item goes to the output node's "value".
    /// </summary>
    public class XmlOptionBox : Panel
    {
        public Label l;
        public ComboBox c;
        public XmlNode _InNode;
        public XmlNode _OutNode;

        public XmlOptionBox(XmlNode _In, Point _Pt)
        {
            _InNode = _In;
            _OutNode = ConvertNodeToControl._OutXmlHelper.GetXmlNodeByXpath(XmlHelper.GetXmlNodePath(_In));

            AutoSize = true;
            BackColor = Color.Transparent;
            Location = _Pt;

            l = new Label();
            l.Text = XmlHelper.GetAttributeValue(_In, "name");
            l.AutoSize = true;
            this.Controls.Add(l);

            c = new ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Location = new Point(l.Width, 0);
            c.Width = 300;
            string value = XmlHelper.GetAttributeValue(_OutNode);
            for (XmlNode item = _In.FirstChild; item != null; item = item.NextSibling)
            {
                if (XmlHelper.CheckNodeIsInValid(item))
                {
                    continue;
                }
                int i = c.Items.Add(new Option(item));
                if (XmlHelper.GetAttributeValue(item) == value)
                {
                    c.SelectedIndex = i;
                }
            }
            // Wired after the current value is shown, so that showing it writes nothing.
            c.SelectedIndexChanged += C_SelectedIndexChanged;
            this.Controls.Add(c);

            l.Top += c.Height / 4;
            Height = c.Height;
        }

        private void C_SelectedIndexChanged(object sender, EventArgs e)
        {
            _OutNode.Attributes["value"].Value = XmlHelper.GetAttributeValue(((Option)c.SelectedItem)._Item);
        }

        class Option
        {
            public XmlNode _Item;

            public Option(XmlNode _Xn)
            {
                _Item = _Xn;
            }

            public override string ToString()
            {
                return XmlHelper.GetAttributeValue(_Item, "name");
            }
        }
    }

    /// <summary>
    /// A text parameter of the group: the attribute of the group's output node that is named as
    /// the meta node.
    /// </summary>
    public class XmlParBox : Panel
    {
        public Label l;
        public TextBox t;
        public XmlNode _OutNode;
        public string _AttriName;

        public XmlParBox(XmlNode _In, XmlGroupBox _Group, Point _Pt)
        {
            _AttriName = _In.Name;
            _OutNode = _Group._OutXmlNode;

            AutoSize = true;
            BackColor = Color.Transparent;
            Location = _Pt;

            l = new Label();
            l.Text = XmlHelper.GetAttributeValue(_In, "name");
            l.AutoSize = true;
            this.Controls.Add(l);

            t = new TextBox();
            t.Location = new Point(l.Width, 0);
            t.Width = 300;
            t.Text = XmlHelper.GetAttributeValue(_OutNode, _AttriName);
            t.TextChanged += T_TextChanged;
            this.Controls.Add(t);

            l.Top += t.Height / 4;
            Height = t.Height;
        }

        private void T_TextChanged(object sender, EventArgs e)
        {
            _OutNode.Attributes[_AttriName].Value = t.Text;
        }
    }
}
