// Stand-in for the host's ribbon core (EvnoTec.Windows): the keyed value stores under the ribbon data classes
// (PanelDataMgd, RibbonDataMgd, MarkupExDataMgd and the item model). Each value lives under its key; unset keys read as default.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
  /// <summary>A typed view of a data class's value store.</summary>
  public sealed class KeyedValues<T>
  {
    private readonly Dictionary<string, object> mStore;
    internal KeyedValues(Dictionary<string, object> store) { mStore = store; }
    public T this[string key]
    {
      get => mStore.TryGetValue(key, out object value) && value is T t ? t : default;
      set => mStore[key] = value;
    }
  }

  /// <summary>The value store shared by the ribbon data classes.</summary>
  public abstract class DataMgd
  {
    internal readonly Dictionary<string, object> Store = new Dictionary<string, object>();
    internal void CopyStoreFrom(DataMgd other)
    {
      foreach (var pair in other.Store) Store[pair.Key] = pair.Value;
    }
    internal KeyedValues<string> Str => new(Store);
    internal KeyedValues<bool> ValueForBoolean => new(Store);
    internal KeyedValues<int> ValueForInt32 => new(Store);
    internal KeyedValues<ulong> ValueForUInt64 => new(Store);
    internal KeyedValues<System.DateTime> ValueForDateTime => new(Store);
    internal KeyedValues<object> ValueForObject => new(Store);
    internal KeyedValues<Brush> ValueForBrush => new(Store);
    internal KeyedValues<Point> ValueForPoint => new(Store);
    internal KeyedValues<Orientation> ValueForOrientation => new(Store);
    internal KeyedValues<bool?> ValueForNullableBoolean => new(Store);
    internal KeyedValues<ICommand> ValueForICommand => new(Store);
    internal KeyedValues<DataTemplate> ValueForDataTemplate => new(Store);
    internal KeyedValues<PropertyPath> ValueForPropertyPath => new(Store);
    internal KeyedValues<RelativeSource> ValueForRelativeSource => new(Store);
    internal KeyedValues<CollectionViewSource> ValueForCollectionViewSource => new(Store);
    internal KeyedValues<ListCollectionView> ValueForListCollectionView => new(Store);
    internal KeyedValues<DependencyObjectCollection> ValueForDependencyObjectCollection => new(Store);
    internal KeyedValues<System.Collections.ObjectModel.Collection<ISearchable>> ValueForSearchableCollection => new(Store);
    internal KeyedValues<RibbonItem> ValueForRibbonItem => new(Store);
    internal KeyedValues<RibbonItemCollection> ValueForRibbonItemCollection => new(Store);
    internal KeyedValues<RibbonCommandItem> ValueForRibbonCommandItem => new(Store);
    internal KeyedValues<RibbonCommandItemCollection> ValueForRibbonCommandItemCollection => new(Store);
    internal KeyedValues<RibbonImageSource> ValueForRibbonImageSource => new(Store);
    internal KeyedValues<RibbonItemSize> ValueForRibbonItemSize => new(Store);
    internal KeyedValues<RibbonResizeStyles> ValueForRibbonResizeStyles => new(Store);
    internal KeyedValues<RibbonAutoHideMode> ValueForRibbonAutoHideMode => new(Store);
    internal KeyedValues<RibbonPanelAnimationMode> ValueForRibbonPanelAnimationMode => new(Store);
    internal KeyedValues<RibbonPanelSource> ValueForRibbonPanelSource => new(Store);
    internal KeyedValues<RibbonPanelDraggableCollection> ValueForRibbonPanelDraggableCollection => new(Store);
    internal KeyedValues<RibbonPanelFrame> ValueForRibbonPanelFrame => new(Store);
    internal KeyedValues<RibbonControl> ValueForRibbonControl => new(Store);
    internal KeyedValues<RibbonTab> ValueForRibbonTab => new(Store);
    internal KeyedValues<KeyTipLevel> ValueForKeyTipLevel => new(Store);
    internal KeyedValues<MenuContent> ValueForMenuContent => new(Store);
    internal KeyedValues<MenuWindow> ValueForMenuWindow => new(Store);
    internal KeyedValues<MouseProcHook> ValueForMouseProcHook => new(Store);
    internal KeyedValues<CallWindowProcHook> ValueForCallWindowProcHook => new(Store);
    internal KeyedValues<PreviewToolTip> ValueForPreviewToolTip => new(Store);
    internal KeyedValues<DocumentListType> ValueForDocumentListType => new(Store);
    internal KeyedValues<DocumentView> ValueForDocumentView => new(Store);
    internal KeyedValues<DocumentGroupBy> ValueForDocumentGroupBy => new(Store);
    internal KeyedValues<DocumentGroupByItems> ValueForDocumentGroupByItems => new(Store);
    internal KeyedValues<DocumentItemToolTipAttributes> ValueForDocumentItemToolTipAttributes => new(Store);
  }

  /// <summary>Base of RibbonPanel and RibbonPanelSource.</summary>
  public abstract class PanelDataMgd : DataMgd { }

  /// <summary>Base of ApplicationMenu and KeyTipManager.</summary>
  public abstract class RibbonDataMgd : DataMgd { }

  /// <summary>Base of the markup extensions that keep their values in a store.</summary>
  public abstract class MarkupExDataMgd : MarkupExtension
  {
    private readonly Dictionary<string, object> mStore = new Dictionary<string, object>();
    internal KeyedValues<object> ValueForObject => new(mStore);
    internal KeyedValues<PropertyPath> ValueForPropertyPath => new(mStore);
    internal KeyedValues<RelativeSource> ValueForRelativeSource => new(mStore);
  }
}
