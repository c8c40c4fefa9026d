/*
 * Drives a single-window tool that lists configured actions, builds a text box for each parameter
 * of the chosen action, and runs that action when Yes is clicked. The constructor sets the display
 * language first, because its suffix decides which config keys InitializeActionConfigs reads into
 * ActionParameters and ActionDescriptions, both keyed by the shown action name. Selecting an item
 * rebuilds the parameter panel from ActionParameters. Yes then reads the text boxes back in
 * creation order and passes the values by position to Tools or to a dialog form. All steps write
 * to the one status label, so it ends up showing the latest outcome.
 */
using System.Windows.Forms;
using BriteZa.Forms;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.ComponentModel;
using BriteZa.Properties;
using System.Diagnostics;
using BriteZa.Tools;

namespace BriteZa
{
    public partial class BriteZaForm : Form
    {
        /// <summary>
        /// Maps each shown action name to its parameter names in config order; configs that share a
        /// name append to one shared list.
        /// </summary>
        private Dictionary<string, List<string>> ActionParameters;
        /// <summary>
        /// Maps each shown action name to the text put in lbLogInfo when it is selected; a later
        /// config with the same name overwrites the earlier text.
        /// </summary>
        private Dictionary<string, string> ActionDescriptions;

        private ToolsClass Tools = new ToolsClass();
        /// <summary>
        /// Either "CHS" or "ENG"; used both to pick UI strings and as the suffix of config keys
        /// such as ActionNameENG.
        /// </summary>
        private string DisplayLanguage;


        public BriteZaForm() {
            InitializeComponent();
            // Must run before InitializeActionConfigs, since DisplayLanguage decides which
            // language's action names and parameters are loaded.
            LocalizedInitialization();
            InitializeActionConfigs();
        }

        private void LocalizedInitialization()
        {
            
            System.Globalization.CultureInfo myLang = System.Globalization.CultureInfo.CurrentUICulture;
            DisplayLanguage = "ENG";
            // Only an exact "zh-CN" UI culture switches to Chinese; "zh-TW" or "en-US" keep
            // English.
            if (myLang.Name == "zh-CN")
            {
                DisplayLanguage = "CHS";
                lbSelectAction.Text = "请选择需要执行的操作：";
                lbParameters.Text = "参数：";
                lbLogInfo.Text = "等待执行操作…";
                btnOk.Text = "确定";
                btnNo.Text = "取消";
            }
        }
        private void InitializeActionConfigs(  )
        {
            cbActionType.Items.Clear();
            //读取文件
            ActionParameters = new Dictionary<string, List<string>>();
            ActionDescriptions = new Dictionary<string, string>();

            // A missing Length key converts to 0 and leaves the list empty; a non-numeric value
            // throws.
            int len = Convert.ToInt32(Tools.ConfigT.GetConfigValue($@"UIActionConfigs:Length", ""));
            for (int cfgIndex = 0; cfgIndex < len; ++cfgIndex) { 
                // With DisplayLanguage "ENG" and cfgIndex 0 the key read is
                // UIActionConfigs:Configs:0:ActionNameENG.
                string name = Convert.ToString(Tools.ConfigT.GetConfigValue(string.Format($@"UIActionConfigs:Configs:{cfgIndex}:ActionName{DisplayLanguage}"), ""));
                string description = Convert.ToString(Tools.ConfigT.GetConfigValue(string.Format($@"UIActionConfigs:Configs:{cfgIndex}:Description{DisplayLanguage}"), ""));
                ActionDescriptions[name] = description;
                // Reads parameters by index until the first empty or missing entry, capped at 100;
                // entries 0 and 1 set with 2 missing give a two-item list.
                for (int parameterIndex = 0; parameterIndex < 100; parameterIndex++)
                {
                    string parameter = Convert.ToString(Tools.ConfigT.GetConfigValue(string.Format($@"UIActionConfigs:Configs:{cfgIndex}:ActionParameters{DisplayLanguage}:{parameterIndex}"), ""));
                    if (parameter == null || parameter == "")
                    {
                        // The empty entry ends the list; an action with no parameters still gets
                        // an empty list, so later lookups by name find a key.
                        if (ActionParameters.ContainsKey(name))
                        {
                            break;
                        }
                        else
                        {
                            ActionParameters[name] = new List<string>();
                            break;
                        }
                    }
                    else
                    {
                        if (ActionParameters.ContainsKey(name))
                        {
                            ActionParameters[name].Add(parameter);
                        }
                        else
                        {
                            ActionParameters[name] = new List<string> { parameter };
                        }
                    }
                }
                // The combo text is the dictionary key later used by the selection and execution
                // handlers.
                cbActionType.Items.Add(name);
            }
            
        }
        private void btnNo_Click(object sender, EventArgs e)
        {
            Close();
        }
        // 根据操作方法执行相应的操作
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The text is matched against both the English and the Chinese names, so either
            // language's config reaches the same case.
            string actionText = cbActionType.Text;
            // Disabled while the action runs; every branch falls through to the line that
            // re-enables it at the end.
            btnOk.Enabled = false;
            lbLogInfo.Text = (DisplayLanguage == "CHS")?"执行操作 "+ actionText + " 中…": "Executing action " + actionText + "…";
            List<string> parameterValues;

