/*
 * Pairs a framework element with the ribbon panel control it belongs to; both are given at
 * construction and stay settable.
 */
using System.Windows;

namespace EvnoTec.Private.Windows
{
  internal class PanelElement
  {
    internal FrameworkElement Element { get; set; }

    internal RibbonPanelControl PanelControl { get; set; }

    public PanelElement(FrameworkElement element, RibbonPanelControl panelControl)
    {
      this.Element = element;
      this.PanelControl = panelControl;
    }
  }
}
