/*
 * Code-behind for a WPF user control whose click handlers open save dialogs and write the chosen
 * paths back into the ChooseOutputStepViewModel taken from DataContext. One handler picks the
 * extraction file path with the zext extension, and the other asks BridgeUtil for an Excel path
 * and file type; both add the chosen path to FilesExistenceChecked.
 */
using System.Windows;
using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using ElmeRia.Properties;
using EvnoTec.ZaldeLix.MidaVexBridge;
using EvnoTec.ZaldeLix.MidaVexBridge.ViewModels;
using EvnoTec.ZaldeLix.Windows;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    //对应的是导出格式这个界面
    public partial class ChooseOutputStepView : UserControl
    {
        public ChooseOutputStepView()
        {
            InitializeComponent();
        }

        public void OnBrowseZextSavePathClicked(object sender, RoutedEventArgs e)
        {
            // Both handlers expect DataContext to be a ChooseOutputStepViewModel.
            ChooseOutputStepViewModel viewModel = DataContext as ChooseOutputStepViewModel;
            string title = ElmeRiaRes.IDS_ZALDELIX_SAVEAS;
            string fileName = string.Empty;
            // GetFileName can throw on a malformed path; the empty catch then leaves fileName as
            // the empty string.
            try
            {
                fileName = System.IO.Path.GetFileName(viewModel.ExtractionFilePath);
            }
            catch { }
            string extensions = "zext";
            SaveFileDialog fileDlg = new SaveFileDialog(title, fileName, extensions, "DataExtraction_zext", default(SaveFileDialog.SaveFileDialogFlags));
            // Only a confirmed dialog updates the view model; cancelling leaves it unchanged.
            if (fileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.ExtractionFilePath = fileDlg.Filename;
                viewModel.FilesExistenceChecked.Add(fileDlg.Filename);
            }
        }

        public void OnBrowseExternalFileSavePathClicked(object sender, RoutedEventArgs e)
        {
            ChooseOutputStepViewModel viewModel = DataContext as ChooseOutputStepViewModel;
            string saveFileFilter = ElmeRiaRes.IDS_ZALDELIX_SAVEAS;
            string outputFilePath = viewModel.OutputFilePath;
            int excelFileType = viewModel.ExcelFileType;
            // Path and type go by ref so the dialog starts from the current values and returns the
            // user's choice when ret is true.
            bool ret = BridgeUtil.ShowSaveExcelFileDialog(ref outputFilePath, saveFileFilter, ref excelFileType);
            if (ret)
            {
                viewModel.OutputFilePath = outputFilePath;
                viewModel.ExcelFileType = excelFileType;
                viewModel.FilesExistenceChecked.Add(outputFilePath);
            }
        }
    }
}
