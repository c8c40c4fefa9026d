using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvnoTec.Internal.Windows;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Stack panel that lays out the ribbon panels and resizes them to fit the available space.
    /// </summary>
    internal class PanelListView : StackPanel
    {
        #region Attributes

        /// <summary>
        /// Tri-state flag read by OnRender: false means a narrowing check may arm it, true means
        /// the next render with a parent narrower than this panel invalidates measure and resets it
        /// to false, and null means neither check fires.
        /// </summary>
        internal bool? IsUpdateNecessaryAfterResize { get; set; }
        /// <summary>
        /// Starts true so the first measure skips undoing earlier resizes and skips refreshing
        /// group locations; only the end of a full constrained MeasureOverride sets it to false.
        /// </summary>
        internal bool IsNeverResized { get; set; } = true;
        /// <summary>
        /// NaN until OnRender first invalidates measure after narrowing; OnRender's arming check
        /// never fires while it is NaN.
        /// </summary>
        internal double LastRenderedWidth { get; set; } = Double.NaN;
        internal RibbonControl RibbonControl
        {
            get
            {
                // Looked up from the tree on every access, so it can be null before the panel is
                // attached; MeasureOverride falls back to the base measure in that case.
                return RibbonControl.GetParentRibbonControl(this);
            }
        }

        /// <summary>
        /// Set at the very start of MeasureOverride, even when the measure falls back to the base
        /// StackPanel logic.
        /// </summary>
        internal bool IsMeasuredInsideScrollViewer { get; set; } = false;
        #endregion

        #region Protected Methods

        /// <summary>
        /// Called to measure the size needed for the layout.
        /// This method is responsible for measuring each child to ensure that it will be arranged neatly inside the panel.
        /// As part of this it will apply any logic for sizing items down, or collapsing panels, and will also take into account the ribbon orientation and auto-hide mode.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(Size constraint)
        {
            // Set before any early return, so it is true after the first measure whatever the
            // constraint was.
            IsMeasuredInsideScrollViewer = true;

            // An infinite width gives no overflow to compute, so no shrinking can be decided.
            if (double.IsInfinity(constraint.Width))
            {
                // We can't do anything because we have no constraint
                return base.MeasureOverride(constraint);
            }

            if (RibbonControl == null)
            {
                return base.MeasureOverride(constraint);
            }

            var isInHorizontalOrientation = RibbonControl.RibbonOrientation == Orientation.Horizontal;
            bool isInHorizontalOrientationAndExternalMode = isInHorizontalOrientation && RibbonControl.AutoHideMode == RibbonAutoHideMode.HidePanel;

            var resizablePanelList = new List<PanelElement>();
            // The foreach cast means every child must be a FrameworkElement or the loop throws.
            foreach (FrameworkElement element in InternalChildren) // each element should be a RibbonPanelControl
            {
                RibbonPanelControl panel = RibbonUtil.GetDescendantByType(element, typeof(RibbonPanelControl)) as RibbonPanelControl;
                if (panel == null)
                {
                    // Our ribbon panel may not be part of the visual tree yet - try and force it there.
                    element.ApplyTemplate();

                    panel = RibbonUtil.GetDescendantByType(element, typeof(RibbonPanelControl)) as RibbonPanelControl;
                    // A single child without a RibbonPanelControl abandons resizing for every
                    // panel, not just that one.
                    if (panel == null)
                    {
                        // Fallback on the base measure - this will prevent a hang
                        return base.MeasureOverride(constraint);
                    }
                }
                resizablePanelList.Add(new PanelElement(element, panel));
            }

            // Before measuring again, make sure any previous attempts at resizing have been undone.
            if (!this.IsNeverResized)
            {
                foreach (PanelElement panel in resizablePanelList)
                {
                    if (panel.Element.Visibility != Visibility.Collapsed)
                    {
                        // With a horizontal auto-hide ribbon only titles are ever trimmed, so
                        // content resizes and collapses are left as they are.
                        if (!isInHorizontalOrientationAndExternalMode)
                        {
                            // Undo runs first so the measure below sees each panel at full size;
                            // otherwise the shrinking steps would start from an already shrunk
                            // state and compound.
                            panel.PanelControl.PanelView?.UndoResize();
                            UncollapsePanel(panel);
                        }

                        FrameworkElement titleBar = panel.PanelControl.PanelTitleBar;
                        FrameworkElement titleBarTextDock = panel.PanelControl.PanelTitleBarTextDockPanel;
                        FrameworkElement titleBarTextBlock = panel.PanelControl.PanelTitleBarTextBlock;
                        if (titleBar != null && titleBarTextDock != null && titleBarTextBlock != null)
                        {
                            // Clearing MaxWidth restores the full title; 3000 is a wide constraint
                            // so the title bar can take its natural width again.
                            titleBarTextDock.MaxWidth = Double.PositiveInfinity;

                            titleBar.Measure(new System.Windows.Size(3000, constraint.Height));
                            // The tooltip only shows while a title is trimmed; it is switched back
                            // on in the trimming pass below.
                            ToolTipService.SetIsEnabled(titleBarTextBlock, false);
                        }
                    }
                }
            }

            // This is a two stage measure - we set the constraint to a very large size so that all items will fit in it.
            // Then we figure out how big we are - sizing down expanded panels and collapsing them as required.
            Size panelConstraint = new Size(double.MaxValue, double.PositiveInfinity);
            Size panelSize = new Size(0, 0);

            for (int i = 0; i < this.InternalChildren.Count; i++)
            {
                FrameworkElement childElement = this.InternalChildren[i] as FrameworkElement;

                if (childElement != null)
                {
                    // We are about to measure in the unconstrained direction
                    // if the current ribbon panel has a source seet
                    // use measure to find each panels top location
                    // used to calculate (among other things) the width of the adjacent cell
                    if (!IsNeverResized && childElement.DataContext != null)
                    {
                        RibbonPanel ribbonPanel = childElement.DataContext as RibbonPanel;
                        ribbonPanel?.Source?.UpdateGroupLocation();
                    }

                    childElement.Measure(panelConstraint);

                    // Panels are laid out side by side in horizontal orientation and stacked in vertical orientation
                    if (isInHorizontalOrientation)
                    {
                        panelSize.Width += childElement.DesiredSize.Width;
                        panelSize.Height = Math.Max(childElement.DesiredSize.Height, panelSize.Height);
                    }
                    else
                    {
                        panelSize.Width = Math.Max(childElement.DesiredSize.Width, panelSize.Width);
                        panelSize.Height += childElement.DesiredSize.Height;
                    }
                }
            }

            double currWidth = panelSize.Width;
            // Positive means the panels need that much more width than is available, for example
            // 900 needed in 800 gives 100 to shed.
            double deltaWidth = panelSize.Width - constraint.Width; //differnenece of current scenario width and widget width

            // The single & evaluates both sides, which gives the same result as && here. A
            // vertical ribbon still continues, because height can overflow even when the width
            // fits.
            if (deltaWidth <= 0 & isInHorizontalOrientation)
            {
                return panelSize;
            }

            int panelCount = resizablePanelList.Count;

            if (isInHorizontalOrientation)
            {
                // Reversed so the rightmost panels are trimmed first; the later stable sorts keep
                // this order among equal priorities.
                resizablePanelList.Reverse();

                if (isInHorizontalOrientationAndExternalMode)
                {
                    // Trim the panel titles, first leaving more and then less spacing,
                    // and stop as soon as everything fits.
                    double[] spacingsAttempts = { 50, 25 };

                    foreach (double extraSpacing in spacingsAttempts)
                    {
                        foreach (PanelElement panelElement in resizablePanelList)
                        {
                            RibbonPanel ribbonPanel = panelElement.Element.DataContext as RibbonPanel;

                            if (ribbonPanel == null || (ribbonPanel.ResizeStyle & RibbonResizeStyles.NeverTrimTitle) != RibbonResizeStyles.NeverTrimTitle)
                            {
                                FrameworkElement titleBar = panelElement.PanelControl.PanelTitleBar;

                                if (titleBar != null)
                                {
                                    double titleBarOriginalWidth = titleBar.DesiredSize.Width;
                                    // The cut never goes below the kept spacing and never exceeds
                                    // the remaining overflow. For example, a 120 wide title with
                                    // 30 of overflow at spacing 50 is cut by min(70, 30) = 30.
                                    double reduceCurrWidth = Math.Min(Math.Max(titleBar.DesiredSize.Width - extraSpacing, 0), deltaWidth);

                                    if (reduceCurrWidth > 0)
                                    {
                                        FrameworkElement titleBarTextDock = panelElement.PanelControl.PanelTitleBarTextDockPanel;

                                        if (titleBarTextDock != null && panelElement.PanelControl.PanelTitleBarTextBlock != null)
                                        {
                                            double titleBarTextDockOriginalWidth = titleBarTextDock.DesiredSize.Width;
                                            titleBarTextDock.MaxWidth = Math.Max(titleBarTextDockOriginalWidth - reduceCurrWidth, 0);
                                            titleBarTextDock.Measure(titleBarTextDock.DesiredSize);
                                            titleBar.Measure(titleBar.DesiredSize);
                                            // Only the width the title bar actually lost is
                                            // counted, since the text dock may not shrink by the
                                            // full amount asked.
                                            deltaWidth -= Math.Max(titleBarOriginalWidth - titleBar.DesiredSize.Width, 0);

                                            if (deltaWidth <= 0)
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        if (deltaWidth <= 0)
                            break;
                    }
                }
                else //horizontal expanded ---the ribbon has its own predefined order of operations vs panel list
                {
                    #region collapsePanel
                    // Passes run in enum declaration order, so the order of the RibbonResizePass
                    // members sets which shrinking step is tried first.
                    RibbonResizePass[] allResizePasses = (RibbonResizePass[])RibbonResizePass.GetValues(typeof(RibbonResizePass));

                    foreach (RibbonResizePass resizePass in allResizePasses)
                    {
                        switch ((RibbonResizePass)resizePass)
                        {
                            case RibbonResizePass.ResizeItemWidth:
                                // Each pass re-sorts by its own priority; the stable sort keeps
                                // the earlier order for panels with equal priority.
                                RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareResizeControlPriority));
                                break;

                            case RibbonResizePass.HideText:
                                RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareHideTextPriority));
                                break;

                            case RibbonResizePass.ChangeImageSize:
                                RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareChangeSizePriority));
                                break;

                            case RibbonResizePass.CollapseItem:
                                RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareCollapseItemPriority));
                                break;

                            case RibbonResizePass.CollapsePanel:
                                RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareCollapsePriority));
                                break;
                        }

                        foreach (PanelElement panelElement in resizablePanelList)
                        {
                            if (CanResizePanel(panelElement.Element, resizePass))
                            {
                                PanelView panelView = panelElement.PanelControl.PanelView;
                                FrameworkElement panelTitleBar = panelElement.PanelControl.PanelTitleBar;
                                FrameworkElement outerBorder = panelElement.PanelControl.PanelViewOuterBorder;

                                if (panelView != null && panelTitleBar != null && outerBorder != null)
                                {
                                    bool canTrimTitle = true;

                                    RibbonPanel ribbonPanel = panelElement.Element.DataContext as RibbonPanel;
                                    if (ribbonPanel != null)
                                    {
                                        // The title may be trimmed only when no style bits besides
                                        // None overlap NeverTrimTitle.
                                        canTrimTitle = (ribbonPanel.ResizeStyle & RibbonResizeStyles.NeverTrimTitle) == RibbonResizeStyles.None;
                                    }

                                    double titleWidth = panelTitleBar.DesiredSize.Width;
                                    double outerBorderWidth = outerBorder.DesiredSize.Width;

                                    double titleReduceAmount = 0;
                                    double outerBorderReduceAmount = 0;

                                    if (resizePass == RibbonResizePass.CollapsePanel)
                                    {
                                        // This is the pass for last resort - so we don't care much about how big the panel title becomes.
                                        outerBorderReduceAmount = Math.Min(outerBorder.DesiredSize.Width, deltaWidth);
                                    }
                                    else if (canTrimTitle)
                                    {
                                        // The panel title may be trimmed, so both the panel content and the title can give up space.
                                        if (outerBorder.DesiredSize.Width > panelTitleBar.DesiredSize.Width)
                                        {
                                            outerBorderReduceAmount = Math.Min(outerBorder.DesiredSize.Width, deltaWidth);
                                        }
                                        else
                                        {
                                            // The title is the widest part - trim it and only reduce the outer border
                                            // by what is left after the title has become as narrow as the border
                                            titleReduceAmount = Math.Min(panelTitleBar.DesiredSize.Width, deltaWidth);

                                            // Example: a 150 title, a 100 border and 80 overflow
                                            // trim the title by 80, leaving 130, which is still 30
                                            // wider than the border, so the border is asked for
                                            // max(80 - 50, 0) = 30.
                                            outerBorderReduceAmount = Math.Max(titleReduceAmount - (panelTitleBar.DesiredSize.Width - outerBorder.DesiredSize.Width), 0);
                                        }
                                    }
                                    else
                                    {
                                        // Only reduce the part of the outer border that is wider than the title
                                        outerBorderReduceAmount = Math.Min(Math.Max(outerBorder.DesiredSize.Width - panelTitleBar.DesiredSize.Width, 0), deltaWidth);
                                    }

                                    double outerBorderMostRecentReduceAmount = 0;
                                    // Amounts at or below MinReduceWidth are ignored, to avoid
                                    // remeasuring for negligible gains.
                                    if (outerBorderReduceAmount > PanelView.MinReduceWidth)
                                    {
                                        outerBorderMostRecentReduceAmount = resizePass != RibbonResizePass.CollapsePanel ? panelView.Resize(outerBorderReduceAmount, resizePass) : CollapsePanel(panelElement);

                                        if (outerBorderMostRecentReduceAmount > 0)
                                        {
                                            // The panel is remeasured at its own size so the
                                            // border's new DesiredSize is used for the title
                                            // calculation below.
                                            panelElement.Element.Measure(panelElement.Element.DesiredSize);
                                        }

                                        // Recalculate exactly how much space the title will need for, c'est possible
                                        titleReduceAmount = Math.Max(titleWidth - outerBorder.DesiredSize.Width, 0);
                                    }

                                    double titleBarMostRecentReduceAmount = 0;
                                    if (titleReduceAmount > 0)
                                    {
                                        FrameworkElement titleBarTextDock = panelElement.PanelControl.PanelTitleBarTextDockPanel;
                                        FrameworkElement titleBarTextBlock = panelElement.PanelControl.PanelTitleBarTextBlock;
                                        if (titleBarTextDock != null && titleBarTextBlock != null)
                                        {
                                            double titleBarTextDockOriginalWidth = titleBarTextDock.DesiredSize.Width;
                                            titleBarTextDock.MaxWidth = Math.Max(titleBarTextDockOriginalWidth - titleReduceAmount, 0);
                                            titleBarTextDock.Measure(titleBarTextDock.DesiredSize);
                                            panelTitleBar.Measure(panelTitleBar.DesiredSize);

                                            titleBarMostRecentReduceAmount = titleReduceAmount;
                                            ToolTipService.SetIsEnabled(titleBarTextBlock, true); //add tool tip on the banner name
                                        }
                                    }

                                    // The panel is as wide as the wider of its border and title,
                                    // so only reducing that maximum frees space.
                                    double totalPanelReduceAmount = Math.Max(outerBorderWidth, titleWidth);

                                    // See how much less space we've used by our two changes
                                    double outerBorderDecrease = Math.Max(outerBorderWidth - outerBorderMostRecentReduceAmount, 0);
                                    double titleDecrease = Math.Max(titleWidth - titleBarMostRecentReduceAmount, 0);

                                    // The panel's old width minus the wider of the two new widths.
                                    // For example, border 200 to 150 with title 180 to 180 frees
                                    // 200 - 180 = 20, not 50.
                                    double mostRecentReduceAmount = Math.Max(totalPanelReduceAmount - Math.Max(outerBorderDecrease, titleDecrease), 0);

                                    deltaWidth -= mostRecentReduceAmount;

                                    if (deltaWidth <= 0)
                                        break;
                                }
                            }
                        }

                        if (deltaWidth <= 0)
                            break;
                    }
                #endregion
                }
            }
            else //vertical
            {
                Size availableRibbonCanvasSize = constraint;
                
                if(RibbonControl !=null)
                    availableRibbonCanvasSize.Height = Math.Max(0, RibbonControl.ScrollViewerHeight - RibbonWidgetUIResource.RibbonMainPanelBorderTopBottomHeight * 3); //3 divider lines in between 4 layers; page tab, formar buton, rollback button, and panels
                
                // A negative value means the stacked panels are taller than the available height
                // by that amount.
                double panelsOverflowHeight = availableRibbonCanvasSize.Height - panelSize.Height;

                // if the deleta height >=0, all panels are fit no need to reduce 
                if (deltaWidth <= 0 && panelsOverflowHeight >= 0)
                    return panelSize;

                #region MyRegion

                List<PanelElement> orderCollapsedPanelList = new List<PanelElement>();

                // collapse panels based on panel property and its order  
                foreach (PanelElement panelElement in resizablePanelList)
                {
                    orderCollapsedPanelList.Add(panelElement);
                }

                // Descending collapse priority, the reverse of the horizontal comparer, so higher
                // values collapse first.
                RibbonUtil.StableSort<PanelElement>(orderCollapsedPanelList, new Comparison<PanelElement>(CompareCollapsePriorityForVertical));

                // The first attempt frees height by collapsing whole panels before any
                // width-driven shrinking. CheckPanelsHeight returns a non-negative gain that is
                // added to the negative overflow.
                panelsOverflowHeight += CheckPanelsHeight(panelsOverflowHeight, orderCollapsedPanelList, availableRibbonCanvasSize);

                // The width work below runs only when some panel is wider than the ribbon by more
                // than the threshold.
                if (deltaWidth > PanelView.MinReduceWidth)
                {
                    //  Sort the panels based on the rule: Larger width feature gets larger size first.
                    RibbonUtil.StableSort<PanelElement>(resizablePanelList, new Comparison<PanelElement>(CompareResizeItemWidthPriorityForVertical));

                    foreach (PanelElement panelElement in resizablePanelList)
                    {
                        if (panelElement?.Element != null)
                        {
                            // Checked against the constraint width, while the amount to shed is
                            // then taken from the available canvas width, which keeps the
                            // constraint's width.
                            if (panelElement.Element.DesiredSize.Width <= constraint.Width)
                                continue;

                            if (panelElement.PanelControl == null || panelElement.PanelControl.IsCollapsedByResizing)
                                continue;

                            PanelView panelView = panelElement.PanelControl.PanelView;
                            if (panelView == null)
                                continue;

                            double reduceAmount = panelElement.Element.DesiredSize.Width - availableRibbonCanvasSize.Width;
                            // Resizing is necessary to fit the Ribbon Panel in the Widget if
                            // reduceAmount for width has become greater than the predefined threshold
                            if (reduceAmount <= PanelView.MinReduceWidth)
                                continue;

                            bool cannotCollapsePanel = !CanResizePanel(panelElement.Element, RibbonResizePass.CollapsePanel);

                            // 1) Reduce the ribbon panel Width in multiple passes by Restoring panel size to default
                            double totalReducedAmount = 0;
                            Size desiredSize = panelElement.Element.DesiredSize;
                            // Both fold calls ask for the full reduceAmount; only their sum is
                            // compared with the target afterwards.
                            totalReducedAmount = panelView.ResizeFoldPanelToDefaultSize(reduceAmount, RibbonResizePass.ResizeItemWidth);

                            if (reduceAmount - totalReducedAmount > PanelView.MinReduceWidth)
                            {
                                totalReducedAmount += panelView.ResizeFoldPanelToDefaultSize(reduceAmount, RibbonResizePass.HideText);
                            }

                            // Measure the ribbon panel in Vertical Orientation
                            if (totalReducedAmount > 0)
                            {
                                panelElement.Element.Measure(new Size(panelElement.Element.DesiredSize.Width, double.PositiveInfinity));
                                // Folding can change the panel height, so the overflow is adjusted
                                // by the height gained or lost.
                                panelsOverflowHeight += desiredSize.Height - panelElement.Element.DesiredSize.Height;
                                desiredSize = panelElement.Element.DesiredSize;
                            }

                            // 2) Reduce the Panel Width more by Wrapping the items
                            bool itemsWrapped = false;

                            // Wrapping makes a panel taller, so it is tried only when height is
                            // still short or when the panel may not collapse anyway.
                            if ((panelsOverflowHeight > 0 || cannotCollapsePanel) && reduceAmount - totalReducedAmount > PanelView.MinReduceWidth)
                            {
                                double wrapItemsHeightGrowth = 0;
                                double wrapReduceAmount = 0;

                                wrapReduceAmount = panelView.WrapItems(reduceAmount - totalReducedAmount, false);

                                if (wrapReduceAmount > 0)
                                {
                                    panelElement.Element.Measure(new Size(panelElement.Element.DesiredSize.Width, double.PositiveInfinity));
                                    wrapItemsHeightGrowth = panelElement.Element.DesiredSize.Height - desiredSize.Height;

                                    // The wrap is kept only if the added height fits in the
                                    // remaining overflow budget, or when collapsing is not
                                    // allowed.
                                    if (wrapItemsHeightGrowth <= panelsOverflowHeight || cannotCollapsePanel)
                                    {
                                        panelsOverflowHeight -= wrapItemsHeightGrowth;
                                        itemsWrapped = true;
                                    }
                                    else
                                    {
                                        // Rolls the wrap back and restores the earlier size, so
                                        // the panel is left as it was before this wrap attempt.
                                        panelView.MeasureItemsToUndoWrap(desiredSize);
                                        panelElement.Element.Measure(desiredSize);
                                        wrapReduceAmount = 0;
                                    }

                                    totalReducedAmount += wrapReduceAmount;
                                    desiredSize = panelElement.Element.DesiredSize;
                                }
                            }
                            if (reduceAmount - totalReducedAmount > PanelView.MinReduceWidth)
                            {
                                double oldTotalReducedAmount = totalReducedAmount;

                                // Resize the items in the ribbon Panel - Optimized for Vertical Orientation
                                //  if the fold to default size didn't reduce sufficient amount of Width
                                RibbonResizePass[] allResizePasses = (RibbonResizePass[])RibbonResizePass.GetValues(typeof(RibbonResizePass));

                                foreach (RibbonResizePass resizePass in allResizePasses)
                                {
                                    if (CanResizePanel(panelElement.Element, resizePass))
                                    {
                                        //  skip trying to resize for collapse, as this will cause resizing without wrapping.
                                        if (resizePass != RibbonResizePass.CollapsePanel)
                                        {
                                            totalReducedAmount += panelView.Resize(reduceAmount - totalReducedAmount, resizePass);
                                        }
                                        if (reduceAmount - totalReducedAmount <= PanelView.MinReduceWidth)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // We calculated that we could reduce by ( reduceAmount - totalReducedAmount),
                                // but that's just conceptual. We may have actually reduced by more than that.
                                // If the items have been wrapped, rebuild the rows for the extra space.
                                if (totalReducedAmount - oldTotalReducedAmount > 0 & itemsWrapped)
                                {
                                    // totalReducedAmount - reduceAmount tells us how much more we have reduced by
                                    // than needed.
                                    panelView.RebuildRows(totalReducedAmount - reduceAmount);
                                }

                                if (reduceAmount - totalReducedAmount > PanelView.MinReduceWidth && (panelsOverflowHeight > 0 || cannotCollapsePanel))
                                {
                                    // If still needs to reduce further, wrap across the columns after the resizing items
                                    // to the smallest width possible
                                    totalReducedAmount += panelView.WrapItems(reduceAmount - totalReducedAmount, true); // wrap across all columns
                                }

                                bool needToCollapse = false;
                                if (reduceAmount - totalReducedAmount > PanelView.MinReduceWidth)
                                {
                                    needToCollapse = true;
                                }

                                // Measure the new size, and determine if we can wrap items better
                                desiredSize = panelElement.Element.DesiredSize;
                                if (totalReducedAmount - oldTotalReducedAmount > 0 && !needToCollapse)
                                {
                                    panelElement.Element.Measure(new Size(desiredSize.Width, double.PositiveInfinity));
                                    double heightGrowth = panelElement.Element.DesiredSize.Height - desiredSize.Height;
                                    // Growth within the overflow budget is accepted; otherwise the
                                    // panel is collapsed instead.
                                    if (heightGrowth <= panelsOverflowHeight || cannotCollapsePanel)
                                    {
                                        panelsOverflowHeight -= heightGrowth;
                                    }
                                    else
                                    {
                                        needToCollapse = true;
                                    }
                                }

                                // Finally, if we still have more size to give away, we'll collapse the panel
                                // into a flyout
                                if (needToCollapse)
                                {
                                    // Collapse is not checked against NeverCollapsePanel here, so
                                    // a panel that may not collapse can still be collapsed by this
                                    // step.
                                    CollapsePanel(panelElement);
                                    //  Measure to get offset for subsequent calls to CheckPanelsHeight
                                    panelElement.Element.Measure(new Size(availableRibbonCanvasSize.Width, double.PositiveInfinity));
                                    panelsOverflowHeight -= (panelElement.Element.DesiredSize.Height - desiredSize.Height);
                                }
                            }
                        }
                    } // foreach (PanelElement panelElement in resizablePanelList)
                    // Runs again because wrapping may have used up the height budget that the
                    // first call saw.
                    panelsOverflowHeight += CheckPanelsHeight(panelsOverflowHeight, orderCollapsedPanelList, availableRibbonCanvasSize);
                }
                #endregion
            }//Ribboe vertically

            //update the final panel size derived after resizing
            panelSize.Width = 0;
            panelSize.Height = 0;

            foreach (FrameworkElement childElement in this.InternalChildren)
            {
                // The final size is measured against the real constraint, so any leftover overflow
                // still shows in the size returned.
                childElement.Measure(constraint);

                if (isInHorizontalOrientation)
                {
                    panelSize.Width += childElement.DesiredSize.Width;
                    panelSize.Height = Math.Max(childElement.DesiredSize.Height, panelSize.Height);
                }
                else
                {
                    panelSize.Width = Math.Max(childElement.DesiredSize.Width, panelSize.Width);
                    panelSize.Height += childElement.DesiredSize.Height;
                }
            }

            // Reached only after a full constrained measure; the early returns before it leave the
            // flag unchanged.
            IsNeverResized = false; //first pass has been resized and this update is necessary after a resize

            return panelSize;
        }




        /// <returns>The total amount that we were able to grow by. This will be a negative value, and will be
        /// less than or equal to the visibleHeight.</returns>
        /// <param name="visibleHeight">A negative number indicating how much less space we have than we
        /// currently need.</param>
        /// <param name="panelElements">A list of informatoin about all resizable panels.</param>
        /// <param name="constraintSize">How much space we have available. This is needed to ensure
        /// that collapsing a page doesn't cause us to increase the width.</param>
        private double CheckPanelsHeight(double visibleHeight, List<PanelElement> panelElements, Size constraintSize)
        {
            double totalHeightGrowth = 0;

            // A non-negative value means nothing overflows, so nothing is collapsed.
            if (visibleHeight >= 0)
                return 0;

            foreach (PanelElement panelElement in panelElements)
            {
                if (panelElement != null && panelElement.Element != null && panelElement.PanelControl != null &&
                    panelElement.PanelControl.IsCollapsedByResizing == false &&
                    CanResizePanel(panelElement.Element, RibbonResizePass.CollapsePanel))
                {
                    PanelView panelView = panelElement.PanelControl.PanelView;
                    CollapsePanel(panelElement);

                    Size desiredSize = panelElement.Element.DesiredSize;
                    panelElement.Element.Measure(new Size(constraintSize.Width, double.PositiveInfinity));
                    // A collapse that makes the panel taller is undone and the panel is measured
                    // back at its previous size.
                    if (desiredSize.Height < panelElement.Element.DesiredSize.Height)
                    {
                        UncollapsePanel(panelElement);
                        panelElement.Element.Measure(desiredSize);
                    }
                    else
                    {
                        totalHeightGrowth += (desiredSize.Height - panelElement.Element.DesiredSize.Height);
                        // Stops once enough height has been freed to cover the deficit, so the
                        // panels after it are left expanded.
                        if (totalHeightGrowth + visibleHeight >= 0)
                            break;
                    }
                }
            }
            return totalHeightGrowth;
        }

        /// <summary>
        /// Overrides the base arrange so that the slide-outs of the ribbon panels are repositioned
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size returnSize = base.ArrangeOverride(arrangeSize);

            // Reposition the slide-outs once the panels have been arranged
            foreach (FrameworkElement childElement in this.InternalChildren)
            {
                (childElement.DataContext as RibbonPanel)?.RepositionSlideOut();
            }

            return returnSize;
        }

        /// <summary>
        /// Called when the Visual is to render.
        /// This method checks to make sure our width matches our parent scroll viewer,
        /// if it does not then we need to remeasure to update the page items-
        /// this handles the situation of a window being viewed in a "stripped down"
        /// state that something like terminal services will do
        /// </summary>
        /// <param name="dc">The drawing context to use for rendering.</param>
        protected override void OnRender(DrawingContext dc)
        {
            FrameworkElement parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            if (parent != null)
            {
                //The following section does a check if it is currently in the process of resizing.
                //This is important, because after we have resized ourselves, if we attempt this check
                //we may end up undersizing ourselves.
                if (IsUpdateNecessaryAfterResize == false && parent.ActualWidth > 0 && parent.ActualWidth < this.ActualWidth && !Double.IsNaN(this.LastRenderedWidth) && this.LastRenderedWidth < this.ActualWidth)
                {
                    //Reset the flag to true, so we will double check during this OnRender pass that the
                    //width has not increased since the last call to OnRender - because its possible
                    //that we ResizeSelf accidentally resizes us in the narrowing case, thus setting LastRenderWidth
                    //to a value less than the ActualWidth of the container.
                    this.IsUpdateNecessaryAfterResize = true;
                }
                //this is resizeing down
                if (IsUpdateNecessaryAfterResize == true && parent != null && parent.ActualWidth > 0 && parent.ActualWidth < this.ActualWidth)
                {
                    // Reset before InvalidateMeasure so a single narrowing triggers only one extra
                    // measure.
                    this.IsUpdateNecessaryAfterResize = false;
                    InvalidateMeasure();
                    LastRenderedWidth = this.ActualWidth;
                }
            }

            base.OnRender(dc);
        }



        /// <summary>
        /// Given a specific location on the screen, this will find the ideal function region that should receive a drop,
        /// should the user want a drop on screen.
        /// </summary>
        internal FrameworkElement FindClosestElement(Point pt)
        {
            // Uses the StackPanel's own Orientation, not the ribbon's orientation as
            // MeasureOverride does.
            bool isInHorizontalOrientation = this.Orientation == Orientation.Horizontal;

            FrameworkElement prevElement = null;
            Rect prevRect = Rect.Empty;

            foreach (FrameworkElement child in InternalChildren)
            {
                try
                {
                    Point screenPt = child.PointToScreen(new Point(0, 0));
                    Rect rect = new Rect(screenPt.X, screenPt.Y, child.ActualWidth, child.ActualHeight);

                    // Returns at the first child whose leading edge lies beyond the point; a point
                    // past every child gives null.
                    if ((isInHorizontalOrientation && pt.X < rect.Left) ||
                        (!isInHorizontalOrientation && pt.Y < rect.Top))
                    {
                        //when hovering in the space between widgets
                        if (prevElement != null)
                        {
                            // Attempt to find the closest center
                            if ((isInHorizontalOrientation && pt.X < prevRect.Left + prevRect.Width / 2) ||
                                (!isInHorizontalOrientation && pt.Y < prevRect.Top + prevRect.Height / 2))
                            {
                                return prevElement;
                            }
                        }

                        return child;
                    }

                    prevElement = child;
                    prevRect = rect;
                }
                catch (System.InvalidOperationException)
                {
                    // The element is not connected to a presentation source - skip it
                }
            }

            return null;
        }

        #endregion

        #region Private Methods

        private static int CompareResizeControlPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            // Returning 0 for null or missing data keeps such panels in place under the stable
            // sort.
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            if (ribbonPanel1.ResizeItemWidthPriority == ribbonPanel2.ResizeItemWidthPriority)
                return 0;

            return ribbonPanel1.ResizeItemWidthPriority.CompareTo(ribbonPanel2.ResizeItemWidthPriority);
        }

        private static int CompareResizeItemWidthPriorityForVertical(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null || panelElement1.Element == null || panelElement2.Element == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            // Operands swapped, so higher priority comes first.
            return ribbonPanel2.ResizeItemWidthPriority.CompareTo(ribbonPanel1.ResizeItemWidthPriority);
        }

        private static int CompareHideTextPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            return ribbonPanel1.HideTextPriority.CompareTo(ribbonPanel2.HideTextPriority);
        }

        private static int CompareChangeSizePriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            return ribbonPanel1.ChangeImageSizePriority.CompareTo(ribbonPanel2.ChangeImageSizePriority);
        }

        private static int CompareCollapseItemPriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            return ribbonPanel1.CollapseItemPriority.CompareTo(ribbonPanel2.CollapseItemPriority);
        }

        private static int CompareCollapsePriority(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            return ribbonPanel1.CollapsePanelPriority.CompareTo(ribbonPanel2.CollapsePanelPriority);
        }

        private static int CompareCollapsePriorityForVertical(PanelElement panelElement1, PanelElement panelElement2)
        {
            if (panelElement1 == null || panelElement2 == null || panelElement1.Element == null || panelElement2.Element == null)
                return 0;

            RibbonPanel ribbonPanel1 = panelElement1.Element.DataContext as RibbonPanel;
            RibbonPanel ribbonPanel2 = panelElement2.Element.DataContext as RibbonPanel;

            if (ribbonPanel1 == null || ribbonPanel2 == null)
                return 0;

            return ribbonPanel2.CollapsePanelPriority.CompareTo(ribbonPanel1.CollapsePanelPriority);
        }

        private static bool CanResizePanel(FrameworkElement panelElem, RibbonResizePass pass)
        {
            RibbonPanel ribbonPanel = panelElem.DataContext as RibbonPanel;
            if (ribbonPanel != null)
            {
                RibbonResizeStyles resizeStyles = RibbonResizeStyles.None;
                // CollapseItem maps to NeverCollapseItem; any pass not listed keeps None and is
                // always allowed.
                switch (pass)
                {
                    case RibbonResizePass.ResizeItemWidth:
                        resizeStyles = RibbonResizeStyles.NeverResizeItemWidth;
                        break;
                    case RibbonResizePass.HideText:
                        resizeStyles = RibbonResizeStyles.NeverHideText;
                        break;
                    case RibbonResizePass.ChangeImageSize:
                        resizeStyles = RibbonResizeStyles.NeverChangeImageSize;
                        break;
                    case RibbonResizePass.CollapsePanel:
                        resizeStyles = RibbonResizeStyles.NeverCollapsePanel;
                        break;
                    case RibbonResizePass.CollapseItem:
                        resizeStyles = RibbonResizeStyles.NeverCollapseItem;
                        break;
                }

                // All bits of the Never flag must be set to block the pass.
                if (resizeStyles != RibbonResizeStyles.None && (ribbonPanel.ResizeStyle & resizeStyles) == resizeStyles)
                {
                    return false;
                }
            }
            return true;
        }

        private static double CollapsePanel(PanelElement panelElement)
        {
            RibbonPanelControl panelControl = panelElement.PanelControl;

            // A panel that is already collapsed saves nothing more, so 0 is reported.
            if (panelControl.IsCollapsedNow)
                return 0;

            FrameworkElement outerBorder = panelElement.PanelControl.PanelViewOuterBorder;
            if (outerBorder == null)
                return 0;

            outerBorder.Measure(outerBorder.DesiredSize);
            double cachedSize = outerBorder.DesiredSize.Width;
            panelControl.IsCollapsedByResizing = true;

            // Re-measure the collapsed panel with more room than it had before,
            // so the reduce amount reflects the real collapsed width.
            outerBorder.Measure(new Size(outerBorder.DesiredSize.Width + 200, outerBorder.DesiredSize.Height));

            // Example: a 240 border collapsing to 60 reports 180 saved.
            double reduceAmount = cachedSize - outerBorder.DesiredSize.Width;

            // In horizontal orientation, undo the collapse when it did not save any space
            if (reduceAmount <= 0 && panelControl.RibbonControl != null &&
                    panelControl.RibbonControl.RibbonOrientation == Orientation.Horizontal)
            {
                panelControl.IsCollapsedByResizing = false;
                outerBorder.Measure(outerBorder.DesiredSize);
                reduceAmount = 0;
            }
            return reduceAmount;
        }

        private static double UncollapsePanel(PanelElement panelElement)
        {
            RibbonPanelControl panelControl = panelElement.PanelControl;

            if (panelControl == null)
                return 0;

            FrameworkElement outerBorder = panelElement.PanelControl.PanelViewOuterBorder;
            if (outerBorder == null || !panelControl.IsCollapsedByResizing)
                return 0;

            double cachedSize = outerBorder.DesiredSize.Width;
            panelControl.IsCollapsedByResizing = false;

            // 1100 gives the expanded border room to regain its natural width; the result is the
            // width grown, never negative.
            outerBorder.Measure(new Size(1100, double.PositiveInfinity));

            return Math.Max(outerBorder.DesiredSize.Width - cachedSize, 0);
        }
        #endregion
    }
}
