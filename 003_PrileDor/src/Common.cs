/*
 * Groups Revit elements by family name into a general list and a serial list, where the serial
 * list only admits elements whose category is switched on in a static flag map. That map,
 * SerialSetForm.exportMap, is the state shared by ElementExportCol and SerialSetForm.
 * LoadDataBeforeShowForm must fill it for every category in Elements.SerialCates before
 * AppendSerialElement runs. The form shows one checkbox per category and updates the map when a
 * box is toggled. On close it saves the checked categories to LastSerialSet.txt beside the
 * assembly, calls Elements.SendElementToExport and clears the map.
 */
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using System;
using System.IO;

namespace PrileDor
{
    /// <summary>
    /// One group of elements sharing a family name; order stays -1 until SetOrder is called and is
    /// the only key ComparerElementExport sorts by.
    /// </summary>
    public class ElementExport
    {
        public string familyName;
        public IList<Element> elems;
        public int order;
        public ElementExport()
        {
            familyName = "";
            elems = new List<Element>();
            this.order = -1;
        }
        public void SetOrder(int o)
        {
            this.order = o;
        }
    }
    /// <summary>
    /// Holds the groups in two lists; each list keeps one node per family name as long as nodes are
    /// added only through the Append methods.
    /// </summary>
    public class ElementExportCol
    {
        public List<ElementExport> mCol;
        public List<ElementExport> mSerialCol;
        public ElementExportCol()
        {
            mCol = new List<ElementExport>();
            mSerialCol = new List<ElementExport>();
        }

        /// <summary>
        /// Linear search by name: the first matching node takes the element, otherwise a new node
        /// goes at the end, so nodes keep first-seen order; appending A, B, A gives two nodes, A
        /// holding two elements.
        /// </summary>
        public void AppendElement(string familyName, Element e)
        {
            foreach (ElementExport l in mCol)
            {
                if (l.familyName == familyName)
                {
                    l.elems.Add(e);
                    return;
                }
            }
            var node = new ElementExport();
            node.familyName = familyName;
            node.elems.Add(e);
            mCol.Add(node);
        }
        public void AppendSerialElement(string familyName, Element e)
        {
            // The dictionary indexer throws KeyNotFoundException for a category not in exportMap,
            // so the map must already be loaded; a false flag drops the element.
            string t = Elements.GetElementCate(e);
            if (!PrileDor.SerialSetForm.exportMap[t])
                return;

            foreach (ElementExport l in mSerialCol)
            {
                if (l.familyName == familyName)
                {
                    l.elems.Add(e);
                    return;
                }
            }
            var node = new ElementExport();
            node.familyName = familyName;
            node.elems.Add(e);
            mSerialCol.Add(node);
        }
        /// <summary>
        /// Searches mCol only; the result follows mCol order, not the order of sels, and names not
        /// present yield nothing.
        /// </summary>
        public List<ElementExport> GetSelNodes(List<string> sels)
        {
            List<ElementExport> ret = new List<ElementExport>();
            foreach (ElementExport l in mCol)
            {
                if (sels.Contains(l.familyName))
                    ret.Add(l);
            }
            return ret;
        }
        /// <summary>
        /// Returns a new list but the same node objects, mCol nodes first and serial nodes after.
        /// </summary>
        public List<ElementExport> GetAllNodes()
        {
            List<ElementExport> ret = new List<ElementExport>();
            foreach (ElementExport l in mCol)
            {
                ret.Add(l);
            }
            foreach (ElementExport l in mSerialCol)
            {
                ret.Add(l);
            }
            return ret;
        }
        /// <summary>
        /// Looks only in mCol; an unknown name gives an empty list.
        /// </summary>
        public List<ElementId> GetElements(string n)
        {
            List<ElementId> ret = new List<ElementId>();
            foreach (ElementExport l in mCol)
            {
                if (l.familyName == n)
                {
                    foreach (var e in l.elems)
                        ret.Add(e.Id);
                }
            }
            return ret;
        }

        /// <summary>
        /// Flattens the serial groups into one list in node order, then element order.
        /// </summary>
        public List<Element> GetSerialElements()
        {
            List<Element> ret = new List<Element>();
            foreach (ElementExport l in mSerialCol)
            {
                foreach (var e in l.elems)
                    ret.Add(e);
            }
            return ret;
        }
    }

