using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PdmsVersionControl
{
    /// <summary>
    /// Shows the CryptModule configuration folder of the open Form1 (its cryptconfPre) and the
    /// files that it holds.
    /// </summary>
    public class EncryptDLL : Form
    {
        public Label lbFolder = new Label { Dock = DockStyle.Top, Height = 24 };
        public ListBox lbFiles = new ListBox { Dock = DockStyle.Fill };

        public EncryptDLL()
        {
            Text = "加密dll";
            ClientSize = new System.Drawing.Size(500, 300);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(lbFiles);
            Controls.Add(lbFolder);
            Form1 main = Application.OpenForms.OfType<Form1>().FirstOrDefault();
            lbFolder.Text = main == null ? "" : main.cryptconfPre;
            if (Directory.Exists(lbFolder.Text))
            {
                foreach (string file in Utils.GetAllFilesInFolder(lbFolder.Text))
                {
                    lbFiles.Items.Add(Path.GetFileName(file));
                }
            }
        }
    }
}
