/*
 * A checkable menu item that copies a RibbonItem's text, id and tag and starts checked when that
 * item is visible. NotifyVisibilityChanged raises VisibilityChanged with the given item's Id as
 * the property name, which ToolBarCustomizeButton handles to reorder items.
 */
using System.ComponentModel;
using EvnoTec.Windows;

namespace EvnoTec.Private.Windows.ToolBars
{
  class ToolbarCustomizeItem : RibbonMenuItem
  {
    #region Property
    public RibbonItem Target { get; set; }
    #endregion // Property

    #region Event
    public event PropertyChangedEventHandler VisibilityChanged;
    #endregion

    #region Constructor
    public ToolbarCustomizeItem(RibbonItem item)
    {
      Target = item;
      Text = item.Text;
      Id = item.Id;
      Tag = item.Tag;
      IsVisible = true;
      IsCheckable = true;
      // The check state is copied once here; later changes to the target's visibility don't update
      // it.
      IsChecked = item.IsVisible;
      CommandHandler = new ToolBarCustomizeItemCommandHandler();
    }
    #endregion // Constructor

    #region Help Method

    protected internal void NotifyVisibilityChanged(RibbonItem item)
    {
      VisibilityChanged?.Invoke(this, new PropertyChangedEventArgs(item.Id));
    }
    #endregion
  }
}
