using System.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    /// <summary>
    /// This element represents an item in the status bar tray that's used to
    /// display the progress of a process.
    /// </summary>
    public class ProgressTrayItem : TrayItem
    {
        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
                    ("Value", typeof(double), typeof(ProgressTrayItem), new PropertyMetadata(0.0));

    
        /// <summary>
        /// Gets or sets the evaluation progress completion.
        /// </summary>
        public double Value
        {
            // Defaults to 0.0; no range is enforced here, so callers decide the scale of
            // completion.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
