/*
 * Edits a class hierarchy, per-class field conditions and attribute lists, and saves them through
 * FileOpr to the ini files named in the fields below. The tree view shows the classes. listView1
 * holds the selected class's field/value pairs, and listView2 the master field list. listView3
 * holds the selected class's attribute list, and listView4 the master attribute catalogue.
 * Selecting a node runs BeforeSelect, which saves the outgoing class, then AfterSelect, which
 * loads the new one. Tree edits go through SaveFunction, which rewrites the "Class" section from
 * the tree and rebuilds the tree from the file, and JSONCreate_Click exports the same data to a
 * JSON file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace DetailClass
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Counts deferral passes made by ReadAllClassRecurse; it is only incremented, and once
        /// above 30 the loading stops with an error message.
        /// </summary>
        private int recurseCount;
        /// <summary>
        /// Every class name currently known, used to reject duplicates when adding or renaming and
        /// as the list that CheckClassRepeat compares against.
        /// </summary>
        public List<string> Classes = new List<string>();
        public string projectPath = "";
        /// <summary>
        /// These four paths default to the executable's folder; the constructor moves them to
        /// "&lt;project&gt;/sys" when a project path is given on the command line.
        /// </summary>
        public string classfile = Path.Combine(Application.StartupPath, "detailclass.ini");
        public string attrifile = Path.Combine(Application.StartupPath, "classattri.ini");
        public string detailfile = Path.Combine(Application.StartupPath, "detailtemplate.ini");
        public string jsonfile = Path.Combine(Application.StartupPath, "longdesc.json");
        /// <summary>
        /// Field names already in listView2, checked by AddFiled_LV2 so a name is added only once.
        /// </summary>
        List<string> Fileds = new List<string>();
        /// <summary>
        /// One context menu per view: cmtree for the tree, cmlistview1/cmlistview2 for
        /// listView1/listView2, and cmlv1/cmlv2 for listView3/listView4.
        /// </summary>
        ContextMenu cmtree = new ContextMenu();
        ContextMenu cmlistview1 = new ContextMenu();
        ContextMenu cmlistview2 = new ContextMenu();
        ContextMenu cmlv1 = new ContextMenu();
        ContextMenu cmlv2 = new ContextMenu();
        /// <summary>
        /// Attribute catalogue from the "ClassAttri" section of attrifile: name mapped to a
        /// '|'-joined string of display name, conversion and instance. It is filled only by
        /// InitListView4 and read by ReadCurAttri and ConvertAttriAll.
        /// </summary>
        public SortedDictionary<string, string> _AttriMap = new SortedDictionary<string, string>();
        /// <summary>
        /// Resolves the file paths before the controls are built, so that the Load handler reads
        /// from the right files.
        /// </summary>
        public Form1()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs.Length > 1)
            {
                projectPath = commandLineArgs[1];
            }
            // A missing directory only produces a message; the paths are still redirected into it,
            // and the later existence checks report the missing files.
            if (projectPath != "")
            {
                if (!Directory.Exists(projectPath))
                {
                    MessageBox.Show(projectPath + "不是合法路径");
                }
                // For a project path P the class file becomes P/sys/detailclass.ini, and the other
                // three files move into P/sys in the same way.
                classfile = Path.Combine(projectPath, "sys", "detailclass.ini");
                attrifile = Path.Combine(projectPath, "sys", "classattri.ini");
                detailfile = Path.Combine(projectPath, "sys", "detailtemplate.ini");
                jsonfile = Path.Combine(projectPath, "sys", "longdesc.json");
            }
            // Missing files are reported but not fatal; the form still opens with whatever FileOpr
            // returns for them.
            if (!File.Exists(classfile))
            {
                MessageBox.Show(classfile + "不存在");
            }
            if (!File.Exists(attrifile))
            {
                MessageBox.Show(attrifile + "不存在");
            }
            // Creates the designer controls and hooks Form1_Load; the menus below attach to
            // controls, so they must come after this call.
            InitializeComponent();
            // Set before the window exists: under Mono, setting it on a loading form recreates the
            // window and runs Form1_Load a second time, which lists everything twice.
            this.ShowInTaskbar = false;
            // initCmLv1/initCmLv2 build the menus for listView1 and listView2, while the
            // capitalised InitCmLv1/InitCmLv2 build the menus for listView3 and listView4 and
            // attach them.
            initCmTree();
            initCmLv1();
            initCmLv2();
            InitCmLv1();
            InitCmLv2();
        }
        /// <summary>
        /// Runs once at load. It sets up the window and the views, then fills them from the files:
        /// first the class tree, then the field list, then the attribute catalogue.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.TopMost = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = Properties.Resources.title;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.KeyPreview = true;
            // KeyPreview routes every key to Form1_KeyDown first, so Ctrl+O, Ctrl+P and Escape
            // work whichever view has focus.
            this.KeyDown += new KeyEventHandler(Form1_KeyDown);
            // Initlistview1 sets both columns to half the view width; the lines after
            // ReadAllFields override that with fixed widths of 200 and 500.
            Initlistview1();
            initlistview2();
            treeView1.ContextMenu = cmtree;
            treeView1.ShowRootLines = true;
            treeView1.AfterSelect += new TreeViewEventHandler(treeView1_AfterSelect);
            treeView1.BeforeSelect += new TreeViewCancelEventHandler(treeView1_BeforeSelect);
            // BeforeSelect and AfterSelect are already hooked here, so tree selections made from
            // now on save and load class data.
            ReadAllClass();
            ReadAllFields();
            listView1.Columns[0].Width = 200;
            listView1.Columns[1].Width = 500;
            listView3.BackgroundImageTiled = true;
            listView4.BackgroundImageTiled = true;
            // Each listView3/listView4 column is a quarter of the view's current width; listView3
            // has three columns and listView4 has four.
            listView3.Columns.Add(Properties.Resources.classattr, listView3.Width / 4);
            listView3.Columns.Add(Properties.Resources.attricn, listView3.Width / 4);
            listView3.Columns.Add(Properties.Resources.attriconv, listView3.Width / 4);
            listView4.Columns.Add(Properties.Resources.allattri, listView4.Width / 4);
            listView4.Columns.Add(Properties.Resources.attricn, listView4.Width / 4);
            listView4.Columns.Add(Properties.Resources.attriconv, listView4.Width / 4);
            listView4.Columns.Add(Properties.Resources.attriinstance, listView4.Width / 4);
            listView3.GridLines = true;
            listView3.KeyDown += new KeyEventHandler(ListView3_KeyDown);
            listView4.GridLines = true;
            listView3.FullRowSelect = true;
            listView4.FullRowSelect = true;
            listView4.MouseDoubleClick += new MouseEventHandler(ListView4_MouseDoubleClick);
            listView4.KeyDown += new KeyEventHandler(ListView4_KeyDown);
            // Fills _AttriMap and listView4; this must run before any class is selected, because
            // ReadCurAttri looks up attribute details in _AttriMap.
            InitListView4();
            this.listView1.BackColor = this.BackColor;
            this.listView2.BackColor = this.BackColor;
            this.listView3.BackColor = this.BackColor;
            this.listView4.BackColor = this.BackColor;
        }
        /// <summary>
        /// Letter keys jump to a matching attribute in the catalogue.
        /// </summary>
        private void ListView4_KeyDown(object sender, KeyEventArgs e)
        {
            // Key values 65 to 90 are the letters A to Z, whatever the shift state.
            if (e.KeyValue >= 65 && e.KeyValue <= 90)
            {
                LocateListView(listView4, e.KeyValue);
            }
        }
        /// <summary>
        /// Menu for listView3: the first item saves the selected class's attribute list, the second
        /// removes the selected row.
        /// </summary>
        private void InitCmLv1()
        {
            listView3.ContextMenu = cmlv1;
            cmlv1.MenuItems.Add(Properties.Resources.savefiled);
            cmlv1.MenuItems.Add(Properties.Resources.delattri);
            cmlv1.MenuItems[0].Click += new EventHandler(this.ClassAttri_Click);
            cmlv1.MenuItems[1].Click += new EventHandler(this.DelAttriLv1);
        }
        /// <summary>
        /// Menu for listView4 in the order add, delete, save; the Click handlers are bound by these
        /// indices, so the order of Add calls must match.
        /// </summary>
        private void InitCmLv2()
        {
            listView4.ContextMenu = cmlv2;
            cmlv2.MenuItems.Add(Properties.Resources.addattri);
            cmlv2.MenuItems.Add(Properties.Resources.delattri);
            cmlv2.MenuItems.Add(Properties.Resources.savefiled);
            cmlv2.MenuItems[0].Click += new EventHandler(this.AddAttri);
            cmlv2.MenuItems[1].Click += new EventHandler(this.DelAttri);
            cmlv2.MenuItems[2].Click += new EventHandler(this.SaveAttri_LV2);
        }
        /// <summary>
        /// Loads the catalogue into _AttriMap, then shows each entry as a row of name followed by
        /// the parts of its value.
        /// </summary>
        private void InitListView4()
        {
            this._AttriMap.Clear();
            // Copying into the SortedDictionary makes the rows appear sorted by attribute name.
            foreach (KeyValuePair<string, string> item in FileOpr.ReadAllItems(attrifile, "ClassAttri"))
            {
                this._AttriMap.Add(item.Key, item.Value);
            }
            foreach (KeyValuePair<string, string> item in this._AttriMap)
            {
                // Only values with at least three '|' parts are shown; "cn|conv|eg" gives a row
                // with the key and those three subitems, while "cn|conv" is skipped.
                string[] array = item.Value.Split('|');
                if (array.Length >= 3)
                {
                    ListViewItem listViewItem = new ListViewItem(item.Key);
                    listViewItem.SubItems.AddRange(array);
                    listView4.Items.Add(listViewItem);
                }
            }
        }
        /// <summary>
        /// Adds a catalogue row from a comma-separated prompt reply; it is not saved until
        /// SaveAttri_LV2 runs.
        /// </summary>
        private void AddAttri(object sender, EventArgs e)
        {
            // A reply of "a,b,c,d" gives the row a / b / c / d; with fewer than four parts,
            // including an empty reply, nothing is added, and parts after the fourth are ignored.
            string[] array = GetClassName(Properties.Resources.addattri + Properties.Resources.addattriprompt, 300).Split(',');
            if (array.Length >= 4)
            {
                this.listView4.Items.Add(array[0]).SubItems.AddRange(new string[]
                {
                    array[1],
                    array[2],
                    array[3]
                });
            }
        }
        /// <summary>
        /// Replaces the whole "ClassAttri" section with the rows of listView4, each stored as name
        /// = cn|conv|instance.
        /// </summary>
        private void SaveAttri_LV2(object sender, EventArgs e)
        {
            // The section is cleared first, so rows deleted in the view also disappear from the
            // file; every row must have three subitems, or the index reads below fail.
            FileOpr.DeleteSection(attrifile, "ClassAttri");
            for (int i = 0; i < listView4.Items.Count; i++)
            {
                string text = listView4.Items[i].Text;
                string text2 = listView4.Items[i].SubItems[1].Text;
                string text3 = listView4.Items[i].SubItems[2].Text;
                string text4 = listView4.Items[i].SubItems[3].Text;
                FileOpr.WriteValue(attrifile, "ClassAttri", text, text2 + "|" + text3 + "|" + text4);
            }
        }
        /// <summary>
        /// Removes the selected catalogue row from the view only.
        /// </summary>
        private void DelAttri(object sender, EventArgs e)
        {
            if (listView4.SelectedItems.Count != 0)
            {
                listView4.Items.Remove(listView4.SelectedItems[0]);
            }
        }
        /// <summary>
        /// Depth-first search under tn that returns the first descendant whose text equals
        /// nodetext, or null when there is none.
        /// </summary>
        private TreeNode GetTreeNodeRecurse(string nodetext, TreeNode tn)
        {
            foreach (object obj in tn.Nodes)
            {
                TreeNode treeNode = (TreeNode)obj;
                if (treeNode.Text == nodetext)
                {
                    return treeNode;
                }
                TreeNode treeNodeRecurse = GetTreeNodeRecurse(nodetext, treeNode);
                if (treeNodeRecurse != null)
                {
                    return treeNodeRecurse;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches the whole tree, checking each root and then its descendants in order, and
        /// returns the first node with that text.
        /// </summary>
        private TreeNode GetTreeNode(string nodetext)
        {
            foreach (object obj in treeView1.Nodes)
            {
                TreeNode treeNode = (TreeNode)obj;
                if (treeNode.Text == nodetext)
                {
                    return treeNode;
                }
                TreeNode treeNodeRecurse = GetTreeNodeRecurse(nodetext, treeNode);
                if (treeNodeRecurse != null)
                {
                    return treeNodeRecurse;
                }
            }
            return null;
        }

        /// <summary>
        /// Attaches child--&gt;parent pairs whose parent node already exists and returns the rest
        /// for another pass. The pairs come from the "Class" section; with A a root and pairs
        /// C--&gt;B and B--&gt;A, if C is met first it is deferred, B is attached, and the next
        /// pass attaches C.
        /// </summary>
        private Dictionary<string, string> ReadAllClassRecurse(Dictionary<string, string> ori)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyValuePair in ori)
            {
                TreeNode treeNode = this.GetTreeNode(keyValuePair.Value);
                if (treeNode != null)
                {
                    treeNode.Nodes.Add(keyValuePair.Key);
                    this.Classes.Add(keyValuePair.Key);
                }
                else
                {
                    dictionary.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            // A non-empty remainder means some parents were missing in this pass; another pass may
            // find them now that more nodes exist.
            if (dictionary.Count > 0)
            {
                this.recurseCount++;
                // Pairs whose parent never appears, or that form a cycle, would otherwise recurse
                // without end; after 30 passes they are listed in a message and dropped.
                if (this.recurseCount > 30)
                {
                    string text = "";
                    foreach (KeyValuePair<string, string> keyValuePair in dictionary)
                    {
                        text = string.Concat(new string[]
                        {
                            text,
                            keyValuePair.Key,
                            "-->",
                            keyValuePair.Value,
                            "\n"
                        });
                    }
                    MessageBox.Show("分类关系错误\n" + text);
                    return new Dictionary<string, string>();
                }
                // Only the pairs still unattached are passed on, so each pass works on a smaller
                // or equal set.
                dictionary = this.ReadAllClassRecurse(dictionary);
            }
            return dictionary;
        }
        /// <summary>
        /// Builds the tree from the "Class" section: an empty value marks a root, and any other
        /// value names the parent.
        /// </summary>
        private void ReadAllClass()
        {
            Dictionary<string, string> dictionary = FileOpr.ReadAllItems(this.classfile, "Class");
            Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyValuePair in dictionary)
            {
                // Roots are added first so that the first pass of ReadAllClassRecurse can attach
                // their direct children.
                if (keyValuePair.Value == "")
                {
                    this.treeView1.Nodes.Add(keyValuePair.Key);
                }
                else
                {
                    dictionary2.Add(keyValuePair.Key, keyValuePair.Value);
                }
                this.Classes.Add(keyValuePair.Key);
            }
            // The returned remainder is not used; unresolved pairs have already been reported
            // inside the recursion.
            this.ReadAllClassRecurse(dictionary2);
            this.treeView1.ExpandAll();
        }
        /// <summary>
        /// Fills listView2 from the "Fields" section as name plus second column, and records each
        /// name in Fileds.
        /// </summary>
        private void ReadAllFields()
        {
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(this.classfile, "Fields"))
            {
                this.listView2.Items.Add(keyValuePair.Key).SubItems.Add(keyValuePair.Value);
                this.Fileds.Add(keyValuePair.Key);
            }
        }
        /// <summary>
        /// Sets up the per-class field/value view: column captions, menu, and double-click to edit
        /// a value or Delete to remove a row.
        /// </summary>
        private void Initlistview1()
        {
            this.listView1.Columns[0].Text = Properties.Resources.listview1_c1;
            this.listView1.Columns[1].Text = Properties.Resources.listview1_c2;
            this.listView1.ContextMenu = this.cmlistview1;
            this.listView1.Columns[0].Width = this.listView1.Width / 2;
            this.listView1.Columns[1].Width = this.listView1.Width / 2;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.MouseDoubleClick += new MouseEventHandler(this.ListView1_MouseDoubleClick);
            this.listView1.KeyDown += new KeyEventHandler(this.ListView1_KeyDown);
        }
        /// <summary>
        /// Delete removes the selected field row, the same as the context menu item.
        /// </summary>
        private void ListView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.DelField_LV1(null, null);
            }
        }
        /// <summary>
        /// Edits the value of the selected field row through the text prompt, prefilled with the
        /// current value.
        /// </summary>
        private void ListView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.listView1.SelectedItems.Count == 0)
            {
                return;
            }
            // GetClassName returns the box's text however the dialog is closed, so closing without
            // changes keeps the old value.
            string text = this.GetClassName(Properties.Resources.valprompt, 200, this.listView1.SelectedItems[0].SubItems[1].Text);
            this.listView1.SelectedItems[0].SubItems[1].Text = text;
        }
        /// <summary>
        /// Sets up the master field list; a double-click copies the selected field into listView1.
        /// </summary>
        private void initlistview2()
        {
            this.listView2.Columns[0].Width = this.listView2.Width / 2;
            this.listView2.Columns[0].Text = Properties.Resources.listview2_c1;
            this.listView2.Columns[1].Width = this.listView2.Width / 2;
            this.listView2.Columns[1].Text = string.Format("中文名称", new object[0]);
            this.listView2.FullRowSelect = true;
            this.listView2.ContextMenu = this.cmlistview2;
            this.listView2.MouseDoubleClick += new MouseEventHandler(this.ListView2_MouseDoubleClick);
            this.listView2.GridLines = true;
        }
        /// <summary>
        /// Copies the keys of the class's section in attrifile into the subclass's section; a key
        /// the subclass already has is left unchanged.
        /// </summary>
        public void GeneralSubClassAttri(string classname, string subclassname)
        {
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(attrifile, classname))
            {
                // A null default marks a missing key; a key stored with an empty value counts as
                // present and is not overwritten.
                if (FileOpr.ReadItemValue(attrifile, subclassname, keyValuePair.Key, null) == null)
                    FileOpr.WriteValue(attrifile, subclassname, keyValuePair.Key, keyValuePair.Value);
            }
        }
        /// <summary>
        /// Copies the selected catalogue attribute into the selected class's attribute list unless
        /// a row with the same name is already there.
        /// </summary>
        private void ListView4_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (treeView1.SelectedNode == null)
            {
                MessageBox.Show("Need Class Node!");
                return;
            }
            if (this.listView4.SelectedItems.Count == 0 || this.treeView1.SelectedNode == null)
            {
                return;
            }
            // Duplicate check by row text only; the rows are not saved to the file until
            // SaveCurAttri runs.
            for (int i = 0; i < this.listView3.Items.Count; i++)
            {
                if (this.listView3.Items[i].Text == this.listView4.SelectedItems[0].Text)
                {
                    return;
                }
            }
            // Clone copies the subitems too, so the class list shows the same display name and
            // conversion columns.
            this.listView3.Items.Add((ListViewItem)this.listView4.SelectedItems[0].Clone());
        }
        /// <summary>
        /// Clears the selection, then selects and scrolls to the first item whose text has, as its
        /// second character in upper case, the key's code; for key B (66), the item "ab" matches.
        /// </summary>
        private void LocateListView(ListView lv, int kc)
        {
            for (int i = 0; i < lv.Items.Count; i++)
            {
                if (lv.Items[i].Selected)
                {
                    lv.Items[i].Selected = false;
                }
            }
            for (int j = 0; j < lv.Items.Count; j++)
            {
                // The match uses the character at index 1, not the first character of the text.
                if (lv.Items[j].Text.Substring(1, 1).ToUpper().ToCharArray()[0] == kc)
                {
                    lv.Items[j].Selected = true;
                    lv.Items[j].EnsureVisible();
                    return;
                }
            }
        }
        /// <summary>
        /// Delete removes the selected attribute row, and letter keys jump to a row, as in the
        /// catalogue view.
        /// </summary>
        private void ListView3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.DelAttriLv1(null, null);
                return;
            }
            if (e.KeyValue >= 65 && e.KeyValue <= 90)
            {
                this.LocateListView(this.listView3, e.KeyValue);
            }
        }
        /// <summary>
        /// Removes the selected row from the class's attribute list in the view only.
        /// </summary>
        private void DelAttriLv1(object sender, EventArgs e)
        {
            if (listView3.SelectedItems.Count != 0)
            {
                listView3.Items.Remove(listView3.SelectedItems[0]);
            }
        }
        /// <summary>
        /// Saves listView3 as the selected class's attribute list: one key "value" in the class's
        /// attrifile section, holding the names joined by '|'.
        /// </summary>
        private void SaveCurAttri()
        {
            if (treeView1.SelectedNode == null)
            {
                return;
            }
            // An empty list removes the class's whole section instead of writing an empty value.
            if (listView3.Items.Count == 0)
            {
                FileOpr.DeleteSection(attrifile, treeView1.SelectedNode.Text);
                return;
            }
            string text = "";
            for (int i = 0; i < this.listView3.Items.Count; i++)
            {
                text = text + this.listView3.Items[i].Text + "|";
            }
            // Rows A and B give "A|B": the loop leaves a trailing '|' and Substring removes it.
            FileOpr.WriteValue(this.attrifile, this.treeView1.SelectedNode.Text, "value", text.Substring(0, text.Length - 1));
        }

        /// <summary>
        /// Loads the selected class's attribute names from attrifile into listView3, with their
        /// details taken from _AttriMap.
        /// </summary>
        private void ReadCurAttri()
        {
            if (this.treeView1.SelectedNode == null)
            {
                return;
            }
            this.listView3.Items.Clear();
            Dictionary<string, string> dictionary = FileOpr.ReadAllItems(this.attrifile, this.treeView1.SelectedNode.Text);
            if (dictionary.Count == 0)
            {
                return;
            }
            // The entries are processed in key order; each value is a '|'-joined list of names, as
            // written by SaveCurAttri.
            SortedDictionary<string, string> sortedDictionary = new SortedDictionary<string, string>();
            foreach (KeyValuePair<string, string> current in dictionary)
            {
                sortedDictionary.Add(current.Key, current.Value);
            }
            foreach (KeyValuePair<string, string> current2 in sortedDictionary)
            {
                string[] array = current2.Value.Split(new char[]
                {
                    '|'
                });
                // The names within each value are sorted too, so a stored "b|a" is shown as a then
                // b.
                Array.Sort<string>(array);
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    ListViewItem listViewItem = this.listView3.Items.Add(text);
                    // Names missing from the catalogue still get a row, with no detail columns.
                    if (this._AttriMap.ContainsKey(text))
                    {
                        listViewItem.SubItems.AddRange(this._AttriMap[text].Split(new char[]
                        {
                            '|'
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Menu handler for listView3's save item.
        /// </summary>
        private void ClassAttri_Click(object sender, EventArgs e)
        {
            this.SaveCurAttri();
        }

        /// <summary>
        /// Rewrites the selected class's section from listView1, unless its contents equal a
        /// class's saved section. AfterSelect loads the child entries valued "sub" into listView1
        /// too, so they are written back as well.
        /// </summary>
        private void SaveCurClass(bool prompt)
        {
            if (this.CheckClassRepeat(prompt))
            {
                return;
            }
            string text = this.treeView1.SelectedNode.Text;
            // Clearing the section first makes rows removed in the view disappear from the file as
            // well.
            FileOpr.DeleteSection(this.classfile, text);
            for (int i = 0; i < this.listView1.Items.Count; i++)
            {
                string text2 = this.listView1.Items[i].Text;
                string text3 = this.listView1.Items[i].SubItems[1].Text;
                FileOpr.WriteValue(this.classfile, text, text2, text3);
            }
        }
        /// <summary>
        /// Saves the class being left, silently, before the selection moves to the new node.
        /// </summary>
        private void treeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (this.treeView1.SelectedNode != null)
            {
                this.SaveCurClass(false);
            }
        }
        /// <summary>
        /// Ctrl+O opens the class file through the shell, Ctrl+P copies both ini files into a
        /// chosen project folder, and Escape ends the process.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.O)
            {
                // Process.Start with a file path opens it with the program associated with its
                // type.
                System.Diagnostics.Process.Start(this.classfile);
            }
            if (e.Control && e.KeyCode == Keys.P)
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = "选择项目文件夹路径:";
                folderBrowserDialog.ShowDialog();
                if (folderBrowserDialog.SelectedPath != "")
                {
                    // The target is <chosen folder>/sys, and existing files there are overwritten.
                    System.IO.File.Copy(this.classfile, Path.Combine(folderBrowserDialog.SelectedPath, "sys", Path.GetFileName(this.classfile)), true);
                    System.IO.File.Copy(this.attrifile, Path.Combine(folderBrowserDialog.SelectedPath, "sys", Path.GetFileName(this.attrifile)), true);
                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                // Environment.Exit ends the process at once; edits not yet saved in the views are
                // not written.
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Adds the double-clicked field to the selected class with an empty value, unless the
        /// class already has it.
        /// </summary>
        private void ListView2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.treeView1.SelectedNode == null)
            {
                MessageBox.Show("Need Class Node!");
                return;
            }
            if (this.listView2.SelectedItems.Count == 0 || this.treeView1.SelectedNode == null)
            {
                return;
            }
            for (int i = 0; i < this.listView1.Items.Count; i++)
            {
                if (this.listView1.Items[i].Text == this.listView2.SelectedItems[0].Text)
                {
                    return;
                }
            }
            // The value column starts empty; double-clicking the row in listView1 edits it.
            ListViewItem listViewItem = new ListViewItem(this.listView2.SelectedItems[0].Text);
            listViewItem.SubItems.Add("");
            this.listView1.Items.Add(listViewItem);
        }
        /// <summary>
        /// Loads the newly selected class's section into listView1, then its attribute list into
        /// listView3.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.listView1.Items.Clear();
            string text = this.treeView1.SelectedNode.Text;
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(this.classfile, text))
            {
                this.listView1.Items.Add(keyValuePair.Key).SubItems.Add(keyValuePair.Value);
            }
            this.ReadCurAttri();
        }
        /// <summary>
        /// Menu for listView1: the first item deletes the selected field row, the second saves the
        /// class.
        /// </summary>
        private void initCmLv1()
        {
            this.cmlistview1.MenuItems.Add(Properties.Resources.delfiled);
            this.cmlistview1.MenuItems.Add(Properties.Resources.savefiled);
            this.cmlistview1.MenuItems[0].Click += new EventHandler(this.DelField_LV1);
            this.cmlistview1.MenuItems[1].Click += new EventHandler(this.SaveField_LV1);
        }
        /// <summary>
        /// Returns true only if both dictionaries have the same count and every key of kvs1 exists
        /// in kvs2 with an equal value; key order does not matter.
        /// </summary>
        private bool CompareTwoKvs(Dictionary<string, string> kvs1, Dictionary<string, string> kvs2)
        {
            if (kvs1.Count != kvs2.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> current in kvs1)
            {
                if (!kvs2.ContainsKey(current.Key))
                {
                    return false;
                }
                if (kvs2[current.Key] != current.Value)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds a dictionary from listView1 and returns true at the first class whose saved
        /// section matches it, showing a message if prompt is true.
        /// </summary>
        private bool CheckClassRepeat(bool prompt)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            for (int i = 0; i < this.listView1.Items.Count; i++)
            {
                string text = this.listView1.Items[i].Text;
                string text2 = this.listView1.Items[i].SubItems[1].Text;
                dictionary.Add(text, text2);
            }
            // The selected class's own saved section is among those compared, so an unchanged list
            // counts as a match, and so does an empty list against any class whose section is
            // empty.
            for (int j = 0; j < this.Classes.Count; j++)
            {
                Dictionary<string, string> dictionary2 = FileOpr.ReadAllItems(this.classfile, this.Classes[j]);
                if (this.CompareTwoKvs(dictionary, dictionary2))
                {
                    if (prompt)
                    {
                        MessageBox.Show(this.Classes[j] + " " + Properties.Resources.classexist);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Explicit save from the menu, so a matching class is reported to the user.
        /// </summary>
        private void SaveField_LV1(object sender, EventArgs e)
        {
            if (this.treeView1.SelectedNode == null)
            {
                return;
            }
            this.SaveCurClass(true);
        }
        /// <summary>
        /// Removes the selected field row from the view; it leaves the file until the class is
        /// saved.
        /// </summary>
        private void DelField_LV1(object sender, EventArgs e)
        {
            if (this.listView1.SelectedItems.Count == 0)
            {
                return;
            }
            this.listView1.Items.Remove(this.listView1.SelectedItems[0]);
        }
        /// <summary>
        /// Menu for listView2 in the order add, delete, save; the handlers are bound by these
        /// indices.
        /// </summary>
        private void initCmLv2()
        {
            this.cmlistview2.MenuItems.Add(Properties.Resources.addfiled);
            this.cmlistview2.MenuItems.Add(Properties.Resources.delfiled);
            this.cmlistview2.MenuItems.Add(Properties.Resources.savefiled);
            this.cmlistview2.MenuItems[0].Click += new EventHandler(this.AddFiled_LV2);
            this.cmlistview2.MenuItems[1].Click += new EventHandler(this.DelFiled_LV2);
            this.cmlistview2.MenuItems[2].Click += new EventHandler(this.SaveFiled_LV2);
        }
        /// <summary>
        /// Replaces the "Fields" section with the names currently in listView2.
        /// </summary>
        private void SaveFiled_LV2(object sender, EventArgs e)
        {
            FileOpr.DeleteSection(this.classfile, "Fields");
            for (int i = 0; i < this.listView2.Items.Count; i++)
            {
                // Each name is written with an empty value, so the second column shown by
                // ReadAllFields is not stored by this save.
                FileOpr.WriteValue(this.classfile, "Fields", this.listView2.Items[i].Text, "");
            }
        }
        /// <summary>
        /// Removes the selected field from the view; Fileds still holds the name, so AddFiled_LV2
        /// will not add it again in this session.
        /// </summary>
        private void DelFiled_LV2(object sender, EventArgs e)
        {
            if (this.listView2.SelectedItems.Count == 0)
            {
                return;
            }
            this.listView2.Items.Remove(this.listView2.SelectedItems[0]);
        }
        /// <summary>
        /// Adds each comma-separated name from the prompt that is not already in Fileds; "x,y,x"
        /// adds x and y once.
        /// </summary>
        private void AddFiled_LV2(object sender, EventArgs e)
        {
            foreach (string text in this.GetClassName(Properties.Resources.addfiledprompt, 200).Split(new char[]
            {
                ','
            }))
            {
                if (!this.Fileds.Contains(text))
                {
                    this.listView2.Items.Add(text);
                    this.Fileds.Add(text);
                }
            }
        }
        /// <summary>
        /// Tree menu: add class, add subclass, delete, save, separator, rename, separator, JSON
        /// export.
        /// </summary>
        private void initCmTree()
        {
            this.cmtree.MenuItems.Add(Properties.Resources.addclass);
            this.cmtree.MenuItems.Add(Properties.Resources.addsubclass);
            this.cmtree.MenuItems.Add(Properties.Resources.delclass);
            this.cmtree.MenuItems.Add(Properties.Resources.saveclass);
            // "-" entries are separators; that is why the handlers below use indices 5 and 7 and
            // leave 4 and 6 unbound.
            this.cmtree.MenuItems.Add("-");
            this.cmtree.MenuItems.Add("重命名");
            this.cmtree.MenuItems.Add("-");
            this.cmtree.MenuItems.Add("json转换");
            this.cmtree.MenuItems[0].Click += new EventHandler(this.AddClass);
            this.cmtree.MenuItems[1].Click += new EventHandler(this.AddSubClass);
            this.cmtree.MenuItems[2].Click += new EventHandler(this.DelClass);
            this.cmtree.MenuItems[3].Click += new EventHandler(this.SaveClass);
            this.cmtree.MenuItems[5].Click += new EventHandler(this.Rename_Click);
            this.cmtree.MenuItems[7].Click += new EventHandler(this.JSONCreate_Click);
        }
        private void RegenTree()
        {
            // Mono selects another node while Clear removes the selected one; BeforeSelect would
            // then write the outgoing class's stale rows over what SaveFunction has just written.
            this.treeView1.BeforeSelect -= new TreeViewCancelEventHandler(treeView1_BeforeSelect);
            this.treeView1.Nodes.Clear();
            this.treeView1.BeforeSelect += new TreeViewCancelEventHandler(treeView1_BeforeSelect);
            this.ReadAllClass();
        }
        /// <summary>
        /// For each child this writes Class[child]=parent and parent[child]="sub", then copies the
        /// parent's attribute keys that the child does not have yet onto the child.
        /// </summary>
        private void WriteAllClass(TreeNode rr)
        {
            foreach (object obj in rr.Nodes)
            {
                TreeNode rr2 = (TreeNode)obj;
                FileOpr.WriteValue(this.classfile, "Class", rr2.Text, rr.Text);
                FileOpr.WriteValue(this.classfile, rr.Text, rr2.Text, "sub");
                this.GeneralSubClassAttri(rr.Text, rr2.Text);
                this.WriteAllClass(rr2);
            }
        }
        /// <summary>
        /// Rebuilds the "Class" section from the current tree, writing the roots as "" first and
        /// then every parent/child link, and reloads the tree from the file.
        /// </summary>
        private void SaveFunction()
        {
            // Deleting the section first drops entries for classes no longer in the tree.
            FileOpr.DeleteSection(this.classfile, "Class");
            foreach (object obj in this.treeView1.Nodes)
            {
                TreeNode treeNode = (TreeNode)obj;
                FileOpr.WriteValue(this.classfile, "Class", treeNode.Text, "");
            }
            // The second pass writes the child entries and also copies attribute lists down the
            // tree through GeneralSubClassAttri.
            foreach (object obj2 in this.treeView1.Nodes)
            {
                TreeNode rr = (TreeNode)obj2;
                this.WriteAllClass(rr);
            }
            // Classes is cleared here because ReadAllClass, called from RegenTree, refills it; the
            // rebuilt tree has no selected node afterwards.
            this.Classes.Clear();
            this.RegenTree();
        }
        /// <summary>
        /// Adds a named child under the selected class, rejecting empty or already-used names.
        /// </summary>
        private void AddSubClass(object sender, EventArgs e)
        {
            if (this.treeView1.SelectedNode == null)
            {
                return;
            }
            string className = this.GetClassName(Properties.Resources.classprompt, 200);
            if (className == "")
            {
                return;
            }
            if (this.Classes.Contains(className))
            {
                MessageBox.Show(this, Properties.Resources.exist);
                return;
            }
            this.treeView1.SelectedNode.Nodes.Add(className);
            this.Classes.Add(className);
            // The new class starts with a copy of its parent's field conditions; the parent's
            // child entries valued "sub" are not copied.
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(this.classfile, this.treeView1.SelectedNode.Text))
            {
                if (keyValuePair.Value != "sub")
                {
                    FileOpr.WriteValue(this.classfile, className, keyValuePair.Key, keyValuePair.Value);
                }
            }
            // SaveFunction then records the parent link, copies the parent's attribute keys and
            // reloads the tree.
            this.SaveFunction();
        }
        /// <summary>
        /// Replaces every entry equal to needReplace, so duplicates in Classes are all renamed.
        /// </summary>
        private void ReplaceClassName(string needReplace, string className)
        {
            for (int i = 0; i < this.Classes.Count; i++)
            {
                if (this.Classes[i] == needReplace)
                {
                    this.Classes[i] = className;
                }
            }
        }
        /// <summary>
        /// Renames the selected class in Classes, in attrifile and in classfile, then updates the
        /// node text; empty or already-used names are rejected.
        /// </summary>
        private void Rename_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            string text = this.GetClassName(Properties.Resources.valprompt, 200, selectedNode.Text);
            if (text == "")
            {
                return;
            }
            if (Classes.Contains(text))
            {
                MessageBox.Show(this, Properties.Resources.exist);
                return;
            }
            ReplaceClassName(selectedNode.Text, text);
            // The children whose parent entry names the old name are pointed at the new name.
            Dictionary<string, string> dictionary = FileOpr.ReadAllItems(this.classfile, selectedNode.Text);
            foreach (KeyValuePair<string, string> keyValuePair in dictionary)
            {
                if (keyValuePair.Value == "sub")
                {
                    FileOpr.WriteValue(this.classfile, "class", keyValuePair.Key, text);
                }
            }
            // The class's attribute list moves with it.
            FileOpr.CopySection(this.attrifile, selectedNode.Text, text);
            FileOpr.DeleteSection(this.attrifile, selectedNode.Text);
            // A root class has an entry with an empty value in the class section and no parent
            // section to update.
            if (selectedNode.Parent == null)
            {
                FileOpr.CopySection(this.classfile, selectedNode.Text, text);
                FileOpr.WriteValue(this.classfile, "class", text, "");
                FileOpr.DeleteSection(this.classfile, selectedNode.Text);
                FileOpr.DeleteKey(this.classfile, "class", selectedNode.Text);
            }
            else
            {
                // For a child, the parent's name is the value of its entry in the class section,
                // and the parent's section holds the child entry that is copied and deleted next.
                string pclsname = FileOpr.ReadItemValue(this.classfile, "class", selectedNode.Text, "");
                FileOpr.CopyItem(this.classfile, "class", selectedNode.Text, text);
                FileOpr.CopyItem(this.classfile, pclsname, selectedNode.Text, text);
                FileOpr.CopySection(this.classfile, selectedNode.Text, text);
                FileOpr.DeleteKey(this.classfile, "class", selectedNode.Text);
                FileOpr.DeleteKey(this.classfile, pclsname, selectedNode.Text);
                FileOpr.DeleteSection(this.classfile, selectedNode.Text);
            }
            // Only the node text changes here; the tree is not reloaded, so the node keeps its
            // place and its selection.
            selectedNode.Text = text;
        }
        /// <summary>
        /// Measures text in the given font on a 1x1 bitmap's Graphics, which needs no window; both
        /// objects are disposed by the using blocks.
        /// </summary>
        public static float CalculateStringWidth(string text, Font font)
        {
            float width;
            using (Bitmap bitmap = new Bitmap(1, 1))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    System.Drawing.SizeF sizeF = graphics.MeasureString(text, font);
                    width = sizeF.Width;
                }
            }
            return width;
        }
        /// <summary>
        /// Shows a modal text prompt and returns the box's text. Enter closes it through F_KeyDown,
        /// but closing the window any other way also returns the text, so callers treat "" as
        /// cancel.
        /// </summary>
        public string GetClassName(string title, int width = 200, string text = "")
        {
            Form form = new Form();
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            form.KeyPreview = true;
            form.KeyDown += new KeyEventHandler(this.F_KeyDown);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.Text = title;
            // The box is at least as wide as the measured initial text; with width 200 and text
            // measuring 150, the client area is 200 by 20.
            width = (int)Math.Max(CalculateStringWidth(text, form.Font), width);
            int num = 20;
            // Text wider than the main form switches to a 300 by 200 multiline box; for example,
            // text measuring 1500 on a 1360-pixel form.
            if (width > base.Width)
            {
                width = 300;
                num = 200;
                textBox.Multiline = true;
            }
            form.ClientSize = new System.Drawing.Size(width, num);
            form.StartPosition = FormStartPosition.CenterParent;
            textBox.Size = form.ClientSize;
            textBox.Location = new System.Drawing.Point(0, 0);
            textBox.Text = text;
            form.Controls.Add(textBox);
            // ShowDialog blocks until the prompt closes, so the returned text is the final
            // contents of the box.
            form.ShowDialog(this);
            return textBox.Text;
        }
        /// <summary>
        /// With KeyPreview set on the prompt, Enter reaches this handler even in a multiline box
        /// and closes the dialog.
        /// </summary>
        private void F_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ((Form)sender).Close();
            }
        }
        /// <summary>
        /// Adds a root class with a unique non-empty name and persists it through SaveFunction.
        /// </summary>
        private void AddClass(object sender, EventArgs e)
        {
            string className = this.GetClassName(Properties.Resources.classprompt, 200);
            if (className == "")
            {
                return;
            }
            if (this.Classes.Contains(className))
            {
                MessageBox.Show(this, Properties.Resources.exist);
                return;
            }
            this.treeView1.Nodes.Add(className);
            this.Classes.Add(className);
            this.SaveFunction();
        }
        /// <summary>
        /// Removes a child's entry from the class section, the parent's link to it and the child's
        /// own section, then rebuilds the tree through SaveFunction.
        /// </summary>
        private void DelSubClass(string pclsname, string subclsname)
        {
            FileOpr.DeleteKey(this.classfile, "Class", subclsname);
            FileOpr.DeleteKey(this.classfile, pclsname, subclsname);
            FileOpr.DeleteSection(this.classfile, subclsname);
            this.Classes.Remove(subclsname);
            this.SaveFunction();
        }
        /// <summary>
        /// Deletes the selected class: a root with all its child entries, or a single child under
        /// its parent.
        /// </summary>
        private void DelClass(object sender, EventArgs e)
        {
            if (this.treeView1.SelectedNode == null)
            {
                return;
            }
            string text = this.treeView1.SelectedNode.Text;
            // For a root, each child named in its section with the value "sub" is removed first,
            // and then the root itself is removed.
            if (this.treeView1.SelectedNode.Parent == null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(this.classfile, text))
                {
                    if (keyValuePair.Value == "sub")
                    {
                        this.DelSubClass(text, keyValuePair.Key);
                    }
                }
                FileOpr.DeleteSection(this.classfile, text);
                FileOpr.DeleteKey(this.classfile, "Class", text);
                this.Classes.Remove(text);
                foreach (object obj in this.treeView1.Nodes)
                {
                    TreeNode treeNode = (TreeNode)obj;
                    if (treeNode.Text == text)
                    {
                        this.treeView1.Nodes.Remove(treeNode);
                        break;
                    }
                }
                this.SaveFunction();
                return;
            }
            // The node is removed before DelSubClass because SaveFunction rebuilds the class
            // section from the tree; a node still present would be written back.
            string text2 = this.treeView1.SelectedNode.Parent.Text;
            this.treeView1.SelectedNode.Parent.Nodes.Remove(this.treeView1.SelectedNode);
            this.DelSubClass(text2, text);
        }
        /// <summary>
        /// Menu handler that writes the current tree to the class file and reloads it.
        /// </summary>
        private void SaveClass(object sender, EventArgs e)
        {
            this.SaveFunction();
        }
        /// <summary>
        /// Disposes the designer's components container, if one exists, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds one object per entry of the "Fields" section, with "en" set to the name and "cn"
        /// set to the value, each added to the returned object with Add.
        /// </summary>
        private JSONObject ConvertClassFields()
        {
            JSONObject jsonobject = new JSONObject();
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(classfile, "Fields"))
            {
                JSONObject jsonobject2 = new JSONObject();
                jsonobject2.AddField("en", keyValuePair.Key);
                jsonobject2.AddField("cn", keyValuePair.Value);
                jsonobject.Add(jsonobject2);
            }
            return jsonobject;
        }
        /// <summary>
        /// Adds "cond" to the class object, holding the class's field conditions: every key of its
        /// section except child entries valued "sub".
        /// </summary>
        private void ConvertClassCondition(string text, JSONObject one)
        {
            one.AddField("cond", new JSONObject());
            foreach (KeyValuePair<string, string> keyValuePair in FileOpr.ReadAllItems(classfile, text))
            {
                if (keyValuePair.Value != "sub")
                {
                    one["cond"].AddField(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
        /// <summary>
        /// "tp" is read from detailfile, in the section named after the class under the key of the
        /// same name, or "" if absent.
        /// </summary>
        private void ConvertClassTemplate(string text, JSONObject one)
        {
            one.AddField("tp", FileOpr.ReadItemValue(this.detailfile, text, text, ""));
        }
        /// <summary>
        /// "attris" is the class's '|'-joined attribute list as saved by SaveCurAttri, or "" when
        /// there is none.
        /// </summary>
        private void ConvertClassAttris(string text, JSONObject one)
        {
            one.AddField("attris", FileOpr.ReadItemValue(this.attrifile, text, "value", ""));
        }
        /// <summary>
        /// Adds "cs" only when the node has children; each child is stored under its own name with
        /// tp, cond, attris and its own "cs", recursing to any depth.
        /// </summary>
        private void ConvertClassClassesRecurse(TreeNode tn, JSONObject p)
        {
            if (tn.Nodes.Count > 0)
            {
                p.AddField("cs", new JSONObject());
            }
            for (int i = 0; i < tn.Nodes.Count; i++)
            {
                JSONObject jsonobject = new JSONObject();
                this.ConvertClassTemplate(tn.Nodes[i].Text, jsonobject);
                this.ConvertClassCondition(tn.Nodes[i].Text, jsonobject);
                this.ConvertClassAttris(tn.Nodes[i].Text, jsonobject);
                p["cs"].AddField(tn.Nodes[i].Text, jsonobject);
                this.ConvertClassClassesRecurse(tn.Nodes[i], jsonobject);
            }
        }
        /// <summary>
        /// Builds one object per root node, keyed by class name, with the same fields as the nested
        /// children.
        /// </summary>
        private JSONObject ConvertClassClasses()
        {
            JSONObject jsonobject = new JSONObject();
            for (int i = 0; i < this.treeView1.Nodes.Count; i++)
            {
                JSONObject jsonobject2 = new JSONObject();
                this.ConvertClassTemplate(this.treeView1.Nodes[i].Text, jsonobject2);
                this.ConvertClassCondition(this.treeView1.Nodes[i].Text, jsonobject2);
                this.ConvertClassAttris(this.treeView1.Nodes[i].Text, jsonobject2);
                this.ConvertClassClassesRecurse(this.treeView1.Nodes[i], jsonobject2);
                jsonobject.AddField(this.treeView1.Nodes[i].Text, jsonobject2);
            }
            return jsonobject;
        }
        /// <summary>
        /// Exports the in-memory catalogue: each attribute with at least three parts becomes {en,
        /// cn, impl, eg} from its name and the first three parts.
        /// </summary>
        private void ConvertAttriAll(JSONObject ret)
        {
            foreach (KeyValuePair<string, string> keyValuePair in this._AttriMap)
            {
                string[] array = keyValuePair.Value.Split(new char[]
                {
                    '|'
                });
                if (array.Length >= 3)
                {
                    ret.AddField(keyValuePair.Key, new JSONObject());
                    ret[keyValuePair.Key].AddField("en", keyValuePair.Key);
                    ret[keyValuePair.Key].AddField("cn", array[0]);
                    ret[keyValuePair.Key].AddField("impl", array[1]);
                    if (array.Length > 2)
                    {
                        ret[keyValuePair.Key].AddField("eg", array[2]);
                    }
                }
            }
        }
        /// <summary>
        /// Writes {classfile: {classes}, attrfile: {catalogue}, fields} to jsonfile, replacing the
        /// file's previous contents.
        /// </summary>
        private void JSONCreate_Click(object sender, EventArgs e)
        {
            JSONObject jsonobject = new JSONObject();
            JSONObject jsonobject2 = new JSONObject();
            JSONObject jsonobject3 = new JSONObject();
            jsonobject2.AddField("classes", this.ConvertClassClasses());
            this.ConvertAttriAll(jsonobject3);
            jsonobject.AddField("classfile", jsonobject2);
            jsonobject.AddField("attrfile", jsonobject3);
            jsonobject.AddField("fields", this.ConvertClassFields());
            // The attribute part comes from _AttriMap as loaded at start-up, and the text is
            // encoded as GBK.
            File.WriteAllText(this.jsonfile, jsonobject.Print(false), System.Text.Encoding.GetEncoding("GBK"));
            MessageBox.Show("OK");
        }
    }
}
