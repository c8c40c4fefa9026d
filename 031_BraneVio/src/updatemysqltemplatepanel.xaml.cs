/*
 * A WPF panel that fills its IP, port and password boxes from the MySqlServer section of
 * sys/mysqlIpPort.ini under the path from PelriLinInterface.getPelrilinEnv. On button click it
 * requires all three fields to be non-empty, then checks the IP and port, then the password. Only
 * when both checks pass does it update the MySQL template and request a project refresh; each
 * failure shows its own message.
 */
using System.Windows;
using System.Windows.Controls;
using BraneVio.Services;


namespace BraneVio
{
    /// <summary>
    /// MySQL 模板更新面板
    /// </summary>
    public partial class UpdateMYSQLTemplatePanel : UserControl
    {
        public UpdateMYSQLTemplatePanel()
        {
            InitializeComponent();

            // Init must run after InitializeComponent, because it writes into the text boxes
            // declared in XAML.
            Init();
        }



        private void Init()
        {
            string mysqlIpPortFilePath = PelriLinInterface.getPelrilinEnv();
            // For example, an environment path of D:\env gives D:\env\sys\mysqlIpPort.ini.
            mysqlIpPortFilePath = System.IO.Path.Combine(mysqlIpPortFilePath, "sys", "mysqlIpPort.ini");

            IniFileHelper mysqlIniFileHelper = new IniFileHelper(mysqlIpPortFilePath);
            // A missing key yields an empty string, which leaves the box blank so a click stops at
            // the completeness check.
            string mysqlIP = mysqlIniFileHelper.Read("MySqlServer", "IP", "");
            string mysqlPort = mysqlIniFileHelper.Read("MySqlServer", "PORT", "");
            string mysqlPassword = mysqlIniFileHelper.Read("MySqlServer", "PASSWORD", "");

            if (IPTextBox != null)
            {
                IPTextBox.Text = mysqlIP;
            }

            if (PortNumberTextBox != null)
            {
                PortNumberTextBox.Text = mysqlPort;
            }

            if (PasswordTextBox != null)
            {
                PasswordTextBox.Password = mysqlPassword;
            }
                
        }


        private void UpdateMYSQLTemplateButtonClick(object sender, RoutedEventArgs e)
        {
            string ip = IPTextBox?.Text;
            string port = PortNumberTextBox?.Text;
            string password = PasswordTextBox?.Password;

            if (ip.Length > 0 && port.Length > 0 && password.Length > 0)
            {
                //验证IP和端口号
                if (PelriLinInterface.ValidateMysqlIpPort(ip, port))
                {
                    //验证SQL账号及密码
                    if (PelriLinInterface.ValidateMysqlUserPassword(ip, port, password))
                    {
                        // The refresh is requested only after the template update call returns.
                        PelriLinInterface.UpdatePelrilinMysqlTemplate(ip, port, password);
                        BraneVio.Services.ProjectRefreshService.RequestRefresh();
                        MessageBox.Show("更新完成！");
                    }
                    else
                    {
                        MessageBox.Show("请填写正确的密码！");
                    }

                }
                else
                {
                    MessageBox.Show("请填写正确的IP和端口号！");
                }


            }
            else
            {
                MessageBox.Show("请填写完整信息！");
            }


        }

    }
}
