/*
 * View-model data for one drawing tab in the document switcher, wrapping a DocumentWindow. Its
 * load and update handlers read the document's name, read-only, cloud and partial-open state, then
 * fill in the title, tooltip and image and raise DrawingTitleUpdated. Once a document is known, it
 * subscribes to the database's save and the document's command-end and close events. Each command
 * end asks the parent's DrawingTabUpdateHelper to recheck DBMOD. Disposal unregisters from the
 * helper and removes these subscriptions again.
 */
using System;
using System.Windows;
using System.Windows.Media;

using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Ribbon;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.Windows.Data;
using System.IO;
using EvnoTec.Windows;
using System.Windows.Interop;

namespace EvnoTec.ZaldeLix.ViewModel.DocumentSwitch
{
  /// <summary>
  /// Data for tab in DoccumentSwitch
  /// </summary>
  class DrawingWindowData : WindowData
  {
    /// <summary>
    /// Time of the previous IsDoubleClick call, in DateTime ticks.
    /// </summary>
    private long PrevTicks { get; set; }
    public Document Doc { get; private set; }

    /// <summary>
    /// The parent tab set. Its UpdateHelper tracks this tab's modified state. When it is null,
    /// modified-state checks do nothing.
    /// </summary>
    private FileTabsData mFileTabsData;

    /// <summary>
    /// The load handler can run both from the constructor and from the DocumentWindowLoaded event,
    /// so this keeps the database events from being attached twice.
    /// </summary>
    private bool IsAlreadySubScribe { get; set; }
    
    public static readonly DependencyProperty IsImageVisibleProperty =
                     DependencyProperty.Register("IsImageVisible",
                     typeof(bool),
                     typeof(WindowData), new PropertyMetadata(false));

    public bool IsImageVisible
    {
      get { return (bool)GetValue(IsImageVisibleProperty); }
      set
      {
        SetValue(IsImageVisibleProperty, value);
      }
    }

    /// <summary>
    /// Set by SetImage, to either the file's own image or the lock image.
    /// </summary>
    public static readonly DependencyProperty DocumentSwitchImageProperty =
                     DependencyProperty.Register("DocumentSwitchImage",
                     typeof(ImageSource),
                     typeof(WindowData), new PropertyMetadata(null));

    public ImageSource DocumentSwitchImage
    {
      get { return (ImageSource)GetValue(DocumentSwitchImageProperty); }
      set
      {
        SetValue(DocumentSwitchImageProperty, value);
      }
    }

    public event EventHandler DrawingTitleUpdated;
    public event EventHandler DrawingWindowLoaded;
   public override bool HasThumbnail { get; } = true;

    /// <summary>
    /// IsLoaded stays false until the load handler has run. If the window already has a document,
    /// both handlers are called directly with null arguments, so the tab is filled without waiting
    /// for the events.
    /// </summary>
    public DrawingWindowData(DocumentWindow docWindow, FileTabsData parent)
    {
      IsLoaded = false;
      
      DocWindow = docWindow;
      DocWindow.DocumentWindowLoaded += DocWindowDocumentWindowLoadedHandler;
      DocWindow.DocumentWindowUpdated += DocWindowDocumentWindowUpdatedHandler;

      if(DocWindow.Document != null)
      {
        DocWindowDocumentWindowLoadedHandler(null, null);
        DocWindowDocumentWindowUpdatedHandler(null, null);
      }

      EvnoTec.ZaldeLix.ApplicationServices.Core.Application.SystemVariableChanged += OnSystemVariableChanged;

      bool isCUILocked = Utils.IsFlagOn(276, false);
      IsSaveAllowed = !isCUILocked;
      
      CanClose = docWindow.CanClose;

      // Registration with the helper comes last, once Doc may already be set, so GetWindowData can
      // match this tab.
      if(parent != null)
      {
        mFileTabsData = parent as FileTabsData;
        mFileTabsData.UpdateHelper.AddDrawingData(this);
      }
    }

