/*
 * Drives the opening step of an extraction wizard, where the user either creates a new extraction,
 * optionally from a template file, or edits an existing one. Mode and UseTemplate feed computed
 * enable flags and two relay commands, whose can-execute state is refreshed whenever either one
 * changes. The commands only raise events, so any file picking happens in subscribers. CanMoveNext
 * requires a non-blank path for the chosen option. On leaving, the choices are snapshotted and
 * compared with the previous snapshot, and the shared extraction settings are cleared and rebuilt
 * only when something differs.
 */
using System;
using System.IO;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVexBridge;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    public class BeginStepViewModel : WizardStepViewModel
    {
        #region Fields
        /// <summary>
        /// Starts true and is recomputed on every OnLeavingStep; the first leave always counts as
        /// dirty because no earlier snapshot exists.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        public enum ExtractionMode
        {
            CreateNew,
            EditExisting
        }

        /// <summary>
        /// Snapshot of the user's choices; struct equality compares every field by value, which is
        /// what the dirty check relies on.
        /// </summary>
        public struct BeginStepState
        {
            public ExtractionMode ModeState;
            public bool UseTemplateState;
            public string TemplatePathState;
            public string ExistExtractionPathState;
        }

        private ExtractionMode _mode;

        private bool _useTemplate;
        private string _templatePath;
        private string _existingExtractionPath;
        /// <summary>
        /// Stays null until the step is left for the first time.
        /// </summary>
        private BeginStepState? _lastState = null;

        #endregion

        #region UI Resources

        public string Description => TextResources.BeginDescription;

        public string CreateNewExtractionLabel => TextResources.BeginCreateNewLabel;

        public string UseTemplateLabel => TextResources.BeginUseTemplateLabel;

        public string BrowseButtonLabel => TextResources.BeginBrowseButtonLabel;

        public string EditExistingExtractionLabel => TextResources.BeginEditExistingLabel;
        #endregion

        public RelayCommand BrowseTemplateCommand { get; }

        public RelayCommand BrowseExistingExtractionCommand { get; }
        #region Properties

        public ExtractionMode Mode
        {
            get => _mode;
            set
            {
                // The dependent flags are computed from Mode, so bindings are told to re-read
                // them, and the commands re-query their can-execute predicates.
                if (SetProperty(ref _mode, value))
                {
                    OnPropertyChanged(nameof(IsCreateNewExtraction));
                    OnPropertyChanged(nameof(IsEditingExistingExtraction));
                    OnPropertyChanged(nameof(IsTemplateSelectionEnabled));
                    OnPropertyChanged(nameof(IsExistingExtractionSelectionEnabled));
                    UpdateBrowseCommandStates();
                }
            }
        }

        public bool IsCreateNewExtraction
        {
            get => Mode == ExtractionMode.CreateNew;
            set
            {
                // False is ignored, so a radio button being unchecked never changes Mode; only the
                // option being checked sets it.
                if (value)
                    Mode = ExtractionMode.CreateNew;
            }
        }

        public bool IsEditingExistingExtraction
        {
            get => Mode == ExtractionMode.EditExisting;
            set
            {
                if (value)
                    Mode = ExtractionMode.EditExisting;
            }
        }

        public bool UseTemplate
        {
            get => _useTemplate;
            set
            {
                if (SetProperty(ref _useTemplate, value))
                {
                    OnPropertyChanged(nameof(IsTemplateSelectionEnabled));
                    UpdateBrowseCommandStates();
                }
            }
        }

        public string TemplatePath
        {
            get => _templatePath;
            set => SetProperty(ref _templatePath, value);
        }

        public string ExistingExtractionPath
        {
            get => _existingExtractionPath;
            set => SetProperty(ref _existingExtractionPath, value);
        }

        /// <summary>
        /// Template browsing is only possible in CreateNew with UseTemplate on; either change
        /// updates this flag through the setters above.
        /// </summary>
        public bool IsTemplateSelectionEnabled => IsCreateNewExtraction && UseTemplate;

        public bool IsExistingExtractionSelectionEnabled => IsEditingExistingExtraction;
        #endregion


        public event EventHandler TemplateBrowseRequested;

        public event EventHandler ExistingExtractionBrowseRequested;

        public BeginStepViewModel(MidaVexDataExtractionManager settings)
            : base(ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_BEGIN_TITLE, settings)
        {
            // The predicates read the computed flags, which is why UpdateBrowseCommandStates must
            // run after Mode or UseTemplate changes.
            BrowseTemplateCommand = new RelayCommand(_ => OnTemplateBrowseRequested(), _ => IsTemplateSelectionEnabled);
            BrowseExistingExtractionCommand = new RelayCommand(_ => OnExistingExtractionBrowseRequested(), _ => IsExistingExtractionSelectionEnabled);
        }

        public override bool CanMoveNext()
        {
            if (Mode == ExtractionMode.EditExisting)
                return !string.IsNullOrWhiteSpace(ExistingExtractionPath);

            // In CreateNew, only a blank template path blocks progress when a template is
            // requested; for example, UseTemplate true with TemplatePath "  " returns false.
            return Mode != ExtractionMode.CreateNew || !UseTemplate || !string.IsNullOrWhiteSpace(TemplatePath);
        }

        /// <summary>
        /// Points the settings at the active drawing, empties the selected objects and resets the
        /// flags to Xref. A non-empty pick-first selection adds its handles. With no selection, the
        /// drawing list is reduced to the current file alone.
        /// </summary>
        private void UpdateSettingsIfExistPickFirstSet()
        {
            MidaVexDataExtractorSettings settings = _extractionSettings.DrawingDataExtractor.Settings;
            var drawingList = settings.DrawingList;

            var currentDocumentPath = DbUtilities.GetCurrentActivateDrawingPath();
            var currentFile = new MidaVexFileInfo(Path.GetDirectoryName(currentDocumentPath), currentDocumentPath);
            ObjectId[] selectSet = CommonUtilities.LoadPickFirstSet();

            settings.DrawingList.CurrentFile = currentFile;
            settings.SelectedObjects.Clear();
            settings.ExtractFlags = ExtractFlags.Xref;

            if (selectSet.Length != 0)
            {
                foreach (var selId in selectSet)
                {
                    settings.SelectedObjects.Add(selId.Handle);
                }
            }
            else
            {
                drawingList.Clear();
                drawingList.AddFile(currentFile);
            }
        }

        public BeginStepState CaptureState() => new BeginStepState
        {
            ModeState = this.Mode,
            UseTemplateState = this.UseTemplate,
            TemplatePathState = this.TemplatePath ?? "",
            ExistExtractionPathState = this.ExistingExtractionPath ?? ""
        };

        public override void OnLeavingStep()
        {
            BeginStepState curState = CaptureState();
            //if state is changed
            IsDirty = (!_lastState.HasValue || !curState.Equals(_lastState.Value));
            _lastState = curState;

            if (IsDirty)
            {
                // Clearing first stops settings from the previous choice leaking into the newly
                // loaded ones.
                _extractionSettings.Clear();

                if (Mode == ExtractionMode.CreateNew)
                {
                    if (UseTemplate)
                    {
                        // The extension is trimmed and lowercased, so ".ZEX" also takes this
                        // branch.
                        if (String.Compare(Path.GetExtension(TemplatePath).Trim().ToLower(), ".zex", false) == 0)
                        {
                            _extractionSettings.FromZexFile(TemplatePath);
                            // Current-drawing and selection data are applied on top of the .zex
                            // content; templates with other extensions get no such update.
                            UpdateSettingsIfExistPickFirstSet();
                        }
                        else
                        {
                            _extractionSettings.Load(TemplatePath);
                        }
                    }
                    else
                    {
                        UpdateSettingsIfExistPickFirstSet();
                        MidaVexDataExtractorSettings settings = _extractionSettings.DrawingDataExtractor.Settings;
                        int defFlags = BridgeUtil.GetDxDelConfOption(0x000002);
                        // A result of -1 keeps the Xref flags that
                        // UpdateSettingsIfExistPickFirstSet just set.
                        if (-1 != defFlags)
                        {
                            settings.ExtractFlags = (ExtractFlags)defFlags;
                        }
                    }
                }
                else
                {
                    _extractionSettings.Load(ExistingExtractionPath);
                }
            }

            // Runs whether or not the settings were rebuilt.
            base.OnLeavingStep();
        }

        private void UpdateBrowseCommandStates()
        {
            // The null-conditional calls skip a command that has not been assigned yet.
            BrowseTemplateCommand?.RaiseCanExecuteChanged();
            BrowseExistingExtractionCommand?.RaiseCanExecuteChanged();
        }

        private void OnTemplateBrowseRequested()
        {
            // No dialog is opened here; the step only sees a chosen path once TemplatePath is set.
            TemplateBrowseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnExistingExtractionBrowseRequested()
        {
            ExistingExtractionBrowseRequested?.Invoke(this, EventArgs.Empty);
        }

    }
}
