using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrileDor
{
    /// <summary>
    /// Export order of the mapped families: the Map.ini sections in a list that can be moved up
    /// and down; 保存 writes each one's position as its "order" key, which the export sorts by.
    /// </summary>
    public class OrderFrm : Form
    {
        public ListBox lst;

        public OrderFrm()
        {
            this.ClientSize = new Size(300, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = "ORDER";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            lst = new ListBox();
            lst.Location = new Point(0, 0);
            lst.Size = new Size(ClientSize.Width, ClientSize.Height - 30);
            var names = Param.GetGouJianMap().Keys
                .Select(k => new { k, o = INI.ReadIniData(k, "order", "", Param.MapFilePath()) })
                .OrderBy(x => int.TryParse(x.o, out int o) ? o : int.MaxValue)
                .Select(x => x.k);
            foreach (string n in names)
                lst.Items.Add(n);
            this.Controls.Add(lst);
            string[] texts = { "上移", "下移", "保存" };
            EventHandler[] clicks = { (s, e) => Move(-1), (s, e) => Move(1), (s, e) => Save() };
            for (int i = 0; i < 3; i++)
            {
                Button b = new Button();
                b.Text = texts[i];
                b.Location = new Point(ClientSize.Width / 3 * i, ClientSize.Height - 30);
                b.Size = new Size(ClientSize.Width / 3, 30);
                b.Click += clicks[i];
                this.Controls.Add(b);
            }
        }

        private void Move(int step)
        {
            int i = lst.SelectedIndex;
            if (i < 0 || i + step < 0 || i + step >= lst.Items.Count)
                return;
            object item = lst.Items[i];
            lst.Items.RemoveAt(i);
            lst.Items.Insert(i + step, item);
            lst.SelectedIndex = i + step;
        }

        private void Save()
        {
            for (int i = 0; i < lst.Items.Count; i++)
                INI.WriteSections(lst.Items[i].ToString(), new Dictionary<string, string> { { "order", i.ToString() } }, Param.MapFilePath());
            MessageBox.Show("已保存");
        }
    }
}
