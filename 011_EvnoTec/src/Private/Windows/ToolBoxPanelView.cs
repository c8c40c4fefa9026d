/*
 * Measures and arranges a ribbon tool box panel as a grid. Items fill rows up to a configured
 * column count, and arranging then places them column by column so items at the same index line
 * up. MeasureItems rebuilds the inherited Rows list from the children and stores the total size in
 * RequiredSize, and ArrangeOverride reads those Rows, so measure must run first. The column count
 * is read again from the ToolBoxSettingsViewModel singleton on each access. With 1 to 5 columns a
 * separator gets a row of its own and spans the panel width; otherwise separators sit inline as
 * thin 3-unit vertical bars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// This Internal Class is defined as a subclass derived from PanelView class and some functions will be overrided. 
    /// ToolBoxPanelView defines a fundamental class for Ribbon.
    /// </summary>
    internal class ToolBoxPanelView : PanelView
    {
        #region Public Fields

        internal int ToolBoxPanelColumn
        {
            get
            {
                ToolBoxSettingsViewModel toolBoxSettingsViewModel = ToolBoxSettingsViewModel.Instance;
                int value = 0;
                string strColumn = toolBoxSettingsViewModel.SelectedColumn;
                // Only 1 to 5 are used as column counts. Any other number, or text that does not
                // parse, becomes 100, which also switches separators to the inline mode used
                // whenever the count is above 5.
                if (int.TryParse(strColumn, out value))
                {
                    if (value > 5 || value < 1)
                    {
                        value = 100;
                    }
                }
                else
                {
                    value = 100;
                }
                return value;
            }
        }

        #endregion Public Fields

        #region Public Methods

        /// <summary>
        /// This public method is to calculated the required size of panel, overrides the MeasureItems method of the parent class. 
        /// </summary>
        /// <param name="availableSize">avaiable size for arranging the panel </param>
        /// <param name="children">UIElementCollection object for all UIElements </param>
        /// <param name="start">the first index of which children will be measure </param>
        /// <param name="end">the second index of which children will be measure </param>
        /// <returns> the required size of panel </returns>
        protected override Size MeasureItems(Size availableSize, UIElementCollection children, int start, int end)
        {
            Size extent = new Size(0, 0);

            // refresh rows setting before start calculating
            Rows.Clear();

            // create a new blank row
            PanelRow row = new PanelRow();

            // rowWidth is the running width of the current row, used for extent.Width when the row
            // is closed.
            double rowWidth = 0;
            for (int i = start; i <= end && i <= children.Count; i++)
            {
                FrameworkElement child = children[i] as FrameworkElement;

                // end is clamped to the last child so the i == end checks below can close the
                // final row.
                if (end > (children.Count - 1))
                {
                    end = children.Count - 1;
                }

                // Children that are not FrameworkElements, or whose data is a row, panel or
                // sub-panel marker, are skipped without being measured or placed in a row.
                if (child != null && !(child.DataContext is RibbonRowBreak) && !(child.DataContext is RibbonPanelBreak)
                    && !(child.DataContext is RibbonSubPanelStart) && !(child.DataContext is RibbonSubPanelEnd))
                {
                    // In column mode a separator closes the current row and goes into a row of its
                    // own. A pending row is added only while its height is positive, so an empty
                    // one is dropped.
                    if (child.DataContext is ToolBoxSeparator && ToolBoxPanelColumn <= 5)
                    {
                        extent.Width = Math.Max(rowWidth, extent.Width);

                        // should add the last row to layout first
                        if (row.Height > 0)
                        {
                            extent.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                            Rows.Add(row);
                        }

                        // prepare a row for separator
                        row = new PanelRow();
                        rowWidth = 0;

                        // for defend continue separator
                        if (Rows.Count != 0)
                        {
                            PanelRow preRow = Rows[Rows.Count - 1];
                            // The separator is kept only when the previous row does not already
                            // end in one, so a run of separators collapses to one. A separator
                            // that comes before any row has been added is neither measured nor
                            // kept.
                            if (preRow.Items.Count == 0 || !(preRow.Items[preRow.Items.Count - 1].Element.DataContext is EvnoTec.Windows.ToolBoxSeparator))
                            {
                                child.Measure(availableSize);

                                rowWidth += child.DesiredSize.Width;
                                row.Height = Math.Max(child.DesiredSize.Height, row.Height);

                                ItemElement item = new ItemElement(child);
                                if (item != null)
                                {
                                    item.IsFirstItemOfRow = row.Items.Count == 0;
                                    row.Items.Add(item);
                                }

                                extent.Width = Math.Max(rowWidth, extent.Width);

                                // should add the last row to layout first
                                if (row.Height > 0)
                                {
                                    extent.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                                }

                                // The separator row is added even if its height is 0, but the
                                // height total grows only when the height is positive.
                                Rows.Add(row);

                                // prepare a row for separator
                                row = new PanelRow();
                                rowWidth = 0;
                            }
                        }

                        continue;
                    }

                    RibbonItem currentItem = child.DataContext as RibbonItem;
                    // Hidden ribbon items are not measured and take no cell. If the hidden item is
                    // the last one, a row that already has items is closed here, because the
                    // closing check further down is not reached.
                    if (currentItem != null && !currentItem.IsVisible)
                    {
                        if (i == end && row.Items.Count != 0)
                        {
                            extent.Width = Math.Max(rowWidth, extent.Width);

                            // should add the last row to layout first
                            if (row.Height > 0)
                            {
                                extent.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                            }

                            Rows.Add(row);

                            // prepare a row for separator
                            row = new PanelRow();
                            rowWidth = 0;
                        }

                        continue;
                    }

                    child.Measure(availableSize);

                    // Separators that reach this point are in inline mode and count a fixed 3
                    // units, matching the 3-unit slot they get when arranged.
                    if (child.DataContext is ToolBoxSeparator)
                    {
                        rowWidth += 3;
                    }
                    else
                    {
                        rowWidth += child.DesiredSize.Width;
                    }

                    row.Height = Math.Max(child.DesiredSize.Height, row.Height);

                    ItemElement itemElementt = new ItemElement(child);
                    if (itemElementt != null)
                    {
                        // Only the first item put into a row is marked as first.
                        itemElementt.IsFirstItemOfRow = row.Items.Count == 0;
                        row.Items.Add(itemElementt);
                    }

                    // A row closes when it holds ToolBoxPanelColumn items or at the last index, so
                    // with 100 columns nearly all items share one row.
                    if (row.Items.Count == ToolBoxPanelColumn || i == end)
                    {
                        extent.Width = Math.Max(rowWidth, extent.Width);

                        // should add the last row to layout first
                        if (row.Height > 0)
                        {
                            extent.Height += row.Height + RowMargin.Top + RowMargin.Bottom;
                        }

                        Rows.Add(row);

                        // create another row
                        row = new PanelRow();
                        rowWidth = 0;
                    }
                }
            }

            // 删除最后一条分隔符
            if (Rows.Count > 0)
            {
                PanelRow lastRow = Rows[Rows.Count - 1];
                // A row whose last item is a separator is removed as a whole, so the panel does
                // not end on a separator row.
                if (lastRow.Items.Count != 0 && lastRow.Items[lastRow.Items.Count - 1].Element.DataContext is ToolBoxSeparator)
                {
                    Rows.Remove(lastRow);
                }
            }

            // calculate the max width of all columns
            double maxColumnWidth = 0;
            // Each column is as wide as its widest non-separator item, and these widths are
            // summed. Example: rows [40, 60] and [50, 30] give columns 50 and 60, so 110 replaces
            // the widest row total of 100.
            for (int columnIndex = 0; columnIndex < ToolBoxPanelColumn; columnIndex++)
            {
                double columnWidth = 0;
                foreach (var rw in Rows)
                {
                    if (rw?.Items != null && rw.Items.Count > columnIndex && !(rw.Items[columnIndex].Element.DataContext is EvnoTec.Windows.ToolBoxSeparator))
                    {
                        columnWidth = Math.Max(rw.Items[columnIndex].RequiredSize.Width, columnWidth);
                    }
                }

                maxColumnWidth += columnWidth;
            }

            extent.Width = Math.Max(extent.Width, maxColumnWidth);
            // The panel stays at least ToolBoxPanelViewMinHeight (30) tall even with no rows.
            extent.Height = Math.Max(extent.Height, ToolBoxPanelViewMinHeight);

            // save the required size for layout
            this.RequiredSize = extent;

            return extent;
        }

        #endregion Public Methods

        #region Internal Method

        /// <summary>
        /// This method is to layout the panel with the columnwidth.
        /// </summary>
        /// <param name="finalSize">the size of the final view </param>
        /// <returns> the size of resulting view </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // calculate the location of every item
            Size extent = ArrangeChildrenWithColumnAlignment(new Rect(finalSize));

            // The whole final size is reported, not the extent measured for the rows.
            return finalSize;
        }

        /// <summary>
        /// Walks Rows column by column. For each item index it goes down the rows, then moves X
        /// right by that column's widest item. It depends on Rows and each item's RequiredSize from
        /// MeasureItems.
        /// </summary>
        private Size ArrangeChildrenWithColumnAlignment(Rect rect)
        {
            Size extent = new Size();
            Rect row = new Rect();
            row.X = rect.X;

            int maxRowItemCount = 0;
            foreach (PanelRow r in Rows)
            {
                if (r != null)
                {
                    if (r.Items != null)
                    {
                        maxRowItemCount = Math.Max(maxRowItemCount, r.Items.Count);
                    }

                    if (r.Height > 0)
                    {
                        extent.Height += r.Height + RowMargin.Top + RowMargin.Bottom;
                    }
                }
            }

            // column align
            for (int i = 0; i < maxRowItemCount; i++)
            {
                row.Y = rect.Y;

                // Each column is at least StaticItemWidth wide, even when all its items are
                // narrower.
                double maxColumnWidth = StaticItemWidth;

                foreach (PanelRow r in Rows)
                {
                    // Rows with zero height are skipped and take no vertical space, matching how
                    // MeasureItems counted them.
                    if (r.Height > 0)
                    {
                        // Rebinding the Y position of rect for first item in each row
                        row.Y += RowMargin.Top;
                        row.Height = r.Height;

                        if (r?.Items != null && r.Items.Count > i)
                        {
                            ItemElement item = r.Items[i];

                            if (item != null)
                            {
                                row.Width = item.RequiredSize.Width;

                                // Separators set their own size and never widen the column. In row
                                // mode a separator is stretched to the full panel width; in inline
                                // mode it is 1 unit wide and full panel height inside a 3-unit
                                // slot.
                                if (item.Element.DataContext is ToolBoxSeparator)
                                {
                                    if (ToolBoxPanelColumn <= 5)
                                    {
                                        item.Element.Width = rect.Width;
                                        row.Width = rect.Width;
                                    }
                                    else
                                    {
                                        item.Element.Width = 1;
                                        item.Element.Height = rect.Height;
                                        row.Width = 3;
                                    }
                                }
                                else
                                {
                                    maxColumnWidth = Math.Max(maxColumnWidth, row.Width);
                                }

                                if (item.IsSubPanel)
                                {
                                    Rect rcParent = row;

                                    double rowPanelHeight = item.RequiredSize.Height + RowPanelMargin.Top + RowPanelMargin.Bottom;
                                    //Change the position of sub-panel in collapsed mode to be vertically-centered.
                                    if (rowPanelHeight < rcParent.Height)
                                    {
                                        // Centering is skipped when the sub-panel's row panel is
                                        // top-justified. Example: row height 40 and sub-panel
                                        // height 24 plus margins 2 and 2 gives 28, so the
                                        // sub-panel moves down (40-28)/2 = 6.
                                        if (null == item?.SubPanel || null == item.SubPanel.RowPanel || !item.SubPanel.RowPanel.IsTopJustified)
                                        {
                                            rcParent.Y += (rcParent.Height - rowPanelHeight) / 2;
                                        }
                                    }

                                    rcParent.X += RowPanelMargin.Left;
                                    rcParent.Y += RowPanelMargin.Top;
                                    rcParent.Height -= RowPanelMargin.Bottom;

                                    // A sub-panel arranges its own children inside the
                                    // margin-adjusted rect instead of being arranged as one
                                    // element.
                                    item.SubPanel.ArrangeChildren(rcParent);
                                }
                                else
                                {
                                    item.Element.Arrange(CalculateChildRect(item, row));
                                }
                            }
                        }

                        // Y moves past the row and its bottom margin, and the top margin is added
                        // when the next row starts.
                        row.Y += (row.Height + RowMargin.Bottom);
                    }
                }

                // add max width for current column
                row.X += maxColumnWidth;
            }

            return extent;
        }

        /// <summary>
        /// Calculate the location of the children.
        /// </summary>
        /// <param name="childItem">the childitem </param>
        /// <param name="visibleRect">the visible rect of childitem </param>
        /// <returns>the rect which a passedin rect is calculated</returns>
        private Rect CalculateChildRect(ItemElement childItem, Rect visibleRect, bool bIsFloat = false)
        {
            Rect childRect = visibleRect;

            if (childItem != null && !childItem.IsSubPanel)
            {
                // The slot is changed only when the item is shorter than it; otherwise the row
                // rect is used as it is.
                if (childItem.RequiredSize.Height < visibleRect.Height)
                {
                    bool isSeparator = false;

                    // If item is strange very much, not process it especially
                    if (null != childItem.Element
                        && null != childItem.Element.DataContext
                        && childItem.Element.DataContext is ToolBoxSeparator)
                    {
                        isSeparator = true;
                    }

                    if (!isSeparator)
                    {
                        // The parent ribbon's orientation decides which ComponentManager setting
                        // applies.
                        RibbonControl rParent = RibbonControl.GetParentRibbonControl(childItem.ContainerOrElement);
                        if (null != rParent)
                        {
                            if ((rParent.RibbonOrientation == System.Windows.Controls.Orientation.Vertical
                                && ComponentManager.AreItemsTopJustifiedInVerticalRibbon) ||
                                (rParent.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal
                                && ComponentManager.UseOriginalImageSize))
                            {
                                // The rect moves up by half the spare height and keeps the slot
                                // height. Example: a 40-tall slot with a 30-tall item moves Y up
                                // by 5.
                                childRect.Y -= (childRect.Height - childItem.RequiredSize.Height) / 2;
                                return childRect;
                            }
                        }

                        // With bIsFloat set, the same shift applies when UseOriginalImageSize is
                        // on, whenever the parent check above did not already return.
                        if (bIsFloat && ComponentManager.UseOriginalImageSize)
                        {
                            childRect.Y -= (childRect.Height - childItem.RequiredSize.Height) / 2;
                        }
                    }
                }
            }

            return childRect;
        }
        #endregion

        #region Internal Fields
        private readonly double ToolBoxPanelViewMinHeight = 30;
        #endregion
    }
}
