using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using System.Windows.Controls;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents a group of two-state, visually related buttons.
    /// </summary>
    /// <remarks>
    /// <para>A radio button group has a Current item that represents its current setting.
    /// Not all items in the group need to be checked (if the status of the group is known).
    /// That is, the radio buttons are a separate item that can be in an indeterminate state,
    /// unlike the real radio buttons of WPF and WinForms, which only have two states.</para>
    /// <para>In general, radio buttons should be reserved for settings with multiple options,
    /// where only one option is permitted at a time. For example, radio buttons represent
    /// mutually exclusive data paste formats, whether data is pasted with formatting, without
    /// formatting, or transposed.</para>
    /// </remarks>
    [PublicApi]
    public class RibbonRadioButtonGroup : RibbonListButton
    {
        /// <summary>
        /// This is a plain field outside the value store, which is why CopyFrom copies it
        /// separately. CheckCurrentItem leaves it false after every call.
        /// </summary>
        private bool mNotNeedCurrent;

        #region Public properties

        [PublicApi]
        public override RibbonSupportedSubPanelStyle SupportedSubPanel
        {
            get
            {
                // Row panels are always supported; flow panels only with a standard-size layout.
                // Example: not collapsed, Size Standard, MaxRow 1 and ShowText false gives
                // RibbonRowPanel | RibbonFlowPanel, while the same with MaxRow 3 gives
                // RibbonRowPanel alone.
                RibbonSupportedSubPanelStyle newSupportedSubPanel = RibbonSupportedSubPanelStyle.RibbonRowPanel;

                if (IsCollapsed)
                {
                    if (CollapsedSize == RibbonItemSize.Standard)
                        newSupportedSubPanel |= RibbonSupportedSubPanelStyle.RibbonFlowPanel;
                }
                else
                {
                    if (Size == RibbonItemSize.Standard)
                    {
                        if (MaxRow == 1)
                        {
                            // With text shown, only horizontal orientation qualifies for a flow
                            // panel.
                            if (!ShowText || Orientation == Orientation.Horizontal)
                                newSupportedSubPanel |= RibbonSupportedSubPanelStyle.RibbonFlowPanel;
                        }
                    }
                }

                return newSupportedSubPanel;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of rows in the radio button group.
        /// </summary>
        [DefaultValue(3)]
        [PublicApi]
        public int MaxRow
        {
            get { return ValueForInt32["RBGroup_mMaxRow"]; }
            set
            {
                if (ValueForInt32["RBGroup_mMaxRow"] == value)
                    return;

                ValueForInt32["RBGroup_mMaxRow"] = value;
                NotifyPropertyChanged("MaxRow");
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of columns in the radio button group.
        /// </summary>
        [DefaultValue(10000)]
        [PublicApi]
        public int MaxColumn
        {
            get { return ValueForInt32["RBGroup_mMaxColumn"]; }
            set
            {
                if (ValueForInt32["RBGroup_mMaxColumn"] == value)
                    return;

                ValueForInt32["RBGroup_mMaxColumn"] = value;
                NotifyPropertyChanged("MaxColumn");
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the radio button group
        /// when it is in a drop-down menu state.
        /// </summary>
        /// <remarks>
        /// The ExpandOrientation property does not apply when the radio
        /// button group state conforms to the width of the ribbon panel, that is,
        /// it is not in a drop-down menu state. For example, if the current
        /// radio button is in the drop-down menu state due to space
        /// limitations, then use the ExpandOrientation property
        /// to determine whether the list is rendered vertically or horizontally
        /// when the user selects the list's drop-down arrow.
        /// </remarks>
        [DefaultValue(Orientation.Horizontal)]
        [PublicApi]
        public Orientation ExpandOrientation
        {
            get
            {
                return ValueForOrientation["RBGroup_mExpandOrientation"];
            }
            set
            {
                if (ValueForOrientation["RBGroup_mExpandOrientation"] == value)
                    return;

                ValueForOrientation["RBGroup_mExpandOrientation"] = value;
                NotifyPropertyChanged("ExpandOrientation");
            }
        }

        /// <summary>
        /// Gets or sets the size of the radio button group when it is collapsed (container width
        /// wider than ribbon panel), if applicable. By default, if IsCollapsed is true and CanCollapse
        /// is true, the radio button group renders itself with its items stacked vertically.
        /// </summary>
        [DefaultValue(RibbonItemSize.Standard)]
        [PublicApi]
        public RibbonItemSize CollapsedSize
        {
            get
            {
                return ValueForRibbonItemSize["RBGroup_mCollapsedSize"];
            }
            set
            {
                if (ValueForRibbonItemSize["RBGroup_mCollapsedSize"] == value)
                    return;

                ValueForRibbonItemSize["RBGroup_mCollapsedSize"] = value;
                NotifyPropertyChanged("CollapsedSize");
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the contents of the radio button group be presented in
        /// a collapsed state.
        /// </summary>
        /// <remarks>
        /// By default, if IsCollapsed is true and CanCollapse is true, the radio button group
        /// renders itself with its items stacked vertically. For information on how to customize
        /// the look of the radio button group when it's collapsed, see CollapsedSize.
        /// </remarks>
        [DefaultValue(false)]
        [PublicApi]
        public bool IsCollapsed
        {
            get
            {
                return ValueForBoolean["RBGroup_mbIsCollapsed"];
            }
            set
            {
                if (ValueForBoolean["RBGroup_mbIsCollapsed"] == value)
                    return;

                ValueForBoolean["RBGroup_mbIsCollapsed"] = value;
                NotifyPropertyChanged("IsCollapsed");
            }
        }

        /// <summary>
        /// Gets or sets whether the radio button group can collapse to a drop-down button.
        /// </summary>
        [DefaultValue(true)]
        [PublicApi]
        public bool CanCollapse
        {
            get
            {
                return ValueForBoolean["RBGroup_mbCanCollapse"];
            }
            set
            {
                if (ValueForBoolean["RBGroup_mbCanCollapse"] == value)
                    return;

                ValueForBoolean["RBGroup_mbCanCollapse"] = value;
                NotifyPropertyChanged("CanCollapse");
            }
        }

        #endregion

        #region Public and internal methods
        /// <summary>
        /// Creates an instance of the RibbonRadioButtonGroup class.
        /// </summary>
        public RibbonRadioButtonGroup()
        {
            ListButtonStyle = RibbonListButtonStyle.RadioButtonGroup;
            IsSynchronizedWithCurrentItem = true;
            IsSplit = false;
            Width = double.NaN;
            AllowInToolBar = true;
            SupportedHostControls = RibbonItemHostControls.ToolBar;

            // Every added item goes through validation. Toggle buttons also get the check-state
            // handler that keeps a single button checked.
            this.Items.CollectionChanged += Items_CollectionChanged;

            // These values must match the DefaultValue attributes on MaxRow, MaxColumn and
            // CanCollapse.
            ValueForInt32["RBGroup_mMaxRow"] = 3;
            ValueForInt32["RBGroup_mMaxColumn"] = 10000;
            ValueForBoolean["RBGroup_mbCanCollapse"] = true;
        }

        /// <summary>
        /// Returns or sets the NotNeedCurrent. Code to be used to control the need to set Current.
        /// </summary>
        public bool NotNeedCurrent
        {
            get { return mNotNeedCurrent; }
            set { mNotNeedCurrent = value; }
        }

        /// <summary>
        /// Called when the Ribbon UI control has been initialized.
        /// </summary>
        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);

            // Order matters. Children first take the group's display settings, then a checked
            // button, if any, becomes Current, and only then does Current fall back to the first
            // item.
            ApplyInheritedProperties();
            ValidateCheckStates();
            if (Current == null && Items.Count > 0)
            {
                // The initialized flag is still false, so OnCurrentChanged returns early and
                // Items[0] becomes Current without being checked. That item may also be a
                // separator.
                Current = Items[0];
            }
            else if (Current != null)
            {
                // This covers a Current set before initialization: if it is a toggle button, it is
                // now checked.
                CheckCurrentItem();
            }
            // The flag is set last, so Current changes made during initialization skip
            // OnCurrentChanged.
            ValueForBoolean["RBGroup_mbRadioButtonInitialized"] = true;
        }

        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets carry no NewItems and return here.
            if (e.NewItems == null)
                return;

            foreach (RibbonItem item in e.NewItems)
            {
                Type itemType = item.GetType();
                // The toggle-button test is an exact type match, so subclasses of
                // RibbonToggleButton are rejected, while any RibbonSeparator subclass is accepted.
                if (itemType != typeof(RibbonToggleButton) &&
                    !(item is RibbonSeparator))
                {
                    throw new InvalidOperationException("Attempting to add invalid object in RibbonRadioButtonGroup.Items collection. Valid objects are RibbonToggleButton and RibbonSeparator.");
                }
                else
                {
                    RibbonToggleButton toggleButton = item as RibbonToggleButton;
                    if (toggleButton != null)
                        toggleButton.CheckStateChanged += ToggleButton_CheckStateChanged;
                }
            }
            // Group locations are recomputed after each batch of additions.
            RibbonItem.UpdateGroupLocation(Items);
        }

        private void ValidateCheckStates()
        {
            foreach (RibbonItem item in Items)
            {
                RibbonToggleButton checkedButton = item as RibbonToggleButton;
                // Only the first checked button is considered; EnsureOneCheckedItem then unchecks
                // the rest and makes it Current.
                if (checkedButton != null && checkedButton.IsChecked)
                {
                    // if an item is checked, then first ensure that there is only one
                    // checked item, then make sure the current item is the checked one
                    EnsureOneCheckedItem(checkedButton);
                    return;
                }
            }
        }

        /// <summary>
        /// Called when the Current property is changed to a new value.
        /// </summary>
        /// <remarks>
        /// We use OnCurrentChanged rather than CheckCurrentItem as we are not trying to
        /// update Current but vice versa
        /// </remarks>
        protected override void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
            // Until OnInitialized finishes, neither the base handler nor CheckCurrentItem runs.
            if (!ValueForBoolean["RBGroup_mbRadioButtonInitialized"])
                return;

            base.OnCurrentChanged(args);
            CheckCurrentItem();
        }

        private void CheckCurrentItem()
        {
            // NotNeedCurrent skips one forced check. Every early exit consumes it, including when
            // Current is null or not in Items, so a single call always clears it.
            if (Current == null || Items.IndexOf(Current) < 0 || NotNeedCurrent)
            {
                NotNeedCurrent = false;
                return;
            }

            // when the current item is a toggle button, it is forced to be checked
            RibbonToggleButton checkedButton = Current as RibbonToggleButton;
            // Checking raises CheckStateChanged, whose handler unchecks the other buttons.
            if (checkedButton != null && !checkedButton.IsChecked)
                checkedButton.IsChecked = true;
        }

        /// <summary>
        /// Called when the CheckState of a checked button changes.
        /// </summary>
        private void ToggleButton_CheckStateChanged(object sender, EventArgs e)
        {
            RibbonToggleButton checkedButton = sender as RibbonToggleButton;
            if (checkedButton != null)
                EnsureOneCheckedItem(checkedButton);
        }

        /// <summary>
        /// When a checked button's CheckState has changed, ensure that one and only one
        /// other checked button is checked.
        /// </summary>
        private void EnsureOneCheckedItem(RibbonToggleButton toggleButton)
        {
            // if binding is doing the work, don't want to handle state change event
            if (RibbonCommandItemBindings.HasIsCheckedBinding(toggleButton))
                return;

            // Re-entry guard: the unchecking loop below raises CheckStateChanged for every button
            // it touches. Without this guard, each of those events would try to check another
            // button.
            if (ValueForBoolean["RBGroup_mbIgnoreCheckStateChanged"])
                return;

            // this code is in response to the toggleButton's check status change
            if (!toggleButton.IsChecked)
            {
                // prevent all the checked buttons from being unchecked
                RibbonItem newCheckedItem =
                    ValueForRibbonItem["RBGroup_mLastCurrent"] != null &&
                    ValueForRibbonItem["RBGroup_mLastCurrent"].IsVisible &&
                    ValueForRibbonItem["RBGroup_mLastCurrent"].IsEnabled ? ValueForRibbonItem["RBGroup_mLastCurrent"] : null;

                // When the previous Current cannot be used, the first visible, enabled item other
                // than this button is taken. A group of fewer than two items has no such item.
                if (newCheckedItem == null && Items.Count >= 2)
                {
                    // try to find another check button in the list that is not our current item
                    foreach (RibbonItem item in Items)
                    {
                        if (toggleButton != item && item != null && item.IsEnabled && item.IsVisible)
                        {
                            newCheckedItem = item;
                            break;
                        }
                    }
                }

                // If the chosen item is a separator, the cast yields null and no button is
                // re-checked.
                RibbonToggleButton newCheckedButton = newCheckedItem as RibbonToggleButton;
                if (newCheckedButton != null)
                    newCheckedButton.IsChecked = true;
            }
            else
            {
                // an item is being checked, so make all the other items uncheck
                ValueForBoolean["RBGroup_mbIgnoreCheckStateChanged"] = true;
                // This loop runs with the guard set, so each uncheck it causes returns early.
                foreach (RibbonItem item in Items)
                {
                    RibbonToggleButton currentButton = item as RibbonToggleButton;
                    if (currentButton != null && toggleButton != currentButton)
                        currentButton.IsChecked = false;
                }
                // Records the previous Current as the fallback for when this button is later
                // unchecked. Re-checking the current button leaves the old fallback in place.
                if (Current != toggleButton)
                {
                    ValueForRibbonItem["RBGroup_mLastCurrent"] = Current;
                }
                // OnCurrentChanged then calls CheckCurrentItem, which finds this button already
                // checked.
                Current = toggleButton;
                ValueForBoolean["RBGroup_mbIgnoreCheckStateChanged"] = false;
            }

        }

        /// <summary>
        /// Sets the ShowText, ShowImage, and Size properties on the children items
        /// equal to the values specified in this object.
        /// </summary>
        private void ApplyInheritedProperties()
        {
            if (Items != null)
            {
                foreach (RibbonItem item in Items)
                    this.ApplyInheritedProperties(item);
            }
        }

        private void ApplyInheritedProperties(RibbonItem item)
        {
            item.ShowText = ShowText;
            item.ShowImage = ShowImage;
            // Vertical expansion forces Standard size on every child, whatever the group's Size
            // is.
            item.Size = ExpandOrientation == Orientation.Vertical ? RibbonItemSize.Standard : Size;
            RibbonButton ribbonButton = item as RibbonButton;
            if (ribbonButton != null)
                ribbonButton.Orientation = Orientation;
        }

        /// <summary>
        /// Copies attributes from the specified instance to this instance.
        /// </summary>
        /// <param name="source">The source to copy attributes from.</param>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonRadioButtonGroup sourceRadio = source as RibbonRadioButtonGroup;
            if (sourceRadio != null)
            {
                // NotNeedCurrent lives in a private field that base.CopyFrom cannot reach, so it
                // is copied here.
                NotNeedCurrent = sourceRadio.NotNeedCurrent;
            }
        }
        #endregion
    }
}
