/*
 * Code-behind for LoginControl that only loads its XAML; the OnApplyTemplate override just calls
 * the base method.
 */
using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// LoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
    
}
