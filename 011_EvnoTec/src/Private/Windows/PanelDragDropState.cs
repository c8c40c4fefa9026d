/*
 * Shared drag-and-drop flags and results for ribbon panels, with PropertyChanged raised only for
 * IsDragging. Ending a drag also clears IsDraggingFloatingFrame. Reset clears the drop result, the
 * drop effect and the proxy flag, but leaves both dragging flags as they are.
 */
using System.Windows;
using System.ComponentModel;

namespace EvnoTec.Private.Windows
{
  internal class PanelDragDropState : INotifyPropertyChanged
  {
    internal bool CurIsDragging { get; set; }
    internal bool IsDragging
    {
      get
      {
        return this.CurIsDragging;
      }
      set
      {
        // Setting the same value returns early, so listeners never get duplicate notifications.
        if (this.CurIsDragging == value)
          return;
        this.CurIsDragging = value;
        if (!value)
          this.IsDraggingFloatingFrame = false;
        this.NotifyPropertyChanged("IsDragging");
      }
    }
    /// <summary>
    /// Plain settable flags that raise no notification; only IsDragging turning false clears this
    /// one.
    /// </summary>
    internal bool IsDraggingFloatingFrame { get; set; }
    internal bool IsDraggingFloatingFrameProxy { get; set; }
    internal DragDropResult DropResult { get; set; }
    internal DragDropEffects DropEffect { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public PanelDragDropState()
    {
      this.Reset();
    }

    public void Reset()
    {
      this.DropResult = DragDropResult.None;
      this.DropEffect = DragDropEffects.None;
      this.IsDraggingFloatingFrameProxy = false;
    }

    protected internal void NotifyPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
