/*
 * A toggle button that owns a ContextMenu placed below itself and rebuilds that menu's items from
 * Source.Items each time it opens. When the menu closes, checked states are copied back into the
 * command items. Opening clears CurrentItem and fires the list button's drop-down-opened event. A
 * click on a leaf item records its command item in CurrentItem when the source button is
 * synchronized with its current item, and closing then copies CurrentItem into Source.Current and
 * unchecks the button. OnClick opens the menu only for the menu-button list style, and every
 * dependency property change is also raised through PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using EvnoTec.Windows;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows.ToolBars;

namespace EvnoTec.Private.Windows
{
  internal class MenuToggleButton : SplitButtonBase, INotifyPropertyChanged
  {
    public static readonly DependencyProperty MenuProperty;
    /// <summary>
    /// The item picked during the current open session: cleared on open, set by OnMenuItemClick
    /// only when the source is synchronized, and written to Source.Current on close.
    /// </summary>
    internal RibbonItem CurrentItem { get; set; }
    public ContextMenu Menu
    {
      get { return (ContextMenu)GetValue(MenuProperty); }
      private set { SetValue(MenuProperty, value); }
    }

    /// <summary>
    /// Finds the first ComboButton among the parent DockPanel's children. If that combo is not in
    /// its default idle state, this button is idle only when the combo is checked, the mouse is not
    /// over it and the base also reports idle. In every other case the base value is used.
    /// </summary>
    internal override bool IsInIdleState
    {
      get
      {
        if (Parent is DockPanel dockPanel && dockPanel.Children.Count > 0)
        {
          ComboButton comboButton = null;
          foreach (FrameworkElement element in dockPanel.Children)
          {
            comboButton = element as ComboButton;
            if (comboButton != null)
              break;
          }
          if (comboButton != null && !comboButton.IsInIdleStateDefault)
            return comboButton.IsChecked == true && !comboButton.IsMouseOver && base.IsInIdleState;
        }
        return base.IsInIdleState;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    static MenuToggleButton()
    {
      // AffectsRender makes any replacement of the menu invalidate rendering.
      MenuProperty = DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(MenuToggleButton),
        (PropertyMetadata)new FrameworkPropertyMetadata((object)null, FrameworkPropertyMetadataOptions.AffectsRender));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuToggleButton), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(MenuToggleButton)));
    }

    public MenuToggleButton()
    {
      // The menu is created once per button and reused; only its items are replaced on each open.
      this.Menu = new ContextMenu();
      this.Menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
      this.Menu.PlacementTarget = (UIElement)this;
      this.Menu.Style = (Style)RibbonUtil.GetGenericResourceStrict("ContextMenu_S");
      this.Menu.Opened += new RoutedEventHandler(this.OnMenuOpened);
      this.Menu.Closed += new RoutedEventHandler(this.OnMenuClosed);
    }

    private void OnMenuOpened(object sender, RoutedEventArgs e)
    {
      // With no Source nothing can be built, so the previous items stay and no opened event fires.
      if (this.Source == null)
        return;
      this.CurrentItem = (RibbonItem)null;
      if (this.DataContext is RibbonListButton dataContext)
        dataContext.FireDropDownOpened();
      // Clearing before rebuilding keeps the menu in step with Source, so an item hidden since the
      // last open now shows as collapsed.
      this.Menu.Items.Clear();
      this.CreateMenuItem(this.Source.Items, this.Menu.Items);
    }

    private void OnMenuClosed(object sender, RoutedEventArgs e)
    {
      if (this.Menu != null && this.Menu.Items != null)
      {
        // Checked states are written back before DropDownClosed fires, so its listeners see the
        // updated command items.
        this.UpdateMenuItems(this.Menu.Items);
        if (this.DataContext is RibbonListButton dataContext)
        {
          if (dataContext.IsSynchronizedWithCurrentItem && this.CurrentItem != null)
            this.Source.Current = this.CurrentItem;
          dataContext.FireDropDownClosed();
        }
      }
      // The toggle is unchecked on every close, whether an item was clicked or the menu was
      // dismissed.
      this.IsChecked = new bool?(false);
    }

    /// <summary>
    /// Walks the menu tree recursively. Only leaf MenuItems that are checkable and tagged with a
    /// checkable RibbonCommandItem copy IsChecked back, and Separators fail the type test and are
    /// skipped.
    /// </summary>
    protected void UpdateMenuItems(System.Windows.Controls.ItemCollection items)
    {
      if (items == null || items.Count <= 0)
        return;
      foreach (object obj in (System.Collections.IEnumerable)items)
      {
        if (obj is System.Windows.Controls.MenuItem menuItem)
        {
          if (menuItem.Items.Count > 0)
          {
            this.UpdateMenuItems(menuItem.Items);
          }
          else
          {
            if (menuItem.IsCheckable && menuItem.Tag is RibbonCommandItem tag && tag.IsCheckable)
              tag.IsChecked = menuItem.IsChecked;
          }
        }
      }
    }

    /// <summary>
    /// Returns null for a null item or an invisible separator, so the list overload drops them.
    /// Other invisible items still become collapsed MenuItems, and Initialize runs before any
    /// property is read.
    /// </summary>
    private object CreateMenuItem(RibbonItem ribbonItem)
    {
      if (ribbonItem == null)
        return (object)null;
      ribbonItem.Initialize();
      if (ribbonItem is RibbonSeparator)
      {
        if (ribbonItem.IsVisible)
        {
          Separator separator = new Separator();
          separator.Style = (Style)RibbonUtil.GetGenericResourceStrict("MenuItemSeparator_S");
          return (object)separator;
        }
        return (object)null;
      }
      System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
      menuItem.DataContext = (object)ribbonItem;
      menuItem.Tag = (object)ribbonItem;
      // The header uses Name when it is non-empty and falls back to Text otherwise.
      menuItem.Header = (object)(string.IsNullOrEmpty(ribbonItem.Name) ? ribbonItem.Text : ribbonItem.Name);
      System.Windows.Controls.Image image = new System.Windows.Controls.Image();
      // A disabled item's icon is grayed by a shader effect when pixel shaders work, and otherwise
      // by lowering its opacity.
      if (!ribbonItem.IsEnabled)
      {
        if (ComponentManager.Settings.CanPixelShaderWork)
          image.Effect = RibbonUtil.GetGenericResourceStrict("DisableGrayEffect") as System.Windows.Media.Effects.ShaderEffect;
        else
          image.Opacity = (double)RibbonUtil.GetGenericResourceStrict("DisabledImageOpacity");
      }
      image.Source = ribbonItem.Image;
      menuItem.Icon = (object)image;
      menuItem.IsEnabled = ribbonItem.IsEnabled;
      if (ribbonItem.IsToolTipEnabled)
      {
        EvnoTec.Internal.Windows.ToolTip toolTip = new EvnoTec.Internal.Windows.ToolTip();
        toolTip.ContentSource = ribbonItem.ToolTipResolver;
        toolTip.IsHelpEnabled = true;
        menuItem.ToolTip = (object)toolTip;
      }
      // The style is chosen in priority order: a ToolBarControlPanel ancestor, then the mini
      // toggle button's context menu id, then the source's own MenuItemStyle, then the default
      // style.
      if (RibbonUtil.GetAncestor((System.Windows.Media.Visual)this, typeof(ToolBarControlPanel), true) is ToolBarControlPanel)
        menuItem.Style = (Style)RibbonUtil.GetGenericResourceStrict("ToolBarMenuItem_S");
      else if (this.Source is RibbonMenuButton source1 && string.Equals(source1.Id, "RibbonMiniToggleButton_ContextMenu"))
        menuItem.Style = (Style)RibbonUtil.GetGenericResourceStrict("MiniButtonMenuItemContainer_S");
      else if (this.Source is RibbonMenuButton source2 && source2.MenuItemStyle != null)
        menuItem.Style = source2.MenuItemStyle;
      else
        menuItem.Style = (Style)RibbonUtil.GetGenericResourceStrict("MenuItemStyle");
      if (ribbonItem.IsVisible)
        menuItem.Visibility = Visibility.Visible;
      else
        menuItem.Visibility = Visibility.Collapsed;
      if (ribbonItem is RibbonCommandItem ribbonCommandItem)
      {
        menuItem.IsCheckable = ribbonCommandItem.IsCheckable;
        if (ribbonCommandItem.IsCheckable)
          menuItem.IsChecked = ribbonCommandItem.IsChecked;
        // Every command item runs through the shared GenericCommand, with the item itself as the
        // parameter.
        menuItem.Command = (ICommand)InternalCommands.GenericCommand;
        menuItem.CommandParameter = (object)ribbonCommandItem;
      }
      // An item with children becomes a non-checkable submenu, filled recursively and given no
      // Click handler. Leaf items get a Click handler only when Source is a RibbonMenuButton.
      if (ribbonItem is RibbonMenuItem source && source.Items.Count > 0)
      {
        menuItem.IsCheckable = false;
        this.CreateMenuItem(source.Items, menuItem.Items);
      }
      else if (this.Source is RibbonMenuButton source3)
        menuItem.Click += new RoutedEventHandler(this.OnMenuItemClick);
      return (object)menuItem;
    }

    /// <summary>
    /// Appends each non-null result in source order, so skipped separators leave no gap.
    /// </summary>
    private void CreateMenuItem(RibbonItemCollection items, System.Windows.Controls.ItemCollection menuItems)
    {
      foreach (RibbonItem ribbonItem in items)
      {
        object obj = this.CreateMenuItem(ribbonItem);
        if (obj != null)
          menuItems.Add(obj);
      }
    }

    private void OnMenuItemClick(object sender, RoutedEventArgs e)
    {
      if (!(sender is System.Windows.Controls.MenuItem menuItem))
        return;
      // Only items tagged with a RibbonCommandItem count as clicks; other items do nothing here.
      if (menuItem.Tag is RibbonCommandItem tag)
      {
        if (this.Source is RibbonMenuButton source && source.IsSynchronizedWithCurrentItem)
          this.CurrentItem = tag;
        this.OnMenuItemClicked(menuItem);
      }
    }

    /// <summary>
    /// An extension point for subclasses that is called after CurrentItem is updated; it does
    /// nothing in this class.
    /// </summary>
    protected virtual void OnMenuItemClicked(System.Windows.Controls.MenuItem menuItem)
    {
    }

    protected override void OnClick()
    {
      // The automation peer is created only when some client listens for Invoke events.
      if (AutomationPeer.ListenerExists(AutomationEvents.InvokePatternOnInvoked))
      {
        AutomationPeer peerForElement = UIElementAutomationPeer.CreatePeerForElement((UIElement)this);
        if (peerForElement != null)
          peerForElement.RaiseAutomationEvent(AutomationEvents.InvokePatternOnInvoked);
      }
      base.OnClick();
      // After the base click, the menu opens only when DataContext is a RibbonMenuButton in
      // MenuButton style and the menu is not already open. IsChecked then mirrors the open state
      // until OnMenuClosed clears it.
      if (!(this.DataContext is RibbonMenuButton dataContext) || dataContext.ListButtonStyle != RibbonListButtonStyle.MenuButton || this.Menu.IsOpen)
        return;
      this.Menu.IsOpen = true;
      this.IsChecked = new bool?(true);
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      this.NotifyPropertyChanged(e.Property.Name);
    }

    protected override void UpdateMinWidth()
    {
      // The minimum width is recalculated only for a split RibbonRadioButtonGroup whose collapsed
      // size is Large; for every other source it is left unchanged.
      if (!(this.Source is RibbonRadioButtonGroup source) || source.CollapsedSize != RibbonItemSize.Large || !source.IsSplit)
        return;
      base.UpdateMinWidth();
    }

    private void NotifyPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
