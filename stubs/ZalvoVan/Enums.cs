// Stand-in for the host's ribbon core (EvnoTec.*): the enums that ZalvoVan's files use, with the values they name.
using System;

namespace EvnoTec
{
  public enum RibbonResizePass { ResizeItemWidth, HideText, ChangeImageSize, CollapseItem, CollapsePanel }
  [Flags]
  public enum RibbonResizeStyles
  {
    None = 0, NeverResizeItemWidth = 1, NeverHideText = 2, NeverChangeImageSize = 4, NeverCollapseItem = 8,
    NeverCollapsePanel = 16, NeverTrimTitle = 32
  }
  [Flags]
  public enum RibbonItemResizeStyles { None = 0, HideText = 1, ChangeSize = 2, Collapse = 4 }
  public enum RibbonItemSize { Standard, Large, Compact }
  public enum RibbonFoldPanelSize { Small, Medium, Large }
  public enum RibbonFoldPanelResizeStyle { Default, NoResize }
  [Flags]
  public enum RibbonRowPanelResizeStyle { Default = 0, NoResize = 1, NeverShrink = 2, NeverHideText = 4, NeverWrap = 8 }
  [Flags]
  public enum RibbonSupportedSubPanelStyle { None = 0, RibbonRowPanel = 1, RibbonFlowPanel = 2 }
  public enum RibbonDock { Top, Left, Right, Floating }
  public enum PanelTitleBarDock { Left, Right }
  [Flags]
  public enum RibbonLockModes { None = 0, LockFloatingPanels = 1, LockTabs = 2 }
  [Flags]
  public enum RibbonDragDropOptions { None = 0, DisallowPanelDropInTab = 1 }
  public enum RibbonPanelAnimationMode { None, Fade }
  public enum RibbonItemHost { Ribbon, ApplicationMenu, StatusBar, QuickAccessToolBar }
  [Flags]
  public enum RibbonItemHostControls { None = 0, Ribbon = 1, ToolBar = 2, All = Ribbon | ToolBar }
  public enum RibbonHostEventTargets { All, Visible }
  public enum RibbonItemEnumeratorOption { None, MainPanelItems }
  public enum RibbonListButtonStyle { SplitButton, MenuButton, RadioButtonGroup }
  public enum RibbonSeparatorStyle { Line, Spacer, Invisible }
  public enum KeyTipComponent { Ribbon, ApplicationMenu, QuickAccessToolBar, RibbonTabList }
  public enum DocumentListType { RecentDocuments, OpenDocuments }
  public enum DocumentView { Icons, SmallImages, LargeImages }
  public enum DocumentGroupBy { Ordered, AccessDate, Size, Type }
  public enum DocumentGroupByItems { All, Pinned }
  [Flags]
  public enum DocumentItemToolTipAttributes
  {
    None = 0, DateModified = 1, VersionInfo = 2, LastSavedBy = 4, CurrentlyOpenBy = 8,
    All = DateModified | VersionInfo | LastSavedBy | CurrentlyOpenBy
  }
  public enum DragDropResult { None, DropCopied, DropMoved }
  public enum CommandHandlerOption { Default, NeverCallCanExecute, CallCanExecuteForVisibleOnly }
  public enum ResizeStyle { ResizeEqually, ResizeByPriority }
  public enum Themes { Light, Dark }
  public enum TaskDialogIcon { None, Warning, Error, Information, Shield }
  public enum QuickAccessStandardCommands { Undo, Redo }
}

namespace EvnoTec.Internal.Windows
{
  public enum RibbonAutoHideMode { None, CollapsePanels, CollapseFrame, HidePanel, HidePanelBar }
}

namespace EvnoTec.Windows
{
  public enum KeyTipLevel
  {
    None, Tab, PanelBar, Panel, ApplicationMenu, ApplicationMenuPopup, QuickAccessToolBarOverflow, TabListOverflow, InFlux
  }
  public enum ToolboxSettingButtonStyle { IconAndText, IconOnly, TextOnly }
}

namespace EvnoTec.Internal.Windows.ToolBars
{
  public enum ToolBarPopupPlacementMode { Top, Bottom }
}
