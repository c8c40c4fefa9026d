/*
 * A popup pane that carries an active image and a named active-image state as dependency
 * properties, so both can be bound and styled. It also offers a one-argument shortcut for state
 * changes.
 */
using System.Windows;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public partial class HybridStatusBarItem : PopupPane
    {
		public ImageSource ActiveImage
		{
			get
			{
				return (ImageSource)GetValue(ActiveImageProperty);
			}
			set
			{
				SetValue(ActiveImageProperty, value);
			}
		}

		public string ActiveImageState
		{
			get
			{
				return (string)GetValue(ActiveImageStateProperty);
			}
			set
			{
				SetValue(ActiveImageStateProperty, value);
			}
		}

        public static readonly DependencyProperty ActiveImageProperty = DependencyProperty.Register("ActiveImage", typeof(ImageSource), typeof(HybridStatusBarItem));

        /// <summary>
        /// The state string defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty ActiveImageStateProperty = DependencyProperty.Register("ActiveImageState", typeof(string), typeof(HybridStatusBarItem), new PropertyMetadata(""));

        /// <summary>
        /// Passes null as the second argument to the two-argument GoToState overload.
        /// </summary>
        public void GoToState(string state)
		{
			GoToState(state, null);
		}

        public HybridStatusBarItem() : base()
        {
		}
	}
}