    /// <summary>
    /// Assumes the window's document is set. The partial-open and cloud flags are assigned before
    /// SetTooltip and SetImage because SetTooltip reads them. The title event passes the same title
    /// as old and new.
    /// </summary>
    private void DocWindowDocumentWindowLoadedHandler(object sender, EventArgs e)
    {
      Doc = DocWindow.Document as Document;
      IsReadOnly = Doc.IsReadOnly;
      IsFileBased = true;
      HasTooltip = true;
      
      FileExists = CheckFileExists();
      IsDrawingPartiallyLoaded = Doc.Database.IsPartiallyOpened;
      Title = EvnoTec.ZaldeLix.Internal.Util.GetFileNameWithoutExtension(Doc.Name, DocumentSwitchUtility.ExtensionsToRemoveList());
      IsLoaded = true;
      if ( EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().CheckFileIfCloud(Doc))
      {
        IsCloudFile = true;
      }
      else
      {
        IsCloudFile = false;
      }
      OnDrawingTitleUpdated(new DrawingTitleUpdatedEventArgs(Title, Title));
      
      SetTooltip();
      SetImage();
      SubscribeDataBaseEvents();
      OnDrawingWindowLoaded(new EventArgs());
    }

    /// <summary>
    /// Unlike the save handler, this raises DrawingTitleUpdated even when the title is unchanged.
    /// It does not refresh FileExists or the partial-open flag.
    /// </summary>
    private void DocWindowDocumentWindowUpdatedHandler(object sender, EventArgs e)
    {
      Doc = DocWindow.Document as Document;
      IsReadOnly = Doc.IsReadOnly;

      string prevTitle = Title;
      Title = EvnoTec.ZaldeLix.Internal.Util.GetFileNameWithoutExtension(Doc.Name, DocumentSwitchUtility.ExtensionsToRemoveList());
      if ( EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().CheckFileIfCloud(Doc))
      {
        IsCloudFile = true;
      }
      else
      {
        IsCloudFile = false;
      }
	  
      OnDrawingTitleUpdated(new DrawingTitleUpdatedEventArgs(prevTitle, Title));
      SetTooltip();
      SetImage();
    }

    internal void CheckDbModified()
    {
      try
      {
        if (mFileTabsData != null)
        {
          mFileTabsData.UpdateHelper.UpdateDocumentTabState(Doc);
        }
      }
      catch (EvnoTec.ZaldeLix.Runtime.Exception)
      {
        // ignore the error. 
      }
    }

    /// <summary>
    /// Removes itself from the helper first, so idle passes no longer touch it. Database events are
    /// unsubscribed before Doc is cleared, because UnsubscribeDataBaseEvents needs Doc.
    /// </summary>
    protected override void DoDispose()
    {
      if (IsDisposed)
      {
        return;
      }
      if (mFileTabsData != null)
      {
        mFileTabsData.UpdateHelper.RemoveDrawingData(this);
      }
      base.DoDispose();
      UnsubscribeDataBaseEvents();
      this.Doc = null;
      EvnoTec.ZaldeLix.ApplicationServices.Core.Application.SystemVariableChanged -= OnSystemVariableChanged;
    }

    protected void OnDrawingTitleUpdated(DrawingTitleUpdatedEventArgs e)
    {
      if (DrawingTitleUpdated == null)
      {
        return;
      }

      DrawingTitleUpdated(this, e);
    }

    protected void OnDrawingWindowLoaded(EventArgs e)
    {
      if (DrawingWindowLoaded == null)
      {
        return;
      }

      DrawingWindowLoaded(this, e);
    }

