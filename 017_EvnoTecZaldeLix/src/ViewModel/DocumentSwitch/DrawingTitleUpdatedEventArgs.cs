/*
 * Carries a drawing's previous and new titles; a null or empty argument leaves the matching
 * property null.
 */
using System;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
  class DrawingTitleUpdatedEventArgs : EventArgs
  {
    public string PrevName { get; private set; }
    public string NewName { get; private set; }

    public DrawingTitleUpdatedEventArgs(
          string prevDrawingName,
          string newDrawingName)
    {
      if (!string.IsNullOrEmpty(prevDrawingName))
      {
        PrevName = prevDrawingName;
      }

      if (!string.IsNullOrEmpty(newDrawingName))
      {
        NewName = newDrawingName;
      }
    }
  }
}
