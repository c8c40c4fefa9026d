/*
 * Drives the wizard step where the user picks which object properties to extract. On entry it
 * flattens the properties of every selected object type into one deduplicated list plus a list of
 * category filters, taking check states, aliases and hidden flags from the wizard settings. On
 * leaving it writes the checked properties, aliases and unchecked categories back and passes them
 * to the extractor settings. A filtered collection view shows only properties that are not hidden
 * and whose category name is checked, and the commands act either on that view or on a whole
 * category. Changes to item IsSelected and filter IsChecked come back through PropertyChanged
 * handlers, which refresh the view and re-raise HasSelectedProperties, the value that decides
 * whether the wizard can move on. OnEnteringStep must run before any view-based command is
 * evaluated, since the view is created only there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Models;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>
    /// View model backing the property selection step of the wizard.
    /// </summary>
    public class SelectPropertiesStepViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectPropertiesStepViewModel(MidaVexDataExtractionManager settings)
            : base(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_TITLE, settings)
        {
            // Both show commands can always execute; SetShowSelectedOnly itself does nothing when
            // no category filter is checked.
            ShowSelectedOnlyCommand = new RelayCommand((_) => {SetShowSelectedOnly(true);}, (_) => true);
            ShowAllPropertiesCommand = new RelayCommand((_) => { SetShowSelectedOnly(false);}, (_) => true);

            // These three act on the filtered view, so they are enabled only while it shows at
            // least one property; RefreshPropertiesView re-raises their CanExecuteChanged whenever
            // the view is refreshed.
            SelectAllPropertiesCommand = new RelayCommand((_) => SetVisibleSelection(true), (_) => CanChangeVisibleSelection());
            DeselectAllPropertiesCommand = new RelayCommand((_) => SetVisibleSelection(false), (_) => CanChangeVisibleSelection());
            InvertSelectionCommand = new RelayCommand((_) => InvertVisibleSelection(), (_) => CanChangeVisibleSelection());
            // Enabled only while there is a current row; the SelectedProperty setter re-raises its
            // CanExecuteChanged.
            EditDisplayNameCommand = new RelayCommand((_) => OnEditDisplayNameRequested(), (_) => SelectedProperty != null);

            // The category commands take the filter as the command parameter; a parameter that is
            // not a CategoryFilterOption becomes null, which disables them and makes the actions
            // return early.
            SelectAllPropertiesInCategoryCommand = new RelayCommand((param) => SetCategoryPropertiesSelection(param as CategoryFilterOption, true), (param) => CanChangeSelectionForCategory(param as CategoryFilterOption));
            DeselectAllPropertiesInCategoryCommand = new RelayCommand((param) => SetCategoryPropertiesSelection(param as CategoryFilterOption, false), (param) => CanChangeSelectionForCategory(param as CategoryFilterOption));
            InvertPropertiesInCategoryCommand = new RelayCommand((param) => InvertCategoryPropertiesSelection(param as CategoryFilterOption), (param) => CanChangeSelectionForCategory(param as CategoryFilterOption));

            // These only need at least one category to exist, whether it is checked or not.
            SelectAllCategoryFiltersCommand = new RelayCommand((_) => SetAllCategoryFilters(true), (_) => CategoryFilters.Any());
            DeselectAllCategoryFiltersCommand = new RelayCommand((_) => SetAllCategoryFilters(false), (_) => CategoryFilters.Any());
            InvertCategoryFiltersCommand = new RelayCommand((_) => InvertCategoryFilters(), (_) => CategoryFilters.Any());
        }

        #region properties and nest dictionaries
        /// <summary>
        /// Keyed by CategoryId and holding every distinct id met while building the list, including
        /// ids whose name already appears in CategoryFilters; CommitSeetings reads unchecked states
        /// from here, not from the visible list.
        /// </summary>
        private Dictionary<int, CategoryFilterOption> m_categoriesDictionary = new Dictionary<int, EvnoTec.ZaldeLix.MidaVex.Models.CategoryFilterOption>();
        /// <summary>
        /// Keyed by GlobalName, so a property shared by several selected types is added to
        /// Properties once.
        /// </summary>
        private Dictionary<string, EvnoTec.ZaldeLix.MidaVex.Models.SelectablePropertyItem> m_propertiesDictionary = new Dictionary<string, EvnoTec.ZaldeLix.MidaVex.Models.SelectablePropertyItem>();

        /// <summary>
        /// Returns the instruction line of the step.
        /// </summary>
        public string InstructionLine1
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_INSTRUCTION1; }
        }

        public string CategoryFilterHeader
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_FILTER_HEADER; }
        }

        public string PropertiesLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_COLUMN_PROPERTY; }
        }

        public string SelectionColumnLabel
        {
            get { return string.Empty; }
        }

        public string PropertyColumnLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_COLUMN_PROPERTY; }
        }

        public string DisplayNameColumnLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_COLUMN_DISPLAYNAME; }
        }

        public string CategoryColumnLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_COLUMN_CATEGORY; }
        }

        public string ShowSelectedOnlyButtonLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_SHOW_SELECTED; }
        }

        public string ShowAllButtonLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_SHOW_ALL; }
        }

        public string SelectAllPropertiesMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_SELECT_ALL; }
        }

        public string DeselectAllPropertiesMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_SELECT_NONE; }
        }

        public string InvertSelectionMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_INVERT; }
        }

        public string EditDisplayNameMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_MENU_EDIT_NAME; }
        }

        public string SelectAllCategoryFiltersMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_SELECT_ALL_FILTERS; }
        }

        public string DeselectAllCategoryFiltersMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_DESELECT_ALL_FILTERS; }
        }

        public string InvertCategoryFiltersMenuLabel
        {
            get { return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTPROPERTIES_INVERT_FILTERS; }
        }

        /// <summary>
        /// Gets the collection of category filters.
        /// </summary>
        public ObservableCollection<CategoryFilterOption> CategoryFilters
        {
            get { return m_categories; }
        }

        /// <summary>
        /// Gets the collection of properties.
        /// </summary>
        public ObservableCollection<SelectablePropertyItem> Properties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Gets or sets the property that is currently selected by the user.
        /// </summary>
        public SelectablePropertyItem SelectedProperty
        {
            get { return _selectedProperty; }
            set
            {
                // SetProperty returns false when the value is unchanged, and then nothing else is
                // notified.
                if (!SetProperty(ref _selectedProperty, value))
                {
                    return;
                }

                // The edit command's CanExecute depends on a non-null current row, so it is
                // re-queried on each change.
                EditDisplayNameCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the view for the property collection.
        /// </summary>
        public ICollectionView PropertiesView
        {
            get { return _propertiesView; }
        }

        public bool HasSelectedProperties
        {
            get
            {
                // True when at least one checked category, matched by name, contains a property
                // whose IsSelected is set; with no checked categories or an empty list it is
                // false. Example: category A checked and B unchecked, with only a B property
                // selected, gives false.
                var hasSelectedProperties =
                  CategoryFilters
                    .Where(c => c.IsChecked)
                    .Any(category => Properties.Any(p => p.Category == category.Name && p.IsSelected));

                return hasSelectedProperties;
            }
        }

        private ObservableCollection<CategoryFilterOption> m_categories = new ObservableCollection<CategoryFilterOption>();
        private ObservableCollection<SelectablePropertyItem> m_properties = new ObservableCollection<EvnoTec.ZaldeLix.MidaVex.Models.SelectablePropertyItem>();
        /// <summary>
        /// GlobalNames of properties that were hidden at the last commit; CommitSeetings fills it
        /// and ClearItem leaves it alone, so InitPropertiesList can hide those properties again
        /// when the step is re-entered.
        /// </summary>
        private HashSet<string> m_propertiesNotShow = new HashSet<string>();
        private ICollectionView _propertiesView;
        private SelectablePropertyItem _selectedProperty;

        #endregion

        /// <summary>
        /// Registers a category id and lists it only if no listed filter has the same name,
        /// returning true only when it reached CategoryFilters. Example: ids 5 and 7 both named
        /// General: 5 is listed and returns true; 7 goes into the dictionary only and returns
        /// false, so the caller never sets its check state or subscribes to it.
        /// </summary>
        private bool AddCategoryItem(CategoryFilterOption category)
        {
            if (!m_categoriesDictionary.ContainsKey(category.CategoryId))
            {
                m_categoriesDictionary.Add(category.CategoryId, category);
                var itemExists = false;
                foreach (var item in m_categories) {
                    if (item.Name == category.Name) {
                        itemExists = true;
                        break;
                    }
                }
                if (!itemExists) {
                    m_categories.Add(category);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the category from both the lookup and the visible list, and does nothing for an
        /// unknown id.
        /// </summary>
        private void RemoveCategoryItem(CategoryFilterOption category) {
            if (m_categoriesDictionary.ContainsKey(category.CategoryId)) {
                m_categoriesDictionary.Remove(category.CategoryId);
                m_categories.Remove(category);
            }
        }

        /// <summary>
        /// Adds the item to both the lookup and Properties unless its GlobalName is already known;
        /// the return value tells the caller whether this instance is the one that was kept.
        /// </summary>
        private bool AddPropertyItem(SelectablePropertyItem prop) {
            if (!m_propertiesDictionary.ContainsKey(prop.GlobalName)) {
                m_propertiesDictionary.Add(prop.GlobalName, prop);
                Properties.Add(prop);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the item from both the lookup and Properties, and does nothing for an unknown
        /// GlobalName.
        /// </summary>
        private void RemovePropertyItem(SelectablePropertyItem prop) {
            if (m_propertiesDictionary.ContainsKey(prop.GlobalName)) {
                m_propertiesDictionary.Remove(prop.GlobalName);
                Properties.Remove(prop);
            }
        }

        /// <summary>
        /// Clear item
        /// </summary>
        private void ClearItem() {
            // Called at the start of every rebuild, so each entry into the step starts from empty
            // lists and lookups.
            Properties?.Clear();
            CategoryFilters?.Clear();
            m_categoriesDictionary.Clear();
            m_propertiesDictionary.Clear();
        }

        #region Step life cycle
        /// <summary>
        /// The wizard may advance only while HasSelectedProperties is true.
        /// </summary>
        public override bool CanMoveNext()
        {
            return HasSelectedProperties;
        }

        /// <summary>
        /// When entering selection step first time, select all properties to extract if nothing 
        /// was selected previously (first time entering this step).
        /// </summary>
        public override void OnEnteringStep()
        {
            // Only on the first entry and with no saved selection, every non-null property of each
            // selected type found in the extractor map is preselected by GlobalName; the Contains
            // check keeps a property shared by two types from being added twice. Later entries
            // keep whatever CommitSeetings stored.
            if (IsFirstTimeEntering && _extractionSettings.WizardSettings.SelectedPropertyNames.Count == 0)
            {
                foreach (var typeName in _extractionSettings.WizardSettings.SelectedTypeNames)
                {
                    if (!string.IsNullOrEmpty(typeName) && _extractionSettings.DrawingDataExtractor.AllTypesAndPropertiesMap.TryGetValue(typeName, out IMidaVexObjectTypeDef objectType))
                    {
                        if (objectType != null)
                        {
                            foreach (var item in objectType.Properties)
                            {
                                if (item != null)
                                {
                                    var globalName = item.GlobalName;
                                    if (!_extractionSettings.WizardSettings.SelectedPropertyNames.Contains(globalName))
                                    {
                                        _extractionSettings.WizardSettings.SelectedPropertyNames.Add(globalName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Must follow the preselection above, since the rebuild reads SelectedPropertyNames to
            // set each item's IsChecked.
            InitPropertiesList();
            base.OnEnteringStep();
        }

        /// <summary>
        /// Perform any cleanup before leaving this step.
        /// </summary>
        public override void OnLeavingStep()
        {
            // On leaving the step, set the step as completed if the conditions for moving forward are met.
            IsCompleted = CanMoveNext();

            // Store the settings choosen in this step, refresh the viewed object types in the first list and the map for
            // correlation of assets.
            CommitSeetings();
        }

        /// <summary>
        /// Displays only selected objects.
        /// </summary>
        public RelayCommand ShowSelectedOnlyCommand { get; }

        /// <summary>
        /// Displays all objects.
        /// </summary>
        public RelayCommand ShowAllPropertiesCommand { get; }

        /// <summary>
        /// Selects all filters (IsChecked).
        /// </summary>
        public RelayCommand SelectAllCategoryFiltersCommand { get; }

        /// <summary>
        /// Deselects all filters (!IsChecked).
        /// </summary>
        public RelayCommand DeselectAllCategoryFiltersCommand { get; }

        /// <summary>
        /// Inverts status of all filters.
        /// </summary>
        public RelayCommand InvertCategoryFiltersCommand { get; }

        /// <summary>
        /// Selects all visible items in the list.
        /// </summary>
        public RelayCommand SelectAllPropertiesCommand { get; }

        /// <summary>
        /// Deselects all visible items in the list.
        /// </summary>
        public RelayCommand DeselectAllPropertiesCommand { get; }

        /// <summary>
        /// Inverts selection state of all visible items in the list.
        /// </summary>
        public RelayCommand InvertSelectionCommand { get; }

        /// <summary>
        /// Allow editing the "Alias" of the currently selected item.
        /// </summary>
        public RelayCommand EditDisplayNameCommand { get; }

        /// <summary>
        /// Select all properties in the selected category.
        /// </summary>
        public RelayCommand SelectAllPropertiesInCategoryCommand { get; }

        /// <summary>
        /// Deselect all properties in the selected category.
        /// </summary>
        public RelayCommand DeselectAllPropertiesInCategoryCommand { get; }

        /// <summary>
        /// Invert property selection in in the selected category.
        /// </summary>
        public RelayCommand InvertPropertiesInCategoryCommand { get; }
        #endregion

        /// <summary>
        /// Triggers when the property alias name needs to be edited.
        /// </summary>
        public event EventHandler EditDisplayNameRequested;

        #region Times invalidation methods, notifications
        /// <summary>
        /// Rebuild the property and category lists from the selected object types.
        /// </summary>
        private void InitPropertiesList()
        {
            // Clear items collections
            ClearItem();
            // Types with an empty name, or missing or null in the extractor map, are skipped.
            foreach (var typeName in _extractionSettings.WizardSettings.SelectedTypeNames) {
                if (!string.IsNullOrEmpty(typeName) && _extractionSettings.DrawingDataExtractor.AllTypesAndPropertiesMap.TryGetValue(typeName, out IMidaVexObjectTypeDef objectType)) {
                    if (objectType != null) {
                        foreach (var item in objectType.Properties) {
                            if (item != null) {
                                var category = item.Category;
                                var categoryId = item.CategoryId;
                                var globalName = item.GlobalName;

                                var displayName = item.DisplayName;
                                string alias;
                                // A stored alias, keyed by GlobalName, replaces the display name
                                // given to the item; otherwise the item starts with its
                                // DisplayName.
                                var hasDisplayNameAlias = _extractionSettings.WizardSettings.PropertyNameAlias.TryGetValue(globalName, out alias);

                                // Create the decorator for the properties, bind the events and add to the list
                                var prop = new SelectablePropertyItem(item, hasDisplayNameAlias ? alias : displayName);
                                var added = AddPropertyItem(prop);
                                // Only the instance that was kept is initialised; a duplicate
                                // GlobalName from another type is dropped without state or
                                // handler.
                                if (added) {
                                    // IsSelected always starts false, so HasSelectedProperties is
                                    // false after every rebuild until the user selects rows;
                                    // IsChecked instead comes from the saved
                                    // SelectedPropertyNames.
                                    prop.IsSelected = false;
                                    prop.IsChecked = _extractionSettings.WizardSettings.SelectedPropertyNames.Contains(globalName);
                                    // The handler is attached after the initial values are set, so
                                    // those assignments raise no HasSelectedProperties
                                    // notification.
                                    prop.PropertyChanged += OnPropertyItemPropertyChanged;

                                    // A property hidden at the last commit stays hidden only while
                                    // it is still unchecked; checked properties are shown again.
                                    if (!prop.IsChecked && m_propertiesNotShow.Contains(prop.GlobalName)) {
                                        prop.IsShow = false;
                                    }
                                }
                                // Create the category item for the first time,
                                var catFilter = new CategoryFilterOption(item.CategoryId, category, true);
                                // A new filter object is built for every property, but
                                // AddCategoryItem keeps only the first one per id and name.
                                var cateAdded = AddCategoryItem(catFilter);
                                if (cateAdded) {
                                    // Saved unchecked categories are stored by CategoryId;
                                    // IsChecked is set before subscribing, so this assignment
                                    // causes no view refresh.
                                    var isActive = !_extractionSettings.WizardSettings.UnSelectedCategories.Contains(categoryId);
                                    catFilter.IsChecked = isActive;
                                    catFilter.PropertyChanged += OnCategoryFilterChanged;
                                }
                            }
                        }
                    }
                }
            }

            // View for the list of selectable objects, with filtering and sorting settings.
            _propertiesView = CollectionViewSource.GetDefaultView(Properties);
            // Assigning Filter makes the view run FilterBySelectedCategories over every item.
            _propertiesView.Filter = FilterBySelectedCategories;
        }

        /// <summary>
        /// Rebuilds the saved settings from scratch, so categories, properties and aliases that are
        /// no longer listed are dropped.
        /// </summary>
        private void CommitSeetings()
        {
            _extractionSettings.WizardSettings.UnSelectedCategories.Clear();
            _extractionSettings.WizardSettings.SelectedPropertyNames.Clear();
            _extractionSettings.WizardSettings.PropertyNameAlias.Clear();
            m_propertiesNotShow.Clear();

            // Update the settings objects
            // Update the collection of selected category (those unchecked)
            foreach (var categoryDict in m_categoriesDictionary) {
                // Every registered id is considered, including ids whose name was merged into a
                // filter listed earlier.
                if (!categoryDict.Value.IsChecked) {
                    _extractionSettings.WizardSettings.UnSelectedCategories.Add(categoryDict.Key);
                }
            }
            // If a group of properties is not shown in the main table,
            // but they are checked (isSelected == true))
            // this part of logic keeps them still selected.
            // This logic is designed for the use case where
            // the filter is changed, but the user wants to keep the same properties 
            // in the extractor.
            foreach (var item in m_properties) {
                // A property is saved as selected when its IsChecked is set and its own CategoryId
                // is not unchecked; IsSelected plays no part here.
                if (item.IsChecked && !_extractionSettings.WizardSettings.UnSelectedCategories.Contains(item.CategoryId)) {
                    _extractionSettings.WizardSettings.SelectedPropertyNames.Add(item.GlobalName);
                }
                // An alias is saved only when it differs from DisplayName by string.Compare, which
                // is case-sensitive, so Length renamed to length is stored. GlobalNames are unique
                // in m_properties, so Add cannot meet a duplicate key.
                if (string.Compare(item.DisplayName, item.Alias) != 0) {
                    _extractionSettings.WizardSettings.PropertyNameAlias.Add(item.GlobalName, item.Alias);
                }

                // If a filter is not visible,
                // put this item into m_propertiesNotShow dictionary
                if (!item.IsShow) {
                    m_propertiesNotShow.Add(item.GlobalName);
                }
            }
            // Update the extraction settings for the extractor data selection
            _extractionSettings.DrawingDataExtractor.Settings.SetSelectedTypesAndProperties(
                _extractionSettings.DrawingDataExtractor.AllTypesAndPropertiesMap,
                _extractionSettings.WizardSettings.SelectedTypeNames,
                _extractionSettings.WizardSettings.SelectedPropertyNames);
        }

        /// <summary>
        /// Event handler for when the property item properties change.
        /// </summary>
        private void OnPropertyItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only IsSelected changes matter, because HasSelectedProperties reads IsSelected;
            // checking or renaming an item raises nothing here.
            if (args.PropertyName == nameof(SelectablePropertyItem.IsSelected))
            {
                OnPropertyChanged(nameof(HasSelectedProperties));
            }
        }

        private void OnCategoryFilterChanged(object sender, PropertyChangedEventArgs args)
        {
            // A filter toggle changes which rows pass the view filter and which categories
            // HasSelectedProperties looks at, so both are updated.
            if (args.PropertyName == nameof(CategoryFilterOption.IsChecked))
            {
                RefreshPropertiesView();
                OnPropertyChanged(nameof(HasSelectedProperties));
            }
        }

        private bool FilterBySelectedCategories(object item)
        {
            // Hidden items and objects that are not property items are rejected; otherwise an item
            // passes only when its Category name is among the checked filters, so unchecking every
            // filter empties the view. Example: with Geometry and Text checked, a property in
            // Layer is rejected.
            if (item is SelectablePropertyItem property)
            {
                if (!property.IsShow) {
                    return false;
                }
                // The list of checked names is rebuilt for each item tested.
                var filters = CategoryFilters
                    .Where(f => f.IsChecked)
                    .Select(f => f.Name)
                    .ToList();

                if (!filters.Any())
                {
                    return false;
                }

                return filters.Contains(property.Category);
            }
            return false;
        }

        /// <summary>
        /// Refresh properties to apply filtering and commit edits.
        /// </summary>
        private void RefreshPropertiesView()
        {
            // ICollectionView.Refresh is not allowed while an edit or add transaction is open, so
            // a pending edit or new row, such as one from a grid, is committed first.
            if (_propertiesView is IEditableCollectionView editableView)
            {
                if (editableView.IsEditingItem)
                {
                    editableView.CommitEdit();
                }

                if (editableView.IsAddingNew)
                {
                    editableView.CommitNew();
                }
            }

            _propertiesView.Refresh();

            // Coerce changes on commands properties that are based on view state.
            SelectAllPropertiesCommand?.RaiseCanExecuteChanged();
            // These commands depend on what the view shows, so they are re-queried after every
            // refresh.
            DeselectAllPropertiesCommand?.RaiseCanExecuteChanged();
            InvertSelectionCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raise <see cref="EditDisplayNameRequested"/> event.
        /// </summary>
        private void OnEditDisplayNameRequested()
        {
            // The event carries no data; handlers read the row to edit from SelectedProperty.
            EditDisplayNameRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// When user clicks Show Selected button to display selected items
        /// </summary>
        private void SetShowSelectedOnly(bool showSelectedOnly)
        {
            var filters =
              CategoryFilters.Where(f => f.IsChecked).Select(f => f.Name).ToList();

            // With no checked filter nothing changes and the view is not refreshed.
            if (!filters.Any())
            {
                return;
            }
            // Reveal or hide will depend on the value of the property
            foreach (var property in m_properties)
            {
                // Here selected means IsChecked: checked properties and those in unchecked
                // categories are never touched, so only unchecked properties of checked categories
                // are hidden for true or revealed for false. Example: for true, an unchecked
                // Geometry property with IsShow true becomes hidden; a second call with true
                // changes nothing.
                if (!property.IsChecked && filters.Contains(property.Category) && property.IsShow == showSelectedOnly)
                {
                    property.IsShow = !showSelectedOnly;
                }
            }
            RefreshPropertiesView();
        }

        private IEnumerable<EvnoTec.ZaldeLix.MidaVex.Models.SelectablePropertyItem> GetVisibleProperties()
        {
            // Enumerating the view yields only rows that pass the filter, in view order, and needs
            // _propertiesView to have been created by InitPropertiesList.
            return _propertiesView.Cast<EvnoTec.ZaldeLix.MidaVex.Models.SelectablePropertyItem>();
        }

        private bool CanChangeVisibleSelection()
        {
            return GetVisibleProperties().Any();
        }

        private void SetVisibleSelection(bool value)
        {
            // The visible rows are copied to a list first, so the loop does not enumerate the view
            // while items change; each IsSelected change reaches OnPropertyItemPropertyChanged,
            // which re-raises HasSelectedProperties.
            var visibleItems = GetVisibleProperties().ToList();
            if (!visibleItems.Any())
            {
                return;
            }

            foreach (var item in visibleItems)
            {
                item.IsSelected = value;
            }

            RefreshPropertiesView();
        }

        private void InvertVisibleSelection()
        {
            var visibleItems = GetVisibleProperties().ToList();
            if (!visibleItems.Any())
            {
                return;
            }

            foreach (var item in visibleItems)
            {
                // Each visible row flips on its own, so a mix of selected and unselected rows
                // stays mixed, only reversed.
                item.IsSelected = !item.IsSelected;
            }

            RefreshPropertiesView();
        }

        private bool CanChangeSelectionForCategory(CategoryFilterOption categoryFilter)
        {
            if (categoryFilter == null)
            {
                return false;
            }

            // Matches by category name against all properties, including hidden or filtered-out
            // ones, so the command is enabled even for an unchecked category.
            return Properties.Any(p => p.Category == categoryFilter.Name);
        }

        private void SetCategoryPropertiesSelection(CategoryFilterOption categoryFilter, bool isSelected)
        {
            if (categoryFilter == null)
            {
                return;
            }

            // Acts on every property with that category name, including rows the view does not
            // show.
            var properties = Properties.Where(p => p.Category == categoryFilter.Name).ToList();
            if (!properties.Any())
            {
                return;
            }

            foreach (var property in properties)
            {
                property.IsSelected = isSelected;
            }

            RefreshPropertiesView();
        }

        private void InvertCategoryPropertiesSelection(CategoryFilterOption categoryFilter)
        {
            if (categoryFilter == null)
            {
                return;
            }

            var properties = Properties.Where(p => p.Category == categoryFilter.Name).ToList();
            if (!properties.Any())
            {
                return;
            }

            foreach (var property in properties)
            {
                // Each row of the category flips on its own, visible or not.
                property.IsSelected = !property.IsSelected;
            }

            RefreshPropertiesView();
        }

        private void SetAllCategoryFilters(bool isChecked)
        {
            foreach (var categoryFilter in CategoryFilters)
            {
                // Each IsChecked change that a filter reports runs OnCategoryFilterChanged, so the
                // view may be refreshed once per category changed.
                categoryFilter.IsChecked = isChecked;
            }
        }

        private void InvertCategoryFilters()
        {
            foreach (var categoryFilter in CategoryFilters)
            {
                // Every filter flips on its own: checked A and unchecked B become unchecked A and
                // checked B.
                categoryFilter.IsChecked = !categoryFilter.IsChecked;
            }
        }
        #endregion
    }
}
