/*
 * Lays out the toolbar's root children side by side in one row. MeasureOverride measures the
 * children from last to first, giving each the width left over after the ones to its right, so
 * later children keep their space and earlier ones get the remainder. Children 1 and 2 are then
 * measured again at the full constraint. ArrangeOverride places each child at its desired width
 * directly after the previous one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolBarControlRootPanel : Panel
  {
    internal static int mnCustomizeButtonWidth { get; } = 13;
    internal static int mnOverflowButtonWidth { get; } = 20;

    #region Property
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

    #region Override Method

    protected override Size MeasureOverride(Size constraint)
    {
      int aElementCount = InternalChildren.Count;
      var aDesiredSize = new Size(0, 0);
      // With more than four children, none are measured and a zero size is returned.
      if (aElementCount > 4)
      {
        return aDesiredSize;
      }

      Size aNewConstraint = constraint;
      for (int i = aElementCount - 1; i >= 0; i--)
      {
        UIElement aElement = InternalChildren[i];
        aElement.Measure(aNewConstraint);

        // With unlimited width nothing is subtracted, so every child gets infinity.
        if (Double.IsInfinity(aNewConstraint.Width))
        {
          continue;
        }

        // A child at index 1 with a desired width of exactly 20 counts as the overflow button. Its
        // width is not subtracted; instead 13 is removed when the customize button is visible.
        // Example: constraint 300, child 3 at 50 leaves 250, child 2 at 30 leaves 220, and child 1
        // at 20 leaves 207 for child 0.
        if (i == 1 && aElement.DesiredSize.Width == mnOverflowButtonWidth)
        {
          if (ToolBarControl == null || ToolBarControl.Source.IsCustomizeButtonVisible == false)
          {
            continue;
          }

          aNewConstraint.Width -= mnCustomizeButtonWidth;
          continue;
        }

        // Clamps the width at 0 so earlier children are never measured at a negative width.
        if (aNewConstraint.Width <= aElement.DesiredSize.Width)
        {
          aNewConstraint.Width = 0;
        }
        else
        {
          aNewConstraint.Width -= aElement.DesiredSize.Width;
        }
      }

      // The totals below use sizes for children 1 and 2 that come from the full constraint, not
      // the reduced one.
      InternalChildren[1].Measure(constraint);
      InternalChildren[2].Measure(constraint);

      foreach (UIElement aElement in InternalChildren)
      {
        aDesiredSize.Width += aElement.DesiredSize.Width;
        aDesiredSize.Height = Math.Max(aDesiredSize.Height, aElement.DesiredSize.Height);
      }
      return aDesiredSize;
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
      Rect aBounds = new Rect(arrangeSize);

      double aOffset = 0;
      foreach (UIElement aElement in InternalChildren)
      {
        // aOffset holds the previous child's width, so the first child sits at 0 and each later
        // one starts where the previous one ends.
        aBounds.X += aOffset;
        aBounds.Width = aElement.DesiredSize.Width;
        aOffset = aElement.DesiredSize.Width;

        // Each child is at least as tall as the panel.
        aBounds.Height = Math.Max(arrangeSize.Height, aElement.DesiredSize.Height);

        aElement.Arrange(aBounds);
      }

      return arrangeSize;
    }
    #endregion // Override Method

  }
}
