using System.Threading.Tasks;
using System.Windows;
using WelnoRa.Model;
using WelnoRa.View;

namespace WelnoRa
{
    /// <summary>
    /// The updater's start: LocalConfig reads the command line, and /mode chooses what runs.
    /// config shows the settings; auto checks on the schedule, hand at once, and either prompts
    /// with UpdateControl when there is an update; restart goes on downloading after a
    /// self-update; install installs the packages that the registry records as downloaded.
    /// </summary>
    public partial class App : Application
    {
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            LocalConfig config = LocalConfig.Instance;
            Logger.Log("mode: " + config.Mode);
            switch (config.Mode)
            {
                case LocalConfig.ModeType.Config:
                    MainWindow = new SettingDialog();
                    MainWindow.Show();
                    return;
                case LocalConfig.ModeType.Restart:
                    config.Deserialize();
                    SettingRegreditCfg.Instance.Deserialize();
                    UpdateConfig.Instance.Deserialize();
                    ShowDownload(config.DownLoadMode == LocalConfig.DownloadModeType.Dialog).StartUpdateEventHandler(null);
                    return;
                case LocalConfig.ModeType.Install:
                    if (!UpdateConfig.Instance.GetInstallInfo())
                    {
                        Shutdown();
                        return;
                    }
                    DownloadControlViewModel viewModel = ShowDownload(true);
                    Task.Run(() => viewModel.StartInstall());
                    return;
                case LocalConfig.ModeType.Auto:
                    if (!Service.Instance.CheckAutoUpdate() || !Service.Instance.CheckLazyUpdate())
                    {
                        Shutdown();
                        return;
                    }
                    break;
            }

            Service.CheckState state = Service.Instance.CheckConnection();
            Logger.Log("check: " + state);
            if (state != Service.CheckState.HasUpdate
                || (config.Mode == LocalConfig.ModeType.Auto && Service.Instance.CheckIgnoreVersion()))
            {
                Shutdown();
                return;
            }
            ShowUpdate();
        }

        private void ShowUpdate()
        {
            UpdateControl updateControl = new UpdateControl();
            updateControl.updateControlViewModel.VersionNumber = ZwUpdateResourceManager.GetLanguageResource("ID_Label_UpdateNewVersion") + " " + UpdateConfig.Instance.DisplayVersion;
            updateControl.updateControlViewModel.VersionInfo = UpdateConfig.Instance.Content;
            DownloadControlViewModel viewModel = new DownloadControlViewModel(Dispatcher);
            updateControl.StartUpdate += obj => MainWindow.Content = new DownloadControl(viewModel);
            updateControl.StartUpdate += viewModel.StartUpdateEventHandler;
            ShowWindow(updateControl);
        }

        /// <summary>
        /// In the normal download mode the download runs hidden and reports to the CAD over its pipe.
        /// </summary>
        private DownloadControlViewModel ShowDownload(bool visible)
        {
            DownloadControlViewModel viewModel = new DownloadControlViewModel(Dispatcher);
            ShowWindow(new DownloadControl(viewModel));
            if (!visible)
            {
                MainWindow.Hide();
            }
            return viewModel;
        }

        private void ShowWindow(object content)
        {
            MainWindow = new Window
            {
                Title = ZwUpdateResourceManager.GetLanguageResource("ID_Title_OnlineUpdate"),
                Width = 520,
                Height = 360,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = content
            };
            MainWindow.Show();
        }
    }
}
