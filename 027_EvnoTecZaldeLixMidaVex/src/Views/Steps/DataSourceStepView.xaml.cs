/*
 * Code-behind for the data-source step: it answers the view model's requests (add folder, add
 * drawings, confirm delete, extraction settings, edit folder) by showing a dialog and writing the
 * user's choices and a confirmation flag into the event arguments. The add-folder options the user
 * last confirmed are remembered in fields and used to prefill the next add-folder dialog. Tree
 * view mouse, context-menu and checkbox handlers pass multi-selection gestures to the view model:
 * Shift extends to the anchor, Ctrl toggles one node, a plain click clears the multi-selection,
 * and a checkbox click copies its state to every selected node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Views.Dialogs;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    public partial class DataSourceStepView : UserControl
    {
        public DataSourceStepView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DataSourceStepViewModel oldVm)
            {
                oldVm.AddFolderOptionsRequested -= OnAddFolderOptionsRequested;
                oldVm.AddDrawingsRequested -= OnAddDrawingsRequested;
                oldVm.DeleteNodeConfirmationRequested -= OnDeleteNodeConfirmationRequested;
                oldVm.ExtractionSettingsRequested -= OnExtractionSettingsRequested;
                oldVm.FolderSettingsEditRequested -= OnFolderSettingsEditRequested;
            }

            if (e.NewValue is DataSourceStepViewModel newVm)
            {
                newVm.AddFolderOptionsRequested += OnAddFolderOptionsRequested;
                newVm.AddDrawingsRequested += OnAddDrawingsRequested;
                newVm.DeleteNodeConfirmationRequested += OnDeleteNodeConfirmationRequested;
                newVm.ExtractionSettingsRequested += OnExtractionSettingsRequested;
                newVm.FolderSettingsEditRequested += OnFolderSettingsEditRequested;
            }
        }

        /// <summary>
        /// Last confirmed add-folder options, kept per view instance; before the first confirmation
        /// the dialog opens with an empty path, subfolders included and pattern "*".
        /// </summary>
        private string _lastSelectedFolderPath = "";
        private bool _lastIncludeSubFolder = true;
        private bool _lastAutoIncludeNewDrawings = false;
        private bool _lastUseWildcardSelection = false;
        private string _lastWildcardPattern = "*";

        private void OnAddFolderOptionsRequested(object sender, AddFolderOptionsEventArgs e)
        {
            var dlg = new AddFolderOptionsWindow
            {
                SelectedFolderPath = _lastSelectedFolderPath,
                IncludeSubFolders = _lastIncludeSubFolder,
                AutoIncludeNewDrawings = _lastAutoIncludeNewDrawings,
                UseWildcardSelection = _lastUseWildcardSelection,
                WildcardPattern = _lastWildcardPattern
            };
            // The result is a nullable bool; only true counts as confirmation, while false or null
            // leaves the event arguments untouched, IsConfirmed included.
            var result = WindowDialogService.ShowDialog(dlg, Window.GetWindow(this));
            if (result == true)
            {
                e.IsConfirmed = true;
                // Each chained assignment stores the dialog value both in the arguments and in the
                // remembered field used for the next dialog.
                _lastSelectedFolderPath = e.FolderPath = dlg.SelectedFolderPath;
                _lastIncludeSubFolder = e.IncludeSubFolders = dlg.IncludeSubFolders;
                _lastAutoIncludeNewDrawings = e.AutoIncludeNewDrawings = dlg.AutoIncludeNewDrawings;
                _lastUseWildcardSelection = e.UseWildcardSelection = dlg.UseWildcardSelection;
                // With wildcards off, the remembered pattern is reset to empty and
                // e.WildcardPattern is not assigned, so it keeps whatever value it already had.
                if (dlg.UseWildcardSelection)
                {
                    _lastWildcardPattern = e.WildcardPattern = dlg.WildcardPattern;
                }
                else
                {
                    _lastWildcardPattern = "";
                }
                
                // The list is cleared before copying so it holds only this dialog's picks; a null
                // list from the dialog is treated as empty.
                e.SelectedNewDrawingPaths.Clear();
                foreach(var path in dlg.SelectedNewDrawingPaths ?? Enumerable.Empty<string>())
                {
                    e.SelectedNewDrawingPaths.Add(path);
                }
            }
        }

        private void OnAddDrawingsRequested(object sender, AddDrawingsEventArgs e)
        {
            var title = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_OPEN_FILE_TITLE;
            var ext = "dwg;dst";
            // AllowMultiple lets GetFilenames return several files in one pick.
            var dialog = new EvnoTec.ZaldeLix.Windows.OpenFileDialog(title, "", ext, title, EvnoTec.ZaldeLix.Windows.OpenFileDialog.OpenFileDialogFlags.AllowMultiple);
            var result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string[] files = dialog.GetFilenames();
                // An OK with no files leaves IsConfirmed unset, the same as a cancel.
                if (files.Length > 0)
                {
                    e.IsConfirmed = true;
                    foreach (var file in files)
                    {
                        e.SelectedDrawingPaths.Add(file);
                    }
                }
            }
        }

        private void OnDeleteNodeConfirmationRequested(object sender, DeleteNodeConfirmationEventArgs e)
        {
            // The owning window's native handle makes the task dialog modal to it.
            var hwnd = new WindowInteropHelper(Window.GetWindow(this)).Handle;
            // The third tuple element is not needed and is discarded.
            var (buttonId, result, _, isChecked) = Utility.DeleteNodeConfirmationTaskDialog.Show(
                hwnd,
                e.IsFolder,
                e.TargetPath,
                e.TotalCount);

            // Deletion counts as confirmed only when button id is 0 and the result is Yes;
            // anything else is a refusal, and AlwaysDelete is written only on confirmation.
            if (buttonId == 0 && result == EvnoTec.ZaldeLix.Windows.Data.TaskDialogWrapper.TaskDialogResult.Yes)
            {
                e.IsConfirmed = true;
                e.AlwaysDelete = isChecked;
            }
            else
            {
                e.IsConfirmed = false;
            }
        }

        private void OnExtractionSettingsRequested(object sender, ExtractionSettingsEventArgs e)
        {
            // The dialog is prefilled from the arguments' current values; on cancel those values
            // stay as they were and only IsConfirmed is set to false.
            var dlg = new OtherSettingsWindow(
                e.ExtractFromBlocks,
                e.ExtractFromExternalReferences,
                e.IncludeExternalReferencesInBlockCount,
                e.Scope);
            var result = WindowDialogService.ShowDialog(dlg, Window.GetWindow(this));
            if (result == true)
            {
                e.IsConfirmed = true;
                e.ExtractFromBlocks = dlg.ExtractFromBlocks;
                e.ExtractFromExternalReferences = dlg.ExtractFromExternalReferences;
                e.IncludeExternalReferencesInBlockCount = dlg.IncludeExternalReferencesInBlockCount;
                e.Scope = dlg.Scope;
            }
            else
            {
                e.IsConfirmed = false;
            }
        }

        private void OnFolderSettingsEditRequested(object sender, FolderSettingsEditEventArgs e)
        {
            // Null arguments or a null folder return without a dialog, so IsConfirmed keeps its
            // default.
            if (e?.Folder == null)
            {
                return;
            }

            var dlg = new AddFolderOptionsWindow
            {
                SelectedFolderPath = e.Folder.FullPath,
                IncludeSubFolders = e.Folder.IncludeSubFolders,
                AutoIncludeNewDrawings = e.Folder.AutoIncludeNewDrawings,
                UseWildcardSelection = e.Folder.UseWildcardSelection,
                WildcardPattern = e.Folder.UseWildcardSelection ? e.Folder.WildcardPattern : ""
            };

            var result = WindowDialogService.ShowDialog(dlg, Window.GetWindow(this));
            if (result == true)
            {
                // The folder object is edited in place. The pattern is copied even when wildcards
                // are off, and new drawing paths are appended to the list without clearing it
                // first.
                e.Folder.FullPath = dlg.SelectedFolderPath;
                e.Folder.IncludeSubFolders = dlg.IncludeSubFolders;
                e.Folder.AutoIncludeNewDrawings = dlg.AutoIncludeNewDrawings;
                e.Folder.UseWildcardSelection = dlg.UseWildcardSelection;
                e.Folder.WildcardPattern = dlg.WildcardPattern;
                e.SelectedNewDrawingPaths.AddRange(dlg.SelectedNewDrawingPaths);
                e.IsConfirmed = true;
            }
        }

        /// <summary>
        /// Right-click focuses and selects the item under the pointer so the context menu acts on
        /// it. The multi-selection is cleared only when that node is outside it, so right-clicking
        /// inside a group keeps the group. Handled stops the event from reaching ancestor
        /// TreeViewItems, which would otherwise select themselves.
        /// </summary>
        private void OnTreeViewItemRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                var tViewItem = FindTreeViewItem(e.OriginalSource as DependencyObject);
                if (tViewItem != null)
                {
                    tViewItem.Focus();
                    tViewItem.IsSelected = true;
                    var node = tViewItem.DataContext as FileNodeViewModel;
                    if (node == null) { return; }
                    var vm = DataContext as DataSourceStepViewModel;
                    if (vm == null) { return; }
                    if (!vm.NodeInMultiSelection(node))
                        vm.ClearAllMultiSelection();
                    e.Handled = true;
                }
            }            
        }
        /// <summary>
        /// Walks visual parents upward from the hit element and returns the nearest TreeViewItem,
        /// which for nested items is the innermost one; returns null when none is found.
        /// </summary>
        private TreeViewItem FindTreeViewItem(DependencyObject start)
        {
            DependencyObject current = start;
            while (current != null)
            {
                if (current is TreeViewItem tvi)
                    return tvi;
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// No context menu for a group root node. When the source is not bound to a node, for
        /// example a blank area, the menu opens only if a non-group node is selected.
        /// </summary>
        private void TreeView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            var vm = DataContext as DataSourceStepViewModel;
            if (vm == null) return;
            var fe = e.OriginalSource as FrameworkElement;
            if (fe == null) return;
            var node = fe.DataContext as FileNodeViewModel;
            if (node != null)
            {
                if (vm.IsGroupNodeRoot(node))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (vm.SelectedNode == null || vm.SelectedNode.IsGroupNode)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Preview runs before the TreeView's own click handling; marking Shift and Ctrl clicks
        /// handled keeps the default single selection from replacing the multi-selection.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tViewItem = FindTreeViewItem(e.OriginalSource as DependencyObject);
            var node = tViewItem?.DataContext as FileNodeViewModel;
            if (node == null) { return; }
            var vm = DataContext as DataSourceStepViewModel;
            if (vm == null) { return; }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                vm.ShiftMultiSelectToAnchor(node);
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                vm.CtrlMultiSelectFlipNode(node);
                e.Handled = true;
                return;
            }

            // A checkbox click on a node already in the multi-selection returns early, keeping the
            // selection so CheckBox_Click can apply the new state to all selected nodes.
            if (e.OriginalSource is FrameworkElement fe && (fe is CheckBox || fe.TemplatedParent is CheckBox))
            {
                if (vm.SelectedItems.Contains(node))
                    return;

                node.IsSelected = true;
            }

            // A plain click, or a checkbox click outside the selection, resets the
            // multi-selection; the event is not handled, so normal selection proceeds.
            vm.ClearAllMultiSelection();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb == null) { return; }
            var currentItem = cb.DataContext;
            // IsChecked is nullable and is read after the toggle, so it already holds the new
            // state; it is copied to every other selected node, and the clicked node is skipped
            // because its checkbox already shows that state.
            var toChecked = cb.IsChecked;
            var vm = DataContext as DataSourceStepViewModel;
            if (vm == null) { return; }

            foreach (var node in vm.SelectedItems)
                if (node != currentItem)
                    node.IsChecked = toChecked;
        }
    }
}
