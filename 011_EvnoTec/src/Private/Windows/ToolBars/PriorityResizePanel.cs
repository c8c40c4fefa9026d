/*
 * Lays children out in one horizontal row and shares the width by an attached integer Priority: a
 * smaller positive number gets space first, and zero or a negative number marks a child that takes
 * or gives up leftover space. MeasureOverride sorts children by priority and offers each one the
 * width that remains after reserving the MinWidth of every child after it. ArrangeOverride works
 * in the collection's own order. When the positive children fit at their desired widths, the
 * non-positive children split the rest equally. Otherwise FindLowestResizePriority picks a cut-off
 * level: children with smaller numbers keep their desired width, children at the cut-off share the
 * remainder, and the rest drop to MinWidth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EvnoTec.Private.Windows.ToolBars
{
    /// <summary>
    /// This class is for priority resizable panel.
    /// </summary>
    public class PriorityResizePanel : Panel
    {
        /// <summary>
        /// When a child element have a negative priority, the child will be reduced min width to fit the size constraint.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.RegisterAttached(
            "Priority", typeof(int), typeof(PriorityResizePanel), new FrameworkPropertyMetadata(0, null));

        /// <summary>
        /// Gets the value of Priority property.
        /// <param name="element">The element to get value of Priority property.</param>
        /// </summary>
        /// <returns>The priority of element.</returns>
        public static int GetPriority(UIElement element)
        {
            // A null element throws instead of being read as priority 0.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (int)element.GetValue(PriorityProperty);
        }

        /// <summary>
        /// Sets the value of Priority property to element.
        /// </summary>
        public static void SetPriority(UIElement element, int priority)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The property is registered with default 0 and no layout-affecting flags, so changing
            // it does not by itself start a new measure or arrange.
            element.SetValue(PriorityProperty, priority);
        }

        /// <summary>
        /// This method is to determine the size in terms of the contents ("what is the childrens' desire size?").
        /// <param name="availableSize">The available size for panel.</param>
        /// </summary>
        /// <returns>The required size of panel.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElementCollection children = this.InternalChildren;
            int count = this.InternalChildren.Count;
            // With no children the panel asks for no space at all.
            if (count == 0)
            {
                return new Size(0, 0);
            }

            // sortedIndexs holds child indices in measuring order. Positive priorities come first
            // in ascending order, with equal priorities kept in collection order, and every
            // non-positive child follows in collection order. A value of -1 marks a slot that is
            // not yet filled.
            int[] sortedIndexs = new int[count];
            for (int i = 0; i < count; ++i)
            {
                sortedIndexs[i] = -1;
            }

            for (int i = 0; i < count; ++i)
            {
                int priority = GetPriority(children[i]);

                // If priority of the child is not positive, we should put it to the end.
                if (priority <= 0)
                {
                    // A non-positive child takes the first free slot, but a positive child
                    // inserted later can still push it to the right.
                    for (int j = 0; j < count; ++j)
                    {
                        if (sortedIndexs[j] == -1)
                        {
                            sortedIndexs[j] = i;
                            break;
                        }
                    }

                    continue;
                }

                for (int j = 0; j < count; ++j)
                {
                    if (sortedIndexs[j] == -1)
                    {
                        sortedIndexs[j] = i;
                        break;
                    }

                    int indexPriority = GetPriority(children[sortedIndexs[j]]);

                    // If priority of the child is higher than child in array, we should put it to the front of lower priority child.
                    if (indexPriority > priority || indexPriority <= 0)
                    {
                        // Shifting right by one from the end opens slot j. The last slot is still
                        // -1 here because only i children have been placed, so nothing is lost.
                        // Example: priorities [0, 2, 1] give [0], then [1, 0], then [2, 1, 0],
                        // which is priority 1, priority 2, priority 0.
                        for (int k = count - 1; k > j; --k)
                        {
                            sortedIndexs[k] = sortedIndexs[k - 1];
                        }

                        sortedIndexs[j] = i;
                        break;
                    }
                }
            }

            double totalMinWidth = 0;
            for (int i = 0; i < count; ++i)
            {
                UIElement child = children[i];
                if (child != null)
                {
                    FrameworkElement currentChild = child as FrameworkElement;
                    if (currentChild != null)
                    {
                        totalMinWidth += currentChild.MinWidth;
                    }
                }
            }

            // Only the height is gathered here, because the width returned is the available width.
            Size constraintsSize = new Size(0, 0);
            double usedWidth = 0;
            for (int i = 0; i < count; ++i)
            {
                UIElement child = children[sortedIndexs[i]];
                if (child != null)
                {
                    double childMinWidth = 0;
                    FrameworkElement currentChild = child as FrameworkElement;
                    if (currentChild != null)
                    {
                        childMinWidth = currentChild.MinWidth;
                    }

                    // childrenMinWidth totals the MinWidth of all children later in the order,
                    // reserved so each of them can still get at least its minimum.
                    double childrenMinWidth = 0;
                    for (int j = i + 1; j < count; ++j)
                    {
                        UIElement childrenTemp = children[sortedIndexs[j]];
                        if (childrenTemp != null)
                        {
                            FrameworkElement childrenCurrent = childrenTemp as FrameworkElement;
                            if (childrenCurrent != null)
                            {
                                childrenMinWidth += childrenCurrent.MinWidth;
                            }
                        }
                    }

                    // Constrains the size of child according to min width and priority.
                    Size constrains = new Size(Math.Max(childMinWidth, availableSize.Width - usedWidth - childrenMinWidth), Math.Max(0, availableSize.Height));
                    // Example: available width 300, this child has MinWidth 50, and the later ones
                    // have 40 and 30. The first child is offered max(50, 300-0-70) = 230. If it
                    // takes 100, the second is offered max(40, 300-100-30) = 170. If that one
                    // takes 60, the last is offered max(30, 300-160) = 140.
                    child.Measure(constrains);
                    // A child's share is never counted below its MinWidth, even if it asks for
                    // less.
                    usedWidth += Math.Max(childMinWidth, child.DesiredSize.Width);

                    constraintsSize.Height = Math.Max(constraintsSize.Height, child.DesiredSize.Height);
                }
            }

            // The panel claims the whole available width and the height of its tallest child.
            return new Size(availableSize.Width, constraintsSize.Height);
        }

        /// <summary>
        /// This method is to layout the panel.
        /// <param name="arrangeSize">The available size for panel.</param>
        /// </summary>
        /// <returns>The size used by panel.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = this.InternalChildren;
            // minWidth and notResizableChildrenCount cover children with priority zero or less,
            // and desiredWidth sums the desired widths of the positive ones.
            double minWidth = 0;
            double desiredWidth = 0;
            int notResizableChildrenCount = 0;
            int minPriority = 0;

            foreach (UIElement child in children)
            {
                if (child != null)
                {
                    int priority = GetPriority(child);
                    if (priority <= 0)
                    {
                        FrameworkElement frameworkElement;
                        if ((frameworkElement = child as FrameworkElement) != null)
                        {
                            minWidth += frameworkElement.MinWidth;
                        }

                        notResizableChildrenCount++;
                    }
                    else
                    {
                        desiredWidth += child.DesiredSize.Width;
                    }

                    // Find out the lowest priority of all child.
                    if (priority > minPriority)
                    {
                        // minPriority ends as the largest positive priority number, or 0 when no
                        // child has a positive priority.
                        minPriority = priority;
                    }
                }
            }

            // All positive children fit at their desired widths and the non-positive ones still
            // get their total MinWidth. Example: width 400, positive desired widths 100 and 80,
            // and two non-positive children give each non-positive child (400-180)/2 = 110.
            if (arrangeSize.Width - desiredWidth >= minWidth)
            {
                double x = 0;
                double averageWidth = 0;
                if (notResizableChildrenCount > 0)
                {
                    averageWidth = (arrangeSize.Width - desiredWidth) / notResizableChildrenCount;
                }

                // Children are placed left to right in collection order, not in measuring order,
                // and each rect spans the full height.
                foreach (UIElement child in children)
                {
                    int priority = GetPriority(child);
                    Rect rect = new Rect(x, 0, 0, arrangeSize.Height);
                    if (priority <= 0)
                    {
                        rect.Width = averageWidth;
                        x += averageWidth;
                    }
                    else
                    {
                        rect.Width = child.DesiredSize.Width;
                        x += child.DesiredSize.Width;
                    }

                    child.Arrange(rect);
                }
            }
            else
            {
                // Positive children must shrink here, and the width left after the non-positive
                // minimums decides which priority level takes the squeeze.
                int lowestPriority = this.FindLowestResizePriority(arrangeSize.Width - minWidth, minPriority);
                double minFixedWdith = 0;
                double maxResizableWidth = 0;
                int sameResizePriorityCount = 0;
                // Children with a positive priority below the cut-off keep their desired width,
                // and those at the cut-off are counted for sharing. Every other child adds its
                // MinWidth, which includes non-positive children unless the cut-off is 0.
                foreach (UIElement child in children)
                {
                    if (child != null)
                    {
                        int priority = GetPriority(child);
                        if (priority > 0 && priority < lowestPriority)
                        {
                            maxResizableWidth += child.DesiredSize.Width;
                        }
                        else if (priority == lowestPriority)
                        {
                            sameResizePriorityCount++;
                        }
                        else
                        {
                            double childRectWidth = 0;
                            FrameworkElement childRect;
                            if ((childRect = child as FrameworkElement) != null)
                            {
                                childRectWidth = childRect.MinWidth;
                            }

                            minFixedWdith += childRectWidth;
                        }
                    }
                }

                double thirdWidth = 0;
                if (sameResizePriorityCount > 0)
                {
                    // The cut-off level shares what remains evenly, never below 0. Example: width
                    // 200, no non-positive children, a priority-1 child wanting 120, a priority-3
                    // child with MinWidth 30, and one priority-2 child give (200-30-120-0)/1 = 50.
                    thirdWidth = Math.Max(0, (arrangeSize.Width - minFixedWdith - maxResizableWidth - minWidth) / sameResizePriorityCount);
                }

                double x = 0;
                foreach (UIElement child in children)
                {
                    if (child != null)
                    {
                        Rect rect = new Rect(x, 0, 0, arrangeSize.Height);
                        int priority = GetPriority(child);
                        if (priority <= 0)
                        {
                            // Each non-positive child gets the average of their MinWidth values.
                            // This branch runs only when such a child exists, so the count is at
                            // least one.
                            x += minWidth / notResizableChildrenCount;
                            rect.Width = minWidth / notResizableChildrenCount;
                        }
                        else if (priority > 0 && priority < lowestPriority)
                        {
                            x += child.DesiredSize.Width;
                            rect.Width = child.DesiredSize.Width;
                        }
                        else if (priority == lowestPriority)
                        {
                            x += thirdWidth;
                            rect.Width = thirdWidth;
                        }
                        else
                        {
                            // Children past the cut-off are held at their MinWidth.
                            double childRectWidth = 0;
                            FrameworkElement childRect;
                            if ((childRect = child as FrameworkElement) != null)
                            {
                                childRectWidth = childRect.MinWidth;
                            }

                            x += childRectWidth;
                            rect.Width = childRectWidth;
                        }

                        child.Arrange(rect);
                    }
                }
            }

            // The full arrange size is reported whether or not the rects add up to it.
            return arrangeSize;
        }

        /// <summary>
        /// This method is for the lowest resizable priority, for the all child will be resized.
        /// <param name="remainedWidth">The width remains to arrange all resizable child.</param>
        /// <param name="currentPriority">The current processing priority.</param>
        /// </summary>
        /// <returns>The applied resize priority.</returns>
        private int FindLowestResizePriority(double remainedWidth, int currentPriority)
        {
            // The search stops at level 1 or below: priority 1 is the last level that can be
            // squeezed, and with no positive children minPriority 0 comes straight back.
            if (currentPriority <= 1)
            {
                return currentPriority;
            }

            UIElementCollection children = this.InternalChildren;
            // higherResizablePriority sums the desired widths of children with a smaller positive
            // number, which keep full size if this level is the cut-off. minWidthWithSamePriority
            // sums the MinWidth of children at the current level.
            double higherResizablePriority = 0;
            double minWidthWithSamePriority = 0;
            foreach (UIElement child in children)
            {
                if (child != null)
                {
                    int priority = GetPriority(child);
                    if (priority > 0 && priority < currentPriority)
                    {
                        higherResizablePriority += child.DesiredSize.Width;
                    }
                    else if (priority == currentPriority)
                    {
                        FrameworkElement couldResize;
                        if ((couldResize = child as FrameworkElement) != null)
                        {
                            minWidthWithSamePriority += couldResize.MinWidth;
                        }
                    }
                }
            }

            // If these do not fit, the current level is fixed at its minimums, that width is
            // removed, and the next smaller number is tried. Example: remaining 200, priority 1
            // wants 120, priority 2 wants 90 with MinWidth 40, priority 3 has MinWidth 30. Level 3
            // needs 30+210, which is more than 200, so level 2 is tried with 170. It needs 40+120
            // = 160, so 2 is returned.
            if (remainedWidth < minWidthWithSamePriority + higherResizablePriority)
            {
                return this.FindLowestResizePriority(remainedWidth - minWidthWithSamePriority, currentPriority - 1);
            }

            return currentPriority;
        }
    }
}
