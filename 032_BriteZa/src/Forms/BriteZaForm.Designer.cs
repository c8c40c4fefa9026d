using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BriteZa.Bases;
using BriteZa.Tools;
using WindowsShortcutFactory;
using Microsoft.Win32;
using System.Diagnostics;

namespace BriteZa.Forms
{
    public class BriteZaForm : Form
    {
        private const Int32 EM_SETCUEBANNER = 0x1501;
        private Dictionary<string, List<string>> ActionParameters;
        private Dictionary<string, List<string>> ParameterTips;
        private Dictionary<string, string> ActionDescriptions;
        private string DisplayLanguage;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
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
        #endregion

        public BriteZaForm()
        {
            InitializeComponent();
            LocalizedInitialization();
            InitializeActionConfigs();
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        private void LocalizedInitialization()
        {
            System.Globalization.CultureInfo current = System.Globalization.CultureInfo.CurrentUICulture;
            DisplayLanguage = "ENG";
            if (current.Name == "zh-CN")
            {
                DisplayLanguage = "CHS";
                this.lbSelectAction.Text = "请选择需要执行的操作：";
                this.lbParameters.Text = "参数：";
                this.lbLogInfo.Text = "等待执行操作…";
                this.btnOk.Text = "确定";
                this.btnNo.Text = "取消";
            }
        }

        /// <summary>
        /// 初始化操作信息(从配置文件读取)
        /// </summary>
        private void InitializeActionConfigs()
        {
            cbActionType.Items.Clear();
            ActionParameters = new Dictionary<string, List<string>>();
            ParameterTips = new Dictionary<string, List<string>>();
            ActionDescriptions = new Dictionary<string, string>();
            //功能数量
            Int32 length = Convert.ToInt32(ConfigBase.GetConfigValue("UIActionConfigs.Length", ""));
            //功能名称
            for (Int32 i = 0; i < length; i++)
            {
                string actionname = Convert.ToString(ConfigBase.GetConfigValue(string.Format("UIActionConfigs.Configs[{0}].ActionName{1}", i, DisplayLanguage), ""));
                string description = Convert.ToString(ConfigBase.GetConfigValue(string.Format("UIActionConfigs.Configs[{0}].Description{1}", i, DisplayLanguage), ""));
                ActionDescriptions[actionname] = description;
                //该功能所需的参数
                for (Int32 j = 0; j < 100; j++)
                {
                    string actionParameter = Convert.ToString(ConfigBase.GetConfigValue(string.Format("UIActionConfigs.Configs[{0}].ActionParameters{1}[{2}]", i, DisplayLanguage, j), ""));
                    string parameterTip = Convert.ToString(ConfigBase.GetConfigValue(string.Format("UIActionConfigs.Configs[{0}].ParameterTips[{1}]", i, j), ""));
                    if (string.IsNullOrEmpty(actionParameter))
                    {
                        if (ActionParameters.ContainsKey(actionname))
                        {
                            // Dictionary已包含
                            break;
                        }
                        else
                        {
                            // Dictionary不包含，新建
                            ActionParameters[actionname] = new List<string>();
                            ParameterTips[actionname] = new List<string>();
                            break;
                        }
                    }
                    else
                    {
                        if (ActionParameters.ContainsKey(actionname))
                        {
                            // Dictionary已包含
                            ActionParameters[actionname].Add(actionParameter);
                            ParameterTips[actionname].Add(parameterTip);
                        }
                        else
                        {
                            // Dictionary不包含，新建
                            ActionParameters[actionname] = new List<string> { actionParameter };
                            ParameterTips[actionname] = new List<string> { parameterTip };
                        }
                    }
                }
                // 将针对操作提示添加到选项栏
                cbActionType.Items.Add(actionname);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNo_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string actionName = cbActionType.Text;
            this.btnOk.Enabled = false;
            this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "执行操作 " + actionName + " 中…" : "Executing action " + actionName + "…";
            List<string> input;
            switch (actionName)
            {
                case "Uninstall ZWCADM":
                case "卸载中望机械CAD":
                    input = GetParameterValues(ActionParameters[this.cbActionType.SelectedItem.ToString()]);
                    CleanTool.CleanApp("ZWCADM", "all", input[0]);
                    this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    break;
                case "Uninstall ZALDELIX":
                case "卸载中望CAD":
                    input = GetParameterValues(ActionParameters[this.cbActionType.SelectedItem.ToString()]);
                    CleanTool.CleanApp("ZALDELIX", "all", input[0]);
                    this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    break;
                case "Uninstall LORDAREN":
                case "卸载中望建筑CAD":
                    input = GetParameterValues(ActionParameters[this.cbActionType.SelectedItem.ToString()]);
                    CleanTool.CleanApp("LORDAREN", "all", input[0]);
                    this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    break;
                case "Check Process":
                case "进程检测":
                    input = GetParameterValues(ActionParameters[this.cbActionType.SelectedItem.ToString()]);
                    if (CheckProc(input[0], input[1], input[2]) == DialogResult.OK)
                    {
                        this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    }
                    else
                    {
                        this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 未执行。" : "Action " + actionName + " execution was not executed.";
                    }
                    break;
                case "Handle User Data":
                case "处理用户数据":
                    HandleUserDataForm dataForm = new HandleUserDataForm();
                    dataForm.ShowDialog();
                    this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    break;
                case "Check License":
                case "授权返还检测":
                    input = GetParameterValues(ActionParameters[this.cbActionType.SelectedItem.ToString()]);
                    CheckLicenseForm licenseForm = new CheckLicenseForm(input[0], input[1], input[2], input[3]);
                    DialogResult reCode = DialogResult.No;
                    if (licenseForm.Checked) {
                        reCode = licenseForm.ShowDialog();
                    }
                    else
                    {
                        reCode = DialogResult.No;
                    }
                    
                    if (reCode == DialogResult.Yes)
                    {
                        this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 执行完成。" : "Action " + actionName + " execution completed.";
                    }
                    else
                    {
                        this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "操作 " + actionName + " 未执行。" : "Action " + actionName + " execution was not executed.";
                    }
                    break;
                default:
                    this.lbLogInfo.Text = DisplayLanguage == "CHS" ? "该操作尚未实现。" : "This action has not been implemented yet.";
                    break;
            }
            this.btnOk.Enabled = true;
        }

        /// <summary>
        /// 选择操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbActionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbActionType.SelectedIndex != -1)
            {
                this.btnOk.Enabled = true;
                // 选择操作结果后，更新参数表格
                UpdateParameterControls(ActionParameters[this.cbActionType.SelectedItem.ToString()], ParameterTips[this.cbActionType.SelectedItem.ToString()]);
                this.lbLogInfo.Text = ActionDescriptions[this.cbActionType.SelectedItem.ToString()];
            }
            else
            {
                this.btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// 将操作参数面板添加到窗格
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="parameterTips"></param>
        private void UpdateParameterControls(List<string> parameters, List<string> parameterTips)
        {
            this.panelParameters.Controls.Clear();
            this.lbLogInfo.Text = "";
            int parameterLabelWidth = 5;
            int parameterTextboxWidth = 5;
            int parameterHeight = 30;
            Label label = new Label();
            label.Text = DisplayLanguage == "CHS" ? "该操作不需要任何参数。" : "This action does not require any parameters.";
            label.AutoSize = true;
            label.Left = 3;
            label.Top = 3;
            label.Font = new Font("宋体", 9, FontStyle.Italic);
            this.panelParameters.Controls.Add(label);
            if (parameters.Count == 0)
            {
                label.Visible = true;
                return;
            }
            else
            {
                label.Visible = false;
            }
            for (int i = 0; i < parameters.Count; i++)
            {
                Label label1 = new Label();
                label1.Text = parameters[i] + ": ";
                label1.AutoSize = false;
                label1.AutoEllipsis = true;
                label1.Size = new Size(150, 25);
                label1.Left = parameterLabelWidth;
                label1.TextAlign = ContentAlignment.MiddleRight;
                label1.Top = parameterTextboxWidth + i * parameterHeight;
                TextBox textBoxInput = new TextBox();
                textBoxInput.Name = parameters[i];
                textBoxInput.Left = label1.Size.Width + 5;
                textBoxInput.Size = new Size(260, 25);
                textBoxInput.Top = parameterTextboxWidth + i * parameterHeight;
                if (!string.IsNullOrEmpty(parameterTips[i]))
                {
                    SendMessage(textBoxInput.Handle, EM_SETCUEBANNER, 1, parameterTips[i]);
                }
                this.panelParameters.Controls.Add(label1);
                this.panelParameters.Controls.Add(textBoxInput);
            }
        }

        /// <summary>
        /// 获得文本框中输入的值
        /// </summary>
        /// <param name="parameters"> 参数名称 </param>
        /// <returns>与参数一一对应的输入值</returns>
        private List<string> GetParameterValues(List<string> parameters)
        {
            List<string> values = new List<string>();
            // 获取panelParameters中的所有控件
            foreach (Control control in panelParameters.Controls)
            {
                // 如果控件是TextBox类型，则添加其Text属性到列表
                if (control is TextBox)
                {
                    TextBox textBox = control as TextBox;
                    if (textBox != null && parameters.Contains(textBox.Name))
                    {
                        values.Add(textBox.Text);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// 检查相关程序
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="msg"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        private DialogResult CheckProc(string procName, string msg, string language)
        {
            CheckProcForm checkProc = new CheckProcForm(procName, msg, language);
            DialogResult returnCode = DialogResult.Cancel;
            if (checkProc.Checked)
                returnCode = checkProc.ShowDialog();
            else
                returnCode = DialogResult.Cancel;
            return returnCode;
        }

        private Button btnOk;
        private Button btnNo;
        private Label lbSelectAction;
        private ComboBox cbActionType;
        private Label lbLogInfo;
        private Panel panelParameters;
        private Label lbParameters;
        private PictureBox pbLogInfo;
    }
}
