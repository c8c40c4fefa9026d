/*
 * Lays out a ribbon's tab headers in one row or column and trims the ones that do not fit into
 * overflow. When the panel hosts items, it generates its own containers through the owning tab
 * list's generator. It keeps every container in one list and the visible ones in a separate
 * collection. Each measure first restores all generated containers, then removes tabs from the end
 * until the rest fit, and flags the removed tabs as overflow items. Item additions, removals and
 * resets rebuild the containers. The toggle button closes the overflow on Escape and adjusts where
 * its key tip is placed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// When hosting items, the visible tabs live in CurUIElementCollection rather than
    /// InternalChildren, so the visual-tree overrides below report only the tabs that currently
    /// fit.
    /// </summary>
    internal class RibbonTabListPanel : StackPanel
    {
        /// <summary>
        /// Set after a full generation and cleared by OnItemsChanged to force a rebuild. It stays
        /// false when the panel is not the items host, so GenerateItems runs again on every
        /// measure.
        /// </summary>
        internal bool IsChildrenGenerated { get; private set; }
        /// <summary>
        /// Holds every generated container, including overflowed ones, so MeasureOverride can bring
        /// trimmed tabs back.
        /// </summary>
        internal List<UIElement> CurGeneratedItemsCollection { get; private set; }
        internal ItemContainerGenerator CurItemUIGenerator { get; private set; }
        internal UIElementCollection CurUIElementCollection { get; private set; }
        /// <summary>
        /// Creates the list lazily, so GenerateItems can call this getter before it writes to
        /// CurGeneratedItemsCollection directly.
        /// </summary>
        internal List<UIElement> GeneratedItemsCollection { get { if (CurGeneratedItemsCollection == null) { CurGeneratedItemsCollection = new List<UIElement>(5); } return CurGeneratedItemsCollection; } }
        internal UIElementCollection UIElementCollection { get { if (CurUIElementCollection == null) { GenerateItems(); } return CurUIElementCollection; } }
        /// <summary>
        /// Counts only the tabs still in the visible collection, so overflowed tabs stop being
        /// visual children of this panel.
        /// </summary>
        protected override int VisualChildrenCount { get { if (CurUIElementCollection == null) { return base.VisualChildrenCount; } return CurUIElementCollection.Count; } }
        /// <summary>
        /// The panel may sit directly in the tab list's template or inside an ItemsPresenter of it;
        /// both routes are tried, and the result is null if neither matches.
        /// </summary>
        private RibbonTabList RibbonTabList { get { RibbonTabList tabList = TemplatedParent as RibbonTabList; if (tabList == null) { ItemsPresenter presenter = TemplatedParent as ItemsPresenter; if (presenter != null) { tabList = presenter.TemplatedParent as RibbonTabList; } } return tabList; } }
        private RibbonTabListOverflowPanel RibbonTabListOverflowPanel { get { return this.RibbonTabList?.RibbonTabListOverflowPanel; } }

        protected override Size MeasureOverride(Size constraint)
        {
            // Makes sure the collections exist before they are read; after a successful generation
            // this call returns at once.
            GenerateItems();

            if (IsItemsHost)
            {
                //
                //---首先清除前一次的浮动罗辑
                //

                this.RibbonTabListOverflowPanel?.Children.Clear();

                //
                //---尝试将Item添加到方法集合中
                //
                for (var i = 0; i < CurGeneratedItemsCollection.Count; i++)
                {
                    var item = CurGeneratedItemsCollection[i];
                    // Tabs trimmed in the previous pass were removed from the visible collection,
                    // so they are appended again and each measure starts from the full set.
                    if (CurUIElementCollection.IndexOf(item) < 0)
                    {
                        CurUIElementCollection.Add(item);
                    }

                    RibbonTabList.SetIsOverflowItem(item, false);
                }
            }

            var children = CurUIElementCollection;
            var stackDesiredSize = new Size();
            var layoutSlotSize = constraint;

            // The width is made unlimited in both orientations, so each tab reports its natural
            // size and overflow is decided below rather than by squeezing tabs.
            layoutSlotSize.Width = Double.PositiveInfinity;
            var mainSize = Orientation == Orientation.Horizontal ? constraint.Width : constraint.Height;

            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                child.Measure(layoutSlotSize);

                var childSize = child.DesiredSize;

                //1.当是水平排序时
                if (Orientation == Orientation.Horizontal)
                {
                    stackDesiredSize.Width += childSize.Width;
                    stackDesiredSize.Height = Math.Max(stackDesiredSize.Height, childSize.Height);
                }
                //2.当是垂直排序时
                else
                {
                    stackDesiredSize.Width = Math.Max(stackDesiredSize.Width, childSize.Width);
                    stackDesiredSize.Height += childSize.Height;
                }
            }

            //
            //---如果所需大小已经超出了主轴的大小
            //
            var desiredMainSize = Orientation == Orientation.Horizontal ? stackDesiredSize.Width : stackDesiredSize.Height;

            //
            //---当计算出来的大小 > 布局允许的大小
            //
            if (desiredMainSize > mainSize)
            {
                // Removes tabs from the last one backwards until the remainder fits. Example: a
                // constraint of 300 with widths 120, 100 and 90 sums to 310; removing the 90
                // leaves 220, so the loop stops with one overflow item and a desired width of 220.
                for (var i = children.Count - 1; i >= 0; i--)
                {
                    var child = children[i];
                    desiredMainSize -= Orientation == Orientation.Horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                    RibbonTabList.SetIsOverflowItem(child, true);
                    children.Remove(child);

                    if (desiredMainSize <= mainSize) { break; }
                }

                // Keeps the reported main-axis size non-negative after the subtractions.
                desiredMainSize = Math.Max(desiredMainSize, 0.0);
                if (Orientation == Orientation.Horizontal)
                {
                    stackDesiredSize.Width = desiredMainSize;
                }
                else
                {
                    stackDesiredSize.Height = desiredMainSize;
                }
            }

            RibbonTabList ribbonTabList = RibbonTabList;
            // The tab list reports overflow whenever it has more items than visible tabs; for
            // example, 6 items with 4 shown sets the flag to true.
            if (ribbonTabList != null) { ribbonTabList.SetValue(EvnoTec.Private.Windows.RibbonTabList.HasOverflowItemsPropertyKey, ribbonTabList.Items.Count > children.Count); };

            return stackDesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = CurUIElementCollection;
            Rect childLocation = new Rect(arrangeSize);

            // Holds the previous child's main-axis extent, so each child is shifted by the one
            // before it before its own size is read.
            double mainSize = 0.0;

            foreach (UIElement element in children)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    // Example: widths 120 and 100 place the first tab at X 0 and the second at X
                    // 120.
                    childLocation.X += mainSize;

                    mainSize = element.DesiredSize.Width;
                    childLocation.Width = Math.Max(0, mainSize);
                    // The cross axis stretches to the panel's size but never shrinks below the
                    // tab's desired size.
                    childLocation.Height = Math.Max(arrangeSize.Height, element.DesiredSize.Height);
                }
                else
                {
                    childLocation.Y += mainSize;

                    mainSize = element.DesiredSize.Height;
                    childLocation.Height = Math.Max(0, mainSize);
                    childLocation.Width = Math.Max(arrangeSize.Width, element.DesiredSize.Width);
                }
                element.Arrange(childLocation);
            }
            return arrangeSize;
        }

        /// <summary>
        /// Generates items for host panel.
        /// </summary>
        private void GenerateItems()
        {
            if (IsChildrenGenerated)
            {
                return;
            }


            RibbonTabList tabList = this.RibbonTabList;
            if (this.IsItemsHost && (tabList != null))
            {
                //
                // 1) produce items for the host panel: create and prepare containers
                //

                // produce the host's CurItemUIGenerator
                if (CurItemUIGenerator == null)
                {
                    // The generator is created and subscribed only once, so the handler is not
                    // attached twice across regenerations.
                    CurItemUIGenerator = ((IItemContainerGenerator)tabList.ItemContainerGenerator).GetItemContainerGeneratorForPanel(this);
                    CurItemUIGenerator.ItemsChanged += new ItemsChangedEventHandler(OnItemsChanged);
                }

                IItemContainerGenerator generator = CurItemUIGenerator;
                // Discards earlier containers so generation restarts from the first item.
                generator.RemoveAll();

                // Lot of fast modifications will not trigger measure and hence we might not realize finally cleared items will be added for new container
                // Make sure we always clear old items.
                if (CurUIElementCollection == null)
                {
                    CurUIElementCollection = CreateUIElementCollection(null);
                }
                else
                {
                    CurUIElementCollection.Clear();
                }

                // Goes through the lazy getter so the list exists before
                // CurGeneratedItemsCollection is used in the loop below.
                GeneratedItemsCollection.Clear();
                this.RibbonTabListOverflowPanel?.Children.Clear();

                // Position (-1, 0) starts before the first item, so GenerateNext walks every item
                // in order until it returns null.
                using (generator.StartAt(new GeneratorPosition(-1, 0), GeneratorDirection.Forward))
                {
                    UIElement child;
                    while ((child = generator.GenerateNext() as UIElement) != null)
                    {
                        CurGeneratedItemsCollection.Add(child);

                        CurUIElementCollection.Add(child);

                        // New containers always start as non-overflow; MeasureOverride decides
                        // which ones to trim.
                        RibbonTabList.SetIsOverflowItem(child, false);
                        generator.PrepareItemContainer(child);
                    }
                }
                IsChildrenGenerated = true;
            }
            else
            {
                // Without a tab list or the items-host role, the panel falls back to its ordinary
                // children.
                CurUIElementCollection = InternalChildren;
            }
        }

        private void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Only additions, removals and resets rebuild the containers; other actions only
            // trigger a new measure.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    IsChildrenGenerated = false;
                    GenerateItems();
                    break;
            }

            InvalidateMeasure();
        }

        protected override Visual GetVisualChild(int index)
        {
            // The bounds follow VisualChildrenCount, so they match whichever collection is active.
            if (index < 0 || index >= VisualChildrenCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (CurUIElementCollection == null)
            {
                return base.GetVisualChild(index);
            }

            return CurUIElementCollection[index];
        }
    }

    internal partial class RibbonTabOverFlowButton : KeyboardActivatableToggleButton, IKeyTipPlacementTarget
    {
        /// <summary> 
        /// Process escape key to close menu
        /// </summary> 
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The base handler runs first, then Escape closes the owning tab list's overflow, if
            // there is one.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                var parent = TemplatedParent as RibbonTabList;
                if (parent != null) { parent.IsOverflowOpen = false; };
            }
        }

        public Rect AdjustKeyTipLocation(PanelTitleBarDock dock, Rect keyTipRect)
        {
            RibbonUtil.UnreferencedParameter(dock);

            // A copy is returned, so the caller's rectangle is left as it is and only Y may
            // change.
            Rect rect = new Rect(keyTipRect.Location, keyTipRect.Size);

            var parent = RibbonUtil.GetAncestor(this, typeof(EvnoTec.Windows.RibbonControl)) as EvnoTec.Windows.RibbonControl;
            // The key tip moves only when an ancestor RibbonControl exists, is not truncated, is
            // docked on top, and its auto-hide mode is not HidePanelBar.
            if (parent != null && !parent.IsTruncated && parent.Dock == RibbonDock.Top && parent.AutoHideMode != EvnoTec.Internal.Windows.RibbonAutoHideMode.HidePanelBar)
            {
                // Example: an ActualHeight of 24 and a FontSize of 12 give Y = 18, while X keeps
                // its passed-in value.
                rect.Y = (this.ActualHeight / 2) + (this.FontSize / 2);
            }
            return rect;
        }
    }
}
