using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex;
using EvnoTec.ZaldeLix.MidaVex.Models;
using EvnoTec.ZaldeLix.MidaVexBridge;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;
using Window = System.Windows.Window;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels
{
    /// <summary>
    ///     View model that powers the Data Extraction wizard window.
    ///     Manages navigation between steps and keeps the UI state in sync with the current extraction settings.
    /// </summary>
    public class DataExtractionViewModel : ViewModelBase
    {
        /// <summary>
        ///     Reference to the data source step.
        /// </summary>
        private readonly DataSourceStepViewModel _dataSourceStep;

        /// <summary>
        ///     Tracks the wizard step that is currently visible to the user.
        ///     Exposed so callers can both observe and reposition the wizard in code behind.
        /// </summary>
        private WizardStepViewModel _selectedStep;

        private bool _rememberSettings;

        /// <summary>
        ///     Indicates whether the <see cref="BeginStepViewModel" /> is skipped on startup,
        ///     which also prevents navigating back to it.
        /// </summary>
        private bool _skipBeginStep;

        private MidaVexDataExtractionManager _extractionSettings;
        private Editor _ed;

        public MidaVexDataExtractionManager ExtractionSettings => _extractionSettings;
        /// <summary>
        ///     Initializes a new instance of the <see cref="DataExtractionViewModel" /> class.
        /// </summary>
        public DataExtractionViewModel(CreateWindowParams param)
        {
            // Null when there is no active document.
            _ed = Application.DocumentManager?.MdiActiveDocument?.Editor;
            _extractionSettings = param.ExtractionSettings;
            var beginStep = new BeginStepViewModel(_extractionSettings);
            var dataSourceStep = new DataSourceStepViewModel(_extractionSettings);
            var selectObjectsStep = new SelectObjectsStepViewModel(_extractionSettings);
            var selectPropertiesStep = new SelectPropertiesStepViewModel(_extractionSettings);
            var refineTableDataStep = new RefineDataStepViewModel(_extractionSettings);
            var chooseOutputStepViewModel = new ChooseOutputStepViewModel(_extractionSettings);

            _dataSourceStep = dataSourceStep;
            ChooseOutputStep = chooseOutputStepViewModel;
            DataSourceStep = dataSourceStep;

            Steps = new ObservableCollection<WizardStepViewModel>
            {
                beginStep,
                dataSourceStep,
                selectObjectsStep,
                selectPropertiesStep,
                refineTableDataStep,
                chooseOutputStepViewModel
            };

            // Step numbers are 1-based. With the six steps above, the output step shows "(6/6)" in
            // the title.
            for (var i = 0; i < Steps.Count; i++)
            {
                Steps[i].StepNumber = i + 1;
                Steps[i].TotalSteps = Steps.Count;
                Steps[i].PropertyChanged += StepOnPropertyChanged;
            }

            NextCommand = new RelayCommand(_ => MoveTo(1), _ => CanGoNext);
            PreviousCommand = new RelayCommand(_ => MoveTo(-1), _ => CanGoBack);
            FinishCommand = new RelayCommand(window => Finish(window as Window), _ => CanFinish);
            CancelCommand = new RelayCommand(_ =>
            {
                CancelRequested?.Invoke(this, EventArgs.Empty);
            });

            // A new extraction starts at the begin step. Any other purpose loads the given zext
            // file and opens at the data source step, with back navigation to the begin step
            // blocked.
            if (param.Purpose == CreateWindowParams.CreatePurpose.CreateNewExtraction)
            {
                _skipBeginStep = false;
                SelectedStep = Steps.First();
            }
            else
            {
                beginStep.Mode = BeginStepViewModel.ExtractionMode.EditExisting;
                beginStep.IsEditingExistingExtraction = true;
                dataSourceStep.IsEditingExistingExtraction = true;
                chooseOutputStepViewModel.IsEditingExistDatalinkTable = true;

                // Filename is assigned before Load so the manager already knows its file while
                // loading.
                _extractionSettings.Filename = param.ZextPath;
                _extractionSettings.Load(param.ZextPath);
                _skipBeginStep = true;
                SelectedStep = dataSourceStep;
            }
            // The SelectedStep setter never calls OnEnteringStep, so the first visible step is
            // notified here explicitly.
            SelectedStep.OnEnteringStep();
        }

        /// <summary>
        ///     Gets the view model for the step that configures how the extraction results are written out.
        /// </summary>
        public ChooseOutputStepViewModel ChooseOutputStep
        {
            get;
        }

        /// <summary>
        ///     Gets the view model for the data source step.
        /// </summary>
        public DataSourceStepViewModel DataSourceStep
        {
            get;
        }

        /// <summary>
        ///     Gets the ordered collection of wizard steps displayed by the window.
        /// </summary>
        public ObservableCollection<WizardStepViewModel> Steps
        {
            get;
        }

        /// <summary>
        ///     Command that advances the wizard to the next step (if any).
        /// </summary>
        public RelayCommand NextCommand
        {
            get;
        }

        /// <summary>
        ///     Command that validates the output settings and finalizes the wizard when the user has progressed through the
        ///     last step.
        /// </summary>
        public RelayCommand FinishCommand
        {
            get;
        }

        /// <summary>
        ///     Command that moves the wizard back to the previous step.
        /// </summary>
        public RelayCommand PreviousCommand
        {
            get;
        }

        public RelayCommand CancelCommand
        {
            get;
        }

        /// <summary>
        ///     Raised when the wizard window should be dismissed.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        ///     Raised when the user chooses to cancel the wizard.
        /// </summary>
        public event EventHandler CancelRequested;

        /// <summary>
        ///     Raised when the user completes the wizard successfully and the results should be exported.
        /// </summary>
        internal event EventHandler<FinishEventArgs> FinishRequested;

        /// <summary>
        ///     Triggered when navigating from the <see cref="BeginStepViewModel" /> to verify file references immediately after
        ///     leaving the initial step.
        /// </summary>
        internal event EventHandler<CheckFileReferencesEventArgs> CheckFileReferencesRequested;

        /// <summary>
        ///     Triggered when navigating from the <see cref="DataSourceStepViewModel" /> to extract types and properties
        ///     immediately after leaving the step.
        /// </summary>
        internal event EventHandler<ExtractTypesAndPropertiesEventArgs> ExtractTypesAndPropertiesRequested;
        public event EventHandler<UnitsMismatchEventArgs> UnitsMismatchRequested;
        /// <summary>
        ///     Triggered when navigating from the <see cref="SelectPropertiesStepViewModel" /> to extract data immediately after
        ///     leaving the step.
        /// </summary>
        internal event EventHandler<ExtractDataEventArgs> ExtractDataRequested;

        internal event EventHandler NonUniformBlockPromptRequested;

        /// <summary>
        ///     Gets the dynamic title displayed in the window chrome.
        ///     Reflects the current step progress so the wizard always communicates its position.
        /// </summary>
        public string WindowTitle =>
            SelectedStep != null
                ? string.Format(
                    TextResources.DataExtractionWindowTitleWithStepFormat,
                    SelectedStep.Title,
                    StepProgressText)
                : TextResources.DataExtractionWindowTitleBase;

        public string StepProgressText =>
            SelectedStep != null
                ? $"({SelectedStep.StepNumber}/{Steps.Count})"
                : string.Empty;

        /// <summary>
        /// Next is hidden only on the output step, and Finish is shown only on the last step. Both
        /// assume the output step stays last in Steps.
        /// </summary>
        public bool IsNextButtonVisible => !(SelectedStep is ChooseOutputStepViewModel) && SelectedStep != null;

        public bool IsFinishButtonVisible =>
            SelectedStep != null && Steps.IndexOf(SelectedStep) == Steps.Count - 1;

        /// <summary>
        ///     Gets or sets the step that is currently being shown in the center of the window.
        ///     Any changes trigger a recalculation of the UI state so the header, navigation buttons, and title bar remain
        ///     accurate.
        /// </summary>
        public WizardStepViewModel SelectedStep
        {
            get => _selectedStep;
            set
            {
                // SetProperty reports no change when the same step is assigned again, so none of
                // the refreshes run then.
                if (SetProperty(ref _selectedStep, value))
                {
                    UpdateStepStates();
                    RefreshCommandStates();
                    OnPropertyChanged(nameof(WindowTitle));
                    OnPropertyChanged(nameof(StepProgressText));
                    OnPropertyChanged(nameof(IsNextButtonVisible));
                    OnPropertyChanged(nameof(IsFinishButtonVisible));
                }
            }
        }

        /// <summary>
        ///     Gets or sets whether the wizard settings should be remembered.
        /// </summary>
        public bool RememberSettings
        {
            get => _rememberSettings;
            set => SetProperty(ref _rememberSettings, value);
        }

        public string RememberSettingsLabel => TextResources.RememberSettingsLabel;
        public string PreviousButtonLabel => TextResources.PreviousButtonLabel;
        public string NextButtonLabel => TextResources.NextButtonLabel;
        public string FinishButtonLabel => TextResources.FinishButtonLabel;
        public string CancelButtonLabel => TextResources.CancelButtonLabel;

        /// <summary>
        /// Step index 1 can only go back when the begin step was not skipped. When editing, the
        /// data source step acts as the first step.
        /// </summary>
        public bool CanGoBack =>
            SelectedStep != null && (Steps.IndexOf(SelectedStep) > 1 || (Steps.IndexOf(SelectedStep) == 1 && !_skipBeginStep));

        public bool CanGoNext =>
            SelectedStep != null &&
            Steps.IndexOf(SelectedStep) > -1 &&
            Steps.IndexOf(SelectedStep) < Steps.Count - 1 &&
            SelectedStep.CanMoveNext();

        public bool CanFinish =>
            SelectedStep != null &&
            Steps.IndexOf(SelectedStep) == Steps.Count - 1 &&
            SelectedStep.CanMoveNext();

        /// <summary>
        ///     Moves the wizard forward or backward based on the current step's validation rules.
        ///     Raises requests for specific forward transitions:
        ///     - Leaving the begin step: file reference validation
        ///     - Leaving the data source step: type and property extraction
        ///     - Leaving the property selection step: data extraction
        /// </summary>
        /// <param name="direction">1 to move forward, -1 to move back.</param>
        private void MoveTo(int direction)
        {
            // Guards below make a move with no selection, an unknown step, or a target outside the
            // list a silent no-op.
            if (SelectedStep == null)
            {
                return;
            }

            var currentIndex = Steps.IndexOf(SelectedStep);
            if (currentIndex == -1)
            {
                return;
            }

            var nextIndex = currentIndex + direction;
            if (nextIndex < 0 || nextIndex >= Steps.Count)
            {
                return;
            }

            // Only forward moves are validated; going back is always allowed once the index is in
            // range.
            if (direction > 0)
            {
                // Validate that the current step can move forward
                // This ensures required fields are filled and selections are made
                if (!SelectedStep.CanMoveNext())
                {
                    return;
                }
            }

            // Backward moves out of the output step skip OnLeavingStep; every other step is
            // notified in both directions. The notice comes before the forward hooks below, so if
            // a hook declines, the step has been told it was left but stays selected.
            if (direction > 0 || !(SelectedStep is ChooseOutputStepViewModel))
            {
                // Notify the current step that we're leaving it
                // This gives the step an opportunity to save its state or perform cleanup
                SelectedStep.OnLeavingStep();
            }

            // When moving forward from BeginStep to the next step, trigger file reference checking
            // This validates that all external references in the drawing can be resolved before proceeding
            if (direction > 0)
            {
                if (SelectedStep is BeginStepViewModel beginStep)
                {
                    var eventData =
                        new CheckFileReferencesEventArgs
                        {
                            ExtractionSettings = _extractionSettings
                        };
                    CheckFileReferencesRequested?.Invoke(this, eventData);

                    // The wizard stays on the begin step unless the handler returns IsConfirmed as
                    // true; nothing below runs in that case.
                    if (!eventData.IsConfirmed)
                    {
                        return;
                    }

                    // Going on with missing references counts as a change, so the later steps are
                    // reset even if nothing else changed on the begin step.
                    if (eventData.IsContinueWithMissingReferences)
                    {
                        beginStep.IsDirty = true;
                    }

                    // A changed begin step sets IsFirstTimeEntering on every later step (index 1
                    // onward) so each one starts fresh on its next entry. The flag is then cleared
                    // so this reset happens only once per change.
                    if (beginStep.IsDirty)
                    {
                        for (var i = 1; i < Steps.Count; i++)
                        {
                            var step = Steps[i];
                            if (step != null)
                            {
                                step.IsFirstTimeEntering = true;
                            }
                        }

                        beginStep.IsDirty = false;
                    }
                }

                // When moving from DataSource to SelectObjects, trigger type and property extraction
                // This analyzes the drawing to discover available block types and their attributes
                if (SelectedStep is DataSourceStepViewModel)
                {
                    var eventData =
                        new ExtractTypesAndPropertiesEventArgs { ExtractionSettings = _extractionSettings };
                    ExtractTypesAndPropertiesRequested?.Invoke(this, eventData);

                    if (!eventData.IsConfirmed)
                    {
                        return;
                    }

                    // The units check runs only after type extraction is confirmed, and only when
                    // the extractor reports differing units. Declining keeps the wizard on the
                    // data source step.
                    if (!_extractionSettings.DrawingDataExtractor.IsHaveSameUnits)
                    {
                        var unitsMismatchE = new UnitsMismatchEventArgs(_extractionSettings.DrawingDataExtractor.FileUnitInfos);
                        UnitsMismatchRequested?.Invoke(this, unitsMismatchE);

                        if (!unitsMismatchE.IsConfirmed)
                        {
                            return;
                        }
                    }
                }
                // When moving from PropertySelection to RefineData, trigger data extraction
                // This scans the drawing objects and populates the table with matching data
                else if (SelectedStep is SelectPropertiesStepViewModel)
                {
                    var eventData = new ExtractDataEventArgs { ExtractionSettings = _extractionSettings };
                    ExtractDataRequested?.Invoke(this, eventData);

                    if (!eventData.IsConfirmed)
                    {
                        return;
                    }

                    // Check for nonuniform blocks after data extraction
                    if (_extractionSettings.DrawingDataExtractor.IsHaveNonUniformBlocks)
                    {
                        // The non-uniform block prompt only informs the user: its result is not
                        // read, null event args are passed, and navigation goes on.
                        NonUniformBlockPromptRequested?.Invoke(this, null);
                    }
                }
                // When leaving RefineData, build the result table
                else if (SelectedStep is RefineDataStepViewModel)
                {
                    // The result table is built when leaving the refine step. Finish later reads
                    // Report.ResultTable's column count for the Excel limit.
                    _extractionSettings.Report.CreateTable();
                }
            }

            // Move to the target step by selecting it
            // This will trigger the UI to display the new current step
            var targetStep = Steps[nextIndex];

            // Steps[0] is the begin step even when it was skipped at startup; its Mode, set in the
            // constructor for edits, decides the options below.
            var firstStep = Steps[0] as BeginStepViewModel;

            // Set proper options for output options, such as whether the save file checkbox should be enabled
            if (targetStep is ChooseOutputStepViewModel outputStep && firstStep != null)
            {
                // When editing an existing extraction the path inputs are disabled, so the
                // existing file targets are kept.
                outputStep.ArePathInputsEnabled = firstStep.Mode != BeginStepViewModel.ExtractionMode.EditExisting;
            }
            else if (targetStep is DataSourceStepViewModel dataStep && firstStep != null)
            {
                dataStep.IsEditingExistingExtraction = firstStep.Mode == BeginStepViewModel.ExtractionMode.EditExisting;
            }

            // Call OnEnteringStep on target step when moving forward or when moving back to SelectPropertiesStep
            if (direction > 0 || targetStep is SelectPropertiesStepViewModel)
            {   
                targetStep.OnEnteringStep();
            }
            // Assigning the property refreshes IsCurrent flags, command states, title and button
            // visibility in one place.
            SelectedStep = targetStep;
        }

        /// <summary>
        /// A path with no directory part passes. Otherwise the folder must already exist; it is
        /// never created here.
        /// </summary>
        private bool CheckOutputDirectory(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(directory))
            {
                return true;
            }

            return Directory.Exists(directory);
        }

        /// <summary>
        ///     Handles the completion of the data extraction wizard.
        ///     This method validates all user input, prompts the user to choose save locations where none were given,
        ///     and then finalizes the extraction.
        /// </summary>
        /// <remarks>
        ///     If <see cref="ChooseOutputStepViewModel.SaveExtractionFile" /> is enabled and no
        ///     <see cref="ChooseOutputStepViewModel.ExtractionFilePath" /> has been specified, a Save File dialog is shown.
        ///     The same applies to the external output file. Both paths are checked for validity, resolved to full paths
        ///     and confirmed before overwriting existing files.
        ///     Afterwards the method raises the <see cref="FinishRequested" /> event, stores the dialog options and
        ///     raises <see cref="CloseRequested" />.
        /// </remarks>
        /// <param name="window">The data extraction Window</param>
        private void Finish(Window window)
        {
            var chooseOutputStep = SelectedStep as ChooseOutputStepViewModel;
            var doc = Application.DocumentManager.MdiActiveDocument;
            // A data-linked table needs the extraction file, so saving it is forced on.
            if (chooseOutputStep.UseDataLinkForTable && !chooseOutputStep.SaveExtractionFile)
            {
                chooseOutputStep.SaveExtractionFile = true;
            }

            string strDataExt = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SAVEAS;
            string strErrOutputFilePath = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_FILEPATH_INVALID;
            string strSaveAsFullPath = ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_ASK_FULLPATH;
            // The save dialog appears only when no extraction path was entered. Cancelling aborts
            // Finish with no further changes.
            if (chooseOutputStep.SaveExtractionFile && string.IsNullOrWhiteSpace(chooseOutputStep.ExtractionFilePath))
            {
                const string settingFilter = "zext";
                var folderBx = new SaveFileDialog(strDataExt, "", settingFilter, "DataExtraction_zext", 0);
                if (folderBx.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    chooseOutputStep.ExtractionFilePath = folderBx.Filename;
                    // A path picked in the dialog is recorded as checked, so the overwrite
                    // question below is not asked again for it.
                    chooseOutputStep.FilesExistenceChecked.Add(chooseOutputStep.ExtractionFilePath);
                }
                else
                {
                    return;
                }
            }

            if (chooseOutputStep.SaveExtractionFile)
            {
                if (!CommonUtilities.IsValidFilePath(chooseOutputStep.ExtractionFilePath))
                {
                    MessageDialogService.ShowOk(
                        string.Format(strErrOutputFilePath, chooseOutputStep.ExtractionFilePath),
                        TextResources.ApplicationName,
                        MessageBoxImage.Exclamation,
                        window);
                    return;
                }

                // Any other extension gets ".zext" appended, so "data.txt" becomes
                // "data.txt.zext". The check ignores case, so ".ZEXT" is kept.
                var fileExt = Path.GetExtension(chooseOutputStep.ExtractionFilePath);
                if (!fileExt.Equals(".zext", StringComparison.OrdinalIgnoreCase))
                {
                    chooseOutputStep.ExtractionFilePath += ".zext";
                }

                // A bare file name is resolved against the user's Personal folder, and the
                // resolved full path is used only after the user agrees.
                if (Path.GetFileName(chooseOutputStep.ExtractionFilePath) == chooseOutputStep.ExtractionFilePath)
                {
                    var fullPath = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), chooseOutputStep.ExtractionFilePath));
                    if (!MessageDialogService.ShowYesNo(
                            string.Format(strSaveAsFullPath, fullPath),
                            strDataExt,
                            MessageBoxImage.Exclamation,
                            window))
                    {
                        return;
                    }

                    chooseOutputStep.ExtractionFilePath = fullPath;
                }

                if (!CheckOutputDirectory(chooseOutputStep.ExtractionFilePath))
                {
                    MessageDialogService.ShowOk(
                        string.Format(strErrOutputFilePath, chooseOutputStep.ExtractionFilePath),
                        TextResources.ApplicationName,
                        MessageBoxImage.Exclamation,
                        window);
                    return;
                }

                // Overwrite confirmation is asked once per path. FilesExistenceChecked remembers
                // confirmed paths across repeated Finish attempts.
                if (File.Exists(chooseOutputStep.ExtractionFilePath) && !chooseOutputStep.FilesExistenceChecked.Contains(chooseOutputStep.ExtractionFilePath))
                {
                    if (!MessageDialogService.ShowYesNo(
                            string.Format(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_OVERWRITE, chooseOutputStep.ExtractionFilePath),
                            ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_CONFIRM_SAVEAS,
                            MessageBoxImage.Exclamation,
                            window))
                    {
                        return;
                    }

                    chooseOutputStep.FilesExistenceChecked.Add(chooseOutputStep.ExtractionFilePath);
                }
            }

            // The external file follows the same rules as the extraction file. The only extra
            // check is that its extension must map to a known export type.
            if (chooseOutputStep.ExportToExternalFile && string.IsNullOrWhiteSpace(chooseOutputStep.OutputFilePath))
            {
                const string settingFilter = "xlsx;csv;txt";
                var folderBx = new SaveFileDialog(strDataExt, "", settingFilter, strDataExt+"export", 0);
                if (folderBx.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    chooseOutputStep.OutputFilePath = folderBx.Filename;
                    chooseOutputStep.FilesExistenceChecked.Add(chooseOutputStep.OutputFilePath);
                }
                else
                {
                    return;
                }
            }

            if (chooseOutputStep.ExportToExternalFile)
            {
                // The export type comes from the file path. An unknown type is rejected with the
                // same invalid-path message.
                var fileType = CommonUtilities.GetExternalFileExtType(chooseOutputStep.OutputFilePath);
                if (((fileType == MidaVexExportFileUtils.FileType.none) || !CommonUtilities.IsValidFilePath(chooseOutputStep.OutputFilePath)))
                {
                    MessageDialogService.ShowOk(
                        string.Format(strErrOutputFilePath, chooseOutputStep.OutputFilePath),
                        TextResources.ApplicationName,
                        MessageBoxImage.Exclamation,
                        window);
                    return;
                }

                if (Path.GetFileName(chooseOutputStep.OutputFilePath) == chooseOutputStep.OutputFilePath)
                {
                    var fullPath = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), chooseOutputStep.OutputFilePath));
                    if (!MessageDialogService.ShowYesNo(
                            string.Format(strSaveAsFullPath, fullPath),
                            strDataExt,
                            MessageBoxImage.Exclamation,
                            window))
                    {
                        return;
                    }

                    chooseOutputStep.OutputFilePath = fullPath;
                }

                if (!CheckOutputDirectory(chooseOutputStep.OutputFilePath))
                {
                    MessageDialogService.ShowOk(
                        string.Format(strErrOutputFilePath, chooseOutputStep.OutputFilePath),
                        TextResources.ApplicationName,
                        MessageBoxImage.Exclamation,
                        window);
                    return;
                }

                if (File.Exists(chooseOutputStep.OutputFilePath) && !chooseOutputStep.FilesExistenceChecked.Contains(chooseOutputStep.OutputFilePath))
                {
                    if (!MessageDialogService.ShowYesNo(
                            string.Format(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_OVERWRITE, chooseOutputStep.OutputFilePath),
                            ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_CONFIRM_SAVEAS,
                            MessageBoxImage.Exclamation,
                            window))
                    {
                        return;
                    }

                    chooseOutputStep.FilesExistenceChecked.Add(chooseOutputStep.OutputFilePath);
                }

                // More than 255 columns going to Excel only raises a warning; answering yes
                // exports anyway.
                if (fileType == MidaVexExportFileUtils.FileType.xlsx && _extractionSettings.Report.ResultTable.Columns.Count > 255)
                {
                    if (!MessageDialogService.ShowYesNo(
                            ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_XLSX_COLUMNS_EXCEED_255_CONTENT,
                            ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_XLSX_COLUMNS_EXCEED_255_TITLE,
                            MessageBoxImage.Error,
                            window))
                    {
                        return;
                    }
                }

                BridgeUtil.SetDxDelConfOption(
                    4,
                    chooseOutputStep.ExcelFileType);
            }

            // The output step stores its state before the finish handler reads the settings.
            SelectedStep?.OnLeavingStep();
            var e = new FinishEventArgs
            {
                SaveExtractionSettings = chooseOutputStep?.SaveExtractionFile ?? false,
                SaveExtractionSettingsPath = chooseOutputStep?.ExtractionFilePath,
                ExtractionSettings = _extractionSettings
            };

            // The handler reports a save failure through SaveFailed. The window then stays open
            // and none of the options below are written.
            FinishRequested?.Invoke(this, e);

            if (e.SaveFailed)
            {
                return;
            }

            // These options are written only after the finish handler succeeds.
            BridgeUtil.SetDxDelConfOption(
                2,
                (int)ExtractionSettings.DrawingDataExtractor.Settings.ExtractFlags
            );
            // Export type is chosen by extension: ".csv" gives 2, ".txt" gives 3, and anything
            // else, including a missing output path, gives 1. The match ignores case.
            var exportType = 1;
            if (chooseOutputStep.OutputFilePath?.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) == true)
            {
                exportType = 2;
            }
            else if (chooseOutputStep.OutputFilePath?.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) == true)
            {
                exportType = 3;
            }
            BridgeUtil.SetDxDelConfOption(
                3,
                exportType
            );

            // The close request is raised last, after all options are stored.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Exactly one step, the selected one, is marked current. The navigation flags are
        /// re-announced because they all depend on the selection.
        /// </summary>
        private void UpdateStepStates()
        {
            foreach (var step in Steps)
            {
                step.IsCurrent = ReferenceEquals(step, SelectedStep);
            }

            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoNext));
            OnPropertyChanged(nameof(CanFinish));
        }

        private void RefreshCommandStates()
        {
            NextCommand.RaiseCanExecuteChanged();
            PreviousCommand.RaiseCanExecuteChanged();
            FinishCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Any property change on the visible step may change its CanMoveNext, so Next and Finish
        /// are re-evaluated. IsCompleted changes from any step also refresh Finish.
        /// </summary>
        private void StepOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ReferenceEquals(sender, SelectedStep))
            {
                OnPropertyChanged(nameof(CanGoNext));
                OnPropertyChanged(nameof(CanFinish));
                RefreshCommandStates();
            }

            if (e.PropertyName == nameof(WizardStepViewModel.IsCompleted))
            {
                OnPropertyChanged(nameof(CanFinish));
                FinishCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
