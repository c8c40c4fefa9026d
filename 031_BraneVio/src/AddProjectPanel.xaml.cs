/*
 * Code-behind for AddProjectPanel that only loads its XAML; the OnApplyTemplate override just
 * calls the base method.
 */
using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// AddProjectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class AddProjectPanel : UserControl
    {
        public AddProjectPanel()
        {
            InitializeComponent();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
