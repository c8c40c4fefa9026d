/*
 * Adds a project hosted on a MySQL server to the local list. On load, Init reads the server IP and
 * port from sys/mysqlIpPort.ini under the directory returned by getPelrilinEnv and fills the two
 * text boxes. If both values are present, it also loads the server's project numbers into the
 * combo box, and the IP and port change handlers reload that list the same way through
 * reShowProjects. The add button passes the selected server project number, the entered number and
 * name, the cache directory, the IP and the port to AddPelrilinMysqlProject, then requests a
 * refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;


namespace BraneVio
{
    /// <summary>
    /// AddMYSQLProjectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class AddMYSQLProjectPanel : System.Windows.Controls.UserControl
    {
        public AddMYSQLProjectPanel()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            string PelrilinEnv = PelriLinInterface.getPelrilinEnv();
            // For example, an environment directory of D:\env gives D:\env\sys\mysqlIpPort.ini.
            PelrilinEnv = System.IO.Path.Combine(PelrilinEnv, "sys", "mysqlIpPort.ini");
            IniFileHelper iniDate = new IniFileHelper(PelrilinEnv);
            // Both keys default to an empty string when absent, and that keeps the server from
            // being queried below.
            string IPV4Str = iniDate.Read("MySqlServer", "IP", "");
            string LoginPort = iniDate.Read("MySqlServer", "PORT", "");
            if (IPTextBox!=null)
                IPTextBox.Text = IPV4Str;
            if (PortNumberTextBox!=null)
                PortNumberTextBox.Text = LoginPort;
            //显示服务器上项目列表
            if(IPV4Str.Length>0&&LoginPort.Length>0)
            {
                List<String> projectNumList =  PelriLinInterface.GetPelrilinMysqlProjects(IPV4Str, LoginPort);
                ServerProjectNumberComboBox.ItemsSource = projectNumList;
            }
        }

        private void AddMYSQLProjectButtonClick(object sender, RoutedEventArgs e)
        {
            String IPV4Str = IPTextBox?.Text;
            String LoginPort = PortNumberTextBox?.Text;
            // The combo box text supplies the first argument, which is the server project number
            // shown there.
            String LocalProjectNumber = ServerProjectNumberComboBox?.Text;
            String ProjectNumber = ProjectNumberTextBox?.Text;
            String ProjectName = ProjectNameTextBox?.Text;
            String ProjectPath = LocalCachePathControl?.DirectoryPath;
            // All six values must be non-empty; otherwise the click does nothing.
            if (IPV4Str.Length>0 && LoginPort.Length>0 && LocalProjectNumber.Length>0 && ProjectNumber.Length>0 && ProjectName.Length>0 && ProjectPath.Length>0)
            {
                PelriLinInterface.AddPelrilinMysqlProject(LocalProjectNumber, ProjectNumber, ProjectName, ProjectPath, IPV4Str, LoginPort);
                BraneVio.Services.ProjectRefreshService.RequestRefresh();
                MessageBox.Show("添加完成！");
            }
        }
        /// <summary>
        /// 刷新显示项目列表
        /// </summary>
        void reShowProjects()
        {
            String IPV4Str = IPTextBox?.Text;
            String LoginPort = PortNumberTextBox?.Text;
            if (IPV4Str.Length > 0 && LoginPort.Length > 0 )
            {
                List<String> projectNumList = PelriLinInterface.GetPelrilinMysqlProjects(IPV4Str, LoginPort);
                ServerProjectNumberComboBox.ItemsSource = projectNumList;
            }
        }
        private void ServiceIpChanged(object sender, RoutedEventArgs e)
        {
            reShowProjects();
        }
        private void ServicePortChanged(object sender, RoutedEventArgs e)
        {
            reShowProjects();
        }
    }
}
