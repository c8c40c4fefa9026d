// Stand-in for the host's ribbon core (EvnoTec.Windows): the ribbon item model (RibbonItem and its family) and its
// collections, with the members that ZalvoVan's files call. Values live in the item's store; CopyFrom/Clone copy it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
  public sealed class PublicApiAttribute : Attribute { }

  public class RibbonItem : DataMgd, INotifyPropertyChanged, ICloneable, IRibbonContentUid
  {
    public static readonly string IsVisiblePropertyName = "IsVisible";
    public static readonly string GroupNamePropertyName = "GroupName";

    public RibbonItem()
    {
      Set("IsVisible", true); Set("IsEnabled", true); Set("ShowText", true); Set("ShowImage", true);
      Set("IsToolTipEnabled", true); Set("CanResizeWidth", true); Set("Width", double.NaN);
    }

    protected T Get<T>(string name) => Store.TryGetValue("Item_" + name, out object v) && v is T t ? t : default;
    protected void Set<T>(string name, T value, string propertyName = null)
    {
      if (Store.TryGetValue("Item_" + name, out object old) && Equals(old, value)) return;
      Store["Item_" + name] = value;
      NotifyPropertyChanged(propertyName ?? name);
    }

    public string Id { get => Get<string>("Id"); set => Set("Id", value); }
    public string UID { get => Get<string>("UID"); set => Set("UID", value); }
    public string Name { get => Get<string>("Name"); set => Set("Name", value); }
    public string Text { get => Get<string>("Text"); set => Set("Text", value); }
    public object Tag { get => Get<object>("Tag"); set => Set("Tag", value); }
    public string KeyTip { get => Get<string>("KeyTip"); set => Set("KeyTip", value); }
    public string Description { get => Get<string>("Description"); set => Set("Description", value); }
    public string Cookie { get => Get<string>("Cookie") ?? Id; set => Set("Cookie", value); }
    public ImageSource Image { get => Get<ImageSource>("Image"); set => Set("Image", value); }
    public ImageSource LargeImage { get => Get<ImageSource>("LargeImage"); set => Set("LargeImage", value); }
    public object ToolTip { get => Get<object>("ToolTip"); set => Set("ToolTip", value); }
    public object ToolTipResolver => ToolTip;
    public bool IsVisible { get => Get<bool>("IsVisible"); set => Set("IsVisible", value); }
    public bool IsEnabled { get => Get<bool>("IsEnabled"); set => Set("IsEnabled", value); }
    public bool IsToolTipEnabled { get => Get<bool>("IsToolTipEnabled"); set => Set("IsToolTipEnabled", value); }
    public bool ShowText { get => Get<bool>("ShowText"); set => Set("ShowText", value); }
    public bool ShowImage { get => Get<bool>("ShowImage"); set => Set("ShowImage", value); }
    public RibbonItemSize Size { get => Get<RibbonItemSize>("Size"); set => Set("Size", value); }
    public RibbonItemSize CollapsedSize { get => Get<RibbonItemSize>("CollapsedSize"); set => Set("CollapsedSize", value); }
    public bool IsCollapsed { get => Get<bool>("IsCollapsed"); set => Set("IsCollapsed", value); }
    public double Width { get => Get<double>("Width"); set => Set("Width", value); }
    public double MinWidth { get => Get<double>("MinWidth"); set => Set("MinWidth", value); }
    public RibbonItemResizeStyles ResizeStyle { get => Get<RibbonItemResizeStyles>("ResizeStyle"); set => Set("ResizeStyle", value); }
    public bool CanResizeWidth { get => Get<bool>("CanResizeWidth"); set => Set("CanResizeWidth", value); }
    public string GroupName { get => Get<string>("GroupName"); set => Set("GroupName", value); }
    internal string GroupNameInternal => GroupName;
    /// <summary>Position of the item inside its group, set by UpdateGroupLocation (0 first, 1 middle, 2 last, 3 alone).</summary>
    public int GroupLocation { get => Get<int>("GroupLocation"); set => Set("GroupLocation", value); }
    public virtual IEnumerable Children => null;
    public virtual RibbonSupportedSubPanelStyle SupportedSubPanel => RibbonSupportedSubPanelStyle.RibbonRowPanel | RibbonSupportedSubPanelStyle.RibbonFlowPanel;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<HostEventArgs> HostEvent;
    protected internal void NotifyPropertyChanged(string propertyName) =>
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public virtual void Initialize() { }

    public void RaiseHostEvent(HostEventArgs e)
    {
      HostEvent?.Invoke(this, e);
    }

    /// <summary>Marks runs of consecutive items that share a group name with their place in the run.</summary>
    public static void UpdateGroupLocation(IEnumerable items)
    {
      var list = new List<RibbonItem>();
      foreach (object o in items) if (o is RibbonItem i) list.Add(i);
      for (int n = 0; n < list.Count; n++)
      {
        string g = list[n].GroupName;
        bool prev = !string.IsNullOrEmpty(g) && n > 0 && list[n - 1].GroupName == g;
        bool next = !string.IsNullOrEmpty(g) && n + 1 < list.Count && list[n + 1].GroupName == g;
        list[n].GroupLocation = prev && next ? 1 : prev ? 2 : next ? 0 : 3;
      }
    }

    public virtual void CopyFrom(RibbonItem source)
    {
      if (source != null) CopyStoreFrom(source);
    }

    public virtual object Clone()
    {
      RibbonItem clone = (RibbonItem)Activator.CreateInstance(GetType());
      clone.CopyFrom(this);
      return clone;
    }

    public override string ToString() => Text ?? Id ?? base.ToString();
  }

  public class RibbonCommandItem : RibbonItem
  {
    public bool IsCheckable { get => Get<bool>("IsCheckable"); set => Set("IsCheckable", value); }
    public bool IsChecked
    {
      get => Get<bool>("IsChecked");
      set
      {
        if (IsChecked == value) return;
        Set("IsChecked", value);
        OnIsCheckedChanged();
      }
    }
    protected virtual void OnIsCheckedChanged() { }
    public ICommand CommandHandler { get => Get<ICommand>("CommandHandler"); set => Set("CommandHandler", value); }
    public object CommandParameter { get => Get<object>("CommandParameter"); set => Set("CommandParameter", value); }
    public bool IsActive { get => Get<bool>("IsActive"); set => Set("IsActive", value); }
    internal ICommand CommandHandlerInternal => CommandHandler;
    public RibbonItemHostControls SupportedHostControls { get => Get<RibbonItemHostControls>("SupportedHostControls"); set => Set("SupportedHostControls", value); }
    public bool AllowInToolBar { get => Get<bool>("AllowInToolBar"); set => Set("AllowInToolBar", value); }
    public virtual object ToolTipOverride => ToolTip;
  }

  public class RibbonButton : RibbonCommandItem
  {
    public Orientation Orientation { get => Get<Orientation>("Orientation"); set => Set("Orientation", value); }
  }

  public class RibbonToggleButton : RibbonButton
  {
    protected override void OnIsCheckedChanged() => CheckStateChanged?.Invoke(this, EventArgs.Empty);
    public bool? CheckState { get => IsChecked; set => IsChecked = value == true; }
    public event EventHandler CheckStateChanged;
    internal RibbonCommandItemBindings Bindings { get; private set; }
    internal RibbonCommandItemBindings CreateBindings() => Bindings = new RibbonToggleButtonBindings();
  }

  public class RibbonListButton : RibbonButton
  {
    private readonly RibbonItemCollection mItems = new RibbonItemCollection();
    public RibbonListButton() { IsSynchronizedWithCurrentItem = true; }
    public RibbonItemCollection Items => mItems;
    public override IEnumerable Children => mItems;
    public RibbonItem Current
    {
      get => Get<RibbonItem>("Current");
      set
      {
        RibbonItem old = Current;
        if (old == value) return;
        Store["Item_Current"] = value;
        OnCurrentChanged(new RibbonPropertyChangedEventArgs("Current", old, value));
        NotifyPropertyChanged("Current");
      }
    }
    public bool IsSplit { get => Get<bool>("IsSplit"); set => Set("IsSplit", value); }
    public bool IsSynchronizedWithCurrentItem { get => Get<bool>("IsSynchronizedWithCurrentItem"); set => Set("IsSynchronizedWithCurrentItem", value); }
    public RibbonListButtonStyle ListButtonStyle { get => Get<RibbonListButtonStyle>("ListButtonStyle"); set => Set("ListButtonStyle", value); }
    public Style MenuItemStyle { get => Get<Style>("MenuItemStyle"); set => Set("MenuItemStyle", value); }
    /// <summary>The text shown for the button: its own text, or that of the current item when synchronized.</summary>
    public string TextOverride => IsSynchronizedWithCurrentItem && Current != null ? Current.Text : Text;
    public event EventHandler DropDownOpened;
    public event EventHandler DropDownClosed;
    internal void FireDropDownOpened() => DropDownOpened?.Invoke(this, EventArgs.Empty);
    internal void FireDropDownClosed() => DropDownClosed?.Invoke(this, EventArgs.Empty);
    protected virtual void OnInitialized(object sender, EventArgs e) { }
    public override void Initialize() { base.Initialize(); OnInitialized(this, EventArgs.Empty); }
    protected virtual void OnCurrentChanged(RibbonPropertyChangedEventArgs args) { }
    public override void CopyFrom(RibbonItem source)
    {
      base.CopyFrom(source);
      Store["Item_Current"] = null;
      if (source is RibbonListButton list)
      {
        mItems.Clear();
        foreach (RibbonItem i in list.Items) mItems.Add((RibbonItem)i.Clone());
        int index = list.Current == null ? -1 : list.Items.IndexOf(list.Current);
        if (index >= 0) Store["Item_Current"] = mItems[index];
      }
    }
  }

  public class RibbonMenuButton : RibbonListButton
  {
    public RibbonMenuButton() { ListButtonStyle = RibbonListButtonStyle.MenuButton; }
  }
  public class RibbonSplitButton : RibbonListButton
  {
    public RibbonSplitButton() { IsSplit = true; }
  }
  public class RibbonChecklistButton : RibbonListButton { }

  public class RibbonMenuItem : RibbonCommandItem
  {
    private readonly RibbonItemCollection mItems = new RibbonItemCollection();
    public RibbonItemCollection Items => mItems;
    public override IEnumerable Children => mItems;
    public bool HasItems => mItems.Count > 0;
    public override void CopyFrom(RibbonItem source)
    {
      base.CopyFrom(source);
      if (source is RibbonMenuItem menu)
      {
        mItems.Clear();
        foreach (RibbonItem i in menu.Items) mItems.Add((RibbonItem)i.Clone());
      }
    }
  }

  public class RibbonList : RibbonItem
  {
    public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    public RibbonItem Current { get => Get<RibbonItem>("Current"); set => Set("Current", value); }
  }

  public class RibbonSeparator : RibbonItem
  {
    public RibbonSeparatorStyle SeparatorStyle { get => Get<RibbonSeparatorStyle>("SeparatorStyle"); set => Set("SeparatorStyle", value); }
  }
  public class ToolBoxSeparator : RibbonSeparator { }
  public class RibbonLabel : RibbonItem { }
  public class RibbonSpinner : RibbonCommandItem
  {
    public double Value { get => Get<double>("Value"); set => Set("Value", value); }
    public double Change { get => Get<double>("Change"); set => Set("Change", value); }
    /// <summary>Steps the value up or down by Change (1 when unset).</summary>
    public void Spin(bool up) => Value += (up ? 1 : -1) * (Change == 0 ? 1 : Change);
  }
  public class RibbonHwnd : RibbonItem
  {
    public IntPtr Handle { get => Get<IntPtr>("Handle"); set => Set("Handle", value); }
  }
  public class RibbonForm : RibbonItem
  {
    public Func<object> ControlFactory { get; set; }
    public object CreateControl() => ControlFactory?.Invoke();
  }

  public class RibbonRowPanel : RibbonItem
  {
    public RibbonRowPanel()
    {
      Items.CollectionChanged += (s, e) => ItemsChanged?.Invoke(this, e);
    }
    public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    public override IEnumerable Children => Items;
    public RibbonItemEnumerator ItemsRecursive => new RibbonItemEnumerator(Items);
    public event NotifyCollectionChangedEventHandler ItemsChanged;
    public bool AreItemsArrangedFromRightToLeft { get => Get<bool>("AreItemsArrangedFromRightToLeft"); set => Set("AreItemsArrangedFromRightToLeft", value); }
    public RibbonRowPanelResizeStyle SubPanelResizeStyle { get => Get<RibbonRowPanelResizeStyle>("SubPanelResizeStyle"); set => Set("SubPanelResizeStyle", value); }
    public bool IsTopJustified { get => Get<bool>("IsTopJustified"); set => Set("IsTopJustified", value); }
    public int ResizePriority { get => Get<int>("ResizePriority"); set => Set("ResizePriority", value); }
    public override void CopyFrom(RibbonItem source)
    {
      base.CopyFrom(source);
      if (source is RibbonRowPanel row)
      {
        Items.Clear();
        foreach (RibbonItem i in row.Items) Items.Add((RibbonItem)i.Clone());
      }
    }
  }
  public class RibbonFlowPanel : RibbonRowPanel
  {
    public bool AreColumnsStatic { get => Get<bool>("AreColumnsStatic"); set => Set("AreColumnsStatic", value); }
    public int MaxRowNumber { get => Get<int>("MaxRowNumber"); set => Set("MaxRowNumber", value); }
  }
  public class RibbonFoldPanel : RibbonRowPanel
  {
    public RibbonFoldPanelSize DefaultSize { get => Get<RibbonFoldPanelSize>("DefaultSize"); set => Set("DefaultSize", value); }
    public RibbonFoldPanelSize MaxSize { get => Get<RibbonFoldPanelSize>("MaxSize"); set => Set("MaxSize", value); }
    public RibbonFoldPanelSize MinSize { get => Get<RibbonFoldPanelSize>("MinSize"); set => Set("MinSize", value); }
    public RibbonFoldPanelSize EnabledMaxSize { get => Get<RibbonFoldPanelSize>("EnabledMaxSize"); set => Set("EnabledMaxSize", value); }
    public new RibbonFoldPanelResizeStyle SubPanelResizeStyle { get => Get<RibbonFoldPanelResizeStyle>("FoldResizeStyle"); set => Set("FoldResizeStyle", value); }
  }
  /// <summary>Marker put before the items of a row panel when a panel source flattens its items.</summary>
  public class RibbonSubPanelStart : RibbonItem
  {
    public RibbonSubPanelStart() { }
    public RibbonSubPanelStart(RibbonRowPanel rowPanel) { RowPanel = rowPanel; }
    public RibbonRowPanel RowPanel { get; private set; }
  }
  /// <summary>Marker put after the items of a row panel.</summary>
  public class RibbonSubPanelEnd : RibbonItem { }

  public class RibbonItemCollection : ObservableCollection<RibbonItem>
  {
    public RibbonItem Find(string id)
    {
      foreach (RibbonItem i in this) if (i.Id == id) return i;
      return null;
    }
    protected override void ClearItems()
    {
      var old = new List<RibbonItem>(this);
      CheckReentrancy();
      Items.Clear();
      OnPropertyChanged(new PropertyChangedEventArgs("Count"));
      OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
      OnCollectionChanged(new RibbonNotifyCollectionChangedEventArgs(old));
    }
  }
  public class RibbonCommandItemCollection : ObservableCollection<RibbonCommandItem> { }
  public class RibbonObservableCollection<T> : ObservableCollection<T>
  {
    public new IList<T> Items => base.Items;
  }

  /// <summary>Walks items depth-first through row panels (not into the slide-out part for MainPanelItems).</summary>
  public class RibbonItemEnumerator : IEnumerable
  {
    private readonly IEnumerable mItems;
    private readonly RibbonItemEnumeratorOption mOption;
    public RibbonItemEnumerator(IEnumerable items) : this(items, RibbonItemEnumeratorOption.None) { }
    public RibbonItemEnumerator(IEnumerable items, RibbonItemEnumeratorOption option) { mItems = items; mOption = option; }
    public IEnumerator GetEnumerator() => Walk(mItems).GetEnumerator();
    private IEnumerable<RibbonItem> Walk(IEnumerable items)
    {
      if (items == null) yield break;
      foreach (object o in items)
      {
        if (!(o is RibbonItem item)) continue;
        if (mOption == RibbonItemEnumeratorOption.MainPanelItems && item is RibbonPanelBreak) yield break;
        yield return item;
        if (item is RibbonRowPanel row)
          foreach (RibbonItem sub in Walk(row.Items)) yield return sub;
      }
    }
  }
}

namespace EvnoTec.Private.Windows
{
  /// <summary>Reset event that also hands on the items a Clear removed.</summary>
  public class RibbonNotifyCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
  {
    public RibbonNotifyCollectionChangedEventArgs(IList resetItems) : base(NotifyCollectionChangedAction.Reset)
    {
      ResetItems = resetItems;
    }
    public IList ResetItems { get; }
  }
}