    /// <summary>
    /// If Doc is null, the NullReferenceException is caught. Nothing is attached and the flag stays
    /// false, so a later load can subscribe.
    /// </summary>
    private void SubscribeDataBaseEvents()
    {
      if (IsAlreadySubScribe)
      {
        return;
      }

      Database database = null;
      try
      {
        database = Doc.Database;
      }
      catch (NullReferenceException)
      {
        database = null;
      }

      if (database != null)
      {
        database.SaveComplete += DatabaseSaveCompleteHandler;
        Doc.CommandEnded += DocumentCommandEndedHandler;
        Doc.BeginDocumentClose += DocumentCloseHandler;
        IsAlreadySubScribe = true;
      }
    }

    /// <summary>
    /// Detaches SaveComplete when the document begins to close. UnsubscribeDataBaseEvents also
    /// calls it directly with null arguments, which it does not use.
    /// </summary>
    private void DocumentCloseHandler(object sender, EvnoTec.ZaldeLix.ApplicationServices.DocumentBeginCloseEventArgs e)
    {
      Database database = null;
      try
      {
        database = Doc.Database;
      }
      catch (NullReferenceException)
      {
        database = null;
      }

      if (database != null)
      {
        database.SaveComplete -= DatabaseSaveCompleteHandler;
      }
    }

    private void UnsubscribeDataBaseEvents()
    {
      if (Doc != null)
      {
        Doc.CommandEnded -= DocumentCommandEndedHandler;
        Doc.BeginDocumentClose -= DocumentCloseHandler;
        DocumentCloseHandler(null, null);
      }
    }

    /// <summary>
    /// Refreshes the read-only, file-exists and partial-open state, tooltip and image after each
    /// save. The event arguments are built before Title is reassigned, so a rename from "Plan" to
    /// "Plan-2" reports PrevName "Plan" and NewName "Plan-2".
    /// </summary>
    private void DatabaseSaveCompleteHandler(object sender, DatabaseIOEventArgs e)
    {
      string newTitle = EvnoTec.ZaldeLix.Internal.Util.GetFileNameWithoutExtension(Doc.Name, DocumentSwitchUtility.ExtensionsToRemoveList());
      IsReadOnly = Doc.IsReadOnly;

      FileExists = CheckFileExists();

      IsDrawingPartiallyLoaded = Doc.Database.IsPartiallyOpened;

      SetTooltip();
      SetImage();

      // If title is the same as the file name, don't rename.
      // This is to check for the "SaveAs" case.
      if (Title != newTitle)
      {
        DrawingTitleUpdatedEventArgs e1 =
          new DrawingTitleUpdatedEventArgs(Title, newTitle);
        Title = newTitle;
        OnDrawingTitleUpdated(e1);
      }
    }

    /// <summary>
    /// Every finished command rechecks DBMOD, so the tab's modified marker follows edits and undos.
    /// </summary>
    private void DocumentCommandEndedHandler(object sender, EvnoTec.ZaldeLix.ApplicationServices.CommandEventArgs e)
    {
      CheckDbModified();
    }

