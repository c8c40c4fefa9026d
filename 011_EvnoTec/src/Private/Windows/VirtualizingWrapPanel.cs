/*
 * Lays out items in rows of equal-size cells that wrap at the available width, and scrolls them
 * vertically by creating containers only for the rows in view. MeasureOverride finds the cell
 * size, either from ItemWidth/ItemHeight or from the first child that reports a positive desired
 * size, with 64 as the fallback. It then has UpdateScrollInfo compute the extent and viewport and
 * realizes containers for the visible range, which widens when keyboard navigation is on. After
 * layout, DeleteItemsNotInVisibleRange runs at ContextIdle and removes containers that fell out of
 * range. Scrolling clamps Offset, moves a shared TranslateTransform and invalidates measure, so
 * the next pass realizes the rows that have come into view.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Implements IScrollInfo itself, so the owning ScrollViewer reads extent, viewport and offset
    /// from this panel; only the vertical members have any effect.
    /// </summary>
    internal class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Only Y ever changes, through SetVerticalOffset; X stays at its default of 0.
        /// </summary>
        internal Point Offset { get; private set; }

        /// <summary>
        /// Item index at the top of the viewport, recorded only when the user scrolls;
        /// UpdateScrollInfo scrolls back to it when the extent changes.
        /// </summary>
        internal int mnFirstVisibleItemIndex { get; private set; }

        /// <summary>
        /// Cleared whenever ItemWidth or ItemHeight changes; while false, the next measure probes
        /// children from index 0 to learn the cell size.
        /// </summary>
        internal bool IsHasValidItemSize { get; private set; }

        #region Item Dependency Properties

        /// <summary>
        /// The default of 0 means the width comes from the first measured child; AffectsMeasure
        /// together with the callback makes the next measure work out the size again.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.RegisterAttached(
            "ItemWidth", typeof(double), typeof(VirtualizingWrapPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnItemSizeChanged));

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.RegisterAttached(
            "ItemHeight", typeof(double), typeof(VirtualizingWrapPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnItemSizeChanged));

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        /// <summary>
        /// An explicit ItemWidth/ItemHeight overrides the incoming value, and both sides are
        /// rounded up: measured 63.2x40 with ItemWidth 0 and ItemHeight 50 gives 64x50.
        /// </summary>
        internal Size MeasuredItemSize
        {
            get => CurMeasuredItemSize;
            private set => CurMeasuredItemSize = new Size(
                Math.Ceiling(ItemWidth > 0 ? ItemWidth : value.Width),
                Math.Ceiling(ItemHeight > 0 ? ItemHeight : value.Height)
            );
        }

        internal Size MeasuredSize
        {
            get => CurMeasuredSize;
            private set => CurMeasuredSize = new Size(
                value.Width,
                value.Height
            );
        }

        /// <summary>
        /// Needs both the flag and a size that passes the RibbonUtil non-zero check, so a zero size
        /// left over from an empty list still forces probing.
        /// </summary>
        internal bool HasValidItemSize => IsHasValidItemSize && RibbonUtil.IsValidNonZeroSize(MeasuredItemSize);

        #endregion Item Dependency Properties

        #region IScrollInfo Interface

        public ScrollViewer ScrollOwner { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double HorizontalOffset => Offset.X;

        public double VerticalOffset => Offset.Y;

        public double ExtentHeight => Extent.Height;

        public double ExtentWidth => Extent.Width;

        public double ViewportHeight => Viewport.Height;

        public double ViewportWidth => Viewport.Width;

        #endregion IScrollInfo Interface

        /// <summary>
        /// Reads DirectionalNavigation from the owning ItemsControl, or from the panel when there
        /// is no owner; any mode other than None counts as enabled and widens the realized range.
        /// </summary>
        private bool IsKeyboardNavigationEnabled
        {
            get
            {
                var itemsControl = ItemsControl.GetItemsOwner(this);
                return !(KeyboardNavigation.GetDirectionalNavigation((DependencyObject)itemsControl ?? this) ==
                         KeyboardNavigationMode.None);
            }
        }

        /// <summary>
        /// Returns 0 when there is no owning ItemsControl or it has no items.
        /// </summary>
        private int ItemCount
        {
            get
            {
                var itemsControl = ItemsControl.GetItemsOwner(this);
                if (itemsControl == null || !itemsControl.HasItems)
                    return 0;
                var itemsCount = itemsControl.Items.Count;
                return itemsCount;
            }
        }

        /// <summary>
        /// Set only by CalculateExtent and never below 1; divides item indices into rows and
        /// columns throughout.
        /// </summary>
        internal int ChildrenPerRow { get; private set; }

        /// <summary>
        /// Children are arranged at absolute grid positions, and this transform shifts all of them
        /// up by the vertical offset.
        /// </summary>
        internal TranslateTransform CurRenderTransform { get; private set; } = new TranslateTransform();

        /// <summary>
        /// Full scrollable size: items per row times cell width, by the number of rows times cell
        /// height.
        /// </summary>
        internal Size Extent { get; private set; } = new Size(0, 0);

        /// <summary>
        /// The last size passed to UpdateScrollInfo.
        /// </summary>
        internal Size Viewport { get; private set; } = new Size(0, 0);

        internal Size CurMeasuredItemSize { get; private set; } = new Size(0, 0);

        internal Size CurMeasuredSize { get; private set; } = new Size(0, 0);

        public VirtualizingWrapPanel()
        {
            // Installing the shared transform once means scrolling only has to change its Y.
            RenderTransform = CurRenderTransform;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var itemsControl = ItemsControl.GetItemsOwner(this);
            // Without an owner or generator there is nothing to virtualize, so the base measure is
            // used.
            if (itemsControl == null || ItemContainerGenerator == null)
            {
                return base.MeasureOverride(availableSize);
            }

            var itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            var generator = ItemContainerGenerator;

            var bFindMeasuredItemSize = false;
            var firstVisibleIndex = 0;
            var lastVisibleIndex = 0;

            // When the cell size is known, the range comes straight from the current offset.
            if (HasValidItemSize)
            {
                UpdateScrollInfo(availableSize);
                GetChildrenRangeToGenerate(out firstVisibleIndex, out lastVisibleIndex);
            }
            else
            {
                // When the size is unknown, every item is a candidate until one child reports a
                // positive size.
                bFindMeasuredItemSize = true;
                firstVisibleIndex = 0;
                lastVisibleIndex = itemCount - 1;
            }

            var generatorStartPosition = generator.GeneratorPositionFromIndex(firstVisibleIndex);
            var newAvailableSize = new Size(availableSize.Width, availableSize.Height);
            var newChildSize = new Size(MeasuredItemSize.Width, MeasuredItemSize.Height);
            if (bFindMeasuredItemSize)
            {
                // The probing constraint is the explicit item size or, failing that, the whole
                // available size.
                newChildSize.Width = RibbonUtil.IsValidNonZeroLength(ItemWidth) ? ItemWidth : newAvailableSize.Width;
                newChildSize.Height = RibbonUtil.IsValidNonZeroLength(ItemHeight) ? ItemHeight : newAvailableSize.Height;
            }


            // A position offset of 0 points at an already realized child; otherwise the next
            // container goes after that child, hence the +1.
            var childIndex = generatorStartPosition.Offset == 0
                ? generatorStartPosition.Index
                : generatorStartPosition.Index + 1;
            // Passing true lets the generator hand back containers that already exist instead of
            // recreating them.
            using (generator.StartAt(generatorStartPosition, GeneratorDirection.Forward, true))
            {
                var bFindFirstItemSize = false;
                // The bound lastVisibleIndex is re-read on each pass, so once the size is found
                // and the range recomputed, generation stops at the new last index.
                for (var itemIndex = firstVisibleIndex; itemIndex <= lastVisibleIndex; itemIndex++, childIndex++)
                {
                    var child = GenerateChild(generator, childIndex);
                    child.Measure(newChildSize);
                    if (bFindMeasuredItemSize && !bFindFirstItemSize)
                    {
                        if (child.DesiredSize.Width > 0 && child.DesiredSize.Height > 0)
                        {
                            // The first child with positive width and height fixes the cell size
                            // for all items.
                            MeasuredItemSize = new Size(child.DesiredSize.Width, child.DesiredSize.Height);
                            IsHasValidItemSize = true;
                            newChildSize = MeasuredItemSize;
                            // An infinite width becomes one cell width, so CalculateExtent gets a
                            // finite width: with a 64-wide cell each row then holds one item.
                            if (double.IsInfinity(newAvailableSize.Width))
                            {
                                newAvailableSize.Width = MeasuredItemSize.Width;
                            }

                            if (double.IsInfinity(newAvailableSize.Height))
                            {
                                newAvailableSize.Height = MeasuredItemSize.Height;
                            }
                            UpdateScrollInfo(newAvailableSize);
                            GetChildrenRangeToGenerate(out firstVisibleIndex, out lastVisibleIndex);
                            bFindFirstItemSize = true;
                        }
                    }
                }

                // No child reported a positive size, so 64x64 (or the explicit sizes) is used;
                // with zero items the size stays zero and HasValidItemSize remains false.
                if (bFindMeasuredItemSize && !bFindFirstItemSize)
                {
                    if (itemCount > 0)
                    {
                        if (MeasuredItemSize.Width <= 0 || MeasuredItemSize.Height <= 0)
                        {
                            MeasuredItemSize = new Size(
                                ItemWidth > 0 ? ItemWidth : 64,
                                ItemHeight > 0 ? ItemHeight : 64
                            );
                        }
                    }
                    IsHasValidItemSize = true;
                    if (double.IsInfinity(newAvailableSize.Width))
                    {
                        newAvailableSize.Width = MeasuredItemSize.Width;
                    }
                    if (double.IsInfinity(newAvailableSize.Height))
                    {
                        newAvailableSize.Height = MeasuredItemSize.Height;
                    }
                    UpdateScrollInfo(newAvailableSize);
                    GetChildrenRangeToGenerate(out firstVisibleIndex, out lastVisibleIndex);
                }
            }

            // With keyboard navigation on, containers at both ends of the list are also kept
            // realized.
            if (IsKeyboardNavigationEnabled)
            {
                var childrenPerRow = ChildrenPerRow;
                // Only needed when the first row is not already inside the generated range.
                if (firstVisibleIndex >= childrenPerRow)
                {
                    var firstIndex1 = 0;
                    var lastIndex1 = childrenPerRow - 1;
                    generatorStartPosition = generator.GeneratorPositionFromIndex(firstIndex1);
                    childIndex = generatorStartPosition.Offset == 0
                        ? generatorStartPosition.Index
                        : generatorStartPosition.Index + 1;
                    using (generator.StartAt(generatorStartPosition, GeneratorDirection.Forward, true))
                    {
                        for (var itemIndex = firstIndex1; itemIndex <= lastIndex1; itemIndex++, childIndex++)
                        {
                            var child = GenerateChild(generator, childIndex);
                            child.Measure(newChildSize);
                        }
                    }
                }

                if (lastVisibleIndex < itemCount - childrenPerRow)
                {
                    // These are the last ChildrenPerRow items: 10 items with 4 per row gives
                    // indices 6 to 9.
                    var lastIndex2 = itemCount - childrenPerRow;
                    var lastIndex1 = itemCount - 1;
                    generatorStartPosition = generator.GeneratorPositionFromIndex(lastIndex2);
                    childIndex = generatorStartPosition.Offset == 0
                        ? generatorStartPosition.Index
                        : generatorStartPosition.Index + 1;
                    using (generator.StartAt(generatorStartPosition, GeneratorDirection.Forward, true))
                    {
                        for (var itemIndex = lastIndex2; itemIndex <= lastIndex1; itemIndex++, childIndex++)
                        {
                            var child = GenerateChild(generator, childIndex);
                            child.Measure(newChildSize);
                        }
                    }
                }
            }

            // Removal is deferred to ContextIdle, so containers realized in this pass are not
            // removed while layout is still running.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                new DeleteItemsNotInVisibleRangeDelegate(DeleteItemsNotInVisibleRange));
            if (double.IsInfinity(newAvailableSize.Height))
            {
                newAvailableSize.Height = MeasuredItemSize.Height;
            }

            // Width is the width of a full row; height is the extent capped at the available
            // height. For example, 3 per row, 64x40 cells, 10 items and 100 available give
            // 192x100.
            MeasuredSize = new Size(ChildrenPerRow * MeasuredItemSize.Width,
                Extent.Height > newAvailableSize.Height
                    ? newAvailableSize.Height
                    : Extent.Height);
            return MeasuredSize;
        }

        /// <summary>
        /// A newly realized container is inserted at childIndex, or appended past the end, so
        /// InternalChildren stays in item order; containers that already exist are returned
        /// unchanged.
        /// </summary>
        private UIElement GenerateChild(IItemContainerGenerator generator, int childIndex)
        {
            var newlyRealized = false;
            var child = generator.GenerateNext(out newlyRealized) as UIElement;
            if (newlyRealized)
            {
                if (childIndex >= InternalChildren.Count)
                {
                    AddInternalChild(child);
                }
                else
                {
                    InsertInternalChild(childIndex, child);
                }

                generator.PrepareItemContainer(child);
            }

            return child;
        }

        /// <summary>
        /// Maps each realized child back to its item index and places it in its grid cell. With 3
        /// per row and 64x40 cells, item 7 goes to column 1, row 2, at (64,80); the transform, not
        /// the position, applies the scroll.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var generator = ItemContainerGenerator;
            UpdateScrollInfo(finalSize);

            var childrenPerRow = ChildrenPerRow;
            var newSize = new Rect();
            for (var i = 0; i < Children.Count; i++)
            {
                var child = Children[i];
                var index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));

                newSize.X = index % childrenPerRow * MeasuredItemSize.Width;
                newSize.Y = index / childrenPerRow * MeasuredItemSize.Height;
                newSize.Width = MeasuredItemSize.Width;
                newSize.Height = MeasuredItemSize.Height;

                child.Arrange(newSize);
            }

            return finalSize;
        }

        /// <summary>
        /// After the base behaviour, scrolls so that the row holding the index is at the top.
        /// </summary>
        protected override void BringIndexIntoView(int index)
        {
            base.BringIndexIntoView(index);
            BringIndexIntoView(index, true);
        }

        /// <summary>
        /// The offset is row times cell height: index 7 with 3 per row gives row 2 and offset 80
        /// for 40-high cells. The zero check guards the division.
        /// </summary>
        private void BringIndexIntoView(int index, bool isScrolling)
        {
            var cpr = ChildrenPerRow;
            if (cpr == 0) return;
            var y = index / cpr;
            SetVerticalOffset(y * MeasuredItemSize.Height, isScrolling);
        }

        private delegate void DeleteItemsNotInVisibleRangeDelegate();

        /// <summary>
        /// Walks the children backwards so that removing one does not shift the indices still to be
        /// visited; each child outside the range is removed from the generator and from
        /// InternalChildren.
        /// </summary>
        private void DeleteItemsNotInVisibleRange()
        {
            int firstVisibleIndex;
            int lastVisibleIndex;
            GetChildrenRangeToGenerate(out firstVisibleIndex, out lastVisibleIndex);

            var items = InternalChildren;
            var generator = ItemContainerGenerator;
            var items1 = ItemsControl.GetItemsOwner(this);
            var itemCount = items1.HasItems ? items1.Items.Count : 0;
            var childrenPerRow = ChildrenPerRow;
            var isKeyboardNavigationEnabled = IsKeyboardNavigationEnabled;
            for (var childrenIndex = items.Count - 1; childrenIndex >= 0; childrenIndex--)
            {
                var generatorPosition = new GeneratorPosition(childrenIndex, 0);
                var index = generator.IndexFromGeneratorPosition(generatorPosition);
                if (index < firstVisibleIndex || index > lastVisibleIndex)
                {
                    if (isKeyboardNavigationEnabled)
                    {
                        // Matches MeasureOverride: the first and last ChildrenPerRow items survive
                        // when keyboard navigation is on.
                        if (index < childrenPerRow || index >= itemCount - childrenPerRow)
                        {
                            // keep the children of the first row and of the last row
                            continue;
                        }
                    }

                    generator.Remove(generatorPosition, 1);
                    RemoveInternalChildRange(childrenIndex, 1);
                }
            }
        }

        /// <summary>
        /// For Remove, Replace and Move, drops the containers at the reported position; this
        /// override ignores all other actions.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        private static void OnItemSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as VirtualizingWrapPanel)?.OnItemSizeChanged(args);
        }

        /// <summary>
        /// Clearing the flag makes the next measure, already triggered by AffectsMeasure, work out
        /// the cell size again.
        /// </summary>
        private void OnItemSizeChanged(DependencyPropertyChangedEventArgs args)
        {
            IsHasValidItemSize = false;
        }

        /// <summary>
        /// Items per row is the floor of width over cell width, at least 1; an infinite width uses
        /// the number of realized children instead. Width 200 with 64-wide cells gives 3, and 10
        /// items of height 40 give an extent of 192x160.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            // extent size is the availableSize with rows changed and infinite height
            var childrenPerRow = availableSize.Width != double.PositiveInfinity
                ? Math.Max(1, (int)Math.Floor(availableSize.Width / MeasuredItemSize.Width))
                : Children.Count;
            ChildrenPerRow = Math.Max(childrenPerRow, 1);
            return new Size(childrenPerRow * MeasuredItemSize.Width,
                MeasuredItemSize.Height * Math.Ceiling(itemCount / (double)childrenPerRow));
        }

        /// <summary>
        /// With keyboard navigation on, adds one row on each side, clamped to the list: range
        /// 6..14, 3 per row and 20 items give 3..17.
        /// </summary>
        private void GetChildrenRangeToGenerate(out int firstVisibleIndex, out int lastVisibleIndex)
        {
            GetVisibleRange(out firstVisibleIndex, out lastVisibleIndex);
            if (IsKeyboardNavigationEnabled)
            {
                var childrenPerRow = ChildrenPerRow;
                var itemCount = ItemCount;
                firstVisibleIndex = Math.Max(firstVisibleIndex - childrenPerRow, 0);
                lastVisibleIndex = Math.Min(lastVisibleIndex + childrenPerRow, itemCount - 1);
            }
        }

        /// <summary>
        /// Covers every row the viewport touches. Offset 50, viewport 100, cell height 40 and 3 per
        /// row give first 1*3=3 and last ceil(3.75)*3-1=11, clamped to count-1. A zero height
        /// yields the empty range 0..-1.
        /// </summary>
        private void GetVisibleRange(out int firstVisibleIndex, out int lastVisibleIndex)
        {
            var rowPerChildren = ChildrenPerRow;

            firstVisibleIndex = MeasuredItemSize.Height > 0
                ? (int)Math.Floor(Offset.Y / MeasuredItemSize.Height) * rowPerChildren
                : 0;
            lastVisibleIndex = MeasuredItemSize.Height > 0
                ? (int)Math.Ceiling((Offset.Y + Viewport.Height) / MeasuredItemSize.Height) * rowPerChildren - 1
                : -1;

            var itemsControl = ItemsControl.GetItemsOwner(this);
            var itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            if (lastVisibleIndex >= itemCount)
            {
                lastVisibleIndex = itemCount - 1;
            }
        }

        /// <summary>
        /// Recomputes extent and viewport, notifies the ScrollOwner of any change, and puts the
        /// scroll position back in a consistent place.
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            var itemsControl = ItemsControl.GetItemsOwner(this);
            var itemCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

            // See how big we are
            var bExtentChange = false;

            var newExtent = CalculateExtent(availableSize, itemCount);
            if (newExtent != Extent)
            {
                Extent = newExtent;

                ScrollOwner?.InvalidateScrollInfo();
                bExtentChange = true;
            }

            if (availableSize != Viewport)
            {
                Viewport = availableSize;

                ScrollOwner?.InvalidateScrollInfo();
                // Passing false re-clamps the offset without recording a new top item or
                // invalidating measure again.
                SetVerticalOffset(Offset.Y, false); // used to ensure we don't have ugly empty space at the bottom
            }

            if (bExtentChange)
            {
                // A new extent, for example from a width change that alters items per row, moves
                // the remembered top item back into view at the top.
                BringIndexIntoView(mnFirstVisibleItemIndex, false);
            }
        }

        #region IScrollInfo Interface

        public void LineUp()
        {
            // One line is one cell height.
            SetVerticalOffset(VerticalOffset - MeasuredItemSize.Height);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + MeasuredItemSize.Height);
        }

        public void PageUp()
        {
            // One page is one viewport height.
            SetVerticalOffset(VerticalOffset - Viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + Viewport.Height);
        }

        public void MouseWheelUp()
        {
            // The wheel moves a fixed 10 units, not a whole row.
            SetVerticalOffset(VerticalOffset - 10);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + 10);
        }

        /// <summary>
        /// The horizontal members do nothing, since Offset.X never changes.
        /// </summary>
        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        /// <summary>
        /// Finds the realized child that is the given visual. If it lies above the visible range,
        /// its row is scrolled to the top; if below, its row is aligned to the bottom. Visible
        /// items cause no scroll, and an empty Rect is returned in every case.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            int firstVisibleIndex;
            int lastVisibleIndex;
            // We can only work on the object if its visible
            GetVisibleRange(out firstVisibleIndex, out lastVisibleIndex);
            var items = InternalChildren;
            var generator = ItemContainerGenerator;
            var childrenPerRow = ChildrenPerRow;
            for (var childIndex = 0; childIndex < items.Count; childIndex++)
            {
                var o = items[childIndex];
                if (o != visual) continue;
                // This is the object we have to make visible
                var currentPos = new GeneratorPosition(childIndex, 0);
                var itemIndex = generator.IndexFromGeneratorPosition(currentPos);
                if (itemIndex < firstVisibleIndex)
                {
                    var newRowIndex = itemIndex / childrenPerRow;
                    SetVerticalOffset(newRowIndex * MeasuredItemSize.Height);
                    break;
                }

                if (itemIndex <= lastVisibleIndex) continue;
                {
                    // The row ends up at the bottom edge: row 10, cell height 40 and viewport 100
                    // give 400-100+40=340, so the view covers 340 to 440.
                    var newRowIndex = itemIndex / childrenPerRow;
                    SetVerticalOffset(newRowIndex * MeasuredItemSize.Height - Viewport.Height +
                                      MeasuredItemSize.Height);
                    break;
                }
            }

            return new Rect();
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void SetHorizontalOffset(double offset)
        {
        }

        public void SetVerticalOffset(double offset)
        {
            SetVerticalOffset(offset, true);
        }

        /// <summary>
        /// Clamps the offset to the range from 0 to extent minus viewport: extent 400, viewport 100
        /// and a request of 350 give 300. Content no taller than the viewport always gives 0.
        /// </summary>
        public void SetVerticalOffset(double offset, bool bIsScrolling)
        {
            if (offset < 0 || Viewport.Height >= Extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + Viewport.Height >= Extent.Height)
                {
                    offset = Extent.Height - Viewport.Height;
                }
            }

            Offset = new Point(Offset.X, offset);

            // Only user scrolling records the top item and invalidates measure; calls made during
            // layout pass false.
            if (bIsScrolling)
            {
                var childrenPerRow = ChildrenPerRow;
                // Offset 90, cell height 40 and 3 per row give floor(2.25)*3=6.
                mnFirstVisibleItemIndex = (int)Math.Floor(Offset.Y / MeasuredItemSize.Height) * childrenPerRow;
            }

            ScrollOwner?.InvalidateScrollInfo();
            // A negative translation moves the content up by the offset.
            CurRenderTransform.Y = -offset;

            // Force us to redraw the visible cells other wise
            // we will get ugly empty spaces
            if (bIsScrolling)
            {
                // Remeasuring realizes the containers for the rows that have just come into view.
                InvalidateMeasure();
            }
        }

        #endregion IScrollInfo Interface
    }
}
