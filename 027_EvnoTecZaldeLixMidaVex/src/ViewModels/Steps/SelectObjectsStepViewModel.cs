/*
 * Runs a wizard step where the user checks which drawing object types to extract and narrows the
 * list by kind, by attributes and by use. On entry, stored display options are loaded into the
 * filter fields and the rows are rebuilt from the extractor's type definitions, pre-checking names
 * saved in the wizard settings. On leave, options, aliases and the checked, visible names are
 * written back. A collection view over Objects applies FilterObject, and filter changes end in a
 * Refresh of that view. ShowAllTypes and the three kind flags keep each other in sync, guarded by
 * _isSynchronizingTypeFlags so a bulk change refreshes once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using ElmeRia.Properties;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Models;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>
    /// Carries a confirmation flag and a list of object handles; the list starts empty rather than
    /// null.
    /// </summary>
    public class SelectObjectsEventArgs : EventArgs
    {
        public bool IsConfirmed;
        public List<Handle> SelectedObjectHandles = new List<Handle>();
    }

    public class SelectObjectsStepViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Default view of Objects, created once in the constructor, with FilterObject as its
        /// filter.
        /// </summary>
        private readonly ICollectionView _objectsView;
        /// <summary>
        /// While true, SetTypeFilterFlag skips the ShowAllTypes resync and view refresh, so a bulk
        /// update does them once at the end.
        /// </summary>
        private bool _isSynchronizingTypeFlags = false;
        private bool _showAllTypes = true;
        private bool _showCommonBlocks = true;
        private bool _showIfcBlocks = true;
        private bool _showNonBlocks = true;
        private bool _onlyBlocksWithAttributes;
        private bool _onlyShowInUseObjects = true;
        private SelectableObjectItem _selectedObject = null;
        /// <summary>
        /// Set between startGroupEdit and endGroupEdit to silence per-item HasSelectedObjects
        /// notifications during bulk changes.
        /// </summary>
        private bool _pauseNotify = false;

        #region properties

        public ObservableCollection<SelectableObjectItem> Objects { get; } =
            new ObservableCollection<SelectableObjectItem>();

        public ICollectionView ObjectsView => _objectsView;
        public string SelectionColumnLabel => string.Empty;
        public string ObjectsInstructionLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_INSTRUCTION;
        public string ObjectsHeader => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_HEADER;
        public string DisplayOptionsHeader => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_DISPLAY_OPTIONS;
        public string ShowAllTypesLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_SHOW_ALL_TYPES;
        public string ShowCommonBlocksLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_COMMON_BLOCKS;
        public string ShowIfcBlocksLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_IFC_BLOCKS;
        public string ShowNonBlocksLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_NON_BLOCKS;
        public string OnlyBlocksWithAttributesLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_ONLY_ATTR_BLOCKS;
        public string OnlyInUseObjectsLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_ONLY_IN_USE;
        public string ObjectsColumnLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_COLUMN_OBJECT;
        public string DisplayNameColumnLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_COLUMN_DISPLAYNAME;
        public string ObjectTypeColumnLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_COLUMN_TYPE;
        public string SelectAllMenuLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_SELECT_ALL;
        public string SelectNoneMenuLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_SELECT_NONE;
        public string InvertSelectionMenuLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_INVERT;
        public string EditDisplayNameMenuLabel => ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_EDIT_NAME;

        public RelayCommand SelectAllObjectsCommand { get; }
        public RelayCommand SelectNoneObjectsCommand { get; }
        public RelayCommand InvertSelectionCommand { get; }
        public RelayCommand EditDisplayNameCommand { get; }

        public bool ShowAllTypes
        {
            get => _showAllTypes;
            set
            {
                // Nothing else runs when SetProperty reports no change.
                if (!SetProperty(ref _showAllTypes, value))
                    return;

                _isSynchronizingTypeFlags = true;
                // Only the common-block flag passes affectsCommonBlocks, so clearing it through
                // this path also clears OnlyBlocksWithAttributes.
                SetTypeFilterFlag(ref _showCommonBlocks, value, nameof(ShowNormalBlocks), true);
                SetTypeFilterFlag(ref _showIfcBlocks, value, nameof(ShowIfcBlocks));
                SetTypeFilterFlag(ref _showNonBlocks, value, nameof(ShowNonBlocks));
                _isSynchronizingTypeFlags = false;
                // One refresh after all three flags are set, instead of one per flag.
                RefreshObjectsView();
            }
        }

        public bool ShowNormalBlocks
        {
            get => _showCommonBlocks;
            set => SetTypeFilterFlag(ref _showCommonBlocks, value, nameof(ShowNormalBlocks), true);
        }

        public bool ShowIfcBlocks
        {
            get => _showIfcBlocks;
            set => SetTypeFilterFlag(ref _showIfcBlocks, value, nameof(ShowIfcBlocks));
        }

        public bool ShowNonBlocks
        {
            get => _showNonBlocks;
            set => SetTypeFilterFlag(ref _showNonBlocks, value, nameof(ShowNonBlocks));
        }

        public bool OnlyBlocksWithAttributes
        {
            get => _onlyBlocksWithAttributes;
            set
            {
                // The attribute filter applies only to common blocks, so while they are hidden the
                // value is forced to false.
                if (!ShowNormalBlocks && value)
                    value = false;

                if (SetProperty(ref _onlyBlocksWithAttributes, value))
                    RefreshObjectsView();
            }
        }

        public bool OnlyShowInUseObjects
        {
            get => _onlyShowInUseObjects;
            set
            {
                if (SetProperty(ref _onlyShowInUseObjects, value))
                    RefreshObjectsView();
            }
        }

        public bool CanFilterCommonBlockAttributes => ShowNormalBlocks;

        /// <summary>
        /// Counts only checked items that also pass the current filter; with one checked item
        /// hidden by ShowNonBlocks = false and no other checks, this is false and the step cannot
        /// move on.
        /// </summary>
        public bool HasSelectedObjects => Objects.Any(o => o.IsChecked && FilterObject(o));

        public SelectableObjectItem SelectedObject
        {
            get => _selectedObject;
            set
            {
                // Keeps the edit command's enabled state following the selection; the null check
                // covers a call before the command exists.
                if (SetProperty(ref _selectedObject, value)) EditDisplayNameCommand?.RaiseCanExecuteChanged();
            }
        }

        #endregion

        public SelectObjectsStepViewModel(MidaVexDataExtractionManager settings)
            : base(ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TITLE, settings)
        {
            // Sets all kind flags to true and notifies the bindings before the view is created.
            InitializeTypeFilters();

            // Objects is still empty here; rows get their handler when InitializeObjects adds
            // them.
            foreach (var item in Objects) item.PropertyChanged += OnObjectPropertyChanged;
            _objectsView = CollectionViewSource.GetDefaultView(Objects);
            _objectsView.Filter = FilterObject;

            // The select-all, select-none and invert commands are enabled whenever the list has at
            // least one row, visible or not.
            SelectAllObjectsCommand = new RelayCommand(_ => { SetSelectionForAll(true); }, _ => Objects.Any());

            SelectNoneObjectsCommand = new RelayCommand(_ => { SetSelectionForAll(false); }, _ => Objects.Any());

            InvertSelectionCommand = new RelayCommand(_ => { InvertSelection(); }, _ => Objects.Any());

            EditDisplayNameCommand = new RelayCommand(_ => { OnEditDisplayNameRequested(); },
                _ => SelectedObject != null);
        }

        public override bool CanMoveNext() => HasSelectedObjects;

        public override void OnEnteringStep()
        {
            InitializeWizardSettings();
            InitializeObjects();
            // Stored display options are loaded before the rows are added, so each added row is
            // filtered with those options.
            base.OnEnteringStep();
        }

        public override void OnLeavingStep()
        {
            // Completion is read before CommitSettings rewrites the settings from the same filter
            // and check state.
            IsCompleted = CanMoveNext();
            CommitSettings();
        }

        public event EventHandler EditDisplayNameRequested;

        /// <summary>
        /// The in-use test runs first; then an item with IsIfcBlock is judged by ShowIfcBlocks
        /// alone, even if IsBlock also holds, and the attribute test applies only to the remaining
        /// blocks.
        /// </summary>
        private bool FilterObject(object item)
        {
            if (!(item is SelectableObjectItem viewObjectItem))
                return false;

            if (!viewObjectItem.IsInUse && OnlyShowInUseObjects) return false;

            if (viewObjectItem.IsIfcBlock)
            {
                if (!ShowIfcBlocks) return false;
            }
            else if (viewObjectItem.IsBlock)
            {
                if (!ShowNormalBlocks) return false;
                if (OnlyBlocksWithAttributes && !viewObjectItem.HasAttributes) return false;
            }
            else
            {
                if (!ShowNonBlocks) return false;
            }

            return true;
        }

        private void RefreshObjectsView()
        {
            _objectsView?.Refresh();
        }
        /// <summary>
        /// Must be paired with endGroupEdit, or checkbox changes stop updating HasSelectedObjects.
        /// </summary>
        public void startGroupEdit()
        {
            _pauseNotify = true;
        }
        public void endGroupEdit()
        {
            _pauseNotify = false;
            // One notification covers every item changed while paused.
            OnPropertyChanged(nameof(HasSelectedObjects));
        }

        private void SetSelectionForAll(bool isSelected)
        {
            startGroupEdit();
            foreach (var item in Objects)
            {
                // IsSelected and IsChecked are both set, and the changes reach hidden rows too.
                item.IsSelected = isSelected;
                item.IsChecked = isSelected;
            }
            endGroupEdit();
        }

        private void InvertSelection()
        {
            startGroupEdit();
            foreach (var item in Objects)
            {
                item.IsSelected = !item.IsSelected;
                // Each row's checked state is flipped on its own, so with three rows checked,
                // checked and unchecked the result is unchecked, unchecked, checked.
                item.IsChecked = !item.IsChecked;
            }
            endGroupEdit();
        }

        private void OnEditDisplayNameRequested()
        {
            EditDisplayNameRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the fields directly, without setters, so no per-flag notification or refresh
        /// happens; only SyncShowAllTypesFlag may notify ShowAllTypes.
        /// </summary>
        private void InitializeWizardSettings()
        {
            _showCommonBlocks = _extractionSettings.WizardSettings.DisplayOptions.HasFlag(MidaVexDisplayOptions.Block);
            _showIfcBlocks = _extractionSettings.WizardSettings.DisplayOptions.HasFlag(MidaVexDisplayOptions.IfcBlock);
            _showNonBlocks =
                _extractionSettings.WizardSettings.DisplayOptions.HasFlag(MidaVexDisplayOptions.NonBlock);
            SyncShowAllTypesFlag();
            _onlyBlocksWithAttributes =
                _extractionSettings.WizardSettings.DisplayOptions.HasFlag(MidaVexDisplayOptions.BlockWithAttributeOnly);
            _onlyShowInUseObjects = _extractionSettings.WizardSettings.DisplayOptions.HasFlag(MidaVexDisplayOptions.DisplayUsedTypesOnly);
        }

        private void InitializeObjects()
        {
            Objects.Clear();

            // On first entry with no stored selection, every in-use type is pre-selected by its
            // GlobalName, so the rows below start checked.
            if (IsFirstTimeEntering && _extractionSettings.WizardSettings.SelectedTypeNames.Count == 0)
                foreach (var item in _extractionSettings.DrawingDataExtractor.AllTypesAndProperties)
                {
                    if (item != null)
                        if (item.IsInUse)
                        {
                            var name = item.GlobalName;
                            _extractionSettings.WizardSettings.SelectedTypeNames.Add(name);
                        }
                }

            foreach (var type in _extractionSettings.DrawingDataExtractor.AllTypesAndProperties)
                if (type != null)
                {
                    var name = type.GlobalName;
                    var displayName = type.DisplayName;
                    // A stored alias wins; with none, the alias equals the display name.
                    var alias = _extractionSettings.WizardSettings.TypeNameAlias.TryGetValue(name, out var result)
                        ? result
                        : displayName;
                    SelectableObjectItem.Type objectType = SelectableObjectItem.Type.NonBlock;

                    // IFC type definitions are tested first and become IfcBlock; other block
                    // reference definitions become NormalBlock; anything else stays NonBlock.
                    if (type is MidaVexIfcTypeDef)
                        objectType = SelectableObjectItem.Type.IfcBlock;
                    else if (type is MidaVexBlockReferenceTypeDef)
                        objectType = SelectableObjectItem.Type.NormalBlock;
                    // Only block reference definitions can report attributes; other types always
                    // get false.
                    bool hasAttr = type is MidaVexBlockReferenceTypeDef blockTypeDef ? blockTypeDef.HasAttribute : false;
                    bool isUsing = type.IsInUse;
                    var isSeleted = _extractionSettings.WizardSettings.SelectedTypeNames.Contains(name);
                    var item = new SelectableObjectItem(name, displayName, alias,
                           objectType, hasAttr, isUsing)
                    {
                        IsSelected = false,
                        IsChecked = isSeleted
                    };
                    // Lets checkbox changes on this row update HasSelectedObjects.
                    item.PropertyChanged += OnObjectPropertyChanged;
                    Objects.Add(item);
                }
        }

        private void CommitSettings()
        {
            // The flags are rebuilt from zero, so any option not set below is cleared.
            _extractionSettings.WizardSettings.DisplayOptions = MidaVexDisplayOptions.None;
            if (_showCommonBlocks)
                _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.Block;
            if (_showIfcBlocks)
                _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.IfcBlock;
            if (_showNonBlocks)
                _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.NonBlock;
            if (_onlyBlocksWithAttributes)
                _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.BlockWithAttributeOnly;
            if (_onlyShowInUseObjects)
                _extractionSettings.WizardSettings.DisplayOptions |= MidaVexDisplayOptions.DisplayUsedTypesOnly;

            // Both collections are rebuilt from the current rows.
            _extractionSettings.WizardSettings.SelectedTypeNames.Clear();
            _extractionSettings.WizardSettings.TypeNameAlias.Clear();

            foreach (var oitem in Objects)
                if (oitem != null && !string.IsNullOrEmpty(oitem.GlobalName))
                {
                    // An alias is kept only when it differs from DisplayName, so a row whose
                    // DisplayName and Alias are both "Door" stores nothing.
                    if (string.Compare(oitem.DisplayName, oitem.Alias) != 0)
                        _extractionSettings.WizardSettings.TypeNameAlias.Add(oitem.GlobalName, oitem.Alias);

                    // Checked rows hidden by the current filter are dropped from the saved
                    // selection.
                    if (FilterObject(oitem) && oitem.IsChecked)
                        _extractionSettings.WizardSettings.SelectedTypeNames.Add(oitem.GlobalName);
                }
        }

        private void InitializeTypeFilters()
        {
            // The guard suppresses side effects while fields are set; notifications are raised
            // after it is cleared.
            _isSynchronizingTypeFlags = true;
            _showCommonBlocks = true;
            _showIfcBlocks = true;
            _showNonBlocks = true;
            _showAllTypes = true;
            _isSynchronizingTypeFlags = false;

            OnPropertyChanged(nameof(ShowNormalBlocks));
            OnPropertyChanged(nameof(ShowIfcBlocks));
            OnPropertyChanged(nameof(ShowNonBlocks));
            OnPropertyChanged(nameof(ShowAllTypes));
            OnPropertyChanged(nameof(CanFilterCommonBlockAttributes));
        }

        private void OnObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_pauseNotify)
                return;

            if (e.PropertyName == nameof(SelectableObjectItem.IsChecked))
            {
                OnPropertyChanged(nameof(HasSelectedObjects));
            }
        }

        /// <summary>
        /// Sets one kind flag, notifies its binding and, for common blocks, also
        /// CanFilterCommonBlockAttributes, clearing the attribute filter when blocks are hidden.
        /// Outside a bulk update it resyncs ShowAllTypes and refreshes the view.
        /// </summary>
        private void SetTypeFilterFlag(ref bool field, bool value, string propertyName,
            bool affectsCommonBlocks = false)
        {
            // An unchanged value raises no notification and triggers no refresh.
            if (field == value)
                return;

            field = value;
            OnPropertyChanged(propertyName);

            if (affectsCommonBlocks)
            {
                OnPropertyChanged(nameof(CanFilterCommonBlockAttributes));
                if (!value && _onlyBlocksWithAttributes)
                {
                    _onlyBlocksWithAttributes = false;
                    OnPropertyChanged(nameof(OnlyBlocksWithAttributes));
                }
            }

            if (_isSynchronizingTypeFlags)
                return;

            // With all three kinds shown, hiding IFC blocks here turns ShowAllTypes to false.
            SyncShowAllTypesFlag();
            RefreshObjectsView();
        }

        private void SyncShowAllTypesFlag()
        {
            // ShowAllTypes is true only when all three kind flags are true.
            var allTypes = _showCommonBlocks && _showIfcBlocks && _showNonBlocks;
            // Notifies only on an actual change.
            if (_showAllTypes == allTypes)
                return;

            _showAllTypes = allTypes;
            OnPropertyChanged(nameof(ShowAllTypes));
        }
    }
}
