// EvnoTec.Windows.KeyTipManager
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.Private.Windows;
using EvnoTec.Windows.ToolBars;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Drives keyboard key tips for the ribbon by turning Win32 keyboard messages into showing,
    /// hiding and activating key tips, and by walking a KeyTipLevel hierarchy from tabs down into
    /// panels, the application menu and overflow lists. Elements are registered through
    /// AddActiveKeyTip, and ProcessKey(char) matches typed characters against their KeyTipService
    /// key tips, narrowing by prefix across several keystrokes. All state lives in named slots of
    /// the RibbonDataMgd base (ValueForBoolean, Str, ValueForDependencyObjectCollection and
    /// others). Changing the active flag or the level clears the registered elements and the typed
    /// prefix. While key tips are active, a window-procedure hook and a mouse hook are installed,
    /// so that deactivation, window destruction or a mouse button press closes them.
    /// </summary>
    public class KeyTipManager : RibbonDataMgd, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled lazily by ApplicationButtonKeyTipPopup and stays null until that property is
        /// first read.
        /// </summary>
        private Popup mApplicationButtonKeyTipPopup;
        /// <summary>
        /// Whether key tips respond to keys. Turning it off first hides them. Any change clears the
        /// registered elements and the typed prefix, installs or releases the hooks, and refreshes
        /// the application button popup. Turning it off also returns the level to Tab.
        /// </summary>
        public bool AreKeyTipsActive
        {
            get
            {
                return this.ValueForBoolean["mbAreKeyTipsActive"];
            }
            set
            {
                if (this.ValueForBoolean["mbAreKeyTipsActive"] != value)
                {
                    if (!value && this.AreKeyTipsVisible)
                    {
                        this.AreKeyTipsVisible = false;
                    }
                    // Matching starts fresh in the new state, with no elements or prefix left over
                    // from the old one.
                    this.ResetKeyTips();
                    this.ValueForBoolean["mbAreKeyTipsActive"] = value;
                    this.UpdateHookProcs(this.ValueForBoolean["mbAreKeyTipsActive"]);
                    this.UpdateApplicationButtonKeyTipActiveStatus();
                    this.NotifyPropertyChanged("AreKeyTipsActive");
                    if (!value)
                    {
                        // Runs after the notification, so listeners see AreKeyTipsActive change
                        // before the level drops back to Tab; the KeyTipLevel setter then clears
                        // the element list again.
                        this.KeyTipLevel = Windows.KeyTipLevel.Tab;
                    }
                }
            }
        }
        /// <summary>
        /// Whether key tips are shown. Setting it also forces AreKeyTipsActive to the same value,
        /// so showing tips activates them and hiding them deactivates them.
        /// </summary>
        public bool AreKeyTipsVisible
        {
            get
            {
                return this.ValueForBoolean["mbAreKeyTipsVisible"];
            }
            set
            {
                if (this.ValueForBoolean["mbAreKeyTipsVisible"] != value)
                {
                    // Stored before AreKeyTipsActive is synced. When that setter calls back into
                    // this one to hide the tips on deactivation, this guard already sees the new
                    // value and returns, which ends the mutual recursion.
                    this.ValueForBoolean["mbAreKeyTipsVisible"] = value;
                    if (this.AreKeyTipsActive != value)
                    {
                        this.AreKeyTipsActive = value;
                    }
                    this.NotifyPropertyChanged("AreKeyTipsVisible");
                }
            }
        }
        /// <summary>
        /// Current depth in the key tip hierarchy. A change clears the registered elements and the
        /// typed prefix, because elements shown at the old level no longer apply. It also
        /// re-evaluates the application button popup, which opens only at Tab level.
        /// </summary>
        public KeyTipLevel KeyTipLevel
        {
            get
            {
                return this.ValueForKeyTipLevel["mnKeyTipLevel"];
            }
            set
            {
                if (this.ValueForKeyTipLevel["mnKeyTipLevel"] != value)
                {
                    this.ResetKeyTips();
                    this.ValueForKeyTipLevel["mnKeyTipLevel"] = value;
                    this.UpdateApplicationButtonKeyTipActiveStatus();
                    this.NotifyPropertyChanged("KeyTipLevel");
                }
            }
        }
        public Popup ApplicationButtonKeyTipPopup
        {
            get
            {
                // Looked up once from the generic resources and cached. The as cast leaves the
                // field null if the resource is not a Popup, and in that case the lookup repeats
                // on the next read.
                return this.mApplicationButtonKeyTipPopup ?? (this.mApplicationButtonKeyTipPopup = RibbonUtil.GetGenericResourceStrict("PART_APPButtonKeyTip") as Popup);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Registers an element whose key tip ProcessKey(char) can match. Null is ignored, and an
        /// element already in the list is not added twice.
        /// </summary>
        internal void AddActiveKeyTip(DependencyObject elem)
        {
            if (elem != null)
            {
                if (this.ValueForDependencyObjectCollection["mActiveElements"].IndexOf(elem) < 0)
                {
                    this.ValueForDependencyObjectCollection["mActiveElements"].Add(elem);
                }
            }
        }
        /// <summary>
        /// When the last element is removed, the prefix becomes an empty string so the next key
        /// starts a new match. ResetKeyTips uses null instead, and ProcessKey(char) treats both
        /// alike.
        /// </summary>
        internal void RemoveActiveKeyTip(DependencyObject elem)
        {
            this.ValueForDependencyObjectCollection["mActiveElements"].Remove(elem);
            if (this.ValueForDependencyObjectCollection["mActiveElements"].Count == 0)
            {
                this.Str["msMatchedKey"] = "";
            }
        }
        /// <summary>
        /// Only manages the standalone application button key tip popup, which is used when there
        /// is no ribbon or the ribbon does not display the application menu button itself.
        /// </summary>
        private void UpdateApplicationButtonKeyTipActiveStatus()
        {
            if (ComponentManager.Ribbon == null || !ComponentManager.Ribbon.DisplayAppMenuButtonInRibbon)
            {
                if (this.ApplicationButtonKeyTipPopup is ApplicationButtonKeyTipPopup applicationButtonKeyTipPopup)
                {
                    // Opens only at Tab level while key tips are active and the application button
                    // is visible; for example, dropping to PanelBar closes it.
                    applicationButtonKeyTipPopup.IsOpen = (this.ValueForKeyTipLevel["mnKeyTipLevel"] == Windows.KeyTipLevel.Tab && this.AreKeyTipsActive && ComponentManager.IsApplicationButtonVisible);
                    if (applicationButtonKeyTipPopup.IsOpen)
                    {
                        // Enabled state is refreshed only while the popup is open, so a closed
                        // popup keeps its last value.
                        applicationButtonKeyTipPopup.IsEnabled = (ComponentManager.IsApplicationButtonEnabled && ComponentManager.IsApplicationFrameEnabled);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only when keyboard focus is on a TextBox, or a subclass of it, that sits
        /// under an ICommandTarget ancestor. A focused TextBox elsewhere gives false.
        /// </summary>
        public bool IsTextEntryInProgress()
        {
            IInputElement focusedElement = Keyboard.FocusedElement;
            if (focusedElement == null)
            {
                return false;
            }
            if (RibbonUtil.GetAncestor(focusedElement as Visual, typeof(ICommandTarget), true) == null)
            {
                return false;
            }
            Type type = focusedElement.GetType();
            Type textBoxType = typeof(TextBox);
            return type == textBoxType || type.IsSubclassOf(textBoxType);
        }
        /// <summary>
        /// Handles one hooked window message and returns true for those it acted on. The message
        /// numbers are Win32 values: 258 WM_CHAR, 260 WM_SYSKEYDOWN, 261 WM_SYSKEYUP, 262
        /// WM_SYSCHAR and 6 WM_ACTIVATE; key codes 18 and 121 are VK_MENU (Alt) and VK_F10.
        /// </summary>
        internal bool ProcessKey(NativeMethods.CWPSTRUCT args)
        {
            switch (args.message)
            {
                // While key tips are active, ordinary characters are routed to key tip matching.
                case 258u:
                    if (this.AreKeyTipsActive)
                    {
                        char keyChar3 = (char)(nint)args.wParam;
                        this.ProcessKey(keyChar3);
                        return true;
                    }
                    break;
                case 260u:
                    if (((IntPtr)args.wParam).ToInt32() == 18)
                    {
                        // Alt is left alone while a command-bar text box has focus, so typing is
                        // not disturbed.
                        if (this.IsTextEntryInProgress())
                        {
                            return false;
                        }
                        // The mask keeps bit 14 of the high word, which is lParam bit 30, set by
                        // Windows when the key was already down. The result is either 0 or 16384,
                        // so the test passes only on auto-repeat from holding Alt. Holding Alt
                        // shows the tips at once and marks the coming key-up to be ignored.
                        if ((NativeMethods.HiWord(args.lParam) & 0x4000) > 500)
                        {
                            this.AreKeyTipsActive = true;
                            this.AreKeyTipsVisible = true;
                            this.ValueForBoolean["mbIgnoreSysKeyUp"] = true;
                        }
                        // Every Alt down outside text entry counts as handled, including a first
                        // press that changes nothing here.
                        return true;
                    }
                    break;
                case 261u:
                    // Only the release of Alt or F10 toggles key tips; other system key-ups fall
                    // through to false.
                    if (((IntPtr)args.wParam).ToInt32() != 18 && ((IntPtr)args.wParam).ToInt32() != 121)
                    {
                        break;
                    }
                    // Alt was held and the tips were already shown on repeat, so this release must
                    // not toggle them off again.
                    if (this.ValueForBoolean["mbIgnoreSysKeyUp"])
                    {
                        this.ValueForBoolean["mbIgnoreSysKeyUp"] = false;
                        return true;
                    }
                    // A plain tap toggles: off to on shows the tips, and on to off hides them.
                    this.AreKeyTipsActive = !this.AreKeyTipsActive;
                    this.AreKeyTipsVisible = this.AreKeyTipsActive;
                    return true;
                case 262u:
                    // System characters, typed with Alt held, are matched like plain characters
                    // while key tips are active.
                    if (this.AreKeyTipsActive)
                    {
                        char keyChar2 = (char)(nint)args.wParam;
                        this.ProcessKey(keyChar2);
                        return true;
                    }
                    char keyChar = (char)(nint)args.wParam;
                    // Alt+Space and Alt+- are returned unhandled so default processing can take
                    // them.
                    if (keyChar == ' ' || keyChar == '-')
                    {
                        return false;
                    }
                    // Alt plus a key while tips are off activates matching directly; the tips
                    // become visible only when ProcessKey(char) reports a full match.
                    this.AreKeyTipsActive = true;
                    if (this.ProcessKey(keyChar))
                    {
                        this.AreKeyTipsVisible = true;
                    }
                    return true;
                case 6u:
                    // WM_ACTIVATE with wParam zero means the application window is being
                    // deactivated, so key tips close.
                    if (args.wParam == System.IntPtr.Zero && (nint)args.hwnd == ComponentManager.ApplicationWindow)
                    {
                        this.CloseAllKeyTips();
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Matches one typed character. Escape (0x1B) climbs one level and returns false. Any other
        /// character is appended to the stored prefix and compared case-insensitively with the
        /// current culture against the registered key tips. The method returns true only on a full
        /// match.
        /// </summary>
        internal bool ProcessKey(char keyChar)
        {
            if (keyChar == '\u001b')
            {
                this.MoveKeyTipLevelUp();
                return false;
            }
            // At Tab level the application menu key tip is checked first. Only its first character
            // is compared, against the typed character alone rather than the stored prefix, and
            // only while its popup is open and both the button and the frame are enabled.
            if (this.KeyTipLevel == Windows.KeyTipLevel.Tab && !string.IsNullOrEmpty(ComponentManager.ApplicationMenu.KeyTip) && ComponentManager.ApplicationMenu.KeyTip.IndexOf(keyChar.ToString(), StringComparison.CurrentCultureIgnoreCase) == 0 && ComponentManager.IsApplicationButtonEnabled && ComponentManager.IsApplicationFrameEnabled && ComponentManager.Settings.ApplicationButtonKeyTipPopup.IsOpen)
            {
                this.MoveKeyTipLevelDown(KeyTipComponent.ApplicationMenu);
                ComponentManager.ApplicationMenu.IsOpen = true;
                return true;
            }
            // Any other key closes the application button popup.
            ComponentManager.Settings.ApplicationButtonKeyTipPopup.IsOpen = false;
            bool matched = false;
            bool activated = false;
            System.Collections.ObjectModel.Collection<DependencyObject> partialMatches = null;
            // Example: with stored prefix F and key A, typedKeys is FA; with a null or empty
            // prefix it is just A.
            string typedKeys = (this.Str["msMatchedKey"] == null) ? keyChar.ToString() : (this.Str["msMatchedKey"] + keyChar);
            System.Collections.ObjectModel.Collection<DependencyObject> valueForDependencyObjectCollection = this.ValueForDependencyObjectCollection["mActiveElements"];
            foreach (DependencyObject dependencyObject in valueForDependencyObjectCollection)
            {
                if (dependencyObject is FrameworkElement frameworkElement)
                {
                    RibbonTab ribbonTab = frameworkElement.DataContext as RibbonTab;
                    string keyTip = null;
                    string splitKeyTip = null;
                    RibbonItem ribbonItem = null;
                    ApplicationMenuItem menuItem = null;
                    RibbonCommandItem ribbonCommandItem = null;
                    bool isQuickAccessOverflow = false;
                    bool isTabOverflow = false;
                    bool isDocumentsButton = false;
                    // Suppressed elements were ruled out by an earlier partial match. They, along
                    // with disabled or hidden elements, never match.
                    if (KeyTipService.GetIsSuppressed(frameworkElement) || !frameworkElement.IsEnabled || !frameworkElement.IsVisible)
                    {
                        continue;
                    }
                    keyTip = KeyTipService.GetKeyTip(frameworkElement);
                    // Classifies the element by its data context: application menu item, Open or
                    // Recent documents button (only at ApplicationMenu level), tab overflow
                    // button, or ribbon item that may be the Quick Access Toolbar overflow button.
                    // This decides below whether a full match closes key tips or goes down a
                    // level.
                    if ((menuItem = (frameworkElement.DataContext as ApplicationMenuItem)) != null)
                    {
                        if (menuItem.IsSplit)
                        {
                            splitKeyTip = menuItem.SplitKeyTip;
                        }
                    }
                    else if (this.KeyTipLevel == Windows.KeyTipLevel.ApplicationMenu && (ribbonCommandItem = (frameworkElement.DataContext as RibbonCommandItem)) != null && (ribbonCommandItem == ComponentManager.ApplicationMenu.OpenDocumentsButton || ribbonCommandItem == ComponentManager.ApplicationMenu.RecentDocumentsButton))
                    {
                        isDocumentsButton = true;
                    }
                    else if (frameworkElement is RibbonTabOverFlowButton)
                    {
                        isTabOverflow = true;
                    }
                    else if ((ribbonItem = (frameworkElement.DataContext as RibbonItem)) != null)
                    {
                        isQuickAccessOverflow = (string.CompareOrdinal(ribbonItem.Id, QuickAccessToolBarSource.OverflowButtonId) == 0);
                    }
                    string matchedKeyTip = null;
                    bool isSplitKeyTip = false;
                    // An element matches when its key tip starts with the typed keys; for example,
                    // typed F matches FA and FB.
                    if (!string.IsNullOrEmpty(keyTip) && keyTip.IndexOf(typedKeys, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        matchedKeyTip = keyTip;
                        // The split flag is set when the matched tip equals the menu item's split
                        // key tip.
                        if (!string.IsNullOrEmpty(splitKeyTip) && string.Compare(matchedKeyTip, splitKeyTip, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            isSplitKeyTip = true;
                        }
                    }
                    if (!string.IsNullOrEmpty(matchedKeyTip))
                    {
                        // Full match: the whole key tip has been typed.
                        if (matchedKeyTip.Length == typedKeys.Length)
                        {
                            bool opensSubMenu = false;
                            if (menuItem != null)
                            {
                                // A menu item opens its submenu when it has items and is either
                                // not split or was reached by its split key tip.
                                opensSubMenu = ((isSplitKeyTip || !menuItem.IsSplit) && menuItem.HasItems);
                            }
                            // Leaf commands end the session: a ribbon item other than the Quick
                            // Access Toolbar overflow, a menu item without a submenu, or a command
                            // item that is not a documents button. Anything else goes down a
                            // level, first selecting the tab when the element belongs to one.
                            if ((ribbonItem != null && !isQuickAccessOverflow) || (menuItem != null && !opensSubMenu) || (ribbonCommandItem != null && !isDocumentsButton))
                            {
                                this.CloseAllKeyTips();
                            }
                            else
                            {
                                if (ribbonTab != null && ComponentManager.Ribbon != null)
                                {
                                    ComponentManager.Ribbon.ActiveTab = ribbonTab;
                                }
                                // Ribbon is the default, and from Tab level it leads to PanelBar.
                                KeyTipComponent component = KeyTipComponent.Ribbon;
                                if (opensSubMenu || isDocumentsButton)
                                {
                                    component = KeyTipComponent.ApplicationMenu;
                                }
                                else if (ribbonItem != null && isQuickAccessOverflow)
                                {
                                    component = KeyTipComponent.QuickAccessToolBar;
                                }
                                else if (isTabOverflow)
                                {
                                    component = KeyTipComponent.RibbonTabList;
                                }
                                // The level change clears the registered elements through the
                                // KeyTipLevel setter, and CloseAllKeyTips does the same, which is
                                // why the loop breaks right after a full match.
                                this.MoveKeyTipLevelDown(component);
                            }
                            if (opensSubMenu)
                            {
                                // For a submenu, the enclosing MenuListBoxItem is opened instead
                                // of the element being activated.
                                if (RibbonUtil.GetAncestor(frameworkElement, typeof(ListBoxItem)) is MenuListBoxItem menuListBoxItem)
                                {
                                    menuListBoxItem.IsSubMenuOpen = true;
                                }
                            }
                            else
                            {
                                // The result only decides whether the suppression step after the
                                // loop runs.
                                activated = KeyTipService.ActivateTargetElement(frameworkElement);
                            }
                            matched = true;
                            break;
                        }
                        // Partial match: collected so these elements stay available while the rest
                        // are suppressed.
                        if (partialMatches == null)
                        {
                            partialMatches = new System.Collections.ObjectModel.Collection<DependencyObject>();
                        }
                        partialMatches.Add(frameworkElement);
                    }
                }
            }
            // After a partial match with nothing activated, each registered element that was not a
            // partial match is suppressed, and the typed keys are kept as the prefix. For example,
            // with FA, FB and H registered, typing F suppresses H and stores F.
            if (!activated && partialMatches != null)
            {
                for (int i = 0; i < this.ValueForDependencyObjectCollection["mActiveElements"].Count; i++)
                {
                    DependencyObject element = this.ValueForDependencyObjectCollection["mActiveElements"][i];
                    if (element != null && partialMatches.IndexOf(element) < 0)
                    {
                        KeyTipService.SetIsSuppressed(element, true);
                    }
                }
                this.Str["msMatchedKey"] = typedKeys;
            }
            return matched;
        }
        /// <summary>
        /// Escape handling: PanelBar and both overflow lists return to Tab, Panel returns to
        /// PanelBar, and ApplicationMenu returns to Tab. ApplicationMenuPopup first unwinds its
        /// nested submenu depth before returning to ApplicationMenu. At Tab level, key tips close
        /// entirely.
        /// </summary>
        internal void MoveKeyTipLevelUp()
        {
            if (this.KeyTipLevel == Windows.KeyTipLevel.Tab)
            {
                this.CloseAllKeyTips();
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.ApplicationMenu)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.Tab;
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.ApplicationMenuPopup)
            {
                // Example: at depth 1, Escape lowers the depth to 0 and keeps the level; the next
                // Escape returns to ApplicationMenu.
                if (this.ValueForInt32["mnApplicationMenuPopupLevel"] > 0)
                {
                    this.ValueForInt32["mnApplicationMenuPopupLevel"]--;
                }
                else
                {
                    this.KeyTipLevel = Windows.KeyTipLevel.ApplicationMenu;
                }
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.PanelBar || this.KeyTipLevel == Windows.KeyTipLevel.QuickAccessToolBarOverflow || this.KeyTipLevel == Windows.KeyTipLevel.TabListOverflow)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.Tab;
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.Panel)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.PanelBar;
            }
        }
        /// <summary>
        /// Descends one level after a full match. From Tab the component chooses the branch, and
        /// any component other than ApplicationMenu, Ribbon or RibbonTabList goes to
        /// QuickAccessToolBarOverflow. Descending from Panel or QuickAccessToolBarOverflow closes
        /// key tips, and inside ApplicationMenuPopup only the nested depth grows.
        /// </summary>
        internal void MoveKeyTipLevelDown(KeyTipComponent component)
        {
            if (this.KeyTipLevel == Windows.KeyTipLevel.Tab)
            {
                switch (component)
                {
                    case KeyTipComponent.ApplicationMenu:
                        this.KeyTipLevel = Windows.KeyTipLevel.ApplicationMenu;
                        break;
                    case KeyTipComponent.Ribbon:
                        this.KeyTipLevel = Windows.KeyTipLevel.PanelBar;
                        break;
                    case KeyTipComponent.RibbonTabList:
                        this.KeyTipLevel = Windows.KeyTipLevel.TabListOverflow;
                        break;
                    default:
                        this.KeyTipLevel = Windows.KeyTipLevel.QuickAccessToolBarOverflow;
                        break;
                }
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.ApplicationMenu)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.ApplicationMenuPopup;
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.PanelBar)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.Panel;
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.Panel || this.KeyTipLevel == Windows.KeyTipLevel.QuickAccessToolBarOverflow)
            {
                this.CloseAllKeyTips();
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.ApplicationMenuPopup)
            {
                this.ValueForInt32["mnApplicationMenuPopupLevel"]++;
            }
            else if (this.KeyTipLevel == Windows.KeyTipLevel.TabListOverflow)
            {
                this.KeyTipLevel = Windows.KeyTipLevel.PanelBar;
            }
        }
        /// <summary>
        /// Sets the typed prefix to null and empties the registered elements.
        /// </summary>
        private void ResetKeyTips()
        {
            this.Str["msMatchedKey"] = null;
            this.ValueForDependencyObjectCollection["mActiveElements"].Clear();
        }
        /// <summary>
        /// Ends the key tip session. Setting AreKeyTipsActive to false already hides the tips and
        /// returns to Tab; the later lines make the end state explicit and reset the submenu depth,
        /// which no setter resets.
        /// </summary>
        internal void CloseAllKeyTips()
        {
            this.AreKeyTipsActive = false;
            this.AreKeyTipsVisible = false;
            this.KeyTipLevel = Windows.KeyTipLevel.Tab;
            this.ValueForInt32["mnApplicationMenuPopupLevel"] = 0;
        }
        /// <summary>
        /// Raises PropertyChanged for the named property; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// On true, each hook is created on first use, installed, and given this manager's handler.
        /// On false, both hooks are released. The window hook object is kept for reuse, while the
        /// mouse hook is discarded and rebuilt the next time.
        /// </summary>
        private void UpdateHookProcs(bool bKeyTipsAreVisible)
        {
            if (bKeyTipsAreVisible)
            {
                if (this.ValueForCallWindowProcHook["mWinProcHook"] == null)
                {
                    this.ValueForCallWindowProcHook["mWinProcHook"] = new CallWindowProcHook();
                }
                this.ValueForCallWindowProcHook["mWinProcHook"].Install();
                this.ValueForCallWindowProcHook["mWinProcHook"].HookInvoked += HandleCallWindowProcHook;
                if (this.ValueForMouseProcHook["mMouseProcHook"] == null)
                {
                    this.ValueForMouseProcHook["mMouseProcHook"] = new MouseProcHook();
                }
                this.ValueForMouseProcHook["mMouseProcHook"].Install();
                this.ValueForMouseProcHook["mMouseProcHook"].HookInvoked += this.MouseProcHook_HookInvoked;
            }
            else
            {
                this.ReleaseCallWindowProcHook();
                this.ReleaseMouseProcHook();
            }
        }
        /// <summary>
        /// Any mouse button press in the client or non-client area closes key tips. 513, 516 and
        /// 519 are WM_LBUTTONDOWN, WM_RBUTTONDOWN and WM_MBUTTONDOWN, and 161, 164 and 167 are
        /// their non-client forms; other mouse messages are ignored.
        /// </summary>
        private void MouseProcHook_HookInvoked(object sender, int code, nint wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
        {
            RibbonUtil.UnreferencedParameter(sender);
            RibbonUtil.UnreferencedParameter(code);
            RibbonUtil.UnreferencedParameter(mouseStruct);
            int message = (int)wParam;
            if (message != 167 && message != 161 && message != 164 && message != 519 && message != 516 && message != 513)
            {
                return;
            }
            this.CloseAllKeyTips();
        }
        /// <summary>
        /// Unsubscribes and uninstalls the window hook but keeps the object, so UpdateHookProcs can
        /// install it again.
        /// </summary>
        private void ReleaseCallWindowProcHook()
        {
            this.ValueForCallWindowProcHook["mWinProcHook"].HookInvoked -= HandleCallWindowProcHook;
            this.ValueForCallWindowProcHook["mWinProcHook"].Uninstall();
        }
        /// <summary>
        /// Static, so it reaches the manager through ComponentManager.Settings.KeyTipManager
        /// instead of an instance. Message 2 is WM_DESTROY and 28 is WM_ACTIVATEAPP.
        /// </summary>
        private static void HandleCallWindowProcHook(object source, int code, nint wParam, ref NativeMethods.CWPSTRUCT cwpStruct)
        {
            RibbonUtil.UnreferencedParameter(source);
            RibbonUtil.UnreferencedParameter(code);
            RibbonUtil.UnreferencedParameter(wParam);
            switch (cwpStruct.message)
            {
                case 2u:
                    // When the application window is destroyed, both hooks are released so they do
                    // not outlive it.
                    if ((nint)cwpStruct.hwnd == ComponentManager.ApplicationWindow)
                    {
                        ComponentManager.Settings.KeyTipManager.ReleaseCallWindowProcHook();
                        ComponentManager.Settings.KeyTipManager.ReleaseMouseProcHook();
                    }
                    break;
                case 28u:
                    {
                        KeyTipManager keyTipManager = ComponentManager.Settings.KeyTipManager;
                        // WM_ACTIVATEAPP with wParam zero means another application is being
                        // activated, so active key tips close.
                        if (keyTipManager.AreKeyTipsActive && cwpStruct.wParam == System.IntPtr.Zero)
                        {
                            keyTipManager.CloseAllKeyTips();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Does nothing when no mouse hook exists. Otherwise it unsubscribes, uninstalls and drops
        /// the hook, so the next activation creates a new one.
        /// </summary>
        private void ReleaseMouseProcHook()
        {
            if (this.ValueForMouseProcHook["mMouseProcHook"] != null)
            {
                this.ValueForMouseProcHook["mMouseProcHook"].HookInvoked -= this.MouseProcHook_HookInvoked;
                this.ValueForMouseProcHook["mMouseProcHook"].Uninstall();
                this.ValueForMouseProcHook["mMouseProcHook"] = null;
            }
        }
    }

}