            switch (actionText)
            {
                case "Uninstall ZWCADM":
                case "卸载中望机械CAD":
                    // 参数( 卸载目录位置 [C:\Users\Administrator\AppData\Roaming\EVNOTEC\ZWCADMEC\2024])
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    // Only the first text box value is used, so this action's config must list at
                    // least one parameter.
                    Tools.CleanApp("ZWCADM", "all", parameterValues[0]);
                    lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    break;
                case "Uninstall ZALDELIX":
                case "卸载中望CAD":
                    // 参数( 卸载目录位置 [C:\Users\Administrator\AppData\Roaming\EVNOTEC\ZWCADMEC\2024])
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    Tools.CleanApp("ZALDELIX", "all", parameterValues[0]);
                    lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    break;

                case "Uninstall ZWARCH":
                case "卸载中望建筑CAD":
                    // 参数( 卸载目录位置 [C:\Users\Administrator\AppData\Roaming\EVNOTEC\ZWCADMEC\2024])
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    Tools.CleanApp("ZWARCH", "all", parameterValues[0]);
                    lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    break;

                case "Check Process":
                case "进程检测":
                    // 参数( 进程名称 [ZWCADM])
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    // Needs at least three configured parameters, passed by position; only
                    // DialogResult.OK counts as done, and CheckProc returns Cancel without showing
                    // anything when the form's check is false.
                    if (CheckProc(parameterValues[0], parameterValues[1], parameterValues[2])==DialogResult.OK)
                    {
                        lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    }
                    else
                    {
                        lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 未执行。" : "Action " + actionText + " execution was not executed.";
                    }
                    break;

                case "Clean User Data":
                case "删除用户数据":
                    // 参数( 用户数据目录位置 [C:\Users\Administrator\AppData\Roaming\EVNOTEC\ZWCADM\2024])
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    // Needs three parameters in config order; the dialog's result is not read and
                    // completion is reported either way.
                    KeepUserDataForm keepUserDataForm = new KeepUserDataForm(parameterValues[0], parameterValues[1], parameterValues[2]);
                    keepUserDataForm.ShowDialog();

                    lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    break;

                case "Check License":
                case "授权返还检测":
                    // 参数( 授权模式 [R2017]| 授权返还对象 [ifnt] | 授权返还计数文件路径 [C:\Users\Administrator\AppData\Local\Temp] | 授权返还调用文件路径 [C:\Windows\System32] )
                    parameterValues = GetParameterValues(ActionParameters[cbActionType.SelectedItem.ToString()]);
                    // Needs four parameters in config order.
                    CheckLicenseForm checkLicenseForm = new CheckLicenseForm(parameterValues[0], parameterValues[1], parameterValues[2], parameterValues[3]);
                    DialogResult dialogResult = DialogResult.No;
                    // When Checked is false the dialog is never shown, and the action is reported
                    // as not executed.
                    if (checkLicenseForm.Checked == false)
                    {
                        dialogResult = DialogResult.No;
                    }
                    else
                    {
                        dialogResult = checkLicenseForm.ShowDialog();
                    }
                    // Only Yes counts as completed; any other result, including the No set when
                    // the dialog was skipped, is reported as not executed.
                    if (dialogResult == DialogResult.Yes)
                    {
                        lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 执行完成。" : "Action " + actionText + " execution completed.";
                    }
                    else
                    {
                        lbLogInfo.Text = (DisplayLanguage == "CHS") ? "操作 " + actionText + " 未执行。" : "Action " + actionText + " execution was not executed.";
                    }
                    break;
                // Reached by any action listed in config that has no case here.
                default:
                    lbLogInfo.Text = (DisplayLanguage == "CHS") ? "该操作尚未实现。" : "This action has not been implemented yet.";
                    break;
            }
            btnOk.Enabled = true;
        }

