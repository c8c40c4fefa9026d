/*
 * Code-behind for a WPF step view where the user picks properties in a DataGrid, sorts them,
 * filters them by category and renames their aliases. It listens for the view model's edit request
 * and then scrolls to the selected row and starts editing it. On Loaded it finds the grid's inner
 * ScrollViewer and keeps it in two-way sync with a separate external scroll bar, and on Unloaded
 * it drops that link; a flag stops the two from feeding back into each other. Alias edits are
 * checked when the cell edit ends: an empty, malformed or duplicate name shows a warning dialog
 * and the edit is reverted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Interop;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Models;
using ElmeRia.Properties;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    public partial class SelectPropertiesStepView : UserControl
    {
        /// <summary>
        /// Set only while OnPropertySelectionCheckBoxClicked writes IsSelected to the selected
        /// rows, so a nested call during that loop returns at once.
        /// </summary>
        private bool _isApplyingBulkSelection;
        /// <summary>
        /// A trimmed alias that contains any of these characters is rejected in
        /// OnPropertiesGridCellEditEnding.
        /// </summary>
        private static readonly char[] UnsupportedCharacters = ":\\<>/?;*|,=`".ToCharArray();
        /// <summary>
        /// The ScrollViewer inside PropertiesGrid's template; it stays null until
        /// AttachScrollViewer finds it, and DetachScrollViewer sets it back to null.
        /// </summary>
        private ScrollViewer _propertiesScrollViewer;
        /// <summary>
        /// True only while UpdateExternalScrollBar writes the bar's Value, so the ValueChanged this
        /// raises does not scroll the grid again in a loop.
        /// </summary>
        private bool _isSyncingScrollBar;

        public SelectPropertiesStepView()
        {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Moves the subscription from the old view model to the new one, so a replaced view model
        /// can no longer start edits in this view.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is SelectPropertiesStepViewModel oldVm)
            {
                oldVm.EditDisplayNameRequested -= OnEditDisplayNameRequested;
            }

            if (e.NewValue is SelectPropertiesStepViewModel newVm)
            {
                newVm.EditDisplayNameRequested += OnEditDisplayNameRequested;
            }
        }

        private void OnEditDisplayNameRequested(object sender, EventArgs e)
        {
            if (!(this.DataContext is SelectPropertiesStepViewModel viewModel) || viewModel.SelectedProperty == null) return;

            // Queued at Input priority rather than run inline; the handler returns at once and the
            // grid is scrolled and edited afterwards.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (PropertiesGrid == null) return;

                PropertiesGrid.UpdateLayout();
                PropertiesGrid.ScrollIntoView(viewModel.SelectedProperty);

                // Column index 2 is made the current cell; with fewer than three columns that step
                // is skipped and BeginEdit acts on whatever cell is already current.
                if (PropertiesGrid.Columns.Count > 2)
                {
                    var column = PropertiesGrid.Columns[2];
                    PropertiesGrid.CurrentCell = new DataGridCellInfo(viewModel.SelectedProperty, column);
                }
                PropertiesGrid.BeginEdit();
            }), DispatcherPriority.Input);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachScrollViewer();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachScrollViewer();
        }

        /// <summary>
        /// Runs on every Loaded. If the ScrollViewer is already cached, only the bar is refreshed.
        /// If the grid's template has no ScrollViewer yet, nothing is attached and a later Loaded
        /// tries again.
        /// </summary>
        private void AttachScrollViewer()
        {
            if (_propertiesScrollViewer != null)
            {
                UpdateExternalScrollBar();
                return;
            }

            _propertiesScrollViewer = FindVisualChild<ScrollViewer>(PropertiesGrid);
            if (_propertiesScrollViewer == null) return;

            _propertiesScrollViewer.ScrollChanged += OnGridScrollChanged;
            PropertiesVerticalScrollBar.ValueChanged += OnExternalScrollBarValueChanged;
            UpdateExternalScrollBar();
        }

        /// <summary>
        /// Clearing the cache makes the next Loaded search the visual tree again and re-subscribe
        /// both handlers.
        /// </summary>
        private void DetachScrollViewer()
        {
            if (_propertiesScrollViewer != null)
            {
                _propertiesScrollViewer.ScrollChanged -= OnGridScrollChanged;
                _propertiesScrollViewer = null;
            }

            PropertiesVerticalScrollBar.ValueChanged -= OnExternalScrollBarValueChanged;
        }

        private void OnGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateExternalScrollBar();
        }

        /// <summary>
        /// When the user moves the external bar, the grid scrolls to match; when the change came
        /// from UpdateExternalScrollBar, the handler does nothing.
        /// </summary>
        private void OnExternalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_propertiesScrollViewer == null || _isSyncingScrollBar) return;

            _propertiesScrollViewer.ScrollToVerticalOffset(e.NewValue);
        }

        /// <summary>
        /// Handled suppresses the DataGrid's own sorting. The direction toggles: Ascending becomes
        /// Descending, and anything else (unsorted or Descending) becomes Ascending, so clicks on
        /// an unsorted column give ascending, descending, ascending.
        /// </summary>
        private void OnDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;

            var grid = (DataGrid)sender;
            if (grid == null) return;

            var view = CollectionViewSource.GetDefaultView(grid.ItemsSource) as ListCollectionView;

            if (view == null) return;

            var propertyName = e.Column.SortMemberPath;
            if (string.IsNullOrEmpty(propertyName)) return;

            var direction =
                (e.Column.SortDirection == ListSortDirection.Ascending) 
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            // Each item's key is the ToString text of the property named by SortMemberPath, read
            // by reflection; null items, missing properties and null values give a null key. Keys
            // are compared using the resource culture.
            view.CustomSort = new CultureAwareStringComparer(
                keySelector: (item) =>
                {
                    if (item == null) return null;
                    var prop = item.GetType().GetProperty(propertyName);
                    var val = prop?.GetValue(item);
                    return val?.ToString();
                },
                direction: direction,
                culture: ElmeRiaRes.Culture);
            e.Column.SortDirection = direction;
        }

        /// <summary>
        /// The bar's range is extent minus viewport, clamped at 0. For example, extent 1000 and
        /// viewport 300 give Maximum 700, ViewportSize 300 and LargeChange 300, and the bar is
        /// visible. Extent 200 with viewport 300 gives range 0, and the bar collapses.
        /// </summary>
        private void UpdateExternalScrollBar()
        {
            if (_propertiesScrollViewer == null || PropertiesVerticalScrollBar == null) return;

            double scrollableRange = _propertiesScrollViewer.ExtentHeight - _propertiesScrollViewer.ViewportHeight;
            if (scrollableRange < 0) scrollableRange = 0;

            PropertiesVerticalScrollBar.Minimum = 0;
            PropertiesVerticalScrollBar.Maximum = scrollableRange;
            PropertiesVerticalScrollBar.ViewportSize = _propertiesScrollViewer.ViewportHeight;
            PropertiesVerticalScrollBar.SmallChange = 1;
            PropertiesVerticalScrollBar.LargeChange = Math.Max(1, _propertiesScrollViewer.ViewportHeight);
            PropertiesVerticalScrollBar.Visibility = scrollableRange > 0 ? Visibility.Visible : Visibility.Collapsed;

            _isSyncingScrollBar = true;
            PropertiesVerticalScrollBar.Value = _propertiesScrollViewer.VerticalOffset;
            _isSyncingScrollBar = false;
        }

        /// <summary>
        /// Depth-first search: each child is tested before its own descendants, and the first match
        /// is returned. The parent itself is never tested, and the result is null when nothing
        /// matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    return typedChild;
                }

                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        /// <summary>
        /// When more than one row is selected, the clicked checkbox's new state is copied to every
        /// selected row, plus the clicked row if it is not among them. With zero or one selected
        /// row the handler does nothing further.
        /// </summary>
        private void OnPropertySelectionCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            if (_isApplyingBulkSelection) return;
            if (!(sender is CheckBox selectionCheckBox)) return;

            var selectedItems = PropertiesGrid.SelectedItems
                .OfType<SelectablePropertyItem>()
                .ToList();

            if (selectedItems.Count <= 1) return;

            var target = selectionCheckBox.DataContext as SelectablePropertyItem;
            if (target != null && !selectedItems.Contains(target))
            {
                selectedItems.Add(target);
            }

            // An indeterminate (null) IsChecked counts as unchecked.
            var newState = selectionCheckBox.IsChecked == true;

            _isApplyingBulkSelection = true;
            try
            {
                foreach (var item in selectedItems)
                {
                    item.IsSelected = newState;
                }
            }
            finally
            {
                _isApplyingBulkSelection = false;
            }
        }

        /// <summary>
        /// Toggles the filter option under the mouse and marks the event handled so it goes no
        /// further.
        /// </summary>
        private void OnCategoryItemClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is CategoryFilterOption option)
            {
                option.IsChecked = !option.IsChecked;
                e.Handled = true;
            }
        }

        /// <summary>
        /// "Show only" checks the target and unchecks every other category filter; without the
        /// expected view model it can only check the target.
        /// </summary>
        private void OnCategoryShowOnlyRequested(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.CommandParameter is CategoryFilterOption target)
            {
                if (!(this.DataContext is SelectPropertiesStepViewModel viewModel))
                {
                    target.IsChecked = true;
                    return;
                }

                foreach (var option in viewModel.CategoryFilters)
                {
                    option.IsChecked = option == target;
                }
            }
        }

        private void OnCategoryToggleRequested(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.CommandParameter is CategoryFilterOption option)
            {
                option.IsChecked = !option.IsChecked;
            }
        }

        /// <summary>
        /// Acts only on the column whose SortMemberPath is "Alias". The checks run in this order:
        /// empty, unsupported characters, duplicate. A value that passes all three returns early
        /// and the edit proceeds normally.
        /// </summary>
        private void OnPropertiesGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e == null) return;
            if (e.Column == null || !string.Equals(e.Column.SortMemberPath, "Alias", StringComparison.Ordinal))
            {
                return;
            }

            if (e.EditAction == DataGridEditAction.Cancel) return;
            if (!(e.EditingElement is TextBox textBox)) return;

            var newVal = textBox.Text.Trim();
            if (string.IsNullOrEmpty(newVal))
            {
                ShowEmptyInputDialog();
            }
            else if (newVal.IndexOfAny(UnsupportedCharacters) > -1)
            {
                ShowInvalidCharactersDialog();
            }
            else if (this.DataContext is SelectPropertiesStepViewModel viewModel &&
                viewModel.Properties.Any(prop => (e.Row?.Item != prop) && prop.Alias == newVal))
            {
                ShowDuplicatedNameDialog(newVal);
            }
            else
            {
                return;

            }

            // Reached only after a warning. It is queued so it runs after this edit-ending event
            // completes; it restores the textbox to the item's current Alias and cancels the edit.
            this.Dispatcher.BeginInvoke((Action)(() => {
                textBox.Text = (e.Row?.Item as SelectablePropertyItem)?.Alias;
                (sender as DataGrid)?.CancelEdit();
            }));
        }

        /// <summary>
        /// The task dialog needs the native handle of the owning window. If the view is not hosted
        /// in a Window, no dialog appears, but the edit is still reverted.
        /// </summary>
        private void ShowEmptyInputDialog()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            EmptyNameWarningTaskDialog.Show(new WindowInteropHelper(window).Handle);
        }

        private void ShowInvalidCharactersDialog()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            InvalidCharactersWarningTaskDialog.Show(new WindowInteropHelper(window).Handle);
        }

        private void ShowDuplicatedNameDialog(string duplicatedName)
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            DuplicatedNameWarningTaskDialog.Show(new WindowInteropHelper(window).Handle, duplicatedName);
        }
    }
}
