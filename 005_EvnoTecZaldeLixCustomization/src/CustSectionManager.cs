/*
 * Gives lazy access to a main customization document and the partial customization files it lists,
 * and offers lookups, workspace edits and data collection over them. Reading MainCUIXDoc opens the
 * main file the first time it is used, then opens each rooted partial path and registers that
 * partial's section with the main one. MainCUIX and PartialCUIXs both go through that property, so
 * nearly any member here can trigger the load. Workspace edits touch only the main section and
 * then push the new name list to the quick access toolbar service. The collectors walk the main
 * section and then the partials, building comma-joined strings for double-click actions, lisp
 * files, macro aliases, accelerators and mouse button groups.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections;
using System.Collections.Generic;

using EvnoTec.ZaldeLix.Internal.Windows;

namespace EvnoTec.ZaldeLix.Customization
{
    /// <summary>
    /// Manages CUIX object, it provides functions for 
    /// 1.Opening/Closing mainCUIX and all partial CUIX files.
    /// 2.Saving user modification on any CUIX.
    /// etc...
    /// </summary>
    static partial class CustSectionManager
    {
        #region _Fields_
        // current CUIX object
        static private CustomizationSection mCurrentCustSection = null;
        #endregion

        #region _PrivateMethods_        
        /// <summary>
        /// Opens the partial files named by the main document and attaches each one to the main
        /// document's section. Paths come back lowercased from getPartialFiles. A document that
        /// fails to open (a null result) is skipped without error. MainCUIXDoc calls this with
        /// makeReadOnly false, so partials loaded that way can be written back by SaveCUIXs.
        /// </summary>
        static private void loadAllPartialCUIFiles(Document mainDoc, bool makeReadOnly)
        {
            if (null != mainDoc)
            {
                foreach (string cuixFile in getPartialFiles(mainDoc))
                {
                    // Relative paths are skipped silently, so a partial listed without a rooted
                    // path is never loaded and never appears in PartialCUIXs.
                    if (Path.IsPathRooted(cuixFile))
                    {
                        Document cuixDoc = Document.OpenFileForPartial(cuixFile, makeReadOnly);
                        if (null != cuixDoc)
                        {
                            // The partial's section is attached to the main section; the lookups
                            // and collectors reach partials only through the main section, never
                            // through cuixDoc.
                            mainDoc.CUIFile.addPartialCUIToHashtable(cuixDoc.CUIFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new list and never null; the list is empty when the document or its
        /// partial list is null. Each path is lowercased, so "C:\Menus\Extra.cuix" is returned as
        /// "c:\menus\extra.cuix". This does not change whether Path.IsPathRooted accepts it.
        /// </summary>
        static private ArrayList getPartialFiles(Document mainDoc)
        {
            ArrayList listFiles = new ArrayList();
            if (null != mainDoc && null != mainDoc.CUIFile.PartialCuiFiles)
            {
                foreach (string str in mainDoc.CUIFile.PartialCuiFiles)
                {
                    listFiles.Add(str.ToLower());
                }
                return listFiles;
            }
            return listFiles;
        }
        #endregion

        #region _Interfaces_
        /// <summary>
        /// Loads on demand: the main file is opened only while Document.MainCuiDoc is null, and
        /// partials are loaded only in that same call. If opening leaves MainCuiDoc null, the load
        /// is tried again on the next read, and callers must still handle a null result.
        /// </summary>
        static internal Document MainCUIXDoc
        {
            get
            {
                if (null == Document.MainCuiDoc)
                {
                    Document.OpenMainCUIFile();
                    loadAllPartialCUIFiles(Document.MainCuiDoc, false);
                }

                return Document.MainCuiDoc;
            }
        }

        /// <summary>
        /// Reading MainCUIXDoc forces the lazy load first. The section returned is
        /// Document.MainCuiFile, not a property read from the document object, and it is null when
        /// no main document could be opened.
        /// </summary>
        static internal CustomizationSection MainCUIX
        {
            get
            {
                if (null != MainCUIXDoc)
                {
                    Document aaa = MainCUIXDoc;
                    return Document.MainCuiFile;
                }
                return null;
            }
        }

        /// <summary>
        /// A plain field with no loading: it stays null until a caller assigns it, and
        /// unloadAllCUIX clears it again. addLooseImage writes to this section rather than to
        /// MainCUIX.
        /// </summary>
        static internal CustomizationSection CurrentCUIX
        {
            get 
            { 
                return mCurrentCustSection; 
            }
            set 
            { 
                mCurrentCustSection = value; 
            }
        }

        /// <summary>
        /// Evaluated on every read and returns null when there is no main section. Each access goes
        /// back through MainCUIX and so through the lazy-load check.
        /// </summary>
        static internal ICollection PartialCUIXs
        {
            get
            {
                if (null != MainCUIX)
                {
                    return MainCUIX.getPartialCUIs();
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the custsection object for the given menugroup Name.
        /// </summary>
        /// <param name="groupName">menu group name</param>
        /// <returns>null, if not able to fetch the custsection</returns>
        static internal CustomizationSection getCustSectionByGroupName(string groupName)
        {
            // A null name returns null before any loading is needed beyond the MainCUIX check.
            if (null == groupName || null == MainCUIX)
                return null;

            // The == operator compares strings ordinally and is case-sensitive. The main section
            // is checked before any partial, so if a partial uses the same group name, the main
            // section wins.
            if (MainCUIX.MenuGroupName == groupName)
            {
                return MainCUIX;
            }

            if (null == PartialCUIXs)
                return null;

            // Returns the first partial whose group name matches, in the order the collection
            // enumerates. Null entries are skipped.
            foreach (CustomizationSection custSection in PartialCUIXs)
            {
                if (null == custSection)
                    continue;
                if (custSection.MenuGroupName == groupName)
                {
                    return custSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the workspace name as stored, matched case-insensitively.
        /// </summary>
        static internal string getCaseSensitiveWorkspaceName(string insensitiveWSName)
        {
            // Every miss returns string.Empty, never null: no main section, an empty argument, no
            // workspace collection, or no match. For example, the argument "drafting" against a
            // stored "Drafting" returns "Drafting", the first match in collection order.
            if (null == MainCUIX || string.IsNullOrEmpty(insensitiveWSName))
                return string.Empty;

            WorkspaceCollection wsCol = MainCUIX.Workspaces;
            if (null == wsCol)
                return string.Empty;

            foreach (Workspace ws in wsCol)
            {
                if (null == ws)
                    continue;
                if (0 == string.Compare(ws.Name, insensitiveWSName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return ws.Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike getCustSectionByGroupName, this compares without regard to case. string.Compare
        /// with true ignores case using the current culture. An empty name on either side gives
        /// false rather than a match.
        /// </summary>
        static internal bool isSameMenuGroupNameWithMainCUIX(string groupName)
        {
            if (null == MainCUIX)
                return false;

            if (!string.IsNullOrEmpty(MainCUIX.MenuGroupName) && !string.IsNullOrEmpty(groupName))
            {
                return (0 == string.Compare(MainCUIX.MenuGroupName, groupName, true));
            }

            return false;
        }
        #endregion

        #region _Workspace interface_
        /// <summary>
        /// no sense when the wSName is exist case sensitively
        /// </summary>
        static internal void createWorkspace(string wSName)
        {
            // Does nothing when there is no main section, no name or no workspace collection. No
            // other feedback is given.
            if (null == MainCUIX || string.IsNullOrEmpty(wSName))
                return;
            if (null == MainCUIX.Workspaces)
                return;
            // A result of -1 is treated as "no such workspace"; any other index means a workspace
            // with this name already exists in some spelling.
            if (-1 != (MainCUIX.Workspaces.IndexOfWorkspaceName(wSName)))
            {
                // Fetches the stored spelling so that a name differing only in case can be told
                // apart from an exact duplicate.
                string caseSensitive = getCaseSensitiveWorkspaceName(wSName);
                //different spelling of existing workspace name
                if (0 != string.Compare(caseSensitive, wSName, StringComparison.CurrentCulture))
                {
                    // A case-only difference renames the stored workspace to the requested
                    // spelling. For example, stored "Drafting" with requested "DRAFTING" becomes
                    // "DRAFTING". An exact match changes nothing and does not refresh the toolbar.
                    MainCUIX.renameWorkspace(caseSensitive, wSName);
                    QuickAccessToolbarService.SetWorkspaceList(MainCUIX.Workspaces.GetWorkspaceNames());
                }
            }
            //create new workspace
            else
            {
                // The constructed object is not kept; the constructor is given MainCUIX as its
                // owner. The config update and the toolbar refresh follow, but no Save is called
                // here, unlike rename and delete.
                new Workspace(MainCUIX, wSName);
                MainCUIX.UpdateWorkspaceConfig(wSName, true, true);
                QuickAccessToolbarService.SetWorkspaceList(MainCUIX.Workspaces.GetWorkspaceNames());
            }
        }

        /// <summary>
        /// Renames a workspace in the main section, refreshes the toolbar's workspace list and
        /// saves only the main section.
        /// </summary>
        static internal void workspaceRename(string sourceName, string targetName)
        {
            if (null == MainCUIX || string.IsNullOrEmpty(sourceName) || string.IsNullOrEmpty(targetName))
                return;
            // Names equal apart from case return without any change, so a case-only rename has to
            // go through createWorkspace instead.
            if (0 == string.Compare(sourceName, targetName, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }
            // An existing workspace with the target name is deleted first, so the rename replaces
            // it instead of leaving two workspaces with the same name.
            if (null != MainCUIX.getWorkspace(targetName))
            {
                MainCUIX.deleteWorkspace(targetName);
            }
            MainCUIX.renameWorkspace(sourceName, targetName);
            QuickAccessToolbarService.SetWorkspaceList(MainCUIX.Workspaces.GetWorkspaceNames());
            MainCUIX.Save();
        }

        /// <summary>
        /// Deletes the workspace, republishes the workspace names to the toolbar, then saves the
        /// main section so the deletion is written out at once.
        /// </summary>
        static internal void workspaceDelete(string wSName)
        {
            if (null == MainCUIX || null == MainCUIX.Workspaces || string.IsNullOrEmpty(wSName))
                return;
            MainCUIX.deleteWorkspace(wSName);

            QuickAccessToolbarService.SetWorkspaceList(MainCUIX.Workspaces.GetWorkspaceNames());
            MainCUIX.Save();
        }
        #endregion

        /// <summary>
        /// Returns null when there is no main section or Document.Documents is null. Otherwise it
        /// returns a list, which may be empty, with entries in the form "DxfName,Command". For
        /// example, a DXF name "CIRCLE" whose macro command is "_PROPERTIES" gives
        /// "CIRCLE,_PROPERTIES".
        /// </summary>
        static internal List<string> getDoubleClickActions()
        {
            if (null != MainCUIX)
            {
                Document tmpDoc = MainCUIXDoc;
                if (null == Document.Documents)
                    return null;

                // The main section goes first and partials follow, so entries from the main file
                // come before partial entries. Duplicates across files are kept, not merged.
                List<CustomizationSection> customSectionList = new List<CustomizationSection>();
                customSectionList.Add(MainCUIX);
                if (null != PartialCUIXs)
                {
                    foreach (CustomizationSection custSection in PartialCUIXs)
                    {
                        if (null != custSection)
                        {
                            customSectionList.Add(custSection);
                        }
                    }
                }

                List<string> actionList = new List<string>();
                foreach (CustomizationSection cus in customSectionList)
                {
                    if (null != cus)
                    {
                        MenuGroup menuGroup = cus.MenuGroup;
                        if (null != menuGroup)
                        {
                            DoubleClickCollection doubleClicks = menuGroup.DoubleClickActions;
                            if (null != doubleClicks)
                            {
                                foreach (DoubleClickAction dca in doubleClicks)
                                {
                                    // An action missing its DXF name, its command reference, the
                                    // macro or the macro's command is dropped silently.
                                    if (null != dca && null != dca.DoubleClickCmd && null != dca.DxfName)
                                    {
                                        DoubleClickCmd dcc = dca.DoubleClickCmd;
                                        if (null != dcc && null != dcc.MenuMacroReference)
                                        {
                                            MenuMacro menuMacroRef = dcc.MenuMacroReference;
                                            //the macro of local menu item.
                                            if (null != menuMacroRef && null != menuMacroRef.macro && null != menuMacroRef.macro.Command)
                                            {
                                                string itemString = dca.DxfName + "," + menuMacroRef.macro.Command;
                                                actionList.Add(itemString);
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return actionList;
            }
            return null;
        }

        /// <summary>
        /// Returns null only when the main section or its menu group is missing. Otherwise it
        /// returns the main file's lisp entries followed by each partial's, with empty strings
        /// dropped and duplicates kept.
        /// </summary>
        static internal List<string> getLispFilesList()
        {
            if (null != MainCUIX && null != MainCUIX.MenuGroup)
            {
                List<string> lspFilesList = new List<string>();
                LspFileCollection lspFiles = MainCUIX.MenuGroup.LspFiles;
                if (null != lspFiles)
                {
                    foreach (string item in lspFiles)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            lspFilesList.Add(item);
                        }
                    }
                }
                // Partials lacking a menu group are skipped, so they add nothing to the list.
                foreach (CustomizationSection cuix in PartialCUIXs)
                {
                    if (null != cuix && null != cuix.MenuGroup)
                    {
                        lspFiles = cuix.MenuGroup.LspFiles;
                        if (null != lspFiles)
                        {
                            foreach (string item2 in lspFiles)
                            {
                                if (!string.IsNullOrEmpty(item2))
                                {
                                    lspFilesList.Add(item2);
                                }
                            }
                        }
                    }
                }
                return lspFilesList;
            }
            return null;
        }

        /// <summary>
        /// The three out lists are always assigned new lists, so callers get empty lists, never
        /// null, when nothing is found. The lists are parallel: index i in alias, names and macros
        /// describes the same alias.
        /// </summary>
        static internal void getAllMaroAlias(out List<string> alias, out List<string> names, out List<string> macros)
        {
            alias = new List<string>();
            names = new List<string>();
            macros = new List<string>();
            if (null != MainCUIX)
            {
                Document doc = MainCUIXDoc;
                if (null == Document.Documents)
                    return;
                // store all the workspaces in each cuix.
                List<CustomizationSection> customSectionList = new List<CustomizationSection>();
                customSectionList.Add(MainCUIX);
                if (null != PartialCUIXs)
                {
                    foreach (CustomizationSection custSection in PartialCUIXs)
                    {
                        if (null != custSection)
                        {
                            customSectionList.Add(custSection);
                        }
                    }
                }

                // Maps each alias to its index in the three lists, so a repeated alias updates one
                // slot instead of adding a row. Keys use the default string comparer, so "L" and
                // "l" are separate aliases.
                Dictionary<string, int> dict = new Dictionary<string, int>();
                int listCount = 0;
                foreach (CustomizationSection cus in customSectionList)
                {
                    if (null != cus)
                    {
                        MenuGroup menuGroup = cus.MenuGroup;
                        if (null != menuGroup)
                        {
                            foreach (MacroGroup macroGroup in menuGroup.MacroGroups)
                            {
                                if (null == macroGroup)
                                    continue;
                                foreach (MenuMacro menuMacro in macroGroup.MenuMacros)
                                {
                                    if (null != menuMacro && null != menuMacro.macro)
                                    {
                                        // A macro is used only if it has an alias and a command.
                                        // Its name is taken from CLICommand, or from Name when
                                        // CLICommand is empty; if both are empty, the macro is
                                        // skipped.
                                        string aalias = menuMacro.macro.MacroAlia;
                                        if (string.IsNullOrEmpty(aalias)) {continue;}
                                        string cmd = menuMacro.macro.Command;
                                        if (string.IsNullOrEmpty(cmd)) {continue;}
                                        string name = menuMacro.macro.CLICommand;
                                        if (string.IsNullOrEmpty(name))
                                        {
                                            name = menuMacro.macro.Name;
                                            if (string.IsNullOrEmpty(name)) {continue;}
                                        }

                                        // A later section overwrites an earlier one at the same
                                        // index, and partials come after the main file, so a
                                        // partial's definition wins. For example, the main file
                                        // defines "L" at index 0 with command A and a partial
                                        // defines "L" with command B: index 0 then holds B, and
                                        // listCount stays unchanged.
                                        if(dict.ContainsKey(aalias))
                                        {
                                            int i = dict[aalias];
                                            alias[i] = aalias;
                                            names[i] = name;
                                            macros[i] = cmd;
                                        }
                                        else
                                        {
                                            // listCount always equals the current length of the
                                            // lists, so the index stored here is the position of
                                            // the row added just below.
                                            dict.Add(aalias, listCount);
                                            alias.Add(aalias);
                                            names.Add(name);
                                            macros.Add(cmd);
                                            ++listCount;
                                        }
                                    }
                                    else {continue;}
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the result of Document.isMarcoAliaExisted through unchanged. macroExisted
        /// receives the found macro's Name, and stays null when no macro or macro data comes back,
        /// even if the result is true.
        /// </summary>
        static internal bool isMarcoAliaExisted(string macroAlia, string macroId, out string macroExisted)
        {
            macroExisted = null;
            MenuMacro outMacro = null;
            bool result = Document.isMarcoAliaExisted(macroAlia, macroId, out outMacro);
            if (null != outMacro && null != outMacro.macro)
            {
                macroExisted = outMacro.macro.Name;
            }
            return result;
        }

        // save main & all loaded partial CUI files
        static internal void SaveCUIXs()
        {
            // Saves the main section before any partial, and saves nothing at all when the main
            // section is missing.
            if (null != MainCUIX)
            {
                MainCUIX.Save();
                if (null != PartialCUIXs)
                {
                    foreach (CustomizationSection cs in PartialCUIXs)
                    {
                        cs.Save();
                    }
                }
            }
        }

        /// <summary>
        /// close all cuix files
        /// </summary>
        static internal bool unloadAllCUIX()
        {
            // The current section is cleared before the documents close, so CurrentCUIX no longer
            // points at a closed section. The method always returns true.
            mCurrentCustSection = null;
            Document.CloseAll();
            return true;
        }

        static internal void addLooseImage(string filePath)
        {
            // Works on CurrentCUIX, not the main section, and silently does nothing until a
            // current section has been assigned.
            if (null == CurrentCUIX || string.IsNullOrEmpty(filePath))
                return;
            CurrentCUIX.addLooseImage(filePath);
        }

        static internal bool ExitDraggingFloatingFrame()
        {
            // Forwards to the floating frame drag-drop manager and returns its result unchanged.
            return EvnoTec.ZaldeLix.ViewModel.DocumentSwitch.FloatingFrameDragDropManager.ExitDraggingFloatingFrame();
        }

        /// <summary>
        /// Splits a name-ref string into an enable expression, a check expression and a display
        /// name. A null or empty input returns early and leaves all three ref arguments as they
        /// were. Only strings starting with "$" are split; any other string becomes the display
        /// name with both expressions set to null.
        /// </summary>
        unsafe static void parseNameRefValue(string sNameRefValue, ref string sDclForEnable, ref string sDclForCheck, ref string sDisplayName)
        {
            if ((null == sNameRefValue) || ("" == sNameRefValue))
            {
                return;
            }

            // Checks that the string starts with "$".
            if (0 == sNameRefValue.IndexOf("$"))
            {
                int nIndex1;
                int nIndex2;
                int nIndex3;

                //3, found "~"
                if (sNameRefValue.Contains("~"))
                {
                    // Enable-expression case, which takes priority when both "~" and "!." appear.
                    // nIndex2 is the position of the first ")" after "~", counted from just past
                    // "~". nIndex3 is the absolute position just after that ")". Trace for
                    // "$(a~)Open" (length 9): nIndex1=3, nIndex2=0, nIndex3=5, enable "$(a~)", and
                    // display Substring(5, 9-3-0-2=4) = "Open".
                    nIndex1 = sNameRefValue.IndexOf("~");
                    nIndex2 = sNameRefValue.Substring(nIndex1 + 1, sNameRefValue.Length - nIndex1 - 1).IndexOf(")");
                    nIndex3 = nIndex2 + nIndex1 + 2;
                    sDclForEnable = sNameRefValue.Substring(0, nIndex3);
                    sDclForCheck = null;
                    sDisplayName = sNameRefValue.Substring(nIndex3, sNameRefValue.Length - nIndex1 - nIndex2 - 2);
                }

                //2, found "$m=$!..."
                else if (sNameRefValue.Contains("!."))
                {
                    // Check-expression case, which offsets by 2 because the marker is two
                    // characters. Trace for "$(b!.)Save" (length 10): nIndex1=3, the search starts
                    // at index 5 and finds ")" at 0, nIndex3=0+3+3=6, check "$(b!.)", and display
                    // Substring(6, 10-3-0-3=4) = "Save".
                    nIndex1 = sNameRefValue.IndexOf("!.");
                    nIndex2 = sNameRefValue.Substring(nIndex1 + 2, sNameRefValue.Length - nIndex1 - 2).IndexOf(")");
                    sDclForEnable = null;
                    nIndex3 = nIndex2 + nIndex1 + 3;
                    sDclForCheck = sNameRefValue.Substring(0, nIndex3);
                    sDisplayName = sNameRefValue.Substring(nIndex3, sNameRefValue.Length - nIndex1 - nIndex2 - 3);
                }

                //1, not found "~" and "!."
                else
                {
                    // A "$" string without either marker is kept whole as the display name.
                    sDclForEnable = null;
                    sDclForCheck = null;
                    sDisplayName = sNameRefValue;
                }

            }
            else
            {
                //1, no "$=".
                sDclForEnable = null;
                // Text without a leading "$" is shown as is, with no enable or check expression.
                sDclForCheck = null;
                sDisplayName = sNameRefValue;
            }
        }

        /// <summary>
        /// Maps the toolbar orientation one to one onto the classic UI enum. Any value not listed
        /// keeps the default eOriActive.
        /// </summary>
        static private CyvovelClassicCUI.eClassicUiOrient toolBarOrientConvert(ToolbarOrient toolbarOrient)
        {
            CyvovelClassicCUI.eClassicUiOrient result = CyvovelClassicCUI.eClassicUiOrient.eOriActive;

            if (ToolbarOrient.top == toolbarOrient)
                result = CyvovelClassicCUI.eClassicUiOrient.eOriTop;
            else if (ToolbarOrient.bottom == toolbarOrient)
                result = CyvovelClassicCUI.eClassicUiOrient.eOriBottom;
            else if (ToolbarOrient.left == toolbarOrient)
                result = CyvovelClassicCUI.eClassicUiOrient.eOriLeft;
            else if (ToolbarOrient.right == toolbarOrient)
                result = CyvovelClassicCUI.eClassicUiOrient.eOriRight;
            else if (ToolbarOrient.floating == toolbarOrient)
                result = CyvovelClassicCUI.eClassicUiOrient.eOriFloat;

            return result;
        }

        /// <summary>
        /// Maps each listed control type onto the classic UI control enum. Any value not listed
        /// falls back to kNone.
        /// </summary>
        static private CyvovelClassicCUI.eClassicUiControl controlTypeConvert(ControlType controlType)
        {
            CyvovelClassicCUI.eClassicUiControl result = CyvovelClassicCUI.eClassicUiControl.kNone;

            if (ControlType.BUTTON == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButton;
            else if (ControlType.COMBOBOX == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kComboBox;
            else if (ControlType.COMBOEDIT == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kComboEdit;
            else if (ControlType.SPINNER == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kSpinner;
            else if (ControlType.SLIDER == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kSlider;
            else if (ControlType.COLORPICKER == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kColorPicker;
            else if (ControlType.BUTTONIMAGE == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButtonImage;
            else if (ControlType.BUTTONPULLDOWNIMAGE == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButtonPulldownImage;
            else if (ControlType.BUTTONFLYOUTIMAGE == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButtonFlyoutImage;
            else if (ControlType.BUTTONPOPUPIMAGE == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButtonPopupImage;
            else if (ControlType.BUTTONFLYOUT == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kButtonFlyout;
            else if (ControlType.CONTROLCONTAINER == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kControlContainer;
            else if (ControlType.DOCKFLOATEDTOOLBAR == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kDockedFlyoutToolbar;
            else if (ControlType.FLYOUTTOOLBAR == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kFlyoutToolbar;
            else if (ControlType.DOCKFULLSIZE == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kDockedFullSizeToolbar;
            else if (ControlType.FULLSIZETOOLBAR == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kFullSizeToolbar;
            else if (ControlType.DOCKTOOLBAR == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kDockedToolbar;
            else if (ControlType.NEWROW == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kNewRow;
            else if (ControlType.TEXT == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kText;
            else if (ControlType.SEPARATOR == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kSeparator;
            else if (ControlType.EDITBOX == controlType)
                result = CyvovelClassicCUI.eClassicUiControl.kEditBox;

            return result;
        }

        //***readImageMenuSubElements***//
        unsafe static private void readImageMenuSubElements(ImageMenu imageMenu, char* pMenuGroupName, CyvovelClassicMenuItemInterOp* pChildMenuItem)
        {
            // Each non-null image menu item is passed to readImageMenuItem with the same two
            // pointers, unchanged. The caller must keep pMenuGroupName and pChildMenuItem valid
            // for the whole loop.
            if (null != imageMenu)
            {
                ImageMenuItemCollection imageMenuItems = imageMenu.ImageMenuItems;
                if(null != imageMenuItems)
                {
                    int imiCount = imageMenuItems.Count;
                    for (int i = 0; i < imiCount; i++)
                    {
                        ImageMenuItem imageMenuItem = imageMenuItems[i];
                        if (null != imageMenuItem)
                        {
                            readImageMenuItem(imageMenuItem, pMenuGroupName, pChildMenuItem);
                        }
                    }
                }
            }
        }

        //***analyseAccelerator***//
        unsafe static private bool analyseAccelerator(ICollection accelerators, List<string> listAccel)
        {
            // Returns false only when the main section, the collection or the target list is null.
            // Otherwise it returns true, even if no entry was added.
            if (null != MainCUIX && null != accelerators && null != listAccel)
            {
                string sFullAccel;
                string sVirtChar;
                foreach (MenuAccelerator menuAccelerator in accelerators)
                {
                    // Accelerators without a macro reference or macro data are skipped. The cast
                    // reads the macro reference through the CustomizationReference type.
                    if (null != menuAccelerator &&
                        null != ((CustomizationReference)menuAccelerator).MenuMacroReference &&
                        null != ((CustomizationReference)menuAccelerator).MenuMacroReference.macro)
                    {
                        sVirtChar = menuAccelerator.AccKeys;
                        const string strComma = ",";
                        string strLspCommand = null;

                        if (string.IsNullOrEmpty(sVirtChar))
                        {
                            // An empty AccKeys value is written as "NONE", so every built entry
                            // has three comma-separated fields.
                            sVirtChar = "NONE";
                        }

                        // VirtualChar takes priority, and AccelChar is used only when VirtualChar
                        // is empty. For example, empty AccKeys with VirtualChar "S" and command
                        // "_QSAVE" gives "NONE,S,_QSAVE".
                        if (!string.IsNullOrEmpty(menuAccelerator.VirtualChar))
                        {
                            sFullAccel = menuAccelerator.VirtualChar;
                        }
                        else
                        {
                            sFullAccel = menuAccelerator.AccelChar;
                        }

                        string sLspCommandString = ((CustomizationReference)menuAccelerator).MenuMacroReference.macro.Command;

                        if (!string.IsNullOrEmpty(sFullAccel))
                        {
                            strLspCommand =
                                sVirtChar + strComma + sFullAccel + strComma + sLspCommandString;
                        }
                        listAccel.Add(strLspCommand);
                    }
                }
                return true;
            }
            return false;
        }

        //***addGroupToList***//
        private unsafe static bool addGroupToList(string sGroupName, ButtonGroup buttonGroup, List<string> mousebuttonlist)
        {
            // Returns false for a null name, a null group or an empty item list. Otherwise it
            // returns true, even when every item is skipped.
            if ((null != sGroupName) && (null != buttonGroup))
            {
                ButtonItemCollection buttonItems = buttonGroup.ButtonItems;
                if (null != buttonItems && buttonItems.Count > 0)
                {
                    foreach (ButtonItem buttonItem in buttonGroup.ButtonItems)
                    {
                        if (null == buttonItem)
                            continue;
                        // Items without a macro, or with a null command, add nothing. Each kept
                        // item adds "GroupName,Command", for example "Button1,_ZOOM".
                        MenuMacro menuMacroRef = ((CustomizationReference)buttonItem).MenuMacroReference;
                        //the macro of local menu item.
                        if (null != menuMacroRef && null != menuMacroRef.macro)
                        {
                            string menuMacroCommand = menuMacroRef.macro.Command;
                            if (null == menuMacroCommand)
                                continue;

                            string itemString = sGroupName + "," + menuMacroCommand;

                            mousebuttonlist.Add(itemString);
                            continue;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        //***parseAccelFVirt***//
        private static bool parseAccelFVirt(MenuAccelerator menuAccelerator, string strAccelFVirt)
        {
            // Builds AcceleratorShortcutKey from a '+'-separated key spec. Null or empty input
            // returns false and leaves the accelerator unchanged.
            if (string.IsNullOrEmpty(strAccelFVirt))
            {
                return false;
            }

            string sTmpShortKey = string.Empty;
            string sFullShortKey = string.Empty;

            string[] vecAccelKeyTmp = strAccelFVirt.Split(new char[] { '+' });

            if ((null != vecAccelKeyTmp) && (vecAccelKeyTmp.Length >= 1))
            {
                string sVecTemp = string.Empty;
                for (int iVecIndex = 0; iVecIndex < vecAccelKeyTmp.Length; iVecIndex++)
                {
                    sVecTemp = vecAccelKeyTmp[iVecIndex];
                    // Empty tokens, such as those from "++" or a trailing '+', are skipped. This
                    // also ensures Substring(0, 1) below has a character to read.
                    if (string.IsNullOrEmpty(sVecTemp))
                        continue;
                    // Modifier names match without regard to case; CONTROL is written as "CTRL".
                    // Unquoted tokens that are not CONTROL, SHIFT or ALT are ignored. A token
                    // starting with a quote is the key itself, and if several appear, the last one
                    // wins.
                    if (0 == string.Compare(sVecTemp, "CONTROL", true))
                        sTmpShortKey = sTmpShortKey + "+" + "CTRL";
                    else if (0 == string.Compare(sVecTemp, "SHIFT", true))
                        sTmpShortKey = sTmpShortKey + "+" + "SHIFT";
                    else if (0 == string.Compare(sVecTemp, "ALT", true))
                        sTmpShortKey = sTmpShortKey + "+" + "ALT";
                    else if (("\"" == sVecTemp.Substring(0, 1)))
                    {
                        sFullShortKey = sVecTemp.TrimStart(new char[] { '"' });
                        sFullShortKey = sFullShortKey.TrimEnd(new char[] { '"' });
                    }
                }
                // Each modifier was added with a leading '+', so trimming removes the extra
                // separator. For example, CONTROL+SHIFT+"S" builds "+CTRL+SHIFT", which becomes
                // "CTRL+SHIFT".
                sTmpShortKey = sTmpShortKey.TrimStart(new char[] { '+' });
                sTmpShortKey = sTmpShortKey.TrimEnd(new char[] { '+' });
                if (string.IsNullOrEmpty(sTmpShortKey))
                {
                    // With no modifiers, the key alone is stored: "S" for an input of "S" in
                    // quotes. With modifiers, the stored value is "CTRL+SHIFT+S".
                    menuAccelerator.AcceleratorShortcutKey = sFullShortKey;
                }
                else
                {
                    menuAccelerator.AcceleratorShortcutKey = sTmpShortKey + "+" + sFullShortKey;
                }
                return true;
            }
            return false;
        }
    }
}
