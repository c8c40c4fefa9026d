using System.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    /// <summary>
    /// This element represents a tool tip on the status bar.
    /// </summary>
    
    public class StatusBarToolTip : DependencyObject
    {
        #region Static Fields

        /// <summary>
        /// Identifies the Header dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(StatusBarToolTip), new PropertyMetadata(null));
        
        /// <summary>
        /// Identifies the State dependency property.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(string), typeof(StatusBarToolTip), new PropertyMetadata(null));
        
        /// <summary>
        /// Identifies the Content dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(StatusBarToolTip), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ExpanderContent dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpanderContentProperty = DependencyProperty.Register("ExpanderContent", typeof(object), typeof(StatusBarToolTip), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// Gets or sets the header of the tool tip.
        /// This is a dependency property.
        /// </summary>
        public object Header
        {
            // Every property on this class defaults to null, so a tool tip shows nothing until its
            // parts are set.
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state of the tool tip.
        /// This is a dependency property.
        /// </summary>
        public string State
        {

            // Kept as a free-form string; no set of allowed values is checked here.
            get { return (string)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content of the tool tip.
        /// This is a dependency property.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the expander content of the tool tip.
        /// This is a dependency property.
        /// </summary>
        public object ExpanderContent
        {
            // Separate from Content; it holds the extra material for the tool tip's expandable
            // area.
            get { return GetValue(ExpanderContentProperty); }
            set { SetValue(ExpanderContentProperty, value); }
        }
    

}
}
