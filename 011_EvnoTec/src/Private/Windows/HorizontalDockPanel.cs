using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Lays out child elements according to a horizontal dock rules
    /// </summary>
    /// <remarks>
    /// The Left, Right, and Center dock styles are supported.  Supported,
    /// however, is only one child with the Center Dock value, which is
    /// centered if it fits and otherwise placed between the Left and Right
    /// elements associated with this container.  If more than one child is
    /// marked with Center Dock, only the last element marked will be handled
    /// as the center.  Without the Center Dock, it is possible to leave empty
    /// space to the right or left of the children.
    /// 
    /// Dock can be assigned using the HorizontalDockPanel.Dock
    /// attached property static accessors.
    /// </remarks>
    internal partial class HorizontalDockPanel : Panel
    {        
        /// <summary>
        /// Constructs the default HorizontalDockPanel instance
        /// </summary>
        public HorizontalDockPanel()
            : base()
        {
        }

        /// <summary>
        /// Gets the dock style of the child element
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static Dock GetDock(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Dock)element.GetValue(DockProperty);
        }

        /// <summary>
        /// Sets the dock style of the child element
        /// </summary>
        public static void SetDock(UIElement element, Dock dock)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(DockProperty, dock);
        }

        /// <summary>
        /// Changing a child's dock only matters when its direct visual parent is this panel; any
        /// other parent is left alone.
        /// </summary>
        private static void OnDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                HorizontalDockPanel parent = VisualTreeHelper.GetParent(element) as HorizontalDockPanel;
                if (parent != null)
                {
                    parent.InvalidateMeasure();
                }
            }
        }

        internal static bool IsValidDock(object o)
        {
            Dock dock = (Dock)o;
            return (dock == Dock.Center || dock == Dock.Left || dock == Dock.Right);
        }

        /// <summary>
        /// Gets the ResizePriority style of the child element
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static int GetResizePriority(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Values outside 0..100 are clamped here rather than rejected, so callers always get a
            // priority in the range the measure pass sorts on.
            int res = (int)element.GetValue(ResizePriorityProperty);
            res = res < 0 ? 0 : res;
            res = res > 100 ? 100 : res;
            return res;
        }

        /// <summary>
        /// Sets the ResizePriority style of the child element
        /// </summary>
        public static void SetResizePriority(UIElement element, int resizePriority)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ResizePriorityProperty, resizePriority);
        }

        private static void OnResizePriorityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                HorizontalDockPanel parent = VisualTreeHelper.GetParent(element) as HorizontalDockPanel;
                if (parent != null)
                {
                    parent.InvalidateMeasure();
                }
            }
        }

        internal static bool IsValidResizePriority(object o)
        {
            int resizePriority = (int)o;
            // Registration rejects values outside 0..100, so SetResizePriority throws for them
            // instead of storing them.
            return (resizePriority >= 0 && resizePriority <= 100);
        }

        /// <summary>
        /// Gets the ResizeMode style of the child element
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static ResizeMode GetResizeMode(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (ResizeMode)element.GetValue(ResizeModeProperty);
        }

        /// <summary>
        /// Sets the ResizeMode style of the child element
        /// </summary>
        public static void SetResizeMode(UIElement element, ResizeMode resizeMode)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ResizeModeProperty, resizeMode);
        }

        private static void OnResizeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                HorizontalDockPanel parent = VisualTreeHelper.GetParent(element) as HorizontalDockPanel;
                if (parent != null)
                {
                    parent.InvalidateMeasure();
                }
            }
        }

        internal static bool IsValidResizeMode(object o)
        {
            ResizeMode resizeMode = (ResizeMode)o;
            return (ResizeMode.Binary == resizeMode || ResizeMode.Continuous == resizeMode);
        }

        /// <summary>
        /// Helper for Measure - this will always be O(N log N), where N is the number of children,
        /// because Array.Sort is an O(N log N) operation
        /// </summary>
        /// <param name="constraint">Constraint size is an "upper limit" that the return value should not exceed.</param>
        /// <returns>The Panel's desired size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = InternalChildren;
            int count = children.Count;

            // Children are first measured with unlimited width so DesiredSize reports their
            // natural width before any shrinking.
            Size measureSize = new Size(Double.MaxValue, Double.PositiveInfinity);
            Size childConstraint = new Size(0, 0);

            double totalMinWidth = 0.0;

            // First measure the children and calc the total desired size
            ChildMeasureInfo[] childrenInfos = new ChildMeasureInfo[count];
            int i = 0;
            foreach (FrameworkElement child in children)
            {
                if (child == null)
                {
                    // A null slot still gets an entry so the array stays the same length as the
                    // child collection; its zero widths add nothing to the totals.
                    childrenInfos[i++] = new ChildMeasureInfo(child, Dock.Left, 0, ResizeMode.Continuous, 0, 0);
                    continue;
                }
                child.Measure(measureSize);

                childConstraint.Width += child.DesiredSize.Width;
                childConstraint.Height = Math.Max(childConstraint.Height, child.DesiredSize.Height);

                double childMinWidth = child.MinWidth;
                // A collapsed child takes no space, so its MinWidth must not count toward the
                // floor the panel cannot shrink below.
                if (Visibility.Collapsed == child.Visibility)
                {
                    childMinWidth = 0.0;
                }
                totalMinWidth += childMinWidth;

                childrenInfos[i++] = new ChildMeasureInfo(child, GetDock(child), GetResizePriority(child), GetResizeMode(child), childMinWidth, child.DesiredSize.Width);
            }

            // No longer need to do a layout pass
            double sizeOverHowMuch = childConstraint.Width - constraint.Width;
            // Everything fits at natural width, so the first measure stands and no child is
            // remeasured.
            if (sizeOverHowMuch <= 0)
            {
                return childConstraint;
            }

            // When even the sum of MinWidths does not fit, every child is pinned to its MinWidth
            // and the panel reports that sum as its width.
            if (totalMinWidth >= constraint.Width)
            {
                // If we can't layout, by width, because of our MinWidth, then just turn off desired on all our children, 
                // and always measure with the MinWidth
                for (i = 0; i < count; ++i)
                {
                    FrameworkElement child = childrenInfos[i].Element;
                    if (child != null)
                    {
                        measureSize.Width = childrenInfos[i].MinWidth;
                        child.Measure(measureSize);
                    }
                }
                childConstraint.Width = totalMinWidth;
                return childConstraint;
            }

            // Sort by resize priority; the children with the highest priority are shrunk first
            Array.Sort(childrenInfos);
            double remainingOverflow = sizeOverHowMuch;
            for (i = count - 1; i >= 0; --i)
            {
                FrameworkElement child = childrenInfos[i].Element;
                if (child != null)
                {
                    if (remainingOverflow <= 0)
                    {
                        break;
                    }

                    // A continuous child absorbs the whole remaining overflow if its slack
                    // (desired minus MinWidth) covers it. Example: desired 120, MinWidth 40,
                    // overflow 50 gives a new width of 70.
                    if (ResizeMode.Continuous == childrenInfos[i].ResizeMode && 
                        remainingOverflow - (childrenInfos[i].DesiredWidth - childrenInfos[i].MinWidth) <= 0)
                    {
                        double newWidth = childrenInfos[i].DesiredWidth - remainingOverflow;
                        measureSize.Width = newWidth;
                        child.Measure(measureSize);
                        remainingOverflow = 0;
                    }
                    else
                    {
                        // A binary child, or one whose slack is too small, drops straight to
                        // MinWidth and the overflow is reduced by its full slack.
                        measureSize.Width = childrenInfos[i].MinWidth;
                        child.Measure(measureSize);
                        remainingOverflow -= childrenInfos[i].DesiredWidth - childrenInfos[i].MinWidth;
                    }
                }
            }
            // After shrinking, the panel claims exactly the available width.
            childConstraint.Width = constraint.Width;
            return childConstraint;
        }

        /// <summary>
        /// Structure to describe children being measured
        /// </summary>
        protected struct ChildMeasureInfo : IComparable
        {
            public FrameworkElement Element;
            public Dock             Dock;
            public int              ResizePriority;
            public ResizeMode       ResizeMode;
            public double           MinWidth;
            public double           DesiredWidth;

            public ChildMeasureInfo(FrameworkElement element, Dock dock, int resizePriority, ResizeMode resizeMode, double minWidth, double desiredWidth)
            {
                Element = element;
                Dock = dock;
                ResizePriority = resizePriority;
                ResizeMode = resizeMode;
                MinWidth = minWidth;
                DesiredWidth = desiredWidth;
            }
            public int CompareTo(object obj)
            {
                ChildMeasureInfo other = (ChildMeasureInfo)obj;
                // Subtraction is safe here because priorities are clamped to 0..100.
                return ResizePriority - other.ResizePriority;
            }
        }


        /// <summary>
        /// ArrangeOverride
        /// </summary>
        /// <param name="arrangeSize">Size that this panel should use to arrange its children.</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = InternalChildren;
            int count = children.Count;

            ChildArrangeInfo[] childrenInfos = new ChildArrangeInfo[count];
            int i = 0;
            int centerIndex = -1;
            // If several children are marked Center, the last one found overwrites centerIndex;
            // the earlier ones are laid out as Left children.
            foreach (FrameworkElement child in children)
            {
                if (child == null)
                {
                    childrenInfos[i++] = new ChildArrangeInfo(child, Dock.Left, 0);
                    continue;
                }

                Dock childDock = GetDock(child);
                if (Dock.Center == childDock)
                {
                    centerIndex = i;
                }

                childrenInfos[i++] = new ChildArrangeInfo(child, childDock, child.DesiredSize.Width);
            }

            double leftOffset = 0;
            double rightOffset = 0;

            // Arrange the left and right children first; the center child is arranged afterwards
            for (i = 0; i < count; ++i)
            {
                FrameworkElement child = childrenInfos[i].Element;
                // The center child is skipped here so that the left and right offsets are final
                // before it is placed.
                if (child != null && centerIndex != i)
                {
                    double childDesiredWidth = Math.Max(0, childrenInfos[i].DesiredWidth);

                    Rect childRect = new Rect(leftOffset, 0, 
                        Math.Max(0, (arrangeSize.Width - (leftOffset + rightOffset))),
                        Math.Max(0, arrangeSize.Height));

                    if (Dock.Right == childrenInfos[i].Dock)
                    {
                        rightOffset += childDesiredWidth;
                        // Right children stack inward from the right edge in collection order: the
                        // first one sits at the edge. X is clamped to 0 so it never goes negative
                        // when the panel is too narrow.
                        childRect.X = Math.Max(0, (arrangeSize.Width - rightOffset));
                        childRect.Width = childDesiredWidth;
                    }
                    else
                    {
                        leftOffset += childDesiredWidth;
                        childRect.Width = childDesiredWidth;
                    }
                    child.Arrange(childRect);
                }
            }

            // By default the center child starts at leftOffset and fills the gap between the left
            // and right groups.
            if (-1 != centerIndex)
            {
                FrameworkElement child = childrenInfos[centerIndex].Element;
                double childDesiredWidth = Math.Max(0, childrenInfos[centerIndex].DesiredWidth);

                Rect childRect = new Rect(leftOffset, 0, 
                    Math.Max(0, (arrangeSize.Width - (leftOffset + rightOffset))),
                    Math.Max(0, arrangeSize.Height));

                // By default, the center is "center" if it fits.  If it doesn't fit it
                // is fit between the left and right items.
                if (arrangeSize.Width > 0 && childDesiredWidth > 0)
                {
                    double middleOfLayout = arrangeSize.Width / 2 - childDesiredWidth / 2;
                    // True centering is used only if the centered rectangle lies strictly between
                    // the left and right groups. Example: width 400, child 100, left 50, right 80
                    // gives X 150, which fits.
                    if (middleOfLayout > leftOffset && (middleOfLayout+childDesiredWidth) < (arrangeSize.Width - rightOffset))
                    {
                        childRect.X = middleOfLayout;
                    }
                }

                childRect.Width = childDesiredWidth;
                child.Arrange(childRect);
            }
            return arrangeSize;
        }

        /// <summary>
        /// Structure to describe children being arranged
        /// </summary>
        protected struct ChildArrangeInfo : IComparable
        {
            public FrameworkElement Element;
            public Dock             Dock;
            public double           DesiredWidth;

            public ChildArrangeInfo(FrameworkElement element, Dock dock, double desiredWidth)
            {
                Element = element;
                Dock = dock;
                DesiredWidth = desiredWidth;
            }
            public int CompareTo(object obj)
            {
                ChildArrangeInfo other = (ChildArrangeInfo)obj;
                // This ordering follows the enum's declared order: Left, Center, Right.
                return (int)Dock - (int)other.Dock;
            }
        }

    }
}
