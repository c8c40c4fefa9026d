using System.Windows.Controls;
using EvnoTec.ZaldeLix.Internal;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Search options window. Its InitializeComponent is empty.
    /// </summary>
    public class SearchOptionsDialog : System.Windows.Window
    {
        // This method is required anytime a User Control is inherited
        public void InitializeComponent()
        {
        }

        public SearchOptionsDialog()
        {
        }
    }
}
