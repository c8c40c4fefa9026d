/*
 * After its template is applied, the list box finds the nearest RibbonListButtonPopup ancestor and
 * registers itself as that popup's keyboard-focusable element. Nothing happens when there is no
 * such ancestor.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolBarCustomizeButtonListBox : RibbonListButtonListBox
  {
    #region Override Method
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      RibbonListButtonPopup aPopup = RibbonUtil.GetAncestor(this, typeof(RibbonListButtonPopup), true) as RibbonListButtonPopup;
      if (aPopup != null)
      {
        aPopup.KeyboardFocusableElement = this;
      }
    }

    #endregion
  }
}
