/*
 * Lays out a ribbon's panels in a stack and, during measure, shrinks them step by step when they
 * do not fit the available space. MeasureOverride pairs each child with the RibbonPanelControl in
 * its template. On every measure after the first it restores the panels to full size, then
 * measures all children at unbounded size and compares the total with the constraint. Horizontal
 * ribbons either trim title bars in fixed steps or run each RibbonResizePass, re-sorting the
 * panels with the matching priority comparer. Vertical ribbons collapse, resize, wrap and collapse
 * again against the scroll viewer height. CollapsePanel, UncollapsePanel and CheckPanelsHeight
 * switch IsCollapsedByResizing and remeasure, and OnRender can request one more measure when the
 * parent turns out narrower than the panels.
 */
using System;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using EvnoTec.Windows;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Measure, render and hit testing live here; arrangement is the base StackPanel's. Measuring
    /// follows RibbonControl.RibbonOrientation, while FindClosestElement follows this panel's own
    /// Orientation.
    /// </summary>
    internal class ToolBoxPanelListView : StackPanel
    {
        /// <summary>
        /// OnRender acts only on an exact false or true, so the default null triggers neither of
        /// its branches.
        /// </summary>
        internal bool? IsUpdateNecessaryAfterResize { get; set; }
        /// <summary>
        /// Looked up again from this element on every access and never cached. When it is null,
        /// MeasureOverride behaves as a plain StackPanel.
        /// </summary>
        internal RibbonControl RibbonControl
        {
            get
            {
                return RibbonControl.GetParentRibbonControl(this);
            }
        }
        /// <summary>
        /// Set at the start of every measure call; nothing in this class reads it.
        /// </summary>
        internal bool IsMeasuredInsideScrollViewer { get; set; }
        /// <summary>
        /// True until a measure reaches the final remeasure. While true, measure skips undoing
        /// earlier resizing and skips UpdateGroupLocation, because nothing has been shrunk yet.
        /// </summary>
        internal bool IsNeverResized { get; set; } = true;
        /// <summary>
        /// NaN until OnRender first forces a remeasure. OnRender checks for NaN before comparing,
        /// so the first render alone can never set the update flag.
        /// </summary>
        internal double LastRenderedWidth { get; set; } = Double.NaN;

        /// <summary>
        /// Returns the summed widths and largest height of the children when horizontal, or the
        /// largest width and summed heights when vertical. Resizing changes the panel views, title
        /// bar MaxWidth values and collapse flags as a side effect, and those changes persist into
        /// the next measure. The undo step near the top of the next measure exists for this reason.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            IsMeasuredInsideScrollViewer = true;

            // Without a ribbon there is no orientation or priority data, so the base measure is
            // used. IsNeverResized is left as it is.
            if (this.RibbonControl == null)
                return base.MeasureOverride(constraint);

            bool isHorizontal = this.RibbonControl.RibbonOrientation == Orientation.Horizontal;

            // In a horizontal ribbon using HidePanel auto-hide, only title bars are trimmed.
            // Earlier panel resizing is also not undone in that mode.
            bool allowPanelNeverHideTitleBar = isHorizontal && RibbonControl.AutoHideMode == RibbonAutoHideMode.HidePanel;

            List<PanelElement> panelElements = new List<PanelElement>();
            // A template that has not been applied yet is forced with ApplyTemplate before
            // retrying. If any child still has no RibbonPanelControl, the whole measure falls back
            // to the base measure, and no panel is resized.
            foreach (FrameworkElement child in InternalChildren)
            {
                RibbonPanelControl panel = RibbonUtil.GetDescendantByType(child, typeof(RibbonPanelControl)) as RibbonPanelControl;
                if (panel == null)
                {
                    child.ApplyTemplate();
                    panel = RibbonUtil.GetDescendantByType(child, typeof(RibbonPanelControl)) as RibbonPanelControl;
                    if (panel == null)
                        return base.MeasureOverride(constraint);
                }

                panelElements.Add(new PanelElement(child, panel));
            }

            // Restores every visible panel to full size before shrinking again. Without this, each
            // measure would start from already reduced widths and the reductions would pile up.
            // Collapsed children are skipped.
            if (IsNeverResized == false)
            {
                foreach (PanelElement panelElement in panelElements)
                {
                    if (panelElement.Element.Visibility == Visibility.Collapsed)
                        continue;

                    // Panel views and collapse flags are reset only outside HidePanel horizontal
                    // mode; title bars are reset in both modes.
                    if (allowPanelNeverHideTitleBar == false)
                    {
                        if (panelElement.PanelControl.PanelView != null)
                            panelElement.PanelControl.PanelView.UndoResize();

                        UncollapsePanel(panelElement);
                    }

                    // Remeasure the title bar based on the new constraint
                    FrameworkElement panelTitleBar = panelElement.PanelControl.PanelTitleBar;
                    FrameworkElement panelTitleBarTextDockPanel = panelElement.PanelControl.PanelTitleBarTextDockPanel;
                    FrameworkElement panelTitleBarText = panelElement.PanelControl.PanelTitleBarTextBlock;

                    if (panelTitleBar != null && panelTitleBarTextDockPanel != null && panelTitleBarText != null)
                    {
                        panelTitleBarTextDockPanel.MaxWidth = double.PositiveInfinity;
                        panelTitleBar.Measure(new Size(3000, constraint.Height));
                        ToolTipService.SetIsEnabled(panelTitleBarText, false);
                    }
                }
            }

            // create a new constraint with an infinite width to find out how much space
            //is needed to render all of the panels horizontally.
            Size newConstraint = new Size(double.MaxValue, double.PositiveInfinity);
            // Children are measured with unbounded width so the total reflects the full size of
            // every panel before any shrinking.
            Size childSize = new Size(0, 0);
            for (int i = 0; i < this.InternalChildren.Count; i++)
            {
                FrameworkElement child = this.InternalChildren[i] as FrameworkElement;
                if (child == null)
                    continue;

                // UpdateGroupLocation runs only on measures after the first, and only for children
                // whose DataContext is a RibbonPanel with a Source.
                if (IsNeverResized == false)
                {
                    if (child.DataContext != null)
                    {
                        RibbonPanel panel = child.DataContext as RibbonPanel;
                        if (panel?.Source != null)
                            panel.Source.UpdateGroupLocation();
                    }
                }

                child.Measure(newConstraint);
                if (isHorizontal)
                {
                    childSize.Width += child.DesiredSize.Width;
                    childSize.Height = Math.Max(child.DesiredSize.Height, childSize.Height);
                }
                else
                {
                    childSize.Width = Math.Max(child.DesiredSize.Width, childSize.Width);
                    childSize.Height += child.DesiredSize.Height;
                }
            }

            // The width excess decides all horizontal work and the vertical width step. For
            // example, children totalling 900 in an 800 constraint give 100. In vertical mode it
            // is also computed from width.
            double neededChange = childSize.Width - constraint.Width;
            // A fitting horizontal ribbon returns here, before the final remeasure. IsNeverResized
            // therefore keeps its value.
            if (neededChange <= 0 && isHorizontal)
                return childSize;

            int lastPanel = panelElements.Count;
            if (isHorizontal)
            {
                // Reversing makes trimming start from the last panel. The stable sorts below keep
                // this reversed order among panels with equal priority.
                panelElements.Reverse();

                if (allowPanelNeverHideTitleBar)
                {
                    // Two rounds: first each title bar is offered a cut based on 50, then on 25.
                    // Example: a title of 120 with neededChange 30 gives a cut of min(max(120 −
                    // 50, 0), 30) = 30. A title no wider than the step gives 0 and is skipped in
                    // that round.
                    double[] resizeAmountSizes = new double[] { 50, 25 };
                    foreach (double amount in resizeAmountSizes)
                    {
                        foreach (PanelElement panel in panelElements)
                        {
                            RibbonPanel rp = panel.Element.DataContext as RibbonPanel;
                            // Panels marked NeverTrimTitle keep their full title.
                            if (rp != null && (rp.ResizeStyle & RibbonResizeStyles.NeverTrimTitle) == RibbonResizeStyles.NeverTrimTitle)
                                continue;

                            FrameworkElement panelTitleBar = panel.PanelControl.PanelTitleBar;
                            if (panelTitleBar == null)
                                continue;

                            double oldTitleWidth = panelTitleBar.DesiredSize.Width;
                            double newTitleWidth = Math.Min(Math.Max(panelTitleBar.DesiredSize.Width - amount, 0), neededChange);
                            if (newTitleWidth <= 0)
                                continue;

                            FrameworkElement titleBarTextDockPanel = panel.PanelControl.PanelTitleBarTextDockPanel;
                            if (titleBarTextDockPanel == null || panel.PanelControl.PanelTitleBarTextBlock == null)
                                continue;

                            double controlWidth = titleBarTextDockPanel.DesiredSize.Width;
                            titleBarTextDockPanel.MaxWidth = Math.Max(controlWidth - newTitleWidth, 0);
                            // The dock panel and title bar are remeasured at their previous
                            // desired sizes so DesiredSize picks up the lower MaxWidth. The gain
                            // counted on the next line is measured, not assumed.
                            titleBarTextDockPanel.Measure(titleBarTextDockPanel.DesiredSize);
                            panelTitleBar.Measure(panelTitleBar.DesiredSize);
                            neededChange -= Math.Max(oldTitleWidth - panelTitleBar.DesiredSize.Width, 0.0);
                            if (neededChange <= 0)
                                break;
                        }

                        // The inner break leaves only one round, so the outer loop must also stop
                        // once the excess is gone.
                        if (neededChange <= 0)
                            break;
                    }
                }
                else
                {
                    // The passes run in the enum's declared order. Before each pass the list is
                    // re-sorted ascending by that pass's priority, and ties keep the previous
                    // order because the sort is stable.
                    RibbonResizePass[] passes = (RibbonResizePass[])Enum.GetValues(typeof(RibbonResizePass));
                    foreach (RibbonResizePass pass in passes)
                    {
                        // Sort list
                        switch (pass)
                        {
                            case RibbonResizePass.ResizeItemWidth:
                                RibbonUtil.StableSort(panelElements, CompareResizeControlPriority);
                                break;
                            case RibbonResizePass.HideText:
                                RibbonUtil.StableSort(panelElements, CompareHideTextPriority);
                                break;
                            case RibbonResizePass.ChangeImageSize:
                                RibbonUtil.StableSort(panelElements, CompareChangeSizePriority);
                                break;
                            case RibbonResizePass.CollapseItem:
                                RibbonUtil.StableSort(panelElements, CompareCollapseItemPriority);
                                break;
                            case RibbonResizePass.CollapsePanel:
                                RibbonUtil.StableSort(panelElements, CompareCollapsePriority);
                                break;
                        }
                        // Do one pass
                        foreach (PanelElement panel in panelElements)
                        {
                            // The panel's ResizeStyle flags can exclude it from this pass; see
                            // CanResizePanel.
                            if (!CanResizePanel(panel.Element, pass))
                                continue;

                            PanelView panelView = panel.PanelControl.PanelView;
                            FrameworkElement panelTitleBar = panel.PanelControl.PanelTitleBar;
                            FrameworkElement panelViewOuterBorder = panel.PanelControl.PanelViewOuterBorder;
                            if (panelView == null || panelTitleBar == null || panelViewOuterBorder == null)
                                continue;

                            // Don't trim the title bar if it size is needed to accommodate the
                            // minimum width of the ribbon panel view.
                            bool trimTitleBar = true;
                            // Trimming is allowed unless the panel's ResizeStyle has
                            // NeverTrimTitle. A DataContext that is not a RibbonPanel also allows
                            // trimming.
                            RibbonPanel ribbonPanel = panel.Element.DataContext as RibbonPanel;
                            if (ribbonPanel != null)
                                trimTitleBar = (ribbonPanel.ResizeStyle & RibbonResizeStyles.NeverTrimTitle) == 0;

                            // get cached desired sizes just as a temporary measure to see if we need
                            // to measure it again
                            double oldTitleWidth = panelTitleBar.DesiredSize.Width;
                            // The panel is as wide as the wider of its title bar and body, so both
                            // widths are saved to compute the net gain later.
                            double oldPanelWidth = panelViewOuterBorder.DesiredSize.Width;

                            // Calculate how much we want to reduce the size
                            double newTitleWidth = 0;
                            // newTitleWidth is the amount cut from the title, and resizeWidth is
                            // the amount asked of the body. The CollapsePanel pass asks the body
                            // for as much as is needed, up to its full width.
                            double resizeWidth = 0;

                            // if we need to resize the panel and put a toggle button at the end
                            if (pass == RibbonResizePass.CollapsePanel)
                            {
                                // place everything on 1 line.
                                resizeWidth = Math.Min(panelViewOuterBorder.DesiredSize.Width, neededChange);
                            }
                            else if (trimTitleBar)
                            {
                                // There may be extra space in the panel title bar. If so,
                                // then use it instead, and then resize the panel title bar
                                // if size is left.
                                if (panelViewOuterBorder.DesiredSize.Width > panelTitleBar.DesiredSize.Width)
                                {
                                    // When the body is wider than the title, the body alone
                                    // decides the width, so only the body is asked to shrink.
                                    resizeWidth = Math.Min(panelViewOuterBorder.DesiredSize.Width, neededChange);
                                }
                                else
                                {
                                    newTitleWidth = Math.Min(panelTitleBar.DesiredSize.Width, neededChange);
                                    // Example: title 200, body 150, need 80. The title is cut by
                                    // 80 to 120, and the body must lose max(80 − (200 − 150), 0) =
                                    // 30 to reach 120 as well.
                                    resizeWidth = Math.Max(newTitleWidth - (panelTitleBar.DesiredSize.Width - panelViewOuterBorder.DesiredSize.Width), 0);
                                }
                            }
                            else
                            {
                                // With the title kept whole, only the part of the body wider than
                                // the title can be gained. Example: body 300, title 100, need 500
                                // gives 200.
                                resizeWidth = Math.Min(Math.Max(panelViewOuterBorder.DesiredSize.Width - panelTitleBar.DesiredSize.Width, 0), neededChange);
                            }

                            double panelViewWidthDiff = 0;
                            // Reductions no larger than PanelView.MinReduceWidth are not
                            // attempted.
                            if (resizeWidth > PanelView.MinReduceWidth)
                            {
                                // Do the resizing now
                                panelViewWidthDiff = pass != RibbonResizePass.CollapsePanel
                                    ? panelView.Resize(resizeWidth, pass)
                                    : CollapsePanel(panel);

                                // Indicate item needs to be remeasured if any action was taken
                                if (panelViewWidthDiff > 0)
                                    panel.Element.Measure(panel.Element.DesiredSize);

                                // This replaces any earlier title cut. The title is cut only down
                                // to the body's current desired width; for example, a title of 200
                                // over a body now 120 is cut by 80.
                                newTitleWidth = Math.Max(oldTitleWidth - panelViewOuterBorder.DesiredSize.Width, 0);
                            }

                            double titleWidthDiff = 0;
                            if (newTitleWidth > 0)
                            {
                                FrameworkElement titleBarTextDockPanel = panel.PanelControl.PanelTitleBarTextDockPanel;
                                FrameworkElement titleBarTextBlock = panel.PanelControl.PanelTitleBarTextBlock;
                                if (titleBarTextDockPanel != null && titleBarTextBlock != null)
                                {
                                    double controlWidth = titleBarTextDockPanel.DesiredSize.Width;
                                    // The trim works by capping the dock panel's MaxWidth.
                                    // titleWidthDiff records the requested cut, not a measured
                                    // one, and the tooltip is turned on so the trimmed text can
                                    // still be read.
                                    titleBarTextDockPanel.MaxWidth = Math.Max(controlWidth - newTitleWidth, 0);
                                    titleBarTextDockPanel.Measure(titleBarTextDockPanel.DesiredSize);
                                    panelTitleBar.Measure(panelTitleBar.DesiredSize);
                                    titleWidthDiff = newTitleWidth;

                                    ToolTipService.SetIsEnabled(titleBarTextBlock, true);
                                }
                            }

                            // The gain is the drop in max(body, title). Example: body 150, title
                            // 200 gives 200. Cutting the body by 30 and the title by 80 gives
                            // max(120, 120), so the offset is 80. Shrinking only the body while
                            // the title stays wider gives 0.
                            double panelNewWidth = Math.Max(oldPanelWidth, oldTitleWidth);
                            double lhsPanelWidth = Math.Max(oldPanelWidth - panelViewWidthDiff, 0);
                            double rhsPanelWidth = Math.Max(oldTitleWidth - titleWidthDiff, 0);
                            double neededChangeOffset = Math.Max(panelNewWidth - Math.Max(lhsPanelWidth, rhsPanelWidth), 0);
                            neededChange -= neededChangeOffset;
                            // Stops this pass once the excess is gone. The check after the loop
                            // then skips the remaining passes.
                            if (neededChange <= 0)
                                break;
                        }
                        if (neededChange <= 0)
                            break;
                    }
                }
            }
            else
            {

                // # First, lets figure out if we need to collapse the ribbon panels...

                Size newConstraintForHeight = constraint;

                // The height budget is the scroll viewer height less three main-panel border
                // heights, clamped at zero.
                if (this.RibbonControl != null)
                    newConstraintForHeight.Height = Math.Max(0, this.RibbonControl.ScrollViewerHeight - RibbonWidgetUIResource.RibbonMainPanelBorderTopBottomHeight * 3);

                // A negative value is the height overflow the steps below must recover.
                double visibleHeight = newConstraintForHeight.Height - childSize.Height;

                // Returns early only when both width and height fit. The final remeasure is
                // skipped and IsNeverResized keeps its value.
                if (neededChange <= 0 && visibleHeight >= 0)
                    return childSize;

                // it doesn't fit so lets figure out which panels we need to collapse first

                // FIRST try to collapse a minimized panel
                List<PanelElement> panelByCollapsePriority = new List<PanelElement>();
                // The copy lets the collapse sort leave panelElements in its own order for the
                // resize sort.
                foreach (PanelElement panel in panelElements)
                {
                    panelByCollapsePriority.Add(panel);
                }

                // Sort by collapse order
                RibbonUtil.StableSort(panelByCollapsePriority, CompareCollapsePriorityForVertical);

                // The comparer sorts by descending CollapsePanelPriority. CheckPanelsHeight
                // collapses panels in that order and returns the height it recovered, which is
                // added to the budget.
                visibleHeight += CheckPanelsHeight(visibleHeight, panelByCollapsePriority, newConstraintForHeight);

                // # Second, try to resize the panels
                if (neededChange > PanelView.MinReduceWidth)
                {
                    // sort all panels by ResizeItemWidthPriority
                    RibbonUtil.StableSort(panelElements, CompareResizeItemWidthPriorityForVertical);

                    // After the stable sort, panels with higher ResizeItemWidthPriority are
                    // handled first. Only panels wider than the constraint that are not already
                    // collapsed are handled.
                    foreach (PanelElement panel in panelElements)
                    {
                        if (panel?.Element == null)
                            continue;

                        if (panel.Element.DesiredSize.Width <= constraint.Width)
                            continue;

                        if (panel.PanelControl == null || panel.PanelControl.IsCollapsedByResizing)
                            continue;

                        PanelView panelView = panel.PanelControl.PanelView;
                        if (panelView == null)
                            continue;

                        // get cached desired sizes just as a temporary measure to see if we need
                        // to measure it again
                        double oldPanelWidth = panel.Element.DesiredSize.Width - newConstraintForHeight.Width;

                        // oldPanelWidth is the panel's excess over the constraint width. For
                        // example, a desired width of 400 in 300 gives 100. Excesses at or below
                        // MinReduceWidth are left alone.
                        if (oldPanelWidth <= PanelView.MinReduceWidth)
                            continue;

                        // True when the panel is marked NeverCollapsePanel. Wrapping is then
                        // accepted even when it costs more height than remains, since collapsing
                        // is not an option.
                        bool needToCollapsePanel = !CanResizePanel(panel.Element, RibbonResizePass.CollapsePanel);

                        // Calculate how much we want to reduce the size
                        double newPanelWidth = 0;

                        Size lastDesiredSize = panel.Element.DesiredSize;

                        // When panel is more than predefined pixels bigger than the control, start reducing the width of the
                        // ribbon panel so it takes less space:
                        // Resize priority: 1. Reduce the size of the controls 2. Hide the text of controls
                        newPanelWidth = panelView.ResizeFoldPanelToDefaultSize(oldPanelWidth, RibbonResizePass.ResizeItemWidth);

                        // newPanelWidth accumulates the width recovered so far. Text is hidden
                        // only when more than MinReduceWidth of excess remains after resizing item
                        // widths.
                        if ((oldPanelWidth - newPanelWidth) > PanelView.MinReduceWidth)
                        {
                            newPanelWidth += panelView.ResizeFoldPanelToDefaultSize(oldPanelWidth, RibbonResizePass.HideText);
                        }

                        // Indicate item needs to be remeasured if any action was taken
                        if (newPanelWidth > 0)
                        {
                            // The element is remeasured at its current width with unbounded
                            // height, and any drop in height is credited back to the budget.
                            panel.Element.Measure(new Size(panel.Element.DesiredSize.Width, double.PositiveInfinity));
                            //The panel might have reduced in size after measure, so performs necessary calculations and update lastDesiredSize.
                            visibleHeight += lastDesiredSize.Height - panel.Element.DesiredSize.Height;
                            lastDesiredSize = panel.Element.DesiredSize;
                        }

                        // Check for panel needing item wrapping or still needing reduction.
                        bool needMoreResizing = false;
                        // Wrapping trades width for height. It is tried only while height remains
                        // or the panel cannot be collapsed, and only when meaningful excess is
                        // left.
                        if (((visibleHeight > 0) || needToCollapsePanel) && ((oldPanelWidth - newPanelWidth) > PanelView.MinReduceWidth))
                        {
                            // Resize priority: 3. wrap the items so they use less width and more height (this will hopefully shorten the width).
                            double newExtraHeight = 0;
                            double wrapWidthDelta = 0;
                            wrapWidthDelta = panelView.WrapItems(oldPanelWidth - newPanelWidth, false);
                            if (wrapWidthDelta > 0)
                            {
                                //Call panel.Element.Measure to know the new desired height required after reducing width / wrapping.
                                panel.Element.Measure(new Size(panel.Element.DesiredSize.Width, double.PositiveInfinity));
                                // We need to check to see if there is enough remaining space available before we add this height.
                                // if there isn't we need to undo the wrapping, or we won't know which panel to collapse first
                                newExtraHeight = panel.Element.DesiredSize.Height - lastDesiredSize.Height;
                                // The wrap is kept if its extra height fits the budget, or if the
                                // panel cannot be collapsed. Otherwise the budget would go
                                // negative with no way of choosing which panel to collapse.
                                if (newExtraHeight <= visibleHeight || needToCollapsePanel)
                                {
                                    visibleHeight -= newExtraHeight;
                                    needMoreResizing = true;
                                }
                                else // we need to reverse the wrapping because the height is no longer working.
                                {
                                    // Undoes the wrap and restores the previous size. Its width
                                    // gain is zeroed so it is not counted.
                                    panelView.MeasureItemsToUndoWrap(lastDesiredSize);
                                    panel.Element.Measure(lastDesiredSize);
                                    wrapWidthDelta = 0;
                                }
                                newPanelWidth += wrapWidthDelta;
                                lastDesiredSize = panel.Element.DesiredSize;
                            }
                        }

                        // Check again for panel needing further reduction
                        if ((oldPanelWidth - newPanelWidth) > PanelView.MinReduceWidth)
                        {
                            // The excess still to remove at each step is oldPanelWidth −
                            // newPanelWidth − resizeWidthDelta.
                            double resizeWidthDelta = 0;
                            // Resize priority: 4. Run every allowed resize pass except collapsing the panel until it fits.
                            RibbonResizePass[] passes = (RibbonResizePass[])Enum.GetValues(typeof(RibbonResizePass));
                            foreach (RibbonResizePass pass in passes)
                            {
                                if (!CanResizePanel(panel.Element, pass))
                                    continue;

                                // The CollapsePanel pass is skipped here; collapsing is decided
                                // further down. Each Resize call asks only for the excess that is
                                // still left.
                                if (pass != RibbonResizePass.CollapsePanel)
                                    resizeWidthDelta += panelView.Resize(oldPanelWidth - newPanelWidth - resizeWidthDelta, pass);

                                if ((oldPanelWidth - newPanelWidth - resizeWidthDelta) <= PanelView.MinReduceWidth)
                                    break;
                            }
                            // Rebuild the rows if the items were wrapped before and have been resized since.
                            if (resizeWidthDelta > 0 && needMoreResizing)
                            {
                                // The argument is minus the remaining excess. For example, old
                                // 100, new 40 and delta 30 give −30.
                                panelView.RebuildRows(newPanelWidth + resizeWidthDelta - oldPanelWidth);
                            }
                            // Resize priority: 5. Put the collapsed controls onto another set of rows (in other words, wrap the items) in order to
                            // find more space to make the ribbon panel fit in the visible ribbon window.
                            if ((visibleHeight > 0 || needToCollapsePanel) && ((oldPanelWidth - newPanelWidth - resizeWidthDelta) > PanelView.MinReduceWidth))
                            {
                                // The second wrap passes true and runs only under the same height
                                // conditions as the first.
                                resizeWidthDelta += panelView.WrapItems(oldPanelWidth - newPanelWidth - resizeWidthDelta, true);
                            }
                            // The below code just checks to see if we have to collapse the panel.
                            bool onlyChange = false;
                            // onlyChange marks that the panel will be collapsed. That happens when
                            // excess still remains here, or when the growth below does not fit the
                            // budget.
                            if ((oldPanelWidth - newPanelWidth - resizeWidthDelta) > PanelView.MinReduceWidth)
                                onlyChange = true;
                            lastDesiredSize = panel.Element.DesiredSize;
                            // After a successful shrink the element is remeasured with unbounded
                            // height. The added height is charged to the budget, or it causes a
                            // collapse if it does not fit and the panel may be collapsed.
                            if (resizeWidthDelta > 0 && !(onlyChange))
                            {
                                panel.Element.Measure(new Size(lastDesiredSize.Width, double.PositiveInfinity));
                                double newExtraPanelHeight = panel.Element.DesiredSize.Height - lastDesiredSize.Height;
                                // Check for panel fitting within visible space to determine CollapsePanel or not.
                                if (newExtraPanelHeight <= visibleHeight || needToCollapsePanel)
                                    visibleHeight -= newExtraPanelHeight;
                                else
                                    onlyChange = true;
                            }

                            // Collapse the ribbon panel here.
                            if (onlyChange == true)
                            {
                                // The width returned by CollapsePanel is not used here. The budget
                                // is adjusted by the change in height instead, so a shorter panel
                                // adds to it.
                                CollapsePanel(panel);
                                panel.Element.Measure(new Size(newConstraintForHeight.Width, double.PositiveInfinity));
                                visibleHeight -= panel.Element.DesiredSize.Height - lastDesiredSize.Height;
                            }
                        }
                    }

                    // # Third, lets try to minimize more panels until everything finally fits...

                    CheckPanelsHeight(visibleHeight, panelByCollapsePriority, newConstraintForHeight);
                }
            }


            // We've detected we need to resize. Remeasure where we place the new childSize
            childSize.Width = 0;
            // All children are remeasured against the real constraint so the returned size
            // reflects every change made above.
            childSize.Height = 0;
            foreach (FrameworkElement child in this.InternalChildren)
            {
                child.Measure(constraint);
                if (isHorizontal)
                {
                    childSize.Width += child.DesiredSize.Width;
                    childSize.Height = Math.Max(child.DesiredSize.Height, childSize.Height);
                }
                else
                {
                    childSize.Width = Math.Max(child.DesiredSize.Width, childSize.Width);
                    childSize.Height += child.DesiredSize.Height;
                }
            }

            // Set only here, so an early return above leaves the next measure still treating the
            // panels as never resized.
            this.IsNeverResized = false;
            return childSize;
        }

        /// <summary>
        /// Returns the height recovered, or 0 when nothing overflows. Panels are collapsed in list
        /// order, skipping those already collapsed or marked NeverCollapsePanel, and it stops once
        /// the recovered height covers the deficit. Example: with visibleHeight −50, a panel saving
        /// 30 and then one saving 40 give 70, and it stops after the second.
        /// </summary>
        private double CheckPanelsHeight(double visibleHeight, List<PanelElement> panelElements, Size constraintSize)
        {
            // If the ribbon is not tall enough, collapse ribbon panels until they fit

            if (visibleHeight >= 0)
                return 0;

            double computedHeight = 0;
            foreach (PanelElement panel in panelElements)
            {
                if (panel == null || panel.Element == null)
                    continue;

                if (panel.PanelControl == null || panel.PanelControl.IsCollapsedByResizing)
                    continue;

                if (CanResizePanel(panel.Element, RibbonResizePass.CollapsePanel) == false)
                    continue;

                PanelView panelView = panel.PanelControl.PanelView;
                CollapsePanel(panel);
                // Read before the element itself is remeasured, so it still holds the height from
                // before the collapse.
                Size lastDesiredSize = panel.Element.DesiredSize;
                panel.Element.Measure(new Size(constraintSize.Width, double.PositiveInfinity));

                // A collapse that makes the panel taller is reverted and restored to its previous
                // size, and that panel is not counted.
                if (lastDesiredSize.Height < panel.Element.DesiredSize.Height)
                {
                    UncollapsePanel(panel);
                    panel.Element.Measure(lastDesiredSize);
                    continue;
                }

                computedHeight += lastDesiredSize.Height - panel.Element.DesiredSize.Height;
                if (computedHeight + visibleHeight >= 0)
                {
                    break;
                }
            }
            return computedHeight;
        }

        /// <summary>
        /// Arranges the children as the base stack does, then calls RepositionSlideOut on each
        /// RibbonPanel child so it follows the new positions.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size size = base.ArrangeOverride(arrangeSize);

            foreach (FrameworkElement panel in InternalChildren)
            {
                RibbonPanel ribbonPanel = panel.DataContext as RibbonPanel;
                if (ribbonPanel != null)
                {
                    ribbonPanel.RepositionSlideOut();
                }
            }

            return size;
        }

        /// <summary>
        /// Only a FrameworkElement parent is considered. The first check sets the update flag when
        /// the panel has grown since the last forced remeasure and the parent is narrower than the
        /// panel. The second check clears the flag, invalidates measure once and records the width,
        /// which stops the same render from repeating the request.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            FrameworkElement parent;
            if (VisualTreeHelper.GetParent(this) is FrameworkElement)
            {
                parent = (FrameworkElement)VisualTreeHelper.GetParent(this);
                // When showing the scrollviewer the first time or hiding and showing again, we need to make sure we update 
                // so that we have the right amount of space for the ribbon panels.
                if (this.IsUpdateNecessaryAfterResize == false && parent.ActualWidth > 0 && parent.ActualWidth < this.ActualWidth
                    && !Double.IsNaN(this.LastRenderedWidth) && this.LastRenderedWidth < this.ActualWidth)
                {
                    this.IsUpdateNecessaryAfterResize = true;
                }

                if (this.IsUpdateNecessaryAfterResize == true && parent != null && parent.ActualWidth > 0 && parent.ActualWidth < this.ActualWidth)
                {
                    this.IsUpdateNecessaryAfterResize = false;
                    this.InvalidateMeasure();
                    this.LastRenderedWidth = this.ActualWidth;
                }
            }
            base.OnRender(dc);
        }

        /// <summary>
        /// pt is in screen coordinates. The method returns the first child whose leading edge lies
        /// past pt, or the previous child if pt is before that child's midpoint. Example with
        /// children spanning 0–100 and 100–200: x 40 returns the first child, x 70 returns the
        /// second, and x 130 returns null. Children that throw InvalidOperationException from
        /// PointToScreen, as happens when a visual has no PresentationSource, are skipped.
        /// </summary>
        internal FrameworkElement FindClosestElement(Point pt)
        {
            bool isHorizontal = this.Orientation == Orientation.Horizontal;

            // look for element closest to point
            FrameworkElement closestElement = null;
            Rect closestElementRect = Rect.Empty;
            foreach (FrameworkElement ribbonItem in this.InternalChildren)
            {
                try
                {
                    Point p = ribbonItem.PointToScreen(new Point(0, 0));
                    Rect screenRect = new Rect(p.X, p.Y, ribbonItem.ActualWidth, ribbonItem.ActualHeight);

                    if ((isHorizontal && pt.X < screenRect.Left)
                    || (!isHorizontal && pt.Y < screenRect.Top))
                    {
                        if (closestElement != null)
                        {
                            if ((isHorizontal && pt.X < closestElementRect.Left + closestElementRect.Width / 2)
                                || (!isHorizontal && pt.Y < closestElementRect.Top + closestElementRect.Height / 2))
                            {
                                return closestElement;
                            }
                        }
                        return ribbonItem;
                    }

                    closestElement = ribbonItem;
                    closestElementRect = screenRect;
                }
                catch (InvalidOperationException)
                {
                    // with data binding we have no hope of keeping the visual clean.
                }
            }

            return null; // no ribbon non-group items > point!
        }

        /// <summary>
        /// Sorts ascending by ResizeItemWidthPriority. Null elements, or DataContexts that are not
        /// RibbonPanel, compare as equal, so the stable sort keeps them where they are.
        /// </summary>
        private static int CompareResizeControlPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            if (panel1.ResizeItemWidthPriority == panel2.ResizeItemWidthPriority)
                return 0;

            return panel1.ResizeItemWidthPriority.CompareTo(panel2.ResizeItemWidthPriority);
        }

        /// <summary>
        /// Sorts descending by ResizeItemWidthPriority, since panel2 is compared with panel1.
        /// Panels with higher priority are therefore resized first in the vertical layout.
        /// </summary>
        private static int CompareResizeItemWidthPriorityForVertical(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null || panelElement1.Element == null || panelElement2.Element == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return (panel2.ResizeItemWidthPriority).CompareTo(panel1.ResizeItemWidthPriority);
        }

        /// <summary>
        /// Sorts ascending by HideTextPriority. Null elements and non-RibbonPanel DataContexts
        /// compare as equal.
        /// </summary>
        private static int CompareHideTextPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.HideTextPriority.CompareTo(panel2.HideTextPriority);
        }

        /// <summary>
        /// Sorts ascending by ChangeImageSizePriority. Null elements and non-RibbonPanel
        /// DataContexts compare as equal.
        /// </summary>
        private static int CompareChangeSizePriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.ChangeImageSizePriority.CompareTo(panel2.ChangeImageSizePriority);
        }

        /// <summary>
        /// Sorts ascending by CollapseItemPriority. Null elements and non-RibbonPanel DataContexts
        /// compare as equal.
        /// </summary>
        private static int CompareCollapseItemPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.CollapseItemPriority.CompareTo(panel2.CollapseItemPriority);
        }

        /// <summary>
        /// Sorts ascending by CollapsePanelPriority for the horizontal CollapsePanel pass.
        /// </summary>
        private static int CompareCollapsePriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.CollapsePanelPriority.CompareTo(panel2.CollapsePanelPriority);
        }

        /// <summary>
        /// Sorts descending by CollapsePanelPriority. CheckPanelsHeight therefore collapses panels
        /// with higher priority first.
        /// </summary>
        private static int CompareCollapsePriorityForVertical(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null || panelElement1.Element == null || panelElement2.Element == null)
                return 0;

            RibbonPanel panel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel panel2 = panelElement2.Element.DataContext as RibbonPanel;
            if (panel1 == null || panel2 == null)
                return 0;

            return (panel2.CollapsePanelPriority).CompareTo(panel1.CollapsePanelPriority);
        }


        /// <summary>
        /// Maps each pass to its Never flag and returns false only when the panel's ResizeStyle
        /// contains that flag. A DataContext that is not a RibbonPanel, or a pass with no flag,
        /// always allows resizing.
        /// </summary>
        private static bool CanResizePanel(FrameworkElement panelElem, RibbonResizePass pass)
        {
            RibbonPanel rp = panelElem.DataContext as RibbonPanel;
            if (rp != null)
            {
                RibbonResizeStyles neverResizeOptionMask = RibbonResizeStyles.None;
                switch (pass)
                {
                    case RibbonResizePass.ResizeItemWidth:
                        neverResizeOptionMask = RibbonResizeStyles.NeverResizeItemWidth;
                        break;
                    case RibbonResizePass.HideText:
                        neverResizeOptionMask = RibbonResizeStyles.NeverHideText;
                        break;
                    case RibbonResizePass.ChangeImageSize:
                        neverResizeOptionMask = RibbonResizeStyles.NeverChangeImageSize;
                        break;
                    case RibbonResizePass.CollapsePanel:
                        neverResizeOptionMask = RibbonResizeStyles.NeverCollapsePanel;
                        break;
                    case RibbonResizePass.CollapseItem:
                        neverResizeOptionMask = RibbonResizeStyles.NeverCollapseItem;
                        break;
                    default:
                        neverResizeOptionMask = RibbonResizeStyles.None;
                        break;
                }

                if (neverResizeOptionMask != RibbonResizeStyles.None && (rp.ResizeStyle & neverResizeOptionMask) == neverResizeOptionMask)
                {
                    return false;
                }
            }
            return true; // normal item
        }

        /// <summary>
        /// Returns the width recovered by collapsing, measured as the outer border's desired width
        /// before and after the collapse flag is set. A panel that is already collapsed gives 0. In
        /// a horizontal ribbon a collapse that recovers nothing is reverted; in a vertical ribbon
        /// it is kept, and the caller judges it by height.
        /// </summary>
        private static double CollapsePanel(PanelElement panelElement)
        {
            RibbonPanelControl panel = panelElement.PanelControl;
            if (panel.IsCollapsedNow)
                return 0; // we want to check in case the panel width is changed

            FrameworkElement panelView = panelElement.PanelControl.PanelViewOuterBorder;
            if (panelView == null)
                return 0;

            // Measuring at the current desired size first makes the starting width current before
            // the flag changes.
            panelView.Measure(panelView.DesiredSize);
            double panelExtraSpace = panelView.DesiredSize.Width;

            panel.IsCollapsedByResizing = true;
            panelView.Measure(new Size(panelView.DesiredSize.Width + 200, panelView.DesiredSize.Height));
            double recoveredSpace = panelExtraSpace - panelView.DesiredSize.Width;

            // In a horizontal ribbon the collapse is only accepted if it recovers space.
            if (recoveredSpace <= 0 && panel.RibbonControl != null && panel.RibbonControl.RibbonOrientation == Orientation.Horizontal)
            {
                //Revert back the minimization
                panel.IsCollapsedByResizing = false;
                panelView.Measure(panelView.DesiredSize);
                recoveredSpace = 0;
            }

            return recoveredSpace;
        }

        /// <summary>
        /// Clears the collapse flag only when it was set by resizing, remeasures the outer border
        /// and returns how much wider it became, never less than 0. Both callers ignore the
        /// returned value.
        /// </summary>
        private static double UncollapsePanel(PanelElement panelElement)
        {
            RibbonPanelControl panel = panelElement.PanelControl;

            if (panel == null)
                return 0;

            FrameworkElement panelView = panelElement.PanelControl.PanelViewOuterBorder;
            if (panelView == null || !panel.IsCollapsedByResizing)
                return 0;

            double oldWidth = panelView.DesiredSize.Width;
            panel.IsCollapsedByResizing = false;
            panelView.Measure(new Size(1100, double.PositiveInfinity));

            return Math.Max(panelView.DesiredSize.Width - oldWidth, 0);
        }
    }
}
