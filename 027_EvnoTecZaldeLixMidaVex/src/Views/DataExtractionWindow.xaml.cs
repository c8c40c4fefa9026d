/*
 * Hosts a data-extraction wizard and carries out, for its view model, each request that needs the
 * screen, the file system or a long-running task. The constructor creates the view model from the
 * given parameters, subscribes to its request events and those of two of its steps, then makes it
 * the DataContext. Loaded publishes the UI synchronization context and starts the global exception
 * handler, and Closed clears both. Extraction requests run their work on a thread-pool thread
 * while a nested dispatcher frame keeps the UI pumping, so the raising code still sees a
 * synchronous call. Closing asks for confirmation unless a handler has already set the
 * confirmation flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Views.Dialogs;
using EvnoTec.ZaldeLix.MidaVexBridge;
using EvnoTec.ZaldeLix.MidaVex.Models;
using System.Windows.Interop;

namespace EvnoTec.ZaldeLix.MidaVex.Views
{
    using Properties = global::ElmeRia.Properties;

    public partial class DataExtractionWindow : Window
    {
        /// <summary>
        /// Relays the data source step's selection request to the owner of this window, with this
        /// window as sender and the same arguments object, so anything a subscriber writes into the
        /// arguments reaches the step.
        /// </summary>
        public event EventHandler<SelectObjectsEventArgs> NeedSelectInteraction;

        /// <summary>
        /// Set to true only at the end of OnFinishRequested, after no failure path has returned
        /// early; it stays readable after the window has closed.
        /// </summary>
        public bool IsWizardCompleted { get; set; }

        readonly DataExtractionViewModel _viewModel;
        /// <summary>
        /// Set by the close and cancel paths, and by a Yes answer in OnClosing, so a window already
        /// confirmed closes without a second prompt.
        /// </summary>
        bool _closingConfirmed;

        public DataExtractionWindow(CreateWindowParams param)
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Closed += OnClosed;

            _viewModel = new DataExtractionViewModel(param);
            _viewModel.CloseRequested += OnCloseRequested;
            _viewModel.CancelRequested += OnCancelRequested;
            _viewModel.FinishRequested += OnFinishRequested;
            _viewModel.CheckFileReferencesRequested += OnCheckFileReferences;
            _viewModel.ExtractTypesAndPropertiesRequested += OnExtractTypesAndPropertiesRequested;
            _viewModel.UnitsMismatchRequested += OnUnitsMismatchRequested;
            _viewModel.ExtractDataRequested += OnExtractDataRequested;
            _viewModel.NonUniformBlockPromptRequested += OnPromptNonUniformBlock;
            // Step-level events are reached through the ChooseOutputStep and DataSourceStep
            // properties, so both must be non-null by the time the view model constructor returns.
            _viewModel.ChooseOutputStep.EditTableStyleRequested += OnEditTableRequested;
            _viewModel.DataSourceStep.SelectObjectsRequested += OnSelectObjectsRequested;
            _viewModel.DataSourceStep.FindNewDrawingsRequested += OnFindNewDrawingsRequested;

            DataContext = _viewModel;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread, so the captured context lets other code post back to this
            // window's dispatcher; OnClosed resets it to null.
            MidaVexSynchronizationContext.Current = SynchronizationContext.Current;
            GlobalExceptionHandler.Initialize();
            // The DPI is read on Loaded because the window has a visual tree by then, and it is
            // handed to the output step as its control scale.
            var dpi = VisualTreeHelper.GetDpi(this);
            if (this.DataContext is DataExtractionViewModel viewModel)
            {
                viewModel.ChooseOutputStep.ControlDpiScale = dpi;
            }
        }

        void OnClosed(object sender, EventArgs e)
        {
            // Both null-conditional operators allow for a step or previewer that was never
            // created; disposal happens before the shared context and exception handler are torn
            // down.
            _viewModel.ChooseOutputStep?.TablePreviewer?.Dispose();
            MidaVexSynchronizationContext.Current = null;
            GlobalExceptionHandler.Uninitialize();
        }

        void OnSelectObjectsRequested(object sender, SelectObjectsEventArgs e)
        {
            NeedSelectInteraction?.Invoke(this, e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Without prior confirmation the user is asked; Yes sets the flag so a later Close in
            // the same session goes straight through, and No cancels the close.
            if (!_closingConfirmed)
            {
                if (LocalizedMessageBox.Show(this, TextResources.DataExtractionExitConfirmationMessage, TextResources.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _closingConfirmed = true;
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnClosing(e);
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            // A close requested by the view model is treated as already confirmed, so OnClosing
            // shows no prompt.
            _closingConfirmed = true;
            Close();
        }

        private void OnCancelRequested(object sender, EventArgs e)
        {
            // Cancel asks the same question itself and sets the flag before Close, so OnClosing
            // does not ask it a second time; No leaves the window open.
            if (LocalizedMessageBox.Show(this, TextResources.DataExtractionExitConfirmationMessage, TextResources.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _closingConfirmed = true;
                Close();
            }
        }
        void OnFinishRequested(object sender, FinishEventArgs e)
        {
            // Extraction settings are saved first, then the file output is written; each failure
            // sets SaveFailed for the view model and returns before IsWizardCompleted is set.
            if (e is null)
            {
                return;
            }
            var doc = EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (e.SaveExtractionSettings)
            {
                try
                {
                    // If ExtractionSettings is null, the save call is skipped, but the
                    // command-line message is still written with the path.
                    e.ExtractionSettings?.Save(e.SaveExtractionSettingsPath);
                    if (doc != null && doc.Editor != null)
                    {
                        doc.Editor.WriteMessage(string.Format(Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_FINISH_ZEXT_OUTPUT, e.SaveExtractionSettingsPath));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from saving the settings is passed to the shared exception
                    // processor and shown to the user, and the method stops there.
                    e.SaveFailed = true;
                    RibbonUpdataEngine.NetExceptionProcess(ex);
                    LocalizedMessageBox.Show(this, string.Format(Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_UNAUTHORIZED_ACCESS, e.SaveExtractionSettingsPath), Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            // The comparison with true is needed because the null-conditional chain gives a
            // nullable bool; a null settings object yields null, so no file is written.
            if (e.ExtractionSettings?.OutputSettings.OutputFlags.HasFlag(MidaVexOutputFlags.File) == true)
            {
                try
                {
                    MidaVexExportFileUtils.SaveDataTableToFile(e.ExtractionSettings.OutputSettings.FileName, e.ExtractionSettings.Report.ResultTable, e.ExtractionSettings.OutputSettings.FileOutputType, true);
                    if (doc != null && doc.Editor != null)
                    {
                        doc.Editor.WriteMessage(string.Format(Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_FINISH_EXTERNAL_FILE_OUTPUT, e.ExtractionSettings.OutputSettings.FileName));
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    e.SaveFailed = true;
                    LocalizedMessageBox.Show(this, string.Format(Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_UNAUTHORIZED_ACCESS, e.ExtractionSettings.OutputSettings.FileName), Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                catch (IOException)
                {
                    e.SaveFailed = true;
                    LocalizedMessageBox.Show(this, string.Format(Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_UNAUTHORIZED_ACCESS, e.ExtractionSettings.OutputSettings.FileName), Properties.ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_WARNING, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                catch (Exception ex)
                {
                    RibbonUpdataEngine.NetExceptionProcess(ex);
                }
            }
            IsWizardCompleted = true;
        }
        /// <summary>
        /// Checks that every folder and file in the drawing list still exists, resolving each entry
        /// against the directory of the settings file, and lets the user drop the missing ones or
        /// refuse.
        /// </summary>
        void OnCheckFileReferences(object sender, CheckFileReferencesEventArgs e)
        {
            if (e is null || e.ExtractionSettings is null)
            {
                return;
            }

            var path = Path.GetDirectoryName(e.ExtractionSettings.Filename);
            // A settings file name without a directory part, such as "report.dat", yields an empty
            // string, and then no entries are checked and the request is confirmed.
            if (string.IsNullOrEmpty(path))
            {
                e.IsConfirmed = true;
                return;
            }

            var missingFolders = new List<MidaVexFolderInfo>();
            var missingFiles = new List<MidaVexFileInfo>();
            foreach (var folderInfo in e.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Folders)
            {
                // Null entries in the folder and file lists are skipped, not reported as missing.
                if (folderInfo is null)
                {
                    continue;
                }
                if (!Directory.Exists(folderInfo.Folder.Resolve(path)))
                {
                    missingFolders.Add(folderInfo);
                }
            }
            foreach (var fileInfo in e.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Files)
            {
                if (fileInfo is null)
                {
                    continue;
                }
                if (!File.Exists(fileInfo.Resolve(path)))
                {
                    missingFiles.Add(fileInfo);
                }
            }

            // With nothing missing, the request is confirmed and the drawing list stays as it was.
            if (missingFolders.Count == 0 && missingFiles.Count == 0)
            {
                e.IsConfirmed = true;
                return;
            }

            // Builds a newline-separated list from each entry's Absolute path, folders before
            // files; two missing folders F1 and F2 plus one file G give "F1\nF2\nG".
            var missingPaths = string.Empty;
            foreach (var missingFolder in missingFolders)
            {
                if (missingPaths.Length != 0)
                {
                    missingPaths += "\n";
                }
                missingPaths += missingFolder.Folder.Absolute;
            }
            foreach (var missingFile in missingFiles)
            {
                if (missingPaths.Length != 0)
                {
                    missingPaths += "\n";
                }
                missingPaths += missingFile.Absolute;
            }
            // The task dialog needs the native window handle as owner; Proceed removes every
            // missing entry from the drawing list and confirms, while any other result sets
            // IsConfirmed to false and leaves the list unchanged.
            if (MissingFileWarningTaskDialog.Show(new WindowInteropHelper(this).Handle, missingPaths) == TaskDialogWrapper.TaskDialogResult.CommandLink_Proceed)
            {
                foreach (var missingFolder in missingFolders)
                {
                    e.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.RemoveFolder(missingFolder);
                }
                foreach (var missingFile in missingFiles)
                {
                    e.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.RemoveFile(missingFile);
                }
                e.IsConfirmed = true;
                e.IsContinueWithMissingReferences = true;
            }
            else
            {
                e.IsConfirmed = false;
            }
        }

        /// <summary>
        /// Event handlers are synchronous, so a nested dispatcher frame pumps UI messages,
        /// including those of the progress window, until the continuation scheduled on the UI
        /// context clears Continue. A faulted task then rethrows its first inner exception.
        /// </summary>
        void OnExtractTypesAndPropertiesRequested(object sender, ExtractTypesAndPropertiesEventArgs e)
        {
            DispatcherFrame frame = new DispatcherFrame();
            var task = AsyncExtractTypesAndProperties(sender, e);
            task.ContinueWith((t) => frame.Continue = false, TaskScheduler.FromCurrentSynchronizationContext());
            Dispatcher.PushFrame(frame);
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }
        }

        /// <summary>
        /// Started on the UI thread. The progress dialog is shown through InvokeAsync so that its
        /// modal ShowDialog does not block this method, and its task completes when that dialog
        /// closes.
        /// </summary>
        async Task AsyncExtractTypesAndProperties(object sender, ExtractTypesAndPropertiesEventArgs e)
        {
            if (e is null)
            {
                return;
            }

            var extractionSettings = e.ExtractionSettings;
            if (extractionSettings is null)
            {
                return;
            }

            LoadingFilesWindow progressWindow = null;
            Task progressWindowTask = null;
            try
            {
                progressWindow = new LoadingFilesWindow(new ProgressDialogOptions
                {
                    WindowTitle = TextResources.LoadingFilesWindowTitle,
                    CurrentFileLabelFormat = TextResources.LoadingFilesCurrentFileLabelFormat,
                    EmptyFileLabel = "",
                    ProgressStatusFormat = TextResources.ProgressDialogStatusFormat,
                    StopButtonLabel = TextResources.ProgressDialogStopButtonLabel,
                });
                extractionSettings.DrawingDataExtractor.OnProgress += progressWindow.OnProgress;
                progressWindowTask = Dispatcher.InvokeAsync(() => WindowDialogService.ShowDialog(progressWindow, this, false)).Task;
                // The settings file's directory is the base against which the extractor resolves
                // relative drawing paths; it may be empty or null.
                string rootdir = Path.GetDirectoryName(extractionSettings.Filename);
                // Type and property collection runs on the thread pool, and its result is written
                // into IsConfirmed from that thread.
                await Task.Run(() => e.IsConfirmed = extractionSettings.DrawingDataExtractor.CollectTypesAndProperties(rootdir));
                if (e.IsConfirmed)
                {
                    // For settings loaded from a legacy source, each type category missing from
                    // the legacy selection clears its display flag; a legacy list that holds only
                    // the block category clears IfcBlock and NonBlock and keeps Block.
                    if (extractionSettings.IsFromZex && 
                        !extractionSettings.LegacyExtractionSettings.SelectedTypeCategories.Contains(Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_BLOCK))
                    {
                        extractionSettings.WizardSettings.DisplayOptions &= ~MidaVexDisplayOptions.Block;
                    }
                    if (extractionSettings.IsFromZex &&
                        !extractionSettings.LegacyExtractionSettings.SelectedTypeCategories.Contains(Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_IFC))
                    {
                        extractionSettings.WizardSettings.DisplayOptions &= ~MidaVexDisplayOptions.IfcBlock;
                    }
                    if (extractionSettings.IsFromZex &&
                        !extractionSettings.LegacyExtractionSettings.SelectedTypeCategories.Contains(Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_NONBLOCK))
                    {
                        extractionSettings.WizardSettings.DisplayOptions &= ~MidaVexDisplayOptions.NonBlock;
                    }
                    if (extractionSettings.IsFromZex)
                    {
                        // Maps each property category name to every category id seen under it
                        // across all collected types, for the unselected-category step below.
                        Dictionary<string, HashSet<int>> propertyCategories = new Dictionary<string, HashSet<int>>();
                        foreach (var type in extractionSettings.DrawingDataExtractor.AllTypesAndProperties)
                        {
                            // Legacy selections are stored by display name, so each collected type
                            // or property is matched on DisplayName and its GlobalName is added to
                            // the wizard selection.
                            if (extractionSettings.LegacyExtractionSettings.SelectedTypeNames.Contains(type.DisplayName))
                            {
                                extractionSettings.WizardSettings.SelectedTypeNames.Add(type.GlobalName);
                            }
                            foreach (var property in type.Properties)
                            {
                                if (propertyCategories.ContainsKey(property.Category))
                                {
                                    propertyCategories[property.Category].Add(property.CategoryId);
                                }
                                else
                                {
                                    propertyCategories[property.Category] = new HashSet<int> { property.CategoryId };
                                }
                                if (extractionSettings.LegacyExtractionSettings.SelectedPropertyNames.Contains(property.DisplayName))
                                {
                                    extractionSettings.WizardSettings.SelectedPropertyNames.Add(property.GlobalName);
                                    // An alias is copied only when the legacy alias differs from
                                    // the display name, and it is keyed by the property's global
                                    // name.
                                    if (extractionSettings.LegacyExtractionSettings.PropertyAliases.TryGetValue(property.DisplayName, out var aliasName) &&
                                        aliasName != property.DisplayName)
                                    {
                                        extractionSettings.WizardSettings.PropertyNameAlias[property.GlobalName] = aliasName;
                                    }
                                }
                            }
                        }
                        // Every id of a category whose name is not among the legacy selected
                        // categories is marked as unselected; a category "General" seen with ids 1
                        // and 4 adds both.
                        foreach (var propertyCategory in propertyCategories)
                        {
                            if (!extractionSettings.LegacyExtractionSettings.SelectedPropertyCategories.Contains(propertyCategory.Key))
                            {
                                foreach (var categoryID in propertyCategory.Value)
                                {
                                    extractionSettings.WizardSettings.UnSelectedCategories.Add(categoryID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as an unconfirmed request instead of
                // propagating, so the waiting frame normally sees a completed task.
                RibbonUpdataEngine.NetExceptionProcess(ex);
                e.IsConfirmed = false;
            }
            finally
            {
                if (progressWindow != null)
                {
                    // The progress handler is detached before closing, so no later progress
                    // reaches the closing window; the close is posted to the progress window's
                    // dispatcher.
                    extractionSettings.DrawingDataExtractor.OnProgress -= progressWindow.OnProgress;
                    await progressWindow.Dispatcher.BeginInvoke(new Action(() => progressWindow.InternalClose()), DispatcherPriority.Normal);
                    if (progressWindowTask != null)
                    {
                        // Awaiting the dialog task means this method, and so the nested frame,
                        // does not finish until ShowDialog has returned.
                        await progressWindowTask;
                    }
                }
            }
        }

        void OnUnitsMismatchRequested(object sender, UnitsMismatchEventArgs e)
        {
            var window = new UnitsMismatchWindow(e.FileUnitInfos) { ShowInTaskbar = false };
            // Only a dialog result of true confirms; false or null both leave IsConfirmed false.
            e.IsConfirmed = WindowDialogService.ShowDialog(window, this, false) == true;
        }

        void OnExtractDataRequested(object sender, ExtractDataEventArgs e)
        {
            // Uses the same nested-frame wait as the types-and-properties request, here around the
            // data extraction.
            DispatcherFrame frame = new DispatcherFrame();
            var task = AsyncExtractData(sender, e);
            task.ContinueWith((t) => frame.Continue = false, TaskScheduler.FromCurrentSynchronizationContext());
            Dispatcher.PushFrame(frame);
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }
        }

        void OnPromptNonUniformBlock(object sender, EventArgs e)
        {
            LocalizedMessageBox.Show(this, Properties.ElmeRiaRes.IDS_ZALDELIX_NONUNIFORMSCALE_MESSAGE, Properties.ElmeRiaRes.IDS_ZALDELIX_NONUNIFORMSCALE_TITLE,
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        async Task AsyncExtractData(object sender, ExtractDataEventArgs e)
        {
            if (e is null)
            {
                return;
            }

            var extractionSettings = e.ExtractionSettings;
            if (extractionSettings is null)
            {
                return;
            }

            LoadingFilesWindow progressWindow = null;
            Task progressWindowTask = null;
            try
            {
                // The progress window is created with null options, unlike the
                // types-and-properties step.
                progressWindow = new LoadingFilesWindow(null);
                extractionSettings.DrawingDataExtractor.OnProgress += progressWindow.OnProgress;
                progressWindowTask = Dispatcher.InvokeAsync(() => WindowDialogService.ShowDialog(progressWindow, this, false)).Task;
                string rootdir = Path.GetDirectoryName(extractionSettings.Filename);
                // CurrentDispatcher is read here on the UI thread; inside the Task.Run delegate it
                // would refer to the worker thread's own dispatcher.
                var uiDispatcher = Dispatcher.CurrentDispatcher;
                await Task.Run(async () => 
                {
                    var extractResult = extractionSettings.DrawingDataExtractor.ExtractPropertyData(rootdir);
                    // The result is assigned on the UI dispatcher and awaited, so IsConfirmed is
                    // set before the outer await completes and the check below reads it.
                    await uiDispatcher.BeginInvoke(new Action(() => e.IsConfirmed = extractResult));
                });
                if (e.IsConfirmed)
                {
                    // On success the alias map is attached to the report before it is built from
                    // the extracted data and the selected types and properties.
                    extractionSettings.Report.ObjectDisplayPair = extractionSettings.WizardSettings.TypeNameAlias;
                    extractionSettings.Report.CreateWithoutResult(extractionSettings.DrawingDataExtractor.ExtractedData, extractionSettings.DrawingDataExtractor.Settings.SelectedTypesAndProperties);
                    // For legacy settings with a total row, each report column whose display name
                    // is among the legacy total columns gets a Sum footer at its index; a failing
                    // footer is logged and the remaining columns continue.
                    if (extractionSettings.IsFromZex && extractionSettings.LegacyExtractionSettings.ShowTotalRow)
                    {
                        foreach (MidaVexRefineDataColumn column in extractionSettings.Report)
                        {
                            if (extractionSettings.LegacyExtractionSettings.TotalColumns.Contains(column.DisplayName))
                            {
                                try
                                {
                                    extractionSettings.Report.AddFooter(extractionSettings.Report.IndexOf(column), MidaVexSubTotalMode.Sum);
                                }
                                catch (Exception ex)
                                {
                                    RibbonUpdataEngine.NetExceptionProcess(ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                e.IsConfirmed = false;
            }
            finally
            {
                if (progressWindow != null)
                {
                    extractionSettings.DrawingDataExtractor.OnProgress -= progressWindow.OnProgress;
                    await progressWindow.Dispatcher.BeginInvoke(new Action(() => progressWindow.InternalClose()), DispatcherPriority.Normal);
                    if (progressWindowTask != null)
                    {
                        await progressWindowTask;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the native table style dialog with this window's handle as owner; whatever
        /// outTabName holds afterwards, empty if the dialog never set it, becomes the new style
        /// name, and Activate brings this window back to the front.
        /// </summary>
        void OnEditTableRequested(object sender, EditTableStyleEventArgs e)
        {
            var outTabName = "";
            var winHelper = new WindowInteropHelper(this);
            IntPtr hwnd = winHelper.Handle;
            BridgeUtil.ShowTableStyleDialogEx(ref outTabName, hwnd);
            e.NewTableStyleName = outTabName;
            Activate();
        }
        /// <summary>
        /// Only a true dialog result confirms, and the chosen paths are appended to the existing
        /// list rather than replacing it; GetWindow(this) gives this window as owner.
        /// </summary>
        void OnFindNewDrawingsRequested(object sender, FindNewDrawingsArgs e)
        {
            var drawingDialog = new FindNewDrawingsWindow(e.NewDrawingsPaths);
            if (WindowDialogService.ShowDialog(drawingDialog, GetWindow(this), false) == true)
            {
                e.IsConfirmed = true;
                e.SelecetedDrawingsPaths.AddRange(drawingDialog.SelectedDrawingPaths);
            }
        }
    }
}
