using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// The application has a customized set of window system command buttons
    /// </summary>
    public class SysCommandButtons: Control
    {
        /// <summary>
        /// Source of the window system command features and invocation handlers
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
            typeof(SysCommandButtonsSource), typeof(SysCommandButtons),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange | 
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | 
                FrameworkPropertyMetadataOptions.AffectsParentArrange));


        /// <summary>
        /// Property accessor for SourceProperty
        /// </summary>
        public SysCommandButtonsSource Source
        {
            // The metadata flags mean that a new Source makes both this control and its parent
            // measure and arrange again.
            get { return (SysCommandButtonsSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }


        /// <summary>
        /// Handle ContextMenu suppression 
        /// </summary>
        /// <param name="e">data 
        /// args for mouse button pressed
        /// </param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Marking the right-button release as handled stops the context menu from opening over
            // the window buttons.
            if (null != e)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public SysCommandButtons() : base()
        {
        }
    }
}
