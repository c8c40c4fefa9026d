/*
 * A WPF view that builds a DataGrid's text columns from the rows of its view model's Report and
 * keeps them in step with that view model. RebuildColumns runs when the DataContext changes and
 * fills a map from each generated column to its global name; the view reads column ids from that
 * map. A context menu opened on a header or cell records that column in _contextMenuColumn, and
 * the sort, filter, footer, hide and rename handlers all act on it. Sort arrows are read back from
 * the view model's first sort column, and a PreviewMouseDown that ends an inline header rename can
 * cancel the sort that the same click would start. An external vertical ScrollBar is kept in step
 * with the grid's inner ScrollViewer in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using MenuItem = System.Windows.Controls.MenuItem;
using Style = System.Windows.Style;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps;

/// <summary>
/// RefineDataStepView.xaml 的交互逻辑
/// </summary>
public partial class RefineDataStepView : UserControl
{
    /// <summary>
    /// Serves as the MinWidth of every generated column and as the starting Width of the first
    /// generated column.
    /// </summary>
    private const double DefaultColumnMinWidth = 80d;

    /// <summary>
    /// Gives a callback whenever a tracked column's Visibility changes, whatever changed it, so the
    /// first-column styles can be reapplied.
    /// </summary>
    private static readonly DependencyPropertyDescriptor ColumnVisibilityDescriptor =
        DependencyPropertyDescriptor.FromProperty(DataGridColumn.VisibilityProperty, typeof(DataGridColumn));

    /// <summary>
    /// Maps each generated column to its Report global name. It is filled by RebuildColumns and
    /// refilled by BuildColumnIdMap, and GetColumnId reads only this map, so a column missing from
    /// it has a null id.
    /// </summary>
    private readonly Dictionary<DataGridColumn, string> _columnIdMap = new Dictionary<DataGridColumn, string>();
    /// <summary>
    /// Holds the columns that have a visibility handler, so detaching removes exactly those even
    /// after Columns has been cleared. Resetting all filters also walks this list.
    /// </summary>
    private readonly List<DataGridColumn> _trackedColumns = new List<DataGridColumn>();
    /// <summary>
    /// Cached view model. It is set lazily by the property below or directly by RebuildColumns.
    /// </summary>
    private RefineDataStepViewModel _viewModel;
    /// <summary>
    /// Holds the column under the pointer when the context menu last opened. It is null when the
    /// menu opened outside any header or cell.
    /// </summary>
    private DataGridColumn _contextMenuColumn;
    /// <summary>
    /// The single column that currently shows a sort arrow in this view; the arrow is cleared here
    /// before another column gets one.
    /// </summary>
    private DataGridColumn _lastSortColumn;
    /// <summary>
    /// The sort direction saved when a header editor gets focus; it is restored when a sort is
    /// suppressed or cancelled during a rename.
    /// </summary>
    private ListSortDirection? _lastSortDirection;
    private ScrollViewer _refineScrollViewer;
    /// <summary>
    /// True while one side of the scroll sync is writing to the other, so the ValueChanged echo
    /// does not scroll the grid back.
    /// </summary>
    private bool _isSyncingScrollBar;
    /// <summary>
    /// Set by a mouse-down in the header band that ends a rename, and cleared by the next Sorting
    /// event, which it cancels.
    /// </summary>
    private bool _suppressNextSort;

    public RefineDataStepView()
    {
        InitializeComponent();
        // The inner ScrollViewer exists only after the template is applied, so it is looked up on
        // Loaded rather than here.
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        AttachScrollViewer();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        DetachScrollViewer();
        DetachColumnVisibilityHandlers();
    }

    /// <summary>
    /// Caches the first DataContext that is a RefineDataStepViewModel. After that only
    /// RebuildColumns replaces it, so a new DataContext with an empty Report leaves the earlier
    /// view model cached.
    /// </summary>
    private RefineDataStepViewModel RefineDataStepViewModel
    {
        get
        {
            if (_viewModel == null
                && DataContext is RefineDataStepViewModel vm)
            {
                _viewModel = vm;
            }

            return _viewModel;
        }
    }

    private void OnColVisibleChangedEvent(object sender, ColVisibleChangedEventArgs e)
    {
        // An empty display name means show every column. Otherwise the column must match both the
        // header text and the id, and only the first match changes; for example, header "Qty" with
        // id "Q1" leaves a second "Qty" column with id "Q2" alone.
        var strDisplayName = e.ColDisplayName;
        var strId = e.ColId;
        if (string.IsNullOrEmpty(strDisplayName))//show all
        {
            foreach (var c in RefineDataGrid.Columns)
            {
                c.Visibility = Visibility.Visible;
            }
        }
        else
        {
            foreach (var col in RefineDataGrid.Columns)
            {
                if (!col.Header.Equals(strDisplayName)) continue;
                var colId = GetColumnId(col);
                if (!strId.Equals(colId)) continue;

                col.Visibility = e.ColVisible
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                break;
            }
        }

        // A change in visibility can change which column is first visible, so the first-column
        // styles are reassigned.
        ApplyFirstVisibleColumnStyles();
    }

    private void OnColSortChangedEvent(object sender, EventArgs e)
    {
        // A sender that is not a RefineDataStepViewModel becomes null here, and the overload then
        // falls back to the cached view model.
        ResetSortColumn(sender as RefineDataStepViewModel);
    }

    private void OnColFilterVisibilityChangedEvent(object sender, EventArgs e)
    {
        // Only the column the context menu last opened on is updated. The filter icon is shown
        // exactly when that column's Report entry has a non-empty Filter.
        var globalName = GetColumnId(_contextMenuColumn);
        if (string.IsNullOrEmpty(globalName))
            return;

        if (!(sender is RefineDataStepViewModel viewModel))
        {
            viewModel = RefineDataStepViewModel;
            if (viewModel == null)
                return;
        }

        var firstIndex = viewModel.Report.IndexOf(globalName);
        if (firstIndex < 0)
            return;

        if (string.IsNullOrEmpty(viewModel.Report[firstIndex].Filter))
        {
            ColumnMetadata.SetFilterVisibility(_contextMenuColumn, Visibility.Collapsed);
        }
        else
        {
            ColumnMetadata.SetFilterVisibility(_contextMenuColumn, Visibility.Visible);
        }
    }

    private void AttachScrollViewer()
    {
        // Calling this again, as happens on every Loaded, only refreshes the bar's range and does
        // not subscribe a second time.
        if (_refineScrollViewer != null)
        {
            UpdateExternalScrollBar();
            return;
        }

        _refineScrollViewer = FindVisualChild<ScrollViewer>(RefineDataGrid);
        // Before the grid's template is applied no ScrollViewer is found; nothing is hooked up
        // until a later Loaded finds it.
        if (_refineScrollViewer == null)
        {
            return;
        }

        _refineScrollViewer.ScrollChanged += OnGridScrollChanged;
        RefineVerticalScrollBar.ValueChanged += OnExternalScrollBarValueChanged;
        UpdateExternalScrollBar();
    }

    private void AttachColumnVisibilityHandlers()
    {
        if (RefineDataGrid == null || ColumnVisibilityDescriptor == null)
            return;

        // Detaching first keeps one handler per column when this is called again after a rebuild.
        DetachColumnVisibilityHandlers();

        foreach (var column in RefineDataGrid.Columns)
        {
            ColumnVisibilityDescriptor.AddValueChanged(column, OnColumnVisibilityChanged);
            _trackedColumns.Add(column);
        }
    }

    private void DetachColumnVisibilityHandlers()
    {
        if (ColumnVisibilityDescriptor == null)
            return;

        foreach (var column in _trackedColumns)
        {
            ColumnVisibilityDescriptor.RemoveValueChanged(column, OnColumnVisibilityChanged);
        }

        _trackedColumns.Clear();
    }

    private void DetachScrollViewer()
    {
        // The reference is cleared so that the next Loaded searches the visual tree again instead
        // of reusing a stale ScrollViewer.
        if (_refineScrollViewer != null)
        {
            _refineScrollViewer.ScrollChanged -= OnGridScrollChanged;
            _refineScrollViewer = null;
        }

        RefineVerticalScrollBar.ValueChanged -= OnExternalScrollBarValueChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Columns are built only for a view model whose Report has entries. Any other value,
        // including null, leaves the grid with no columns and an empty id map.
        if (e.NewValue is RefineDataStepViewModel vm && vm.Report.Count > 0)
        {
            RebuildColumns();
        }
        else
        {
            RefineDataGrid?.Columns.Clear();
            _columnIdMap.Clear();
        }
    }

    private void OnGridScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        UpdateExternalScrollBar();
    }

    private void OnColumnVisibilityChanged(object sender, EventArgs e)
    {
        ApplyFirstVisibleColumnStyles();
    }

    private void OnExternalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Returns when the change came from UpdateExternalScrollBar, which would otherwise push
        // the grid's own offset back into it.
        if (_refineScrollViewer == null || _isSyncingScrollBar)
            return;

        _isSyncingScrollBar = true;
        try
        {
            _refineScrollViewer.ScrollToVerticalOffset(e.NewValue);
        }
        finally
        {
            _isSyncingScrollBar = false;
        }
    }

    private void UpdateExternalScrollBar()
    {
        if (_refineScrollViewer == null || RefineVerticalScrollBar == null)
            return;

        // The bar's range is the scrollable distance. For example, ExtentHeight 1000 and
        // ViewportHeight 300 give Maximum 700, ViewportSize 300 and LargeChange 300 with the bar
        // shown; an extent of 200 gives -100, which is clamped to Maximum 0, and the bar is
        // collapsed.
        var max = _refineScrollViewer.ExtentHeight - _refineScrollViewer.ViewportHeight;
        RefineVerticalScrollBar.Minimum = 0;
        RefineVerticalScrollBar.Maximum = Math.Max(0, max);
        RefineVerticalScrollBar.ViewportSize = _refineScrollViewer.ViewportHeight;
        RefineVerticalScrollBar.SmallChange = 1;
        RefineVerticalScrollBar.LargeChange = Math.Max(1, _refineScrollViewer.ViewportHeight);
        RefineVerticalScrollBar.Visibility = max > 0 ? Visibility.Visible : Visibility.Collapsed;

        // Writing Value raises ValueChanged, so the guard keeps OnExternalScrollBarValueChanged
        // from scrolling the grid in response.
        _isSyncingScrollBar = true;
        try
        {
            RefineVerticalScrollBar.Value = _refineScrollViewer.VerticalOffset;
        }
        finally
        {
            _isSyncingScrollBar = false;
        }
    }

    private void OnRefineDataGridContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        // The id is resolved before the column and is written to both the menu Tag and the view
        // model even when it is null. A right-click outside any header or cell therefore clears
        // the context column everywhere.
        var columnId = GetColumnIdFromSource(e.OriginalSource as DependencyObject);
        _contextMenuColumn = null;

        // A header is checked before a cell, matching GetColumnIdFromSource, so the stored column
        // and the id refer to the same column.
        var header = FindAncestor<DataGridColumnHeader>(e.OriginalSource as DependencyObject);
        if (header?.Column != null)
        {
            _contextMenuColumn = header.Column;
        }
        else
        {
            var cell = FindAncestor<DataGridCell>(e.OriginalSource as DependencyObject);
            if (cell?.Column != null)
            {
                _contextMenuColumn = cell.Column;
            }
        }

        if (RefineDataGridContextMenu != null)
        {
            RefineDataGridContextMenu.Tag = columnId;
        }

        var viewModel = RefineDataStepViewModel;
        if (viewModel != null)
        {
            viewModel.ContextColumnId = columnId;
        }
    }

    private void OnRefineDataGridColumnReordered(object sender, DataGridColumnEventArgs e)
    {
        // The Report update is queued at Background priority, so the id map rebuild and restyle
        // below run first. The ids are read in DisplayIndex order; dragging C in front of A and B
        // gives [C, A, B].
        Dispatcher.BeginInvoke((Action)(() =>
        {
            var vm = RefineDataStepViewModel;
            if (vm == null || RefineDataGrid == null)
                return;

            var orderedColumnIds = RefineDataGrid.Columns
                .OrderBy(col => col.DisplayIndex)
                .Select(col => GetColumnId(col))
                .ToList();

            vm.Report.ChangeColumnPos(orderedColumnIds);
        }), DispatcherPriority.Background);

        BuildColumnIdMap();
        ApplyFirstVisibleColumnStyles();
    }

    //保持SortColumn始终指数据源里的值
    private void ResetSortColumn(RefineDataStepViewModel vm, DataGridColumn curCol)
    {
        // Parses the view model's first sort entry, which is an id, a final space and a direction.
        // "Sales Amount DESC" gives id "Sales Amount" and Descending, because the split is at the
        // last space; any suffix other than "ASC" counts as Descending.
        var strColSort = vm.GetFirstSortColumn();

        var colId = strColSort.Substring(0, strColSort.LastIndexOf(' '));
        var direction = strColSort.Substring(strColSort.LastIndexOf(' ') + 1).Equals("ASC")
            ? ListSortDirection.Ascending
            : ListSortDirection.Descending;

        var curColId = ColumnMetadata.GetColumnId(curCol);
        // If the view model now sorts by the clicked column, the arrow moves to it. Otherwise the
        // clicked column's arrow is cleared, and the previous column gets the view model's
        // direction back if it is still the sort column.
        if (colId.Equals(curColId))
        {
            if (_lastSortColumn != null)
                _lastSortColumn.SortDirection = null;

            curCol.SortDirection = direction;
            _lastSortColumn = curCol;
        }
        else
        {
            if(_lastSortColumn != null && ColumnMetadata.GetColumnId(_lastSortColumn).Equals(colId))
                _lastSortColumn.SortDirection = direction;
            curCol.SortDirection = null;
        }
    }

    private void ResetSortColumn(RefineDataStepViewModel vm)
    {
        if (vm == null)
        {
            vm = RefineDataStepViewModel;
            if (vm == null)
                return;
        }

        var strColSort = vm.GetFirstSortColumn();
        // Unlike the overload above, this one returns when there is no space.
        var lastIndex = strColSort.LastIndexOf(' ');
        if (lastIndex < 0)
            return;

        var colId = strColSort.Substring(0, lastIndex);
        var direction = strColSort.Substring(lastIndex + 1).Equals("ASC")
            ? ListSortDirection.Ascending
            : ListSortDirection.Descending;

        // If no column has the parsed id, the existing arrow is left as it is.
        foreach (var col in RefineDataGrid.Columns)
        {
            if (!ColumnMetadata.GetColumnId(col).Equals(colId)) continue;

            if (_lastSortColumn != null)
            {
                _lastSortColumn.SortDirection = null;
            }

            col.SortDirection = direction;
            _lastSortColumn = col;
            break;
        }
    }

    private void OnRefineDataGridSorting(object sender, DataGridSortingEventArgs e)
    {
        // This Sorting comes from the header click that ended a rename. The arrow is restored to
        // the direction saved when the editor got focus, the grid's own sort is cancelled and the
        // flag is consumed.
        if (_suppressNextSort)
        {
            if (_lastSortColumn != null)
            {
                _lastSortColumn.SortDirection = _lastSortDirection;
            }

            e.Handled = true;
            _suppressNextSort = false;
            return;
        }

        var viewModel = RefineDataStepViewModel;
        if (viewModel == null)
            return;

        // While a header is being renamed, a header click must not sort, so the same
        // restore-and-cancel path is used.
        if (!string.IsNullOrWhiteSpace(viewModel.RenamingColumnId))
        {
            if (_lastSortColumn != null)
            {
                _lastSortColumn.SortDirection = _lastSortDirection;
            }

            e.Handled = true;
            return;
        }

        var column = e.Column;
        if (column == null)
            return;

        var colId = GetColumnId(column);
        // A null direction leaves the choice to the view model. The arrow is then read back from
        // its resulting first sort column, and Handled stops the DataGrid from sorting its items
        // itself.
        viewModel.sortOneColumn(colId, null);
        ResetSortColumn(viewModel, column);

        e.Handled = true;
    }

    private void OnSortDescendingMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // Both menu sorts act on the column recorded when the menu opened and pass an explicit
        // direction: false here, true for ascending.
        vm.sortOneColumn(GetColumnId(_contextMenuColumn), false);
        ResetSortColumn(vm, _contextMenuColumn);
    }

    private void OnSortAscendingMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.sortOneColumn(GetColumnId(_contextMenuColumn), true);
        ResetSortColumn(vm, _contextMenuColumn);
    }

    private void OnShowAllHiddenColumnsMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.showAllHiddenColumns();
    }

    private void OnCopyToClipBoardMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.copyDataToClipboard();
    }

    private void OnResetFilterMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.resetContextColFilter();
        // The filter icon is hidden directly instead of waiting for a filter visibility event from
        // the view model.
        ColumnMetadata.SetFilterVisibility(_contextMenuColumn, Visibility.Collapsed);
    }

    private void OnResetAllFilterMenuItemClick(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.resetAllFilter();
        // Every column registered by the last AttachColumnVisibilityHandlers call loses its filter
        // icon.
        foreach (var col in _trackedColumns)
        {
            ColumnMetadata.SetFilterVisibility(col, Visibility.Collapsed);
        }
    }

    private void OnRefineDataGridContextMenuClosed(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // When a menu item started a rename, keyboard focus is moved into that column's header
        // editor after the menu closes.
        if (!string.IsNullOrWhiteSpace(vm.RenamingColumnId))
        {
            FocusHeaderEditor(vm.RenamingColumnId);
        }
    }

    private void OnHeaderEditorLostFocus(object sender, RoutedEventArgs e)
    {
        CommitRename(sender as TextBox);
    }

    private void OnHeaderEditorKeyDown(object sender, KeyEventArgs e)
    {
        // Both Enter and losing focus commit through CommitRename, so the two paths behave the
        // same.
        if (e.Key == Key.Return)
        {
            CommitRename(sender as TextBox);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Escape)
        {
            var vm = RefineDataStepViewModel;
            if (vm != null)
            {
                // Escape puts back the label the view model reports for the column, or keeps the
                // current text if that label is null. Clearing RenamingColumnId ends the rename,
                // and the command is told that its CanExecute may have changed.
                vm.RenamingColumnText = vm.GetColumnLabel(vm.RenamingColumnId) ?? vm.RenamingColumnText;
                vm.RenamingColumnId = null;
                vm.RenameColumnInlineCommand?.RaiseCanExecuteChanged();
            }

            e.Handled = true;
        }
    }

    private void CommitRename(TextBox editor)
    {
        if (editor == null)
            return;

        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // The view itself is the command parameter. If RenamingColumnId is still set afterwards,
        // the editor is focused again; otherwise the new text is copied to the header of the
        // context menu column.
        vm.RenameColumnInlineCommand?.Execute(this);

        if (!string.IsNullOrWhiteSpace(vm.RenamingColumnId))
        {
            FocusHeaderEditor(vm.RenamingColumnId);
        }
        else if (_contextMenuColumn != null)
        {
            _contextMenuColumn.Header = vm.RenamingColumnText;
        }
    }

    private void OnRootPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null || string.IsNullOrWhiteSpace(vm.RenamingColumnId))
        {
            return;
        }

        // Only a click outside the visible editor for the column being renamed ends the rename;
        // clicks inside the editor pass through.
        var editor = FindActiveHeaderEditor(vm.RenamingColumnId);
        if (editor == null)
        {
            return;
        }

        if (IsDescendant(editor, e.OriginalSource as DependencyObject))
        {
            return;
        }

        CommitRename(editor);

        var position = e.GetPosition(RefineDataGrid);

        // find datagridcolumnheader bottom
        double headerY = 0;
        // This walks the grid's template as Border, ScrollViewer, Grid and then the headers
        // presenter. With any other template, headerY stays 0 and no sort is suppressed.
        var borderElement = VisualTreeHelper.GetChild(RefineDataGrid, 0);
        if (borderElement != null && borderElement is Decorator)
        {
            borderElement = VisualTreeHelper.GetChild(borderElement, 0);
            if (borderElement != null && borderElement is ScrollViewer)
            {
                borderElement = VisualTreeHelper.GetChild(borderElement, 0);
                if (borderElement != null && borderElement is Grid)
                {
                    int childCount = VisualTreeHelper.GetChildrenCount(borderElement);
                    for (int i = 0; i < childCount; i++)
                    {
                        var child = VisualTreeHelper.GetChild(borderElement, i);
                        if (child != null && child is DataGridColumnHeadersPresenter presenter)
                        {
                            headerY = presenter.ActualHeight;
                            break;
                        }
                    }
                }
            }
        }

        // A click inside the header band, for example Y=12 with 30-pixel-tall headers, would also
        // start a sort on that header, so the next Sorting event is told to cancel it.
        if (position.Y > 0 && position.Y < headerY && position.X > 0 && position.X < RefineDataGrid.ActualWidth)
        {
            _suppressNextSort = true;
        }
    }

    private void OnHideColumnMenuItemClick(object sender, RoutedEventArgs e)
    {
        if (_contextMenuColumn != null)
        {
            // The visibility handler also fires for this change; the styles are reapplied here
            // directly as well.
            _contextMenuColumn.Visibility = Visibility.Collapsed;
            ApplyFirstVisibleColumnStyles();
        }
    }

    private void OnClickSeparateCombineMode(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // Combine-mode and footer items forward to the view model with no column argument; it uses
        // the ContextColumnId set when the menu opened.
        vm.OnClickSeparateCombineMode();
    }

    private void OnClickSumCombineMode(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.OnClickSumCombineMode();
    }

    private void OnClickFooterSum(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // The footer items differ only in the subtotal mode they pass.
        vm.setContextColFooter(MidaVexSubTotalMode.Sum);
    }

    private void OnClickFooterMax(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.setContextColFooter(MidaVexSubTotalMode.Max);
    }

    private void OnClickFooterMin(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.setContextColFooter(MidaVexSubTotalMode.Min);
    }

    private void OnClickFooterAvg(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.setContextColFooter(MidaVexSubTotalMode.Average);
    }

    private void OnClickDelFooter(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.delContextColFooter();
    }

    private void OnClickAllFooterSum(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        // The "all" variants apply to every column at once and do not use the context column.
        vm.setAllColFooterSum();
    }

    private void OnClickDelAllFooter(object sender, RoutedEventArgs e)
    {
        var vm = RefineDataStepViewModel;
        if (vm == null)
            return;

        vm.delAllColFooter();
    }

    private TextBox FindActiveHeaderEditor(string columnId)
    {
        var header = FindHeaderByColumnId(columnId);
        if (header == null)
        {
            return null;
        }

        // Only the first TextBox in the header's subtree is considered, and only while it is
        // Visible, which is how an active rename is recognized.
        var editor = FindVisualChild<TextBox>(header);
        return editor != null && editor.Visibility == Visibility.Visible ? editor : null;
    }

    private bool FocusHeaderEditor(string columnId)
    {
        if (string.IsNullOrWhiteSpace(columnId))
        {
            return false;
        }

        var header = FindHeaderByColumnId(columnId);
        if (header == null)
        {
            return false;
        }

        var editor = FindVisualChild<TextBox>(header);
        if (editor != null && editor.Visibility == Visibility.Visible)
        {
            if (_lastSortColumn != null)
            {
                // The sort direction is saved before focusing, because the Sorting handler
                // restores it when it cancels a header click during the rename.
                _lastSortDirection = _lastSortColumn.SortDirection; //store the original order
            }

            editor.Focus();
            editor.SelectAll();
            return true;
        }

        // Returns false when the header is not in the visual tree or its editor is hidden; callers
        // ignore the result.
        return false;
    }

    private DataGridColumnHeader FindHeaderByColumnId(string columnId)
    {
        if (RefineDataGrid == null)
        {
            return null;
        }

        foreach (var header in FindVisualChildren<DataGridColumnHeader>(RefineDataGrid))
        {
            // Matching uses the attached ColumnId and ordinal comparison, not the id map. Headers
            // with no Column are skipped.
            if (header?.Column != null && string.Equals(ColumnMetadata.GetColumnId(header.Column), columnId, StringComparison.Ordinal))
            {
                return header;
            }
        }

        return null;
    }

    private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
        {
            yield break;
        }

        // Searches depth first and yields lazily, and it also descends into matches, so nested
        // matches of T are returned as well.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T typed)
            {
                yield return typed;
            }

            foreach (var descendant in FindVisualChildren<T>(child))
            {
                yield return descendant;
            }
        }
    }

    private string GetColumnIdFromSource(DependencyObject source)
    {
        // A header takes precedence over a cell when the source is inside both.
        var header = FindAncestor<DataGridColumnHeader>(source);
        if (header?.Column != null)
        {
            return GetColumnId(header.Column);
        }

        var cell = FindAncestor<DataGridCell>(source);
        if (cell?.Column != null)
        {
            return GetColumnId(cell.Column);
        }

        return null;
    }

    private string GetColumnId(DataGridColumn column)
    {
        if (column == null)
            return null;

        // Ids come only from the map, so a column added outside RebuildColumns or BuildColumnIdMap
        // has a null id.
        if (_columnIdMap.TryGetValue(column, out var value))
            return value;

        return null;
    }

    private void BuildColumnIdMap()
    {
        _columnIdMap.Clear();
        // Rebuilt from the attached ColumnId of each column; columns whose id is blank or
        // whitespace are left out of the map.
        foreach (var column in RefineDataGrid.Columns)
        {
            var id = ColumnMetadata.GetColumnId(column);
            if (string.IsNullOrWhiteSpace(id))
                continue;

            _columnIdMap[column] = id;
        }

    }

    private void OnHeaderEditorLoaded(object sender, RoutedEventArgs e)
    {
        // Focuses and selects an editor only when it loads already visible, so a template can show
        // it at once when a rename starts.
        if (sender is TextBox textBox && textBox.Visibility == Visibility.Visible)
        {
            textBox.Focus();
            textBox.SelectAll();
        }
    }

    private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        // Depth first: a child's whole subtree is searched before its next sibling, and the first
        // match in that order is returned.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T typed)
            {
                return typed;
            }

            var result = FindVisualChild<T>(child);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
    {
        // The starting element counts, so a source that is itself a T is returned unchanged.
        while (current != null)
        {
            if (current is T result)
            {
                return result;
            }

            current = VisualTreeHelper.GetParent(current);
        }

        return null;
    }

    private static bool IsDescendant(DependencyObject parent, DependencyObject child)
    {
        // An element counts as its own descendant, so a click on the editor itself matches.
        while (child != null)
        {
            if (ReferenceEquals(parent, child))
            {
                return true;
            }

            child = VisualTreeHelper.GetParent(child);
        }

        return false;
    }

    private void ApplyFirstVisibleColumnStyles()
    {
        if (RefineDataGrid == null)
            return;

        // Missing resources fall back: the normal header style to the grid's ColumnHeaderStyle,
        // the first-column styles to the normal ones, and the normal cell style to null.
        var normalHeaderStyle = RefineDataGrid.TryFindResource("RefineColumnHeaderStyle") as Style ?? RefineDataGrid.ColumnHeaderStyle;
        var normalCellStyle = RefineDataGrid.TryFindResource("RefineDefaultCellStyle") as Style;
        var firstHeaderStyle = RefineDataGrid.TryFindResource("RefineFirstColumnHeaderStyle") as Style ?? normalHeaderStyle;
        var firstCellStyle = RefineDataGrid.TryFindResource("RefineFirstColumnCellStyle") as Style ?? normalCellStyle;

        // First is decided by DisplayIndex, not collection order. If the column at position 0 is
        // collapsed, the next visible one gets the first-column styles.
        var firstVisibleColumn = RefineDataGrid.Columns
            .Where(c => c.Visibility == Visibility.Visible)
            .OrderBy(c => c.DisplayIndex)
            .FirstOrDefault();

        // Every column is reset first, so a column that was first before does not keep the
        // first-column styles.
        foreach (var column in RefineDataGrid.Columns)
        {
            column.HeaderStyle = normalHeaderStyle;
            column.CellStyle = normalCellStyle;
        }

        if (firstVisibleColumn != null)
        {
            firstVisibleColumn.HeaderStyle = firstHeaderStyle;
            firstVisibleColumn.CellStyle = firstCellStyle;
        }
    }

    private void OnDataGridLoaded(object sender, RoutedEventArgs e)
    {
        if (RefineDataGrid == null)
            return;

        // The query runs again at each use below, so all three steps see the same current
        // visibility.
        var visibleColumns = RefineDataGrid.Columns.Where(c => c.Visibility == Visibility.Visible);
        var cols = visibleColumns.Sum(c => c.ActualWidth);
        if (cols >= RefineDataGrid.ActualWidth)
            return;

        var colCount = visibleColumns.Count();
        // Free width is shared out equally. For example, a grid 900 wide with visible widths 200
        // and 300 leaves 400, so each of the two columns grows by 200 from its Width.DisplayValue.
        var colWidth = (RefineDataGrid.ActualWidth - cols) / colCount;

        foreach (var col in visibleColumns)
        {
            col.Width = new DataGridLength(col.Width.DisplayValue + colWidth);
        }
    }

    private void RebuildColumns()
    {
        var vm = DataContext as RefineDataStepViewModel;
        if (vm == null
            || RefineDataGrid == null)
            return;

        // The cache is replaced here, so a new view model with a non-empty Report takes over from
        // the old one.
        _viewModel = vm;
        DetachColumnVisibilityHandlers();
        RefineDataGrid.Columns.Clear();
        _columnIdMap.Clear();
        _lastSortColumn = null;

        // Unsubscribing before subscribing below keeps one handler per event when the same view
        // model is rebuilt again.
        vm.ColVisibleChangedEvent -= OnColVisibleChangedEvent;
        vm.ColSortChangedEvent -= OnColSortChangedEvent;
        vm.ColFilterVisibilityChangedEvent -= OnColFilterVisibilityChangedEvent;

        var colIdx = 0;
        var normalHeaderStyle = RefineDataGrid.TryFindResource("RefineColumnHeaderStyle") as Style
                                ?? RefineDataGrid.ColumnHeaderStyle;
        var firstHeaderStyle = RefineDataGrid.TryFindResource("RefineFirstColumnHeaderStyle") as Style
                               ?? normalHeaderStyle;
        var normalCellStyle = RefineDataGrid.TryFindResource("RefineDefaultCellStyle") as Style;
        var firstCellStyle = RefineDataGrid.TryFindResource("RefineFirstColumnCellStyle") as Style
                             ?? normalCellStyle;
        var elementStyle = RefineDataGrid.TryFindResource("RefineCellTextStyle") as Style;
        var converter = new DoubleValueTransfromConverter();

        // The initial sort arrow comes from the view model's first sort entry, parsed as in
        // ResetSortColumn.
        var strSortColumn = vm.GetFirstSortColumn();
        var strSortColumnId = strSortColumn.Substring(0, strSortColumn.LastIndexOf(' '));
        var strSortColumnAsc = strSortColumn.Substring(strSortColumn.LastIndexOf(' ') + 1).Equals("ASC");

        foreach (var refineDataCol in vm.Report)
        {
            var refineCol = (MidaVexRefineDataColumn)refineDataCol;
            // Columns flagged InternalUse get no grid column, and colIdx counts only generated
            // columns, so the first-column styles go to the first generated column.
            if ((refineCol.Flags & MidaVexColumnFlags.InternalUse) !=
                MidaVexColumnFlags.InternalUse)
            {
                var col = new DataGridTextColumn
                {
                    Width = colIdx == 0 ? new DataGridLength(DefaultColumnMinWidth) : DataGridLength.SizeToHeader,
                };

                col.MinWidth = DefaultColumnMinWidth;
                ColumnMetadata.SetColumnId(col, refineCol.GlobalName);
                ColumnMetadata.SetFilterVisibility(col, string.IsNullOrEmpty(refineCol.Filter) ? Visibility.Collapsed : Visibility.Visible);
                // A blank display name falls back to the global name as header text.
                col.Header = string.IsNullOrWhiteSpace(refineCol.DisplayName) ? refineCol.GlobalName : refineCol.DisplayName;

                if (!(refineCol.IsVisible))
                {
                    col.Visibility = Visibility.Collapsed;
                }

                // The path uses the indexer, so a global name "Price" binds each row through
                // ["Price"]. The converter gets the column's OriginalFormatInfo as its parameter.
                var colValuePath = "[" + refineCol.GlobalName + "]";
                if (!string.IsNullOrWhiteSpace(colValuePath))
                {
                    var valueBinding = new Binding(colValuePath)
                    {
                        Converter = converter,
                        ConverterParameter = refineCol.OriginalFormatInfo,
                    };

                    col.Binding = valueBinding;
                }

                col.HeaderStyle = colIdx == 0 ? firstHeaderStyle : normalHeaderStyle;
                col.CellStyle = colIdx == 0 ? firstCellStyle : normalCellStyle;
                col.ElementStyle = elementStyle;

                if (strSortColumnId != null && strSortColumnId.Equals(refineCol.GlobalName))
                {
                    col.SortDirection = strSortColumnAsc
                        ? ListSortDirection.Ascending
                        : ListSortDirection.Descending;
                    _lastSortColumn = col;
                    // Clearing the id makes sure that only the first column with a matching name
                    // gets the arrow.
                    strSortColumnId = null;
                }

                colIdx += 1;

                RefineDataGrid.Columns.Add(col);
                // The map entry is added together with the column, so GetColumnId works for every
                // generated column straight away.
                _columnIdMap[col] = refineCol.GlobalName;
            }
        }

        vm.ColVisibleChangedEvent += OnColVisibleChangedEvent;
        vm.ColSortChangedEvent += OnColSortChangedEvent;
        vm.ColFilterVisibilityChangedEvent += OnColFilterVisibilityChangedEvent;

        AttachColumnVisibilityHandlers();

        // Once the grid has loaded, OnDataGridLoaded spreads any unused width over the visible
        // columns.
        RefineDataGrid.Loaded += OnDataGridLoaded;
    }
}
