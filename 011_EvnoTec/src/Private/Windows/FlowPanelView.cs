/*
 * Lays out a ribbon flow panel's items in a grid and shrinks that grid when the ribbon runs out of
 * width. Measuring spreads a single measured row round-robin over at most MaxRowNumber rows, so an
 * item's index within a row is its column and the first row's count is the column count. Resize
 * and ComputeMinResizedWidth share cached minimum widths, filled on first use: one value for all
 * columns when columns are static, otherwise one per column. Shrinking goes through
 * RescaleItemElementCollection, which narrows the widest item of a column, or of the whole grid
 * when columns are static, and may hide item text on the HideText pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using EvnoTec.Windows;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Private.Windows
{
    internal class FlowPanelView : PanelView
    {
        /// <summary>
        /// Minimum width of each column, in column order, used when columns are not static;
        /// ComputeMinResizedWidth fills it and Resize reads it by column index, so it is expected
        /// to hold one entry per current column.
        /// </summary>
        internal Collection<double> ColumnMinWidthCacheList { get; set; } = new Collection<double>();
        internal RibbonFlowPanel FlowPanel { get; set; }
        internal FlowPanelView(bool bIsSubPanel, RibbonFlowPanel subPanel) : base(bIsSubPanel, subPanel)
        {
            this.IsColumnAlignmentEnabled = true;
            FlowPanel = subPanel;
        }

        protected override bool ArrangeItemsFromRightToLeft
        {
            get { return FlowPanel != null && FlowPanel.AreItemsArrangedFromRightToLeft;}
        }

        /// <summary>
        /// Holds the result of IsItemVisibility(false) from the last single-row measure; with
        /// static columns a true value makes Resize return 0 and ComputeMinResizedWidth return the
        /// current width.
        /// </summary>
        internal bool IsHasInvisibleItem { get; set; }

        /// <summary>
        /// Largest minimum width of any column when columns are static, so the static minimum panel
        /// width is this value times the column count; zero means it has not been computed yet.
        /// </summary>
        internal double StaticColumnsMinWidthCache { get; set; }

        /// <summary>
        /// After MeasureItems deals items round-robin, row 0 holds the most items, so its count is
        /// the number of columns; with no rows it is 0.
        /// </summary>
        private int ColumnNumber
        {
            get
            {
                if (Rows.Count >= 1)
                {
                    return Rows[0].Items.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Measures the children through the base class and, for static columns, sets a shared item
        /// width from the widest item. When the base produced a single row, it removes invisible
        /// items and deals the rest round-robin into rows.
        /// </summary>
        protected override Size MeasureItems(Size availableSize, UIElementCollection children, int start, int end)
        {
            base.MeasureItems(availableSize, children, start, end);
            // Cleared on every measure, so a panel that stops using static columns or measures no
            // children does not keep an old shared width.
            StaticItemWidth = 0.0;
            if (FlowPanel.AreColumnsStatic && Rows.Count > 0 && end >= start)
            {
                StaticItemWidth = GetWidestItemWidth();
                this.RequiredSize = ComputeDesiredSize();
            }

            if (FlowPanel != null && Rows.Count == 1)
            {
                // The flag is captured before RemoveInvisibleItem changes the row.
                IsHasInvisibleItem = IsItemVisibility(false);
                this.RemoveInvisibleItem();
                PanelRow row = Rows[0];
                // With fewer than two items there is nothing to spread, so the row is kept as it
                // is.
                if (row == null || row.Items.Count < 2)
                {
                    this.UpdateItemsGroupLocation();
                    this.RequiredSize = ComputeDesiredSize();
                    return RequiredSize;
                }
                Collection<PanelRow> rows = new Collection<PanelRow>();
                // Number of rows to create, capped at MaxRowNumber; for example, 5 items with
                // MaxRowNumber 3 give 3 rows.
                int columNum = Rows[0].Items.Count > FlowPanel.MaxRowNumber ? FlowPanel.MaxRowNumber : Rows[0].Items.Count;
                for (int i = 1; i <= columNum; i++)
                {
                    rows.Add(new PanelRow());
                }
                for (int index = 0; index < row.Items.Count; index++)
                {
                    ItemElement item = row.Items[index];
                    if (item != null)
                    {
                        // Item i goes to row i % rows: with 5 items and 3 rows, row 0 gets items 0
                        // and 3, row 1 gets items 1 and 4, and row 2 gets item 2, giving 2
                        // columns. A null entry still uses up its turn, so its row ends up
                        // shorter.
                        rows[index % columNum].Items.Add(item);
                    }
                }
                // Replacing Rows changes ColumnNumber, so the group location and size are
                // recomputed afterwards.
                Rows = rows;
                this.UpdateItemsGroupLocation();
                this.RequiredSize = ComputeDesiredSize();
            }
            return RequiredSize;
        }
        
        /// <summary>
        /// Gives the widest item over all rows, used as the shared column width for static columns.
        /// A sub-panel counts its desired size plus this panel's left and right row margins; with
        /// no items the result is 0.
        /// </summary>
        private double GetWidestItemWidth()
        {
            double maxWidth = 0.0;
            foreach (PanelRow row in this.Rows)
            {
                if (row != null)
                {
                    foreach (ItemElement item in row.Items)
                    {
                        Size itemSize = new Size( 0.0, 0.0);
                        if (item != null)
                        {
                            if (item.IsSubPanel)
                            {
                                itemSize = item.SubPanel.ComputeDesiredSize(true);
                                itemSize.Width = itemSize.Width + (this.RowPanelMargin.Right + this.RowPanelMargin.Left);
                            }
                            else
                            {
                                itemSize.Width = GetItemWidth(item, true);
                            }
                        }
                        maxWidth = Math.Max(maxWidth, itemSize.Width);
                    }
                }
            }
            return maxWidth;
        }
        /// <summary>
        /// Comparison that sorts the widest items first: it compares the second width with the
        /// first, so a wider element sorts earlier. Sub-panel widths include the sub-panel's own
        /// row margins, and a null on either side compares equal.
        /// </summary>
        private static int CompareItemWidth(ItemElement element1, ItemElement element2)
        {
            if (element1 == null || element2 == null)
            {
                return 0;
            }

            Size size1 = element1.RequiredSize;
            if (element1.IsSubPanel)
            {
                size1.Width = size1.Width + (element1.SubPanel.RowPanelMargin.Left + element1.SubPanel.RowPanelMargin.Right);
            }
            Size size2 = element2.RequiredSize;
            if (element2.IsSubPanel)
            {
                size2.Width = size2.Width + (element2.SubPanel.RowPanelMargin.Left + element2.SubPanel.RowPanelMargin.Right);
            }
            return size2.Width.CompareTo(size1.Width);
        }

        /// <summary>
        /// Flow panels never wrap, so this gains no width.
        /// </summary>
        internal override double WrapItems(double deltaWidth, bool wrapSubpanel)
        {
            return 0.0;
        }
        /// <summary>
        /// Tries to shrink the panel by deltaWidth in the given pass and returns how much narrower
        /// it became. Only the ResizeItemWidth and HideText passes act, and the panel's
        /// SubPanelResizeStyle can rule out one pass or both.
        /// </summary>
        internal override double Resize(double deltaWidth, RibbonResizePass pass)
        {
            // The size is left alone for static columns with hidden items, for a request no larger
            // than MinReduceWidth, and for an empty grid.
            if (FlowPanel == null || (FlowPanel.AreColumnsStatic && IsHasInvisibleItem) || deltaWidth <= MinReduceWidth || this.ColumnNumber == 0)
            {
                return 0.0;
            }
            if (!( pass == RibbonResizePass.ResizeItemWidth || pass == RibbonResizePass.HideText))
            {
                return 0.0;
            }
            // NoResize blocks both passes, NeverShrink blocks only width resizing, and
            // NeverHideText blocks only text hiding.
            if (FlowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NoResize
                || (pass == RibbonResizePass.ResizeItemWidth && FlowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NeverShrink)
                || (pass == RibbonResizePass.HideText && FlowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NeverHideText))
            {
                return 0.0;
            }

            Size originalSize = this.RequiredSize;
            bool resized = false;

            // Fills the minimum-width caches on first use; the returned width is not needed here.
            if (this.ColumnMinWidthCacheList.Count == 0 && this.StaticColumnsMinWidthCache == 0)
            {
                ComputeMinResizedWidth();
            }
            if (FlowPanel.AreColumnsStatic)
            {
                // The reduction is split evenly over the columns and floored by the cached minimum
                // only on the ResizeItemWidth pass. For example, StaticItemWidth 120, deltaWidth
                // 60 and 3 columns give 100, or 110 if the cached minimum is 110; on HideText the
                // floor is 0.
                double newWidth = Math.Max((pass == RibbonResizePass.ResizeItemWidth ? this.StaticColumnsMinWidthCache : 0.0), this.StaticItemWidth - (deltaWidth / this.ColumnNumber));
                // With static columns, every item is rescaled as one group to the same width.
                Collection<ItemElement> columnItems = new Collection<ItemElement>();
                foreach (PanelRow row in this.Rows)
                {
                    if (row != null)
                    {
                        foreach (ItemElement ele in row.Items)
                        {
                            if (ele != null)
                            {
                                columnItems.Add(ele);
                            }
                        }
                    }
                }
                if (RescaleItemElementCollection(columnItems, newWidth, pass))
                {
                    resized = true;
                }
            }
            else
            {
                // Columns are shrunk from the last one leftwards, each taking as much of the
                // remaining delta as it can.
                for (int index = this.ColumnNumber - 1; index >= 0; index--)
                {
                    double width = GetColumnWidth(index);
                    // The target is the column's current width minus the whole remaining delta,
                    // floored by the column's cached minimum on the ResizeItemWidth pass. For
                    // example, width 80 and delta 30 give 50, or 60 if the minimum is 60.
                    double newWidth = Math.Max((pass == RibbonResizePass.ResizeItemWidth ? this.ColumnMinWidthCacheList[index] : 0.0), width - deltaWidth);
                    Collection<ItemElement> columnItems = new Collection<ItemElement>();
                    foreach (PanelRow row in this.Rows)
                    {
                        if (row != null && row.Items.Count > index)
                        {
                            ItemElement ele = row.Items[index];
                            if (ele != null)
                            {
                                columnItems.Add(ele);
                            }
                        }
                    }
                    if (RescaleItemElementCollection(columnItems, newWidth, pass))
                    {
                        newWidth = GetColumnWidth(index);
                        // Only the width actually gained is subtracted: if the 80-wide column ends
                        // at 60, a delta of 30 becomes 10 and the next column to the left is asked
                        // for 10.
                        deltaWidth -= width - newWidth;
                        resized = true;
                        if (deltaWidth <= 0.0)
                        {
                            break;
                        }
                    }
                }
            }

            if (resized)
            {
                this.RequiredSize = ComputeDesiredSize();
            }
            // Measured against the size at entry; if nothing was rescaled, RequiredSize is
            // unchanged and the result is 0.
            return originalSize.Width - this.RequiredSize.Width;
        }

        /// <summary>
        /// Returns the narrowest width the panel can reach. As a side effect, the first call that
        /// gets past the early returns fills StaticColumnsMinWidthCache or ColumnMinWidthCacheList,
        /// and later calls return the cached result.
        /// </summary>
        internal override double ComputeMinResizedWidth()
        {
            if (FlowPanel != null)
            {
                if(FlowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NoResize 
                    || FlowPanel.SubPanelResizeStyle == RibbonRowPanelResizeStyle.NeverShrink )
                {
                    return RequiredSize.Width;
                }
            }
            // With static columns and hidden items Resize does nothing, so the current width is
            // already the minimum.
            if (FlowPanel != null && FlowPanel.AreColumnsStatic && IsHasInvisibleItem)
            {
                return RequiredSize.Width;
            }
            if (FlowPanel.AreColumnsStatic && StaticColumnsMinWidthCache != 0)
            {
                // Static columns share one width, so the minimum is that width times the column
                // count.
                return StaticColumnsMinWidthCache * this.ColumnNumber;
            }
            if (!FlowPanel.AreColumnsStatic && ColumnMinWidthCacheList.Count != 0)
            {
                double newWidth = 0.0;
                foreach (double column in ColumnMinWidthCacheList)
                {
                    // Each cached width is truncated to a whole number before summing, so 40.6 and
                    // 30.7 add up to 70 here.
                    int width = (int)column;
                    newWidth += width;
                }
                return newWidth;
            }
            double minWidth = 0.0;
            // A column's minimum is the largest minimum among its items, because the column cannot
            // be narrower than any item in it.
            for (int index = 0; index < this.ColumnNumber; index++)
            {
                double newWidth = GetColumnMinWidth(index);
                if (FlowPanel.AreColumnsStatic)
                {
                    // Static columns keep only the largest column minimum, because every column
                    // must share one width.
                    StaticColumnsMinWidthCache = Math.Max(StaticColumnsMinWidthCache, newWidth);
                }
                else
                {
                    // Each minimum is stored in column order so that Resize can look it up by
                    // index.
                    ColumnMinWidthCacheList.Add(newWidth);
                    minWidth += newWidth;
                }
            }
            if (FlowPanel.AreColumnsStatic)
            {
                minWidth = StaticColumnsMinWidthCache * this.ColumnNumber;
            }
            return minWidth;
        }

        /// <summary>
        /// Current width of a column: the widest item at that index across all rows, with
        /// sub-panels counted at their required width plus this panel's row margins. Rows too short
        /// to reach the index are skipped.
        /// </summary>
        private double GetColumnWidth(int columnIndex)
        {
            double width = 0.0;
            foreach (PanelRow row in this.Rows)
            {
                if (row != null && row.Items.Count > columnIndex)
                {
                    ItemElement ele = row.Items[columnIndex];
                    if (ele != null)
                    {
                        width = ele.IsSubPanel ? Math.Max(width, ele.SubPanel.RequiredSize.Width + this.RowPanelMargin.Left + this.RowPanelMargin.Right ) :  Math.Max(width, ele.RequiredSize.Width );
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// Narrowest width a column can reach. Per item it takes a sub-panel's own minimum plus
        /// this panel's row margins, a resizable non-collapsed item's MinWidth, or otherwise the
        /// item's current required width, since such an item cannot shrink.
        /// </summary>
        private double GetColumnMinWidth(int columnIndex)
        {
            double width = 0.0;

            foreach (PanelRow row in Rows)
            {
                if (row != null && row.Items.Count > columnIndex)
                {
                    ItemElement ele = row.Items[columnIndex];
                    if (ele != null)
                    {
                        if (ele.IsSubPanel)
                        {
                            width = Math.Max(width, ele.SubPanel.ComputeMinResizedWidth() +
                                                      (this.RowPanelMargin.Left + this.RowPanelMargin.Right));
                        }
                        else
                        {
                            bool isCollapsed = ele.Container != null && ele.Container.IsCollapsed;
                            RibbonItem item = ele.Element.DataContext as RibbonItem;
                            width = ((item != null && item.CanResizeWidth) && (isCollapsed == false))
                                ? Math.Max(width, ele.ContainerOrElement.MinWidth)
                                : Math.Max(width, ele.RequiredSize.Width);
                        }
                    }
                }
            }
            return width;
        }
        /// <summary>
        /// Rescales the items toward newWidth and returns true whenever the collection is
        /// non-empty, even if nothing got narrower. The collection is left sorted widest first, so
        /// its first item gives the resulting column width.
        /// </summary>
        private bool RescaleItemElementCollection(Collection<ItemElement> columnItems, double newWidth, RibbonResizePass pass)
        {
            Collection<ItemElement> reScaledItems = RescaleItemElementCollectionImplement(columnItems, newWidth, pass);
            if (reScaledItems != null && columnItems.Count > 0)
            {

                double columnMaxWidth = 0.0;
                if (columnItems[0] != null)
                {
                    columnMaxWidth = columnItems[0].RequiredSize.Width;
                    if (columnItems[0].IsSubPanel)
                    {
                        columnMaxWidth += columnItems[0].SubPanel.RowPanelMargin.Left + columnItems[0].SubPanel.RowPanelMargin.Right;
                    }
                }

                // On the HideText pass, if the column still could not reach newWidth, every change
                // is undone and the items are rescaled again to the width the column ends at
                // anyway. As a result, only items wider than that lose width or text.
                if (pass == RibbonResizePass.HideText && columnMaxWidth > newWidth)
                {
                    foreach (ItemElement ele in reScaledItems)
                    {
                        UndoResizeItemElement(ele);
                    }
                    RescaleItemElementCollectionImplement(columnItems, columnMaxWidth, pass);
                }
                // For static columns, the shared item width follows the rescaled widest item.
                if (FlowPanel != null && FlowPanel.AreColumnsStatic && columnItems[0] != null)
                {
                    StaticItemWidth = columnMaxWidth;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Repeatedly shrinks the current widest item toward newWidth and re-sorts, returning the
        /// changed items so the caller can undo them. It returns null only for a null or empty
        /// collection.
        /// </summary>
        private Collection<ItemElement> RescaleItemElementCollectionImplement(Collection<ItemElement> columnItems, double newWidth, RibbonResizePass pass)
        {
            Collection<ItemElement> reScaledItems = null;
            if (columnItems == null || columnItems.Count <= 0)
            {
                return null;
            }

            // The stable sort keeps items of equal width in their existing order, so the same item
            // is picked first from one call to the next.
            RibbonUtil.StableSort<ItemElement>(columnItems, CompareItemWidth);

            double columnMaxWidth = columnItems[0].RequiredSize.Width;
            if (columnItems[0].IsSubPanel)
            {
                columnMaxWidth += columnItems[0].SubPanel.RowPanelMargin.Left + columnItems[0].SubPanel.RowPanelMargin.Right;
            }
            reScaledItems = new Collection<ItemElement>();
            ItemElement previousItem = null;
            // columnMaxWidth is not updated inside the loop, so the loop ends only through the
            // breaks below: either the widest item did not shrink, or the same item is still
            // widest after being shrunk.
            while (columnMaxWidth > newWidth && columnItems[0] != null)
            {
                ItemElement widestItem = columnItems[0];

                // Stops an item from being shrunk twice in a row; after a shrink, a different item
                // may be the widest.
                if (widestItem == null || previousItem == widestItem)
                {
                    break;
                }

                bool resized = false;
                if (widestItem.IsSubPanel)
                {
                    // How far the sub-panel exceeds the target, counting this panel's row margins;
                    // a sub-panel already within the target is left alone.
                    double delta = widestItem.SubPanel.RequiredSize.Width + this.RowPanelMargin.Left + this.RowPanelMargin.Right - newWidth;
                    double resizeWidthOfPanel = 0.0;
                    if (delta > 0)
                    {
                        if (FlowPanel != null && FlowPanel.SubPanelResizeStyle != RibbonRowPanelResizeStyle.NeverShrink)
                        {
                            RibbonPanel ownerPanel = this.Tag as RibbonPanel;
                            RibbonResizeStyles resizeStyles = RibbonResizeStyles.NeverResizeItemWidth;
                            // Width resizing is skipped when the panel style is NeverShrink or
                            // when the owning RibbonPanel taken from Tag carries the
                            // NeverResizeItemWidth flag; a Tag that is not a RibbonPanel does not
                            // block it.
                            if (ownerPanel == null || ((ownerPanel.ResizeStyle & resizeStyles) != resizeStyles))
                            {
                                resizeWidthOfPanel = widestItem.SubPanel.Resize(delta, RibbonResizePass.ResizeItemWidth);
                            }
                        }
                        // On the HideText pass, the sub-panel is asked to hide text for whatever
                        // width the resizing did not gain.
                        if (resizeWidthOfPanel < delta && pass == RibbonResizePass.HideText)
                        {
                            resizeWidthOfPanel += widestItem.SubPanel.Resize(delta - resizeWidthOfPanel, RibbonResizePass.HideText);
                        }

                        if (resizeWidthOfPanel > 0.0)
                        {
                            resized = true;
                        }
                    }
                }
                else
                {
                    // Desired width before any change, compared afterwards to decide whether the
                    // item shrank.
                    Size originalDesireSize = widestItem.Element.DesiredSize;
                    if (FlowPanel != null && FlowPanel.SubPanelResizeStyle != RibbonRowPanelResizeStyle.NeverShrink)
                    {
                        RibbonPanel ownerPanel = this.Tag as RibbonPanel;
                        RibbonResizeStyles resizeStyles = RibbonResizeStyles.NeverResizeItemWidth;
                        if (ownerPanel == null || ((ownerPanel.ResizeStyle & resizeStyles) != resizeStyles))
                        {
                            if (ResizeItemWidth(widestItem, newWidth))
                            {
                                // Remeasured so that the new Width or MaxWidth shows up in
                                // DesiredSize before the text check below.
                                widestItem.Element.Measure(widestItem.Element.DesiredSize);
                            }
                        }
                    }
                    // Hide the item text if space is not enough
                    if (widestItem.RequiredSize.Width > newWidth && pass == RibbonResizePass.HideText)
                    {
                        RibbonItem item = widestItem.Element.DataContext as RibbonItem;
                        RibbonItem itemData = item as RibbonItem;
                        // Only Large items whose ResizeStyle includes HideText lose their text.
                        if (item != null && itemData.Size == RibbonItemSize.Large && (itemData.ResizeStyle & RibbonItemResizeStyles.HideText) == RibbonItemResizeStyles.HideText)
                        {
                            RibbonItemStyle.SetIsItemTextVisible(widestItem.ContainerOrElement, false);
                            widestItem.Element.Measure(widestItem.Element.DesiredSize);
                        }
                    }
                    // An item counts as resized only if its desired width went down.
                    if (originalDesireSize.Width > widestItem.Element.DesiredSize.Width)
                    {
                        resized = true;
                    }
                }

                if (resized == false)
                {
                    break;
                }
                reScaledItems.Add(widestItem);
                // Re-sorted so that the next iteration looks at whichever item is now widest.
                RibbonUtil.StableSort<ItemElement>(columnItems, CompareItemWidth);
                previousItem = widestItem;
            }
            return reScaledItems;
        }
        /// <summary>
        /// Narrows a plain item toward newWidth by setting Width or MaxWidth, and returns true when
        /// it changed a value. Items that are collapsed, cannot resize width, have no RibbonItem
        /// data context, or already fit are left alone.
        /// </summary>
        private bool ResizeItemWidth(ItemElement itemElement, double newWidth)
        {
            if (itemElement == null)
            {
                return false;
            }
            RibbonItem item = itemElement.Element.DataContext as RibbonItem;
            if (item == null)
            {
                return false;
            }
            bool isCollapsed = itemElement.Container != null && itemElement.Container.IsCollapsed;
            if (itemElement.RequiredSize.Width > newWidth && isCollapsed == false && item.CanResizeWidth == true)
            {
                FrameworkElement ele = itemElement.ContainerOrElement;
                // The target never goes below the element's MinWidth.
                if (newWidth < ele.MinWidth)
                {
                    newWidth = ele.MinWidth;
                }
                // An explicit Width is overwritten directly; otherwise the width is capped through
                // MaxWidth.
                if (!double.IsNaN(ele.Width))
                {
                    ele.Width = Math.Max(0, newWidth);
                }
                else
                {
                    double minResizeWidth = itemElement.Container != null ? itemElement.Container.MinResizeRange : 0.0;
                    // MaxWidth is kept at least MinResizeRange above MinWidth: with MinWidth 40
                    // and a range of 20, a target of 50 gives 60, while a target of 70 gives 70.
                    ele.MaxWidth = (newWidth - ele.MinWidth < minResizeWidth) ? (ele.MinWidth + minResizeWidth) : newWidth;
                }
                return true;
            }
            return false;
        }
    }
}
