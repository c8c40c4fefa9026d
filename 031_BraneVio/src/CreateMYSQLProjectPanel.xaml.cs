/*
 * Creates a new project on a MySQL server. Init fills in the IP and port from sys/mysqlIpPort.ini
 * under the getPelrilinEnv directory. The create button then checks the input in stages, and each
 * stage shows its own message when it fails. First all six fields must be filled. Then
 * ValidateMysqlIpPort must accept the IP and port, the password must pass validation, and
 * CanCreatePelrilinMysqlProject must allow the project number. Only after all of these does it
 * create the project and request a refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// CreateMYSQLProjectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class CreateMYSQLProjectPanel : System.Windows.Controls.UserControl
    {
        public CreateMYSQLProjectPanel()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            string PelrilinEnv = PelriLinInterface.getPelrilinEnv();
            PelrilinEnv = System.IO.Path.Combine(PelrilinEnv, "sys", "mysqlIpPort.ini");
            IniFileHelper iniDate = new IniFileHelper(PelrilinEnv);
            string IPV4Str = iniDate.Read("MySqlServer", "IP", "");
            // Unlike the add panel, no server project list is loaded here, so missing keys only
            // leave the boxes empty.
            string LoginPort = iniDate.Read("MySqlServer", "PORT", "");
            if (IPTextBox!=null)
                IPTextBox.Text = IPV4Str;
            if (PortNumberTextBox!=null)
                PortNumberTextBox.Text = LoginPort;
        }

        private void CreateMYSQLProjectButtonClick(object sender, RoutedEventArgs e)
        {
            String IPV4Str = IPTextBox?.Text;
            String LoginPort = PortNumberTextBox?.Text;
            // The password is read from the control's Password property and reused in every later
            // server call.
            String Password = PasswordTextBox?.Password;
            String LocalProjectNumber = ProjectNumberTextBox?.Text;
            String ProjectNumber = ProjectNameTextBox?.Text;
            String ProjectPath = LocalCachePathControl?.DirectoryPath;
            if (IPV4Str.Length > 0 && LoginPort.Length > 0 && LocalProjectNumber.Length > 0 && ProjectNumber.Length > 0 && ProjectPath.Length > 0&& Password.Length>0)
            {
                // The nested checks stop at the first failing stage, so only that stage's message
                // appears and nothing is created.
                if (PelriLinInterface.ValidateMysqlIpPort(IPV4Str, LoginPort))
                {
                    if (PelriLinInterface.ValidateMysqlUserPassword(IPV4Str, LoginPort, Password))
                    {
                        if (PelriLinInterface.CanCreatePelrilinMysqlProject(LocalProjectNumber, ProjectNumber, ProjectPath, IPV4Str, LoginPort, Password))
                        {
                            PelriLinInterface.CreatePelrilinMysqlProject(LocalProjectNumber, ProjectNumber, ProjectPath, IPV4Str, LoginPort, Password);
                            BraneVio.Services.ProjectRefreshService.RequestRefresh();
                            MessageBox.Show("创建完成！");
                        }
                        else
                        {
                            // A false result from CanCreatePelrilinMysqlProject is reported as the
                            // project number already existing.
                            MessageBox.Show("该项目编号已存在，请更换项目编号！");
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
