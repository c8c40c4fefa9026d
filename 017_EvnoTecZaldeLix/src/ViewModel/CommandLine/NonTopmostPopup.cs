using System.Linq;
using System.Windows.Controls.Primitives;
using EvnoTec.ZaldeLix.Internal;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// Custom popup that always displays behind the parent window
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        /// <summary>
        /// shows can be opened from top of parent
        /// </summary>
        public bool ShowsBelowParent { get; set; }

        /// <summary>
        /// New popups start with ShowsBelowParent set to false; set it after construction to change
        /// this.
        /// </summary>
        public NonTopmostPopup()
        {
            this.ShowsBelowParent = false;
        }
    }
}
