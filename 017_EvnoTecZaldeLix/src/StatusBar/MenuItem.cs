using System.Windows;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.StatusBar
{
	 /// <summary>
	 /// A status-bar item that can show a checked state; IsChecked is a plain bool here, unlike
	 /// Pane's nullable one, and defaults to false.
	 /// </summary>
	 public class MenuItem : StatusBarItem
    {
        /// <summary>
        /// Identifies the CheckedImage dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(MenuItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(MenuItem), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a bool value of whether the menu item is currently checked.
        /// This is a dependency property.
        /// </summary>
        public bool IsChecked
        {
            // The unboxing cast is safe only because the property is registered as bool with a
            // non-null default.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image that should be displayed when IsChecked is set to true.
        /// </summary>
        public ImageSource CheckedImage
        {
            // Returns null until an image is set, since the registered default is null.
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { this.SetValue(CheckedImageProperty, value); }
        }
    }
}
