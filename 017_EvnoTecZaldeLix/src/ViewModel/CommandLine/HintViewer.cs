using System.Windows.Controls;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Command-line hint control. It adds only an empty InitializeComponent to UserControl.
    /// </summary>
    public class HintViewer : UserControl
    {
        // This method is required anytime a User Control is inherited
        public void InitializeComponent()
        {
        }

        public HintViewer()
        {
        }
    }
}
