// Stand-in for the host's ribbon core (EvnoTec.*): the remaining controls, styles and toolbar sources that ZalvoVan's
// files use (item styles as attached properties, panel controls, layout records, toolbar models, app-menu parts).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Internal.Windows.ToolBars;
using EvnoTec.Private.Windows;
using EvnoTec.Windows;
using EvnoTec.Windows.ToolBars;

namespace EvnoTec.Windows
{
  public interface IRibbonPopup
  {
    void OnOpened(EventArgs e);
    void OnClosed(EventArgs e);
  }

  /// <summary>The vertical toolbox: a ribbon whose panels can hide text, auto-hide and show small icons only.</summary>
  public class ToolboxControl : RibbonControl
  {
    public Visibility ToolBoxPanelTextVisiblity { get; set; } = Visibility.Visible;
    public bool? SmallIconOnly { get; set; }
  }

  /// <summary>The popup that shows the application button's key tip.</summary>
  public class ApplicationButtonKeyTipPopup : Popup { }
}

namespace EvnoTec.Internal.Windows
{
  /// <summary>An item style (a WPF style applied to toolbar and panel items) and the attached layout properties of items.</summary>
  public class RibbonItemStyle : DependencyObject
  {
    public static readonly DependencyProperty IsItemTextVisibleProperty =
      DependencyProperty.RegisterAttached("IsItemTextVisible", typeof(bool?), typeof(RibbonItemStyle), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));
    public static readonly DependencyProperty ItemSizeProperty =
      DependencyProperty.RegisterAttached("ItemSize", typeof(RibbonItemSize?), typeof(RibbonItemStyle), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));
    public static readonly DependencyProperty IsCollapsedProperty =
      DependencyProperty.RegisterAttached("IsCollapsed", typeof(bool), typeof(RibbonItemStyle), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
    public static readonly DependencyProperty ItemOrientationProperty =
      DependencyProperty.RegisterAttached("ItemOrientation", typeof(Orientation?), typeof(RibbonItemStyle), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

    public static bool? GetIsItemTextVisible(DependencyObject d) => (bool?)d.GetValue(IsItemTextVisibleProperty);
    public static void SetIsItemTextVisible(DependencyObject d, bool? value) => d.SetValue(IsItemTextVisibleProperty, value);
    public static void ClearIsItemTextVisible(DependencyObject d) => d.ClearValue(IsItemTextVisibleProperty);
    public static RibbonItemSize? GetItemSize(DependencyObject d) => (RibbonItemSize?)d.GetValue(ItemSizeProperty);
    public static void SetItemSize(DependencyObject d, RibbonItemSize? value) => d.SetValue(ItemSizeProperty, value);
    public static void ClearItemSize(DependencyObject d) => d.ClearValue(ItemSizeProperty);
    public static void SetIsCollapsed(DependencyObject d, bool value) => d.SetValue(IsCollapsedProperty, value);
    public static void ClearIsCollapsed(DependencyObject d) => d.ClearValue(IsCollapsedProperty);
    public static void SetItemOrientation(DependencyObject d, Orientation? value) => d.SetValue(ItemOrientationProperty, value);

    /// <summary>The WPF style that this item style puts on an element.</summary>
    public Style Style { get; set; }
    public void Apply(FrameworkElement element) { if (Style != null) element.Style = Style; }
    /// <summary>Applies the generic.xaml style of that key.</summary>
    public static void Apply(FrameworkElement element, string key)
    {
      if (ComponentManager.Resources[key] is Style style) element.Style = style;
    }
  }

  /// <summary>Colours of a tab (used by themes).</summary>
  public class TabTheme : Freezable
  {
    public Brush TabHeaderBackground { get; set; }
    public Brush TabHeaderForeground { get; set; }
    protected override Freezable CreateInstanceCore() => new TabTheme();
  }

  /// <summary>The tooltip control of ribbon items.</summary>
  public class ToolTip : System.Windows.Controls.ToolTip
  {
    public object ContentSource { get => Content; set => Content = value; }
    public bool IsHelpEnabled { get; set; }
  }
}

namespace EvnoTec.Internal.Windows.ToolBars
{
  public interface IToolBarCustomization
  {
    bool AreCustomizeVisibilityItemPositionsFixed { get; }
    string CustomizeCaption { get; }
    RibbonCommandItem CustomizeCommand { get; }
    RibbonItemCollection CustomizeCommands { get; }
    RibbonItemCollection CustomizeVisibilityItems { get; }
    bool HasCustomizeCommand { get; }
  }
  public interface IInternalToolBarCustomization
  {
    RibbonCommandItem ToolBarCommand { get; }
    bool HasToolBarCommand { get; }
  }
}

