using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.Internal.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public abstract partial class StatusBarItem : DependencyObject, IDisposable
    {
        #region Static Fields

        /// <summary>
        /// Defines the Name property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof (string), typeof (StatusBarItem), new UIPropertyMetadata(""));

        /// <summary>
        /// Defines the HelpID property.
        /// </summary>
        public static readonly DependencyProperty HelpIDProperty = DependencyProperty.Register("HelpID", typeof(string), typeof(StatusBarItem), new UIPropertyMetadata(""));

        /// <summary>
        /// Defines the IsVisible property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(StatusBarItem), new UIPropertyMetadata(true, OnIsVisibleChanged));

        /// <summary>
        /// Defines the IsEnabled property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(StatusBarItem), new UIPropertyMetadata(true));

        /// <summary>
        /// Defines the ToolTip property.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(object), typeof(StatusBarItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Defines the Highlight property.
        /// </summary>
        public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register("Highlight", typeof(HighlightMode), typeof(StatusBarItem), new UIPropertyMetadata(HighlightMode.Off));

        /// <summary>
        /// Defines the Tag property.
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(StatusBarItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Defines the Text property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(StatusBarItem), new UIPropertyMetadata(""));

        /// <summary>
        /// Defines the Image property.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(StatusBarItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the Command dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(StatusBarItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the CommandParameter dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(StatusBarItem), new UIPropertyMetadata(null));

        #endregion

        #region Public Properties

        #region Name

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        /// <remarks>The name must be provided in order to use the persistent visibility.</remarks>
        public string Name
        {
            // The default is an empty string, not null, so a name that was never set reads as "".
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets the HelpID of the item.
        /// </summary>
        [Localizability(LocalizationCategory.NeverLocalize)]
        public string HelpID
        {
            // Defaults to an empty string; the attribute keeps localization tools from translating
            // it.
            get { return (string)GetValue(HelpIDProperty); }
            set { SetValue(HelpIDProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the status bar item is visible.
        /// </summary>
        public bool IsVisible
        {
            // Defaults to true; every change runs OnIsVisibleChanged, which the callback
            // registration sets up.
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the status bar item is enabled.
        /// </summary>
        public bool IsEnabled
        {
            // Defaults to true, so items start out enabled.
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a tool-tip specific to this item.
        /// </summary>
        public object ToolTip
        {
            // Accepts any object, such as a string or a StatusBarToolTip; it is null by default.
            get { return GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the highlighted state of the status bar item.
        /// </summary>
        public HighlightMode Highlight
        {
            get { return (HighlightMode)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        /// <summary>
        /// Gets or sets an arbitrary value that application may use for its own logic.
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text associated with this item.
        /// </summary>
        public string Text
        {
            // Defaults to an empty string rather than null.
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image associated with this item. It will be used by the Pane object in case of a Menu mode.
        /// </summary>
        public ImageSource Image
        {
            get { return (ImageSource) GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Command to be executed when the status bar is clicked by a user.
        /// This is a dependency property.
        /// </summary>
        public ICommand Command
        {
            // Null by default, so a click runs nothing until a command is assigned.
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter to pass the Command as it is Executed.
        /// This is a dependency property.
        /// </summary>
        public object CommandParameter
        {
            // Passed to Command when it runs; it is null unless set.
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Notifies when this item is removed from the collection.
        /// </summary>
        /// <remarks>
        /// On removing from the collection the object will be disposed,
        /// unless it is adding to the collection again.</remarks>
        public event EventHandler Deleted;

        #endregion

        #region Internal Properties

        /// <summary>
        /// The status bar that holds this item; only code in this assembly may set it.
        /// </summary>
        internal StatusBar Owner { get; set; }

        /// <summary>
        /// These flags are internal state separate from the Image and ToolTip property values.
        /// </summary>
        internal bool HasImage { get; set; }

        internal bool HasToolTip { get; set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the item
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}
