/*
 * Drives an updater window through download and install. StartUpdateEventHandler runs the download
 * on a thread-pool task, and CallbackFunction turns byte counts into bound size, speed and
 * percentage text, forwarding percentage changes over the server pipe. Once the download succeeds
 * the install button is shown. StartInstall then checks disk space and does one of three things:
 * relaunches an elevated copy of the running executable in install mode, runs each downloaded
 * package silently after closing the target application's processes, or unpacks plug-in archives
 * into plug-in folders. Installer exit codes are split into bit fields by DealError to build the
 * failure text, and the steps share the UpdateConfig, LocalConfig and SettingRegreditCfg
 * singletons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using WelnoRa.Model;
using WelnoRa.ViewModel;

namespace WelnoRa.View
{
    /// <summary>
    /// Bound view model for the download and install screen. Every bindable property setter stores
    /// the value and raises NotifyPropertyChanged with the property's own name, and many setters
    /// are called from the background task started in StartUpdateEventHandler.
    /// </summary>
    public class DownloadControlViewModel : ViewModelBase
    {
        // 下载失败事件
        public event Action<object> DownloadFailedEvent;

        // 界面线程
        private Dispatcher _dispatcher = null;

        // 检查安装的最小磁盘空间
        private long MinDiskSpaceForInsatll = 512 * 1024 * 1024;

        // 版本号
        private string versionNumber = string.Empty;

        // 下载速度
        private string downloadSpeed = "";

        // 下载的进度
        private int downloadProgress = 0;

        // 下载状态
        private string downloadState = "";

        // 下载异常
        private bool downloadError = false;

        // 下载好的大小
        private string downloadedSize = "";

        /// <summary>
        /// Total package size as display text, e.g. 52428800 bytes becomes "50.00 M".
        /// </summary>
        private string packageSize = "";

        // 下载状态的显示控制
        private Visibility downloadStateVisible = Visibility.Visible;

        // 是否显示“确定按钮”
        private Visibility confirmButtonVisible = Visibility.Hidden;

        // “取消按钮”的显示控制
        private Visibility cancelButtonVisible = Visibility.Visible;

        // 是否显示“安装按钮”
        private Visibility installButtonVisible = Visibility.Hidden;

        /// <summary>
        /// Starts hidden, and within this class it is only ever set to Hidden, in the
        /// low-disk-space branch of StartInstall.
        /// </summary>
        private Visibility restartButtonVisible = Visibility.Hidden;

        // 正在下载
        private string sDownloading = ZwUpdateResourceManager.GetLanguageResource("ID_Label_Downloading");

        // 下载完成
        private string sDownloaded = ZwUpdateResourceManager.GetLanguageResource("ID_Label_Downloaded");

        // 构造
        public DownloadControlViewModel(Dispatcher dispatcher)
        {
            // Kept so that message boxes and closing the main window can run on the UI thread when
            // called from code running elsewhere, such as the task in StartUpdateEventHandler.
            _dispatcher = dispatcher;
        }

        // 版本号数值绑定
        public string VersionNumber
        {
            get
            {
                return versionNumber;
            }
            set
            {
                versionNumber = value;
                // Each setter raises the change with a hard-coded name, so renaming a property
                // without changing its string leaves its bindings stale.
                NotifyPropertyChanged("VersionNumber");
            }
        }

        // 下载速度数值绑定
        public string DownloadSpeed
        {
            get
            {
                return downloadSpeed;
            }
            set
            {
                downloadSpeed = value;
                NotifyPropertyChanged("DownloadSpeed");
            }
        }

        // 进度条数值绑定
        public int DownloadProgress
        {
            get
            {
                return downloadProgress;
            }
            set
            {
                downloadProgress = value;
                // Percentage from 0 to 100; CallbackFunction computes it from bytes downloaded,
                // and the success and install paths force it to 100.
                NotifyPropertyChanged("DownloadProgress");
            }
        }

        // 下载状态数值绑定
        public string DownloadState
        {
            get
            {
                return downloadState;
            }
            set
            {
                downloadState = value;
                NotifyPropertyChanged("DownloadState");
            }
        }

        // 下载异常
        public bool DownloadError
        {
            get
            {
                return downloadError;
            }
            set
            {
                downloadError = value;
                // Set to true on a download error or a failed install; nothing in this class sets
                // it back to false.
                NotifyPropertyChanged("DownloadError");
            }
        }

        // 下载的大小
        public string DownloadedSize
        {
            get
            {
                return downloadedSize;
            }
            set
            {
                downloadedSize = value;
                NotifyPropertyChanged("DownloadedSize");
            }
        }

        // 下载包的大小
        public string PackageSize
        {
            get
            {
                return packageSize;
            }
            set
            {
                packageSize = value;
                NotifyPropertyChanged("PackageSize");
            }
        }

        // 下载状态的显示控制
        public Visibility DownloadStateVisible
        {
            get
            {
                return downloadStateVisible;
            }
            set
            {
                downloadStateVisible = value;
                NotifyPropertyChanged("DownloadStateVisible");
            }
        }

        // 是否显示“确定按钮”的属性绑定
        public Visibility ConfirmButtonVisible
        {
            get
            {
                return confirmButtonVisible;
            }
            set
            {
                confirmButtonVisible = value;
                NotifyPropertyChanged("ConfirmButtonVisible");
            }
        }

        // “取消按钮”的属性绑定
        public Visibility CancelButtonVisible
        {
            get
            {
                return cancelButtonVisible;
            }
            set
            {
                cancelButtonVisible = value;
                NotifyPropertyChanged("CancelButtonVisible");
            }
        }

        // 是否显示“安装按钮”的属性绑定
        public Visibility InstallButtonVisible
        {
            get
            {
                return installButtonVisible;
            }
            set
            {
                installButtonVisible = value;
                NotifyPropertyChanged("InstallButtonVisible");
            }
        }

        public Visibility RestartButtonVisible
        {
            get
            {
                return restartButtonVisible;
            }
            set
            {
                restartButtonVisible = value;
                NotifyPropertyChanged("RestartButtonVisible");
            }
        }

        // 下载线程开启的入口
        public void StartUpdateEventHandler(object obj)
        {
            // The method returns at once; the download, result handling and UI updates all happen
            // on a thread-pool thread.
            Task.Run(() =>
            {
                // The same callback goes to both the HasMSPDownload check and the Update call, so
                // progress from either reaches CallbackFunction.
                WelnoRa.Model.Download.Callback callback = new Model.Download.Callback(CallbackFunction);
                // Both branches below overwrite this initial value; the switch reacts only to
                // success and error, so any other state leaves the buttons unchanged.
                WelnoRa.Model.Service.DownloadState currentState = Model.Service.DownloadState.DownloadError;
                VersionNumber = ZwUpdateResourceManager.GetLanguageResource("ID_Label_UpdateNewVersion") + " " + UpdateConfig.Instance.DisplayVersion;
                // Converts bytes to MiB with two decimals.
                PackageSize = string.Format("{0:0.00} M", UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
                DownloadStateVisible = Visibility.Visible;
                // When HasMSPDownload returns true, Update is not called and the screen is filled
                // as a finished download.
                if (WelnoRa.Model.Service.Instance.HasMSPDownload(callback))
                {
                    currentState = WelnoRa.Model.Service.DownloadState.DownloadSucceed;
                    DownloadSpeed = string.Format("{0:0.00} M/s", 0);
                    DownloadedSize = string.Format("{0:0.00} M", UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
                    DownloadProgress = 100;
                }
                else
                {
                    // Update performs the download, reporting through the callback, and its
                    // returned state picks the branch below.
                    currentState = WelnoRa.Model.Service.Instance.Update(callback);

                }

                switch (currentState)
                {
                    case Model.Service.DownloadState.DownloadSucceed:
                        {
                            CancelButtonVisible = Visibility.Hidden;
                            ConfirmButtonVisible = Visibility.Hidden;
                            InstallButtonVisible = Visibility.Visible;
                            DownloadProgress = 100;
                            // The auto-install registry flag is set and a NUL-terminated success
                            // message is written to the pipe before the mode check, so both happen
                            // in every download mode.
                            UpdateConfig.Instance.setAutoInstallReg();
                            // 发送下载完成信息
                            ServerPipeManager.Instance.WriteAsync("install success" + '\0', Model.ServerPipeManager.MsgType.DownLoadSuccess);
                            // In Normal mode the updater exits once the download is announced; in
                            // other modes the window stays open with only the install button
                            // shown.
                            if (Model.LocalConfig.Instance.DownLoadMode == WelnoRa.Model.LocalConfig.DownloadModeType.Normal)
                            {
                                // Shutdown must run on the UI thread, so it is invoked through the
                                // application dispatcher from this task.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Application.Current.Shutdown();
                                });
                            }
                        }
                        break;
                    case Model.Service.DownloadState.DownloadError:
                        {
                            // On error the cancel button is swapped for the confirm button and the
                            // internet error text is shown.
                            DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_DownloadInternetError");
                            DownloadError = true;
                            CancelButtonVisible = Visibility.Hidden;
                            ConfirmButtonVisible = Visibility.Visible;
                        }
                        break;
                }

            });
        }

        // 重启
        private bool RestartUpdateExe()
        {
            // 将文件拷贝到可执行目录
            string sourceFilePath = Assembly.GetEntryAssembly().Location;

            // Copies the running executable into a temp folder, starts that copy elevated in
            // install mode and, if it starts, closes this window. CopyFileToFolder can return an
            // empty path or a path whose copy failed; Process.Start then throws or fails, and the
            // catch below turns that into false.
            string destinationFilePath = CopyFileToFolder(sourceFilePath, Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp));

            // 安装之前序列化数据
            LocalConfig.Instance.Serialize();
            // All three configs are written out before the copy is launched, so the new process
            // starts after the current state has been saved.
            SettingRegreditCfg.Instance.Serialize();
            UpdateConfig.Instance.Serialize();

            // 生成启动命令
            string productName = string.Empty;
            // Adds one "product <name>" token per dictionary entry, in key order; a single product
            // named X yields "product X".
            for (int i = 0; i < UpdateConfig.Instance.UpdataInfoDictionary.Count; i++)
            {
                productName += "product ";
                productName +=
                    UpdateConfig
                    .Instance
                    .UpdataInfoDictionary[UpdateConfig.Instance.UpdataInfoDictionary.Keys.ElementAt(i)]
                    .ProductName;
            }

            // With that single product the result is "/company C product X /language L /year Y
            // /platform P /mode install", taking C, L, Y and P from LocalConfig.
            string startArgu =
                "/company "
                + LocalConfig.Instance.Company
                + " "
                + productName
                + " /language "
                + LocalConfig.Instance.Language
                + " /year "
                + LocalConfig.Instance.Year
                + " /platform "
                + LocalConfig.Instance.Platform
                + " /mode install";

            // Shell execute with the runas verb asks Windows to start the copy elevated, which can
            // show a UAC prompt.
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                FileName = destinationFilePath,
                UseShellExecute = true,
                Arguments = startArgu,
                Verb = "runas"
            };

            try
            {
                // A null process or any exception, such as a declined elevation prompt, returns
                // false, and StartInstall then goes on to install in this process.
                if (Process.Start(startInfo) == null)
                {
                    return false;
                }
            }
            catch (Exception) { return false; };

            // The window is closed only after the copy has started, and the close runs on the UI
            // thread.
            _dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                Application.Current.MainWindow.Close();
            }));
            return true;
        }

        // 检查ZWCAD是否存在, 如果存在则关闭
        public bool CheckWhetherTheZALDELIXExistsAndCloseIt()
        {
            // Returns true when closing failed, and false when nothing needed closing or all
            // closes succeeded. In restart mode it returns false without looking for processes.
            if(LocalConfig.Instance.IsRestart)
            {
                return false;
            }
            // 名称
            string zaldelixProcessExeName = LocalConfig.Instance.ZALDELIXExeName;

            // 查找CAD进程
            List<int> processIdVec;
            // An empty id list is treated the same as no process found and returns false.
            if (ZwPreInstallValidator.CheckWhetherTheZALDELIXExists(out processIdVec) && processIdVec.Count != 0)
            {
                bool closeResult = true;

                // The parent process id is dropped because CloseTheParentZaldelix handles it
                // separately; List.Remove does nothing if the id is absent.
                processIdVec.Remove(LocalConfig.Instance.CadProcessId);
                // 循环关闭CAD主窗口
                foreach (var id in processIdVec)
                {
                    Logger.Log(id.ToString());
                    // Results are ANDed into closeResult, so one failure makes the method return
                    // true.
                    ZwPreInstallValidator.ResultCode closeState = ZwPreInstallValidator.CloseTheZALDELIXMainWindow(id);

                    // 并且
                    closeResult &= (closeState == ZwPreInstallValidator.ResultCode.Success);
                    // 弹框
                    if (closeState == ZwPreInstallValidator.ResultCode.ShutdownProcessException)
                    {
                        // A shutdown exception also shows a localized message naming the
                        // executable, on the UI thread.
                        string sInfo = string.Format(ZwUpdateResourceManager.GetLanguageResource("ID_Info_ZALDELIXRunning"), zaldelixProcessExeName);
                        string sTitle = ZwUpdateResourceManager.GetLanguageResource("ID_Title_OnlineUpdate");
                        _dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            CustomMessageBox customMessageBox = new CustomMessageBox()  ;
                            customMessageBox.ShowCustomMessageBox(App.Current.MainWindow, sInfo);
                         }));
                    }

                    // 如果关闭失败了, 则返回false; 如果ZWCAD进程不存在了,则完成找不到进程的目的;
                    if (closeState != ZwPreInstallValidator.ResultCode.Success)
                    {
                        // The loop stops at the first failure, so later ids are not attempted.
                        Logger.Log("close the zaldelix error: " + closeState.ToString());
                        break;
                    }
                }

                // The result is inverted on return: e.g. two ids that both close give closeResult
                // true and a return value of false.
                return !closeResult;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same inverted convention as the method above, but for the single parent
        /// process id: true means the parent was not closed.
        /// </summary>
        public bool CloseTheParentZaldelix()
        {
            Logger.Log(LocalConfig.Instance.CadProcessId.ToString());
            ZwPreInstallValidator.ResultCode closeState = ZwPreInstallValidator.CloseTheZALDELIXMainWindow(LocalConfig.Instance.CadProcessId);

            // 并且
            bool closeResult = (closeState == ZwPreInstallValidator.ResultCode.Success);
            // 弹框
            if (closeState == ZwPreInstallValidator.ResultCode.ShutdownProcessException)
            {
                string name = LocalConfig.Instance.ZALDELIXExeName;

                string sInfo = string.Format(ZwUpdateResourceManager.GetLanguageResource("ID_Info_ZALDELIXRunning"), name);
                string sTitle = ZwUpdateResourceManager.GetLanguageResource("ID_Title_OnlineUpdate");
                _dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    CustomMessageBox customMessageBox = new CustomMessageBox();
                    customMessageBox.ShowCustomMessageBox(App.Current.MainWindow, sInfo);
                }));
            }
   
            return !closeResult;
        }

        /// <summary>
        /// Unlike the two close methods above, true here means success: every process with the
        /// given name was killed, or none was running. It returns false at the first kill that does
        /// not succeed and leaves the remaining processes alone.
        /// </summary>
        public bool CloseTheProcessSuccess(string processName)
        {
            // 查找CAD进程
            List<int> processIdVec;
            if (ZwPreInstallValidator.CheckWhetherTheProcessExists(processName, out processIdVec) && processIdVec.Count != 0)
            {
                // 循环关闭CAD主窗口
                foreach (var id in processIdVec)
                {
                    ZwPreInstallValidator.ResultCode closeState = ZwPreInstallValidator.KillTheProcess(id);

                    // 弹框
                    if (closeState == ZwPreInstallValidator.ResultCode.ShutdownProcessException)
                    {
                        // A shutdown exception also shows the running-application message with
                        // processName inserted.
                        string sInfo = string.Format(ZwUpdateResourceManager.GetLanguageResource("ID_Info_ZALDELIXRunning"), processName);
                        string sTitle = ZwUpdateResourceManager.GetLanguageResource("ID_Title_OnlineUpdate");
                        _dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            CustomMessageBox customMessageBox = new CustomMessageBox();
                            customMessageBox.ShowCustomMessageBox(App.Current.MainWindow, sInfo);
                        }));
                    }

                    // 如果关闭失败了, 则返回false; 
                    if (closeState != ZwPreInstallValidator.ResultCode.Success)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // 安装
        public void StartInstall()
        {
            // 判断磁盘空间是否足够
            if (!ZwPreInstallValidator.VerifyDiskSpaceBeforeInstall(LocalConfig.Instance.LoadInstallationDirectory(), Math.Max(MinDiskSpaceForInsatll, UpdateConfig.Instance.PackageSize)))
            {
                // Reached when the install drive lacks the larger of 512 MiB and the package size;
                // e.g. a 300 MiB package still needs 512 MiB free, while an 800 MiB one needs 800
                // MiB. The screen is reset with only the install button visible, so installation
                // can be started again.
                DownloadProgress = 0;
                PackageSize = string.Format("{0:0.00} M", UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
                VersionNumber = ZwUpdateResourceManager.GetLanguageResource("ID_Label_UpdateNewVersion") + " " + UpdateConfig.Instance.DisplayVersion;
                DownloadStateVisible = Visibility.Hidden;
                CancelButtonVisible = Visibility.Hidden;
                ConfirmButtonVisible = Visibility.Hidden;
                InstallButtonVisible = Visibility.Visible;
                RestartButtonVisible = Visibility.Hidden;
                string sInfo = string.Format(ZwUpdateResourceManager.GetLanguageResource("ID_Info_Insufficient_Disk_Space"),
    ZwPreInstallValidator.GetDriveName(LocalConfig.Instance.LoadInstallationDirectory()));
                // The message names the drive of the installation directory and is shown on the UI
                // thread.
                _dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    CustomMessageBox customMessageBox = new CustomMessageBox();
                    customMessageBox.ShowCustomMessageBox(App.Current.MainWindow, sInfo);
                }));
                return;
            }

            // Created before the screen switches to the installing state, then passed to the
            // install routines, which set its region for each package.
            Progress progress = new Progress(this, 200);
            // 更新界面显示
            DownloadProgress = 0;
            DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_Installing");
            PackageSize = string.Format("{0:0.00} M", UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
            VersionNumber = ZwUpdateResourceManager.GetLanguageResource("ID_Label_UpdateNewVersion") + " " + UpdateConfig.Instance.DisplayVersion;
            DownloadStateVisible = Visibility.Hidden;
            CancelButtonVisible = Visibility.Hidden;
            ConfirmButtonVisible = Visibility.Hidden;
            InstallButtonVisible = Visibility.Hidden;
            // An empty PlugIn setting means a product install; otherwise the downloaded archives
            // are plug-in files.
            if (string.IsNullOrEmpty(LocalConfig.Instance.PlugIn))
            {
                // Outside install mode and restart mode, the elevated copy is launched first; if
                // it starts, this instance stops here and leaves the install to the copy.
                if (!LocalConfig.Instance.IsInstall)
                {
                    if (!LocalConfig.Instance.IsRestart)
                    {
                        if(RestartUpdateExe()==true)
                        {
                            return;
                        }
                    }
                }

                // Also reached when the relaunch fails to start. On a false result, the install
                // routine has already set DownloadState on its failure path, and only the confirm
                // button is shown.
                bool ret = InstallZALDELIX(progress);
                if (!ret)
                {
                    progress.Dispose();
                    DownloadError = true;
                    DownloadProgress = 100;
                    ConfirmButtonVisible = Visibility.Visible;
                    return;
                }
            }
            else
            {
                // InstallPlugIn returns nothing, so any exception it throws leaves this method
                // before the installed text is set.
                InstallPlugIn(progress);
            }

            DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_Installed");
 
            progress.Dispose();
            DownloadProgress = 100;
            ConfirmButtonVisible = Visibility.Visible;
        }

        // 出错处理
        private void DealError(int errorCode)
        {
            // The auto-install registry flag is cleared and the update is marked as ignored,
            // whatever the code is. The exit code is split into bits 0-15, bits 16-27 and bits
            // 28-31; e.g. 0x10020005 gives msiFlag 5, msiThrid 2 and otherProcessFlag 1.
            UpdateConfig.Instance.clearAutoInstallReg();
            SettingRegreditCfg.Instance.IgnoreUpdate();
            int msiFlag = errorCode & 0xFFFF;
            int msiThrid = (errorCode >> 16) & 0xFFF;

            // Masking after the shift keeps the value in 0 to 15, even when a negative code is
            // shifted with sign extension.
            int otherProcessFlag = (errorCode >> 28) & 0xF;

            string strOtherError = string.Empty;
            // Only values 1 to 5 have localized text; values 6 to 15 leave strOtherError empty.
            if (otherProcessFlag != 0)
            {
                if (1 == otherProcessFlag)
                {
                    strOtherError = ZwUpdateResourceManager.GetLanguageResource("ID_Install_Check_Error_Msg_1");
                }
                else if (2 == otherProcessFlag)
                {
                    strOtherError = ZwUpdateResourceManager.GetLanguageResource("ID_Install_Check_Error_Msg_2");
                }
                else if (3 == otherProcessFlag)
                {
                    strOtherError = ZwUpdateResourceManager.GetLanguageResource("ID_Install_Check_Error_Msg_3");
                }
                else if (4 == otherProcessFlag)
                {
                    strOtherError = ZwUpdateResourceManager.GetLanguageResource("ID_Install_Check_Error_Msg_4");
                }
                else if (5 == otherProcessFlag)
                {
                    strOtherError = ZwUpdateResourceManager.GetLanguageResource("ID_Install_Check_Error_Msg_5");
                }
            }

           
            // Priority order: known check text first, then the middle field, then the low field,
            // then the raw top field in hex. An all-zero code leaves DownloadState unchanged.
            if(string.IsNullOrEmpty(strOtherError))
            {
                if (msiThrid != 0)
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + "Msi ErrorCode: " + msiThrid.ToString("X");
                }
                else if (msiFlag != 0)
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " Msi ErrorCode: " + msiFlag.ToString("X");
                }
                else if (otherProcessFlag != 0)
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " Check ErrorCode: " + otherProcessFlag.ToString("X");
                }
            }
            else
            {
                DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " ErrorCode: " + strOtherError;
            }
        }

        /// <summary>
        /// Returns true only when an exclusive read-write open fails with a sharing or lock
        /// violation. A missing file raises FileNotFoundException, an IOException whose low HResult
        /// word is 2, so it returns false like other errors.
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            try
            {
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // 如果成功打开文件并且获取到独占访问权限，则说明文件未被锁定
                    return false;
                }
            }
            catch (IOException ex)
            {
                int errorCode = ex.HResult & 0xFFFF;
                // 如果抛出了IOException并且错误代码为32（ERROR_SHARING_VIOLATION）或33（ERROR_LOCK_VIOLATION），则说明文件被锁定
                return errorCode == 32 || errorCode == 33;
            }
            catch (Exception)
            {
                // 其他异常情况类型，如权限不足等
                return false;
            }
        }

        /// <summary>
        /// Installs the packages from the last dictionary entry to the first, each one silently and
        /// elevated after the target application's processes are closed. Returns false at the first
        /// failure, with DownloadState describing it. Packages whose base versions do not include
        /// the installed version are deleted and skipped.
        /// </summary>
        private bool InstallZALDELIX(Progress progress)
        {
            int index = 0;
            UpdateConfig.Instance.removeUpdHost();
            // 循环安装所有下载好的安装包
            for (int i = UpdateConfig.Instance.UpdataInfoDictionary.Count - 1; i >= 0; i--)
            {
                index++;
                // Each package gets an equal slice of the bar: with three packages, the first one
                // run covers 0 to 1/3, the next 1/3 to 2/3, and the last 2/3 to 1.
                progress.StartRegion = (float)(index - 1) / UpdateConfig.Instance.UpdataInfoDictionary.Count;
                progress.EndRegion = (float)index / UpdateConfig.Instance.UpdataInfoDictionary.Count;
                UpdateInfo updateInfo = UpdateConfig.Instance.UpdataInfoDictionary[UpdateConfig.Instance.UpdataInfoDictionary.Keys.ElementAt(i)];

                // 获取可执行文件路径
                string exePath = updateInfo.DestinationPath;

                progress.ResetCurrentProgress();
                // Only these five products get the progress pipe connected.
                if (updateInfo.ProductName.CompareTo(LocalConfig.Instance.ZWARCHProduct) == 0
                    || updateInfo.ProductName.CompareTo(LocalConfig.Instance.ZWWSDProduct) == 0
                    || updateInfo.ProductName.CompareTo(LocalConfig.Instance.ZWHAVCProduct) == 0
                    || updateInfo.ProductName.CompareTo(LocalConfig.Instance.ZWEAPProduct) == 0
                    || updateInfo.ProductName.CompareTo(LocalConfig.Instance.ZWGEOProduct) == 0)
                {
                    progress.connectToPipe();
                }

                // 判断安装包的版本是否有效
                string[] baseVersionArray = updateInfo.BaseVersionArray;
                //获取程序包的名字
                LocalConfig.Instance.Product = updateInfo.ProductName;
                // Product is set on the shared LocalConfig before CurProductVersion is read, and
                // it stays set to the last package processed.
                string curVersion = LocalConfig.Instance.CurProductVersion();

                // A skipped package is not an error; if every package is skipped, the method still
                // reaches the end and returns true.
                if (!baseVersionArray.Contains(curVersion))
                {
                    Logger.Log("curVersion: " + curVersion);
                    // 删除安装包
                    File.Delete(exePath);
                    continue;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = exePath,
                    UseShellExecute = true,
                    Arguments = "/q /quiet /skipappdata",
                    Verb = "runas"
                };

                // 记录错误码
                int errorCode = 0;
                // Both close helpers return true on failure; that failure is reported as hex
                // 40000000 without calling DealError.
                if (CheckWhetherTheZALDELIXExistsAndCloseIt())
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " ErrorInfo: " + 0x40000000.ToString("X");
                    return false;
                }
                if(CloseTheParentZaldelix())
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " ErrorInfo: " + 0x40000000.ToString("X");
                    return false;
                }

                int closeTimes = 0;
                int closeOvertime = 500;
                // Runs up to four terminate rounds (closeTimes 0 to 3) with waits of 500, 2500,
                // 4500 and 6500 ms, about 14 s in all, and stops early once no process is found.
                while (ProcessFinder.FindProcessByName("zaldelix.exe",out List<int> processIdVec) && closeTimes <= 3)
                {
                    ProcessFinder.TerminateProcesses(processIdVec);
                    Thread.Sleep(closeOvertime);
                    closeOvertime += 2000;
                    closeTimes++;
                }
                // A process still running after the retries counts as the same failure.
                if(ProcessFinder.FindProcessByName("zaldelix.exe", out List<int> processIdVec1))
                {
                    DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " ErrorInfo: " + 0x40000000.ToString("X");
                    return false;
                }

                try
                {
                    // A locked package is only logged; the installer is still started.
                    if (IsFileLocked(exePath))
                    {
                        string setLog = exePath;
                        setLog += " is Locked";
                        Logger.Log(setLog);
                    }
                    // progress.Start is called before the installer is launched, and WaitForExit
                    // then blocks this thread until the installer ends.
                    progress.Start();
                    Process process = Process.Start(startInfo);
                    // The install state is recorded as soon as the installer has started, before
                    // its exit code is known.
                    UpdateConfig.Instance.SetInstallState(true);
                    process.WaitForExit();

                    errorCode = process.ExitCode;
                }
                catch (Exception ex)
                {
                    // The exception is logged. When no exit code was captured, the auto-install
                    // flag is cleared, the update is marked ignored, and the message shows the
                    // exception's HResult in hex.
                    Logger.Log(ex.ToString());
                    if (errorCode != 0)
                    {
                        // 进入出错处理
                        DealError(errorCode);
                    }
                    else
                    {
                        UpdateConfig.Instance.clearAutoInstallReg();
                        SettingRegreditCfg.Instance.IgnoreUpdate();
                        DownloadState = ZwUpdateResourceManager.GetLanguageResource("ID_Label_InstallFailed") + " ErrorInfo: " + ex.HResult.ToString("X");
                    }
                    return false;
                }


                // A non-zero exit code is logged and decoded by DealError; on a zero code the
                // package file is deleted and the loop moves to the next entry.
                if (errorCode != 0)
                {
                    string mess = "errorCode : ";
                    mess += errorCode.ToString();

                    Logger.Log(mess);

                    DealError(errorCode);

                    return false;
                }

                // 删除安装包
                File.Delete(exePath);
            }
            // Reached only when no package failed; the auto-install flag and the ignored-version
            // registry settings are cleared.
            UpdateConfig.Instance.clearAutoInstallReg();
            SettingRegreditCfg.Instance.ClearIgnoreVersionRegreditCfg();
            return true;
        }

        /// <summary>
        /// Returns true when the locally registered version matches updateInfo.Version. In
        /// ProductVersion mode the product version is compared. Otherwise the core and language
        /// versions must equal each other and the update version: e.g. core 1.2, language 1.2 and
        /// update 1.2 give true, while language 1.1 gives false.
        /// </summary>
        private bool CheckInstallState(UpdateInfo updateInfo)
        {
            // 首先读取本机的注册表版本号
            string curVersion = string.Empty;

            string upateProductVersion = updateInfo.Version;

            if (LocalConfig.Instance.SpecialOperationFlag == LocalConfig.SpecialOperation.ProductVersion)
            {
                curVersion = LocalConfig.Instance.LoadLocalMachineRegreditCfgProductVersion();

                if (curVersion != upateProductVersion)
                {
                    return false;
                }
            }
            else
            {
                // 读取CAD的版本
                string coreVersion = LocalConfig.Instance.LoadLocalMachineRegreditCfgCoreVersion();

                // 读取语言包的版本
                curVersion = LocalConfig.Instance.LoadLocalMachineRegreditCfgLanguageVersion();
                if (coreVersion != curVersion || curVersion != upateProductVersion)
                {
                    return false;
                }
            }
            return true;
        }

        // 安装插件
        private void InstallPlugIn(Progress progress)
        {
            // Plug-in archives are handled in dictionary order, each with an equal slice of the
            // progress bar.
            int index = 0;
            foreach (var item in UpdateConfig.Instance.UpdataInfoDictionary)
            {
                index++;
                progress.StartRegion = (float)(index - 1) / UpdateConfig.Instance.UpdataInfoDictionary.Count;
                progress.EndRegion = (float)index / UpdateConfig.Instance.UpdataInfoDictionary.Count;
                progress.ResetCurrentProgress();

                string exePath = item.Value.DestinationPath;

                // 解压插件安装包到临时目录
                string tmpPlugInPath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.PlugIn + DateTime.Now.Ticks.ToString());
                // Ticks in the folder name give each extraction its own new folder under the
                // system temp path.
                ZipFile.ExtractToDirectory(exePath, tmpPlugInPath);

                // 目录过滤
                string[] tmpProductPath = Directory.GetDirectories(tmpPlugInPath);
                // Only files directly inside the archive's first-level folders are copied. Files
                // at the archive root and in deeper folders are ignored, and the copied files lose
                // their folder structure.
                foreach (var tmpPath in tmpProductPath)
                {
                    //文件过滤
                    string[] files = Directory.GetFiles(tmpPath);
                    foreach (var file in files)
                    {
                        // 获取要拷贝的文件名
                        string fileName = Path.GetFileName(file);

                        // 拷贝到ZWCAD安装目录
                        string destinationCADFile = Path.Combine(LocalConfig.Instance.PlugInPath, fileName);
                        // Existing files are overwritten in both target folders.
                        File.Copy(file, destinationCADFile, true);

                        // 拷贝到ZWCAD Roaming目录, 目的是热更新
                        string destinationRoamingFile = Path.Combine(LocalConfig.Instance.GetZALDELIXApplicationPluginsPath(), fileName);
                        File.Copy(file, destinationRoamingFile, true);
                    }
                }
            }
            // The version is written once, after every archive has been copied.
            UpdatePlugInVersion();
        }

        /// <summary>
        /// Writes the version of the first dictionary entry into the version attribute of the
        /// plug-in node in the update config XML. A missing node returns without saving; a missing
        /// attribute is not added, and the file is saved unchanged.
        /// </summary>
        private void UpdatePlugInVersion()
        {
            string destinationPath = LocalConfig.Instance.GetZwUpdateConfigPath();
            XmlDocument doc = new XmlDocument();
            doc.Load(destinationPath);
            XmlElement copilotElement = doc.SelectSingleNode("/UpdateConfigs/PlugIn/ZWCADCOPILOT") as XmlElement;
            if (copilotElement == null)
            {
                return;
            }

            if (copilotElement.HasAttribute("version"))
            {
                copilotElement.SetAttribute("version", UpdateConfig.Instance.UpdataInfoDictionary.FirstOrDefault().Value.Version);
            }

            doc.Save(destinationPath);
        }

        //拷贝文件到可执行目录
        private string CopyFileToFolder(string sourceFilePath, string destinationFolderPath)
        {

            // Deletes any existing destination folder, recreates it and copies the source file
            // into it, returning the new path. Up to 11 delete attempts run (removeCount 0 to 10).
            // After each failed attempt, other processes named UpdateExeName except this one are
            // killed, read-only flags are cleared, and the loop waits 100 ms.
            int removeCount = 0;
            // 先删除临时目录
            while (Directory.Exists(destinationFolderPath))
            {
                if (removeCount > 10)
                {
                    break;
                }

                try
                {
                    Directory.Delete(destinationFolderPath, true);
                }
                catch (Exception)
                {
                    int updateProcessId = Process.GetCurrentProcess().Id;
                    Process[] processArray = Process.GetProcessesByName(LocalConfig.Instance.UpdateExeName);

                    foreach (Process process in processArray)
                    {
                        if (process.Id == updateProcessId)
                        {
                            continue;
                        }

                        process.Kill();
                    }
                    RemoveReadOnlyAttribute(destinationFolderPath);
                    Thread.Sleep(100);
                }
                removeCount++;
            }

            // All errors while creating or copying are swallowed. The result is empty if the
            // failure happens before the path is built; otherwise it is the target path, even when
            // the copy itself failed.
            string newFilePath = string.Empty;
            try
            {
                Directory.CreateDirectory(destinationFolderPath);

                // 构建目标文件的完整路径
                string fileName = Path.GetFileName(sourceFilePath);
                newFilePath = Path.Combine(destinationFolderPath, fileName);

                File.Copy(sourceFilePath, newFilePath, true);
            }
            catch (Exception)
            {
            }
            return newFilePath;
        }

        // 回调函数
        private void CallbackFunction(long lPackageSize, long lDownloadProgress, float fSpeed, bool bDownloadState)
        {
            // Called by the download code with the bytes of the current transfer; adding
            // PackageDownloaded counts bytes from earlier. E.g. 10 MiB already stored plus 5242880
            // new bytes gives 15728640 bytes, shown as "15.00 M".
            int packageSize = UpdateConfig.Instance.PackageDownloaded + (int)lDownloadProgress;

            // 更新界面显示
            string downloadSize = string.Format("{0:0.00} M", packageSize / 1024.0f / 1024.0f);
            DownloadedSize = downloadSize;

            // With PackageSize 31457280, the 15728640 bytes above give 50.
            int progress =(int)((float)packageSize / UpdateConfig.Instance.PackageSize * 100);
            DownloadProgress = progress;

            string speed = string.Empty;
            float fSpeedCopy = fSpeed;
            // fSpeed is shown as KB/s below 1024; otherwise it is divided by 1024 and shown as
            // M/s, e.g. 2048 becomes "2.00 M/s".
            if (fSpeedCopy < 1024)
            {
                speed = string.Format("{0:0.00} KB/s", fSpeedCopy);
            }
            else
            {
                fSpeedCopy = fSpeedCopy / 1024;
                speed = string.Format("{0:0.00} M/s", fSpeedCopy);
            }
            DownloadSpeed = speed;

            // The pipe gets a message only when the whole percentage changes. LocalConfig.progress
            // holds the last value and is updated even when the pipe is not connected.
            if(progress != LocalConfig.Instance.progress)
            {
                LocalConfig.Instance.progress = progress;
                ServerPipeManager ServerPipeMgr = WelnoRa.Model.ServerPipeManager.Instance;
                if (ServerPipeMgr.PipeConnect())
                {
                    string mess = "progress";
                    mess += progress.ToString();
                    mess += "speed";
                    mess += DownloadSpeed;
                    // The prefix is the body length plus the number of digits in that length: the
                    // body "progress50speed2.00 M/s" has 23 characters, so the message is
                    // "25progress50speed2.00 M/s", which is 25 characters long.
                    int length = mess.Length + mess.Length.ToString().Length;
                    mess = length.ToString() + mess;
                    ServerPipeMgr.WriteAsync(mess, Model.ServerPipeManager.MsgType.InDownLoad);
                }
            }

            // Once the total is reached, the state text switches to downloaded, the speed to zero
            // and the size to the full package size.
            if (UpdateConfig.Instance.PackageSize <= packageSize)
            {
                DownloadState = sDownloaded;
                DownloadSpeed = string.Format("{0:0.00} M/s", 0);
                DownloadedSize = string.Format("{0:0.00} M", UpdateConfig.Instance.PackageSize / 1024.0f / 1024.0f);
            }
            else
            {
                DownloadState = sDownloading;
            }
        }

        /// <summary>
        /// Clears the read-only flag on the folder, its files and, recursively, its subfolders, so
        /// the delete retry in CopyFileToFolder can proceed. Any exception stops the walk silently.
        /// </summary>
        private void RemoveReadOnlyAttribute(string path)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                dirInfo.Attributes &= ~FileAttributes.ReadOnly;

                FileInfo[] files = dirInfo.GetFiles();
                foreach (var file in files)
                {
                    file.Attributes &= ~FileAttributes.ReadOnly;

                    
                }
                DirectoryInfo[] subDirs = dirInfo.GetDirectories();

                foreach (var subDir in subDirs)
                {
                    RemoveReadOnlyAttribute(subDir.FullName);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
