/*
 * A scroll viewer for the ribbon panel list that hides hosted Win32 content once it is partly
 * scrolled out of view. In a vertical ribbon it also measures the inner RibbonPanelList again,
 * minus borders and margins, whenever the PanelListView reports it was not measured inside the
 * scroller. Both descendants are looked up once and then cached.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows
{
  internal class PanelListScrollViewer : ScrollViewer
  {
    internal bool IsMeasuredFlag { get; set; }
    internal RibbonPanelList PanelList { get; set; }
    internal PanelListView RibbonPanelListView { get; set; }

    internal RibbonControl RibbonControl
    {
      get
      {
        return RibbonControl.GetParentRibbonControl((DependencyObject)this);
      }
    }

    internal bool IsMeasured
    {
      get
      {
        // True only after MeasureOverride has run and layout has not invalidated the measure
        // since.
        return this.IsMeasuredFlag && this.IsMeasureValid;
      }
    }

    /// <summary>
    /// HwndHost content draws on top of WPF content and is not clipped by the scroller, so each
    /// host is shown only when its whole screen rectangle lies within this viewer's. A host that is
    /// only partly visible is hidden.
    /// </summary>
    protected override void OnScrollChanged(ScrollChangedEventArgs e)
    {
      Collection<FrameworkElement> elementsOfType = new Collection<FrameworkElement>();
      RibbonUtil.GetElementsOfType((DependencyObject)this, typeof(HwndHost), elementsOfType);
      foreach (HwndHost hwndHost in elementsOfType)
      {
        // PointToScreen needs the visual to be connected to a presentation source, so hosts that
        // are not connected are skipped.
        if (PresentationSource.FromVisual((Visual)hwndHost) != null)
        {
          Point point1 = hwndHost.PointToScreen(new Point(0.0, 0.0));
          Rect rect1 = new Rect(point1.X, point1.Y, hwndHost.ActualWidth, hwndHost.ActualHeight);
          Point point2 = this.PointToScreen(new Point(0.0, 0.0));
          Rect rect2 = new Rect(point2.X, point2.Y, this.ActualWidth, this.ActualHeight);
          hwndHost.Visibility = !rect2.Contains(rect1) ? Visibility.Hidden : Visibility.Visible;
        }
      }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return (AutomationPeer)new RibbonControlAutomationPeer((FrameworkElement)this);
    }

    protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
    {
      bool flag = this.RibbonControl != null && this.RibbonControl.RibbonOrientation == Orientation.Vertical;
      if (flag)
      {
        // The flag is cleared before the base measure so the view can set it if it is measured
        // during that pass.
        if (this.RibbonPanelListView == null)
          this.RibbonPanelListView = RibbonUtil.GetDescendantByType(this, typeof(PanelListView)) as PanelListView;
        if (this.RibbonPanelListView != null)
          this.RibbonPanelListView.IsMeasuredInsideScrollViewer = false;
      }
      System.Windows.Size desiredSize = base.MeasureOverride(constraint);
      this.IsMeasuredFlag = true;
      if (flag && this.RibbonPanelListView != null && !this.RibbonPanelListView.IsMeasuredInsideScrollViewer)
      {
        // Reserves twice the border size on each axis, plus the DockPanel's horizontal margins.
        // Example: a border of 2 and margins of 3+3 reserve 10, so a constraint width of 300
        // measures the list at 290. The list is measured only when both constraints exceed their
        // reserves.
        double val1 = RibbonWidgetUIResource.RibbonMainPanelBorderRightLeftWidth * 2.0;
        double val2 = RibbonWidgetUIResource.RibbonMainPanelBorderTopBottomHeight * 2.0;
        if (this.GetVisualChild(0) is DockPanel visualChild)
          val1 += visualChild.Margin.Left + visualChild.Margin.Right;
        if (constraint.Width > val1 && constraint.Height > val2)
        {
          if (this.PanelList == null)
            this.PanelList = RibbonUtil.GetDescendantByType(this, typeof(RibbonPanelList)) as RibbonPanelList;
          if (this.PanelList != null)
            this.PanelList.Measure(new System.Windows.Size(Math.Max(0.0, constraint.Width - val1), Math.Max(0.0, constraint.Height - val2)));
        }
      }
      return desiredSize;
    }
  }
}
