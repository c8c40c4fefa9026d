using System.ComponentModel;
using System.Windows.Forms;

namespace BriteZa

{
    public partial class BriteZaForm
    {
        private IContainer components = null;
        private Button btnOk;
        private Button btnNo;
        private Label lbSelectAction;
        private ComboBox cbActionType;
        private Label lbLogInfo;
        private Panel panelParameters;
        private Label lbParameters;
        private PictureBox pbLogInfo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BriteZaForm));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.lbSelectAction = new System.Windows.Forms.Label();
            this.cbActionType = new System.Windows.Forms.ComboBox();
            this.lbLogInfo = new System.Windows.Forms.Label();
            this.panelParameters = new System.Windows.Forms.Panel();
            this.lbParameters = new System.Windows.Forms.Label();
            this.pbLogInfo = new System.Windows.Forms.PictureBox();            
            ((System.ComponentModel.ISupportInitialize)(this.pbLogInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(100, 291);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(88, 27);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Yes";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnNo
            // 
            this.btnNo.Location = new System.Drawing.Point(285, 291);
            this.btnNo.Margin = new System.Windows.Forms.Padding(4);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(88, 27);
            this.btnNo.TabIndex = 1;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // lbSelectAction
            // 
            this.lbSelectAction.AutoSize = true;
            this.lbSelectAction.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbSelectAction.Location = new System.Drawing.Point(13, 9);
            this.lbSelectAction.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbSelectAction.Name = "lbSelectAction";
            this.lbSelectAction.Size = new System.Drawing.Size(322, 14);
            this.lbSelectAction.TabIndex = 2;
            this.lbSelectAction.Text = "Please select the action you need to perform:";
            // 
            // cbActionType
            // 
            this.cbActionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbActionType.FormattingEnabled = true;
            this.cbActionType.Location = new System.Drawing.Point(13, 27);
            this.cbActionType.Margin = new System.Windows.Forms.Padding(4);
            this.cbActionType.Name = "cbActionType";
            this.cbActionType.Size = new System.Drawing.Size(308, 22);
            this.cbActionType.TabIndex = 2;
            this.cbActionType.SelectedIndexChanged += new System.EventHandler(this.cbActionType_SelectedIndexChanged);
            // 
            // lbLogInfo
            // 
            
            this.lbLogInfo.AutoEllipsis = true;
            this.lbLogInfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbLogInfo.Location = new System.Drawing.Point(29, 248);
            this.lbLogInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLogInfo.Name = "lbLogInfo";
            this.lbLogInfo.Size = new System.Drawing.Size(434, 39);
            this.lbLogInfo.TabIndex = 5;
            this.lbLogInfo.Text = "Waiting for action to be performed…";
            // 
            // panelParameters
            // 
            this.panelParameters.AutoScroll = true;
            this.panelParameters.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelParameters.Location = new System.Drawing.Point(12, 81);
            this.panelParameters.Name = "panelParameters";
            this.panelParameters.Size = new System.Drawing.Size(452, 157);
            this.panelParameters.TabIndex = 6;
            // 
            // lbParameters
            // 
            this.lbParameters.AutoSize = true;
            this.lbParameters.Location = new System.Drawing.Point(13, 63);
            this.lbParameters.Name = "lbParameters";
            this.lbParameters.Size = new System.Drawing.Size(84, 14);
            this.lbParameters.TabIndex = 7;
            this.lbParameters.Text = "Parameters:";
            // 
            // pbLogInfo
            // 
            this.pbLogInfo.Image = global::BriteZa.Properties.Resources.info;
            this.pbLogInfo.Location = new System.Drawing.Point(6, 245);
            this.pbLogInfo.Name = "pbLogInfo";
            this.pbLogInfo.Size = new System.Drawing.Size(19, 19);
            this.pbLogInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbLogInfo.TabIndex = 8;
            this.pbLogInfo.TabStop = false;
            // 
            // BriteZaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(476, 328);
            this.Controls.Add(this.pbLogInfo);
            this.Controls.Add(this.lbParameters);
            this.Controls.Add(this.panelParameters);
            this.Controls.Add(this.lbLogInfo);
            this.Controls.Add(this.cbActionType);
            this.Controls.Add(this.lbSelectAction);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "BriteZaForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BriteZa Tool";
            ((System.ComponentModel.ISupportInitialize)(this.pbLogInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
