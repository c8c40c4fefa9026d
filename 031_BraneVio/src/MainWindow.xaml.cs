using System.Windows;
using System.Windows.Markup;

namespace BraneVio
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }

    /// <summary>
    /// The launcher's window: one tab for each panel. When a panel has changed the projects
    /// (ProjectRefreshService), it goes back to the factory design panel, which has reloaded them.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            BraneVio.Services.ProjectRefreshService.OnRefreshRequested += ShowFactoryDesign;
            Closed += (sender, e) => BraneVio.Services.ProjectRefreshService.OnRefreshRequested -= ShowFactoryDesign;
        }

        private void ShowFactoryDesign(object sender, System.EventArgs e)
        {
            PanelTabControl.SelectedItem = FactoryDesignTab;
        }
    }
}
