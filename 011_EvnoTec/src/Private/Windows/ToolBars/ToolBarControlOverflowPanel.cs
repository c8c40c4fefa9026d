/*
 * Lays out overflowed toolbar items in rows that wrap at WrapWidth, and passes key tip activation
 * and right-click context menus on to the owning toolbar. ArrangeOverride walks the children in
 * order, building up each row's width and tallest height, and hands each finished row to
 * ArrangeLine, which places its items left to right. Key tip changes go to the ToolBarSource in
 * DataContext. The context menu comes from the toolbar found through TemplatedParent, either
 * directly or through an ItemsPresenter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvnoTec.Windows;
using EvnoTec.Windows.ToolBars;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolBarControlOverflowPanel : StackPanel
  {
    #region Dependency Property

    // WrapWidth dependency property.
    internal static readonly DependencyProperty WrapWidthProperty =
        DependencyProperty.Register("WrapWidth", typeof(double), typeof(ToolBarControlOverflowPanel),
        new FrameworkPropertyMetadata(double.PositiveInfinity,
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

    public double WrapWidth
    {
      get { return (double)GetValue(WrapWidthProperty); }
      set { SetValue(WrapWidthProperty, value); }
    }

    #endregion // Dependency Property

    #region Override Method

    /// <summary>
    /// Acts only on a property named IsItemKeyTipActive, and only when DataContext is a
    /// ToolBarSource and TemplatedParent is a ToolBarControl itself. True applies the toolbar key
    /// tips and false restores the item key tips, and both calls pass true where
    /// ToolBarControlPanel passes false.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      ToolBarSource aSource = DataContext as ToolBarSource;
      if (aSource != null)
      {
        ToolBarControl aToolBar = TemplatedParent as ToolBarControl;
        if (aToolBar != null && e.Property.Name.Equals("IsItemKeyTipActive"))
        {
          if ((bool)e.NewValue)
          {
            aSource.ApplyToolBarKeyTip(aToolBar, true);
          }
          else
          {
            aSource.RestoreRibbonItemKeyTip(aToolBar, true);
          }
        }
      }
    }

    /// <summary>
    /// The ContextMenu is replaced on each right-button release. When the element that was hit has
    /// no RibbonItem as its DataContext, GetContextMenu receives null.
    /// </summary>
    protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseRightButtonUp(e);

      if (ToolBarControl != null)
      {
        RibbonItem aItem = null;
        FrameworkElement aOriginFrameworkElement = e.OriginalSource as FrameworkElement;
        if (aOriginFrameworkElement != null)
        {
          aItem = aOriginFrameworkElement.DataContext as RibbonItem;
        }
        ContextMenu = ToolBarControl.GetContextMenu(aItem);
      }
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
      int aLineStart = 0;
      Size aCurLine = new Size();
      double aLineY = 0;
      UIElementCollection aItems = Children;
      double aTotalWidth = 0;
      foreach (UIElement aElement in aItems)
      {
        aTotalWidth += aElement.DesiredSize.Width;
      }
      // Example: child widths 40, 50 and 30, bounds 80 and WrapWidth 100 give a total of 120 and a
      // limit of min(100, max(80, 120)) = 100.
      double aMaxWidth = Math.Min(WrapWidth, Math.Max(arrangeBounds.Width, aTotalWidth));
      for (int i = 0; i < aItems.Count; i++)
      {
        Size aSize = aItems[i].DesiredSize;

        // With the example, 40 and then 90 fit, but 90 + 30 exceeds 100, so children 0 and 1 form
        // row one and child 2 starts row two below it. A child wider than the limit on an empty
        // row closes an empty range and gets a row to itself.
        if (aCurLine.Width + aSize.Width > aMaxWidth)
        {
          ArrangeLine(aLineY, aCurLine.Height, aLineStart, i);
          aLineY += aCurLine.Height;
          aLineStart = i;
          // The new row starts with the triggering item's own width and height.
          aCurLine = aSize;
        }
        else
        {
          aCurLine.Width += aSize.Width;
          aCurLine.Height = Math.Max(aSize.Height, aCurLine.Height);
        }
      }
      // Closes the last row; with no children this arranges nothing.
      ArrangeLine(aLineY, aCurLine.Height, aLineStart, aItems.Count);

      // Reports the measured DesiredSize, not the height of the wrapped rows.
      return DesiredSize;
    }
    #endregion // Override Method


    #region Help Method
    /// <summary>
    /// Arranges children from startIndex up to endIndex, excluding endIndex. Every item gets the
    /// full row height, so shorter items are stretched to the tallest one.
    /// </summary>
    void ArrangeLine(double y, double lineHeight, int startIndex, int endIndex)
    {
      double aOffsetX = 0;
      UIElementCollection aItems = Children;
      for (int i = startIndex; i < endIndex; i++)
      {
        UIElement aElement = aItems[i];
        aElement.Arrange(new Rect(aOffsetX, y, aElement.DesiredSize.Width, lineHeight));
        aOffsetX += aElement.DesiredSize.Width;
      }
    }
    #endregion // Help Method


    #region Property
    /// <summary>
    /// Returns null when neither the template parent nor an ItemsPresenter's template parent is a
    /// ToolBarControl. The key tip handler above checks only the direct case.
    /// </summary>
    ToolBarControl ToolBarControl
    {
      get
      {
        ToolBarControl aToolBarControl = TemplatedParent as ToolBarControl;
        if (aToolBarControl == null)
        {
          ItemsPresenter aItemsPresenter = TemplatedParent as ItemsPresenter;
          if (aItemsPresenter != null)
          {
            aToolBarControl = aItemsPresenter.TemplatedParent as ToolBarControl;
          }
        }
        return aToolBarControl;
      }
    }
    #endregion // Property
  }
}
