/*
 * A toggle button that owns a ToolBarCustomizeMenu and acts as a popup. Setting
 * CustomizationSource also passes it to the menu. On opening, the button detaches its handler from
 * every ToolbarCustomizeItem in the menu, lets the menu open, then attaches the handler to the
 * items present afterwards, so repeated openings don't stack handlers. When an item's target
 * becomes visible, that target moves to the end of the RibbonItemCollection held in Tag unless the
 * source fixes item positions.
 */
using System;
using EvnoTec.Internal.Windows.ToolBars;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolBarCustomizeButton : RibbonToggleButton, IRibbonPopup
  {
    #region Property

    internal IToolBarCustomization CurSource { get; private set; }
    internal ToolBarCustomizeMenu CurMenu { get; private set; }

    public IToolBarCustomization CustomizationSource
    {
      get { return CurSource; }
      set
      {
        CurSource = value;
        // Relies on CurMenu, which the constructor always creates.
        CurMenu.CustomizationSource = value;
      }
    }

    public ToolBarCustomizeMenu Menu
    {
      get { return CurMenu; }
    }

    #endregion // Property


    #region Constructor

    public ToolBarCustomizeButton()
    {
      Id = "ID_ToolBarCustomize";
      IsToolTipEnabled = false;
      this.CurMenu = new ToolBarCustomizeMenu();
    }
    #endregion // Constructor

    #region IRibbonPopup Member
    public void OnOpened(EventArgs e)
    {
      foreach (RibbonItem item in this.CurMenu.Items)
      {
        ToolbarCustomizeItem aItem = item as ToolbarCustomizeItem;
        if (aItem != null)
        {
          aItem.VisibilityChanged -= OnVisibilityChanged;
        }
      }

      this.CurMenu.OnOpened(e);

      foreach (RibbonItem aRibbonItem in this.CurMenu.Items)
      {
        ToolbarCustomizeItem aItem = aRibbonItem as ToolbarCustomizeItem;
        if (aItem != null)
        {
          aItem.VisibilityChanged += OnVisibilityChanged;
        }
      }
    }

    public void OnClosed(EventArgs e)
    {
      this.CurMenu.OnClosed(e);
    }
    #endregion // IRibbonPopup Member

    #region Event
    /// <summary>
    /// Reacts only when the target became visible and is found by Id in the Tag collection. Moving
    /// it to Count - 1 makes it the last item.
    /// </summary>
    void OnVisibilityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      ToolbarCustomizeItem aItem = sender as ToolbarCustomizeItem;
      if (aItem != null && aItem.Target.IsVisible)
      {
        RibbonItem aRibbonItem = aItem.Target;
        RibbonItemCollection aItems = Tag as RibbonItemCollection;
        if ((aItems?.Find(aRibbonItem.Id)) != null)
        {
          if (!CustomizationSource.AreCustomizeVisibilityItemPositionsFixed)
          {
            aItems.Move(aItems.IndexOf(aRibbonItem), aItems.Count - 1);
          }
        }
      }
    }
    #endregion // Event
  }
}
