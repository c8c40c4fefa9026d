/*
 * Lays out a ribbon fold panel's visible button items in one of three sizes and switches size to
 * gain width. Measuring collects the visible children and picks a size from the first child's item
 * style and the parent ribbon control's settings. It then applies item size, text visibility and
 * orientation to every child and places the children in rows. Large uses one row, while Medium and
 * Small spread the items over up to three rows. Resize steps from Large to Medium on the
 * ResizeItemWidth pass or to Small on the HideText pass, re-measuring and reverting if the panel
 * got wider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using EvnoTec.Windows;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Private.Windows
{
    internal class FoldPanelView : PanelView
    {
        /// <summary>
        /// Size applied to the children. It is written through CurrentSize, which clamps it, except
        /// in ApplyRibbonControlSetting, which writes it directly.
        /// </summary>
        private RibbonFoldPanelSize mCurrentSize = RibbonFoldPanelSize.Medium;
        /// <summary>
        /// Upper limit on the number of rows for the Medium and Small sizes.
        /// </summary>
        private const int MAX_ROW_NUMBER = 3;
        /// <summary>
        /// Visible children from the last MeasureItems call; every size change is applied to this
        /// list.
        /// </summary>
        internal ArrayList CurChildList { get; set; } = new ArrayList();
        internal RibbonFoldPanel FoldPanel { get; set; }
        internal FoldPanelView(bool bIsSubPanel, RibbonFoldPanel subPanel) : base(bIsSubPanel, subPanel)
        {
            this.IsColumnAlignmentEnabled = true;
            FoldPanel = subPanel;
        }
        /// <summary>
        /// Item size forced by the parent ribbon control, or null when it forces none; while it is
        /// set, Resize does nothing.
        /// </summary>
        internal RibbonItemSize? RibbonControlItemSize { get; set; }
        internal bool IsRibbonControlIsItemTextVisible { get; set; } = true;
        /// <summary>
        /// In Large size the top and bottom row margins are zeroed, while left and right are kept
        /// from the base.
        /// </summary>
        public override Thickness RowMargin
        {
            get
            {
                if (CurrentSize == RibbonFoldPanelSize.Large)
                {
                    return new Thickness(base.RowMargin.Left, 0.0, base.RowMargin.Right, 0.0);
                }
                return base.RowMargin;
            }
            set { base.RowMargin = value; }
        }
        internal RibbonFoldPanelSize CurrentSize
        {
            get { return mCurrentSize; }
            // Clamps the value into the panel's MinSize to MaxSize range and reapplies styles only
            // when the size actually changes.
            set
            {
                if (value > FoldPanel.MaxSize)
                {
                    value = FoldPanel.MaxSize;
                }
                if (value < FoldPanel.MinSize)
                {
                    value = FoldPanel.MinSize;
                }
                if (mCurrentSize != value)
                {
                    mCurrentSize = value;
                    ApplyCurrentSize();
                }
            }
        }
        protected override bool ArrangeItemsFromRightToLeft
        {
            get{return FoldPanel != null && FoldPanel.AreItemsArrangedFromRightToLeft;}
        }

        private void SetCurrentSizeToMax()
        {
            if (FoldPanel != null)
            {
                this.CurrentSize = FoldPanel.EnabledMaxSize;
            }
            ApplyRibbonControlSetting();
        }

        /// <summary>
        /// Lets the parent ribbon control override the size: Large forces Large, Standard turns
        /// Large into Medium, and hidden text turns Medium into Small. It writes mCurrentSize
        /// directly, skipping the MinSize/MaxSize clamp, and reapplies styles whenever the control
        /// sets either value.
        /// </summary>
        private void ApplyRibbonControlSetting()
        {
            if (RibbonControlItemSize != null || !IsRibbonControlIsItemTextVisible)
            {
                if (RibbonControlItemSize == RibbonItemSize.Large)
                {
                    mCurrentSize = RibbonFoldPanelSize.Large;
                }
                else if (RibbonControlItemSize == RibbonItemSize.Standard && CurrentSize == RibbonFoldPanelSize.Large)
                {
                    mCurrentSize = RibbonFoldPanelSize.Medium;
                }
                if (!IsRibbonControlIsItemTextVisible && CurrentSize == RibbonFoldPanelSize.Medium)
                {
                    mCurrentSize = RibbonFoldPanelSize.Small;
                }
                ApplyCurrentSize();
            }
        }

        private void SetCurrentSizeToDefault()
        {
            if (FoldPanel != null)
            {
                this.CurrentSize = FoldPanel.DefaultSize;
            }
            ApplyRibbonControlSetting();
        }
        /// <summary>
        /// Returns the panel to its enabled maximum size and reports how much wider it became,
        /// never less than 0.
        /// </summary>
        internal override double UndoResize()
        {
            Size originalSize = RequiredSize;
            SetCurrentSizeToMax();
            UpdateMeasure();
            return System.Math.Max(this.RequiredSize.Width - originalSize.Width, 0.0);
        }

        /// <summary>
        /// Rebuilds the rows from CurChildList for the current size and returns the new
        /// RequiredSize. Only children whose data context is a RibbonButton are placed and
        /// measured.
        /// </summary>
        private Size MeasureItems(Size availableSize)
        {
            if (FoldPanel == null)
            {
                return new Size(0, 0);
            }
            Rows.Clear();
            // Fully unbounded space resets the panel to its default size, while a width of
            // double.MaxValue with unbounded height selects the maximum size.
            if (availableSize.Width == double.PositiveInfinity && availableSize.Height == double.PositiveInfinity)
            {
                SetCurrentSizeToDefault();
            }
            if (availableSize.Width == double.MaxValue && availableSize.Height == double.PositiveInfinity)
            {
                SetCurrentSizeToMax();
            }

            // Large uses a single row; otherwise there is one row per child up to three, so 2
            // children give 2 rows and 5 children give 3.
            int RowNum = CurrentSize == RibbonFoldPanelSize.Large ? 1 : (CurChildList.Count >= MAX_ROW_NUMBER ? MAX_ROW_NUMBER : CurChildList.Count);
            for (int columnIndex = 1; columnIndex <= RowNum; columnIndex++)
            {
                Rows.Add(new PanelRow());
            }
            for (int index = 0; index < CurChildList.Count; index++)
            {
                int columnIndex = 0;
                if (Rows.Count != 1)
                {
                    // Child i goes to row i % 3: with 5 children, row 0 holds children 0 and 3,
                    // row 1 holds 1 and 4, and row 2 holds 2.
                    columnIndex = index % MAX_ROW_NUMBER;
                }
                PanelRow column = Rows[columnIndex];
                FrameworkElement item = CurChildList[index] as FrameworkElement;
                if (item?.DataContext is RibbonButton)
                {
                    column.Items.Add(new ItemElement(item));
                }
            }
            UpdateItemsGroupLocation();
            for (int index = 0; index < CurChildList.Count; index++)
            {
                if (CurChildList[index] is FrameworkElement itemEle && itemEle.DataContext is RibbonButton)
                {
                    itemEle.Measure(availableSize);
                }
            }
            return RequiredSize = ComputeDesiredSize();
        }

        /// <summary>
        /// Collects the visible children between start and end while still measuring hidden ones,
        /// reads the parent ribbon control's settings, settles the size and then builds the rows.
        /// </summary>
        protected override Size MeasureItems(Size availableSize, UIElementCollection children, int start, int end)
        {
            CurChildList.Clear();
            for (int index = start; index <= end; index++)
            {
                if (children[index] is FrameworkElement item)
                {
                    RibbonItem data = item.DataContext as RibbonItem;
                    if (data != null && data.IsVisible)
                    {
                        CurChildList.Add(children[index]);
                    }
                    else
                    {
                        item.Measure(availableSize);
                    }
                }
            }
            // The parent control is looked up from the first child in the range, whether or not
            // that child is visible.
            RibbonControl parentControl = RibbonControl.GetParentRibbonControl(children[start]);
            if (parentControl != null)
            {
                IsRibbonControlIsItemTextVisible = parentControl.IsItemTextVisible;
                RibbonControlItemSize = parentControl.ItemSize;
            }
            UpdateCurrentSize();
            // Runs after UpdateCurrentSize so that the control's override wins over the size read
            // from the first child.
            ApplyRibbonControlSetting();
            return MeasureItems(availableSize);
        }
        /// <summary>
        /// Derives the size from the first visible child's item style. With no style set, it uses
        /// MaxSize when the resize style is the enum's default value and DefaultSize otherwise; a
        /// Large item gives Large, visible text gives Medium, and anything else gives Small.
        /// </summary>
        private void UpdateCurrentSize()
        {
            if (CurChildList == null || CurChildList.Count == 0)
            {
                return;
            }
            ItemElement firstElem = new ItemElement((FrameworkElement)CurChildList[0]);
            if (firstElem?.ContainerOrElement == null)
            {
                return;
            }
            RibbonItemSize? size = null;
            bool? textVisible = null;
            size = RibbonItemStyle.GetItemSize(firstElem.ContainerOrElement);
            textVisible = RibbonItemStyle.GetIsItemTextVisible(firstElem.ContainerOrElement);
            if (size == null && textVisible == null)
            {
                CurrentSize = ((FoldPanel.SubPanelResizeStyle == default(RibbonFoldPanelResizeStyle)) ?
                FoldPanel.MaxSize : FoldPanel.DefaultSize);
            }
            else
            {
                if (size == RibbonItemSize.Large)
                {
                    CurrentSize = RibbonFoldPanelSize.Large;
                }
                else if (textVisible == true)
                {
                    CurrentSize = RibbonFoldPanelSize.Medium;
                }
                else
                {
                    CurrentSize = RibbonFoldPanelSize.Small;
                }
            }
            ApplyCurrentSize();
        }
        internal override double WrapItems(double deltaWidth, bool wrapSubpanel)
        {
            return 0.0;
        }
        /// <summary>
        /// Re-measures at the current size. The 10000 padding keeps the available size finite, so
        /// neither the default-size nor the maximum-size reset in MeasureItems is triggered.
        /// </summary>
        private void UpdateMeasure()
        {
            if (Rows != null && Rows.Count != 0)
            {
                if (FoldPanel != null)
                {
                    MeasureItems(new Size(RequiredSize.Width + 10000, RequiredSize.Height + 10000));
                }
            }
        }

        /// <summary>
        /// Steps down one size per pass and returns the width gained. Nothing happens for NoResize,
        /// for a size forced by the ribbon control, or for a panel already at MinSize.
        /// </summary>
        internal override double Resize(double deltaWidth, RibbonResizePass pass)
        {
            if (deltaWidth <= MinReduceWidth || FoldPanel == null || FoldPanel.SubPanelResizeStyle == RibbonFoldPanelResizeStyle.NoResize)
            {
                return 0.0;
            }
            if (RibbonControlItemSize != null)
            {
                return 0.0;
            }
            if (CurrentSize == FoldPanel.MinSize)
            {
                return 0.0;
            }
            Size originalSize = RequiredSize;
            RibbonFoldPanelSize curSize = CurrentSize;
            // ResizeItemWidth moves only from Large to Medium, but ApplyRibbonControlSetting can
            // still turn that into Small when the control hides text.
            if (pass == RibbonResizePass.ResizeItemWidth && CurrentSize == RibbonFoldPanelSize.Large)
            {
                CurrentSize = RibbonFoldPanelSize.Medium;
                ApplyRibbonControlSetting();
                UpdateMeasure();
            }
            else if (pass == RibbonResizePass.HideText && CurrentSize != RibbonFoldPanelSize.Small)
            {
                // HideText goes straight to Small from either Large or Medium.
                CurrentSize = RibbonFoldPanelSize.Small;
                UpdateMeasure();
            }
            // A step that made the panel wider is reverted, and the panel is re-measured at its
            // old size.
            if (originalSize.Width - RequiredSize.Width < 0.0)
            {
                CurrentSize = curSize;
                UpdateMeasure();
            }
            return originalSize.Width - RequiredSize.Width;
        }

        /// <summary>
        /// Resizes only when a positive width is requested and the panel is not already at its
        /// default size.
        /// </summary>
        internal double ResizeToDefault(double deltaWidth, RibbonResizePass pass)
        {
            if (deltaWidth <= 0 || FoldPanel == null || CurrentSize == FoldPanel.DefaultSize)
            {
                return 0.0;
            }
            return this.Resize(deltaWidth, pass);
        }

        /// <summary>
        /// Minimum width for n buttons is RibbonButtonMinWidth + 2 for the first button plus
        /// RibbonButtonMinWidth + 1 for each other; with a minimum of 20 and 3 buttons that is 22 +
        /// 2 × 21 = 64. With fewer than two children, NoResize, or at MinSize, the current width is
        /// the minimum.
        /// </summary>
        internal override double ComputeMinResizedWidth()
        {
            if (FoldPanel == null || CurChildList.Count < 2)
            {
                return RequiredSize.Width;
            }
            if(FoldPanel.SubPanelResizeStyle == RibbonFoldPanelResizeStyle.NoResize 
                || (FoldPanel != null && this.CurrentSize == FoldPanel.MinSize))
            {
                return RequiredSize.Width;
            }
            return RibbonWidgetUIResource.RibbonButtonMinWidth + 2 + ((CurChildList.Count - 1) * (RibbonWidgetUIResource.RibbonButtonMinWidth + 1));
        }

        /// <summary>
        /// Maps the size to item styles: Large is large, vertical and with text; Medium is
        /// standard, horizontal and with text; Small is standard, horizontal and without text. A
        /// ribbon control that hides text turns text off in every size.
        /// </summary>
        private void ApplyCurrentSize()
        {
            RibbonItemSize size = RibbonItemSize.Large;
            bool textVisible = true;
            Orientation orientation = Orientation.Vertical;
            if (CurrentSize == RibbonFoldPanelSize.Medium)
            {
                size = RibbonItemSize.Standard;
                textVisible = true;
                orientation = Orientation.Horizontal;
            }
            else if (CurrentSize == RibbonFoldPanelSize.Small)
            {
                size = RibbonItemSize.Standard;
                textVisible = false;
                orientation = Orientation.Horizontal;
            }
            if (IsRibbonControlIsItemTextVisible == false)
            {
                textVisible = false;
            }
            for (int index = 0; index < CurChildList.Count; index++)
            {
                if (CurChildList[index] is FrameworkElement item)
                {
                    ItemElement element = new ItemElement(item);
                    if (element?.ContainerOrElement != null)
                    {
                        RibbonItemStyle.SetItemSize(element.ContainerOrElement, size);
                        RibbonItemStyle.SetIsItemTextVisible(element.ContainerOrElement, textVisible);
                        RibbonItemStyle.SetItemOrientation(element.ContainerOrElement, orientation);
                        UpdatePanelListViewPending(element.ContainerOrElement);
                    }
                }
            }
        }
    }
}
