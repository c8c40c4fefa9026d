/*
 * Measures the main toolbar row and moves trailing items that don't fit into the owning toolbar's
 * OverflowItems, collapsing their elements. MeasureOverride first measures every child at
 * unlimited width and sums the visible RibbonItems. It then removes items from the end until the
 * sum fits, shrinking the available width once to leave room for the overflow button, and finally
 * sets HasOverflowItems. Key tip changes are forwarded to the ToolBarSource as in the overflow
 * panel, with false as the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.Windows;
using EvnoTec.Windows.ToolBars;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolBarControlPanel : StackPanel
  {
    #region Static Property
    /// <summary>
    /// Width taken from the constraint once overflow starts: 7 when the customize button is
    /// visible, 20 otherwise.
    /// </summary>
    internal static int OverflowButtonExtraWidth { get; } = 7;
    internal static int OverflowButtonWidth { get; } = 20;
    #endregion // Static Property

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
            aSource.ApplyToolBarKeyTip(aToolBar, false);
          }
          else
          {
            aSource.RestoreRibbonItemKeyTip(aToolBar, false);
          }
        }
      }
    }

    /// <summary>
    /// Without a resolvable toolbar, the plain StackPanel measure is used and OverflowItems is left
    /// untouched.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
      ToolBarControl aToolBarControl = ToolBarControl;

      if (aToolBarControl == null)
      {
        return base.MeasureOverride(constraint);
      }

      Size aDesiredSize = new Size(0, 0);

      // Infinite width makes each child report its full size, so the total is what the whole row
      // would need.
      var aConstraint = new Size(double.PositiveInfinity, constraint.Height);

      foreach (FrameworkElement aUiElement in InternalChildren)
      {
        RibbonItem aChild = aUiElement.DataContext as RibbonItem;
        // Children with no RibbonItem or with a hidden item are still measured but add nothing to
        // the total.
        if (aChild == null || aChild.IsVisible == false)
        {
          aUiElement.Measure(aConstraint);
        }
        else
        {
          // Resetting Visibility undoes a collapse from an earlier pass, so items that overflowed
          // before can fit again.
          aUiElement.Visibility = Visibility.Visible;

          aUiElement.Measure(aConstraint);
          aDesiredSize.Width += aUiElement.DesiredSize.Width;
          aDesiredSize.Height = Math.Max(aUiElement.DesiredSize.Height, aDesiredSize.Height);
        }
      }

      // OverflowItems is rebuilt from scratch on every measure.
      aToolBarControl.OverflowItems.Clear();

      bool isFirst = true;
      // Example: constraint 200 and visible widths 80, 70 and 60 total 210. Removing the last item
      // leaves 150, and the constraint drops to 180 with the customize button hidden, or 193 with
      // it shown, so the loop stops.
      for (int i = this.InternalChildren.Count - 1; aDesiredSize.Width > constraint.Width && i >= 0; i--)
      {
        FrameworkElement aChild = this.InternalChildren[i] as FrameworkElement;
        if (aChild != null)
        {
          RibbonItem aRibbonItem = aChild.DataContext as RibbonItem;
          RibbonItem aItem = aRibbonItem;
          if (aRibbonItem != null && aItem.IsVisible)
          {
            aDesiredSize.Width = Math.Max(aDesiredSize.Width - aChild.DesiredSize.Width, 0);

            if (isFirst)
            {
              // Applied only on the first removal, so the button's width is reserved once; the
              // result is clamped at 0.
              constraint.Width = Math.Max(constraint.Width - (aToolBarControl.Source.IsCustomizeButtonVisible ? OverflowButtonExtraWidth : OverflowButtonWidth), 0);
              isFirst = false;
            }

            aChild.Visibility = Visibility.Collapsed;
            // Inserting at index 0 while walking backwards keeps OverflowItems in the original
            // item order.
            aToolBarControl.OverflowItems.Insert(0, aItem);
          }
        }
      }

      aToolBarControl.SetValue(ToolBarControl.HasOverflowItemsPropertyKey, aToolBarControl.OverflowItems.Count > 0);
      return aDesiredSize;
    }

    #endregion // Override Method
  }
}
