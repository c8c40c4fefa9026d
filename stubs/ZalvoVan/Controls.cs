// Stand-in for the host's ribbon core (EvnoTec.*): the ribbon controls, windows and their collections that ZalvoVan's
// files derive from or call. They hold their state; drawing is left to WPF's defaults (no templates of their own).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
  public class RibbonPanelCollection : ObservableCollection<RibbonPanel> { }

  /// <summary>The panels of a tab or of a floating frame; a panel added here knows its collection, tab and frame.</summary>
  public class RibbonPanelDraggableCollection : RibbonPanelCollection
  {
    public RibbonPanelFrame FloatingFrame { get; set; }
    public RibbonTab Tab { get; set; }
    protected override void InsertItem(int index, RibbonPanel item)
    {
      base.InsertItem(index, item);
      if (item == null) return;
      item.ParentCollection = this;
      if (Tab != null) item.Tab = Tab;
    }
    protected override void RemoveItem(int index)
    {
      RibbonPanel item = this[index];
      base.RemoveItem(index);
      if (item != null && item.ParentCollection == this) item.ParentCollection = null;
    }
  }

  public class RibbonTab : INotifyPropertyChanged
  {
    private readonly RibbonPanelDraggableCollection mPanels = new RibbonPanelDraggableCollection();
    public RibbonTab() { mPanels.Tab = this; }
    public string Id { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public string KeyTip { get; set; }
    public bool IsVisible { get; set; } = true;
    public bool IsActive { get; set; }
    public bool IsContextualTab { get; set; }
    public bool IsMergedContextualTab { get; set; }
    private bool mIsHighlightedForDrop;
    public bool IsHighlightedForDrop
    {
      get => mIsHighlightedForDrop;
      set { mIsHighlightedForDrop = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighlightedForDrop))); }
    }
    public RibbonPanelCollection Panels => mPanels;
    public RibbonControl RibbonControl { get; set; }
    public void UpdateDockedPanels() { }
    public event PropertyChangedEventHandler PropertyChanged;
  }

  public class RibbonTabCollection : ObservableCollection<RibbonTab> { }

  /// <summary>The ribbon: tabs, dock and layout settings, floating frames and its command handler.</summary>
  public class RibbonControl : Control, ICommandTarget
  {
    public RibbonControl()
    {
      Tabs.CollectionChanged += (s, e) =>
      {
        if (e.NewItems != null) foreach (RibbonTab t in e.NewItems) t.RibbonControl = this;
      };
    }
    public static RibbonControl GetParentRibbonControl(DependencyObject element)
    {
      for (DependencyObject d = element; d != null; d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
        if (d is RibbonControl ribbon) return ribbon;
      return element is FrameworkElement fe && fe.DataContext is RibbonPanel panel ? panel.RibbonControl : null;
    }
    public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
    public RibbonTab ActiveTab { get; set; }
    public RibbonAutoHideMode AutoHideMode { get; set; }
    public RibbonDock Dock { get; set; }
    public RibbonDragDropOptions DragDropOption { get; set; }
    public RibbonLockModes LockMode { get; set; }
    public Orientation RibbonOrientation { get; set; }
    public bool IsTruncated { get; set; }
    public bool IsItemTextVisible { get; set; } = true;
    public RibbonItemSize ItemSize { get; set; }
    public double ScrollViewerHeight { get; set; }
    public bool IsAutoHideEnabledInVerticalOrientation { get; set; }
    public bool IsPopupPanelBarOpenInHidePanelBarMode { get; set; }
    public Rect ApplicationMenuButtonRect { get; set; }
    public bool DisplayAppMenuButtonInRibbon { get; set; }
    public bool DisplayAppMenuButtonInRibbonVisible { get; set; }
    public List<RibbonPanelFrame> FloatingPanelFrames { get; } = new List<RibbonPanelFrame>();
    /// <summary>The window that hosts the ribbon (set by the host).</summary>
    public Window HostWindow { get; set; }
    public ICommand CommandHandler { get; set; }
    ICommand ICommandTarget.CommandHandlerInternal => CommandHandler ?? ComponentManager.CommandHandler;
    void ICommandTarget.OnPreviewExecute(object param) => ComponentManager.OnPreviewExecute(param);
    public void UnpinAndCloseSlideOut() { foreach (RibbonTab t in Tabs) foreach (RibbonPanel p in t.Panels) if (p.IsPinned) p.IsPinned = false; }
    /// <summary>
    /// Floating panels of the tabs go into frames at their floating place, one frame a floating group (group 0: a frame
    /// of its own); a panel no longer floating leaves its frame for its tab again, and a frame left empty closes.
    /// </summary>
    public void UpdateFloatingPanels()
    {
      foreach (RibbonPanelFrame frame in FloatingPanelFrames.ToArray())
      {
        foreach (RibbonPanel panel in frame.Panels.Where(p => !p.IsFloating).ToList())
        {
          frame.Panels.Remove(panel);
          panel.ParentCollection = panel.Tab?.Panels as RibbonPanelDraggableCollection;
        }
        if (frame.Panels.Count == 0) { FloatingPanelFrames.Remove(frame); frame.Close(); }
      }
      foreach (RibbonTab tab in Tabs)
        foreach (RibbonPanel panel in tab.Panels.Where(p => p.IsFloating && p.FloatingFrame == null).ToList())
        {
          RibbonPanelFrame frame = panel.FloatingGroup == 0 ? null :
            FloatingPanelFrames.FirstOrDefault(f => f.Tab == tab && f.FloatingGroup == panel.FloatingGroup);
          if (frame == null)
          {
            frame = new RibbonPanelFrame { Tab = tab, FloatingGroup = panel.FloatingGroup, Orientation = panel.FloatingOrientation,
              Left = panel.InitialFloatingLocation.X, Top = panel.InitialFloatingLocation.Y };
            FloatingPanelFrames.Add(frame);
          }
          frame.Panels.Add(panel);
          frame.ShowWindow();
        }
    }
    public void UpdateMergedContextualPanels() { }
  }

  /// <summary>A floating tool window: a WPF window with a row of frame buttons.</summary>
  public class FloatingFrame : Window, INotifyPropertyChanged
  {
    public RibbonCommandItemCollection FrameButtons { get; } = new RibbonCommandItemCollection();
    public bool IsReturnToRibbonButtonVisible { get; set; } = true;
    public void ShowWindow() { if (IsShowable) Show(); }
    protected virtual bool IsShowable => true;
    protected virtual bool BeginDrag(Point startPt) => false;
    protected virtual void OnFrameButtonCommand(object parameter) { }
    public event PropertyChangedEventHandler PropertyChanged;
    protected void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }
}

