/*
 * Windows for editing the export configuration text. MapRuleFrm and RevitParamFrm show the current
 * text read-only in their upper half and pass whatever is in the lower box to Param when they
 * close. MapUserFrm drives the mapping workflow: pasted family names become grid rows, and for
 * each row the modal MapDefFrm picks an skey and the modal MapParamDefFrm collects parameter
 * values for it. These dialogs return results through the static fields skey and defstr, which
 * each constructor resets and the caller reads right after ShowDialog, so they work one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrileDor
{
    public class MapRuleFrm : Form
    {
        /// <summary>
        /// The upper box shows the existing text, loaded once in the constructor; the lower box
        /// collects new text to append.
        /// </summary>
        public CustomTextbox oldtb;
        public CustomTextbox newtb;

        public MapRuleFrm()
        {
            this.ClientSize = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = "MapRule.ini(CTRL+1复制 CTRL+2粘贴 CTRL+Q格式化粘贴)";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            oldtb = new CustomTextbox();
            oldtb.Location = new Point(0, 0);
            oldtb.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            oldtb.Multiline = true;
            oldtb.ScrollBars = ScrollBars.Vertical;
            oldtb.ReadOnly = true;
            oldtb.Text = Param.GetMapRuleText();
            this.Controls.Add(oldtb);
            newtb = new CustomTextbox();
            newtb.Location = new Point(0, ClientSize.Height / 2);
            newtb.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            newtb.Multiline = true;
            newtb.ScrollBars = ScrollBars.Vertical;
            newtb.Font = new Font("宋体", 11);
            this.Controls.Add(newtb);
            this.FormClosing += MapRuleFrm_FormClosing;
        }

        private void MapRuleFrm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            MapRuleFrm f = (MapRuleFrm)sender;
            // Runs on every close, so the lower box text goes to AppendMapRuleText even when
            // nothing was typed.
            Param.AppendMapRuleText(f.newtb.Text);
        }
    }

    public class RevitParamFrm : Form
    {
        public CustomTextbox oldtb;
        public CustomTextbox newtb;

        public RevitParamFrm()
        {
            this.ClientSize = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = "RevitParam.ini(CTRL+1复制 CTRL+2粘贴 CTRL+Q格式化粘贴)";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            oldtb = new CustomTextbox();
            oldtb.Location = new Point(0, 0);
            oldtb.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            oldtb.Multiline = true;
            oldtb.ScrollBars = ScrollBars.Vertical;
            oldtb.ReadOnly = true;
            oldtb.Text = Param.GetRevitParamText();
            this.Controls.Add(oldtb);
            newtb = new CustomTextbox();
            newtb.Location = new Point(0, ClientSize.Height / 2);
            newtb.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            newtb.Multiline = true;
            newtb.ScrollBars = ScrollBars.Vertical;
            newtb.Font = new Font("宋体", 11);
            this.Controls.Add(newtb);
            this.FormClosing += RevitParamFrm_FormClosing;
            // Handler stored on the lower box's fp. It splits the clipboard text on '\n' and trims
            // each piece, which also drops a trailing '\r'. It skips blank pieces and any piece
            // already found as a substring of the upper box. Each remaining piece is wrapped in
            // square brackets and followed by a blank line. Example: with clipboard
            // "Height\r\nWidth" and "Height" already in the upper box, it appends
            // "[Width]\r\n\r\n".
            newtb.fp = (object form, TextBox tb) =>
            {
                RevitParamFrm f = (RevitParamFrm)form;
                if (System.Windows.Clipboard.ContainsText())
                {
                    string[] t = System.Windows.Clipboard.GetText().Split('\n');
                    for (int i = 0; i < t.Length; i++)
                    {
                        if (t[i].Trim() == "")
                            continue;
                        // This is a substring test, not an exact match: "Width" is also skipped
                        // when the upper box holds "WidthTotal". Repeats within the clipboard are
                        // not checked against the lower box, so each repeat is appended again.
                        if (f.oldtb.Text.Contains(t[i].Trim()))
                            continue;
                        f.newtb.Text += "[" + t[i].Trim() + "]\r\n\r\n";
                    }
                }
            };
        }

        private void RevitParamFrm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            RevitParamFrm f = (RevitParamFrm)sender;
            Param.AppendRevitParamText(f.newtb.Text);
        }
    }

    public class MapDefFrm : Form
    {
        public TableLayoutPanel flp;
        public TableLayoutPanel flp1;
        public TableLayoutPanel flp2;
        /// <summary>
        /// The dialog's result, read by MapUserFrm after ShowDialog returns; because it is static,
        /// every instance shares it.
        /// </summary>
        public static string skey;

        public MapDefFrm()
        {
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyPreview = true;//支持捕获键盘
            // Reset here, so closing without a choice leaves "", which the caller treats as no
            // selection.
            skey = "";
            flp = new TableLayoutPanel();
            flp.Dock = DockStyle.Fill;
            flp.RowCount = 2;
            flp.ColumnCount = 1;
            flp.RowStyles.Add(new RowStyle(SizeType.Absolute, 40));
            flp1 = new TableLayoutPanel();
            flp1.Dock = DockStyle.Fill;
            flp1.RowCount = 4;
            flp1.ColumnCount = 3;
            flp2 = new TableLayoutPanel();
            flp2.Dock = DockStyle.Fill;
            flp2.RowCount = 2;
            flp2.ColumnCount = 1;
            Label lb1 = new Label();
            lb1.Text = "预选";
            flp1.Controls.Add(lb1, 0, 0);
            Label lb2 = new Label();
            lb2.Text = "输入";
            flp2.Controls.Add(lb2, 0, 0);
            TextBox tb = new TextBox();
            tb.Dock = DockStyle.Fill;
            tb.Enabled = false;
            flp2.Controls.Add(tb, 0, 1);
            // Index i here matches the Tag of rbs[i] and the label set on it below, so these three
            // must stay in the same order.
            string[] skeys = ["wall_rect", "arbeam_rect", "arcolumn_rect", "door", "door2", "window", "plat_plines"];
            // Eight slots: seven preset choices created in the loop, plus the free-text choice
            // built separately at index 7, which has no Tag and sets no skey itself.
            RadioButton[] rbs = new RadioButton[8];
            for (int i = 0; i < 7; i++)
            {
                rbs[i] = new RadioButton();
                rbs[i].Tag = i;
                // A preset sets skey at once and disables the text box, so a later close keeps
                // that key.
                rbs[i].Click += (object? sender, EventArgs e) =>
                {
                    tb.Enabled = false;
                    RadioButton rb = (RadioButton)sender;
                    int ind = (int)rb.Tag;
                    skey = skeys[ind];
                };
            }
            rbs[0].Text = "墙";
            rbs[1].Text = "梁";
            rbs[2].Text = "柱";
            rbs[3].Text = "门";
            rbs[4].Text = "双扇门";
            rbs[5].Text = "窗";
            rbs[6].Text = "楼板";
            flp1.Controls.Add(rbs[0], 0, 1);
            flp1.Controls.Add(rbs[1], 1, 1);
            flp1.Controls.Add(rbs[2], 2, 1);
            flp1.Controls.Add(rbs[3], 0, 2);
            flp1.Controls.Add(rbs[4], 1, 2);
            flp1.Controls.Add(rbs[5], 2, 2);
            flp1.Controls.Add(rbs[6], 0, 3);
            rbs[7] = new RadioButton();
            rbs[7].Click += (object? sender, EventArgs e) =>
            {
                tb.Enabled = true;
            };
            rbs[7].Text = "其它";
            flp1.Controls.Add(rbs[7], 1, 3);
            flp.Controls.Add(flp1, 0, 0);
            flp.Controls.Add(flp2, 0, 1);
            this.Controls.Add(flp);
            // If the free-text choice was the last one clicked, its text replaces skey. Example:
            // click the first preset (skey "wall_rect"), then the free-text option and type "foo":
            // skey ends as "foo". Leaving the box empty yields "".
            this.FormClosing += (object? sender, FormClosingEventArgs e) =>
            {
                if (tb.Enabled)
                    skey = tb.Text;
            };
        }
    }

    public class MapParamDefFrm : Form
    {
        public TableLayoutPanel tlp;
        /// <summary>
        /// Collected "name=value" lines, read by MapUserFrm after ShowDialog; reset in the
        /// constructor.
        /// </summary>
        public static string defstr;
        private List<ParamDefControl> objs = new List<ParamDefControl>();

        public MapParamDefFrm(string skey)
        {
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyPreview = true;//支持捕获键盘
            defstr = "";
            tlp = new TableLayoutPanel();
            tlp.Dock = DockStyle.Fill;
            tlp.AutoSize = true;
            Param.GetGouJianRuleMap();
            List<string> param = new List<string>();
            // An skey missing from ParamRuleMap yields no rows and an empty form, and defstr stays
            // "" on close.
            if (Param.ParamRuleMap.ContainsKey(skey))
            {
                Param.ParamRule r = Param.ParamRuleMap[skey];
                foreach (var item in r.rules)
                {
                    // Only rules whose value equals their key become editable parameters. Example:
                    // rules {H: H, W: Width} give a single row, for H.
                    if (item.Value == item.Key)
                        param.Add(item.Key);
                }
            }
            tlp.RowCount = param.Count;
            for (int i = 0; i < param.Count; i++)
            {
                ParamDefControl o = new ParamDefControl(param[i]);
                objs.Add(o);
                tlp.Controls.Add(o.tlp);
            }

            this.Controls.Add(tlp);
            // Closing is refused until every row has a value. The first empty row shows a message,
            // clears defstr and cancels the close, so a retry starts from "". Filled rows are
            // joined one per line, e.g. H=300 and L=20 give "H=300\r\nL=20\r\n".
            this.FormClosing += (object? sender, FormClosingEventArgs e) =>
            {
                if (param.Count > 0)
                {
                    for (int i = 0; i < objs.Count; i++)
                    {
                        string s = objs[i].GetParamDefStr();
                        if (s == "")
                        {
                            defstr = "";
                            e.Cancel = true;
                            return;
                        }
                        defstr += s + "\r\n";
                    }
                }
            };
        }

        /// <summary>
        /// A label and text box pair in its own table; the label text is the parameter name and
        /// becomes the left side of the definition string.
        /// </summary>
        public class ParamDefControl
        {
            public Label lb;
            public TextBox tb;
            public TableLayoutPanel tlp;

            public ParamDefControl(string pn)
            {
                lb = new Label();
                tb = new TextBox();
                tlp = new TableLayoutPanel();
                lb.Dock = DockStyle.Fill;
                tb.Dock = DockStyle.Fill;
                tlp.Dock = DockStyle.Fill;
                // Table
                tlp.RowCount = 1;
                tlp.ColumnCount = 2;
                lb.Text = pn;
                tlp.Controls.Add(lb, 0, 0);
                tlp.Controls.Add(tb, 1, 0);
            }

            /// <summary>
            /// Shows a message and returns "" when no value was entered; the closing handler relies
            /// on that "" to cancel the close.
            /// </summary>
            public string GetParamDefStr()
            {
                if (tb.Text == "")
                {
                    MessageBox.Show("参数值未设定");
                    return "";
                }
                else
                    return lb.Text + "=" + tb.Text;
            }
        }
    }

    public class MapUserFrm : Form
    {
        public TableLayoutPanel flp;
        public MenuStrip ms;
        public Label lb;
        public TextBox tb;
        public DataGridView dgv;
        /// <summary>
        /// Snapshot of the map text taken when the form opens; names found in it as substrings are
        /// left out of the grid.
        /// </summary>
        public string oldtext;

        public MapUserFrm()
        {
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyPreview = true;//支持捕获键盘
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            Param.GetGouJianMap();
            oldtext = Param.GetMapText();
            flp = new TableLayoutPanel();
            flp.Dock = DockStyle.Fill;
            flp.RowCount = 4;
            flp.ColumnCount = 1;
            ms = new MenuStrip();
            ms.Items.Add("添加至列表");
            ms.Items.Add("保存");
            lb = new Label();
            lb.Dock = DockStyle.Fill;
            lb.Text = "将日志中未导出的族名称右键粘贴至下面";
            tb = new TextBox();
            tb.Size = new Size(100, 50);
            tb.Dock = DockStyle.Fill;
            tb.Multiline = true;
            dgv = new DataGridView();
            dgv.Dock = DockStyle.Fill;
            // Columns by index: 0 family name, 1 skey, 2 button opening MapDefFrm, 3 parameter
            // string, 4 button opening MapParamDefFrm. The click handler and the save loop address
            // cells by these numbers.
            dgv.Columns.Add(new DataGridViewTextBoxColumn());
            dgv.Columns[0].HeaderText = "族名";
            dgv.Columns[0].ReadOnly = true;
            dgv.Columns.Add(new DataGridViewTextBoxColumn());
            dgv.Columns[1].HeaderText = "skey";
            dgv.Columns[1].ReadOnly = true;
            DataGridViewButtonColumn btnc1 = new DataGridViewButtonColumn();
            btnc1.HeaderText = "操作";
            dgv.Columns.Add(btnc1);
            dgv.Columns.Add(new DataGridViewTextBoxColumn());
            dgv.Columns[3].HeaderText = "参数";
            dgv.Columns[3].ReadOnly = true;
            DataGridViewButtonColumn btnc = new DataGridViewButtonColumn();
            btnc.HeaderText = "操作";
            dgv.Columns.Add(btnc);
            dgv.RowHeadersVisible = false;
            dgv.AllowUserToAddRows = false;
            dgv.CellClick += (object? sender, DataGridViewCellEventArgs e) =>
            {
                if (e.RowIndex < 0)
                    return;
                if (e.ColumnIndex == 2)
                {
                    MapDefFrm f = new MapDefFrm();
                    f.ShowDialog();
                    //设置族名key
                    if (MapDefFrm.skey != "")
                    {
                        dgv.Rows[e.RowIndex].Cells[1].Value = MapDefFrm.skey;
                        // The parameter cell is cleared whenever a new skey is chosen, since its
                        // contents were built for the old key. Saving then stops at this row until
                        // parameters are defined again, unless the skey is plat_plines.
                        dgv.Rows[e.RowIndex].Cells[3].Value = "";//重新设定参数值
                    }
                }
                else if (e.ColumnIndex == 4)
                {
                    string s1 = dgv.Rows[e.RowIndex].Cells[1].Value?.ToString() ?? "";
                    if (s1 == "")
                    {
                        MessageBox.Show("skey未设定");
                    }
                    else
                    {
                        MapParamDefFrm f = new MapParamDefFrm(s1);
                        f.ShowDialog();
                        if (MapParamDefFrm.defstr != "")
                            dgv.Rows[e.RowIndex].Cells[3].Value = MapParamDefFrm.defstr;
                    }
                }
            };
            flp.Controls.Add(ms, 0, 0);
            flp.Controls.Add(lb, 0, 1);
            flp.Controls.Add(tb, 0, 2);
            flp.Controls.Add(dgv, 0, 3);
            this.Controls.Add(flp);

            ms.Items[0].Click += (object? sender, EventArgs e) =>
            {
                if (tb.Text == "")
                {
                    MessageBox.Show("请先输入族名列表");
                    return;
                }
                // The grid is rebuilt from scratch each time, discarding any skeys and parameters
                // already entered.
                dgv.Rows.Clear();
                // Normalises line endings: CRLF becomes LF first, then every LF becomes CRLF.
                // Mixed input like "a\nb\r\nc" becomes "a\r\nb\r\nc" without doubling the CR, and
                // the box itself is rewritten too.
                tb.Text = tb.Text.Replace("\r\n", "\n");
                tb.Text = tb.Text.Replace("\n", "\r\n");
                string[] names = tb.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                List<string> ss = new List<string>();
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i].Trim() == "")
                        continue;
                    // Substring test against the snapshot: "Door" is skipped when oldtext contains
                    // "DoorA".
                    if (oldtext.Contains(names[i].Trim()))//已存在不复制
                        continue;
                    // Rows are added in the same pass as ss, and the grid was just cleared, so row
                    // i matches ss[i] in the next loop.
                    dgv.Rows.Add(1);
                    ss.Add(names[i].Trim());
                }
                for (int i = 0; i < ss.Count; i++)
                {
                    dgv.Rows[i].Cells[0].Value = ss[i];
                    dgv.Rows[i].Cells[2].Value = "sel";
                    dgv.Rows[i].Cells[4].Value = "def";
                }
            };

            ms.Items[1].Click += (object? sender, EventArgs e) =>
            {
                // Each row is validated and written before the next is read, so when a later row
                // fails validation, the earlier rows are already written.
                for (int i = 0; i < dgv.Rows.Count; i++)
                {
                    string s0 = "", s1 = "", s2 = "";
                    // A null cell makes ToString throw; the catch turns that into the same message
                    // as an empty value.
                    try
                    {
                        s0 = dgv.Rows[i].Cells[0].Value.ToString();
                        s1 = dgv.Rows[i].Cells[1].Value.ToString();
                        // plat_plines needs no parameters, so s2 is set to one space, which passes
                        // the emptiness check.
                        if (s1 == "plat_plines")
                            s2 = " ";
                        else
                            s2 = dgv.Rows[i].Cells[3].Value.ToString();
                        if (s1 == "" || s2 == "")
                        {
                            MessageBox.Show("值未设定");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("值未设定");
                        return;
                    }
                    //单独写入ini
                    Param.SafeWriteMapIni(s0, Param.GetMapValBySkey(s1));
                    // Both writes use the family name as their key. The map value comes from the
                    // skey alone; the Revit parameter value comes from the skey and the parameter
                    // string.
                    Param.SafeWriteRevitParamIni(s0, Param.GetRevitParamValBySkey(s1, s2));
                }
                MessageBox.Show("已导出");
            };
        }
    }
}
