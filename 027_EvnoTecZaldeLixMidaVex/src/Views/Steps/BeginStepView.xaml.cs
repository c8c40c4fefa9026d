/*
 * Code-behind that answers the step view model's two browse requests by opening a file dialog,
 * checking the chosen file and writing its path back to the view model. Event subscriptions follow
 * DataContext changes, so the handlers always serve the view model currently bound. In each
 * browse, an invalid file shows a warning and the dialog reopens; the loop ends on a valid file or
 * when the user cancels, and cancelling leaves the path unchanged.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    public partial class BeginStepView : UserControl
    {
        public BeginStepView()
        {
            InitializeComponent();
            // The view model may be assigned after construction or replaced later, so subscription
            // is tied to DataContext changes instead of being done once here.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old view model stops it from holding a reference to this view and
            // from opening dialogs on it after it has been replaced.
            if (e.OldValue is BeginStepViewModel oldVm)
            {
                oldVm.TemplateBrowseRequested -= OnTemplateBrowseRequested;
                oldVm.ExistingExtractionBrowseRequested -= OnExistingExtractionBrowseRequested;
            }

            if (e.NewValue is BeginStepViewModel newVm)
            {
                newVm.TemplateBrowseRequested += OnTemplateBrowseRequested;
                newVm.ExistingExtractionBrowseRequested += OnExistingExtractionBrowseRequested;
            }
        }

        private void OnTemplateBrowseRequested(object sender, EventArgs e)
        {
            // The view model is read from DataContext when the event fires; the sender is not
            // used.
            var viewModel = DataContext as BeginStepViewModel;
            if (viewModel == null)
            {
                return;
            }

            string title = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECT_ZEXT;
            // Semicolon-separated list handed to the dialog, so both extensions can be picked
            // here.
            string ext = "zext;zex";
            var dialog = new OpenFileDialog(title, "", ext, "DataExtraction_zext", default(OpenFileDialog.OpenFileDialogFlags));
            
            // 验证文件有效性
            while (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The extension is trimmed and lower-cased before comparing, so "A.ZEX" gives
                // ".zex" and goes to the zex validator; any other extension, ".zext" included,
                // goes to the zext validator.
                if (Path.GetExtension(dialog.Filename).Trim().ToLower() == ".zex" ? MidaVexUtils.IsZexFileValid(dialog.Filename) : MidaVexUtils.IsZextFileValid(dialog.Filename))
                {
                    viewModel.TemplatePath = dialog.Filename;
                    return;
                }
                // After the warning the while condition reopens the dialog; cancelling there exits
                // without touching TemplatePath.
                LocalizedMessageBox.Show(Window.GetWindow(this), ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_INVALID_ZEXT_WARNING_CONTENT, ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_INVALID_ZEXT_WARNING_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OnExistingExtractionBrowseRequested(object sender, EventArgs e)
        {
            var viewModel = DataContext as BeginStepViewModel;
            if (viewModel == null)
            {
                return;
            }

            string title = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECT_EXSITING_ZEXT;
            // Only one extension is offered here, so only the zext validator is used below.
            string ext = "zext";
            var dialog = new OpenFileDialog(title, "", ext, "DataExtraction_zext", default(OpenFileDialog.OpenFileDialogFlags));
            
            // 验证文件有效性
            while (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (MidaVexUtils.IsZextFileValid(dialog.Filename))
                {
                    viewModel.ExistingExtractionPath = dialog.Filename;
                    return;
                }
                LocalizedMessageBox.Show(Window.GetWindow(this), ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_INVALID_ZEXT_WARNING_CONTENT, ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_INVALID_ZEXT_WARNING_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
