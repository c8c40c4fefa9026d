/*
 * Code-behind for a dialog bound to a ColumnSortOptionsViewModel. OK and Cancel set DialogResult,
 * while the close button closes the window without setting it. A preview mouse handler turns a
 * left click anywhere in a grid row into selection, current cell and edit mode. For the leftmost
 * displayed column it then waits until the editing element exists, finds its ComboBox, gives it
 * the view model's ColumnChoices and focuses it. Two static helpers walk the visual tree upward
 * and downward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    public partial class ColumnSortOptionsWindow : Window
    {
        /// <summary>
        /// Set once by the constructor; the deferred combo box setup reads it first and only falls
        /// back to DataContext if it is null.
        /// </summary>
        private ColumnSortOptionsViewModel _viewModel;

        public ColumnSortOptionsWindow(ColumnSortOptionsViewModel viewModel)
        {
            // Throwing before InitializeComponent means no window content is built for a null view
            // model.
            if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike OK and Cancel, this closes without assigning DialogResult.
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // With a window opened by ShowDialog, assigning DialogResult also closes it and
            // becomes the return value of ShowDialog.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            HelpCenter.InvokeHelp("", "DATAEXTRACTION_DIA02", 0);
        }

        private void OnDataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid dataGrid))
            {
                return;
            }

            var originalSource = e.OriginalSource as DependencyObject;
            // The click may land on row chrome outside any cell, such as the row header, so the
            // cell can be null while the row is still found.
            var cell = FindAncestor<DataGridCell>(originalSource);
            var row = FindAncestor<DataGridRow>(originalSource);
            if (row == null)
            {
                return;
            }

            // Without a cell, the first entry of the Columns collection is used, which is not
            // necessarily the one displayed first after a reorder.
            var column = cell?.Column ?? (dataGrid.Columns.Count > 0 ? dataGrid.Columns[0] : null);
            if (column == null)
            {
                return;
            }

            // Selection and current cell are set before BeginEdit so that edit mode starts on the
            // clicked cell rather than on the previous current cell.
            dataGrid.SelectedItem = row.Item;
            dataGrid.CurrentCell = new DataGridCellInfo(row.Item, column);
            dataGrid.BeginEdit();

            // Only the column currently displayed leftmost gets the combo box setup, whatever its
            // position in Columns.
            if (column.DisplayIndex == 0)
            {
                // Background priority defers the lookup until the editing template has been
                // generated, so GetCellContent returns the editing element instead of the display
                // one.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var element = column.GetCellContent(row);
                    // The cell content may be the ComboBox itself or a container that holds one
                    // somewhere below it.
                    var comboBox = element as ComboBox ?? FindVisualChild<ComboBox>(element);
                    if (comboBox != null)
                    {
                        var viewModel = _viewModel ?? DataContext as ColumnSortOptionsViewModel;
                        if (viewModel != null)
                        {
                            comboBox.ItemsSource = viewModel.ColumnChoices;
                        }
                        comboBox.Focus();
                    }
                }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Checks the start element itself first, then each parent in turn, and returns null once
        /// the root is passed.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T match)
                {
                    return match;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>
        /// Depth-first pre-order search that returns the first match it reaches; a child is tested
        /// before its own descendants, and siblings are tested after them.
        /// </summary>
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
    }
}
