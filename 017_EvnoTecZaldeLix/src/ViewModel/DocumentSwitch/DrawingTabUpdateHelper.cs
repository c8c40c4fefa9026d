/*
 * Keeps each drawing tab's modified marker in step with the drawing's DBMOD value, but defers the
 * visible change to application idle. Tabs join through AddDrawingData and leave through
 * RemoveDrawingData. A DBMOD change, or a direct call to UpdateDocumentTabState, reads the
 * document's value, stores any difference in its DrawingTabUpdateData and sets IsUpdateOnIdle. The
 * next Idle event copies the pending states onto the DrawingWindowData objects and clears their
 * pending flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.Ribbon;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
  /// <summary>
  /// Tracks dirty/clean state for each drawing
  /// </summary>
  class DrawingTabUpdateHelper
  {
    /// <summary>
    /// While this is false the idle handler returns at once. Only a recorded state change sets it.
    /// </summary>
    private bool IsUpdateOnIdle { get; set; }
    private string DBMOD { get; } = "DBMOD";

    private Dictionary<DrawingWindowData, DrawingTabUpdateData> DocumentListDictionary { get; set; } = new Dictionary<DrawingWindowData, DrawingTabUpdateData>();

    internal DrawingTabUpdateHelper()
    {
      SystemVariable variable = EvnoTec.ZaldeLix.ApplicationServices.Application.UIBindings.SystemVariables[DBMOD];
      if (variable != null)
      {
        variable.PropertyChanged += DiDbModSystemVariableChangedHandler;
      }
      EvnoTec.ZaldeLix.ApplicationServices.Core.Application.Idle += OnIdleUpdateDrawingTabs;
    }

    /// <summary>
    /// The sender is ignored and only the current document is rechecked.
    /// </summary>
    private void DiDbModSystemVariableChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
		  UpdateDocumentTabState(EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager.CurrentDocument);
	  }

    private void OnIdleUpdateDrawingTabs(object sender, System.EventArgs e)
    {
      if (!IsUpdateOnIdle)
      {
        return;
      }

      IsUpdateOnIdle = false;

      List<DrawingWindowData> updatedDocumentList = new List<DrawingWindowData>();
      foreach (KeyValuePair<DrawingWindowData, DrawingTabUpdateData> entry in DocumentListDictionary)
      {
        if (entry.Value.UpdateNeeded)
        {
          // Check if the value changed
          if( entry.Key.IsModified != entry.Value.IsModified ) 
          {
            entry.Key.IsModified = entry.Value.IsModified; // Update gets Triggerd
            
          }

          updatedDocumentList.Add(entry.Key);
        }
      }

      // Pending flags are cleared in a second pass, after the dictionary has been enumerated.
      foreach (DrawingWindowData elem in updatedDocumentList)
      {
        DocumentListDictionary[elem].UpdateNeeded = false;
      }
    }

    /// <summary>
    /// API to udate the dirty flag
    /// </summary>
    public void UpdateDocumentTabState(EvnoTec.ZaldeLix.ApplicationServices.Document doc)
    {
      if (doc == null)
      {
        return;
      }

      // A linear search by document. Documents without a registered tab are ignored.
      DrawingWindowData windowData = GetWindowData(doc);		

      if (windowData == null || !DocumentListDictionary.ContainsKey(windowData))
      {
        return;
      }

      try
      {
        // A nonzero DBMOD counts as modified. A value equal to the stored one schedules nothing.
        // Runtime exceptions while reading leave the entry as it was.
        bool currentModifiedValue = Utils.GetDbmodFromDocument(doc) != 0;

        DrawingTabUpdateData value;
        if (DocumentListDictionary.TryGetValue(windowData, out value) && value.IsModified != currentModifiedValue)
        {
          value.UpdateNeeded = true;
          value.IsModified = currentModifiedValue;
          DocumentListDictionary[windowData] = value;
          IsUpdateOnIdle = true;
        }
      }
      catch (EvnoTec.ZaldeLix.Runtime.Exception)
      {
        // ignore the error. 
      }
    }

    private DrawingWindowData GetWindowData(EvnoTec.ZaldeLix.ApplicationServices.Document doc)
    {
      DrawingWindowData retVal = null;
      foreach (var item in DocumentListDictionary.Keys)
      {
        if (item.Doc == doc)
        {
          return item;
        }
      }

      return retVal;
    }

    public void AddDrawingData(DrawingWindowData newDrawingData)
    {
      if( DocumentListDictionary.ContainsKey(newDrawingData) ) 
      {
        return;
      }
            
      // New entries start pending with IsModified false. IsUpdateOnIdle is not set here, so the
      // entry is handled at the first idle pass after some change is recorded.
      DocumentListDictionary.Add(newDrawingData, new DrawingTabUpdateData(true, false));
    }

    public void RemoveDrawingData(DrawingWindowData newDrawingData)
    {
      if( DocumentListDictionary.ContainsKey(newDrawingData)) 
      {
        DocumentListDictionary.Remove(newDrawingData);
      }
    }
  }
}
