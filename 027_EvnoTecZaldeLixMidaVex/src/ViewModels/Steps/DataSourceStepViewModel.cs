/*
 * Backs a wizard step where the user picks what to extract from: either a tree of folders and
 * drawing files, or objects picked in the active drawing. The tree has two top group nodes, one
 * for folders with their files and one for loose drawings, and IncludeCurrentDrawing shows or
 * hides a shared current-drawing node in the second. Dialog work is handed to the view through
 * events whose argument objects carry an IsConfirmed flag and the chosen values back. On the first
 * entry UpdateData(false) rebuilds the tree and flags from the extraction settings, and on every
 * exit UpdateData(true) writes them back. Node change handlers keep SelectedNode, the per-leaf
 * check-state map and navigation state current, while _selectedItems holds the ctrl and shift
 * multi-selection, whose members share one parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.MidaVexBridge;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.Windows.Data;
using System.Windows.Media;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{

    /// <summary>
    /// Relies on the base WizardStepViewModel for _extractionSettings, SetProperty,
    /// OnPropertyChanged, IsFirstTimeEntering, IsCompleted and the footer action properties; this
    /// class declares none of them.
    /// </summary>
    public class DataSourceStepViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Set to the very same object as _folderGroupNode by BuildInitialGroupNodes, so folders
        /// created through GetOrCreateFolderNode land under the folder group; AddDrawings and
        /// AddFolder bail out when it is null.
        /// </summary>
        private readonly FileNodeViewModel _projectFolderNode;
        private readonly FileNodeViewModel _folderGroupNode;
        private readonly FileNodeViewModel _drawingsGroupNode;
        /// <summary>
        /// One shared node for the active drawing. UpdateCurrentDrawingNodeVisibility inserts it at
        /// index 0 of the drawings group or removes it, and UpdateData reuses it when a stored file
        /// path matches CurrentDrawingPath instead of creating a second node for that path.
        /// </summary>
        private readonly FileNodeViewModel _currentDrawingNode;
        /// <summary>
        /// Holds the two top group nodes built in the constructor; DrawingItems points at it in
        /// drawing collection mode, and GetSelectedDrawingPaths reads it directly.
        /// </summary>
        private readonly ObservableCollection<FileNodeViewModel> _drawingCollectionItems;
        /// <summary>
        /// Rebuilt from scratch by RefreshVisibleDrawingItems each time object selection mode is
        /// shown; it then holds a single header node with the current drawing as its only child.
        /// </summary>
        private readonly ObservableCollection<FileNodeViewModel> _objectSelectionItems = new ObservableCollection<FileNodeViewModel>();
        /// <summary>
        /// Check state of each leaf, keyed by the '/'-joined chain of node names from
        /// GetNodeFullPath. Nodes that have children lose their entry, so only leaves stay;
        /// different nodes with the same name chain share one key.
        /// </summary>
        private readonly Dictionary<string, bool?> _nodeSelectionStates = new Dictionary<string, bool?>();
        /// <summary>
        /// Folder nodes keyed by NormalizePath output. The comparer ignores case, so two paths
        /// differing only in letter case map to one entry even though NormalizePath keeps the case
        /// as typed.
        /// </summary>
        private readonly Dictionary<string, FileNodeViewModel> _folderLookup = new Dictionary<string, FileNodeViewModel>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// When true, deleting a folder node skips the confirmation. Seeded from bridge option 1 in
        /// the constructor, where a stored 0 means true, and set to true, with 0 stored, once the
        /// user ticks AlwaysDelete in the confirmation.
        /// </summary>
        private bool _alwaysDeleteFolders = false;
        /// <summary>
        /// Same rule as the folder flag, but for drawing nodes and bridge option 0.
        /// </summary>
        private bool _alwaysDeleteDrawings = false;

        private DataSourceMode _mode;
        private ObservableCollection<FileNodeViewModel> _drawingItems;
        private FileNodeViewModel _selectedNode;
        private bool _includeCurrentDrawing = true;
        private bool _extractFromBlocks;
        private bool _extractFromExternalReferences = true;
        private bool _includeExternalReferencesInBlockCount;
        private ExtractionScope _extractionScope = ExtractionScope.AllDrawingObjects;
        /// <summary>
        /// Ctrl and shift multi-selection. IsSupportMultiSelect keeps every entry under the same
        /// parent as the focused node; order matters because CtrlMultiSelectFlipNode inserts the
        /// focused node at index 0 and later hands selection to the last entry.
        /// </summary>
        private List<FileNodeViewModel> _selectedItems = new List<FileNodeViewModel>();

        public bool IsEditingExistingExtraction = false;

        public List<FileNodeViewModel> SelectedItems { get => _selectedItems;}

        /// <summary>
        /// Order matters here: CurrentDrawingPath must be read before the shared node takes its
        /// display name, and handlers are attached to the group nodes before
        /// UpdateCurrentDrawingNodeVisibility inserts the current drawing node, so that insert goes
        /// through NodeOnChildrenChanged. _mode starts at its default, DrawingCollection. Commands
        /// are created last, which is why every RaiseCanExecuteChanged call in the helpers uses the
        /// null-conditional operator.
        /// </summary>
        public DataSourceStepViewModel(MidaVexDataExtractionManager settings)
            : base(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_TITLE, settings)
        {
            CurrentDrawingPath = DbUtilities.GetCurrentActivateDrawingPath();
            // The display name is formatted once here; RemoveNode and CanDeleteSelected recognize
            // the current drawing by comparing node names with CurrentDrawingDisplayName, so the
            // two match only while CurrentDrawingPath keeps the value read above.
            _currentDrawingNode = new FileNodeViewModel(CurrentDrawingDisplayName, false, CurrentDrawingPath);

            _drawingCollectionItems = BuildInitialGroupNodes(
                out _projectFolderNode,
                out _folderGroupNode,
                out _drawingsGroupNode);

            DrawingItems = _drawingCollectionItems;

            foreach (var node in _drawingCollectionItems)
            {
                AttachNodeHandlers(node);
            }

            // IncludeCurrentDrawing defaults to true, so this inserts the shared node into the
            // drawings group; RefreshVisibleDrawingItems then points DrawingItems at the tree for
            // the default mode.
            UpdateCurrentDrawingNodeVisibility();
            RefreshVisibleDrawingItems();

            // The folder group has an empty full path, so NormalizePath returns it unchanged and
            // no lookup key is stored for the group itself; only folder children present at this
            // point would be registered.
            RegisterFolderNode(_projectFolderNode);

            // CanExecute predicates tie the add buttons to drawing collection mode and the object
            // picker to object selection mode; NotifyNavigationState re-raises them after a mode
            // change.
            AddDrawingCommand = new RelayCommand(_ => AddDrawings(), _ => IsDrawingCollectionMode);
            AddFolderCommand = new RelayCommand(_ => AddFolder(), _ => IsDrawingCollectionMode);
            SelectObjectsCommand = new RelayCommand(_ => SelectObjects(), _ => IsObjectSelectionMode);
            // Deletion follows the CanDeleteSelected rules, and folder settings can only be edited
            // while the focused node is a folder.
            DeleteSelectedNodeCommand = new RelayCommand(_ => DeleteSelectedNode(), _ => CanDeleteSelected);
            OpenSettingsCommand = new RelayCommand(_ => ShowExtractionSettingsDialog());
            EditFolderSettingsCommand = new RelayCommand(_ => RequestFolderSettingsEdit(), _ => SelectedNode?.IsFolder == true);
            // Each batch check command is enabled whenever the shown tree has at least one
            // non-null top node; the per-node variants then do nothing when no node is focused.
            SelectAllNodesCommand = new RelayCommand(_ => SetSelectionForAllLeaves(true), _ => HasAnyNodes());
            DeselectAllNodesCommand = new RelayCommand(_ => SetSelectionForAllLeaves(false), _ => HasAnyNodes());
            InvertSelectionCommand = new RelayCommand(_ => InvertSelectionForLeaves(), _ => HasAnyNodes());
            SelectSubNodesInSelNodeCommand = new RelayCommand(_ => SetSelectionForSelNode(true), _ => HasAnyNodes());
            DeSelectSubNodesInSelNodeCommand = new RelayCommand(_ => SetSelectionForSelNode(false), _ => HasAnyNodes());
            InvertSubNodesInSelNodeCommand = new RelayCommand(_ => InvertSelectionForSelNode(), _ => HasAnyNodes());

            // The footer button reuses OpenSettingsCommand, so it opens the same extraction
            // settings dialog.
            FooterActionLabel = SettingsButtonLabel;
            FooterActionCommand = OpenSettingsCommand;
            HasFooterAction = true;

            // Option 0 governs drawings and option 1 folders; a stored 0 means the delete
            // confirmation is skipped, matching the 0 written by DeleteSelectedNode when
            // AlwaysDelete is chosen.
            _alwaysDeleteDrawings = BridgeUtil.GetDxDelConfOption(0) == 0;
            _alwaysDeleteFolders = BridgeUtil.GetDxDelConfOption(1) == 0;
        }

        public string DrawingCollectionLabel => TextResources.DataSourceDrawingCollectionLabel;
        public string IncludeCurrentDrawingLabel => TextResources.DataSourceIncludeCurrentDrawingLabel;
        public string ObjectSelectionLabel => TextResources.DataSourceObjectSelectionLabel;
        public string BrowseButtonLabel => TextResources.DataSourceBrowseButton;
        public string SelectObjectsTooltip => TextResources.DataSourceSelectObjectsTooltip;
        public string AddDrawingButtonLabel => TextResources.DataSourceAddDrawingButtonLabel;
        public string AddFolderButtonLabel => TextResources.DataSourceAddFolderButtonLabel;
        public string DeleteButtonLabel => TextResources.DataSourceDeleteButtonLabel;
        public string SettingsButtonLabel => TextResources.DataSourceSettingsButtonLabel;
        public string DataSourceGroupHeaderLabel => TextResources.DataSourceGroupHeaderLabel;
        public string DrawingTreeLabel => TextResources.DataSourceTreeLabel;
        public string EditFolderSettingsMenuLabel => TextResources.DataSourceEditFolderSettingsMenuLabel;
        public string DeleteSelectedNodeMenuLabel => TextResources.DataSourceDeleteSelectedNodeMenuLabel;
        public string SelectAllNodesMenuLabel => TextResources.DataSourceSelectAllNodesMenuLabel;
        public string DeselectAllNodesMenuLabel => TextResources.DataSourceDeselectAllNodesMenuLabel;
        public string InvertSelectionMenuLabel => TextResources.DataSourceInvertSelectionMenuLabel;
        public ImageSource SelectObjectIcon => IconResources.SelectObjectIcon;
        public ImageSource SystemWarningIcon => IconResources.WarningIcon;

        public ObservableCollection<FileNodeViewModel> DrawingItems
        {
            get => _drawingItems;
            private set => SetProperty(ref _drawingItems, value);
        }



        public IReadOnlyDictionary<string, bool?> NodeSelectionStates => _nodeSelectionStates;

        public string CurrentDrawingPath { get; set; }
        public string CurrentDrawingDisplayName =>
            string.Format(TextResources.DataSourceCurrentDrawingFormat, CurrentDrawingPath);

        /// <summary>
        /// The setter reacts only to a real change: it shows or hides the shared current drawing
        /// node, reselects the visible collection and refreshes command and label state. RemoveNode
        /// and AddDrawingNode flip it to take out or bring in the current drawing.
        /// </summary>
        public bool IncludeCurrentDrawing
        {
            get => _includeCurrentDrawing;
            set
            {
                if (SetProperty(ref _includeCurrentDrawing, value))
                {
                    UpdateCurrentDrawingNodeVisibility();
                    RefreshVisibleDrawingItems();
                    NotifyNavigationState();
                }
            }
        }

        public bool ExtractFromBlocks
        {
            get => _extractFromBlocks;
            set => SetProperty(ref _extractFromBlocks, value);
        }

        public bool ExtractFromExternalReferences
        {
            get => _extractFromExternalReferences;
            set => SetProperty(ref _extractFromExternalReferences, value);
        }

        public bool IncludeExternalReferencesInBlockCount
        {
            get => _includeExternalReferencesInBlockCount;
            set => SetProperty(ref _includeExternalReferencesInBlockCount, value);
        }

        public ExtractionScope ExtractionScope
        {
            get => _extractionScope;
            set => SetProperty(ref _extractionScope, value);
        }

        /// <summary>
        /// Changing mode clears the ctrl/shift multi-selection and unfocuses the current node
        /// before the visible collection is swapped, so no selection from one tree carries into the
        /// other. Both radio properties are raised because each derives from this one field.
        /// </summary>
        private DataSourceMode Mode
        {
            get => _mode;
            set
            {
                if (_mode == value)
                {
                    return;
                }

                _mode = value;
                ClearAllMultiSelection();
                if (SelectedNode != null)
                {
                    SelectedNode.IsSelected = false;
                }

                OnPropertyChanged(nameof(IsDrawingCollectionMode));
                OnPropertyChanged(nameof(IsObjectSelectionMode));
                RefreshVisibleDrawingItems();
                NotifyNavigationState();
            }
        }

        /// <summary>
        /// Paired with IsObjectSelectionMode as two radio buttons over one field; setting either to
        /// false acts only while that mode is active.
        /// </summary>
        public bool IsDrawingCollectionMode
        {
            get => _mode == DataSourceMode.DrawingCollection;
            set
            {
                if (value)
                {
                    Mode = DataSourceMode.DrawingCollection;
                }
                else if (_mode == DataSourceMode.DrawingCollection)
                {
                    // Switching OFF this radio forces the other mode
                    // to avoid mode ambiguity.
                    Mode = DataSourceMode.ObjectSelection;
                }
            }
        }

        public bool IsObjectSelectionMode
        {
            get => _mode == DataSourceMode.ObjectSelection;

            set
            {
                if (value)
                {
                    Mode = DataSourceMode.ObjectSelection;
                }
                else if (_mode == DataSourceMode.ObjectSelection)
                {
                    // Switching OFF this radio forces the other mode
                    // to avoid mode ambiguity.
                    Mode = DataSourceMode.DrawingCollection;
                }
            }
        }

        public bool CanEditFolder => SelectedNode?.CanEditFolder == true;

        public bool CanEditFolderSettings => SelectedNode?.CanEditFolderSettings == true;

        public bool CanBatchSelect => SelectedNode?.CanBatchSelect == true;

        public bool IsSingleDrawing => SelectedNode?.IsSingleDrawing == true;

        /// <summary>
        /// Shown only in object selection mode when the stored handle list is empty; it reads the
        /// extractor settings directly, so the view sees a change only when NotifyNavigationState
        /// raises it.
        /// </summary>
        public bool IsShowNoSelectionWarningIcon => IsObjectSelectionMode
                                                    && _extractionSettings.DrawingDataExtractor.Settings.SelectedObjects.Count == 0;

        public string SelObjCountNotificationLabel
        {
            get
            {
                // Picks one of three resource strings by count: 0 gives the empty notice, 1 the
                // singular text, and any other count is formatted in, so 5 handles yield the
                // plural string with 5 substituted.
                int objCount = _extractionSettings.DrawingDataExtractor.Settings.SelectedObjects.Count;
                if (objCount == 0)
                {
                    return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_SELOBJ_EMPTY_NOTIFICATION;
                }
                else
                {
                    if (objCount == 1)
                    {
                        return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_SELOBJ_COUNT_NOTIFICATION_1;
                    }
                    else
                    {
                        return String.Format(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_SELOBJ_COUNT_NOTIFICATION, objCount);
                    }
                }
            }
        }

        public RelayCommand AddDrawingCommand { get; }
        public RelayCommand AddFolderCommand { get; }
        public RelayCommand SelectObjectsCommand { get; }
        public RelayCommand DeleteSelectedNodeCommand { get; }
        public RelayCommand OpenSettingsCommand { get; }
        public RelayCommand EditFolderSettingsCommand { get; }
        public RelayCommand SelectAllNodesCommand { get; }
        public RelayCommand DeselectAllNodesCommand { get; }
        public RelayCommand InvertSelectionCommand { get; }
        public RelayCommand SelectSubNodesInSelNodeCommand { get; }
        public RelayCommand DeSelectSubNodesInSelNodeCommand { get; }
        public RelayCommand InvertSubNodesInSelNodeCommand { get; }

        /// <summary>
        /// Each request event hands the view an argument object; the view model acts on the
        /// returned values only when IsConfirmed is set.
        /// </summary>
        public event EventHandler<AddFolderOptionsEventArgs> AddFolderOptionsRequested;
        public event EventHandler<AddDrawingsEventArgs> AddDrawingsRequested;
        public event EventHandler<DeleteNodeConfirmationEventArgs> DeleteNodeConfirmationRequested;
        public event EventHandler<ExtractionSettingsEventArgs> ExtractionSettingsRequested;
        public event EventHandler<FolderSettingsEditEventArgs> FolderSettingsEditRequested;
        public event EventHandler<SelectObjectsEventArgs> SelectObjectsRequested;
        public event EventHandler<FindNewDrawingsArgs> FindNewDrawingsRequested;

        /// <summary>
        /// The stored handle list is replaced, not merged, and only when the picker is confirmed;
        /// NotifyNavigationState runs either way so the count label and warning icon refresh.
        /// </summary>
        public void SelectObjects()
        {
            var args = new SelectObjectsEventArgs();
            SelectObjectsRequested?.Invoke(this, args);
            if (args.IsConfirmed)
            {
                var settings = _extractionSettings.DrawingDataExtractor.Settings;
                settings.SelectedObjects.Clear();
                settings.SelectedObjects.AddRange(args.SelectedObjectHandles);
            }

            NotifyNavigationState();
        }

        /// <summary>
        /// In object selection mode the answer is just the current drawing path, or nothing when it
        /// is excluded or blank. Otherwise every checked non-folder node of both groups is gathered
        /// by CollectSelectedFiles, with duplicates by SamePath dropped.
        /// </summary>
        public IReadOnlyList<string> GetSelectedDrawingPaths()
        {
            if (IsObjectSelectionMode)
            {
                return (IncludeCurrentDrawing && !string.IsNullOrWhiteSpace(CurrentDrawingPath))
                    ? new[] { CurrentDrawingPath }
                    : Array.Empty<string>();
            }

            var result = new List<string>();
            if (_drawingCollectionItems != null)
            {
                foreach (var node in _drawingCollectionItems)
                {
                    CollectSelectedFiles(node, result);
                }
            }
            return result;
        }

        public bool CanDeleteSelected
        {
            get
            {
                // A node can be deleted when it is focused, is not a top node and is not a file
                // inside a folder listed under the folder group. A folder directly under the
                // folder group has that group as parent rather than grandparent, so it passes; a
                // drawing inside that folder does not. In object selection mode the current
                // drawing row is also protected by comparing its name with
                // CurrentDrawingDisplayName.
                if(SelectedNode != null && !SelectedNode.IsTopNode && SelectedNode?.Parent?.Parent != _folderGroupNode
                    //do not delete current drawing
                    && (!IsObjectSelectionMode || !String.Equals(CurrentDrawingDisplayName, SelectedNode.Name)))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set only from NodeOnPropertyChanged as tree nodes report IsSelected; each change
        /// refreshes CanDeleteSelected and the delete and folder-settings commands.
        /// </summary>
        public FileNodeViewModel SelectedNode
        {
            get => _selectedNode;
            private set
            {
                if (SetProperty(ref _selectedNode, value))
                {
                    OnPropertyChanged(nameof(CanDeleteSelected));
                    DeleteSelectedNodeCommand?.RaiseCanExecuteChanged();
                    EditFolderSettingsCommand?.RaiseCanExecuteChanged();
                }
            }
        }


        /// <summary>
        /// Object selection needs at least one stored handle; drawing collection needs at least one
        /// checked file somewhere in the two groups, as HasCheckedNodes defines it.
        /// </summary>
        public override bool CanMoveNext()
        {
            if (IsObjectSelectionMode)
            {
                var settings = _extractionSettings.DrawingDataExtractor.Settings;
                return settings.SelectedObjects != null && settings.SelectedObjects.Count > 0;
            }

            return HasCheckedNodes(_drawingCollectionItems);
        }

        //視圖資料結構轉換成對應的資料提取物件
        private MidaVexFileInfo FileNodeToDxFileReference(FileNodeViewModel vm)
        {
            // Paths are stored against a base directory: the directory of the extraction settings
            // file when one is named, otherwise the drawing's own directory.
            return new MidaVexFileInfo(string.IsNullOrEmpty(_extractionSettings.Filename) ? Path.GetDirectoryName(vm.FullPath) : Path.GetDirectoryName(_extractionSettings.Filename), vm.FullPath);
        }

        //資料提取物件轉換成對應的視圖資料結構
        private FileNodeViewModel DxFileReferenceToFileNode(MidaVexFileInfo fileRef, bool isFolder)
        {
            return new FileNodeViewModel(fileRef.ToString(), isFolder);
        }

        /// <summary>
        /// Maps the four dialog settings to flag bits, with SetExtractFlags as its inverse. For
        /// example, blocks on, external references off, dependency counting off and model-space
        /// scope give Nested | ModelSpaceOnly.
        /// </summary>
        private ExtractFlags GetExtractFlags()
        {
            var flags = ExtractFlags.None;
            if (ExtractFromBlocks)
            {
                flags |= ExtractFlags.Nested;
            }
            if (ExtractFromExternalReferences)
            {
                flags |= ExtractFlags.Xref;
            }
            if (IncludeExternalReferencesInBlockCount)
            {
                flags |= ExtractFlags.XrefDependent;
            }
            if (ExtractionScope == ExtractionScope.ModelSpaceObjects)
            {
                flags |= ExtractFlags.ModelSpaceOnly;
            }
            return flags;
        }

        /// <summary>
        /// Scope is all objects unless ModelSpaceOnly is set; each assignment goes through its
        /// property setter and raises its own change notification.
        /// </summary>
        private void SetExtractFlags(ExtractFlags flags)
        {
            ExtractFromBlocks = flags.HasFlag(ExtractFlags.Nested);
            ExtractFromExternalReferences = flags.HasFlag(ExtractFlags.Xref);
            IncludeExternalReferencesInBlockCount = flags.HasFlag(ExtractFlags.XrefDependent);
            ExtractionScope = flags.HasFlag(ExtractFlags.ModelSpaceOnly)
                ? ExtractionScope.ModelSpaceObjects
                : ExtractionScope.AllDrawingObjects;
        }

        //更新資料分別保存在視圖資料結構和資料提取物件
        private void UpdateData(bool saveSettings)
        {
            // The flag chooses the direction: true writes the tree, mode and flags into the
            // extractor settings, false rebuilds the tree and flags from them. The save branch
            // returns early in both modes, and so does an object-selection load, so the tail that
            // reattaches handlers and recomputes IncludeCurrentDrawing runs only after a
            // drawing-collection load.
            var _settings = _extractionSettings.DrawingDataExtractor.Settings;
            var _drawingList = _settings.DrawingList;
            if (saveSettings)
            {
                //更新資料提取物件
                _settings.ExtractFlags = GetExtractFlags();
                 // Saving in object selection mode keeps the picked handles and stores only the
                 // current file, so a later load sees handles and reopens in this mode.
                 if (IsObjectSelectionMode)
                {
                    _drawingList.Clear();
                    _drawingList.CurrentFile = FileNodeToDxFileReference(_currentDrawingNode);
                    return;
                }
                else
                {
                    // Saving a drawing collection drops any picked handles; since the load branch
                    // picks object selection mode only when handles exist, this decides the mode
                    // next time.
                    _settings.SelectedObjects.Clear();
                    _drawingList.Clear();
                    _drawingList.CurrentFile = FileNodeToDxFileReference(_currentDrawingNode);
                    foreach (var folder in _folderGroupNode.Children)
                    {
                        // Only folders that still exist on disk are saved. Each existing file
                        // below records its state: IsChecked true goes to SelectedFiles, while
                        // false and null both go to UnSelectedFiles, so the load branch can tell
                        // known files from new ones.
                        if (!folder.IsGroupNode && folder.IsFolder && Directory.Exists(folder.FullPath))
                        {
                            MidaVexFolderInfo folderRef = new MidaVexFolderInfo(FileNodeToDxFileReference(folder),
                                folder.AutoIncludeNewDrawings,
                                folder.IncludeSubFolders,
                                folder.UseWildcardSelection,
                                folder.WildcardPattern);
                            foreach (var file in folder.Children)
                            {
                                if (!file.IsFolder && File.Exists(file.FullPath))
                                {
                                    if(file.IsChecked == true)
                                        folderRef.SelectedFiles.Add(FileNodeToDxFileReference(file));
                                    else
                                        folderRef.UnSelectedFiles.Add(FileNodeToDxFileReference(file));
                                }
                            }
                            _drawingList.AddFolder(folderRef);
                        }
                    }

                    // Loose drawings are saved when their check state is true or null and the file
                    // exists; the shared current drawing node is among these while it sits in the
                    // drawings group.
                    foreach (var file in _drawingsGroupNode.Children)
                    {
                        if (file.IsChecked != false && File.Exists(file.FullPath))
                        {
                            _drawingList.AddFile(FileNodeToDxFileReference(file));
                        }
                    }

                    // The current drawing choice is kept as a display option bit rather than in
                    // the drawing list.
                    if (IncludeCurrentDrawing)
                        _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.IncludeCurrentDrawing;
                    else
                        _extractionSettings.WizardSettings.DisplayOptions &= ~MidaVexDisplayOptions.IncludeCurrentDrawing;
                    return;
                }
            }
            else
            {
                //初始化視圖資料結構
                SetExtractFlags(_settings.ExtractFlags);

                string rootdir = "";

                if (!string.IsNullOrEmpty(_extractionSettings.Filename))
                {
                    rootdir = Path.GetDirectoryName(_extractionSettings.Filename);
                }else{
                    rootdir = Path.GetDirectoryName(CurrentDrawingPath);
                }

                // Mode is chosen by whether any handles were stored: handles mean object
                // selection, none means drawing collection.
                if (_settings.SelectedObjects.Any())
                {
                    IsObjectSelectionMode = true;

                    //避免数据提取物件中的相对目录找不到当前活动文档:需以现场位置保存
                    string resolvedCurrentPath = _drawingList.CurrentFile.Resolve(rootdir);
                    string relativeCurrentPath = _drawingList.CurrentFile.ToString();
                    string actDwgPath = DbUtilities.GetCurrentActivateDrawingPath();
                    // Handles are kept only if the active drawing matches the stored current file,
                    // either resolved against rootdir or taken as stored; otherwise they are
                    // cleared before the validity filter runs.
                    if (!SamePath(actDwgPath, resolvedCurrentPath) &&
                        !SamePath(actDwgPath, relativeCurrentPath))
                    {
                        _settings.SelectedObjects.Clear();
                    }

                    //checked if previous selected entity is valid, otherwise remove it
                    _settings.SelectedObjects = DbUtilities.GetValidHandles(_settings.SelectedObjects);
                    return;
                }
                else
                {
                    // Setting the mode swaps DrawingItems to the collection tree, and the loop
                    // empties both groups, including the shared current drawing node. Clear raises
                    // a Reset notification with no OldItems, so NodeOnChildrenChanged neither
                    // unsubscribes from nor drops states for the cleared children.
                    IsDrawingCollectionMode = true;
                    foreach (var node in DrawingItems)
                    {
                        node.Children.Clear();
                    }
                    // Folders that do not auto-include new drawings, mapped to files found on disk
                    // but not recorded at save time; these are offered to the user in one prompt
                    // below.
                    Dictionary<FileNodeViewModel, List<string>> _trackDrawings = new Dictionary<FileNodeViewModel, List<string>>();
                    foreach (var folderRef in _drawingList.Folders)
                    {
                        // Folders whose stored reference resolves to an empty path are skipped
                        // entirely.
                        var resolvedPath = folderRef.Folder.Resolve(rootdir);
                        if (!string.IsNullOrEmpty(resolvedPath))
                        {
                            var folderNode = new FileNodeViewModel(resolvedPath, true)
                            {
                                AutoIncludeNewDrawings = folderRef.LiveFolder,
                                IncludeSubFolders = folderRef.IncludeSubFolders,
                                UseWildcardSelection = folderRef.UsingWildcard,
                                WildcardPattern = folderRef.WildcardPattern
                            };

                            List<string> allFileList = new List<string>();
                            // A failed search is reported and treated as an empty listing, so only
                            // the stored files are shown for that folder.
                            try
                            {
                                allFileList = CommonUtilities.SearchTargetDrawingFiles(resolvedPath,
                                    folderRef.UsingWildcard ? folderRef.WildcardPattern : "",
                                    folderRef.IncludeSubFolders);
                            }
                            catch (Exception e)
                            {
                                RibbonUpdataEngine.NetExceptionProcess(e);
                            }

                            // Stored files are resolved and filtered to those still on disk. New
                            // drawings are listing entries not among them, compared as exact
                            // strings; for a listing {a, b, c} with a selected and b unselected,
                            // only c is new.
                            var selectedDrawingList = folderRef.SelectedFiles.Select(fileRef => fileRef.Resolve(rootdir)).Where(fp => File.Exists(fp)).ToList();
                            var unSelectedDrawingList = folderRef.UnSelectedFiles.Select(fileRef => fileRef.Resolve(rootdir)).Where(fp => File.Exists(fp)).ToList();
                            var trackFilesResolved = selectedDrawingList.Concat(unSelectedDrawingList).ToList();
                            var newDrawings = allFileList.Where(fp => !trackFilesResolved.Contains(fp)).ToList();
                            // Stored selected files come back checked and unselected ones
                            // unchecked; a folder that auto-includes new drawings takes the new
                            // ones checked straight away, while any other folder defers them to
                            // the prompt.
                            FillFolder(folderNode, selectedDrawingList, true);
                            FillFolder(folderNode, unSelectedDrawingList, false);
                            if (folderRef.LiveFolder)
                            {
                                FillFolder(folderNode, newDrawings, true);
                            }
                            else
                            {
                                if (newDrawings.Count() > 0)
                                    _trackDrawings[folderNode] = newDrawings;
                            }

                            // The folder is added to the group only after it is filled.
                            _folderGroupNode.AddChild(folderNode);
                        }
                    }

                    List<string> totalTrackDrawings = new List<string>();
                    foreach (var list in _trackDrawings.Values)
                    {
                        totalTrackDrawings.AddRange(list);
                    }
                    // All deferred files go into one prompt; on confirm, each folder gets back
                    // only the chosen paths from its own list, checked. With new files {x, y} in
                    // one folder and {z} in another and y and z chosen, the first gets y and the
                    // second z; x is not added and counts as new again on the next load.
                    if (totalTrackDrawings.Count > 0)
                    {
                        var args = new FindNewDrawingsArgs();
                        args.NewDrawingsPaths = totalTrackDrawings;
                        FindNewDrawingsRequested?.Invoke(this, args);
                        if (args.IsConfirmed)
                        {
                            foreach (var fnvm in _trackDrawings.Keys)
                            {
                                List<string> subList;
                                if (_trackDrawings.TryGetValue(fnvm, out subList))
                                {
                                    var selectItems = subList.Where(x => args.SelecetedDrawingsPaths.Contains(x));
                                    FillFolder(fnvm, selectItems.ToList(), true);
                                }
                            }
                        }
                    }

                    // Loose drawings that still exist are added to the drawings group; a file
                    // matching CurrentDrawingPath reuses the shared node instead of creating a new
                    // one.
                    foreach (var fileRef in _drawingList.Files)
                    {
                        var resolvedDrawingPath = fileRef.Resolve(rootdir);
                        if (File.Exists(resolvedDrawingPath))
                        {
                            if (SamePath(CurrentDrawingPath, resolvedDrawingPath))
                            {
                                _drawingsGroupNode.AddChild(_currentDrawingNode, true);
                            }
                            else
                            {
                                FileNodeViewModel fnvm = new FileNodeViewModel(resolvedDrawingPath, false);
                                _drawingsGroupNode.AddChild(fnvm, true);
                            }
                        }
                    }
                }
            }

            // Walks the rebuilt tree to record each leaf's check state in _nodeSelectionStates.
            foreach (var node in DrawingItems)
                AttachNodeHandlers(node);

            // IncludeCurrentDrawing is recomputed from the checked file paths by exact string
            // match, which in turn shows or hides the shared node.
            IncludeCurrentDrawing = GetSelectedDrawingPaths().Contains(CurrentDrawingPath);
            UpdateCurrentDrawingNodeVisibility();
            NotifyNavigationState();
        }

        public override void OnEnteringStep()
        {
            // The settings are read into the tree only on the first entry; later visits keep the
            // tree as the user left it.
            if (IsFirstTimeEntering)
            {
                UpdateData(false);
            }

            base.OnEnteringStep();
        }

        public override void OnLeavingStep()
        {
            // IsCompleted is taken from the tree as the user leaves it, before UpdateData(true)
            // writes that tree into the extractor settings.
            IsCompleted = CanMoveNext();

            UpdateData(true);

            base.OnLeavingStep();
        }

        private ObservableCollection<FileNodeViewModel> BuildInitialGroupNodes(
            out FileNodeViewModel projectFolderNode,
            out FileNodeViewModel folderGroupNode,
            out FileNodeViewModel drawingsGroupNode)
        {
            // Creates the folder group expanded and the drawings group collapsed; both are top
            // nodes with empty paths and no multi-select. The project folder out parameter
            // receives the folder group itself.
            folderGroupNode = new FileNodeViewModel(
                TextResources.DataSourceFolderGroupName,
                isFolder: true,
                fullPath: string.Empty,
                isGroupNode: true,
                canMultiSelect: false)
            { IsExpanded = true, IsTopNode = true };

            // Keep the folder node reference for compatibility with existing methods, but
            // the projects now act purely as grouping nodes.
            projectFolderNode = folderGroupNode;

            drawingsGroupNode = new FileNodeViewModel(
                TextResources.DataSourceDrawingsGroupName,
                isFolder: true,
                fullPath: string.Empty,
                isGroupNode: true,
                canMultiSelect: false)
            { IsTopNode = true };

            return new ObservableCollection<FileNodeViewModel>
            {
                folderGroupNode,
                drawingsGroupNode
            };
        }

        private void AttachNodeHandlers(FileNodeViewModel node)
        {
            // Subscribes to the node and its child collection, records its state, then recurses,
            // so a whole subtree is wired in one call.
            node.PropertyChanged += NodeOnPropertyChanged;
            node.Children.CollectionChanged += NodeOnChildrenChanged;
            SaveNodeSelectionState(node);
            foreach (var child in node.Children)
            {
                AttachNodeHandlers(child);
            }
        }

        private void NodeOnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added nodes are wired and their states recorded. For a removed node, only that node
            // itself is unsubscribed, but the state entries of its whole subtree are dropped.
            // Navigation and batch command state refresh after every change.
            if (e.NewItems != null)
            {
                foreach (FileNodeViewModel child in e.NewItems)
                {
                    AttachNodeHandlers(child);
                    SaveSubtreeSelectionState(child);
                }
            }

            if (e.OldItems != null)
            {
                foreach (FileNodeViewModel child in e.OldItems)
                {
                    child.PropertyChanged -= NodeOnPropertyChanged;
                    child.Children.CollectionChanged -= NodeOnChildrenChanged;
                    RemoveSubtreeSelectionState(child);
                }
            }

            NotifyNavigationState();
            UpdateSelectionCommandStates();
        }

        private void NodeOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var node = (FileNodeViewModel)sender;

            // A check change updates navigation and the stored state for that node. Selection
            // mirrors into SelectedNode: a node reporting IsSelected true becomes focused, and a
            // deselect clears SelectedNode only if that node was the focused one.
            if (e.PropertyName == nameof(FileNodeViewModel.IsChecked))
            {
                NotifyNavigationState();
                SaveNodeSelectionState(node);
            }
            else if (e.PropertyName == nameof(FileNodeViewModel.IsSelected))
            {
                if (node.IsSelected)
                {
                    SelectedNode = node;
                }
                else if (SelectedNode == node)
                {
                    SelectedNode = null;
                }
            }
        }

        private void AddDrawings()
        {
            if (_projectFolderNode == null)
            {
                return;
            }

            var args = new AddDrawingsEventArgs();
            AddDrawingsRequested?.Invoke(this, args);

            if (!args.IsConfirmed || args.SelectedDrawingPaths.Count == 0)
            {
                return;
            }

            // Each confirmed path ending in .dst, in any case, is expanded through
            // BridgeUtil.GetFileListsInSheetSet, and only its .dwg entries are kept; .dwg paths
            // are added directly and other extensions are ignored. AddDrawingNode filters
            // duplicates.
            foreach (var drawingPath in args.SelectedDrawingPaths)
            {
                if (drawingPath.EndsWith(".dst", StringComparison.OrdinalIgnoreCase))
                {
                    List<string> fileList = new List<string>();
                    BridgeUtil.GetFileListsInSheetSet(drawingPath, fileList);
                    foreach(var filePath in fileList)
                    {
                        if (filePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                        {
                            AddDrawingNode(filePath);
                        }
                    }
                }
                else if (drawingPath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    AddDrawingNode(drawingPath);
                }
            }
            NotifyNavigationState();
        }

        private void AddFolder()
        {
            if (_projectFolderNode == null)
            {
                return;
            }

            var args = new AddFolderOptionsEventArgs();
            AddFolderOptionsRequested?.Invoke(this, args);
            if (!args.IsConfirmed)
            {
                return;
            }

            FileNodeViewModel currentFolder = null;
            // A folder whose path, by SamePath, and all four options match an existing entry is
            // just focused instead of added again; a match on path alone with different options
            // adds another node. A blank path adds nothing, though navigation is still refreshed.
            if (!string.IsNullOrWhiteSpace(args.FolderPath))
            {
                foreach (var folder in _folderGroupNode.Children)
                {
                    if (SamePath(args.FolderPath, folder.FullPath)
                        && args.IncludeSubFolders == folder.IncludeSubFolders
                        && args.AutoIncludeNewDrawings == folder.AutoIncludeNewDrawings
                        && args.UseWildcardSelection == folder.UseWildcardSelection
                        && String.Equals(args.WildcardPattern, folder.WildcardPattern, StringComparison.OrdinalIgnoreCase)
                    )
                    {
                        folder.IsSelected = true;
                        return;
                    }
                }

                currentFolder = GetOrCreateFolderNode(args.FolderPath);
            }

            if (currentFolder != null)
            {
                // The dialog's options are copied onto the node, then any new drawings chosen in
                // the dialog are added checked.
                currentFolder.IncludeSubFolders = args.IncludeSubFolders;
                currentFolder.AutoIncludeNewDrawings = args.AutoIncludeNewDrawings;
                currentFolder.UseWildcardSelection = args.UseWildcardSelection;
                currentFolder.WildcardPattern = args.WildcardPattern;
            }

            if(currentFolder != null && args.SelectedNewDrawingPaths != null)
            {
                FillFolder(currentFolder, args.SelectedNewDrawingPaths, true);
            }

            NotifyNavigationState();
        }

        private void RequestFolderSettingsEdit()
        {
            if (SelectedNode?.IsFolder != true)
            {
                return;
            }

            var args = new FolderSettingsEditEventArgs(SelectedNode);
            FolderSettingsEditRequested?.Invoke(this, args);
            // On confirm, the folder's children are rebuilt from the dialog's chosen paths, all
            // checked, so earlier per-file check states are not kept; the node is then unfocused
            // through the local reference taken before the rebuild.
            if (args.IsConfirmed)
            {
                var nodeToRefresh = SelectedNode;                
                SelectedNode.Children.Clear();
                FillFolder(SelectedNode, args.SelectedNewDrawingPaths, true);
                nodeToRefresh.IsSelected = false;
                NotifyNavigationState();
            }
        }

        private void FillFolder(FileNodeViewModel folder, IList<string> SelectedNewDrawingPaths, bool isChecked)
        {
            folder.IsExpanded = true;
            // Each non-blank path becomes a child with the given check state, named by its path
            // relative to the folder, or by the full path when that comes out blank. For folder
            // C:\A and drawing C:\A\sub\x.dwg, the child is named sub\x.dwg.
            foreach (var drawingPath in SelectedNewDrawingPaths)
            {
                if (!string.IsNullOrWhiteSpace(drawingPath))
                {
                    var relativePath = GetRelativePath(folder.FullPath, drawingPath);
                    var childNode = new FileNodeViewModel(string.IsNullOrWhiteSpace(relativePath) ? drawingPath : relativePath, false, drawingPath, false, true)
                    {
                        IsChecked = isChecked
                    };
                    folder.AddChild(childNode, true);

                    if (!SamePath(CurrentDrawingPath, drawingPath))
                    {
                        // When a drawing is re-accommodated under its parent folder, drop it from the
                        // generic drawings group so the tree does not expose the same file twice.
                        var ownerDrawingNode = _drawingsGroupNode.FindChildByFullPath(drawingPath);
                        if (ownerDrawingNode != null)
                        {
                            RemoveNode(ownerDrawingNode);
                        }
                    }
                }
            }
        }

        private void DeleteSelectedNode()
        {
            var node = SelectedNode;
            if (node == null || IsGroupNodeRoot(node))
            {
                return;
            }

            // Removes the focused node and, if it belongs to the multi-selection, every other node
            // in it. The prompt is chosen by the focused node's kind and told how many nodes go:
            // 1, or the size of the multi-selection when the node is part of it. Confirming with
            // AlwaysDelete stores 0 in the matching bridge option, which the constructor reads
            // back.
            int countSelection = 1;
            if(_selectedItems.Count > 0 && _selectedItems.IndexOf(node) != -1)
            {
                countSelection = _selectedItems.Count;
            }

            if (node.IsFolder)
            {
                if (!_alwaysDeleteFolders)
                {
                    var args = new DeleteNodeConfirmationEventArgs(node.FullPath ?? node.Name, true, countSelection);
                    DeleteNodeConfirmationRequested?.Invoke(this, args);
                    if (!args.IsConfirmed)
                    {
                        return;
                    }
                    if (args.AlwaysDelete)
                    {
                        _alwaysDeleteFolders = true;
                        BridgeUtil.SetDxDelConfOption(1, 0);
                    }
                }
            }
            else
            {
                if (!_alwaysDeleteDrawings)
                {
                    var args = new DeleteNodeConfirmationEventArgs(node.FullPath ?? node.Name, false, countSelection);
                    DeleteNodeConfirmationRequested?.Invoke(this, args);
                    if (!args.IsConfirmed)
                    {
                        return;
                    }
                    if (args.AlwaysDelete)
                    {
                        _alwaysDeleteDrawings = true;
                        BridgeUtil.SetDxDelConfOption(0, 0);
                    }
                }
            }

            // The multi-selection list is cleared only after this loop, by ClearAllMultiSelection.
            RemoveNode(node);
            foreach(var selectNode in _selectedItems)
            {
                if (selectNode != node)
                {
                    RemoveNode(selectNode);
                }
            }
            ClearAllMultiSelection();
        }

        private void ShowExtractionSettingsDialog()
        {
            // Returns early with no handler. The dialog starts from the current values, which are
            // written back through the property setters only on confirm.
            if (ExtractionSettingsRequested == null)
            {
                return;
            }

            var args = new ExtractionSettingsEventArgs
            {
                ExtractFromBlocks = ExtractFromBlocks,
                ExtractFromExternalReferences = ExtractFromExternalReferences,
                IncludeExternalReferencesInBlockCount = IncludeExternalReferencesInBlockCount,
                Scope = ExtractionScope
            };

            ExtractionSettingsRequested?.Invoke(this, args);
            if (args.IsConfirmed)
            {
                ExtractFromBlocks = args.ExtractFromBlocks;
                ExtractFromExternalReferences = args.ExtractFromExternalReferences;
                IncludeExternalReferencesInBlockCount = args.IncludeExternalReferencesInBlockCount;
                ExtractionScope = args.Scope;
            }
        }

        private bool SamePath(string fp1, string fp2)
        {
            try
            {
                // Both paths are made absolute and stripped of trailing separators, then compared
                // ordinally with case, so C:\A\ equals C:\A but C:\a does not equal C:\A. A path
                // that cannot be made absolute, including null, is reported and counts as
                // different.
                var fullPath1 = Path.GetFullPath(fp1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var fullPath2 = Path.GetFullPath(fp2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return string.Equals(fullPath1, fullPath2);
            }
            catch(Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return false;
            }
        }

        /// <summary>
        /// Calculates a relative path from a base directory to a target file.
        /// </summary>
        /// <param name="basePath">The base directory path.</param>
        /// <param name="targetPath">The target file or directory path.</param>
        /// <returns>Relative file path.</returns>
        public static string GetRelativePath(string basePath, string targetPath)
        {
            // A trailing backslash makes Uri treat the base as a directory; the relative URI is
            // unescaped, so %20 becomes a space, and its slashes are turned into backslashes. Base
            // C:\A with C:\A\sub\x.dwg gives sub\x.dwg, and base C:\A\C with C:\A\B\y.dwg gives
            // ..\B\y.dwg.
            if (!basePath.EndsWith("\\")) basePath += "\\";
            var baseUri = new Uri(basePath);
            var targetUri = new Uri(targetPath);
            var relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).ToString());
            return relative.Replace('/', '\\');
        }

        private void AddDrawingNode(string drawingPath)
        {
            if (_drawingsGroupNode == null)
            {
                return;
            }

            var drawingsGroup = _drawingsGroupNode;

            // Skips a path already in the drawings group by SamePath. The current drawing is not
            // added here as a separate node; its path sets IncludeCurrentDrawing instead, which
            // inserts the shared node.
            if(_drawingsGroupNode.Children.Any(child => SamePath(drawingPath, child.FullPath)))
            {
                return;
            }

            drawingsGroup.IsExpanded = true;

            // 避免重复加入当前图
            if (SamePath(CurrentDrawingPath, drawingPath))
            {
                IncludeCurrentDrawing = true;
                return;
            }

            FileNodeViewModel nodeVM = new FileNodeViewModel(drawingPath, false, drawingPath);
            drawingsGroup.AddChild(nodeVM, true);
            AttachNodeHandlers(nodeVM);
        }

        private FileNodeViewModel GetOrCreateFolderNode(string folderPath)
        {
            if (_projectFolderNode == null)
            {
                return null;
            }

            // Blank or unusable input returns the group itself. Because the folder group's full
            // path is empty, normalizedRoot is empty, so both root comparisons are skipped and
            // each request goes to GetOrCreateExternalFolder; the relative branch runs only when
            // the root node has a path.
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return _projectFolderNode;
            }

            var normalizedPath = NormalizePath(folderPath);
            if (string.IsNullOrEmpty(normalizedPath))
            {
                return _projectFolderNode;
            }

            var normalizedRoot = NormalizePath(_projectFolderNode.FullPath);
            if (!string.IsNullOrEmpty(normalizedRoot) && string.Equals(normalizedPath, normalizedRoot, StringComparison.OrdinalIgnoreCase))
            {
                return _projectFolderNode;
            }

            if (!string.IsNullOrEmpty(normalizedRoot) && normalizedPath.StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase))
            {
                return GetOrCreateRelativeFolder(normalizedPath, normalizedRoot);
            }

            return GetOrCreateExternalFolder(normalizedPath);
        }

        private static string NormalizePath(string path)
        {
            // Blank input is returned as is. Otherwise the trimmed path is made absolute with its
            // case kept; on failure the error is reported and the trimmed text is used.
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }

            try
            {
                // 不能转换小写：服务器都是区分大小写的
                return Path.GetFullPath(path.Trim());
            }
            catch(Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return path.Trim();
            }
        }

        private void RemoveNode(FileNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // A node named like the current drawing sets IncludeCurrentDrawing to false, which, if
            // it was true, takes the shared node out of the drawings group. A node with a parent
            // leaves its parent's children, while a parentless one leaves the top collection and,
            // if separate, the visible one. Folder subtrees leave _folderLookup, and the node's
            // own selection flags are reset.
            if(String.Equals(CurrentDrawingDisplayName, node.Name))
            {
                IncludeCurrentDrawing = false;
            }

            if (node.Parent != null)
            {
                node.Parent.Children.Remove(node);
            }
            else
            {
                _drawingCollectionItems.Remove(node);
                if (!ReferenceEquals(DrawingItems, _drawingCollectionItems) && DrawingItems.Contains(node))
                {
                    DrawingItems.Remove(node);
                }
            }

            if (node.IsFolder)
            {
                UnregisterFolderRecursive(node);
            }

            // Ensure the view model visible collection stays in sync even when we mutate the collection directly.
            if (!ReferenceEquals(DrawingItems, _drawingCollectionItems) && DrawingItems.Contains(node))
            {
                DrawingItems.Remove(node);
            }

            // Clean up any lingering UI state for the removed node so the view resets immediately.
            node.IsMultiSelected = false;
            node.IsSelected = false;

            NotifyNavigationState();
        }

        private FileNodeViewModel GetOrCreateRelativeFolder(string normalizedPath, string basePath)
        {
            // Remove the folder portion of the project folder and rebuild the hierarchy for the remainder.
            var relativePath = normalizedPath.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Strips the base and walks the remaining segments, reusing folders found in
            // _folderLookup and creating, expanding and registering missing ones named by their
            // segment. With base C:\P and path C:\P\a\b, nodes for C:\P\a and then C:\P\a\b are
            // looked up or created, b under a.
            if (string.IsNullOrEmpty(relativePath))
            {
                return _projectFolderNode;
            }

            var current = _projectFolderNode;
            var currentNormalizedPath = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            foreach (var segment in relativePath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                currentNormalizedPath = NormalizePath(Path.Combine(currentNormalizedPath, segment));
                if (_folderLookup.TryGetValue(currentNormalizedPath, out var existingFolder))
                {
                    current = existingFolder;
                    continue;
                }

                var folderNode = new FileNodeViewModel(segment, true, currentNormalizedPath)
                {
                    IsExpanded = true
                };

                current.AddChild(folderNode, true);
                RegisterFolderNode(folderNode);
                current = folderNode;
            }

            return current;
        }

        private FileNodeViewModel GetOrCreateExternalFolder(string normalizedPath)
        {
            // Creates a node whose name and path are both the full normalized path, appends it to
            // the folder group and registers it; _folderLookup is not consulted first, so each
            // call adds a new node.
            var folderNode = new FileNodeViewModel(normalizedPath, true, normalizedPath)
            {
                IsExpanded = true
            };

            _projectFolderNode?.AddChild(folderNode);
            RegisterFolderNode(folderNode);

            return folderNode;
        }

        private void UpdateCurrentDrawingNodeVisibility()
        {
            if (_drawingsGroupNode == null || _currentDrawingNode == null)
            {
                return;
            }

            // Keeps the drawings group in step with IncludeCurrentDrawing: the shared node goes in
            // at index 0 so it heads the list, and removal also drops its selection.
            var containsCurrent = _drawingsGroupNode.Children.Contains(_currentDrawingNode);
            if (IncludeCurrentDrawing)
            {
                if (!containsCurrent)
                {
                    _drawingsGroupNode.Children.Insert(0, _currentDrawingNode);
                }
            }
            else if (containsCurrent)
            {
                _drawingsGroupNode.Children.Remove(_currentDrawingNode);
                _currentDrawingNode.IsSelected = false;
            }
        }

        private void NotifyNavigationState()
        {
            // Raising DrawingItems makes bindings re-read the tree; the notification label, the
            // warning icon and the add and batch commands are refreshed along with it.
            OnPropertyChanged(nameof(DrawingItems));
            OnPropertyChanged(nameof(SelObjCountNotificationLabel));
            OnPropertyChanged(nameof(IsShowNoSelectionWarningIcon));
            AddDrawingCommand?.RaiseCanExecuteChanged();
            AddFolderCommand?.RaiseCanExecuteChanged();
            SelectObjectsCommand?.RaiseCanExecuteChanged();
            UpdateSelectionCommandStates();
        }

        private void UpdateSelectionCommandStates()
        {
            SelectAllNodesCommand?.RaiseCanExecuteChanged();
            DeselectAllNodesCommand?.RaiseCanExecuteChanged();
            InvertSelectionCommand?.RaiseCanExecuteChanged();
        }

        private bool HasAnyNodes()
        {
            return DrawingItems != null && DrawingItems.Count > 0 && DrawingItems.Any(node => node != null);
        }

        public bool IsGroupNodeRoot(FileNodeViewModel node)
        {
            // True only for the two group nodes of the collection tree; the header built for
            // object selection mode is a different object and does not count.
            return node == _folderGroupNode || node == _drawingsGroupNode;
        }

        private void SetSelectionForAllLeaves(bool isChecked)
        {
            if(DrawingItems == null)
            {
                return;
            }
            
            // Only the folder group's subtree is set; loose drawings under the drawings group keep
            // their check state.
            ApplyToLeaves(_folderGroupNode, _ => isChecked);
            UpdateSelectionCommandStates();
        }

        private void SetSelectionForSelNode(bool isChecked)
        {
            // Scope depends on the focused node: a group node sets its whole subtree, a folder
            // sets its own leaves plus those of every other multi-selected node, and a file sets
            // all leaves of its parent when the parent is a folder. The drawings group is created
            // as a folder, so a focused loose drawing sets every loose drawing.
            FileNodeViewModel targetRootNode = SelectedNode;
            if (targetRootNode == null)
            {
                return;
            }

            if (IsGroupNodeRoot(targetRootNode))
            {
                ApplyToLeaves(targetRootNode, _ => isChecked);
                UpdateSelectionCommandStates();
                return;
            }

            FileNodeViewModel referFolderNode = null;

            //right clickce folder node, means that batches select all
            if (targetRootNode.IsFolder)
            {
                ApplyToLeaves(targetRootNode, _ => isChecked);

                foreach (var selectNode in _selectedItems)
                {
                    if (selectNode != targetRootNode && selectNode != null)
                    {
                        ApplyToLeaves(selectNode, _ => isChecked);
                    }
                }
                UpdateSelectionCommandStates();
                return;
            }

            //right clickce leaf node, means that select or deselect all sub nodes in parent node referFolderNode
            if (targetRootNode.Parent.IsFolder)
            {
                referFolderNode = targetRootNode.Parent;
            }

            if(referFolderNode == null)
            {
                return;
            }
            ApplyToLeaves(referFolderNode, _ => isChecked);
            UpdateSelectionCommandStates();
        }

        private void InvertSelectionForLeaves()
        {
            if (DrawingItems == null)
            {
                return;
            }

            // Inverts the folder group's leaves: true becomes false, and false or null become
            // true.
            ApplyToLeaves(_folderGroupNode, leaf => leaf.IsChecked != true);
            UpdateSelectionCommandStates();
        }

        private void InvertSelectionForSelNode()
        {
            // Uses the same scope rules as SetSelectionForSelNode; each leaf turns true unless it
            // was already true, in which case it turns false.
            FileNodeViewModel targetRootNode = SelectedNode;
            if (targetRootNode == null)
            {
                return;
            }

            if (IsGroupNodeRoot(targetRootNode))
            {
                ApplyToLeaves(targetRootNode, leaf => leaf.IsChecked != true);
                UpdateSelectionCommandStates();
                return;
            }

            FileNodeViewModel referFolderNode = null;

            //right clickce folder node, means that invert all sub nodes
            if (targetRootNode.IsFolder)
            {
                ApplyToLeaves(targetRootNode, leaf => leaf.IsChecked != true);

                foreach (var selectNode in _selectedItems)
                {
                    if (selectNode != targetRootNode && selectNode != null)
                    {
                        ApplyToLeaves(selectNode, leaf => leaf.IsChecked != true);
                    }
                }
                UpdateSelectionCommandStates();
                return;
            }

            //right clickce leaf node, means that invert all sub nodes in parent node referFolderNode
            if (targetRootNode.Parent.IsFolder)
            {
                referFolderNode = targetRootNode.Parent;
            }

            if (referFolderNode == null)
            {
                return;
            }
            ApplyToLeaves(referFolderNode, leaf => leaf.IsChecked != true);
            UpdateSelectionCommandStates();
        }

        private void ApplyToLeaves(FileNodeViewModel node, Func<FileNodeViewModel, bool> selector)
        {
            if (node == null)
            {
                return;
            }

            // A node with no children counts as a leaf, so an empty folder node also gets the
            // selector's result; nodes with children are never set directly, only their leaves.
            if (!node.HasChildren)
            {
                node.IsChecked = selector(node);
                return;
            }

            foreach (var child in node.Children)
            {
                ApplyToLeaves(child, selector);
            }
        }

        private void CollectSelectedFiles(FileNodeViewModel node, IList<string> accumulator)
        {
            if (node == null)
            {
                return;
            }

            // Checked non-folder nodes are added by FullPath, or by Name when FullPath is null,
            // and a path already present by SamePath is skipped. Folders are traversed but not
            // added, even when checked.
            if (!node.IsFolder && node.IsChecked == true)
            {
                if (!accumulator.Any(fp => SamePath(fp, node.FullPath)))
                    accumulator.Add(node.FullPath ?? node.Name);
            }

            foreach (var child in node.Children)
            {
                CollectSelectedFiles(child, accumulator);
            }
        }

        private void RegisterFolderNode(FileNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // Registers the node and every folder below it; the indexer overwrites, so of two
            // nodes with the same normalized path the last one registered wins.
            var normalizedPath = NormalizePath(node.FullPath ?? node.Name);
            if (!string.IsNullOrEmpty(normalizedPath))
            {
                _folderLookup[normalizedPath] = node;
            }

            foreach (var child in node.Children)
            {
                if (child.IsFolder)
                {
                    RegisterFolderNode(child);
                }
            }
        }

        private void UnregisterFolderNode(FileNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // Removes the entry for the node's normalized path, whichever node that entry
            // currently points to.
            var normalizedPath = NormalizePath(node.FullPath ?? node.Name);
            if (!string.IsNullOrEmpty(normalizedPath))
            {
                _folderLookup.Remove(normalizedPath);
            }
        }

        private void UnregisterFolderRecursive(FileNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            UnregisterFolderNode(node);
            foreach (var child in node.Children)
            {
                if (child.IsFolder)
                {
                    UnregisterFolderRecursive(child);
                }
            }
        }

        private bool HasCheckedNodes(IEnumerable<FileNodeViewModel> nodes)
        {
            if (nodes == null)
            {
                return false;
            }

            // True when any checked non-folder node exists at any depth. A checked folder counts
            // only through its children: a folder checked with only unchecked files below gives
            // false.
            foreach (var node in nodes)
            {
                if (node.IsChecked == true)
                {
                    if (!node.IsFolder)
                    {
                        return true;
                    }

                    if (HasCheckedNodes(node.Children))
                    {
                        return true;
                    }
                }
                else if (HasCheckedNodes(node.Children))
                {
                    return true;
                }
            }

            return false;
        }

        private void SaveNodeSelectionState(FileNodeViewModel node)
        {
            var key = GetNodeFullPath(node);
            // Nodes with children lose any stored entry; leaves store IsChecked, null included.
            if(node.HasChildren)
            {
                _nodeSelectionStates.Remove(key);
                return;
            }
            
            _nodeSelectionStates[key] = node.IsChecked;
        }

        private void SaveSubtreeSelectionState(FileNodeViewModel node)
        {
            SaveNodeSelectionState(node);
            foreach (var child in node.Children)
            {
                SaveSubtreeSelectionState(child);
            }
        }

        private void RemoveSubtreeSelectionState(FileNodeViewModel node)
        {
            var key = GetNodeFullPath(node);
            _nodeSelectionStates.Remove(key);
            foreach (var child in node.Children)
            {
                RemoveSubtreeSelectionState(child);
            }
        }

        private string GetNodeFullPath(FileNodeViewModel node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            // Builds the key from the node's name up through each parent; the Stack enumerates
            // last-pushed first, so names join root first, giving G/C:\A/x.dwg for file x.dwg in
            // folder C:\A under a group named G.
            var segments = new Stack<string>();
            FileNodeViewModel current = node;
            while (current != null)
            {
                segments.Push(current.Name);
                current = current.Parent;
            }

            return string.Join("/", segments);
        }

        private enum DataSourceMode
        {
            /// <summary>
            /// DrawingCollection is the first member and so the default value of _mode.
            /// </summary>
            DrawingCollection,
            ObjectSelection
        }

        private void RefreshVisibleDrawingItems()
        {
            // Object selection mode gets a fresh one-branch tree on each call: a header copying
            // the drawings group's name and path, with one child for the current drawing when its
            // path is not blank. Otherwise the collection tree is shown again with its state
            // intact.
            if(IsObjectSelectionMode)
            {
                _objectSelectionItems.Clear();

                FileNodeViewModel current = new FileNodeViewModel(_drawingsGroupNode?.Name ?? DrawingTreeLabel, true, _drawingsGroupNode?.FullPath,
                    true)
                { IsTopNode = true, IsExpanded = true };

                if (!string.IsNullOrWhiteSpace(CurrentDrawingPath))
                {
                    FileNodeViewModel child = new FileNodeViewModel(CurrentDrawingDisplayName, false, CurrentDrawingPath);
                    current.AddChild(child, true);
                    AttachNodeHandlers(child);
                }
                AttachNodeHandlers(current);
                _objectSelectionItems.Add(current);

                DrawingItems = _objectSelectionItems;
            }
            else
            {
                DrawingItems = _drawingCollectionItems;
            }

            UpdateSelectionCommandStates();
        }

        public bool IsSupportMultiSelect(FileNodeViewModel fnvm)
        {
            // A node may join the multi-selection only if it shares a parent with the focused node
            // and with every node already in the set.
            if (SelectedNode != null && SelectedNode.Parent != fnvm.Parent)
            {
                return false;
            }
            foreach(var item in _selectedItems)
            {
                if (item.Parent != fnvm.Parent)
                {
                    return false;
                }
            }
            return true;
        }

        public void CtrlMultiSelectFlipNode(FileNodeViewModel fnvm)
        {
            if (!IsSupportMultiSelect(fnvm))
            {
                return;
            }

            // Toggles a node in or out of the set. A node joining gets IsSelected, and a focused
            // node not yet in the set is pulled in at index 0 first. A focused node leaving hands
            // IsSelected to the last remaining entry. With A focused, ctrl-clicking B gives [A, B]
            // with B selected; ctrl-clicking B again leaves [A] and sets A's IsSelected.
            if (fnvm.IsMultiSelected || fnvm.IsSelected)
            {
                fnvm.IsMultiSelected = false;
            }
            else
            {               
                fnvm.IsMultiSelected = true;
            }

            //multi-select set: nodes were ctrl-clicked ever
            int index = _selectedItems.IndexOf(fnvm);

            if(fnvm.IsMultiSelected)
            {
                if (index == -1)
                {
                    _selectedItems.Add(fnvm);
                }

                if (SelectedNode != null && _selectedItems.IndexOf(SelectedNode) == -1)
                {
                    SelectedNode.IsMultiSelected = true;
                    _selectedItems.Insert(0, SelectedNode);
                    fnvm.IsSelected = true;
                }
                else
                {
                    fnvm.IsSelected = true;
                }
            }
            else
            {
                if (index != -1)
                {
                    _selectedItems.RemoveAt(index);
                }

                if (SelectedNode == fnvm)
                {
                    fnvm.IsSelected = false;

                    if (_selectedItems.Count > 0)
                    {
                       _selectedItems.Last().IsSelected = true;
                    }
                }
            }
        }

        public bool IsSupportRangeSelect(FileNodeViewModel fnvm)
        {
            // Range selection needs a focused anchor other than the clicked node, with both
            // sharing one parent.
            if(fnvm == SelectedNode)
            {
                return false;
            }

            if (SelectedNode != null && SelectedNode.Parent == fnvm.Parent)
            {
                return true;
            }

            return false;
        }

        public void ShiftMultiSelectToAnchor(FileNodeViewModel fnvm)
        {
            // With no focused node, the click just selects. Otherwise the run between the anchor
            // and the clicked node in their parent's child list, both ends included, replaces the
            // multi-selection, and the clicked node becomes selected. An anchor at index 4 and a
            // click at index 1 select items 1 to 4.
            if(SelectedNode == null)
            {
                fnvm.IsSelected = true;
                return;
            }

            //操作节点不能是单选节点，操作节点必须与单选节点同级且有多节点
            if (!IsSupportRangeSelect(fnvm))
            {
                return;
            }

            ObservableCollection<FileNodeViewModel> children = fnvm.Parent.Children;

            int index1 = children.IndexOf(SelectedNode);
            int index2 = children.IndexOf(fnvm);

            if (index1 == -1 || index2 == -1)
            {
                return;
            }

            //reassign left and right border
            if (index1 > index2)
            {
                int tmp = index1;
                index1 = index2;
                index2 = tmp;
            }

            //redraw multi-select field
            ClearAllMultiSelection();

            for (int index = index1; index <= index2; index++)
            {
                _selectedItems.Add(children[index]);
                children[index].IsMultiSelected = true;
            }
            fnvm.IsSelected = true;
        }

        public bool NodeInMultiSelection(FileNodeViewModel fnvm)
        {
            // Membership is tested by reference in _selectedItems.
            return _selectedItems.IndexOf(fnvm) != -1 ? true : false;
        }

        public void ClearAllMultiSelection()
        {
            // Resets the flag on each member before emptying the list; the focused node keeps its
            // IsSelected state.
            foreach(var item in _selectedItems)
            {
                item.IsMultiSelected = false;
            }
            _selectedItems.Clear();
        }
    }
}