        private void cbActionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, for example after the items are cleared,
            // and Yes then stays disabled.
            if (cbActionType.SelectedIndex != -1) {
                btnOk.Enabled = true;
                // UpdateParameterControls blanks lbLogInfo, so the description has to be set after
                // it.
                UpdateParameterControls(ActionParameters[cbActionType.SelectedItem.ToString()]);
                lbLogInfo.Text = ActionDescriptions[cbActionType.SelectedItem.ToString()];
            }
            else
            {
                btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds panelParameters with one label and text box row per parameter; each text box is
        /// named after its parameter so GetParameterValues can find it again.
        /// </summary>
        private void UpdateParameterControls(List<string> parameters)
        {
            // 清空之前的参数控件
            panelParameters.Controls.Clear();
            lbLogInfo.Text = "";
            int baseLeft = 5, baseTop = 5;
            int unitHeight = 30;
            // 创建一个新的 Label 控件
            Label lb = new Label();
            lb.Text = (DisplayLanguage == "CHS") ? "该操作不需要任何参数。" : "This action does not require any parameters.";
            lb.AutoSize = true;
            lb.Left = 3;
            lb.Top = 3;
            lb.Font = new Font("宋体", 9, FontStyle.Italic);
            // 将 Label 添加到 panelParameters 中
            panelParameters.Controls.Add(lb);

            // 如果程序无需参数，显示该操作不需要任何参数
            if (parameters.Count == 0)
            {
                lb.Visible = true;
                return;
            }
            else
            {
                lb.Visible = false;
            }
            // Rows start at top 5 and are 30 pixels apart, so for i = 2 the row top is 5 + 2 * 30
            // = 65; labels sit at left 5 with width 150 and boxes at left 155 with width 260.
            for (int i = 0; i < parameters.Count; i++)
            {
                // 创建一个新的 Label 控件
                Label label = new Label();
                label.Text = parameters[i]+": ";
                label.AutoSize = false;
                label.AutoEllipsis = true;
                label.Size = new Size(150, 25);
                label.Left = baseLeft ;
                label.TextAlign = ContentAlignment.MiddleRight;
                label.Top = baseTop + i * unitHeight;

                // 创建一个新的 TextBox 控件
                TextBox textBox = new TextBox();
                // This name ties the box to its parameter and is what GetParameterValues filters
                // on.
                textBox.Name = parameters[i];
                textBox.Left = label.Size.Width + 5;
                textBox.Size = new Size(260, 25);
                textBox.Top = baseTop + i * unitHeight;

                // 将 Label 和 TextBox 添加到 panelParameters 中
                panelParameters.Controls.Add(label);
                panelParameters.Controls.Add(textBox);
            }
        }
        // 读取 panelParameters 中每个参数控件（参数名称，参数值）返回一个列表
        private List<string> GetParameterValues(List<string> parameters)
        {
            // Values come back in the panel's Controls order, which is the order
            // UpdateParameterControls added them, so index i matches parameter i; the placeholder
            // label is skipped because it is not a TextBox, and duplicate parameter names give one
            // value per box.
            List<string> parameterValues = new List<string>();

            foreach (Control control in panelParameters.Controls)
            {
                if (control is TextBox)
                {
                    TextBox textBox = control as TextBox;
                    if (textBox != null && parameters.Contains(textBox.Name))
                    {
                        parameterValues.Add(textBox.Text);
                    }
                }
            }

            return parameterValues;
        }

        private DialogResult CheckProc(string procName, string msg, string language)
        {
            // The form is built first so its Checked flag can decide whether the dialog is needed;
            // when it is false, Cancel is returned without showing the dialog.
            CheckProcForm form = new CheckProcForm(procName, msg, language);

            if (form.Checked == true)
            {
                return form.ShowDialog();
            }
            else
            {
                return DialogResult.Cancel;
            }
        }
    }
}
