using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using EvnoTec.Internal.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    /// <summary>
    /// This element represents a dropdown pane on the status bar.
    /// </summary>
    [ContentProperty("Items")]
    public class PopupPane : Pane
    {

        /// <summary>
        /// Identifies the Items dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IList), typeof(PopupPane), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(PopupPane), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ItemsProvider dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register("ItemsProvider", typeof(IProvideItems), typeof(PopupPane), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the KeepOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty KeepOpenProperty = DependencyProperty.Register("KeepOpen", typeof(bool), typeof(PopupPane), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsSplitPane dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSplitPaneProperty = DependencyProperty.Register("IsSplitPane", typeof(bool), typeof(PopupPane), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsCheckable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(PopupPane), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the SelectionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(PopupPane), new PropertyMetadata(SelectionMode.Multiple));

        /// <summary>
        /// Identifies the SelectedValuePath dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(PopupPane), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the SelectedValue dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(PopupPane), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the SelectionBoxTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBoxTemplateProperty = DependencyProperty.Register("SelectionBoxTemplate", typeof(DataTemplate), typeof(PopupPane), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ShowDropDownIndicator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDropDownIndicatorProperty = DependencyProperty.Register("ShowDropDownIndicator", typeof(bool), typeof(PopupPane), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the HighlightDropDown dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightDropDownProperty = DependencyProperty.Register("HighlightDropDown", typeof(HighlightMode), typeof(PopupPane), new UIPropertyMetadata(HighlightMode.Off));
        
        /// <summary>
        /// Defines if the popup items should check or display the current selected items.
        /// </summary>
        public bool ShowSelectedItem { get; set; }

        #region Public Properties


        /// <summary>
        /// Gets or sets the collection of user defined pane items.
        /// This is a dependency property.
        /// </summary>
        public IList Items
        {
            // Items is the XAML content property, so child elements written inside a PopupPane
            // land here; the default is null, so callers must supply a list before adding items.
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template that is used for rendering pane items.
        /// This is a dependency property.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an IProvideItems object that is used to specify
        /// the item collection that is displayed by the popup pane.
        /// This is a dependency property.
        /// </summary>
        public IProvideItems ItemsProvider
        {
            // Null by default; when set it supplies the displayed collection instead of the
            // literal Items list.
            get { return (IProvideItems)GetValue(ItemsProviderProperty); }
            set { SetValue(ItemsProviderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a bool value indicating whether the PopupPane stays open
        /// when user clicks on an item in Items collection.
        /// This is a dependency property.
        /// </summary>
        public bool KeepOpen
        {
            // False by default, so a click on an item closes the popup unless this is set.
            get { return (bool)GetValue(KeepOpenProperty); }
            set { SetValue(KeepOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets a bool value indicating the popup behavior when user clicks the Pane.
        /// This is a dependency property.
        /// </summary>
        public bool IsSplitPane
        {
            get { return (bool)GetValue(IsSplitPaneProperty); }
            set { SetValue(IsSplitPaneProperty, value); }
        }

        /// <summary>
        /// Gets or sets a bool value indicating whether this popup should have checkable pane items.
        /// This is a dependency property.
        /// </summary>
        public bool IsCheckable
        {
            // Registered to bind two-way by default, so a binding on this property writes changes
            // back to its source without an explicit Mode.
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the mode for pane item selection.
        /// This is a dependency property.
        /// </summary>
        public SelectionMode SelectionMode
        {
            // Defaults to Multiple, not None or Single, so several items can be selected unless
            // the caller narrows it.
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a string path for a Data that specifies the
        /// portion of a Data to display for pane item selection.
        /// This is a dependency property.
        /// </summary>
        [Localizability(LocalizationCategory.NeverLocalize)]
        public string SelectedValuePath
        {
            // Null by default, in which case no member path is applied to the selected item.
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a string corresponding to the Pane member value
        /// specified by SelectedValuePath.
        /// This is a dependency property.
        /// </summary>
        public object SelectedValue
        {
            // Binds two-way by default so the selection flows back to the bound source; it is null
            // until something is selected.
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template that defines the look of the PopupPane text area.
        /// This is a dependency property.
        /// </summary>
        public DataTemplate SelectionBoxTemplate
        {
            get { return (DataTemplate)GetValue(SelectionBoxTemplateProperty); }
            set { SetValue(SelectionBoxTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a bool value indicating whether a drop-down indicator is shown.
        /// This is a dependency property.
        /// </summary>
        public bool ShowDropDownIndicator
        {
            // True by default, so the drop-down arrow shows unless it is turned off.
            get { return (bool)GetValue(ShowDropDownIndicatorProperty); }
            set { SetValue(ShowDropDownIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether dropdown highlighting is on or off.
        /// This is a dependency property.
        /// </summary>
        public HighlightMode HighlightDropDown
        {
            // Defaults to Off, matching the default of the inherited Highlight property.
            get { return (HighlightMode)GetValue(HighlightDropDownProperty); }
            set { SetValue(HighlightDropDownProperty, value); }
        }

        #endregion

    }

    /// <summary>
    /// Selection modes for PopupPane items; Multiple is the registered default, not the first
    /// member.
    /// </summary>
    public enum SelectionMode
    {
        None,
        Multiple,
        Single
    }
}
