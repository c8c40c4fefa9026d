using System.Windows;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public partial class TrayItem : StatusBarItem
    {
        #region Public Fields

        /// <summary>
        /// Defines the ActiveImage property.
        /// </summary>
        public static readonly DependencyProperty ActiveImageProperty = DependencyProperty.Register
                    ("ActiveImage", typeof(ImageSource), typeof(TrayItem), new PropertyMetadata(null));

        /// <summary>
        /// Defines the InitialState property.
        /// </summary>
        public static readonly DependencyProperty InitialStateProperty = DependencyProperty.Register
                    ("InitialState", typeof(string), typeof(TrayItem), new PropertyMetadata("NoAnimation"));

        /// <summary>
        /// Defines the ActiveImageState property.
        /// </summary>
        public static readonly DependencyProperty ActiveImageStateProperty = DependencyProperty.Register
                   ("ActiveImageState", typeof(string), typeof(TrayItem), new PropertyMetadata(""));


        #endregion


        #region Public Properties

        /// <summary>
        /// Gets or sets the image to be displayed when the item is set its active state.
        /// </summary>
        public ImageSource ActiveImage
        {
            // Null by default; it is the image shown while the item is in its active state.
            get { return (ImageSource)GetValue(ActiveImageProperty); }
            set { SetValue(ActiveImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the initial state of the tray item.
        /// </summary>
        public string InitialState
        {
            // Defaults to the string "NoAnimation", so a new item starts in that state unless
            // another is given.
            get { return (string)GetValue(InitialStateProperty); }
            set { SetValue(InitialStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state during which the active image is shown.
        /// </summary>
        public string ActiveImageState
        {
            // Defaults to an empty string, so no state is tied to the active image until one is
            // named.
            get { return (string)GetValue(ActiveImageStateProperty); }
            set { SetValue(ActiveImageStateProperty, value); }
        }

        /// <summary>
        /// Goes to a particular state.
        /// </summary>
        /// <param name="state">The state to which to transition.</param>
        public void GoToState(string state)
        {
            // Forwards to the two-argument overload, passing null as its second argument.
            GoToState(state, null);
        }
        #endregion
    }
}
