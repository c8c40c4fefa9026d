/*
 * Code-behind for the object selection grid that adds behavior its SelectObjectsStepViewModel
 * bindings do not cover. It applies a one-time ascending DisplayName sort and replaces column
 * sorting with a reflection-based string comparer. It also mirrors the grid's inner ScrollViewer
 * onto a separate vertical scroll bar, checks alias edits before they commit, and applies one
 * checkbox click to every selected row. Loaded attaches the scroll-bar sync and Unloaded detaches
 * it. DataContext changes move the edit-request subscription and re-arm the initial sort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using zwda = EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Models;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps;

public partial class SelectObjectsStepView : UserControl
{
    /// <summary>
    /// Alias text containing any of these characters is rejected in OnObjectsGridCellEditEnding.
    /// </summary>
    private static readonly char[] UnsupportedCharacters = @":\<>/?;*|,=`".ToCharArray();
    private ScrollViewer _objectsScrollViewer;
    /// <summary>
    /// Set only while UpdateExternalScrollBar writes the bar's Value, so the resulting ValueChanged
    /// does not scroll the grid back.
    /// </summary>
    private bool _isSyncingScrollBar;
    /// <summary>
    /// Stays true once the initial sort is in place; reset on each DataContext change so a new view
    /// model gets it again.
    /// </summary>
    private bool _isInitialSortApplied;
    /// <summary>
    /// Keeps at most one deferred retry of ApplyInitialSortIndicator queued.
    /// </summary>
    private bool _isInitialSortRetryScheduled;
    /// <summary>
    /// Stops the checkbox handler from running again while a bulk change is being applied.
    /// </summary>
    private bool _isApplyingBulkSelection;

    public SelectObjectsStepView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Moving the subscription from the old view model to the new one keeps a replaced view
        // model from driving this view.
        if (e.OldValue is zwda.SelectObjectsStepViewModel oldViewModel)
            oldViewModel.EditDisplayNameRequested -= OnEditDisplayNameRequested;
        if (e.NewValue is zwda.SelectObjectsStepViewModel newViewModel)
            newViewModel.EditDisplayNameRequested += OnEditDisplayNameRequested;
        _isInitialSortApplied = false;
        ApplyInitialSortIndicator();
    }

    private void OnEditDisplayNameRequested(object sender, EventArgs e)
    {
        zwda.SelectObjectsStepViewModel vm = DataContext as zwda.SelectObjectsStepViewModel;
        if (vm?.SelectedObject == null)
            return;

        // Queued at Input priority so the grid finishes pending work first; UpdateLayout then
        // makes sure rows exist before ScrollIntoView and BeginEdit.
        Dispatcher.BeginInvoke(() =>
        {
            if (ObjectsGrid == null)
            {
                return;
            }

            ObjectsGrid.UpdateLayout();
            ObjectsGrid.ScrollIntoView(vm.SelectedObject);

            // Index 2 is the third column; with fewer columns BeginEdit acts on whatever cell is
            // already current.
            if (ObjectsGrid.Columns.Count > 2)
            {
                DataGridColumn aliasColumn = ObjectsGrid.Columns[2];
                ObjectsGrid.CurrentCell = new DataGridCellInfo(vm.SelectedObject, aliasColumn);
            }

            ObjectsGrid.BeginEdit();
        }, System.Windows.Threading.DispatcherPriority.Input);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        AttachObjectsScrollViewer();
        ApplyInitialSortIndicator();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        DetachObjectsScrollViewer();
    }

    private void ApplyInitialSortIndicator()
    {
        // ItemsSource may still be null when called from DataContextChanged; Loaded calls this
        // again later.
        if (_isInitialSortApplied || ObjectsGrid == null || ObjectsGrid.ItemsSource == null)
        {
            return;
        }

        DataGridColumn nameColumn = ObjectsGrid.Columns.FirstOrDefault(column => string.Equals(column.SortMemberPath, nameof(SelectableObjectItem.DisplayName), StringComparison.Ordinal));
        if (nameColumn == null)
        {
            return;
        }

        ICollectionView view = CollectionViewSource.GetDefaultView(ObjectsGrid.ItemsSource);
        if (view == null)
        {
            return;
        }

        // Changing sort descriptions during an add or edit transaction throws, so the attempt is
        // retried at Background priority after the transaction has had a chance to close.
        if (view is IEditableCollectionView editableView &&
            (editableView.IsAddingNew || editableView.IsEditingItem))
        {
            if (!_isInitialSortRetryScheduled)
            {
                _isInitialSortRetryScheduled = true;
                Dispatcher.BeginInvoke(() =>
                {
                    _isInitialSortRetryScheduled = false;
                    ApplyInitialSortIndicator();
                }, System.Windows.Threading.DispatcherPriority.Background);
            }

            return;
        }

        // An existing sort is kept; only the column arrow is forced to ascending.
        if (view.SortDescriptions.Count == 0)
        {
            view.SortDescriptions.Add(new SortDescription(nameof(SelectableObjectItem.DisplayName), ListSortDirection.Ascending));
        }

        nameColumn.SortDirection = ListSortDirection.Ascending;
        _isInitialSortApplied = true;
    }

    private void AttachObjectsScrollViewer()
    {
        // A repeated Loaded only refreshes the bar, so the handlers are not subscribed twice.
        if (_objectsScrollViewer != null)
        {
            UpdateExternalScrollBar();
            return;
        }

        // The ScrollViewer comes from the grid's template and may not exist yet; in that case
        // nothing is attached.
        _objectsScrollViewer = FindVisualChild<ScrollViewer>(ObjectsGrid);
        if (_objectsScrollViewer == null)
        {
            return;
        }

        _objectsScrollViewer.ScrollChanged += OnGridScrollChanged;
        ObjectsVerticalScrollBar.ValueChanged += OnExternalScrollBarValueChanged;
        UpdateExternalScrollBar();
    }

    private void DetachObjectsScrollViewer()
    {
        if (_objectsScrollViewer != null)
        {
            _objectsScrollViewer.ScrollChanged -= OnGridScrollChanged;
            _objectsScrollViewer = null;
        }

        // Unsubscribed even if no ScrollViewer was found; removing a handler that was never added
        // has no effect.
        ObjectsVerticalScrollBar.ValueChanged -= OnExternalScrollBarValueChanged;
    }

    void OnGridScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        UpdateExternalScrollBar();
    }

    void OnExternalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_objectsScrollViewer == null || _isSyncingScrollBar)
        {
            return;
        }

        _objectsScrollViewer.ScrollToVerticalOffset(e.NewValue);
    }

    private void OnDataGridSorting(object sender, DataGridSortingEventArgs e)
    {
        // Marking the event handled suppresses the grid's built-in sort so the custom comparer
        // alone decides the order.
        e.Handled = true;
        DataGrid dataGrid = (DataGrid)sender;
        if (dataGrid == null)
            return;

        ListCollectionView lcv = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) as ListCollectionView;
        if (lcv == null)
        {
            return;
        }

        string propertyName = e.Column.SortMemberPath;
        if (string.IsNullOrEmpty(propertyName))
            return;

        // Ascending becomes Descending; Descending or no direction becomes Ascending, so the first
        // click on a column sorts ascending.
        ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        // Each item's sort key is the string form of the property named by SortMemberPath, read by
        // reflection; null items, missing properties and null values give a null key.
        lcv.CustomSort = new CultureAwareStringComparer((object item) => {
            if (item == null)
                return null;
            var value = item.GetType().GetProperty(
                             propertyName)?.GetValue(item);
            if (value == null)
                return null;
            return value.ToString(); }, direction, ElmeRia.Properties.ElmeRiaRes.Culture);
        e.Column.SortDirection = direction;
    }

    private void UpdateExternalScrollBar()
    {
        if (_objectsScrollViewer == null || ObjectsVerticalScrollBar == null)
        {
            return;
        }

        // Example: extent 500 and viewport 200 give a maximum of 300 and a visible bar; extent 150
        // and viewport 200 give -50, clamped to 0, and the bar collapses.
        double maximum = _objectsScrollViewer.ExtentHeight - _objectsScrollViewer.ViewportHeight;
        if (maximum < 0)
        {
            maximum = 0;
        }

        ObjectsVerticalScrollBar.Minimum = 0;
        ObjectsVerticalScrollBar.Maximum = maximum;
        ObjectsVerticalScrollBar.ViewportSize = _objectsScrollViewer.ViewportHeight;
        ObjectsVerticalScrollBar.SmallChange = 1;
        // One page step equals the viewport height, but never less than 1.
        ObjectsVerticalScrollBar.LargeChange = Math.Max(1, _objectsScrollViewer.ViewportHeight);
        ObjectsVerticalScrollBar.Visibility = maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

        _isSyncingScrollBar = true;
        ObjectsVerticalScrollBar.Value = _objectsScrollViewer.VerticalOffset;
        _isSyncingScrollBar = false;
    }

    private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        int childCount = VisualTreeHelper.GetChildrenCount(parent);
        // Depth-first, pre-order: each child is tested before its own descendants, and the first
        // match is returned.
        for (int index = 0; index < childCount; index++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, index);
            if (child is T typedChild)
            {
                return typedChild;
            }

            T descendant = FindVisualChild<T>(child);
            if (descendant != null)
            {
                return descendant;
            }
        }

        return null;
    }

    private void OnObjectsGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        if (e == null)
            return;
        // Only commits on the Alias column are checked.
        if (e.Column == null || !string.Equals(e.Column.SortMemberPath, nameof(SelectableObjectItem.Alias), StringComparison.Ordinal))
            return;
        if (e.EditAction == DataGridEditAction.Cancel)
            return;
        if (e.EditingElement is not TextBox textBox)
            return;

        // Checks run in order: empty after trimming, any unsupported character, then the same
        // Alias on another row; for example " A " becomes "A" and is rejected if another item's
        // Alias is exactly "A".
        string newVal = textBox.Text.Trim();
        if (string.IsNullOrEmpty(newVal))
        {
            ShowEmptyInputDialog();
        }
        else if (newVal.IndexOfAny(UnsupportedCharacters) > -1)
        {
            ShowInvalidCharactersDialog();
        }
        else if (DataContext is zwda.SelectObjectsStepViewModel vm &&
                 vm.Objects.Any(prop => e.Row?.Item != prop && prop.Alias == newVal))
        {
            ShowDuplicatedNameDialog(newVal);
        }
        else
        {
            // Valid input lets the commit proceed normally.
            return;
        }

        // After the dialog, the text box is reset to the item's stored Alias and the edit is
        // cancelled, deferred until the current edit-ending event has finished.
        Dispatcher.BeginInvoke(() =>
        {
            textBox.Text = (e.Row?.Item as SelectableObjectItem)?.Alias;
            (sender as DataGrid)?.CancelEdit();
        });
    }

    private void OnObjectSelectionCheckBoxClicked(object sender, RoutedEventArgs e)
    {
        if (_isApplyingBulkSelection)
            return;

        if (sender is not CheckBox checkBox)
            return;

        // 多选并点击选择框时，让当前多选行一起切换。
        List<SelectableObjectItem> selectedItems = ObjectsGrid.SelectedItems.OfType<SelectableObjectItem>().ToList();
        // With zero or one selected row the click is left to act on its own row alone.
        if (selectedItems.Count <= 1)
            return;

        SelectableObjectItem clickedItem = checkBox.DataContext as SelectableObjectItem;
        // The clicked row is included even if it was not part of the selection.
        if (clickedItem != null && !selectedItems.Contains(clickedItem))
        {
            selectedItems.Add(clickedItem);
        }

        // When Click fires the box already holds its new state, which every selected item then
        // takes.
        bool targetChecked = checkBox.IsChecked == true;
        _isApplyingBulkSelection = true;
        zwda.SelectObjectsStepViewModel vm = DataContext as zwda.SelectObjectsStepViewModel;
        // startGroupEdit and endGroupEdit bracket the loop; finally makes endGroupEdit run and the
        // flag clear even if a setter throws.
        vm?.startGroupEdit();
        try
        {
            foreach (var item in selectedItems)
            {
                item.IsChecked = targetChecked;
            }
        }
        finally
        {
            vm?.endGroupEdit();
            _isApplyingBulkSelection = false;
        }
    }

    private void ShowEmptyInputDialog()
    {
        // The task dialogs need the native handle of the hosting window; without one no dialog is
        // shown, but the caller still cancels the edit.
        Window owner = Window.GetWindow(this);
        if (owner == null)
            return;

        var helper = new WindowInteropHelper(owner);
        MidaVex.Utility.EmptyNameWarningTaskDialog.Show(helper.Handle);
    }

    private void ShowInvalidCharactersDialog()
    {
        Window owner = Window.GetWindow(this);
        if (owner == null)
            return;

        var helper = new WindowInteropHelper(owner);
        MidaVex.Utility.InvalidCharactersWarningTaskDialog.Show(helper.Handle);
    }

    private void ShowDuplicatedNameDialog(string duplicatedName)
    {
        Window owner = Window.GetWindow(this);
        if (owner == null)
            return;

        var helper = new WindowInteropHelper(owner);
        MidaVex.Utility.DuplicatedNameWarningTaskDialog.Show(helper.Handle, duplicatedName);
    }
}
