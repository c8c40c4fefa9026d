using System;
using System.Drawing;
using System.Windows.Forms;
using BriteZa.Bases;
using LicenseService;

namespace BriteZa.Forms
{
    /// <summary>
    /// The licence-return check that comes before every uninstall. Checked is true unless the
    /// licence service answers that no licence of the product and version is held here. When
    /// shown, the form asks the service to take the licence back: Yes only once it has, No
    /// otherwise (Cancel or closing the window).
    /// </summary>
    public class CheckLicenseForm : Form
    {
        private readonly string Product;
        private readonly string Version;
        private readonly string CountFilePath;
        private readonly string CallFilePath;
        private Label lbMsg;

        /// <summary>True while a licence may still have to be returned.</summary>
        public bool Checked { get; }

        /// <param name="product">Product (or licence mode), e.g. ZALDELIX</param>
        /// <param name="version">Year version (or licence object), e.g. 2025</param>
        /// <param name="countFilePath">Folder of the licence-return counter file</param>
        /// <param name="callFilePath">Folder of the licence-return program</param>
        public CheckLicenseForm(string product, string version, string countFilePath = "", string callFilePath = "")
        {
            Product = product;
            Version = version;
            CountFilePath = countFilePath;
            CallFilePath = callFilePath;
            // A licence counts as held unless the service answers that none is.
            if (!LicenseClient.TryQuery(product, version, countFilePath, callFilePath, out bool held, out string reason))
            {
                LogBase.Log.Warn("Licence check for " + product + " " + version + ": " + reason);
                held = true;
            }
            Checked = held;
            InitializeComponent();
            lbMsg.Text = "A licence of " + product + " " + version + " may still be in use on this computer. It must be returned before uninstalling.\n\n" + reason;
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            if (LicenseClient.TryReturn(Product, Version, CountFilePath, CallFilePath, out string reason))
            {
                DialogResult = DialogResult.Yes;
                Close();
                return;
            }
            LogBase.Log.Warn("Returning the licence of " + Product + " " + Version + " failed: " + reason);
            lbMsg.Text = "Returning the licence failed: " + reason;
        }

        private void InitializeComponent()
        {
            lbMsg = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
            var btnReturn = new Button { Text = "Return licence", Size = new Size(110, 23), Location = new Point(160, 6) };
            var btnCancel = new Button { Text = "Cancel", Size = new Size(100, 23), Location = new Point(280, 6), DialogResult = DialogResult.No };
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            panelButtons.Controls.Add(btnReturn);
            panelButtons.Controls.Add(btnCancel);
            btnReturn.Click += btnReturn_Click;
            Controls.Add(lbMsg);
            Controls.Add(panelButtons);
            CancelButton = btnCancel;
            ClientSize = new Size(390, 150);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = "Licence";
            // Anything but a returned licence answers No, so the uninstall stops.
            FormClosing += (sender, e) => { if (DialogResult != DialogResult.Yes) DialogResult = DialogResult.No; };
        }
    }
}
