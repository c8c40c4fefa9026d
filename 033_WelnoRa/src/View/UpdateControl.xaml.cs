/*
 * Update panel for a WPF window. Its view model holds the version text, and it handles the
 * start-update button, the "remind me later" combo box and the "show other versions" expander.
 * Starting an update first checks free disk space and reshapes or hides the window. If the run is
 * not already a restart, it may fetch the ZWUPDHOST package and relaunch through that executable.
 * Otherwise, it reports the package size over the server pipe, posts encrypted update info, and
 * raises StartUpdate. The combo box writes a reminder delay into the registry under OnlineUpdate
 * and closes the window. Before that, it forces its item containers to exist so it can widen
 * itself to fit the longest item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using WelnoRa.ViewModel;

namespace WelnoRa.View
{
    /// <summary>
    /// UpdateControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateControl : UserControl
    {
        // 定义自定义事件和事件处理器
        public event Action<object> StartUpdate;

        /// <summary>
        /// This instance becomes the DataContext in the constructor, so XAML bindings resolve
        /// against it.
        /// </summary>
        public UpdateControlViewModel updateControlViewModel = new UpdateControlViewModel();
        //内部控件
        public Border myBorder = null;
        public ScrollViewer myScrollViewer = null;
        public Button myExpendButton = null;
        public Grid myUpdataGrid = null;

        public ComboBox m_lazyUpdateComboBox = null;
        public TextBlock m_updateText = null;
        /// <summary>
        /// Set when GenerateAllContainers has opened the drop-down out of sight.
        /// CalculateAndSetComboBoxWidth reads it to close the drop-down again and show the combo
        /// box.
        /// </summary>
        private bool comboboxInit = false;
        public UpdateControl()
        {
            InitializeComponent();
            InitButtonWidth();
            this.DataContext = updateControlViewModel;
        }

        //start update
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 检查磁盘空间是否足够
            if (!View.ZwPreInstallValidator.VerifyDiskSpaceBeforeDownload(Model.LocalConfig.Instance.GetSystemTempPath(), Model.UpdateConfig.Instance.PackageSize))
            {
                // The message names the drive of the system temp path, which is the folder the
                // space check ran against.
                string insufficientSpaceMessage = string.Format(ZwUpdateResourceManager.GetLanguageResource("ID_Info_Insufficient_Disk_Space"),
                    View.ZwPreInstallValidator.GetDriveName(Model.LocalConfig.Instance.GetSystemTempPath()));
                
                CustomMessageBox customMessageBox = new CustomMessageBox();
                customMessageBox.ShowCustomMessageBox(Application.Current.MainWindow, insufficientSpaceMessage);
            }
            else if (StartUpdate != null)
            {
                // Normal download mode hides the window entirely; other modes keep it on screen
                // but shrink it to 260 high.
                Window window;
                if (Model.LocalConfig.Instance.DownLoadMode == Model.LocalConfig.DownloadModeType.Normal)
                {
                    window = Window.GetWindow(this);
                    if (window != null) window.Hide();
                }
                else
                {
                    window = Window.GetWindow(this);
                    if (window != null) window.Height = 260;
                }

                //process or count updatehost
                if (!Model.LocalConfig.Instance.IsRestart)
                {
                    // The dictionary key is compared with a file version, so it holds the package
                    // version.
                    foreach (var pair in Model.UpdateConfig.Instance.UpdataInfoDictionary)
                    {
                        if (pair.Value.ProductName == "ZWUPDHOST")
                        {
                            string selfDest = pair.Value.DestinationPath;
                            // The host executable is expected in a folder named after the
                            // destination file without its extension. For example, C:\x\pkg.zip
                            // gives C:\x/pkg/ZwUpdHost.exe.
                            string selfPath = System.IO.Path.GetDirectoryName(selfDest) + "/" + System.IO.Path.GetFileNameWithoutExtension(selfDest) + "/" + "ZwUpdHost.exe";
                            bool bHasDownLoad = false;
                            if (System.IO.File.Exists(selfPath))
                            {
                                string version = Model.LocalConfig.Instance.GetFileVersion(selfPath);
                                // A copy already on disk counts as downloaded only when its file
                                // version equals the package version.
                                bHasDownLoad = version == pair.Key;
                            }

                            Model.Logger.Log("self has update");
                            if (bHasDownLoad || Model.Service.Instance.DownLoadByUpdateInfo(pair) == Model.Service.DownloadState.DownloadSucceed)
                            {
                                // All three configs are saved before the new process starts, since
                                // this process closes right after launching it.
                                Model.LocalConfig.Instance.Serialize();
                                Model.SettingRegreditCfg.Instance.Serialize();
                                Model.UpdateConfig.Instance.Serialize();
                                Model.Logger.Log("download self success");

                                // The launched host gets the arguments "/mode restart /pipeName
                                // <name>" and the pipe name of this instance.
                                string argString = "/mode restart ";
                                argString += "/pipeName ";
                                argString += Model.LocalConfig.Instance.PipeName;

                                if (Model.LocalConfig.Instance.DownLoadMode == Model.LocalConfig.DownloadModeType.Normal)
                                {
                                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo()
                                    {
                                        FileName = System.IO.Path.GetDirectoryName(selfDest) + "/" + System.IO.Path.GetFileNameWithoutExtension(selfDest) + "/" + "ZwUpdHost.exe",
                                        UseShellExecute = true,
                                        Arguments = argString,
                                    };
                                    try
                                    {
                                        Model.Logger.Log("begin start " + info.FileName);
                                        if (System.Diagnostics.Process.Start(info) != null)
                                        {
                                            Model.Logger.Log("start " + info.FileName + " success");
                                            // Closing the main window and returning skips
                                            // StartUpdate; the launched host takes over the
                                            // update. If the launch fails, or the mode is not
                                            // Normal, the code falls through to the normal update
                                            // below.
                                            Application.Current.MainWindow.Close();
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Model.Logger.Log("start " + info.FileName + " exception: " + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }

                // MSP 更新不使用增量功能，跳过此步骤
                if (!Model.Service.Instance.HasMSPDownload(null))
                {
                    // Builds the usage record that is sent to the upload URL after encryption.
                    Model.UploadInfo uploadInfo = new Model.UploadInfo();
                    uploadInfo.date = DateTime.Now;
                    uploadInfo.yearVersion = Model.LocalConfig.Instance.Year;
                    uploadInfo.baseVersion = Model.LocalConfig.Instance.Version;
                    uploadInfo.targetVersion = Model.UpdateConfig.Instance.Version;
                    uploadInfo.languageVersion = Model.LocalConfig.Instance.Language;
                    // PackageSize is in bytes. For example, 5242880 becomes "5.00 M".
                    uploadInfo.updatePackageSize = string.Format("{0:0.00} M", Model.UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
                    string jsonString = uploadInfo.ToJson();
                    string key = "KEY_PLACEHOLDER_";
                    string iv = "UPLOADUPDATEINFO";

                    // Encrypt receives the JSON together with the key and IV strings declared just
                    // above.
                    string result = Model.UploadInfo.Encrypt(jsonString, key, iv);

                    //send datasize to server
                    Model.ServerPipeManager pipeManager = Model.ServerPipeManager.Instance;
                    // The size message is sent only when the pipe connects; the update continues
                    // either way.
                    if (pipeManager.PipeConnect())
                    {
                        string stringData = string.Format("size{0:0.00} M", Model.UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
                        pipeManager.WriteAsync(stringData, Model.ServerPipeManager.MsgType.BeginDownLoad);
                    }

                    //upload update info
                    string url = Model.UpdateConfig.Instance.UpLoadInfoUrl;
                    if (url != string.Empty)
                    {
                        // If the post fails, the encrypted payload is handed to
                        // UploadInfoOperator.
                        if (!Model.Download.SendUpdateInfo(url, result))
                        {
                            Model.UploadInfoOperator.Instance.SetUpLoadInfo(result);
                        }
                    }
                }

                // Subscribers get null as the argument.
                StartUpdate(null);
            }
        }

        private void InitButtonWidth()
        {
            string lan = Model.LocalConfig.Instance.Language;
            if (String.IsNullOrEmpty(lan))
                return;
            // Only fr-FR gets a wider update button; an empty language keeps the XAML width.
            if (lan.Equals("fr-FR"))
            {
                UpdateButton.Width = 240;
            }
        }

        /// <summary>
        /// Measures every generated item with no size limit and adds 20 for padding. The combo box
        /// only grows: it is widened when the largest item exceeds ActualWidth and is never shrunk.
        /// Items without a container are skipped, so the result depends on containers having been
        /// generated first.
        /// </summary>
        private void CalculateAndSetComboBoxWidth(ComboBox comboBox)
        {
            double comboBoxWidth = comboBox.ActualWidth;
            double maxItemWidth = 0;

            // 遍历所有项并计算最大宽度
            foreach (var item in comboBox.Items)
            {
                var container = comboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                if (container != null)
                {
                    container.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    double itemWidth = container.DesiredSize.Width + 20; // 添加额外间距

                    if (itemWidth > maxItemWidth)
                    {
                        maxItemWidth = itemWidth;
                    }
                }
            }

            // 如果最长项的宽度大于 ComboBox 的宽度，设置 ComboBox 的宽度
            if (maxItemWidth > comboBoxWidth)
            {
                comboBox.Width = maxItemWidth;
            }
            // Undoes the hidden open done by GenerateAllContainers, once containers exist.
            if (comboboxInit)
            {
                comboBox.IsDropDownOpen = false;
                comboBox.Visibility = Visibility.Visible;
                comboboxInit = false;
            }
        }
        /// <summary>
        /// Opening the drop-down and forcing layout makes WPF create the item containers. The combo
        /// box is hidden meanwhile, and comboboxInit marks it for restoring. It does nothing when
        /// there are no items or the first container already exists.
        /// </summary>
        private void GenerateAllContainers(ComboBox comboBox)
        {
            if (comboBox.Items.Count > 0 && comboBox.ItemContainerGenerator.ContainerFromIndex(0) == null)
            {
                // 强制生成所有容器
                comboBox.IsDropDownOpen = true;
                comboBox.UpdateLayout(); // 确保容器生成
                comboBox.Visibility = Visibility.Hidden;
                comboboxInit = true;
            }
        }
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null) return;

            // 确保容器已生成
            if (comboBox.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                GenerateAllContainers(comboBox);
                // 监听容器生成完成事件
                comboBox.ItemContainerGenerator.StatusChanged += (s, args) =>
                {
                    if (comboBox.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        CalculateAndSetComboBoxWidth(comboBox);
                    }
                };
                return; // 等待容器生成
            }
            if (m_lazyUpdateComboBox == null)
            {
                // The lookup uses this control's name scope, so it finds this control's combo box
                // and not one elsewhere in the window.
                m_lazyUpdateComboBox = this.FindName("lazyUpdateComboBox") as ComboBox;  //指向自身，否则可能是ribbonwindow下另外的ComboBox
            }

            //自动更新选项的状态 0:不自动检查更新， 1：自动检查更新
            Model.SettingRegreditCfg setting = Model.SettingRegreditCfg.Instance;
            //自动检查更新不允许设置
            if (setting.AutoState == 0)
            {
                return;
            }

            // The root key is opened only to check that it exists; the writable OnlineUpdate
            // subkey is opened next.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Model.LocalConfig.Instance.ProductRegistryRootKey);
            if (key == null)
            {
                return;
            }

            //树形结构来定位节点，所以还需要添加节点
            string strSubKeyName = Model.LocalConfig.Instance.ProductRegistryRootKey + "\\Settings\\UserConfig\\OnlineUpdate";
            Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strSubKeyName, true);
            if (subKey == null)
            {
                return;
            }

            int index = m_lazyUpdateComboBox.SelectedIndex;
            // Index 0 means remind later and returns without writing or closing the window.
            if (index == 0)  //0:稍后提醒（弹窗页面的稍后提醒含义）
                return;
            else if (1 == index) //3 days later
            {
                // Indexes 1–4 store the delay as a string day count: 3, 7, 15 or 30.
                subKey.SetValue("delayUpdateDay", "3");
            }
            else if (2 == index)    //7 days later
            {
                subKey.SetValue("delayUpdateDay", "7");
            }
            else if (3 == index) //15 days later
            {
                subKey.SetValue("delayUpdateDay", "15");
            }
            else if (4 == index) //30 days later
            {
                subKey.SetValue("delayUpdateDay", "30");
            }
            else if (5 == index)  //no reminder
            {
              // Index 5 turns reminders off through IgnoreUpdate instead of writing a delay.
              Model.SettingRegreditCfg.Instance.IgnoreUpdate();
            }

            // The current date goes into three separate string values only for the delay choices.
            if (1 <= index && index <= 4)//to record the day of setting remind
            {
                DateTime dateTime = DateTime.Now;
                subKey.SetValue("lastDelayYear", dateTime.Year.ToString());
                subKey.SetValue("lastDelayMonth", dateTime.Month.ToString());
                subKey.SetValue("lastDelayDay", dateTime.Day.ToString());
            }

            // Every index other than 0 reaches here and closes the window.
            Window window = Window.GetWindow(this);  //直接关闭子对话框，不需要运行install.exe
            if (window != null) { window.Close(); }
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Runs at Loaded priority so the popup template exists before the scroll viewer is
            // looked up.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ComboBox comboBox = sender as ComboBox;
                if (comboBox == null) return;

                // 查找 DropDownScrollViewer（标准模板命名）
                ScrollViewer scrollViewer = comboBox.Template.FindName("DropDownScrollViewer", comboBox) as ScrollViewer;
                if (scrollViewer != null)
                {
                    // If the template has no part named DropDownScrollViewer, nothing is scrolled.
                    scrollViewer.ScrollToTop(); // 滚动到顶部
                }
            }), DispatcherPriority.Loaded);

        }

        //展开其它版本 
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            myBorder = this.FindName("myUpdateBorder") as Border;
            myScrollViewer = this.FindName("upDataScrollViewer") as ScrollViewer;
            myExpendButton = this.FindName("expendButton") as Button;
            myUpdataGrid = this.FindName("updataGrid") as Grid;
            m_updateText = this.FindName("updateText") as TextBlock;

            // Expands the list: scrolling becomes automatic, the expand button is hidden, the
            // window grows to 410 high, and the scroll area takes the border's height.
            myScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            myExpendButton.Visibility = Visibility.Hidden;

            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Height = 410;
                myScrollViewer.Height = myBorder.Height;
            }

            // Removes the second row of the update grid, so the expanded list takes its space.
            myUpdataGrid.RowDefinitions.RemoveAt(1);
        }
    }
}