namespace EvnoTec.Windows.ToolBars
{
  /// <summary>The model of one toolbar: its items and what its customize menu offers.</summary>
  public class ToolBarSource : RibbonItem, IToolBarCustomization, IInternalToolBarCustomization
  {
    public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    public bool IsCustomizeButtonVisible { get; set; } = true;
    public int ResizePriority { get; set; }
    public bool AreCustomizeVisibilityItemPositionsFixed { get; set; }
    public string CustomizeCaption { get; set; }
    public RibbonCommandItem CustomizeCommand { get; set; }
    public RibbonItemCollection CustomizeCommands { get; } = new RibbonItemCollection();
    public RibbonItemCollection CustomizeVisibilityItems => Items;
    public bool HasCustomizeCommand => CustomizeCommand != null;
    public RibbonCommandItem ToolBarCommand { get; set; }
    public bool HasToolBarCommand => ToolBarCommand != null;
    /// <summary>The item a context menu was opened on.</summary>
    public RibbonItem MenuTargetItem { get; private set; }
    public void ClearMenuTargetItem() => MenuTargetItem = null;
    public RibbonCommandItemCollection GetContextMenuContent(RibbonItem item)
    {
      MenuTargetItem = item;
      return ContextMenuContent;
    }
    public RibbonCommandItemCollection ContextMenuContent { get; } = new RibbonCommandItemCollection();

    /// <summary>Gives the toolbar's items key tips by position (1..9, then 09, 08, …) while key tips are on; restore puts theirs back.</summary>
    public void ApplyToolBarKeyTip(FrameworkElement toolBar, bool overflow)
    {
      int n = 0;
      foreach (RibbonItem item in Items)
      {
        if (!item.IsVisible) continue;
        n++;
        if (!mSavedKeyTips.ContainsKey(item)) mSavedKeyTips[item] = item.KeyTip;
        item.KeyTip = n < 10 ? n.ToString() : "0" + (19 - n % 10);
      }
    }
    public void RestoreRibbonItemKeyTip(FrameworkElement toolBar, bool overflow)
    {
      foreach (var pair in mSavedKeyTips) pair.Key.KeyTip = pair.Value;
      mSavedKeyTips.Clear();
    }
    private readonly System.Collections.Generic.Dictionary<RibbonItem, string> mSavedKeyTips = new();
  }

  public class ToolBarTraySource : INotifyPropertyChanged
  {
    public ObservableCollection<ToolBarSource> Items { get; } = new ObservableCollection<ToolBarSource>();
    public int MinimumToolBarCount { get; set; }
    public int MaximumToolBarCount { get; set; } = -1;
    private ResizeStyle mResizeStyle;
    public ResizeStyle ResizeStyle
    {
      get => mResizeStyle;
      set { mResizeStyle = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResizeStyle))); }
    }
    public event PropertyChangedEventHandler PropertyChanged;
  }

  public class QuickAccessToolBarSource : ToolBarSource
  {
    public static readonly string OverflowButtonId = "ID_QuickAccessToolBarOverflowButton";
    public static readonly string ShareButtonId = "ID_QuickAccessToolBarShareButton";
    public static string StandardCommandId(QuickAccessStandardCommands command) => "ID_QuickAccessToolBar" + command;
  }

  /// <summary>An undo/redo button with a history list; the message shows how many steps are selected.</summary>
  public class ToolBarHistoryButton : RibbonListButton
  {
    public ToolBarHistoryButton(string id) { Id = id; }
    public string SingularStackMessage { get; set; }
    public string PluralStackMessage { get; set; }
    private int mSelectionCount;
    public int SelectionCount
    {
      get => mSelectionCount;
      set { mSelectionCount = value; NotifyPropertyChanged(nameof(SelectionCount)); NotifyPropertyChanged(nameof(StackMessage)); }
    }
    public string StackMessage => string.Format(SelectionCount == 1 ? SingularStackMessage ?? "{0}" : PluralStackMessage ?? "{0}", SelectionCount);
    public event EventHandler DropDownOpening;
    public void RaiseDropDownOpening() => DropDownOpening?.Invoke(this, EventArgs.Empty);
    public void RaiseDropDownClosed() => FireDropDownClosed();
  }
  public class ToolBarHistoryItem : RibbonCommandItem
  {
    public bool IsPreselected { get; set; }
  }
}

namespace EvnoTec.Private.Windows
{
  public interface IKeyTipPlacementTarget
  {
    Rect AdjustKeyTipLocation(PanelTitleBarDock dock, Rect keyTipRect);
  }

  /// <summary>The system buttons (minimize, restore, close) of a floating frame.</summary>
  public class SysCommandButtonsSource
  {
    public RibbonCommandItemCollection Buttons { get; } = new RibbonCommandItemCollection();
  }

