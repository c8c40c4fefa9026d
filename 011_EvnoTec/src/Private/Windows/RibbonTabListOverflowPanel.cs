/*
 * A vertical stack used inside the overflow popup that shows the tabs the main tab list panel has
 * marked as overflow items. It finds that panel through its templated parent, the RibbonTabList.
 * On every measure it rebuilds its children from the main panel's generated containers, keeping
 * those flagged IsOverflowItem and leaving out separators. Its desired size is the widest child by
 * the sum of the child heights. Arrange places the children one after another along the panel's
 * Orientation.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace EvnoTec.Private.Windows
{
    using Rect = System.Windows.Rect;
    using Size = System.Windows.Size;

    /// <summary>
    ///  RibbonTabListOverflowPanel is used to organize one or multiple dynamic panels of tab items that flow into horizontal and/or vertical rows or columns.
    /// </summary>
    internal class RibbonTabListOverflowPanel : StackPanel
    {
        internal RibbonTabList RibbonTabList
        {
            get { return TemplatedParent as RibbonTabList; }
        }

        internal RibbonTabListPanel RibbonTabListPanel
        {
            get
            {
                RibbonTabList RibbonTabList = this.RibbonTabList;
                return RibbonTabList == null ? null : RibbonTabList.RibbonTabListPanel;
            }
        }

        /// <summary>
        /// When templated, the collection gets no logical parent, so containers taken from the main
        /// tab panel are not made logical children of this panel.
        /// </summary>
        protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            // Only create an empty collection if templated.
            return new UIElementCollection(this, (TemplatedParent == null) ? logicalParent : null);
        }

        /// <summary>
        /// Size panel to content by returning the requested size
        /// </summary>
        /// <param name="constraint">Size constraint</param>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = this.Children;
            RibbonTabList ribbonTabList = this.RibbonTabList;

            if (ribbonTabList != null)
            {
                RibbonTabListPanel ribbonTabListPanel = ribbonTabList.RibbonTabListPanel;
                if (ribbonTabListPanel != null)
                {
                    // The children are rebuilt from scratch on each measure, so they always follow
                    // the current overflow flags on the main panel's containers.
                    children.Clear();
                    var generatedItemsCollection = ribbonTabListPanel.GeneratedItemsCollection;
                    for (int i = 0; i < generatedItemsCollection.Count; ++i)
                    {
                        UIElement item = generatedItemsCollection[i];
                        if (item != null && RibbonTabList.GetIsOverflowItem(item))
                        {
                            if (!(item is System.Windows.Controls.Separator))
                            {
                                children.Add(item);
                            }
                        }
                    }
                }
            }

            Size desiredSize = new Size();
            // Measures as a vertical stack whatever the Orientation: for example, children of
            // 80x20 and 60x30 give a desired size of 80x50.
            for (int j = 0; j < children.Count; j++)
            {
                UIElement child = children[j];
                child.Measure(constraint);

                Size childDesiredSize = child.DesiredSize;
                desiredSize.Width = Math.Max(desiredSize.Width, childDesiredSize.Width);
                desiredSize.Height += childDesiredSize.Height;
            }

            return desiredSize;
        }

        /// <summary>
        /// Arrange content
        /// </summary>
        /// <param name="arrangeSize">Size that panel should use to arrange content</param>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = this.Children;
            Rect arrangeRect = new Rect(arrangeSize);
            double diff = 0;

            for (int i = 0; i < children.Count; i++)
            {
                UIElement child = children[i];

                // Each child is offset by the previous child's desired extent along the
                // orientation and stretched across to at least the panel's size. For example,
                // vertical heights of 20 and 30 place the children at Y 0 and Y 20.
                if (this.Orientation == Orientation.Horizontal)
                {
                    arrangeRect.X += diff;
                    diff = child.DesiredSize.Width;
                    arrangeRect.Width = Math.Max(0, diff);
                    arrangeRect.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                }
                else
                {
                    arrangeRect.Y += diff;
                    diff = child.DesiredSize.Height;
                    arrangeRect.Height = Math.Max(0, diff);
                    arrangeRect.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                }
                child.Arrange(arrangeRect);
            }
            return arrangeSize;
        }
    }
}
