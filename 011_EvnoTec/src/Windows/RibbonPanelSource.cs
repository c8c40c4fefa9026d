using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Markup;
using EvnoTec.Private.Windows;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents ribbon panel source
    /// </summary>
    [ContentProperty("Items")]
    [PublicApi]
    public class RibbonPanelSource : PanelDataMgd, ICloneable, IRibbonContentUid, IRibbonAutomation, INotifyPropertyChanged
    {
        #region Public properties

        /// <summary>
        ///Identifier for the Id property.
        /// </summary>
        [PublicApi]
        public static readonly string IdPropertyName
            = "Id";

        /// <summary>
        ///Gets or sets the identifier of this PanelSource.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public string Id
        {
            get
            {
                return Str["PanelSource_msId"];
            }
            set
            {
                // Equal values return early, so bound views get no PropertyChanged for an
                // assignment that changes nothing.
                if (Str["PanelSource_msId"] == value)
                    return;

                Str["PanelSource_msId"] = value;
                NotifyPropertyChanged(IdPropertyName);
                // AutomationName reads Id only while ForceAutomationIdAsAutomationName is set, so
                // only then can an Id change alter it.
                if (ComponentManager.ForceAutomationIdAsAutomationName)
                    NotifyPropertyChanged(AutomationNameName);
            }
        }

        /// <summary>
        /// Identifier for the automation name.
        /// </summary>
        public static readonly string AutomationNameName = "AutomationName";
        /// <summary>
        /// Gets the name that will be used when generating the element's name in UI Automation.
        /// </summary>
        /// <remarks>
        /// The automation name is the Title property if ComponentManager.ForceAutomationIdAsAutomationName
        /// is false or the Id property otherwise.
        /// </remarks>
        [DefaultValue(null)]
        public string AutomationName
        {
            get
            {
                // The flag is read on every call, so changing it later switches the source without
                // any PropertyChanged for AutomationName.
                if (!ComponentManager.ForceAutomationIdAsAutomationName)
                    return Title;
                else
                    return Str["PanelSource_msId"];
            }
        }

        /// <summary>
        /// Gets or sets a unique ID that can be used for custom integration with the RibbonPanelSource.
        /// </summary>
        public string UID
        {
            get
            {
                return Str["PanelSource_msUid"];
            }
            set
            {
                // Unlike the other setters, this one neither compares with the old value nor
                // raises PropertyChanged, so bindings to UID do not update.
                Str["PanelSource_msUid"] = value;
            }
        }

        /// <summary>
        /// Identifier for the Title property.
        /// </summary>
        [PublicApi]
        public static readonly string TitlePropertyName = "Title";

        /// <summary>
        /// Gets or sets the title of the panel.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public string Title
        {
            get
            {
                return Str["PanelSource_msTitle"];
            }
            set
            {
                if (Str["PanelSource_msTitle"] == value)
                    return;

                Str["PanelSource_msTitle"] = value;
                NotifyPropertyChanged(TitlePropertyName);
                // This mirrors the Id setter: Title feeds AutomationName only while the flag is
                // off.
                if (!ComponentManager.ForceAutomationIdAsAutomationName)
                    NotifyPropertyChanged(AutomationNameName);
            }
        }

        /// <summary>
        /// Identifier for the Name property.
        /// </summary>
        [PublicApi]
        public static readonly string NamePropertyName = "Name";

        /// <summary>
        /// Gets or sets the name of this panel.
        /// </summary>
        /// <remarks>
        /// The name of the panel does not appear in the Panels Chooser. To customize this value, use the Title property.
        /// </remarks>
        [DefaultValue(null)]
        [PublicApi]
        public string Name
        {
            get
            {
                return Str["PanelSource_msName"];
            }
            set
            {
                if (Str["PanelSource_msName"] == value)
                    return;

                Str["PanelSource_msName"] = value;
                NotifyPropertyChanged(NamePropertyName);
            }
        }

        /// <summary>
        /// Identifier for the Description property.
        /// </summary>
        [PublicApi]
        public static readonly string DescriptionPropertyName = "Description";

        /// <summary>
        /// Gets or sets the description of the panel.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public string Description
        {
            get
            {
                return Str["PanelSource_msDescription"];
            }
            set
            {
                if (Str["PanelSource_msDescription"] == value)
                    return;

                Str["PanelSource_msDescription"] = value;
                NotifyPropertyChanged(DescriptionPropertyName);
            }
        }

        /// <summary>
        /// Identifier for the Tag property.
        /// </summary>
        [PublicApi]
        public static readonly string TagPropertyName = "Tag";

        /// <summary>
        /// Gets or sets the attached data.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public object Tag
        {
            get
            {
                return ValueForObject["PanelSource_mTag"];
            }
            set
            {
                // The operands are typed object, so this is reference equality. An equal but
                // separately boxed value still counts as a change and notifies.
                if (ValueForObject["PanelSource_mTag"] == value)
                    return;

                ValueForObject["PanelSource_mTag"] = value;
                NotifyPropertyChanged(TagPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the panel Advertisement button.
        /// </summary>
        [DefaultValue(false)]
        public bool IsPersonalVipVisible
        {
            get
            {
                return ValueForBoolean["PanelSource_mbIsPersonalVipVisible"];
            }
            set
            {
                if (ValueForBoolean["PanelSource_mbIsPersonalVipVisible"] == value)
                    return;

                ValueForBoolean["PanelSource_mbIsPersonalVipVisible"] = value;
                NotifyPropertyChanged(IsPersonalVipVisibleName);
            }
        }

        /// <summary>
        /// Identifier for the DialogLauncher property.
        /// </summary>
        [PublicApi]
        public static readonly string DialogLauncherPropertyName = "DialogLauncher";

        /// <summary>
        /// Gets or sets the dialog launcher.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public RibbonCommandItem DialogLauncher
        {
            get
            {
                return ValueForRibbonCommandItem["PanelSource_mDialogLauncher"];
            }
            set
            {
                if (ValueForRibbonCommandItem["PanelSource_mDialogLauncher"] == value)
                    return;

                ValueForRibbonCommandItem["PanelSource_mDialogLauncher"] = value;
                NotifyPropertyChanged(DialogLauncherPropertyName);
            }
        }

        /// <summary>
        /// Gets a collection of items.
        /// </summary>
        [PublicApi]
        public RibbonItemCollection Items
        {
            get
            {
                return ValueForRibbonItemCollection["PanelSource_mItems"];
            }
        }

        /// <summary>
        /// Identifier for the KeyTip property.
        /// </summary>
        [PublicApi]
        public static readonly string KeyTipPropertyName = "KeyTip";

        /// <summary>
        /// Gets or sets the key tip for the ribbon panel.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public string KeyTip
        {
            get
            {
                return Str["PanelSource_msKeyTip"];
            }
            set
            {
                // Null is ignored, so the key tip cannot be cleared by assigning null. Longer
                // values are cut to three characters; for example "ABCDE" is stored as "ABC".
                if (value == null || Str["PanelSource_msKeyTip"] == value)
                    return;

                Str["PanelSource_msKeyTip"] = value.Length <= 3 ? value : value.Substring(0, 3);
                NotifyPropertyChanged(KeyTipPropertyName);
            }
        }

        /// <summary>
        /// Identifier for the IsSlideOutPanelVisible property.
        /// </summary>
        public static readonly string IsSlideOutPanelVisiblePropertyName =
            "IsSlideOutPanelVisible";

        /// <summary>
        /// Gets or sets whether the slide out panel is visible to the user.
        /// </summary>
        [DefaultValue(true)]
        public bool IsSlideOutPanelVisible
        {
            get
            {
                return ValueForBoolean["PanelSource_mbIsSlideOutPanelVisible"];
            }
            set
            {
                if (ValueForBoolean["PanelSource_mbIsSlideOutPanelVisible"] == value)
                    return;

                ValueForBoolean["PanelSource_mbIsSlideOutPanelVisible"] = value;
                NotifyPropertyChanged(IsSlideOutPanelVisiblePropertyName);
                // HasSlideOutPanelRows depends on visibility, so its change is raised too.
                NotifyPropertyChanged("HasSlideOutPanelRows");
            }
        }

        /// <summary>
        /// Gets whether the slide out panel contains any items and is visible.
        /// </summary>
        public bool HasSlideOutPanelRows
        {
            // This reads the stored collection directly rather than SlideOutPanelItems, so it
            // never starts a pending rebuild. RebuildCollections raises a change for this property
            // once it runs.
            get { return ValueForRibbonItemCollection["PanelSource_mSlideOutPanelItems"].Count > 0 && IsSlideOutPanelVisible; }
        }

        /// <summary>
        /// The derived collections are built lazily. The first read of any of them runs
        /// RebuildCollections while the flag set by the constructor is still true.
        /// </summary>
        private RibbonItemCollection AllItems
        {
            get
            {
                if (ValueForBoolean["PanelSource_mbRebuildCollections"])
                    RebuildCollections();

                return ValueForRibbonItemCollection["PanelSource_mAllItems"];
            }
        }

        private RibbonItemCollection MainPanelItems
        {
            get
            {
                if (ValueForBoolean["PanelSource_mbRebuildCollections"])
                    RebuildCollections();

                return ValueForRibbonItemCollection["PanelSource_mMainPanelItems"];
            }
        }

        private RibbonItemCollection SlideOutPanelItems
        {
            get
            {
                if (ValueForBoolean["PanelSource_mbRebuildCollections"])
                    RebuildCollections();

                return ValueForRibbonItemCollection["PanelSource_mSlideOutPanelItems"];
            }
        }

        /// <summary>
        /// Gets an ICollectionView to the ribbon panel object items.
        /// </summary>
        public ICollectionView ItemsView
        {
            get
            {
                // The view source is created once, and reading AllItems here runs a pending first
                // rebuild. RebuildCollections clears and refills the same collection instance, so
                // the view stays attached to it.
                if (ValueForCollectionViewSource["PanelSource_mItemsView"] == null)
                    ValueForCollectionViewSource["PanelSource_mItemsView"]
                        = new CollectionViewSource { Source = AllItems };

                return ValueForCollectionViewSource["PanelSource_mItemsView"].View;
            }
        }

        /// <summary>
        /// Gets an ICollectionView to the MainPanel items.
        /// </summary>
        public ICollectionView MainPanelItemsView
        {
            get
            {
                if (ValueForCollectionViewSource["PanelSource_mMainPanelItemsView"] == null)
                    ValueForCollectionViewSource["PanelSource_mMainPanelItemsView"] =
                        new CollectionViewSource { Source = MainPanelItems };

                return ValueForCollectionViewSource["PanelSource_mMainPanelItemsView"].View;
            }
        }

        /// <summary>
        /// Gets an ICollectionView to the SlideOutPanel items.
        /// </summary>
        public ICollectionView SlideOutPanelItemsView
        {
            get
            {
                if (ValueForCollectionViewSource["PanelSource_mSlideOutPanelItemsView"] == null)
                    ValueForCollectionViewSource["PanelSource_mSlideOutPanelItemsView"] =
                        new CollectionViewSource { Source = SlideOutPanelItems };

                return ValueForCollectionViewSource["PanelSource_mSlideOutPanelItemsView"].View;
            }
        }

        /// <summary>
        /// Gets an enumerator to all items recursively.
        /// </summary>
        internal RibbonItemEnumerator ItemsRecursive
        {
            get
            {
                return GetItemEnumerator();
            }
        }

        #endregion

        #region Public and internal methods

        /// <summary>
        /// Creates an instance of the RibbonPanelSource class.
        /// </summary>
        [PublicApi]
        public RibbonPanelSource()
        {
            // This subscription lets row panels added to Items be hooked, and lets later changes
            // rebuild the derived collections.
            ValueForRibbonItemCollection["PanelSource_mItems"] = new RibbonItemCollection();
            ValueForRibbonItemCollection["PanelSource_mItems"].CollectionChanged
                += Items_CollectionChanged;

            ValueForRibbonItemCollection["PanelSource_mAllItems"] = new RibbonItemCollection();
            ValueForRibbonItemCollection["PanelSource_mMainPanelItems"] = new RibbonItemCollection();
            ValueForRibbonItemCollection["PanelSource_mSlideOutPanelItems"] = new RibbonItemCollection();

            // This stays true until the first rebuild. While it is set, collection changes skip
            // rebuilding, because the lazy getters will build everything on first read.
            ValueForBoolean["PanelSource_mbRebuildCollections"] = true;

            // This matches DefaultValue(true) on IsSlideOutPanelVisible.
            ValueForBoolean["PanelSource_mbIsSlideOutPanelVisible"] = true;
        }

        /// <summary>
        /// Gets an enumerator for all the ribbon items in the panel.
        /// </summary>
        /// <returns>An enumerator to all the ribbon items in the panel.</returns>
        public RibbonItemEnumerator GetItemEnumerator()
        {
            return new RibbonItemEnumerator(Items);
        }

        internal RibbonItemEnumerator GetItemEnumerator(RibbonItemEnumeratorOption nEnumOption)
        {
            return new RibbonItemEnumerator(Items, nEnumOption);
        }

        /// <summary>
        /// Finds the ribbon item with the specified id.
        /// </summary>
        /// <param name="id">The id to match.</param>
        /// <returns>The ribbon item with the specified id; null if it could not be found.</returns>
        [PublicApi]
        public RibbonItem FindItem(string id)
        {
            return FindItem(id, false);
        }

        /// <summary>
        /// Finds the ribbon item with the specified id.
        /// </summary>
        /// <param name="id">The id to match.</param>
        /// <param name="searchSubItems">True to perform a case-sensitive search of all subitems, false to not.</param>
        /// <returns>The ribbon item with the specified id; null if it could not be found.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="id"/> is null.</exception>
        [PublicApi]
        public RibbonItem FindItem(string id, bool searchSubItems)
        {
            // A null id throws here, whereas RibbonPanelSourceCollection.Find returns null for a
            // null or empty id.
            if (id == null)
                throw new ArgumentNullException("id");

            foreach (RibbonItem item in ItemsRecursive)
            {
                // The comparison is ordinal, so matching is case-sensitive and
                // culture-independent. The first item in enumeration order wins.
                if (string.CompareOrdinal(item.Id, id) == 0)
                    return item;

                // Each item's children are searched before moving on to the next item, so a nested
                // match can win over a later top-level match.
                if (searchSubItems)
                {
                    IEnumerable nestedChildren = item.Children;
                    if (nestedChildren != null)
                    {
                        RibbonItem nestedChild = RibbonUtil.FindItem(id, nestedChildren, true);
                        if (nestedChild != null)
                            return nestedChild;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Determines if the specified ribbon item belongs to this panel.
        /// </summary>
        /// <param name="item">The ribbon item to search for.</param>
        /// <returns>True if it exists, false if it does not.</returns>
        internal bool Exists(RibbonItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            foreach (RibbonItem elem in ItemsRecursive)
            {
                // This checks reference identity; an equal but distinct item does not count.
                if (item == elem)
                    return true;
            }

            return false;
        }

        object ICloneable.Clone()
        {
            // Creating the runtime type keeps subclasses such as RibbonPanelSpacer as their own
            // type. That type needs a public parameterless constructor.
            RibbonPanelSource clone = (RibbonPanelSource)Activator.CreateInstance(GetType());
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// Creates a copy of the RibbonPanelSource and of its child items.
        /// </summary>
        [PublicApi]
        public new RibbonPanelSource Clone()
        {
            // This hides any inherited Clone and returns a typed result; both routes go through
            // ICloneable.Clone.
            return (RibbonPanelSource)((ICloneable)this).Clone();
        }

        /// <summary>
        /// Copies attributes from the specified instance to this panel.
        /// </summary>
        /// <param name="source">The source to copy attributes from.</param>
        [PublicApi]
        public void CopyFrom(RibbonPanelSource source)
        {
            // specifically don't copy the ID.
            this.Id = null;

            this.Title = source.Title;
            this.Name = source.Name;
            this.DialogLauncher = source.DialogLauncher;
            // KeyTip ignores null, so when the source has no key tip this panel keeps its previous
            // one.
            this.KeyTip = source.KeyTip;
            this.IsPersonalVipVisible = source.IsPersonalVipVisible;

            // Clearing raises CollectionChanged, which is how Items_CollectionChanged unhooks row
            // panels among the old items before the clones are added.
            this.Items.Clear();
            foreach (RibbonItem item in source.Items)
            {
                ICloneable cloneableItem = item as ICloneable;
                // Items that do not implement ICloneable are left out of the copy without notice.
                if (cloneableItem != null)
                    this.Items.Add((RibbonItem)cloneableItem.Clone());
            }
        }

        /// <summary>
        /// Returns true if the any item includes a reference to an HWND or WinForm.
        /// </summary>
        internal bool HasHwndOrWinFormItem()
        {
            foreach (RibbonItem item in ItemsRecursive)
            {
                if (item is RibbonHwnd || item is RibbonForm)
                    return true;
            }

            return false;
        }

        internal void UpdateGroupLocation()
        {
            RibbonItem.UpdateGroupLocation(Items);
        }

        internal void RaiseHostEvent(HostEventArgs e, RibbonPanel panel)
        {
            // The panel argument is not used; only this source and its items receive the event.
            RibbonUtil.UnreferencedParameter(panel);

            // Subscribers to HostEvent see the event before any item. If one handles it and
            // StopIfHandled is set, no item is reached.
            if (HostEvent != null)
            {
                HostEvent(this, e);
                if (e.StopIfHandled && e.Handled)
                    return;
            }

            RibbonItemEnumerator items = null;

            switch (e.Target)
            {
                // Only the Visible target narrows enumeration to the MainPanelItems option; every
                // other target uses None.
                case RibbonHostEventTargets.Visible:
                    items = GetItemEnumerator(RibbonItemEnumeratorOption.MainPanelItems);
                    break;

                default:
                    items = GetItemEnumerator(RibbonItemEnumeratorOption.None);
                    break;
            }

            foreach (RibbonItem item in items)
            {
                item.RaiseHostEvent(e);
                // When StopIfHandled is set, this stops at the first item that handles the event,
                // so later items never see it.
                if (e.StopIfHandled && e.Handled)
                    return;
            }
        }

        #endregion

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IList<RibbonItem> removedItems = e.OldItems as IList<RibbonItem>;

            // Must cast to the Private namespace RibbonNotifyCollectionChangedEventArgs to gain access
            // to the ResetItems property for Clear method events.
            RibbonNotifyCollectionChangedEventArgs ribbonCollectionChangedEventArgs = e as RibbonNotifyCollectionChangedEventArgs;
            // For a Clear, OldItems is null, so the cleared items come from ResetItems. Without
            // them, row panels removed by Clear would keep their handlers and keep triggering
            // rebuilds of this panel.
            if (removedItems == null && ribbonCollectionChangedEventArgs != null)
            {
                removedItems = ribbonCollectionChangedEventArgs.ResetItems as IList<RibbonItem>;
            }

            if (removedItems != null)
            {
                foreach (RibbonItem item in removedItems)
                {
                    RibbonRowPanel rowPanelItem = item as RibbonRowPanel;
                    if (rowPanelItem != null)
                    {
                        rowPanelItem.ItemsChanged -= RowPanelItems_CollectionChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (RibbonItem item in e.NewItems)
                {
                    RibbonRowPanel rowPanelItem = item as RibbonRowPanel;
                    if (rowPanelItem != null)
                    {
                        // Changes inside a row panel alter the flattened collections, so they
                        // trigger a rebuild too.
                        rowPanelItem.ItemsChanged += RowPanelItems_CollectionChanged;
                    }
                }
            }

            // While the first rebuild is still pending, nothing is built yet and the lazy getters
            // will pick up this change. After that, rebuild right away so bound views refresh.
            if (!ValueForBoolean["PanelSource_mbRebuildCollections"])
                RebuildCollectionsAndViews();
        }

        private void RowPanelItems_CollectionChanged(object sender, EventArgs e)
        {
            if (!ValueForBoolean["PanelSource_mbRebuildCollections"])
                RebuildCollectionsAndViews();
        }

        private void RebuildCollectionsAndViews()
        {
            RebuildCollections();
            // Only views that have been requested exist; the others are null and are skipped.
            ValueForCollectionViewSource["PanelSource_mItemsView"]?.View.Refresh();
            ValueForCollectionViewSource["PanelSource_mMainPanelItemsView"]?.View.Refresh();
            ValueForCollectionViewSource["PanelSource_mSlideOutPanelItemsView"]?.View.Refresh();
        }

        /// <summary>
        /// Flattens Items into AllItems, wrapping each non-empty row panel in RibbonSubPanelStart
        /// and RibbonSubPanelEnd markers one nested level deep. AllItems is then split at the first
        /// RibbonPanelBreak. Example: Items [A, Row{B, Row{C}}, Break, D] gives AllItems [A, Start,
        /// B, Start, C, End, End, Break, D], main [A, Start, B, Start, C, End, End] and slide-out
        /// [D]. All three collections are cleared and refilled, never replaced, because the views
        /// keep references to them.
        /// </summary>
        private void RebuildCollections()
        {
            ValueForRibbonItemCollection["PanelSource_mAllItems"].Clear();
            ValueForRibbonItemCollection["PanelSource_mMainPanelItems"].Clear();
            ValueForRibbonItemCollection["PanelSource_mSlideOutPanelItems"].Clear();

            foreach (RibbonItem item in Items)
            {
                RibbonRowPanel rowPanelItem = item as RibbonRowPanel;
                if (rowPanelItem != null)
                {
                    // An empty row panel adds nothing, not even its markers.
                    if (rowPanelItem.Items.Count > 0)
                    {
                        // add 'sub panel start' marker
                        ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(new RibbonSubPanelStart(rowPanelItem));
                        foreach (RibbonItem subPanelItem in rowPanelItem.Items)
                        {
                            RibbonRowPanel nestedRowPanelItem = subPanelItem as RibbonRowPanel;
                            if (nestedRowPanelItem != null)
                            {
                                // The same rule applies one level down. Row panels nested deeper
                                // are added as plain items, since nestedSubPanelItem is not
                                // inspected.
                                if (nestedRowPanelItem.Items.Count > 0)
                                {
                                    // add 'first (nested) sub panel start' marker
                                    ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(new RibbonSubPanelStart(nestedRowPanelItem));
                                    foreach (RibbonItem nestedSubPanelItem in nestedRowPanelItem.Items)
                                    {
                                        ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(nestedSubPanelItem);
                                    }
                                    // add 'first (nested) sub panel end' marker
                                    ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(new RibbonSubPanelEnd());
                                }
                            }
                            else
                            {
                                ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(subPanelItem);
                            }
                        }
                        // add 'sub panel end' marker
                        ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(new RibbonSubPanelEnd());
                    }
                }
                else
                {
                    ValueForRibbonItemCollection["PanelSource_mAllItems"].Add(item);
                }
            }

            RibbonItemCollection currentCollection = ValueForRibbonItemCollection["PanelSource_mMainPanelItems"];
            foreach (RibbonItem item in ValueForRibbonItemCollection["PanelSource_mAllItems"])
            {
                // Breaks go into neither collection. A break inside a row panel also switches
                // collections, leaving that panel's Start marker in the main items and its End
                // marker in the slide-out items. Later breaks change nothing but are still
                // dropped.
                if (item is RibbonPanelBreak)
                    currentCollection = ValueForRibbonItemCollection["PanelSource_mSlideOutPanelItems"];
                else
                    currentCollection.Add(item);
            }

            // The flag is cleared only after both passes, so later changes to Items rebuild
            // eagerly.
            ValueForBoolean["PanelSource_mbRebuildCollections"] = false;
            // The slide-out count may have changed.
            NotifyPropertyChanged("HasSlideOutPanelRows");
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Identifier for the IsPersonalVipVisible property.
        /// </summary>
        public static readonly string IsPersonalVipVisibleName = "IsPersonalVipVisible";

        #region Internal methods

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the affected property.</param>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// Occurs when a host event is raised for this panel.
        /// </summary>
        public event EventHandler<HostEventArgs> HostEvent;
    }
}
