/*
 * Code-behind for a preview window whose grid columns are rebuilt from a RefineDataStepViewModel's
 * Report each time DataContext changes. Each visible, non-internal report column becomes a text
 * column bound by indexer path to its GlobalName through a converter. The first kept column gets
 * its own header and cell styles, and these are reassigned by display order after the user
 * reorders columns. A separate vertical ScrollBar mirrors the grid's internal ScrollViewer: it is
 * wired on Loaded and unwired on Unloaded, and a shared flag stops each side from echoing the
 * other's change. Once the grid loads, leftover horizontal space is split evenly across the
 * visible columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Views.Steps;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    public partial class RefineDataPreviewWindow : Window
    {
        /// <summary>
        /// Serves both as the minimum width of every generated column and as the fixed starting
        /// width of the first one.
        /// </summary>
        private const double DefaultColumnMinWidth = 80;
        /// <summary>
        /// Found in the grid's template on Loaded; null before that and after Unloaded.
        /// </summary>
        private ScrollViewer _previewScrollViewer;
        /// <summary>
        /// True while one side of the scroll sync writes to the other, so the ValueChanged that
        /// write raises is ignored.
        /// </summary>
        private bool _isSyncingScrollBar;

        public RefineDataPreviewWindow()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachScrollViewer();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachScrollViewer();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RebuildColumns();
        }

        private void OnPreviewDataGridColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            ApplyFirstVisibleColumnStyles();
        }

        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    yield return typedChild;
                }
                foreach (var descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private void AttachScrollViewer()
        {
            // On a repeated Loaded the handlers are already attached, so it only refreshes the bar
            // instead of subscribing twice.
            if (_previewScrollViewer != null)
            {
                UpdateExternalScrollBar();
                return;
            }

            // The ScrollViewer exists only once the grid's template is applied, which is why this
            // runs on Loaded; if none is found, nothing is wired until the next Loaded.
            _previewScrollViewer = FindVisualChild<ScrollViewer>(PreviewDataGrid);
            if (_previewScrollViewer == null)
            {
                return;
            }

            _previewScrollViewer.ScrollChanged += OnGridScrollChanged;
            if (PreviewVerticalScrollBar != null)
            {
                PreviewVerticalScrollBar.ValueChanged += OnExternalScrollBarValueChanged;
            }
            UpdateExternalScrollBar();
        }

        private void DetachScrollViewer()
        {
            if (_previewScrollViewer != null)
            {
                _previewScrollViewer.ScrollChanged -= OnGridScrollChanged;
                // Clearing the field makes the next AttachScrollViewer search the template again.
                _previewScrollViewer = null;
            }
            if (PreviewVerticalScrollBar != null)
            {
                PreviewVerticalScrollBar.ValueChanged -= OnExternalScrollBarValueChanged;
            }
        }

        private void OnGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateExternalScrollBar();
        }

        private void OnExternalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips the change caused by UpdateExternalScrollBar assigning Value, which would
            // otherwise scroll the grid back to where it already is.
            if (_previewScrollViewer == null || _isSyncingScrollBar)
            {
                return;
            }

            _isSyncingScrollBar = true;
            try
            {
                // The bar's range comes from the same ScrollViewer's extent and viewport, so its
                // value maps directly onto VerticalOffset.
                _previewScrollViewer.ScrollToVerticalOffset(e.NewValue);
            }
            finally
            {
                _isSyncingScrollBar = false;
            }
        }

        private void UpdateExternalScrollBar()
        {
            if (_previewScrollViewer == null || PreviewVerticalScrollBar == null)
            {
                return;
            }

            // Example: ExtentHeight 500 and ViewportHeight 200 give a Maximum of 300 and a visible
            // bar; with an extent of 150 the difference is -50, Maximum becomes 0 and the bar
            // collapses.
            double maximum = _previewScrollViewer.ExtentHeight - _previewScrollViewer.ViewportHeight;
            PreviewVerticalScrollBar.Minimum = 0;
            PreviewVerticalScrollBar.Maximum = Math.Max(0, maximum);
            PreviewVerticalScrollBar.ViewportSize = _previewScrollViewer.ViewportHeight;
            PreviewVerticalScrollBar.SmallChange = 1;
            // Kept at least 1 so a page click still moves when the viewport height is 0.
            PreviewVerticalScrollBar.LargeChange = Math.Max(1, _previewScrollViewer.ViewportHeight);
            PreviewVerticalScrollBar.Visibility = maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

            _isSyncingScrollBar = true;
            try
            {
                // Written under the sync flag so OnExternalScrollBarValueChanged ignores it; the
                // offset is clamped to the range just set.
                PreviewVerticalScrollBar.Value = Clamp(_previewScrollViewer.VerticalOffset,
                    PreviewVerticalScrollBar.Minimum, PreviewVerticalScrollBar.Maximum);
            }
            finally
            {
                _isSyncingScrollBar = false;
            }
        }

        /// <summary>
        /// Tests min before max, so Clamp(350, 0, 300) returns 300 and Clamp(-5, 0, 300) returns 0.
        /// </summary>
        private static double Clamp(double value, double min, double max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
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
        /// Spreads unused grid width evenly: a grid 600 wide with visible columns of 100, 150 and
        /// 150 has 200 left, so each column grows by about 66.7. It does nothing when the columns
        /// already fill or exceed the grid.
        /// </summary>
        private void OnDataGridLoaded(object sender, RoutedEventArgs e)
        {
            if (PreviewDataGrid == null)
            {
                return;
            }

            var visibleColumns = PreviewDataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).ToList();
            double allocatedWidth = visibleColumns.Sum(c => c.ActualWidth);
            if (allocatedWidth >= PreviewDataGrid.ActualWidth)
            {
                return;
            }

            int columnCount = visibleColumns.Count;
            double widthPerColumn = (PreviewDataGrid.ActualWidth - allocatedWidth) / columnCount;

            foreach (var column in visibleColumns)
            {
                // The increment is added to Width.DisplayValue, so each column becomes a fixed
                // pixel width.
                column.Width = new DataGridLength(column.Width.DisplayValue + widthPerColumn);
            }
        }

        private void RebuildColumns()
        {
            // Does nothing unless DataContext is the step view model and the grid exists.
            if (!(DataContext is RefineDataStepViewModel viewModel)
                || PreviewDataGrid == null)
            {
                return;
            }

            PreviewDataGrid.Columns.Clear();
            // The first-column styles fall back to the default ones; the cell styles may end up
            // null, which leaves the grid's own cell styling in place.
            Style defaultHeaderStyle = PreviewDataGrid.TryFindResource("RefineColumnHeaderStyle") as Style ?? PreviewDataGrid.ColumnHeaderStyle;
            Style firstColumnHeaderStyle = PreviewDataGrid.TryFindResource("RefineFirstColumnHeaderStyle") as Style ?? defaultHeaderStyle;
            Style defaultCellStyle = PreviewDataGrid.TryFindResource("RefineDefaultCellStyle") as Style;
            Style firstColumnCellStyle = PreviewDataGrid.TryFindResource("RefineFirstColumnCellStyle") as Style ?? defaultCellStyle;
            Style cellTextStyle = PreviewDataGrid.TryFindResource("RefineCellTextStyle") as Style;
            int visibleIndex = 0;
            foreach (MidaVexRefineDataColumn colNode in viewModel.Report)
            {
                // Skips hidden report columns and those carrying the InternalUse flag bit.
                // visibleIndex counts only the kept columns, so the first kept one gets the
                // first-column width and styles.
                if (!colNode.IsVisible || ((int)colNode.Flags & (int)MidaVexColumnFlags.InternalUse) != 0)
                {
                    continue;
                }

                var textColumn = new DataGridTextColumn
                {
                    Width = visibleIndex == 0 ? new DataGridLength(DefaultColumnMinWidth) : DataGridLength.SizeToHeader,
                    CanUserResize = true,
                    MinWidth = DefaultColumnMinWidth,
                };
                // Tags the column with its GlobalName through ColumnMetadata.
                ColumnMetadata.SetColumnId(textColumn, colNode.GlobalName);
                textColumn.Header = string.IsNullOrWhiteSpace(colNode.DisplayName)
                    ? colNode.GlobalName
                    : colNode.DisplayName;
                // An indexer path binds each row item through its indexer keyed by the column's
                // GlobalName; for example, the name Price gives the path "[Price]".
                var propertyPath = $"[{colNode.GlobalName}]";

                if (!string.IsNullOrWhiteSpace(propertyPath))
                {
                    var converter = new DoubleValueTransfromConverter();
                    // Each column gets its own converter, with that column's OriginalFormatInfo
                    // passed as the converter parameter.
                    var binding = new Binding(propertyPath) { Converter = converter, ConverterParameter = colNode.OriginalFormatInfo };
                    textColumn.Binding = binding;
                }

                textColumn.HeaderStyle = visibleIndex == 0 ? firstColumnHeaderStyle : defaultHeaderStyle;
                textColumn.CellStyle = visibleIndex == 0 ? firstColumnCellStyle : defaultCellStyle;
                textColumn.ElementStyle = cellTextStyle;

                visibleIndex++;

                PreviewDataGrid.Columns.Add(textColumn);
            }

            // Width spreading waits for the grid's Loaded event, when the columns have actual
            // widths.
            PreviewDataGrid.Loaded += OnDataGridLoaded;
        }

        private void ApplyFirstVisibleColumnStyles()
        {
            if (PreviewDataGrid == null)
            {
                return;
            }

            Style normalHeaderStyle = PreviewDataGrid.TryFindResource("RefineColumnHeaderStyle") as Style ?? PreviewDataGrid.ColumnHeaderStyle;
            Style normalCellStyle = PreviewDataGrid.TryFindResource("RefineDefaultCellStyle") as Style;
            Style firstHeaderStyle = PreviewDataGrid.TryFindResource("RefineFirstColumnHeaderStyle") as Style ?? normalHeaderStyle;
            Style firstCellStyle = PreviewDataGrid.TryFindResource("RefineFirstColumnCellStyle") as Style ?? normalCellStyle;
            // Ordered by DisplayIndex because a user reorder changes only DisplayIndex, not the
            // order of the Columns collection.
            DataGridColumn firstColumn = PreviewDataGrid.Columns
                .Where(c => c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex)
                .ToList()
                .FirstOrDefault();

            // Every column is reset to the normal styles first, so the column that used to be
            // first loses its special look.
            foreach (var column in PreviewDataGrid.Columns)
            {
                column.HeaderStyle = normalHeaderStyle;
                column.CellStyle = normalCellStyle;
            }

            if (firstColumn != null)
            {
                firstColumn.HeaderStyle = firstHeaderStyle;
                firstColumn.CellStyle = firstCellStyle;
            }

            // Existing rows are regenerated and laid out again so that already realized cells pick
            // up the reassigned styles.
            PreviewDataGrid.Items.Refresh();
            PreviewDataGrid.UpdateLayout();
        }
    }
}
