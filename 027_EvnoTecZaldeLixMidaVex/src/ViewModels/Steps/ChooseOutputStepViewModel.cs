/*
 * Backs the wizard's last step, where the user picks the outputs and the table style.
 * OnEnteringStep copies the manager's OutputSettings into the properties on the first visit only;
 * on every visit it reloads the current drawing's table styles and selects the stored style or the
 * current one. OnLeavingStep writes the properties back into OutputSettings and the manager's
 * Filename. Selecting a style reloads its cell styles and redraws the preview, which needs the
 * TablePreviewer that the DPI setter creates. Requests to edit a style go to the view through
 * EditTableStyleRequested.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVexBridge;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    /// <summary>
    /// The last step: where the report goes (a table inserted in the drawing, optionally data-linked to the
    /// .zext; the .zext itself; an external xlsx/csv/txt file) and the table's style, title and cell styles,
    /// with a preview. Leaving the step writes the choices into the manager's OutputSettings.
    /// </summary>
    public class ChooseOutputStepViewModel : WizardStepViewModel
    {
        private bool _insertTable;
        private bool _useDataLinkForTable;
        private bool _saveExtractionFile;
        private string _extractionFilePath;
        private bool _exportToExternalFile;
        private string _outputFilePath;
        private int _excelFileType;
        private bool _isEditingExistDatalinkTable;
        private bool _arePathInputsEnabled = true;
        private List<string> _tableStyles = new List<string>();
        private string _selectedTableStyle;
        private List<string> _cellStyles = new List<string>();
        private string _tableTitle;
        private string _titleCellStyle;
        private string _headerCellStyle;
        private string _dataCellStyle;
        private ImageSource _tablePreview;
        /// <summary>
        /// Default scale until the view reports the window's DPI; the previewer is created only
        /// when this is set.
        /// </summary>
        private DpiScale _controlDpiScale = new DpiScale(1, 1);

        public ChooseOutputStepViewModel(MidaVexDataExtractionManager settings)
            : base(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_TITLE, settings)
        {
            // Editing a table style is enabled only while table insertion is on.
            EditTableStyleCommand = new RelayCommand(_ => EditTableStyle(), _ => InsertTable);
            _excelFileType = BridgeUtil.GetDxDelConfOption(4);
        }

        /// <summary>
        /// The handler shows the style editor and sets NewTableStyleName; an empty name means no
        /// style is to be selected.
        /// </summary>
        public event EventHandler<EditTableStyleEventArgs> EditTableStyleRequested;

        public ICommand EditTableStyleCommand { get; }

        public bool InsertTable
        {
            get => _insertTable;
            // IsTableStyleEnabled is derived from InsertTable, so its change is announced only
            // when InsertTable actually changes.
            set { if (SetProperty(ref _insertTable, value)) OnPropertyChanged(nameof(IsTableStyleEnabled)); }
        }

        public bool UseDataLinkForTable
        {
            get => _useDataLinkForTable;
            set => SetProperty(ref _useDataLinkForTable, value);
        }

        public bool SaveExtractionFile
        {
            get => _saveExtractionFile;
            set => SetProperty(ref _saveExtractionFile, value);
        }

        public string ExtractionFilePath
        {
            get => _extractionFilePath;
            set => SetProperty(ref _extractionFilePath, value);
        }

        public bool ExportToExternalFile
        {
            get => _exportToExternalFile;
            set => SetProperty(ref _exportToExternalFile, value);
        }

        public string OutputFilePath
        {
            get => _outputFilePath;
            set => SetProperty(ref _outputFilePath, value);
        }

        /// <summary>The Excel file type last chosen in the save dialog (bridge option 4).</summary>
        public int ExcelFileType
        {
            get => _excelFileType;
            set => SetProperty(ref _excelFileType, value);
        }

        /// <summary>Paths whose overwriting the user has already agreed to (or picked in a save dialog).</summary>
        public HashSet<string> FilesExistenceChecked { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Editing the extraction behind a data-linked table.</summary>
        public bool IsEditingExistDatalinkTable
        {
            get => _isEditingExistDatalinkTable;
            set => SetProperty(ref _isEditingExistDatalinkTable, value);
        }

        /// <summary>The .zext and output paths can be changed (not when editing an existing extraction).</summary>
        public bool ArePathInputsEnabled
        {
            get => _arePathInputsEnabled;
            set => SetProperty(ref _arePathInputsEnabled, value);
        }

        public bool IsTableStyleEnabled => InsertTable;

        public List<string> TableStyles
        {
            get => _tableStyles;
            private set => SetProperty(ref _tableStyles, value);
        }

        public string SelectedTableStyle
        {
            get => _selectedTableStyle;
            set
            {
                if (SetProperty(ref _selectedTableStyle, value))
                {
                    // Each new style reloads that style's cell styles from the current database
                    // and redraws the preview; setting the same style again does neither.
                    CellStyles = DbUtilities.GetCellStylesOfTableStyle(DbUtilities.CurDb(), value);
                    UpdatePreview();
                }
            }
        }

        public List<string> CellStyles
        {
            get => _cellStyles;
            private set => SetProperty(ref _cellStyles, value);
        }

        public string TableTitle
        {
            get => _tableTitle;
            set => SetProperty(ref _tableTitle, value);
        }

        public string TitleCellStyle
        {
            get => _titleCellStyle;
            set => SetProperty(ref _titleCellStyle, value);
        }

        public string HeaderCellStyle
        {
            get => _headerCellStyle;
            set => SetProperty(ref _headerCellStyle, value);
        }

        public string DataCellStyle
        {
            get => _dataCellStyle;
            set => SetProperty(ref _dataCellStyle, value);
        }

        public ImageSource TablePreview
        {
            get => _tablePreview;
            private set => SetProperty(ref _tablePreview, value);
        }

        /// <summary>The previewer of the table style, made for the window's DPI once that is known.</summary>
        public TablePreviewHelper TablePreviewer { get; private set; }

        public DpiScale ControlDpiScale
        {
            get => _controlDpiScale;
            set
            {
                // Every set, even with the same scale, disposes the old previewer and creates a
                // new one for the current document and database at this scale.
                _controlDpiScale = value;
                TablePreviewer?.Dispose();
                TablePreviewer = new TablePreviewHelper();
                TablePreviewer.Init(DbUtilities.CurDoc(), DbUtilities.CurDb(), value);
                UpdatePreview();
            }
        }

        /// <summary>At least one output: a table in the drawing or an external file.</summary>
        public override bool CanMoveNext()
        {
            // Saving the .zext alone does not count as an output.
            return InsertTable || ExportToExternalFile;
        }

        public override void OnEnteringStep()
        {
            var output = _extractionSettings.OutputSettings;
            // On later visits the properties keep the user's edits instead of being reloaded from
            // the settings.
            if (IsFirstTimeEntering)
            {
                InsertTable = output.OutputFlags.HasFlag(MidaVexOutputFlags.Table);
                ExportToExternalFile = output.OutputFlags.HasFlag(MidaVexOutputFlags.File);
                UseDataLinkForTable = output.UseDataLinkForTable;
                OutputFilePath = output.FileName;
                ExtractionFilePath = _extractionSettings.Filename;
                // The .zext is saved by default only when the settings already have a file name.
                SaveExtractionFile = !string.IsNullOrEmpty(_extractionSettings.Filename);
                TableTitle = output.TableTitle;
                TitleCellStyle = output.TitleCellStyle;
                HeaderCellStyle = output.HeaderCellStyle;
                DataCellStyle = output.DataCellStyle;
            }
            // Styles are reloaded on every visit; when the stored style is empty or no longer in
            // the list, the current table style is used.
            TableStyles = DbUtilities.GetTableStyles(DbUtilities.CurDb());
            SelectedTableStyle = string.IsNullOrEmpty(output.TableStyleName) || !TableStyles.Contains(output.TableStyleName)
                ? DbUtilities.GetCTableStyle()
                : output.TableStyleName;
            base.OnEnteringStep();
        }

        public override void OnLeavingStep()
        {
            var output = _extractionSettings.OutputSettings;
            var flags = MidaVexOutputFlags.None;
            if (InsertTable)
                flags |= MidaVexOutputFlags.Table;
            if (ExportToExternalFile)
                flags |= MidaVexOutputFlags.File;
            output.OutputFlags = flags;
            // The data link applies only when a table is inserted, and the file name and type only
            // when exporting; otherwise they are cleared to empty and none.
            output.UseDataLinkForTable = InsertTable && UseDataLinkForTable;
            output.FileName = ExportToExternalFile ? OutputFilePath : "";
            // The file type is derived from the output path by GetExternalFileExtType.
            output.FileOutputType = ExportToExternalFile ? CommonUtilities.GetExternalFileExtType(OutputFilePath) : MidaVexExportFileUtils.FileType.none;
            output.TableStyleName = SelectedTableStyle;
            output.TableTitle = TableTitle;
            output.TitleCellStyle = TitleCellStyle;
            output.HeaderCellStyle = HeaderCellStyle;
            output.DataCellStyle = DataCellStyle;
            // If saving is unchecked or the path is blank, the manager keeps its previous Filename
            // rather than having it cleared.
            if (SaveExtractionFile && !string.IsNullOrWhiteSpace(ExtractionFilePath))
                _extractionSettings.Filename = ExtractionFilePath;
            // IsCompleted records whether at least one output was chosen.
            IsCompleted = CanMoveNext();
            base.OnLeavingStep();
        }

        private void EditTableStyle()
        {
            var args = new EditTableStyleEventArgs();
            EditTableStyleRequested?.Invoke(this, args);
            // The style list is reloaded before selecting, so the new style is in TableStyles and
            // its cell styles and preview load.
            if (string.IsNullOrEmpty(args.NewTableStyleName))
                return;
            TableStyles = DbUtilities.GetTableStyles(DbUtilities.CurDb());
            SelectedTableStyle = args.NewTableStyleName;
        }

        private void UpdatePreview()
        {
            var db = DbUtilities.CurDb();
            // Before the DPI is known there is no previewer, and without a database there is
            // nothing to draw from.
            if (TablePreviewer == null || db == null)
                return;
            try
            {
                // A sample table in the chosen style is drawn and then disposed; only the image is
                // kept.
                using (var table = new Table())
                {
                    table.TableStyle = TableInsertUtilities.GetTableStyle(db, SelectedTableStyle);
                    table.SetSize(4, 3);
                    TablePreview = TablePreviewer.GenerateTablePreview(table);
                }
            }
            catch (Exception ex)
            {
                // Errors go to NetExceptionProcess, and the previous preview stays shown.
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }
        }
    }
}
