using System.Windows;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.StatusBar
{
	 /// <summary>
	 /// A status-bar pane with a tri-state check, width limits and an optional registry key for
	 /// keeping state between sessions.
	 /// </summary>
	 public class Pane : StatusBarItem
    {
        /// <summary>
        /// Identifies the CheckedImage dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(Pane), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(Pane), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the MinWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.Register("MinWidth", typeof(double), typeof(Pane), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Identifies the MaxWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty =
            DependencyProperty.Register("MaxWidth", typeof(double), typeof(Pane), new UIPropertyMetadata(double.MaxValue));
        
        /// <summary>
        /// Gets or sets a bool value of whether the Pane is currently checked.
        /// This is a dependency property.
        /// </summary>
        public bool? IsChecked
        {
            // Cast to bool? because the property is registered as nullable; a null value means the
            // indeterminate state.
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image that should be displayed when IsChecked is set to true.
        /// </summary>
        public ImageSource CheckedImage
        {
            // Returns null until an image is set; the registered default is null.
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { this.SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// Uniquely identifies the Pane on the registry. Can be left empty
        /// if persistence between sessions is not needed.
        /// </summary>
        [Localizability(LocalizationCategory.NeverLocalize)]
        public string RegistryKey { get; set; }

        /// <summary>
        /// Gets or sets the minimum width of the pane.
        /// This is a dependency property.
        /// </summary>
        public double MinWidth
        {
            // Defaults to 0.0, so a pane with no explicit minimum can shrink to nothing.
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the pane.
        /// This is a dependency property.
        /// </summary>
        public double MaxWidth
        {
            // Defaults to double.MaxValue, which leaves the width unbounded unless a caller sets a
            // limit.
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }
    }
}
