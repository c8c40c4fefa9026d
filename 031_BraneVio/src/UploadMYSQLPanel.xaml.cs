/*
 * Collects the server IP, port and password, plus a project number, a name and a local cache
 * folder. It checks them in stages through PelriLinInterface and then uploads the project to the
 * MySQL server. Init prefills the server fields. After a successful upload, the panel asks
 * ProjectRefreshService for a refresh, which reloads FactoryDesignPanel and switches the main
 * window back to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// UploadMYSQLProjectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class UploadMYSQLProjectPanel : UserControl
    {
        public UploadMYSQLProjectPanel()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Server settings come from sys\mysqlIpPort.ini under the PELRILIN environment folder. Missing
        /// keys leave the fields empty.
        /// </summary>
        private void Init()
        {
            string pelrilinEnv = PelriLinInterface.getPelrilinEnv();
            pelrilinEnv = System.IO.Path.Combine(pelrilinEnv, "sys", "mysqlIpPort.ini");
            IniFileHelper iniFileHelper = new IniFileHelper(pelrilinEnv);
            string ip = iniFileHelper.Read("MySqlServer", "IP", "");
            string port = iniFileHelper.Read("MySqlServer", "PORT", "");
            string password = iniFileHelper.Read("MySqlServer", "PASSWORD", "");
            if (IPTextBox != null)
            {
                IPTextBox.Text = ip;
            }
            if (PortNumberTextBox != null)
            {
                PortNumberTextBox.Text = port;
            }
            if (PasswordTextBox != null)
            {
                PasswordTextBox.Password = password;
            }
        }

        private void UploadMYSQLProjectButtonClick(object sender, RoutedEventArgs e)
        {
            string ip = IPTextBox?.Text;
            string port = PortNumberTextBox?.Text;
            string userPassword = PasswordTextBox?.Password;
            string projectNumber = ProjectNumberTextBox?.Text;
            string projectName = ProjectNameTextBox?.Text;
            string localCachePath = LocalCachePathControl?.DirectoryPath;
            // All six fields must be non-empty. The checks below then go from IP and port, to
            // password, to project number, and the first failure shows its own message.
            if (ip.Length > 0 && port.Length > 0 && projectNumber.Length > 0 && localCachePath.Length > 0 && userPassword.Length > 0 && projectName.Length > 0)
            {
                if (PelriLinInterface.ValidateMysqlIpPort(ip, port))
                {
                    if (PelriLinInterface.ValidateMysqlUserPassword(ip, port, userPassword))
                    {
                        // A false result from this check is reported to the user as a duplicate
                        // project number.
                        if (PelriLinInterface.CanCreatePelrilinMysqlProject(projectNumber, projectName, localCachePath, ip, port, userPassword))
                        {
                            // A failed upload shows no message; only a successful one refreshes
                            // the project lists and reports completion.
                            if (PelriLinInterface.UploadPelrilinMysqlProject(projectNumber, projectName, localCachePath, ip, port, userPassword))
                            {
                                BraneVio.Services.ProjectRefreshService.RequestRefresh();
                                MessageBox.Show("上传完成！");
                            }
                        }
                        else
                        {
                            MessageBox.Show("项目编号重复！");
                        }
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
