/*
 * Reads a saved MySQL IP and port from an ini file under the environment path, shows them in the
 * panel, and loads the server's project names when both are set. On the download click, it
 * requires every field to be filled, then checks the address, then the password, and only then
 * downloads the chosen project into the local cache directory, reporting each outcome in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;




namespace BraneVio
{
    /// <summary>
    /// DownloadMYSQLProjectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadMYSQLProjectPanel : UserControl
    {
        public DownloadMYSQLProjectPanel()
        {
            InitializeComponent();
            // Init must run after InitializeComponent because it writes to controls that
            // InitializeComponent creates.
            Init();
        }

        private void Init()
        {
            String filePath = PelriLinInterface.getPelrilinEnv();
            // For an environment path E this yields E/sys/mysqlIpPort.ini.
            filePath = System.IO.Path.Combine(filePath, "sys", "mysqlIpPort.ini");
            IniFileHelper helper = new IniFileHelper(filePath);
            String ip = helper.Read("MySqlServer", "IP", "");
            String port = helper.Read("MySqlServer", "PORT", "");
            if (IPTextBox != null)
                IPTextBox.Text = ip;
            if (PortNumberTextBox != null)
                PortNumberTextBox.Text = port;
            // The project list is fetched only when both saved values are non-empty.
            if (ip.Length > 0 && port.Length > 0) {
                List<String> list = PelriLinInterface.GetPelrilinMysqlProjects(ip, port);
                ServerProjectNumberComboBox.ItemsSource = list;
            }
        }
        private void DownloadMYSQLProjectButtonClick(object sender, RoutedEventArgs e)
        {
            String ip = IPTextBox?.Text;
            String port = PortNumberTextBox?.Text;
            String password = PasswordTextBox?.Password;
            // Takes the combo box Text, meaning the displayed or typed project name.
            String projectName = ServerProjectNumberComboBox?.Text;
            String downloadPath = LocalCachePathControl?.DirectoryPath;
            // All five inputs must be non-empty before any server call is made.
            if(ip.Length > 0 && port.Length > 0 && projectName.Length >0 && downloadPath.Length >0 && password.Length >0)
            {
                // The address is checked first, so the password message appears only after the IP
                // and port pass.
                if (PelriLinInterface.ValidateMysqlIpPort(ip, port) == true)
                {
                    if (PelriLinInterface.ValidateMysqlUserPassword(ip, port, password) == true)
                    {
                        PelriLinInterface.DownloadPelrilinMysqlProject(projectName, downloadPath, ip, port, password);
                        MessageBox.Show("下载完成！");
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