  /// <summary>The control that shows one ribbon panel.</summary>
  public class RibbonPanelControl : Control
  {
    public static readonly DependencyProperty PanelTitleBarDockProperty =
      DependencyProperty.RegisterAttached("PanelTitleBarDock", typeof(PanelTitleBarDock), typeof(RibbonPanelControl), new FrameworkPropertyMetadata(PanelTitleBarDock.Left, FrameworkPropertyMetadataOptions.Inherits));
    public static PanelTitleBarDock GetPanelTitleBarDock(DependencyObject d) => (PanelTitleBarDock)d.GetValue(PanelTitleBarDockProperty);
    public static void SetPanelTitleBarDock(DependencyObject d, PanelTitleBarDock value) => d.SetValue(PanelTitleBarDockProperty, value);
    public RibbonPanel Panel => DataContext as RibbonPanel;
    public RibbonTab Tab => Panel?.Tab;
    public RibbonControl RibbonControl => Panel?.RibbonControl ?? RibbonControl.GetParentRibbonControl(this);
    internal PanelView PanelView { get; set; }
    public FrameworkElement PanelViewOuterBorder { get; set; }
    public FrameworkElement PanelTitleBar { get; set; }
    public TextBlock PanelTitleBarTextBlock { get; set; }
    public DockPanel PanelTitleBarTextDockPanel { get; set; }
    public bool IsCollapsedByResizing { get; set; }
    public bool IsCollapsedNow => IsCollapsedByResizing || (Panel?.IsCollapsed ?? false);
  }

  /// <summary>The list of panels of the active tab.</summary>
  public class RibbonPanelList : ItemsControl { }

  /// <summary>The container of one ribbon item in a panel.</summary>
  public class RibbonItemControl : ContentControl
  {
    public RibbonItemSize Size { get; set; }
    public Orientation Orientation { get; set; }
    public bool IsCollapsed => RibbonItemStyle.GetItemSize(this) == null && (bool)GetValue(RibbonItemStyle.IsCollapsedProperty);
    /// <summary>How far the item may shrink below its desired width.</summary>
    public double MinResizeRange { get; set; }
  }

  /// <summary>The separator line drawn between items; suppressed at a row start.</summary>
  public class SeparatorBorder : Border
  {
    public bool IsSeparatorSuppressed { get; set; }
  }

  /// <summary>One laid-out item in a panel row: the element, its container, and a sub-panel when it stands for one.</summary>
  internal class ItemElement
  {
    public ItemElement(FrameworkElement element)
    {
      Element = element;
      Container = element as RibbonItemControl ?? (element as FrameworkElement)?.TemplatedParent as RibbonItemControl;
      SubPanel = element as PanelView;
    }
    public FrameworkElement Element { get; }
    public RibbonItemControl Container { get; }
    public FrameworkElement ContainerOrElement => (FrameworkElement)Container ?? Element;
    public PanelView SubPanel { get; }
    public bool IsSubPanel => SubPanel != null;
    public Size RequiredSize => IsSubPanel ? SubPanel.RequiredSize : ContainerOrElement.DesiredSize;
    public bool IsFirstItemOfRow { get; set; }
    public bool IsItemTextVisible => RibbonItemStyle.GetIsItemTextVisible(ContainerOrElement) ?? ((Element?.DataContext as RibbonItem)?.ShowText ?? true);
    public bool IsSeparator => Element?.DataContext is RibbonSeparator;
    public SeparatorBorder SeparatorBorder => Element as SeparatorBorder ?? (Element is Decorator d ? d.Child as SeparatorBorder : null);
  }

  /// <summary>The application menu control: the menu (a context menu) with its search box.</summary>
  public class MenuControl : Control
  {
    public MenuControl(ApplicationMenu menu) { ApplicationMenu = menu; Menu = new ContextMenu(); }
    public ApplicationMenu ApplicationMenu { get; }
    public ContextMenu Menu { get; }
    public void InitializeMenu() { Menu.ItemsSource = ApplicationMenu.MenuContent?.Items; }
    public void StopSearch() { }
    public void CloseMenuCleanUp() { Menu.IsOpen = false; }
  }
  public class MenuListBoxItem : ListBoxItem
  {
    public bool IsSubMenuOpen { get; set; }
  }
  public class MenuCommandButton : Button { }
  public class ComboButton : ToggleButton
  {
    public bool IsInIdleStateDefault { get; set; } = true;
  }
  public class ComboBoxControl : ComboBox { }
  public class ComboBoxItemText : TextBlock { }
  public class ListItemButton : Button { public object ContainerItem { get; set; } }
  public class ListItemCheckBox : CheckBox { public object ContainerItem { get; set; } }
  public class TextBlockWithToolTip : TextBlock { }
  public class RibbonPanelPreviewControl : Control { }
  public class RibbonTabButton : ToggleButton { }
  public class GalleryControl : ListBox { }
}