    /// <summary>
    /// Returns false for a null document or any exception while checking the path.
    /// </summary>
    private bool CheckFileExists()
    {
      Document doc = Doc;
      if (doc == null)
      {
        return false;
      }

      try
      {
        return Win32.PathFileExists(doc.Name);
      }
      catch (System.Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Later steps override earlier ones. The start is the document name, or the original string of
    /// the URL the host maps it to. Partially opened drawings get a trailing space. The extra-info
    /// lookup is keyed on the tooltip built so far, and its description wins when the call returns
    /// 0 with DWG type. For cloud files, the text under ID_RB8410 plus "/" plus the file name wins
    /// when both parts are non-empty.
    /// </summary>
    private void SetTooltip()
    {
      string tooltip = Doc.Name;
      System.Uri uri = HostApplicationServices.Current.GetUrl(tooltip);
      if (uri != null)
      {
        tooltip = uri.OriginalString;
      }

      if (IsDrawingPartiallyLoaded)
      {
        tooltip += " ";
      }

      AdditionalFileType type = AdditionalFileType.DWG;
      AdditionalFileStatus status = AdditionalFileStatus.S_OK;
      string description = string.Empty;
      ImageSource image = null;
      uint result = EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().GetFileAdditionalInfoByPath(tooltip, ref type, ref status, ref description, ref image);
      if (result == 0 && type == AdditionalFileType.DWG)
      {
        tooltip = description;
      }

      if ( IsCloudFile)
      {
        String cloudLocation = ObservableThemedImageSource.Instance.TextStrs["ID_RB8410"];
        String fileName = Path.GetFileName(Doc.Name);
        if ( cloudLocation.Length > 0 && fileName.Length > 0)
        {
          tooltip = cloudLocation + "/" + fileName;
        }
      }

      Tooltip = tooltip;
    }

    /// <summary>
    /// Only a COLORTHEME change on a tab whose image is showing reloads the image, fetching it
    /// again from ObservableThemedImageSource.
    /// </summary>
    private void OnSystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
    {
      string colorTheme = e?.Name;
      if (colorTheme == "COLORTHEME" && IsImageVisible == true)
      {
        SetImage();
      }
    }

    /// <summary>
    /// Picks up the image from the doc.
    /// </summary>
    private void SetImage()
    {
      if (Doc == null)
      {
        return;
      }

      string fileName = Doc.Name;

      AdditionalFileType type = AdditionalFileType.DWG;
      AdditionalFileStatus status = AdditionalFileStatus.S_OK;
      string description = string.Empty;
      ImageSource image = null;
      uint result = EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.Instance().GetFileAdditionalInfoByPath(fileName, ref type, ref status, ref description, ref image);
      if (result == 0 && image != null)
      {
        IsImageVisible = true;

        DocumentSwitchImage = image;
      }
      else
      {
        IsImageVisible = Doc.IsReadOnly;
        DocumentSwitchImage = ObservableThemedImageSource.Instance.Images["ZWRC_LOCK_16"];
      }
    }

    public override void Close()
    {
      if (Doc == null)
      {
        return;
      }

      DocumentWindowUtil.CloseDocWindow(Doc);
    }

    /// <summary>
    /// Save and SaveAs only send a command to the document. If a save completes,
    /// DatabaseSaveCompleteHandler refreshes the tab.
    /// </summary>
    public override void Save()
    {
      if (Doc == null)
      {
        return;
      }

      Util.RunCommand(Doc,
                      "_qsave",
                      false,   // activateDoc
                      true,    // echoCommand
                      false);  // echoToCmdline
    }

    public override void SaveAs()
    {
      if (Doc == null)
      {
        return;
      }

      Util.RunCommand(Doc,
                      "_saveas",
                      false,   // activateDoc
                      true,    // echoCommand
                      false);  //echoToCmdline
    }

    /// <summary>
    /// Does nothing unless FileExists was true at the last refresh. Clipboard failures are
    /// swallowed.
    /// </summary>
    public override void CopyFullPath()
    {
      if (!FileExists)
      {
        return;
      }

      try
      {
        System.Windows.Clipboard.SetText(Doc.Name);
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// The path is quoted so names with spaces reach Explorer's /select switch intact.
    /// </summary>
    public override void OpenFileLocation()
    {
      if (FileExists)
      {
        System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + Doc.Name + "\"");
      }
    }

    /// <summary>
    /// Every call moves PrevTicks, so the first call compares against 0 and returns false. With a
    /// 500 ms double-click time, the threshold is 500 × 10,000 × 2 = 10,000,000 ticks, one second.
    /// </summary>
    private bool IsDoubleClick()
    {
      long currentTicks = DateTime.Now.Ticks;
      long diff = currentTicks - PrevTicks;

      PrevTicks = currentTicks;

      long dclickTime = System.Windows.Forms.SystemInformation.DoubleClickTime
                        * TimeSpan.TicksPerMillisecond;

      if (diff < dclickTime * 2)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
