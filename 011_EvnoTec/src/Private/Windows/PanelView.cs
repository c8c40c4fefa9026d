/*
 * Lays out the children of a ribbon panel in rows and shrinks or reflows them when horizontal
 * space runs short. MeasureItems walks the flat child list, closing a PanelRow at each row or
 * panel break marker and turning the range between matching sub-panel start and end markers into a
 * nested PanelView kept in an ItemElement, so ArrangeChildren, ComputeDesiredSize and the resize
 * methods recurse through the same tree. Resize, ResizeFoldPanelToDefaultSize and WrapItems each
 * try to reclaim a requested width, by narrowing items, hiding text, shrinking images, collapsing
 * items, restoring fold panels or moving trailing items to the next row, and return what they won.
 * Rows and RequiredSize are the state these methods share, and each resize method rewrites
 * RequiredSize. UndoResize reverses item changes, while IsSuspendRowGeneration, set by WrapItems,
 * keeps wrapped rows from being rebuilt by the next measure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using EvnoTec.Internal.Windows;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Encapsulate the logic for lay out the row of the panel and resize the item in the panel.
    /// </summary>
    internal class PanelView : Panel, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Used for a top-level panel: IsSubPanel stays false and RowPanel stays null, so the
        /// resize-style checks in Resize, WrapItems and ComputeMinResizedWidth are skipped and
        /// items are never arranged right to left.
        /// </summary>
        public PanelView()
        {
            this.Rows = new Collection<PanelRow>();
        }

        /// <summary>
        /// Raising the flag here makes the next MeasureOverride rebuild the rows even while row
        /// generation is suspended. MeasureOverride clears it again once the rows are rebuilt.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            this.IsVisualChildrenChanged = true;
        }

        /// <summary>
        /// Walks up from the element to the nearest PanelListView ancestor and marks it as needing
        /// an update after the resize. The value is written only while it is still null, so a true
        /// or false already set by someone else is kept. Resize and ResizeFoldPanelToDefaultSize
        /// call this only for a top-level panel that actually reclaimed width.
        /// </summary>
        protected void UpdatePanelListViewPending(FrameworkElement element)
        {
            if (element == null)
            {
                return ;
            }
            PanelListView panelListView = RibbonUtil.GetAncestor(element, typeof(PanelListView)) as PanelListView;
            if (panelListView != null)
            {
                if (panelListView.IsUpdateNecessaryAfterResize == null)
                {
                    panelListView.IsUpdateNecessaryAfterResize = true ;
                }
            }
        }

        /// <summary>
        /// Used for nested views built by CreateSubPanelView. The body does not assign Rows, so the
        /// field initializer of mRows is what gives a sub-panel its empty row list.
        /// </summary>
        protected PanelView(bool bIsSubPanel, RibbonRowPanel rowPanel)
        {
            this.IsSubPanel = bIsSubPanel;
            this.RowPanel = rowPanel;
        }

        /// <summary>
        /// Creates a sub-panel view for a row panel that is nested within the current panel..
        /// This method sets the orientation of the sub-panel appropriately.
        /// </summary>
        /// <param name="rowPanel">The row panel.</param>
        /// <returns>panel view</returns>
        private static PanelView CreateSubPanelView(RibbonRowPanel rowPanel)
        {
            // A null row panel yields no view, and MeasureItems only calls this for a non-null
            // one. The view type follows the runtime type of the row panel: a fold panel gets a
            // FoldPanelView, a flow panel gets a FlowPanelView, and anything else gets a plain
            // PanelView. Every view made here is flagged as a sub-panel.
            if (rowPanel == null)
            {
                return null;
            }
            RibbonFoldPanel foldPanel = rowPanel as RibbonFoldPanel;
            if (foldPanel != null)
            {
                return new FoldPanelView(true, foldPanel);
            }

            RibbonFlowPanel flowPanel = rowPanel as RibbonFlowPanel;
            if (flowPanel != null)
            {
                return new FlowPanelView(true, flowPanel);
            }

            return new PanelView(true, rowPanel);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Raised only by the RowMargin setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The initializer gives every instance, including those built by the protected
        /// constructor, a non-null row list before any measure runs.
        /// </summary>
        private Collection<PanelRow> mRows = new Collection<PanelRow>();
        /// <summary>
        /// Padding placed around each nested sub-panel inside a row. It is added to sub-panel
        /// widths and heights in MeasureItems, ArrangeChildren, Resize, WrapItems,
        /// ComputeDesiredSize and ComputeMinResizedWidth, and MeasureItems copies it to each
        /// sub-panel. AffectsMeasure makes a change to it trigger a new MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty RowPanelMarginProperty =
                DependencyProperty.Register(
                        "RowPanelMargin",
                        typeof(Thickness),
                        typeof(PanelView),
                        new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// While true, MeasureOverride keeps the existing rows and only recomputes the size, unless
        /// the visual children or the number of invisible items changed. WrapItems sets it on a
        /// top-level panel so wrapped rows survive the next measure; UndoResize clears it.
        /// </summary>
        internal bool IsSuspendRowGeneration { get; set; }

        public Thickness RowPanelMargin
        {
            get { return (Thickness)GetValue(RowPanelMarginProperty); }
            set { SetValue(RowPanelMarginProperty, value); }
        }

        /// <summary>
        /// A requested reduction at or below this value counts as nothing in Resize and WrapItems,
        /// and reclaimed width at or below it does not flag the PanelListView. Being static, a
        /// change affects every panel.
        /// </summary>
        internal static double MinReduceWidth { get; set; } = 0.000001d;

        /// <summary>
        /// Gets or sets the margin between rows
        /// </summary>
        public virtual Thickness RowMargin
        {
            get
            {
                return this.mRowMargin;
            }

            set
            {
                // PropertyChanged is raised only when the margin really changes; setting the same
                // value is silent.
                if (this.mRowMargin != value)
                {
                    this.mRowMargin = value;
                    this.NotifyPropertyChanged("RowMargin");
                }
            }
        }

        /// <summary>
        /// Number of children whose RibbonItem had IsVisible false at the last MeasureOverride. A
        /// different count on the next measure forces the rows to be regenerated even when row
        /// generation is suspended.
        /// </summary>
        internal int LastInvisibleItemCount { get; set; }

        private Thickness mRowMargin;

        /// <summary>
        /// The row panel model a sub-panel view was built for; null for the top-level panel. It
        /// supplies the resize style, right-to-left arrangement, enabled state, priority and top
        /// justification read by this class.
        /// </summary>
        internal RibbonRowPanel RowPanel { get; set; }
        internal bool IsVisualChildrenChanged { set; get; }
        /// <summary>
        /// Size from the last MeasureItems, or from the last resize, wrap or undo pass. A parent
        /// reads a sub-panel's value to place and size it, and each resize method compares the old
        /// value against a fresh ComputeDesiredSize to report reclaimed width.
        /// </summary>
        internal Size RequiredSize { get; set; }
        /// <summary>
        /// Each PanelRow holds the ItemElements of one row in left-to-right order. RebuildRows
        /// replaces the whole list through the setter, while WrapItems and RemoveInvisibleItem edit
        /// rows in place.
        /// </summary>
        internal Collection<PanelRow> Rows { get { return mRows; } set { mRows = value; } }
        internal bool IsSubPanel { get; set; }

        /// <summary>
        /// gets an indication whether the items of the row panel are arranged from right to left.
        /// </summary>
        protected virtual bool ArrangeItemsFromRightToLeft
        {
            get
            {
                // Right-to-left order is only possible for a view with a RowPanel, so the
                // top-level panel always arranges left to right.
                return RowPanel != null && RowPanel.AreItemsArrangedFromRightToLeft;
            }
        }

        /// <summary>
        /// Gets or sets whether the items in the panel should align in columns.
        /// </summary>
        protected bool IsColumnAlignmentEnabled { get; set; }
        /// <summary>
        /// Gets or sets the static item width.
        /// </summary>
        /// <value>
        /// The static item width.
        /// </value>
        protected double StaticItemWidth { get; set; }

        internal double MinResizableItemWidth { get; } = 16d;

        #endregion

        #region Methods
        private void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional call means nothing happens when no handler is attached.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares the resize priority of the two row panel contained in the item element. 
        /// </summary>
        /// <param name="itemElement1">Item contains the first row panel.</param>
        /// <param name="itemElement2">Item contains the second row panel.</param>
        /// <returns>
        /// Non-zero value if the two row panel have different resize priority.
        /// Or zero if the two row panel have the same priority.
        /// </returns>
        private static int CompareResizePriority(ItemElement itemElement1, ItemElement itemElement2)
        {
            // Items without a sub-panel row panel compare equal to everything, so the stable sort
            // leaves them where they were. Two fold panels of equal priority are ordered by
            // DefaultSize; every other pair by ResizePriority ascending. For example, priorities 2
            // and 1 give a positive result, so the second sub-panel sorts first and is resized
            // first.
            if (itemElement1 == null || itemElement1.SubPanel == null || itemElement1.SubPanel.RowPanel == null)
            {
                return 0;
            }

            if (itemElement2 == null || itemElement2.SubPanel == null || itemElement2.SubPanel.RowPanel == null)
            {
                return 0;
            }

            RibbonFoldPanel firstFoldPanel = itemElement1.SubPanel.RowPanel as RibbonFoldPanel;
            RibbonFoldPanel secondFoldPanel = itemElement2.SubPanel.RowPanel as RibbonFoldPanel;
            if (firstFoldPanel != null && secondFoldPanel != null && firstFoldPanel.ResizePriority == secondFoldPanel.ResizePriority)
            {
                return firstFoldPanel.DefaultSize.CompareTo(secondFoldPanel.DefaultSize);
            }
            return itemElement1.SubPanel.RowPanel.ResizePriority.CompareTo(
                        itemElement2.SubPanel.RowPanel.ResizePriority);
        }

        /// <summary>
        /// Collects the RowPanel and ribbonItems (in reversed order) and group row panel and item in two collections.
        /// In order to resize panel item, we collect items from last to first.
        /// Then from first to last, we resize each sub panel.
        /// (for example, we resize the width of the character style panel and paragraph panels first).
        /// </summary>
        /// <param name="allItems">item collection</param>
        /// <param name="rowPanels">RowPanel collection</param>
        /// <param name="ribbonItems">ribbonItem collection</param>
        /// <param name="bOnlyFindResibleItem">If set to true, Only collect the items which can be resize.</param>
        private void CollectSubPanelAndRibbonItem(Collection<ItemElement> allItems,
                                                  Collection<ItemElement> rowPanels,
                                                  Collection<ItemElement> ribbonItems,
                                                  bool bOnlyFindResibleItem)
        {
            // Both output lists are cleared first, so Resize can reuse the same two collections
            // for every row. A null input list leaves the outputs untouched.
            if (allItems == null || rowPanels == null || ribbonItems == null)
            {
                return;
            }

            rowPanels.Clear();
            ribbonItems.Clear();

            // Walking from the last item to the first puts the rightmost items at the front of
            // both lists, so resizing works from the right edge of the row inward.
            for (int i = allItems.Count - 1; i >= 0; --i)
            {
                ItemElement itemElement = allItems[i];
                if (itemElement == null)
                {
                    continue;
                }

                if (itemElement.IsSubPanel)
                {
                    rowPanels.Add(itemElement);
                    continue;
                }

                // In the width pass only items whose RibbonItem allows width resizing and whose
                // container is not collapsed are collected. In every other pass each non-null
                // plain item is collected.
                if (bOnlyFindResibleItem)
                {
                    RibbonItem ribbonItem = itemElement.Element.DataContext as RibbonItem;
                    bool bIsCollasped = itemElement.Container != null && itemElement.Container.IsCollapsed;

                    if (ribbonItem != null && ribbonItem.CanResizeWidth && !bIsCollasped)
                    {
                        ribbonItems.Add(itemElement);
                        continue;
                    }
                }
                else
                {
                    ribbonItems.Add(itemElement);
                }
            }

            // The sort is stable, so sub-panels of equal priority keep their reversed order and
            // the rightmost of them is resized first. With zero or one sub-panel no sort is
            // needed.
            if (rowPanels.Count > 1)
            {
                RibbonUtil.StableSort(rowPanels, CompareResizePriority);
            }
        }

        #endregion

        #region Item measurement

        /// <summary>
        /// Measures the children of the panel. The rows are regenerated unless row generation is suspended
        /// and neither the children nor the number of invisible items have changed.
        /// </summary>
        /// <param name="availableSize">Available size for layout of panel items.</param>
        /// <returns>The desired size of the panel.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Counts children whose data context is a RibbonItem with IsVisible false. The count
            // decides, together with the flags below, whether the cached rows are still valid.
            int invisibleItemCount = 0;
            foreach (UIElement child in InternalChildren)
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null)
                {
                    RibbonItem item = element.DataContext as RibbonItem;
                    if (item != null && !item.IsVisible)
                    {
                        invisibleItemCount++;
                    }
                }
            }

            Size desiredSize;
            int childCount = InternalChildren.Count;
            // Rows are rebuilt when generation is not suspended, when children were added or
            // removed, or when the number of hidden items changed. Otherwise the existing rows,
            // possibly wrapped or resized, are kept and only their size is recomputed.
            if (!this.IsSuspendRowGeneration || this.IsVisualChildrenChanged || this.LastInvisibleItemCount != invisibleItemCount)
            {
                desiredSize = this.MeasureItems(availableSize, InternalChildren, 0, childCount - 1);
                // Enabled state is pushed down after every rebuild, because new rows hold new
                // ItemElements and a disabled RowPanel must disable the items grouped under it.
                this.ApplyIsEnabled(true);
                this.IsVisualChildrenChanged = false;
            }
            else
            {
                desiredSize = this.ComputeDesiredSize();
            }
            // Stored on both paths, so the next measure compares against the count just seen.
            this.LastInvisibleItemCount = invisibleItemCount;
            return desiredSize;
        }

        /// <summary>
        /// Measures all children of the panel to rebuild the rows.
        /// </summary>
        /// <param name="availableSize">Available size for layout of panel items.</param>
        internal void MeasureItemsToUndoWrap(Size availableSize)
        {
            // Rebuilds every row from the children regardless of IsSuspendRowGeneration, which
            // throws away the rows that WrapItems had moved items into. It does not change
            // IsSuspendRowGeneration or IsVisualChildrenChanged.
            this.MeasureItems(availableSize, InternalChildren, 0, InternalChildren.Count - 1);
        }

        /// <summary>
        /// Measures the specified children in a given range.
        /// Specify a range of children to measure using this method.
        /// It measures each item in the specified range and computes the size of each sub panel.
        /// </summary>
        /// <param name="availableSize">The available size for item measurement.</param>
        /// <param name="children"> The children.</param>
        /// <param name="start">The start index of the item.</param>
        /// <param name="end">The end index of the item in the given range.</param>
        /// <returns> The desired size of the panel after measurement</returns>
        protected virtual Size MeasureItems(Size availableSize, UIElementCollection children, int start, int end)
        {
            // The children form one flat list: a RibbonRowBreak or RibbonPanelBreak closes the
            // current row, and a RibbonSubPanelStart opens a span, up to its matching
            // RibbonSubPanelEnd, that becomes a nested sub-panel. A sub-panel view calls this with
            // its own index range of the same parent collection.
            Size desiredSize = new Size(0, 0); // desired size for the entire panel
            // Rows are always rebuilt from scratch, so any wrapping or resizing done to the old
            // rows is lost.
            this.Rows.Clear();
            PanelRow row = new PanelRow(); // desired size for children on a single row
            double rowWidth = 0; // width of a single row

            for (int i = start; i <= end && i <= children.Count; i++)
            {
                FrameworkElement child = children[i] as FrameworkElement;
                // Clamps end to the last valid index, so the inner search and the row-closing test
                // never go past the list.
                end = Math.Min(end, children.Count - 1);

                // if start == end then no need to measure more then one child
                bool isBreak = (child.DataContext is RibbonRowBreak || child.DataContext is RibbonPanelBreak);
                if (isBreak == false)
                {
                    RibbonSubPanelStart subPanelStart = child.DataContext as RibbonSubPanelStart;
                    ItemElement subItem = null;
                    // A start marker sitting on the last index of the range has nothing after it,
                    // so it is measured like an ordinary item.
                    if (i < end && subPanelStart != null)
                    {
                        // search start, end index of sub panel controls from given range
                        int subPanelChildStartIndex = i + 1;
                        int subPanelChildEndIndex = end;
                        // The level counts nested start markers still open; the end marker met at
                        // level 1 closes this sub-panel. For children S a S b E c E at indexes 0
                        // to 6 with i at 0, the inner S raises the level to 2, the first E lowers
                        // it to 1, and the E at 6 closes the span, giving the inner range 1 to 5.
                        // Without a matching end marker the span runs to end.
                        int subChildLevel = 1; // start and end item pair are matched

                        for (int j = subPanelChildStartIndex; j <= end; j++ )
                        {
                            FrameworkElement element = children[j] as FrameworkElement;
                            if (element.DataContext is RibbonSubPanelStart)
                            {
                                subChildLevel++;
                            }
                            else if (element.DataContext is RibbonSubPanelEnd)
                            {
                                if (subChildLevel == 1)
                                {
                                    subPanelChildEndIndex = j - 1;
                                    break;
                                }
                                subChildLevel--;
                            }
                        }

                        // measure sub panel start
                        child.Measure(availableSize);

                        // An empty span, or a start marker without a RowPanel, produces no
                        // ItemElement, but the span is still skipped.
                        if (subPanelChildStartIndex <= subPanelChildEndIndex && subPanelStart.RowPanel != null)
                        {
                            // Sets the Visibility of every non-marker element in the span to
                            // follow the RowPanel, so hidden sub-panels also hide their items.
                            UpdateIsVisible(children, subPanelChildStartIndex, subPanelChildEndIndex, subPanelStart.RowPanel.IsVisible);

                            if (subPanelStart.RowPanel.IsVisible)
                            {
                                // A new sub-panel view is created on every measure. It receives
                                // the same margins and measures its own span recursively, and its
                                // RequiredSize plus RowPanelMargin is then added to this row's
                                // width and compared against the row's height.
                                PanelView subPanel = CreateSubPanelView(subPanelStart.RowPanel);
                                if (subPanel is FlowPanelView)
                                {
                                    // Only flow panel views receive this panel's DataContext,
                                    // through Tag.
                                    subPanel.Tag = this.DataContext;
                                }
                                subPanel.RowMargin = this.RowMargin;
                                subPanel.RowPanelMargin = this.RowPanelMargin;
                                subPanel.MeasureItems(availableSize, children, subPanelChildStartIndex, subPanelChildEndIndex);
                                rowWidth += subPanel.RequiredSize.Width + this.RowPanelMargin.Left + this.RowPanelMargin.Right;
                                row.Height = Math.Max(subPanel.RequiredSize.Height + this.RowPanelMargin.Top + this.RowPanelMargin.Bottom, row.Height);
                                subItem = new ItemElement(subPanel);
                            }
                        }
                        // Moves i onto the matching end marker, so the loop's increment continues
                        // just after it; with no end marker i goes past end and the loop stops
                        // after closing the row.
                        i = subPanelChildEndIndex + 1;
                    }
                    else
                    {
                        child.Measure(availableSize);
                        rowWidth += child.DesiredSize.Width;
                        row.Height = Math.Max(child.DesiredSize.Height, row.Height);
                        subItem = new ItemElement(child);
                    }

                    if (subItem != null)
                    {
                        // Marks items that open a row at measure time, either the first item or
                        // the first after a break; RebuildRows uses the flag to keep those row
                        // starts.
                        subItem.IsFirstItemOfRow = (row.Items.Count == 0);
                        row.Items.Add(subItem);
                    }
                }

                // The row closes at a break marker or at the last index. An empty row is still
                // added to Rows, but its zero height adds nothing, so rows of height 22 and 22
                // with a RowMargin of 1 at top and bottom give a panel height of 48.
                if (isBreak == true || i >= end)
                {
                    //If no LeaderSpacing or Padding, then row width has to be max of desired size.
                    desiredSize.Width = Math.Max(rowWidth, desiredSize.Width);

                    //Only add the row height when something was added to the row, otherwise an empty
                    //first row would distort the panel layout.
                    //Add the current row's height to the desired size of the panel desiredSize.Height.
                    if (row.Height > 0)
                    {
                        desiredSize.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                    }

                    // begin at new row.
                    this.Rows.Add(row);
                    row = new PanelRow();
                    rowWidth = 0;
                }
            }

            // Stored so that a parent panel can read this sub-panel's size right after the
            // recursive call.
            RequiredSize = desiredSize;
            
            return desiredSize;
        }

        /// <summary>
        /// Update the visibility of the RibbonItem which is the datacontext of the children, 
        /// based on a given start and end range and visibility.
        /// </summary>
        /// <param name="children">The children.</param>
        /// <param name="start">The start index of the item.</param>
        /// <param name="end">The end index of the item in the given range.</param>
        /// <param name="isVisible">Indicate whether the items should be visible.</param>
        internal void UpdateIsVisible(UIElementCollection children, int start, int end, bool isVisible)
        {
            // Skips elements whose data context is not a RibbonItem and the four marker types, so
            // only real items are shown or collapsed. It writes the element's Visibility property
            // and leaves the RibbonItem itself unchanged.
            for (int i = start; i <= end && i < children.Count; i++)
            {
                FrameworkElement child = children[i] as FrameworkElement;
                RibbonItem item = child.DataContext as RibbonItem;

                if (item != null
                    && false == (item is RibbonRowBreak)
                    && false == (item is RibbonPanelBreak)
                    && false == (item is RibbonSubPanelStart)
                    && false == (item is RibbonSubPanelEnd))
                {
                    child.Visibility = (isVisible == true ? Visibility.Visible : Visibility.Collapsed);
                }
            }
        }

        #endregion

        #region Item arrange

        /// <summary>
        /// Generic arrangement logic.  
        /// Arranges child controls in rows.
        /// </summary>
        /// <param name="finalSize">The final arrangement size.</param>
        /// <returns>A <see cref="T:System.Windows.Size"/> that represents the size the panel uses 
        /// to arrange its child items.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arranges from the panel origin and reports the full final size back to WPF; the size
            // computed by ArrangeChildren is not used here.
            this.ArrangeChildren(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Also called on each sub-panel view with the rectangle its parent gives it, which is how
        /// nested rows are placed inside the parent's slot. Column alignment takes a separate path.
        /// </summary>
        internal Size ArrangeChildren(Rect rect)
        {
            if (IsColumnAlignmentEnabled)
            {
                return ArrangeChildrenWithColumnAlignment(rect);
            }
            Size panelSize = new Size();
            Rect visibleRect = new Rect();
            visibleRect.Y = rect.Y;

            foreach (PanelRow row in this.Rows)
            {
                // Each row restarts at the left edge, or at the right edge when arranging right to
                // left, where X is moved left before each item is placed.
                if (ArrangeItemsFromRightToLeft)
                {
                    visibleRect.X = rect.TopRight.X;
                }
                else
                {
                    visibleRect.X = rect.X;
                }

                // A row of zero height gets no top margin and no height, but the RowMargin.Bottom
                // added after the row still moves later rows down.
                if (row.Height > 0)
                {
                    visibleRect.Y += RowMargin.Top;
                    visibleRect.Height = row.Height;
                }
                else
                {
                    visibleRect.Height = 0;
                }

                foreach (ItemElement childItem in row.Items)
                {
                    // Each slot is as wide as the item's RequiredSize and as tall as the whole
                    // row.
                    visibleRect.Width = childItem.RequiredSize.Width;
                    if (childItem.IsSubPanel)
                    {
                        if (ArrangeItemsFromRightToLeft)
                        {
                            //move to the right
                            visibleRect.X -= RowPanelMargin.Left + childItem.RequiredSize.Width + RowPanelMargin.Right;
                        }

                        Rect childRect = visibleRect; 
                        double childHeight = childItem.RequiredSize.Height + RowPanelMargin.Top + RowPanelMargin.Bottom;

                        // A sub-panel shorter than its row is centered vertically unless its
                        // RowPanel is top-justified. For a row 66 high and a sub-panel of 40 plus
                        // margins of 2 and 2, the offset is (66 - 44) / 2 = 11.
                        if (childHeight < childRect.Height && (childItem.SubPanel == null || childItem.SubPanel.RowPanel == null || childItem.SubPanel.RowPanel.IsTopJustified == false))
                        {
                            childRect.Y += (childRect.Height - childHeight) / 2;
                        }
                        childRect.X += RowPanelMargin.Left;
                        childRect.Y += RowPanelMargin.Top;
                        // The margins then shift the rectangle right and down and take the bottom
                        // margin off its height before the sub-panel arranges its own rows in it.
                        childRect.Height -= RowPanelMargin.Bottom;


                        childItem.SubPanel.ArrangeChildren(childRect);

                        if (ArrangeItemsFromRightToLeft == false)
                        {
                            visibleRect.X += RowPanelMargin.Left + childItem.RequiredSize.Width + RowPanelMargin.Right;
                        }
                        panelSize.Width += RowPanelMargin.Left + childItem.RequiredSize.Width + RowPanelMargin.Right;
                    }
                    else
                    {
                        if (ArrangeItemsFromRightToLeft)
                        {
                            //move to the right
                            visibleRect.X -= childItem.RequiredSize.Width;
                        }

                        // Whether the owning RibbonPanel has a floating frame only matters to
                        // CalculateChildRect, which can then shift items in the floating case.
                        bool bIsFloat = false;
                        RibbonPanel panel = DataContext as RibbonPanel;
                        if (panel != null && panel.FloatingFrame != null)
                        {
                            bIsFloat = true;
                        }
                        childItem.Element.Arrange(CalculateChildRect(childItem, visibleRect, bIsFloat));
                        if (ArrangeItemsFromRightToLeft == false)
                        {
                            visibleRect.X += childItem.RequiredSize.Width;
                        }
                        panelSize.Width += childItem.RequiredSize.Width;
                    }
                }
                // Moves down past the row and its bottom margin. The returned size adds every item
                // width of every row and the row heights without margins.
                visibleRect.Y += visibleRect.Height + RowMargin.Bottom;
                panelSize.Height += visibleRect.Height;
            }
            return panelSize;
        }

        /// <summary>
        /// Places items column by column instead of row by row: for each column index it visits
        /// every row and arranges the item at that index, then moves X by the widest item in the
        /// column, or by StaticItemWidth if that is larger. For rows of widths 30, 50 and 40, 20,
        /// column 0 is 40 wide and column 1 starts 40 to the right.
        /// </summary>
        private Size ArrangeChildrenWithColumnAlignment(Rect rect)
        {
            Size panelSize = new Size();
            Rect visibleRect = new Rect();
            visibleRect.X = rect.X;

            // The first pass finds the largest number of items in any row and adds up the heights
            // of non-empty rows with their margins.
            int maxColumn = 0;
            foreach (var row in Rows)
            {
                if (row != null)
                {
                    if (row.Items != null)
                    {
                        maxColumn = Math.Max(maxColumn, row.Items.Count);
                    }
                    if (row.Height > 0)
                    {
                        panelSize.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                    }
                }
            }

            for (int idx = 0; idx < maxColumn; ++idx)
            {
                visibleRect.Y = rect.Y;
                double maxWidth = StaticItemWidth;

                foreach (var row in Rows)
                {
                    // Rows of zero height are skipped entirely here, including their margins,
                    // unlike ArrangeChildren.
                    if (row.Height <= 0)
                    {
                        continue;
                    }

                    visibleRect.Y += RowMargin.Top;
                    visibleRect.Height = row.Height;

                    if (row?.Items != null && row.Items.Count > idx)
                    {
                        var childItem = row.Items[idx];
                        if (childItem != null)
                        {
                            visibleRect.Width = childItem.RequiredSize.Width;
                            maxWidth = Math.Max(maxWidth, visibleRect.Width);

                            if (childItem.IsSubPanel)
                            {
                                Rect childRect = visibleRect;
                                double childHeight = childItem.RequiredSize.Height + RowPanelMargin.Top + RowPanelMargin.Bottom;

                                if (childHeight < childRect.Height && (childItem.SubPanel == null || childItem.SubPanel.RowPanel == null || childItem.SubPanel.RowPanel.IsTopJustified == false))
                                {
                                    childRect.Y += (childRect.Height - childHeight) / 2;
                                }
                                childRect.X += RowPanelMargin.Left;
                                childRect.Y += RowPanelMargin.Top;
                                childRect.Height -= RowPanelMargin.Bottom;

                                childItem.SubPanel.ArrangeChildren(childRect);
                            }
                            else
                            {
                                // Unlike ArrangeChildren, no floating-frame flag is passed, so
                                // only the ribbon orientation rules in CalculateChildRect apply.
                                childItem.Element.Arrange(CalculateChildRect(childItem, visibleRect));
                            }
                        }
                    }
                    visibleRect.Y += visibleRect.Height + RowMargin.Bottom;
                }
                visibleRect.X += maxWidth;
            }
            return panelSize;
        }

        /// <summary>
        /// Applies whether the item in the panel is enabled.
        /// </summary>
        /// <param name="isEnabled">
        /// Whether the item contained in the panel should be enabled.
        /// </param>
        private void ApplyIsEnabled(bool isEnabled)
        {
            // With no rows nothing is changed, so this only has an effect after MeasureItems has
            // built rows.
            if (this.Rows == null || this.Rows.Count == 0)
            {
                return ;
            }
            bool childIsEnabled = isEnabled;
            if (this.RowPanel != null)
            {
                // Combining with RowPanel.IsEnabled means a disabled sub-panel disables everything
                // under it even when the parent passes true; nested sub-panels receive the
                // combined value and combine it again.
                childIsEnabled &= this.RowPanel.IsEnabled;
            }

            foreach (PanelRow panelRow in this.Rows)
            {
                if (panelRow == null || panelRow.Items.Count == 0)
                {
                    continue;
                }
                foreach (ItemElement itemElement in panelRow.Items)
                {
                    if (itemElement == null)
                    {
                        continue;
                    }

                    if (itemElement.SubPanel != null)
                    {
                        itemElement.SubPanel.ApplyIsEnabled(childIsEnabled);
                    }
                    else if (itemElement.Element != null)
                    {
                        itemElement.Element.IsEnabled = childIsEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the reactanlges of the panel item.
        /// </summary>
        /// <param name="childItem">The item contained in the panel.</param>
        /// <param name="visibleRect">The visibility ranges of the item.</param>
        /// <returns>
        /// The regtangle of the panel item.
        /// </returns>
        private Rect CalculateChildRect(ItemElement childItem, Rect visibleRect, bool bIsFloat = false)
        {
            // Starts from the full row slot. A sub-panel, a separator or an item at least as tall
            // as the slot gets the slot unchanged.
            Rect childRect = visibleRect;
            if (childItem != null && 
                !childItem.IsSubPanel)
            {
                if (childItem.RequiredSize.Height < visibleRect.Height)
                {
                    bool bIsSeparator = false;
                    if (childItem.Element != null && 
                        childItem.Element.DataContext != null && 
                        childItem.Element.DataContext is RibbonSeparator)
                    {
                        bIsSeparator = true;
                    }

                    if (!bIsSeparator)
                    {
                        RibbonControl ribbonControl = RibbonControl.GetParentRibbonControl(childItem.ContainerOrElement);
                        // A shorter item is moved up by half the spare height in a vertical ribbon
                        // with top-justified items, in a horizontal ribbon using original image
                        // sizes, or in a floating panel using original image sizes. For a slot 66
                        // high and an item 22 high, Y moves up by 22; the height stays the same.
                        if (ribbonControl != null
                            && ((ribbonControl.RibbonOrientation == Orientation.Vertical && ComponentManager.AreItemsTopJustifiedInVerticalRibbon)
                                || (ribbonControl.RibbonOrientation == Orientation.Horizontal && ComponentManager.UseOriginalImageSize)))
                        {
                            childRect.Y -= (childRect.Height - childItem.RequiredSize.Height) / 2;
                        }
                        else if (bIsFloat && ComponentManager.UseOriginalImageSize)
                        {
                            childRect.Y -= (childRect.Height - childItem.RequiredSize.Height) / 2;
                        }
                    }
                }
            }
            return childRect;
        }
        #endregion

        #region Resize

        /// <summary>
        /// Tries to reclaim deltaWidth from this panel in a single resize pass and returns the
        /// width actually reclaimed, which may be smaller or zero. Callers run it once per pass,
        /// and a parent subtracts each sub-panel's result from what it still needs.
        /// </summary>
        internal virtual double Resize(double deltaWidth, RibbonResizePass pass)
        {
            #region Resize Check
            // Requests no larger than MinReduceWidth, including zero and negative ones, reclaim
            // nothing.
            if (deltaWidth <= MinReduceWidth)
            {
                return 0;
            }

            if (RowPanel != null)
            {
                // NoResize blocks every pass, NeverShrink blocks only the item-width pass, and
                // NeverHideText blocks only the text-hiding pass; any other style lets the pass go
                // on.
                switch (RowPanel.SubPanelResizeStyle)
                {
                    case RibbonRowPanelResizeStyle.NoResize:
                        return 0;
                    case RibbonRowPanelResizeStyle.NeverShrink:
                        if (pass == RibbonResizePass.ResizeItemWidth)
                        {
                            return 0;
                        }
                        break;
                    case RibbonRowPanelResizeStyle.NeverHideText:
                        if (pass == RibbonResizePass.HideText)
                        {
                            return 0;
                        }
                        break;
                }
            }
            #endregion
            Collection<ItemElement> rowPanels = new Collection<ItemElement>();
            Collection<ItemElement> ribbonItems = new Collection<ItemElement>();

            double minWidthForResize = 0.0d;
            // In the width pass rows may not go below the narrowest width items can reach. The
            // target row width is the larger of that floor and the current width minus deltaWidth.
            // With RequiredSize 300, a request of 50 and a floor of 280, the target is 280, so
            // only rows wider than 280 are touched.
            if (pass == RibbonResizePass.ResizeItemWidth)
            {
                minWidthForResize = ComputeMinResizedWidth();
            }
            minWidthForResize = Math.Max(RequiredSize.Width - deltaWidth, minWidthForResize);

            foreach (PanelRow row in this.Rows)
            {
                double rowWidth = 0;
                foreach (ItemElement childItem in row.Items)
                {
                    // Row width counts RowPanelMargin on both sides of each sub-panel, matching
                    // how MeasureItems built it.
                    rowWidth += childItem.RequiredSize.Width + (childItem.IsSubPanel ? RowPanelMargin.Left + RowPanelMargin.Right : 0.0d);
                }
                double rowDeltaWidth = rowWidth - minWidthForResize;
                if (rowDeltaWidth <= 0)
                {
                    continue;
                }

                // Only the width pass restricts the plain items to those that can change width and
                // are not collapsed.
                CollectSubPanelAndRibbonItem(row.Items, rowPanels, ribbonItems, pass == RibbonResizePass.ResizeItemWidth);
                // 1.resize sub panel.
                foreach (ItemElement panelItem in rowPanels)
                {
                    // Sub-panels are asked first, in resize-priority order, each for whatever
                    // excess the row still has; what each reclaims is taken off the row's excess.
                    double deltaPanelwidth = panelItem.SubPanel.Resize(rowDeltaWidth, pass);
                    rowDeltaWidth -= deltaPanelwidth;
                }

                //2. resize ribbon item width
                if (rowDeltaWidth > 0 && ribbonItems.Count > 0)
                {
                    //resize the width
                    if (pass == RibbonResizePass.ResizeItemWidth)
                    {
                        // The remaining excess is split evenly. With 30 to reclaim over 3 items
                        // each should lose 10; an item 50 wide with MinWidth 45 can lose only 5,
                        // and its missing 5 is carried in deltaWidthForLastNotResizeItem.
                        double deltaWidthPerItem = rowDeltaWidth / ribbonItems.Count;
                        double deltaWidthForLastNotResizeItem = 0.0d;
                        foreach (ItemElement item in ribbonItems)
                        {
                            FrameworkElement actualItem = item.ContainerOrElement;
                            Double resizeMinWidth = actualItem.MinWidth;
                            double needResizeWidth = actualItem.DesiredSize.Width - deltaWidthPerItem;
                            if (needResizeWidth < resizeMinWidth)
                            {
                                deltaWidthForLastNotResizeItem += resizeMinWidth - needResizeWidth;
                                needResizeWidth = resizeMinWidth;
                            }
                            // An item with an explicit Width gets a new Width, never below zero.
                            // Otherwise its MaxWidth is capped, but never closer than the
                            // container's MinResizeRange to MinWidth: with a target of 60,
                            // MinWidth 50 and range 20, the gap of 10 is under 20, so MaxWidth
                            // becomes 70.
                            if (!double.IsNaN(actualItem.Width))
                            {
                                // Add guard around this since we could below 0 pixels in width and this causes explosions in WPF
                                actualItem.Width = Math.Max(0, needResizeWidth);
                            }
                            else
                            {
                                double itemResizeRange = (item.Container != null) ? item.Container.MinResizeRange : 0.0;
                                actualItem.MaxWidth = ((needResizeWidth - actualItem.MinWidth) < itemResizeRange) ? (actualItem.MinWidth + itemResizeRange) : needResizeWidth;
                            }

                            // Re-measures the element with its previous desired size so the new
                            // Width or MaxWidth shows up in its desired size.
                            item.Element.Measure(item.Element.DesiredSize);
                        }

                        //resize the last item again if other items can not be resize
                        if (deltaWidthForLastNotResizeItem > 0.0d)
                        {
                            foreach (ItemElement item in ribbonItems)
                            {
                                FrameworkElement actualItem = item.ContainerOrElement;
                                Double resizeMinWidth = actualItem.MinWidth;
                                double needResizeWidth = actualItem.DesiredSize.Width - deltaWidthForLastNotResizeItem;

                                if (needResizeWidth < resizeMinWidth)
                                {
                                    deltaWidthForLastNotResizeItem = resizeMinWidth - needResizeWidth;
                                    needResizeWidth = resizeMinWidth;
                                }
                                else
                                {
                                    deltaWidthForLastNotResizeItem = 0.0d;
                                }

                                if (!double.IsNaN(actualItem.Width))
                                {
                                    // Add guard around this since we could below 0 pixels in width and this causes explosions in WPF
                                    actualItem.Width = Math.Max(0, needResizeWidth);
                                }
                                else
                                {
                                    double itemResizeRange = (item.Container != null) ? item.Container.MinResizeRange : 0.0;
                                    actualItem.MaxWidth = ((needResizeWidth - actualItem.MinWidth) < itemResizeRange) ? (actualItem.MinWidth + itemResizeRange) : needResizeWidth;
                                }

                                item.Element.Measure(item.Element.DesiredSize);

                                if (deltaWidthForLastNotResizeItem <= 0.0d)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    //Can not resize the width, so we may change the image size or hide text or collapse the item.
                    if (pass == RibbonResizePass.HideText ||
                        pass == RibbonResizePass.ChangeImageSize ||
                        pass == RibbonResizePass.CollapseItem)
                    {
                        for (int itemIndex = row.Items.Count - 1; itemIndex >= 0; --itemIndex)
                        {
                            ItemElement item = row.Items[itemIndex];
                            if (item == null || item.IsSubPanel)
                            {
                                continue;
                            }
                            RibbonItem ribbonItem = item.Element.DataContext as RibbonItem;
                            double oldElementWidth = item.RequiredSize.Width;
                            switch (pass)
                            {
                                // A collapsed radio button group loses its text only when it
                                // collapses to Compact and allows HideText; a collapsed group is
                                // then skipped by the general rule below.
                                case RibbonResizePass.HideText:
                                    #region Hide Text
                                    // RibbonRadioButtonGroup can show name of buttons, if not collapse the RibbonItem.
                                    RibbonRadioButtonGroup radioButtonGroup = ribbonItem as RibbonRadioButtonGroup;
                                    bool bIsCollapsed = false;
                                    if (radioButtonGroup != null)
                                    {
                                        bIsCollapsed = radioButtonGroup.IsCollapsed;
                                        if (bIsCollapsed && radioButtonGroup.CollapsedSize == RibbonItemSize.Compact && (ribbonItem.ResizeStyle & RibbonItemResizeStyles.HideText) == RibbonItemResizeStyles.HideText)
                                        {
                                            RibbonItemStyle.SetIsItemTextVisible(item.ContainerOrElement, false);
                                        }
                                    }

                                    if (ribbonItem != null && !bIsCollapsed && (ribbonItem.ResizeStyle & RibbonItemResizeStyles.HideText) == RibbonItemResizeStyles.HideText)
                                    {
                                        // Size and orientation come from the item control when
                                        // there is one, and otherwise from the model's size with
                                        // horizontal orientation.
                                        RibbonItemSize size = ribbonItem.Size;
                                        Orientation orientation = Orientation.Horizontal;
                                        RibbonItemControl ribbonIitemControl = item.ContainerOrElement as RibbonItemControl;
                                        if (ribbonIitemControl != null)
                                        {
                                            size = ribbonIitemControl.Size;
                                            orientation = ribbonIitemControl.Orientation;
                                        }
                                        // Compact items always lose their text. Larger items lose
                                        // it only in a vertical ribbon that allows it for large
                                        // buttons, and then only if the control is not vertical or
                                        // is wider than MinWidthOfVerticalLargeButton.
                                        if (size == RibbonItemSize.Compact)
                                        {
                                            RibbonItemStyle.SetIsItemTextVisible(item.ContainerOrElement, false);
                                        }
                                        else
                                        {
                                            RibbonControl ribbonControl = RibbonControl.GetParentRibbonControl(item.ContainerOrElement);
                                            if (ribbonControl != null)
                                            {
                                                if (ribbonControl.RibbonOrientation == Orientation.Vertical && ComponentManager.CanLargeButtonLoseTextInVerticalRibbon &&
                                                    (orientation != Orientation.Vertical || item.RequiredSize.Width > RibbonWidgetUIResource.MinWidthOfVerticalLargeButton))
                                                {

                                                    RibbonItemStyle.SetIsItemTextVisible(item.ContainerOrElement, false);
                                                }
                                            }
                                        }
                                    }
                                    #endregion // Hide Text
                                    break;
                                case RibbonResizePass.ChangeImageSize:
                                    #region Change Size
                                    // Only items that allow ChangeSize are switched to the
                                    // Standard size.
                                    if (ribbonItem != null && (ribbonItem.ResizeStyle & RibbonItemResizeStyles.ChangeSize) == RibbonItemResizeStyles.ChangeSize)
                                    {
                                        RibbonItemStyle.SetItemSize(item.ContainerOrElement, RibbonItemSize.Standard);
                                    }
                                    #endregion // Change Size
                                    break;
                                default:
                                    #region Collapase
                                    // The outer condition limits this branch to the collapse pass,
                                    // where items that allow Collapse are collapsed.
                                    if (ribbonItem != null && (ribbonItem.ResizeStyle & RibbonItemResizeStyles.Collapse) == RibbonItemResizeStyles.Collapse)
                                    {
                                        RibbonItemStyle.SetIsCollapsed(item.ContainerOrElement, true);
                                    }
                                    #endregion // Collapase
                                    break;
                            }

                            // Measure and calculate how much width is reclaimed.
                            double scale = NativeMethods.GetDpiScale();
                            double scaledElementDesiredSizeWidth = item.Element.DesiredSize.Width;
                            if (scale % 0.5 != 0)
                            {
                                scaledElementDesiredSizeWidth = item.Element.DesiredSize.Width + 1; // must go big to avoid wrapping
                            }

                            item.Element.Measure(new Size(scaledElementDesiredSizeWidth, double.PositiveInfinity));

                            // The reclaimed amount is the drop in the item's RequiredSize between
                            // before the change and after the new measure.
                            rowDeltaWidth -= (oldElementWidth - item.RequiredSize.Width);
                            if (rowDeltaWidth <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // reclaimedWidth now includes the difference in row heights between subpanels, use the actual
            // required size of the panel to compute the reclaimed width.
            Size newDesiredSize = this.ComputeDesiredSize();
            // Reclaimed width is the old RequiredSize width minus a fresh ComputeDesiredSize
            // width, never negative, so growth is reported as zero.
            double reclaimedWidth = Math.Max(RequiredSize.Width - newDesiredSize.Width, 0);

            // set this down the tree
            RequiredSize = newDesiredSize;

            // Only the top-level panel flags the PanelListView, and only after a gain larger than
            // MinReduceWidth.
            if (reclaimedWidth > MinReduceWidth && !this.IsSubPanel)
            {
                this.UpdatePanelListViewPending(this);
            }

            return reclaimedWidth;
        }

        /// <summary>
        /// Like Resize, but the only change made is to return fold sub-panels toward their default
        /// size; plain items are not touched. There is no resize-style check, and any positive
        /// request is worked on.
        /// </summary>
        internal double ResizeFoldPanelToDefaultSize(double deltaWidth, RibbonResizePass pass)
        {
            #region Resize Check
            if (deltaWidth <= 0)
            {
                return 0;
            }
            #endregion

            // minWidthForResize includes the difference in row widths between subpanels, use the actual
            // required size of the panel to compute the reclaimed width. 
            double minWidthForResize = Math.Max(RequiredSize.Width - deltaWidth, 0);
            Collection<ItemElement> ribbonItems = new Collection<ItemElement>();
            Collection<ItemElement> rowPanels = new Collection<ItemElement>();

            foreach (PanelRow row in this.Rows)
            {
                double rowWidth = 0;
                foreach (ItemElement childItem in row.Items)
                {
                    rowWidth += childItem.RequiredSize.Width + (childItem.IsSubPanel ? RowPanelMargin.Left + RowPanelMargin.Right : 0.0d);
                }
                double rowDeltaWidth = rowWidth - minWidthForResize;
                if (rowDeltaWidth <= 0)
                {
                    continue;
                }

                // Items are collected without the resizable filter, only so that the sub-panels
                // come back in resize-priority order.
                CollectSubPanelAndRibbonItem(row.Items, rowPanels, ribbonItems, false);
                // 1.resize sub panel.
                foreach (ItemElement panelItem in rowPanels)
                {
                    FoldPanelView foldPanelView = panelItem.SubPanel as FoldPanelView;
                    if (foldPanelView != null)
                    {
                        // Each fold sub-panel is asked for the row's remaining excess, and the
                        // loop stops as soon as the row has gained enough; other kinds of
                        // sub-panels are passed over.
                        double deltaPanelwidth = foldPanelView.ResizeToDefault(rowDeltaWidth, pass);

                        // Since the child panel is resized, in order to make this panel minimum and stable resize, 
                        // change the rowDeltaWidth to use the child panel default size minus the child panel current width.
                        rowDeltaWidth -= deltaPanelwidth;

                        // Got enough width.
                        if (rowDeltaWidth <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            // reclaimedWidth now includes the difference in row heights between subpanels, use the actual
            // required size of the panel to compute the reclaimed width.
            Size newDesiredSize = this.ComputeDesiredSize();
            // Reclaimed width is computed the same way as in Resize: old RequiredSize width minus
            // the freshly computed width, never negative.
            double reclaimedWidth = Math.Max(RequiredSize.Width - newDesiredSize.Width, 0);

            // set this down the tree
            RequiredSize = newDesiredSize;
            

            if (reclaimedWidth > MinReduceWidth && !this.IsSubPanel)
            {
                this.UpdatePanelListViewPending(this);
            }

            return reclaimedWidth;
        }

        /// <summary>
        /// Reflows the items into as few rows as fit once visibleWidth of extra space is available.
        /// It needs a non-negative width and at least two rows, since a single row has nothing to
        /// pull back.
        /// </summary>
        internal void RebuildRows(double visibleWidth)
        {
            if (visibleWidth < 0 || this.Rows == null || this.Rows.Count < 2)
            {
                return;
            }

            // The target width is the current widest row plus the spare width.
            double totalWidth = this.ComputeDesiredSize().Width + visibleWidth;
            Collection<PanelRow> newRows = new Collection<PanelRow>();

            PanelRow newRow = new PanelRow();
            double newRowWidth = RowMargin.Left + RowMargin.Right;
            for (int i = 0; i < Rows.Count; i++)
            {
                PanelRow row = Rows[i];
                foreach (ItemElement childItem in row.Items)
                {
                    // Items are packed greedily. An item joins the current row only if it fits and
                    // did not open a row at measure time; an item that opened a row, such as the
                    // first after a row break, always starts a new one unless the current row is
                    // still empty. Sub-panel widths here leave out RowPanelMargin.
                    if ((childItem.RequiredSize.Width + newRowWidth <= totalWidth &&  !childItem.IsFirstItemOfRow)
                        || newRow.Items.Count == 0)
                    {
                        newRow.Items.Add(childItem);
                        newRowWidth += childItem.RequiredSize.Width;
                    }
                    else
                    {
                        newRows.Add(newRow);

                        newRow = new PanelRow();
                        newRowWidth = RowMargin.Left + RowMargin.Right;
                        newRow.Items.Add(childItem);
                        newRowWidth += childItem.RequiredSize.Width;
                    }
                }
            }

            if (newRow.Items.Count > 0)
            {
                newRows.Add(newRow);
            }

            // The new rows are kept only if there are not more of them than before. For rows A 40,
            // B 40 and C 40, where C was moved there by WrapItems, and a target of 100, A and B
            // fill 80, C would reach 120, so it starts the second row and the two-row result is
            // accepted.
            if (newRows.Count > 0 && newRows.Count <= this.Rows.Count)
            {
                this.Rows = newRows;
            }
        }

        /// <summary>
        /// Narrows the panel by moving trailing items of over-wide rows to the start of the next
        /// row, and optionally asks sub-panels to wrap as well. It returns the width gained, and a
        /// top-level panel stays in suspended row generation afterwards.
        /// </summary>
        internal virtual double WrapItems(double deltaWidth, bool wrapSubpanel)
        {
            #region Resize Check
            if (deltaWidth <= MinReduceWidth)
            {
                return 0;
            }

            if (RowPanel != null)
            {
                // NoResize and NeverWrap both forbid wrapping for this row panel.
                if (RowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NoResize ||
                    RowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NeverWrap)
                {
                    return 0;
                }
            }
            #endregion
            // Target width for every row, never below zero.
            double desiredWidth = Math.Max(this.ComputeDesiredSize().Width - deltaWidth, 0);
            if (this.IsSubPanel == false)
            {
                // Only the top-level panel suspends row generation, so the next MeasureOverride
                // keeps the wrapped rows instead of rebuilding them from the children.
                this.IsSuspendRowGeneration = true;
            }

            for (int i = 0; i < this.Rows.Count; i++)
            {
                PanelRow row = this.Rows[i];
                // Separators at either end of the row are suppressed first, so the width measured
                // below does not count them as dividers.
                SuppressSeparatorsAtEnds(row);
                double rowWidth = 0;
                foreach (ItemElement childItem in row.Items)
                {
                    rowWidth += childItem.RequiredSize.Width;
                    if (childItem.IsSubPanel)
                    {
                        rowWidth += RowPanelMargin.Left + RowPanelMargin.Right;
                    }
                }

                double deltaRowWidth = rowWidth - desiredWidth;
                // Only rows wider than the target with at least two items can give anything up,
                // because the first item of a row always stays.
                if (deltaRowWidth > 0 && row.Items.Count > 1)
                {
                    // A top-level panel, which has no RowPanel, asked to wrap sub-panels does not
                    // move its own items and leaves the work to its sub-panels.
                    if (wrapSubpanel == false || this.RowPanel != null)
                    {
                        // in order to wrap the item from right to left, we loop the item from last one.
                        for (int itemIndex = row.Items.Count - 1; itemIndex > 0; --itemIndex)
                        {
                            ItemElement item = row.Items[itemIndex];
                            PanelRow newRow = null;
                            if (i + 1 < this.Rows.Count)
                            {
                                newRow = this.Rows[i + 1];
                                newRow.Items.Insert(0, item);    //insert item at the begin of next row.
                            }
                            else
                            {
                                newRow = new PanelRow();
                                this.Rows.Add(newRow);
                                newRow.Items.Add(item);
                            }

                            row.Items.RemoveAt(itemIndex);
                            deltaRowWidth -= item.RequiredSize.Width;

                            // The loop stops once the row's excess is covered, unless the item now
                            // left at the end, past index 0, is a separator; that separator is
                            // then moved too. For A, separator, B with 10 to lose and B 30 wide, B
                            // moves, and the separator follows it to the front of the next row,
                            // where SuppressSeparatorsAtEnds suppresses it.
                            if (deltaRowWidth <= 0 && !(itemIndex - 1 > 0 && row.Items[itemIndex - 1].IsSeparator))
                            {
                                break;
                            }
                        }
                    }
                }
                // If the row is still too wide and sub-panel wrapping is asked for, each sub-panel
                // in the row wraps recursively until the row's excess is covered.
                if (deltaRowWidth > 0 & wrapSubpanel)
                {
                    foreach (ItemElement childItem in row.Items)
                    {
                        if (childItem != null && childItem.IsSubPanel)
                        {
                            deltaRowWidth -= childItem.SubPanel.WrapItems(deltaRowWidth, wrapSubpanel);
                            if (deltaRowWidth <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Move from hardcoded dimensions to ones that reflect the actual dimensions that the panel
            // would need for the size of its children, and longest row, very important for subpanel's
            // Notify sub-panel to update items' group location when the items are wrapped to different rows.
            this.UpdateItemsGroupLocation();
            Size newDesiredSize = this.ComputeDesiredSize();
            // Reclaimed width is the old RequiredSize width minus the new computed width, never
            // negative.
            double reclaimedWidth = Math.Max(RequiredSize.Width - newDesiredSize.Width, 0);
            // set this down the tree
            RequiredSize = newDesiredSize;
            return reclaimedWidth;
        }

        private void SuppressSeparatorsAtEnds(PanelRow row)
        {
            // Suppresses the run of separators at the start of the row, stopping at the first
            // non-separator, and re-measures each newly suppressed one at its old size.
            // UndoResizeItemElement clears the flag again.
            for (int i = 0; i < row.Items.Count; ++i)
            {
                ItemElement item = row.Items[i];
                if (item.IsSeparator == false)
                {
                    break;
                }
                SeparatorBorder border = item.SeparatorBorder;
                if (border != null && border.IsSeparatorSuppressed == false)
                {
                    border.IsSeparatorSuppressed = true;
                    item.Element.Measure(item.RequiredSize);
                }
            }
            // The same for the run at the end of the row. In a row of only separators the first
            // loop already suppressed them all, so this loop changes nothing.
            for (int i = row.Items.Count - 1; i >= 0; --i)
            {
                ItemElement item = row.Items[i];
                if (item.IsSeparator == false)
                {
                    break;
                }
                SeparatorBorder border = item.SeparatorBorder;
                if (border != null && border.IsSeparatorSuppressed == false)
                {
                    border.IsSeparatorSuppressed = true;
                    item.Element.Measure(item.RequiredSize);
                }
            }
        }

        /// <summary>
        /// Calculates the width of a TextBlock with the ButtonTextBlockStyle applied to the contained text.
        /// </summary>
        /// <param name="text">The text contained in the textblock.</param>
        /// <returns></returns>
		private double GetTextWithButtonTextBlockStyleWidth(string text)
        {
            // Null or empty text has no width.
            if (String.IsNullOrEmpty(text))
            {
                return 0.0d;
            }

            // A new text block is created only to read the font settings that the button text
            // style gives it. The text is then measured with FormattedText in the current culture,
            // left to right, at this panel's pixels-per-dip, and the result is the width of the
            // text alone.
            TextBlockWithToolTip textBlock = new TextBlockWithToolTip();
            textBlock.Style = RibbonWidgetUIResource.ButtonTextblockStyle;

            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight, new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
            textBlock.FontSize, textBlock.Foreground, dpi);

            return formattedText.Width;
        }

		/// <summary>
		/// Normally returns the item's RequiredSize width. When estimates for hidden items are
		/// asked for and that width is 0 or NaN for an item whose RibbonItem is not visible, it
		/// estimates the width the item would take if shown.
		/// </summary>
		protected double GetItemWidth(ItemElement itemElement, bool computeInvisibleItemWidth)
        {
            if (itemElement == null)
            {
                return 0.0d;
            }
            double width = itemElement.RequiredSize.Width;
            if (computeInvisibleItemWidth)
            {
                if (width == 0 || double.IsNaN(width))
                {
                    RibbonItem item = itemElement.Element.DataContext as RibbonItem;
                    if (item != null && !item.IsVisible)
                    {
                        // A usable ActualWidth wins; next an explicit model Width, where the
                        // container's own explicit Width takes precedence; then an estimate by
                        // exact item type, so subclasses of these types get the default minimum
                        // button width.
                        if (itemElement.Element.ActualWidth != 0 && !double.IsNaN(itemElement.Element.ActualWidth))
                        {
                            width = itemElement.Element.ActualWidth;
                        }
                        else if (!double.IsNaN(item.Width))
                        {
                            width = double.IsNaN(itemElement.Container.Width) ? item.Width : itemElement.Container.Width;
                        }
                        //RibbonButtons don't have a calculated width if they're set to be invisible.  
                        //So we need to calculate their width and minimum width
                        else if (item.GetType() == typeof(RibbonButton) || item.GetType() == typeof(RibbonToggleButton))
                        {
                            if (width == 0 || double.IsNaN(width))
                            {
                                width = RibbonWidgetUIResource.RibbonButtonMinWidth;
                                if (itemElement.IsItemTextVisible)
                                {
                                    // A button estimate is the minimum button width, plus a margin
                                    // and the styled text width when item text is visible.
                                    width += RibbonWidgetUIResource.HorizontalButtonTextMargin + GetTextWithButtonTextBlockStyleWidth(item.Text);
                                }
                            }
                        }
                        else if (item.GetType() == typeof(RibbonLabel))
                        {
                            width = RibbonWidgetUIResource.RibbonLabelWidth;
                            if (itemElement.IsItemTextVisible)
                            {
                                width += GetTextWithButtonTextBlockStyleWidth(item.Text);
                            }
                        }
                        else if (item.GetType() == typeof(RibbonSplitButton) || item.GetType() == typeof(RibbonChecklistButton) || item.GetType() == typeof(RibbonMenuButton))
                        {
                            RibbonListButton listButton = item as RibbonListButton;
                            if (listButton != null)
                            {
                                // List buttons start from a split or non-split base size, and with
                                // visible text add the matching margin and the width of
                                // TextOverride.
                                width = listButton.IsSplit ? RibbonWidgetUIResource.RibbonListButtonWithSplitSize : RibbonWidgetUIResource.RibbonListButtonWithNotSplitSize;
                                if (itemElement.IsItemTextVisible)
                                {
                                    width += (listButton.IsSplit ? RibbonWidgetUIResource.RibbonListButtonFlyoutTextMargin : RibbonWidgetUIResource.RibbonListButtonTextMarginHorizontal2);
                                    width += GetTextWithButtonTextBlockStyleWidth(listButton.TextOverride);
                                }
                            }
                        }
                        else if (item.GetType() == typeof(RibbonRadioButtonGroup))
                        {
                            RibbonRadioButtonGroup radioGroup = item as RibbonRadioButtonGroup;
                            if (radioGroup != null)
                            {
                                // An expanded radio group sums one minimum button width plus 2 per
                                // option, and with visible text adds each option's text width plus
                                // the text margin minus 2. It returns at once without the
                                // list-button base size.
                                if (!radioGroup.IsCollapsed)
                                {
                                    foreach (RibbonItem i in radioGroup.Items)
                                    {
                                        if (i != null)
                                        {
                                            width += RibbonWidgetUIResource.RibbonButtonMinWidth + 2;
                                            if (itemElement.IsItemTextVisible)
                                            {
                                                width += GetTextWithButtonTextBlockStyleWidth(i.Text) + RibbonWidgetUIResource.HorizontalButtonTextMargin - 2;
                                            }
                                        }
                                    }
                                    return width;
                                }
                                // A collapsed radio group is sized like a list button whose text
                                // is the widest option text.
                                width = radioGroup.IsSplit ? RibbonWidgetUIResource.RibbonListButtonWithSplitSize : RibbonWidgetUIResource.RibbonListButtonWithNotSplitSize;
                                double maxItemTextWidth = 0.0;
                                if (itemElement.IsItemTextVisible)
                                {
                                    foreach (RibbonItem i in radioGroup.Items)
                                    {
                                        if (i != null)
                                        {
                                            maxItemTextWidth = Math.Max(GetTextWithButtonTextBlockStyleWidth(i.Text), maxItemTextWidth);
                                        }
                                    }
                                }
                                width += radioGroup.IsSplit ? RibbonWidgetUIResource.RibbonListButtonFlyoutTextMargin : RibbonWidgetUIResource.RibbonListButtonTextMarginHorizontal2;
                                width += maxItemTextWidth;
                            }
                        }
                        else
                        {
                            width = RibbonWidgetUIResource.RibbonButtonMinWidth;
                        }
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// Computes the desired size of the panel.
        /// </summary>
        /// <returns></returns>
		protected Size ComputeDesiredSize()
        {
            return this.ComputeDesiredSize(false);
        }

        /// <summary>
        /// Recomputes the panel size from the current rows instead of from the children, so it
        /// reflects wrapping, removal and resizing. It also writes each row's Height, which
        /// ArrangeChildren relies on. Sub-panels are computed recursively with RowPanelMargin
        /// added.
        /// </summary>
        internal Size ComputeDesiredSize(bool computeInvisibleItemWidth)
        {
            Size size = new Size();
            double width = 0.0d;
            int maxColumns = 0;
            foreach (PanelRow row in this.Rows)
            {
                double rowWidth = 0.0d; // width of a row of items
                double rowHeight = 0.0d;
                foreach (ItemElement childItem in row.Items)
                {
                    if (childItem.IsSubPanel)
                    {
                        Size childSize = childItem.SubPanel.ComputeDesiredSize(computeInvisibleItemWidth);
                        childSize.Width += (RowPanelMargin.Left + RowPanelMargin.Right);
                        childSize.Height += (RowPanelMargin.Top + RowPanelMargin.Bottom);

                        rowWidth += childSize.Width;
                        rowHeight = Math.Max(rowHeight, childSize.Height);

                        continue;
                    }

                    rowWidth += GetItemWidth(childItem, computeInvisibleItemWidth);
                    rowHeight = Math.Max(rowHeight, childItem.RequiredSize.Height);
                }

                // Width is the widest row. Height adds each non-empty row plus RowMargin top and
                // bottom, as in MeasureItems.
                width = Math.Max(width, rowWidth);
                row.Height = rowHeight;
                maxColumns = Math.Max(maxColumns, row.Items.Count);

                if (rowHeight > 0)
                {
                    size.Height += rowHeight + RowMargin.Top + RowMargin.Bottom;
                }

            }

            size.Width = Math.Max(0, width);
            // With column alignment and no static item width, the width becomes the sum of the
            // widest item in each column. For rows 30, 50 and 40, 20 that is 40 + 50 = 90 instead
            // of the widest row's 80.
            if (IsColumnAlignmentEnabled && maxColumns > 1 && StaticItemWidth == 0)
            {
                size.Width = 0;
                // unfortunately we have to iterate column by column because some columns
                // may be invisible due to various circumstances such as the ImageSizeMode being set
                // to OriginalSizeOnly for some items but not all
                for (int col = 0; col < maxColumns; col++)
                {
                    double itemMaxWidth = 0;

                    foreach (PanelRow row in this.Rows)
                    {
                        if (row?.Items != null && row.Items.Count > col && row.Items[col] != null)
                        {
                            if (row.Items[col].IsSubPanel)
                            {
                                Size childSize = row.Items[col].SubPanel.ComputeDesiredSize();
                                childSize.Width += (RowPanelMargin.Left + RowPanelMargin.Right);
                                childSize.Height += (RowPanelMargin.Top + RowPanelMargin.Bottom);
                                itemMaxWidth = Math.Max(itemMaxWidth, childSize.Width);
                            }
                            else
                            {
                                itemMaxWidth = Math.Max(itemMaxWidth, row.Items[col].RequiredSize.Width);
                            }
                        }
                    }

                    size.Width += itemMaxWidth;
                }
            }

            // if we have a static item width we need to account for it here, the repercussions are fairly steep
            // if we don't.
            if (StaticItemWidth != 0 && Rows.Count > 0)
            {
                size.Width = Math.Max(StaticItemWidth * Rows[0].Items.Count, StaticItemWidth);
                if (size.Height == 0)
                {
                    RibbonFlowPanel flowPanel = RowPanel as RibbonFlowPanel;
                    if (flowPanel != null)
                    {
                        size.Height = (RibbonWidgetUIResource.RibbonButtonMinHeight + RowMargin.Top + RowMargin.Bottom) * flowPanel.MaxRowNumber;
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Returns true as soon as any item, including those inside sub-panels, is in the requested
        /// state: visible when checkVisibleItem is true, hidden when it is false. Items whose data
        /// context is not a RibbonItem count for neither state.
        /// </summary>
        internal bool IsItemVisibility(bool checkVisibleItem /* true : is visible; false : is not visible*/)
        {
            foreach (PanelRow row in Rows)
            {
                if (row != null && row.Items.Count > 0)
                {
                    foreach (ItemElement item in row.Items)
                    {
                        if (item.Element == null)
                        {
                            continue;
                        }

                        if (item.IsSubPanel)
                        {
                            if (item.SubPanel != null && item.SubPanel.IsItemVisibility(checkVisibleItem))
                            {
                                return true;
                            }

                            continue;
                        }

                        RibbonItem ribbonItem = item.Element.DataContext as RibbonItem;
                        if (ribbonItem != null)
                        {
                            if (checkVisibleItem && ribbonItem.IsVisible)
                            {
                                return true;
                            }
                            else if (!checkVisibleItem && !ribbonItem.IsVisible)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the invisible items.
        /// </summary>
		protected void RemoveInvisibleItem()
        {
            // The panel may contain nested row panels, so it may have any number of rows.
            if (this.Rows == null || this.Rows.Count == 0)
            {
                return;
            }

            // Removes from every row each item whose RibbonItem is hidden. A sub-panel with rows
            // is kept only if something in it is visible, and is then pruned the same way; an item
            // that has no RibbonItem and is not such a sub-panel is also removed.
            foreach (PanelRow row in Rows)
            {
                if (row == null || row.Items.Count == 0)
                {
                    continue;
                }

                for (int i = 0; i < row.Items.Count; ++i)
                {
                    ItemElement itemElement = row.Items[i];
                    if (itemElement == null)
                    {
                        continue;
                    }
                    bool bIsShowItem = false;
                    if (itemElement.IsSubPanel && itemElement.SubPanel != null && itemElement.SubPanel.Rows.Count > 0)
                    {
                        bIsShowItem = itemElement.SubPanel.IsItemVisibility(true) ;
                        if (bIsShowItem)
                        {
                            itemElement.SubPanel.RemoveInvisibleItem();
                        }
                    }
                    else if (itemElement.Element != null)
                    {
                  
                        RibbonItem ribbonItem = itemElement.Element.DataContext as RibbonItem;
                        if (ribbonItem != null)
                        {
                            bIsShowItem = ribbonItem.IsVisible;
                        }
                    }
                    
                    if (bIsShowItem == false)
                    {
                        row.Items.Remove(itemElement);
                        // Steps the index back after a removal so the item that slid into this
                        // position is not skipped.
                        i--;
                    }

                }
            }
        }

        /// <summary>
        /// Updates the items group location.
        /// </summary>
		protected void UpdateItemsGroupLocation()
        {
            // For each row, lists the row's RibbonItems in order and hands them to
            // RibbonItem.UpdateGroupLocation. Each sub-panel wider than zero takes its place in
            // the list as a new empty RibbonRowPanel, after updating its own rows recursively.
            if (this.Rows == null)
            {
                return ;
            }

            foreach (PanelRow row in this.Rows)
            {
                if (row == null || row.Items.Count == 0)
                {
                    continue;
                }

                // Create a new item collection which contains ribbon items should be considered as group.
                RibbonItemCollection items = new RibbonItemCollection();
                foreach (ItemElement itemElement in row.Items)
                {
                    if (itemElement == null ||  itemElement.Element == null)
                    {
                        continue;
                    }

                    RibbonItem ribbonItem = itemElement.Element.DataContext as RibbonItem;
                    if (ribbonItem != null)
                    {
                        items.Add(ribbonItem);
                        continue;
                    }

                    if (itemElement.SubPanel != null)
                    {
                        RibbonItem item = null;
                        
                        // A sub panel with a required width of 0 is assumed to be invisible.
                        if (itemElement.SubPanel.RequiredSize.Width > 0)
                        {
                            item = new RibbonRowPanel();
                            
                            // Notify graphlayout of sub panel to update the ribbon items collection.
                            itemElement.SubPanel.UpdateItemsGroupLocation();

                            items.Add(item);
                        }
                    }                    
                }

                if (items.Count != 0)
                {
                    RibbonItem.UpdateGroupLocation(items);
                }
            }
        }

        protected void UndoResizeItemElement(ItemElement itemElement)
        {
            // Reverses what the resize passes did to one item. A sub-panel undoes all its items
            // recursively; a suppressed separator is shown again; a plain item gets back its model
            // Width or a MaxWidth with the same MinResizeRange floor as Resize, and loses the
            // text-visible, collapsed and size values set during the passes.
            if (itemElement == null)
            {
                return;
            }
            if (itemElement.IsSubPanel)
            {
                // Recursively undo the resize of all children
                itemElement.SubPanel.UndoResize();
                return;
            }
            else if (itemElement.IsSeparator)
            {
                SeparatorBorder border = itemElement.SeparatorBorder;
                if (border != null && border.IsSeparatorSuppressed)
                {
                    border.IsSeparatorSuppressed = false;
                }
            }
            else
            {
                RibbonItem item = itemElement.Element.DataContext as RibbonItem;
                if (item != null && item.CanResizeWidth)
                {
                    if (!double.IsNaN(itemElement.ContainerOrElement.Width))
                    {
                        itemElement.ContainerOrElement.Width = item.Width;
                    }
                    else
                    {
                        double itemResizeRange = itemElement.Container != null ? itemElement.Container.MinResizeRange : 0;
                        double maxWidth = (item.Width - itemElement.ContainerOrElement.MinWidth) < itemResizeRange ? (itemElement.ContainerOrElement.MinWidth + itemResizeRange) : item.Width;
                        // A NaN model width gives a NaN MaxWidth, which is not written.
                        if (!double.IsNaN(maxWidth))
                        {
                            itemElement.ContainerOrElement.MaxWidth = maxWidth;
                        }
                    }
                }
                RibbonItemStyle.ClearIsItemTextVisible(itemElement.ContainerOrElement);
                RibbonItemStyle.ClearIsCollapsed(itemElement.ContainerOrElement);
                RibbonItemStyle.ClearItemSize(itemElement.ContainerOrElement);
            }
            // Measure the element to make sure xaml re-evaluations
            // are called and get the correct size.
            itemElement.Element.Measure(new Size(1000, double.PositiveInfinity));
        }

        /// <summary>
        /// Undoes every resize on every item and clears IsSuspendRowGeneration so the next measure
        /// rebuilds rows. It returns how much wider the panel became, never negative: a desired
        /// width of 200 before and 260 after gives 60.
        /// </summary>
        internal virtual double UndoResize()
        {
            Size panelDesiredSizeBeforeUndo = this.ComputeDesiredSize();

            foreach (PanelRow row in this.Rows)
            {
                foreach (ItemElement itemElement in row.Items)
                {
                    UndoResizeItemElement(itemElement);
                }
            }
            this.IsSuspendRowGeneration = false;

            Size panelDesiredSizeAfterUndo = this.ComputeDesiredSize();

            // set this down the tree
            RequiredSize = panelDesiredSizeAfterUndo;

            double reclaimedWidth = Math.Max(panelDesiredSizeAfterUndo.Width - panelDesiredSizeBeforeUndo.Width, 0);
            
            return reclaimedWidth;
        }

        /// <summary>
        /// Gives the narrowest width the item-width pass can reach, which Resize uses as its floor.
        /// A panel that forbids shrinking reports its current width.
        /// </summary>
        internal virtual double ComputeMinResizedWidth()
        {
            if (RowPanel != null)
            {
                if (RowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NoResize ||
                    RowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NeverShrink)
                {
                    // Because panel set property SubPanelResizeStyle is NeverShrink, so it actually can not resize, just return current required size.
                    return RequiredSize.Width;
                }
            }
            double minWidthForResize = 0;
            foreach (PanelRow row in Rows)
            {
                double rowWidth = 0;
                // collect width of items in a Row;
                foreach (ItemElement item in row.Items)
                {
                    //item is RibbonItemControl, compute the ribbon item width
                    RibbonItem ribbonItem = item.Element.DataContext as RibbonItem;
                    if (item.IsSubPanel)
                    {
                        rowWidth += item.SubPanel.ComputeMinResizedWidth();
                        rowWidth += RowPanelMargin.Left + RowPanelMargin.Right;
                    }
                    else
                    {
                        bool bIsCollapsed = (item.Container != null && item.Container.IsCollapsed);
                        // Each row adds fixed items at their current width, resizable
                        // non-collapsed items at the larger of MinWidth and the resource minimum,
                        // and sub-panels at their own minimum plus margins; the widest row wins. A
                        // row with a fixed item of 40 and a resizable item of MinWidth 10, against
                        // a resource minimum of 16, gives 56.
                        rowWidth += (ribbonItem == null || !ribbonItem.CanResizeWidth || bIsCollapsed) ? item.RequiredSize.Width : Math.Max(item.ContainerOrElement.MinWidth, RibbonWidgetUIResource.MinResizableItemWidth);
                    }
                }

                minWidthForResize = Math.Max(rowWidth, minWidthForResize);
            }
            return minWidthForResize;
        }

        #endregion
    }

}