    public class ComparerElementExport : Comparer<ElementExport>
    {
        public override int Compare(ElementExport x, ElementExport y)
        {
            // Sorts ascending by order, so nodes never given an order (-1) come before nodes set
            // to 0 or above.
            return x.order - y.order;
        }
    }

    class ClassTree : TreeView
    {
        public ElementExportCol mCol;
        public UIDocument mUIDoc;
        public ClassTree()
        {
            mCol = new ElementExportCol();
        }
   }

    class SerialSetForm : Form
    {   
        /// <summary>
        /// Static, so it outlives each form instance and is read by AppendSerialElement.
        /// </summary>
        public static Dictionary<string, bool> exportMap = new Dictionary<string, bool>();

        /// <summary>
        /// Only categories flagged true are written, one per line, replacing the previous file.
        /// </summary>
        public static void WriteSerialSet()
        {
            List<string> cunchu = new List<string>();

            foreach (var e in exportMap)
            {
                if (e.Value)
                    cunchu.Add(e.Key);
            }
            
            File.WriteAllLines(Path.Combine(Utils.GetAssemblyPath(), "LastSerialSet.txt"), cunchu.ToArray(), System.Text.Encoding.GetEncoding("GB2312"));
        }

        /// <summary>
        /// A missing file yields an empty list, which leaves every category unchecked.
        /// </summary>
        public static List<string> ReadSerialSet()
        {
            string path = Path.Combine(Utils.GetAssemblyPath(), "LastSerialSet.txt");
            if (!File.Exists(path))
                return new List<string>();
            return File.ReadAllLines(path, System.Text.Encoding.GetEncoding("GB2312")).ToList();
        }

        /// <summary>
        /// Sets each category in SerialCates to true if it appears in the saved file, else false;
        /// keys outside SerialCates are left as they are.
        /// </summary>
        public static void LoadDataBeforeShowForm()
        {
            List<string> cunchu = ReadSerialSet();
            foreach (string t in Elements.SerialCates)
            {
                if (cunchu.Count > 0 && cunchu.Contains(t))
                {
                    if (exportMap.ContainsKey(t))
                        exportMap[t] = true;
                    else
                        exportMap.Add(t, true);
                }
                else
                {
                    if (exportMap.ContainsKey(t))
                        exportMap[t] = false;
                    else
                        exportMap.Add(t, false);
                }
            }
        }

        public SerialSetForm()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = "导出序列化构件设置";
            this.Size = new Size(300, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            int cnt = 0;
            List<string> cunchu = ReadSerialSet();
            List<string> cates = Elements.SerialCates;
            // Integer division splits the client height evenly; with a height of 360 and 4
            // categories, H is 90 and the boxes sit at y 0, 90, 180 and 270.
            int H = this.ClientSize.Height / cates.Count;
            foreach (string t in cates)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Text = t;

                checkBox.Location = new Point(0, H * cnt++);
                checkBox.Size = new Size(ClientSize.Width, H);
                // The initial state comes from the file, not from exportMap.
                if (cunchu.Count > 0 && cunchu.Contains(t))
                    checkBox.Checked = true;

                // The handler is attached after Checked is set, so the preloaded state does not
                // write to the map.
                checkBox.CheckedChanged += new EventHandler(SerailCheckChange);
                this.Controls.Add(checkBox);
            }
            this.FormClosed += new FormClosedEventHandler(SerialSetForm_FormClosed);
        }

        /// <summary>
        /// After the map is cleared, AppendSerialElement throws for any category until
        /// LoadDataBeforeShowForm runs again.
        /// </summary>
        private void SerialSetForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            //将这次的序列化列表写入文件
            WriteSerialSet();
            Elements.SendElementToExport();
            exportMap.Clear();
        }

        private void SerailCheckChange(object sender, EventArgs e)
        {
            CheckBox c = (CheckBox)sender;
            // The checkbox text is the category key; the indexer adds the key if it is missing.
            exportMap[c.Text] = c.Checked;
        }
    }
}
