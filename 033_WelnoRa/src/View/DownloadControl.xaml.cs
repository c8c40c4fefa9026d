using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WelnoRa.View
{
    /// <summary>
    /// The download and install view bound to DownloadControlViewModel.
    /// </summary>
    public partial class DownloadControl : UserControl
    {
        public DownloadControl(DownloadControlViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void InstallClick(object sender, RoutedEventArgs e)
        {
            DownloadControlViewModel viewModel = (DownloadControlViewModel)DataContext;
            Task.Run(() => viewModel.StartInstall());
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