namespace EvnoTec.Internal.Windows
{
  /// <summary>The panel row of a floating frame.</summary>
  public class RibbonPanelTray : Control
  {
    public RibbonPanelDraggableCollection Panels { get; } = new RibbonPanelDraggableCollection();
    public Orientation Orientation { get; set; }
  }
}

namespace EvnoTec.Private.Windows
{
  /// <summary>A WPF window used for native-hosted popups.</summary>
  public class InteropWindow : Window { }

  /// <summary>A toggle button that key tips can activate (it toggles).</summary>
  public class KeyboardActivatableToggleButton : ToggleButton, IKeyboardActivatable
  {
    public virtual void Activate() => OnClick();
  }

  /// <summary>The split or drop-down button of a list button.</summary>
  public class SplitButtonBase : ToggleButton
  {
    public static readonly DependencyProperty SourceProperty =
      DependencyProperty.Register("Source", typeof(RibbonListButton), typeof(SplitButtonBase));
    public RibbonListButton Source
    {
      get => (RibbonListButton)GetValue(SourceProperty);
      set => SetValue(SourceProperty, value);
    }
    internal virtual bool IsInIdleState => !IsMouseOver && IsChecked != true;
    protected virtual void UpdateMinWidth() { }
  }

  public class RibbonListButtonPopup : Popup
  {
    public UIElement KeyboardFocusableElement { get; set; }
  }
  public class RibbonListButtonListBox : ListBox { }
  public class RibbonListButtonItemStyleSelector : StyleSelector { }
}
