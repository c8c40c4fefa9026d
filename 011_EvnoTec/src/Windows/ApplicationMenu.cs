using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
  /// <summary>
  /// Represents the Ribbon Application Menu.
  /// </summary>
  [PublicApi]
  public class ApplicationMenu : RibbonDataMgd, INotifyPropertyChanged
  {
    #region Constructors

    internal ApplicationMenu()
    {
      // These values match the DefaultValue attributes on IsDocumentViewButtonVisible,
      // IsDocumentGroupByButtonVisible and KeyTip.
      ValueForBoolean["mbIsDocumentViewButtonVisible"] = true;
      ValueForBoolean["mbIsDocumentGroupByButtonVisible"] = true;
      Str["msKeyTip"] = "F";

      // Load the ApplicationMenu xaml from the resources.
      // This is done so that the ApplicationMenu object is not dependent on the figure file.
      var uri = new Uri("/ZalvoVan;component/Resources/appmenucontent.xaml", UriKind.Relative);
      // The MenuContent setter rejects null, so MenuContent is never null after construction. No
      // one can have subscribed yet, so the PropertyChanged raised here reaches no handler.
      MenuContent = (MenuContent)Application.LoadComponent(uri);

      // Create the Searchable Contents
      SearchableContents = new Collection<ISearchable>();

      // Add the main buttons and document buttons to the ApplicationMenu
      ValueForRibbonCommandItemCollection["mButtons"] = LoadAndCloneCollection("MainButtons");
      // OptionsButton and ExitButton read positions 0 and 1 of mButtons, and RecentDocumentsButton
      // and OpenDocumentsButton read positions 0 and 1 of mDocumentButtons. The order of items in
      // these resources therefore decides which button is which.
      ValueForRibbonCommandItemCollection["mDocumentButtons"] = LoadAndCloneCollection("DocumentButtons");

      // Closing is raised by the IsOpen setter before the window is hidden, and this handler is
      // subscribed first. State is therefore saved on every close request, including one a later
      // handler reverses.
      Closing += new EventHandler<EventArgs>(ApplicationMenu_Closing);
    }

    /// <summary>
    /// Handle cleanup when the application menu is closing.
    /// </summary>
    private void ApplicationMenu_Closing(object sender, EventArgs e)
    {
      // The application menu state must be saved when it closes in order to save pinned documents and items.
      SaveState();
      (MenuWindow.Content as MenuControl)?.CloseMenuCleanUp();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the ApplicationMenu is reset to the front
    /// so that it is visible to the user. (Similar to Windows.Forms.Form.BringToFront())
    /// </summary>
    [DefaultValue(false)]
    [PublicApi]
    public bool IsOpen
    {
      get
      {
        // Reads the stored window directly so that querying IsOpen never creates a MenuWindow.
        if (ValueForMenuWindow["mMenuWindow"] == null)
          return false;
        // this is similar to the logic used in ToolClipContext
        return ValueForMenuWindow["mMenuWindow"].Visibility == Visibility.Visible;
      }
      set
      {
        // In the case that IsOpen is set through a data binding, it was difficult to get the
        // timing correct between the MenuWindow being opened / closed and setting the data
        // backing store boolean. To reduce this complexity, the pending IsOpen value is set
        // so that this property will complete execution and then the true value is set in
        // a delayed manner. In addition, when the pending IsOpen value is set to true, this
        // is all that triggers the MenuWindow to open, when it is set and comitted afterwards,
        // the MenuWindow ignores all subsequent changes.
        if (ValueForNullableBoolean["mbPendingIsOpen"] != null)
        {
          // the pending value has already been set, but has not been comitted
          ValueForNullableBoolean["mbPendingIsOpen"] = value;
          // A nested set from an Opening or Closing handler lands here. It replaces the pending
          // value and leaves the outer call to apply it.
          return;
        }

        // This parses as (Visibility == Visible) == value, so a request matching the current state
        // is ignored. While IsPinned is true every request returns here, so a pinned menu can be
        // neither opened nor closed through this setter. Reading MenuWindow creates the window if
        // it does not exist.
        if (MenuWindow.Visibility == Visibility.Visible == value || IsPinned)
        {
          // The menu window is already open and will remain open, do nothing.
          return;
        }

        // setup the pending value where Blue Ribbon will now proceed when ready
        ValueForNullableBoolean["mbPendingIsOpen"] = value;

        if (!value)
          Closing?.Invoke(this, EventArgs.Empty);
        else
          Opening?.Invoke(this, EventArgs.Empty);

        // Opening or Closing handlers may set IsOpen again. Such nested calls only overwrite
        // mbPendingIsOpen through the early return above, so this reads the final requested value.
        // If a handler turned the request back to the current visibility, nothing is shown or
        // hidden and no IsOpen change is raised.
        if (ValueForNullableBoolean["mbPendingIsOpen"].Value == (MenuWindow.Visibility == Visibility.Visible))
        {
          // this is similar to the logic used in ToolClipContext

          // reset the pending value so that we will not go down this path again, this
          // would cause a conflict if we were to attempt to show the menu window again
          ValueForNullableBoolean["mbPendingIsOpen"] = null;

          // quit, the value has been set back to the value it already should be set
          // to and it is no longer necessary to attempt to drop down the window
          return;
        }

        bool isOpen = ValueForNullableBoolean["mbPendingIsOpen"].Value;
        // Key tips are put in flux only around an opening and move to the ApplicationMenu level
        // once the window is visible. Closing leaves the key tip level as it is.
        if (isOpen && (ComponentManager.AreKeyTipsActive))
          ComponentManager.Settings.KeyTipManager.KeyTipLevel = KeyTipLevel.InFlux;

        MenuWindow.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;

        if (isOpen && (ComponentManager.AreKeyTipsActive))
          ComponentManager.Settings.KeyTipManager.KeyTipLevel = KeyTipLevel.ApplicationMenu;

        // reset the pending value so that we will not go down this path again
        ValueForNullableBoolean["mbPendingIsOpen"] = null;

        // Only reached when visibility actually changed. The early returns above raise no
        // notification.
        NotifyPropertyChanged(IsOpenPropertyName);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the ApplicationMenu will remain open when the
    /// MouseDownExterior event occurs.
    /// </summary>
    [DefaultValue(false)]
    [PublicApi]
    public bool IsPinned
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the ApplicationMenu will appear relative to given
    /// placement target.
    /// </summary>
    public Rect PlacementRectangle
    {
      get
      {
        // Returns an empty Rect instead of creating a window just to read its placement.
        if (ValueForMenuWindow["mMenuWindow"] == null)
          return default(Rect);
        return ValueForMenuWindow["mMenuWindow"].PlacementRectangle;
      }
      set
      {
        // Unlike the getter, setting goes through MenuWindow and creates the window if needed.
        MenuWindow.PlacementRectangle = value;
      }
    }

    /// <summary>
    /// Gets or sets the main menu part of the <see cref="ApplicationMenu"/>.
    /// </summary>
    [PublicApi]
    public MenuContent MenuContent
    {
      get
      {
        return ValueForMenuContent["mMenuContent"];
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException(nameof(value), "ApplicationMenu.MenuContent cannot be set to null. " +
            "It must be set to a valid MenuContent object.");
        }
        if (ValueForMenuContent["mMenuContent"] == value)
          return;
        ValueForMenuContent["mMenuContent"] = value;
        NotifyPropertyChanged(MenuContentPropertyName);
      }
    }

    /// <summary>
    /// Gets the command item associated with the Options button in the ApplicationMenu.
    /// </summary>
    public RibbonCommandItem OptionsButton
    {
      get
      {
        // Returns null when the collection has too few items for this position.
        if (ValueForRibbonCommandItemCollection["mButtons"].Count > 0)
          return ValueForRibbonCommandItemCollection["mButtons"][0];
        return null;
      }
    }

    /// <summary>
    /// Gets the command item associated with the Exit button in the ApplicationMenu.
    /// </summary>
    public RibbonCommandItem ExitButton
    {
      get
      {
        if (ValueForRibbonCommandItemCollection["mButtons"].Count > 1)
          return ValueForRibbonCommandItemCollection["mButtons"][1];
        return null;
      }
    }

    /// <summary>
    /// Gets the command item associated with the Recent Documents button in the ApplicationMenu.
    /// </summary>
    public RibbonCommandItem RecentDocumentsButton
    {
      get
      {
        if (ValueForRibbonCommandItemCollection["mDocumentButtons"].Count > 0)
          return ValueForRibbonCommandItemCollection["mDocumentButtons"][0];
        return null;
      }
    }

    /// <summary>
    /// Gets the command item associated with the Open Documents button in the ApplicationMenu.
    /// </summary>
    public RibbonCommandItem OpenDocumentsButton
    {
      get
      {
        if (ValueForRibbonCommandItemCollection["mDocumentButtons"].Count > 1)
          return ValueForRibbonCommandItemCollection["mDocumentButtons"][1];
        return null;
      }
    }

    /// <summary>
    /// Gets or sets the type of document list displayed.
    /// </summary>
    [DefaultValue(DocumentListType.RecentDocuments)]
    public DocumentListType DocumentListType
    {
      get
      {
        return ValueForDocumentListType["mnDocumentList"];
      }
      set
      {
        if (ValueForDocumentListType["mnDocumentList"] == value)
          return;
        ValueForDocumentListType["mnDocumentList"] = value;
        NotifyPropertyChanged(DocumentListTypePropertyName);
      }
    }

    /// <summary>
    /// Gets or sets the document item view displayed.
    /// </summary>
    [DefaultValue(DocumentView.Icons)]
    public DocumentView DocumentView
    {
      get
      {
        return ValueForDocumentView["mnDocumentView"];
      }
      set
      {
        if (ValueForDocumentView["mnDocumentView"] == value)
          return;
        ValueForDocumentView["mnDocumentView"] = value;
        NotifyPropertyChanged(DocumentViewPropertyName);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether or not the document view will be selectable by the user in the
    /// ApplicationMenu.
    /// </summary>
    [DefaultValue(true)]
    public bool IsDocumentViewButtonVisible
    {
      get
      {
        return ValueForBoolean["mbIsDocumentViewButtonVisible"];
      }
      set
      {
        if (ValueForBoolean["mbIsDocumentViewButtonVisible"] == value)
          return;
        ValueForBoolean["mbIsDocumentViewButtonVisible"] = value;
        NotifyPropertyChanged(IsDocumentViewButtonVisiblePropertyName);
      }
    }

    /// <summary>
    /// Gets or sets the document grouping of document list displayed.
    /// </summary>
    [DefaultValue(DocumentGroupBy.Ordered)]
    public DocumentGroupBy DocumentGroupBy
    {
      get
      {
        return ValueForDocumentGroupBy["mnDocumentGroupBy"];
      }
      set
      {
        if (ValueForDocumentGroupBy["mnDocumentGroupBy"] == value)
          return;
        ValueForDocumentGroupBy["mnDocumentGroupBy"] = value;
        NotifyPropertyChanged(DocumentGroupByPropertyName);
      }
    }

    /// <summary>
    /// Gets or sets how the documents are categorized and sorted.
    /// </summary>
    [DefaultValue(DocumentGroupByItems.All)]
    [PublicApi]
    public DocumentGroupByItems DocumentGroupByItems
    {
      get
      {
        return ValueForDocumentGroupByItems["mnDocumentGroupByItems"];
      }
      set
      {
        if (ValueForDocumentGroupByItems["mnDocumentGroupByItems"] == value)
          return;
        ValueForDocumentGroupByItems["mnDocumentGroupByItems"] = value;
        NotifyPropertyChanged(DocumentGroupByItemsPropertyName);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether or not the document group by button will be selectable by the user in the
    /// ApplicationMenu.
    /// </summary>
    [DefaultValue(true)]
    public bool IsDocumentGroupByButtonVisible
    {
      get
      {
        return ValueForBoolean["mbIsDocumentGroupByButtonVisible"];
      }
      set
      {
        if (ValueForBoolean["mbIsDocumentGroupByButtonVisible"] == value)
          return;
        ValueForBoolean["mbIsDocumentGroupByButtonVisible"] = value;
        NotifyPropertyChanged(IsDocumentGroupByButtonVisiblePropertyName);
      }
    }

    /// <summary>
    /// Gets or sets a Command handler for clearing the application menu command items.
    /// </summary>
    [DefaultValue((string)null)]
    public ICommand CommandHandler
    {
      get
      {
        return ValueForICommand["mCommandHandler"];
      }
      set
      {
        if (ValueForICommand["mCommandHandler"] == value)
          return;
        ValueForICommand["mCommandHandler"] = value;
        NotifyPropertyChanged(CommandHandlerPropertyName);
      }
    }

    /// <summary>
    /// Gets or sets a value value indicating whether the searching enabled on the Application Menu.
    /// </summary>
    [DefaultValue(false)]
    public bool IsSearchEnabled
    {
      get
      {
        return ValueForBoolean["mbIsSearchEnabled"];
      }
      set
      {
        if (ValueForBoolean["mbIsSearchEnabled"] == value)
          return;
        ValueForBoolean["mbIsSearchEnabled"] = value;
        NotifyPropertyChanged(IsSearchEnabledPropertyName);
      }
    }

    /// <summary>
    /// Gets the searchable contents in the Application Menu.
    /// </summary>
    public Collection<ISearchable> SearchableContents
    {
      get
      {
        return ValueForSearchableCollection["mSearchableContents"];
      }
      private set
      {
        ValueForSearchableCollection["mSearchableContents"] = value;
      }
    }

    /// <summary>
    /// Gets and sets the Search Result's Item Template.
    /// </summary>
    [DefaultValue((string)null)]
    public DataTemplate SearchResultItemTemplate
    {
      get
      {
        return ValueForDataTemplate["mSearchResultItemTemplate"];
      }
      set
      {
        if (ValueForDataTemplate["mSearchResultItemTemplate"] == value)
          return;
        ValueForDataTemplate["mSearchResultItemTemplate"] = value;
        NotifyPropertyChanged(SearchResultItemTemplatePropertyName);
      }
    }

    /// <summary>
    /// Gets and sets the Keytip associated with the Application Menu.
    /// </summary>
    [DefaultValue("F")]
    public string KeyTip
    {
      get
      {
        return Str["msKeyTip"];
      }
      set
      {
        if (Str["msKeyTip"] == value)
          return;

        // Ensure that we support setting a string with length greater than one.
        if(value != null)
        {
          // Null and the empty string are accepted; only lengths above one are rejected. Setting
          // the current value returns before this check.
          if (value.Length > 1)
            throw new InvalidOperationException("Multi character keytip is not supported for ApplicationMenu.KeyTip. " +
              "The keytip should be a single character.");
        }

        Str["msKeyTip"] = value;
        NotifyPropertyChanged(KeyTipPropertyName);
      }
    }

    /// <summary>
    /// Gets the MenuWindow. This window is used to drop down the ApplicationMenu.
    /// Present for backwards compatibility. No need to publish.
    /// </summary>
    public MenuWindow MenuWindow
    {
      get
      {
        // Created on first use and again after MenuWindow_Closed clears it, each time with a new
        // MenuControl.
        if (ValueForMenuWindow["mMenuWindow"] == null)
          CreateMenuWindow();
        return ValueForMenuWindow["mMenuWindow"];
      }
    }

    /// <summary>
    /// Gets the button collection (used by the sizer).
    /// </summary>
    internal RibbonCommandItemCollection Buttons
    {
      get
      {
        return ValueForRibbonCommandItemCollection["mButtons"];
      }
    }
 #endregion

    #region Events

    /// <summary>
    /// The event that is raised when the <see cref="ApplicationMenu"/> is opening.
    /// </summary>
    [PublicApi]
    public event EventHandler<EventArgs> Opening;

    /// <summary>
    /// The event that is raised when a submenu is opening.
    /// </summary>
    [PublicApi]
    public event EventHandler<EventArgs> SubMenuOpening;

    /// <summary>
    /// The event that is raised when the <see cref="ApplicationMenu"/> closing.
    /// </summary>
    [PublicApi]
    public event EventHandler<EventArgs> Closing;

    /// <summary>
    /// Occurs when the Search Text Box Text Changed Occurs.
    /// </summary>
    public event EventHandler<SearchTextBoxTextChangedEventArgs> SearchTextBoxTextChanged;
    #endregion

    #region Methods

    internal void FireTextInputExecuted(SearchTextBoxTextChangedEventArgs e)
    {
      // Raised with a null sender, so handlers get only the event arguments.
      SearchTextBoxTextChanged?.Invoke(null, e);
    }

    /// <summary>
    /// Handles the MenuWindow.Closed event.
    /// </summary>
    private void MenuWindow_Closed(object sender, EventArgs e)
    {
      if (ValueForMenuWindow["mMenuWindow"] == null)
        return;

      // Content is detached before the reference is dropped, so the closed window no longer holds
      // the old MenuControl and the next access builds a fresh one.
      ValueForMenuWindow["mMenuWindow"].Content = null;
      ValueForMenuWindow["mMenuWindow"] = null;
    }

    /// <summary>
    /// Notifies that the value for <paramref name="propertyName"/> has been changed.
    /// </summary>
    /// <param name="propertyName"></param>
    private void NotifyPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Event used for data binding
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Creates the MenuWindow that the ApplicationMenu displays
    /// </summary>
    private void CreateMenuWindow()
    {
      // must explicitly register the dependency property
      DependencyProperty dependencyProperty = RibbonItemStyle.IsItemTextVisibleProperty;

      ValueForMenuWindow["mMenuWindow"] = new MenuWindow();
      ValueForMenuWindow["mMenuWindow"].Content = new MenuControl(this);
      ValueForMenuWindow["mMenuWindow"].Closed += new EventHandler(MenuWindow_Closed);
    }

    /// <summary>
    /// Loads the RibbonCommandItemCollection with a defined resourceKey and then clones all of the items to allow a 
    /// new Application Menu Button to be created without cross-talk between the global resources defined in the xaml
    /// and the stateful object defined in Blue Ribbon.
    /// </summary>
    /// <param name="resourceKey">A string value that is the key for the list of items. Used to find the items to load.</param>
    /// <returns>A collection of all the items that were cloned.</returns>
    private RibbonCommandItemCollection LoadAndCloneCollection(string resourceKey)
    {
      // Load the resources to clone them
      RibbonCommandItemCollection items = (RibbonCommandItemCollection)
        RibbonUtil.GetGenericResourceStrict(resourceKey);

      // Clone the items to allow the creation of a new Application Menu Button.
      RibbonCommandItemCollection appCloneItems = new RibbonCommandItemCollection();

      // Clone the button's main collection.
      foreach (RibbonCommandItem mainItem in items)
      {
        // Clone the button's parent item. This also clones all the items in the drop-down.
        RibbonCommandItem mainItemClone = mainItem.Clone() as RibbonCommandItem;

        //Add the new - cloned object
        appCloneItems.Add(mainItemClone);
      }

      return appCloneItems;
    }

    /// <summary>
    /// Creates an XML string representing the serialized state of this ApplicationMenu.
    /// </summary>
    /// <returns>XML string</returns>
    public string SaveState()
    {
      // Writes an ApplicationMenu node holding DocumentListType, DocumentView and DocumentGroupBy,
      // then RecentDocuments and MenuItems children. DocumentGroupByItems, KeyTip and the
      // visibility and search flags are not saved.
      XmlFiler aWriter = new XmlFiler();
      aWriter.CreateNode("ApplicationMenu", null);

      // Application Menu State items
      aWriter.WriteEnum("DocumentListType", typeof(DocumentListType), DocumentListType);
      aWriter.WriteEnum("DocumentView", typeof(DocumentView), DocumentView);
      aWriter.WriteEnum("DocumentGroupBy", typeof(DocumentGroupBy), DocumentGroupBy);

      // Only save pinned recent documents and the pinned order of the menu items
      if (MenuContent == null)
        return aWriter.Save();
      // Each push before CreateNode and pop afterwards returns to the ApplicationMenu node, so
      // RecentDocuments and MenuItems end up as siblings.
      aWriter.PushCurrentNode();
      aWriter.CreateNode("RecentDocuments", null);
      foreach (DocumentItem document in MenuContent.RecentDocuments)
      {
        // Unpinned documents are not written, so every saved RecentDocument has IsPinned true.
        if (!document.IsPinned)
          continue;
        aWriter.PushCurrentNode();
        aWriter.CreateNode("RecentDocument", document.FullName);
        aWriter.WriteBoolean("IsPinned", document.IsPinned);
        aWriter.PopCurrentNode();
      }
      aWriter.PopCurrentNode();
      aWriter.PushCurrentNode();
      aWriter.CreateNode("MenuItems", null);
      foreach (RibbonItem ribbonItem in MenuContent.Items)
      {
        ApplicationMenuItem appMenuItem = ribbonItem as ApplicationMenuItem;
        if (appMenuItem == null)
          continue;
        SaveState(aWriter, appMenuItem);
      }
      aWriter.PopCurrentNode();

      return aWriter.Save();
    }
    private void SaveState(XmlFiler xmlFiler, ApplicationMenuItem appMenuItem)
    {
      // A non-pinable item writes nothing, but its children are still visited. The output is one
      // flat list, so nesting is not kept and Ids must be distinct across levels for LoadState to
      // restore each item.
      if (appMenuItem != null && appMenuItem.IsPinable)
      {
        xmlFiler.PushCurrentNode();
        xmlFiler.CreateNode("MenuItem", null, true /* trim */);
        xmlFiler.WriteString("Id", appMenuItem.Id);
        // InvariantCulture keeps the text independent of the user's locale so LoadState can parse
        // it back.
        xmlFiler.WriteString("IsPinned", appMenuItem.IsPinned.ToString(CultureInfo.InvariantCulture));
        xmlFiler.WriteString("PinOrder", appMenuItem.PinOrder.ToString(CultureInfo.InvariantCulture));
        xmlFiler.PopCurrentNode();
      }
      if (appMenuItem?.Items == null)
        return;
      foreach (RibbonItem ribbonItem in appMenuItem.Items)
      {
        ApplicationMenuItem child = ribbonItem as ApplicationMenuItem;
        if (child != null)
          SaveState(xmlFiler, child);
      }
    }
    /// <summary>
    /// Loads the state declared in xml.
    /// </summary>
    /// <param name="xml">The xml state.</param>
    public void LoadState(string xml)
    {
      XmlFiler xmlFiler = new XmlFiler();
      xmlFiler.Load(xml);
      // Without an ApplicationMenu node the menu is left unchanged.
      if (!xmlFiler.MoveToNode("ApplicationMenu"))
        return;

      object e = null;
      // A missing or unreadable value leaves the current setting. The setters raise
      // PropertyChanged only for real changes.
      if (xmlFiler.ReadEnum("DocumentListType", typeof(DocumentListType), ref e))
        DocumentListType = (DocumentListType)e;

      if (xmlFiler.ReadEnum("DocumentView", typeof(DocumentView), ref e))
        DocumentView = (DocumentView)e;

      if (xmlFiler.ReadEnum("DocumentGroupBy", typeof(DocumentGroupBy), ref e))
        DocumentGroupBy = (DocumentGroupBy)e;

      // The push and pop return to the ApplicationMenu node, so MenuItems is searched from there
      // whether or not RecentDocuments was found.
      xmlFiler.PushCurrentNode();
      // Only documents now present in RecentDocuments are touched. Saved entries for other
      // documents are ignored, and a document with no saved entry keeps its current pin state.
      if (MenuContent != null && xmlFiler.MoveToNode("RecentDocuments"))
      {
        IterateRecentDocuments(xmlFiler);
      }
      xmlFiler.PopCurrentNode();
      Dictionary<string, PinnedState> pinnedMap = new Dictionary<string, PinnedState>();
      xmlFiler.MoveToNode("MenuItems");
      pinnedMap = BuildPinnedMap(xmlFiler);
      if (MenuContent?.Items != null)
      {
        for (int i = 0; i < MenuContent?.Items.Count; i++)
        {
          ApplicationMenuItem appMenuItem = MenuContent.Items[i] as ApplicationMenuItem;
          if (appMenuItem != null)
            UpdatePinnedState(appMenuItem, pinnedMap);
        }
      }
      // MaxPinOrder is static, so this value is shared by every menu and replaced by each load. It
      // is one past the highest order among pinned entries: orders 0, 3 and 5 give 6. Unpinned
      // entries are skipped, and an empty map gives 0 because the search starts at -1.
      ApplicationMenuItem.MaxPinOrder = GetMaxPinOrder(pinnedMap);
    }

    private void IterateRecentDocuments(XmlFiler xmlFiler)
    {
      foreach (DocumentItem document in MenuContent.RecentDocuments)
      {
        xmlFiler.PushCurrentNode();
        // FullName is the node key written by SaveState, so a document matches only by an
        // identical FullName.
        if (xmlFiler.MoveToNode("RecentDocument", document.FullName))
        {
          // get IsPinned property
          bool isPinned = false;
          if (xmlFiler.ReadBoolean("IsPinned", ref isPinned))
            document.IsPinned = isPinned;
        }
        xmlFiler.PopCurrentNode();
      }
    }

    private void UpdatePinnedState(ApplicationMenuItem appMenuItem, Dictionary<string, PinnedState> pinnedMap)
    {
      PinnedState pinnedState;
      // Items absent from the saved map keep their current PinOrder and IsPinned. Children are
      // updated at every depth.
      if (pinnedMap.TryGetValue(appMenuItem.Id, out pinnedState))
      {
        appMenuItem.PinOrder = pinnedState.PinOrder;
        appMenuItem.IsPinned = pinnedState.IsPinned;
      }
      foreach (RibbonItem ribbonItem in appMenuItem.Items)
      {
        ApplicationMenuItem childMenuItem = ribbonItem as ApplicationMenuItem;
        if (childMenuItem != null)
          UpdatePinnedState(childMenuItem, pinnedMap);
      }
    }

    private Dictionary<string, PinnedState> BuildPinnedMap(XmlFiler filer)
    {
      Dictionary<string, PinnedState> pinnedMap = new Dictionary<string, PinnedState>();
      filer.PushCurrentNode();
      // iterate through each child
      for (bool hasNode = filer.MoveToFirstChild(); hasNode; hasNode = filer.MoveToNextSibling())
      {
        bool isPinned = false;
        if (filer.ReadBoolean("IsPinned", ref isPinned))
        {
          // get Id
          string id = string.Empty;
          if (filer.ReadString("Id", ref id))
          {
            // get pinOrder
            string pinOrderStr = string.Empty;
            int pinOrder = 0;
            if (filer.ReadString("PinOrder", ref pinOrderStr) && int.TryParse(pinOrderStr, out pinOrder))
            {
              // Ids from all nesting levels share one map, so a repeated Id keeps the last entry
              // read. An entry missing IsPinned, Id or an integer PinOrder is dropped.
              pinnedMap[id] = new PinnedState(isPinned, pinOrder);
            }
          }
        }
      }
      filer.PopCurrentNode();
      return pinnedMap;
    }

    private int GetMaxPinOrder(Dictionary<string, PinnedState> pinnedMap)
    {
      int max = -1;
      foreach (KeyValuePair<string, PinnedState> pair in pinnedMap)
      {
        int pinOrder = pair.Value.PinOrder;
        if (pair.Value.IsPinned && max < pinOrder)
          max = pinOrder;
      }
      return max + 1;
    }

    /// <summary>
    /// Raises the SubMenuOpening Event
    /// </summary>
    internal void RaiseSubMenuOpeningEvent(ApplicationMenuItem appMenuItem)
    {
      // The sender is the submenu item, not this ApplicationMenu.
      SubMenuOpening?.Invoke(appMenuItem, EventArgs.Empty);
    }


#endregion

    #region Variables

    /// <summary>
    /// These strings are the names raised in PropertyChanged and must stay equal to the property
    /// names for bindings to update.
    /// </summary>
    [PublicApi]
    public static readonly string MenuContentPropertyName = "MenuContent";
    public static readonly string DocumentListTypePropertyName = "DocumentListType";
    public static readonly string DocumentViewPropertyName = "DocumentView";
    public static readonly string IsDocumentViewButtonVisiblePropertyName = "IsDocumentViewButtonVisible";
    public static readonly string DocumentGroupByPropertyName = "DocumentGroupBy";
    public static readonly string DocumentGroupByItemsPropertyName = "DocumentGroupByItems";
    public static readonly string IsDocumentGroupByButtonVisiblePropertyName = "IsDocumentGroupByButtonVisible";
    public static readonly string CommandHandlerPropertyName = "CommandHandler";
    public static readonly string IsSearchEnabledPropertyName = "IsSearchEnabled";
    public static readonly string SearchResultItemTemplatePropertyName = "SearchResultItemTemplate";
    public static readonly string KeyTipPropertyName = "KeyTip";
    public static readonly string IsOpenPropertyName = "IsOpen";

    #endregion
  }
}
