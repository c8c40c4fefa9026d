/*
 * Drives a wizard step in which the user refines an extracted report table before going on:
 * merging identical rows, showing or hiding columns, renaming headers, sorting, filtering and
 * adding summary footers. Almost every operation goes through the MidaVexRefineDataTable that
 * InitValuesList takes from the extraction manager when the step is entered, so OnEnteringStep
 * must run before any report-backed property or command is used. The view sets ContextColumnId to
 * choose which column the contextual menu properties and actions work on. Results reach the view
 * through property-change notifications and three events for column visibility, sort and filter
 * visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Interop;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Dialogs;
using EvnoTec.ZaldeLix.MidaVex.Views.Dialogs;
using IconResources = EvnoTec.ZaldeLix.MidaVex.Utility.IconResources;
using res = ElmeRia.Properties.ElmeRiaRes;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    public class RefineDataStepViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Mirrors of report state. InitValuesList writes these fields directly from the report, so
        /// a freshly entered step shows what the report already holds.
        /// </summary>
        private bool _mergeIdenticalRows = true;
        private bool _showCountColumn = true;
        private bool _showNameColumn = true;
        /// <summary>
        /// Bound to the grid's current row; the shown code only stores it and raises the change.
        /// </summary>
        private Dictionary<string, object> _selectedRow = null;
        /// <summary>
        /// Id of the column whose header is being edited inline; null when no rename is in
        /// progress.
        /// </summary>
        private string _renamingColumnId;
        private string _renamingColumnText;
        private string _contextColumnId;
        /// <summary>
        /// Re-entrancy guard for RenameColumnInline, so a second commit raised while one is still
        /// being validated or applied is ignored.
        /// </summary>
        private bool _isApplyingRename;
        private string _countColumnLabel = res.IDS_ZALDELIX_REFINEDATA_COLUMN_COUNT;
        private string _nameColumnLabel = res.IDS_ZALDELIX_REFINEDATA_COLUMN_NAME;
        /// <summary>
        /// Fixed ids of the two special columns. Visibility and rename code compares incoming
        /// column ids against these to keep the ShowCountColumn and ShowNameColumn flags in step
        /// with the report.
        /// </summary>
        private readonly string CountColumnName = "ZcDxCount";
        private readonly string CountColumnLocalName = res.IDS_ZALDELIX_REFINEDATA_COLUMN_COUNT;
        private readonly string NameColumnName = "ZcDxObjectTypeName";
        private readonly string NameColumnLocalName = res.IDS_ZALDELIX_REFINEDATA_COLUMN_NAME;
        /// <summary>
        /// Cached by the IsSeparateCombineMode getter and read by IsSumCombineMode and the two
        /// combine-mode click handlers.
        /// </summary>
        private bool _isSeparateCombineMode;
        /// <summary>
        /// The report being refined. It is null until InitValuesList runs, and every report-backed
        /// member dereferences it.
        /// </summary>
        private MidaVexRefineDataTable _dxReport = null;
        private System.Windows.Media.ImageSource _imgFilter;

        /// <summary>
        /// Raised after a column is shown or hidden; showAllHiddenColumns sends it with a null id
        /// and display name and a visible flag of true.
        /// </summary>
        internal event ColVisibleChangedEventHandler ColVisibleChangedEvent;
        private void sendMsgToUpdateColVisible(string globalName, string displayName, bool bVisible)
        {
            ColVisibleChangedEventArgs e = new ColVisibleChangedEventArgs();
            e.ColId = globalName;
            e.ColDisplayName = displayName;
            e.ColVisible = bVisible;
            ColVisibleChangedEvent?.Invoke(this, e);
        }
        public event EventHandler ColSortChangedEvent;
        private void sendMsgToUpdateColSort()
        {
            ColSortChangedEvent?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler ColFilterVisibilityChangedEvent;
        private void sendMsgToUpdateColFilterVisibility()
        {
            ColFilterVisibilityChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reports a change through SetProperty only when the new row differs from the stored one.
        /// </summary>
        public Dictionary<string, object> SelectedRow
        {
            get => _selectedRow;
            set => SetProperty(ref _selectedRow, value);
        }
        public MidaVexRefineDataTable Report
        {
            get
            {
                return _dxReport;
            }
        }
        /// <summary>
        /// Merging is applied straight to the report, and only when the value actually changes:
        /// true aggregates identical rows, false splits them again.
        /// </summary>
        public bool MergeIdenticalRows
        {
            get => _mergeIdenticalRows;
            set
            {
                if (SetProperty(ref _mergeIdenticalRows, value))
                {
                    if (value)
                    {
                        _dxReport.AggregateIdenticalRows();
                    }
                    else
                    {
                        _dxReport.UnAggregateIdenticalRows();
                    }
                }
            }
        }
        /// <summary>
        /// A real change updates the report column and notifies the view; OnHiddenColumnsChanged
        /// then refreshes the hidden-column menu and HasValidData, since hiding a column can change
        /// them.
        /// </summary>
        public bool ShowCountColumn
        {
            get => _showCountColumn;
            set
            {
                if (SetProperty(ref _showCountColumn, value))
                {
                    ApplyColumnVisibilityToggle(CountColumnName, value);
                    OnHiddenColumnsChanged();
                }
            }
        }
        public bool ShowNameColumn
        {
            get => _showNameColumn;
            set
            {
                if (SetProperty(ref _showNameColumn, value))
                {
                    ApplyColumnVisibilityToggle(NameColumnName, value);
                    OnHiddenColumnsChanged();
                }
            }
        }
        public string InstructionsText => res.IDS_ZALDELIX_REFINEDATA_INSTRUCTIONS;
        public string MergeRowsLabel => res.IDS_ZALDELIX_REFINEDATA_MERGE_ROWS;
        public string ShowCountLabel => res.IDS_ZALDELIX_REFINEDATA_SHOW_COUNT;

        /// <summary>
        /// Private setters: the labels start from the resource strings and can only be changed from
        /// inside this class.
        /// </summary>
        public string CountColumnLabel
        {
            get => _countColumnLabel;
            private set => SetProperty(ref _countColumnLabel, value);
        }

        public string NameColumnLabel
        {
            get => _nameColumnLabel;
            private set => SetProperty(ref _nameColumnLabel, value);
        }

        public string ColumnSortOptionsLabel => res.IDS_ZALDELIX_REFINEDATA_SORT_OPTIONS;
        public string FullPreviewLabel => res.IDS_ZALDELIX_REFINEDATA_FULL_PREVIEW;

        public string SortDescendingMenuLabel => res.IDS_ZALDELIX_REFINEDATA_SORT_DESC;

        public string SortAscendingMenuLabel => res.IDS_ZALDELIX_REFINEDATA_SORT_ASC;
        public string ColumnSortOptionsMenuLabel => res.IDS_ZALDELIX_REFINEDATA_SORT_OPTIONS;

        public string RenameColumnMenuLabel => res.IDS_ZALDELIX_REFINEDATA_RENAME_COLUMN;

        public string HideColumnMenuLabel => res.IDS_ZALDELIX_REFINEDATA_HIDE_COLUMN;

        public string ShowHiddenColumnsMenuLabel => res.IDS_ZALDELIX_REFINEDATA_SHOW_HIDDEN_COLUMNS;

        public string ShowAllHiddenColumnsMenuLabel => res.IDS_ZALDELIX_REFINEDATA_SHOW_ALL_HIDDEN_COLUMNS;

        public string MergeRecordsModeMenuLabel => res.IDS_ZALDELIX_REFINEDATA_MERGE_RECORD_MODE;

        public string MergeRecordsModeSingleMenuLabel => res.IDS_ZALDELIX_REFINEDATA_AGG_SINGLE_VALUE;

        public string MergeRecordsModeCountMenuLabel => res.IDS_ZALDELIX_REFINEDATA_AGG_VALUE_AND;

        public string DisplayCountColumnMenuLabel => res.IDS_ZALDELIX_REFINEDATA_CONTEXTUAL_SHOW_COUNT;

        public string DisplayNameColumnMenuLabel => res.IDS_ZALDELIX_REFINEDATA_CONTEXTUAL_SHOW_NAME;

        public string InsertSummaryFootnoteMenuLabel => res.IDS_ZALDELIX_REFINEDATA_INSERT_FOOTNOTE;
        public string SummaryFootnoteMenuLabelSum => res.IDS_ZALDELIX_REFINEDATA_AGG_SUM;
        public string SummaryFootnoteMenuLabelMax => res.IDS_ZALDELIX_REFINEDATA_AGG_MAX;
        public string SummaryFootnoteMenuLabelMin => res.IDS_ZALDELIX_REFINEDATA_AGG_MIN;
        public string SummaryFootnoteMenuLabelAvg => res.IDS_ZALDELIX_REFINEDATA_AGG_AVG;
        public string DeleteSummaryFootnoteMenuLabel => res.IDS_ZALDELIX_REFINEDATA_DELETE_FOOTNOTE;

        public string AllSummaryFootnoteSumMenuLabel => res.IDS_ZALDELIX_REFINEDATA_ALL_SUM_FOOTNOTE;
        public string RmoveAllSummaryFootnoteMenuLabel => res.IDS_ZALDELIX_REFINEDATA_RESET_ALL_SUM_FOOTNOTE;

        public string FilterOptionsMenuLabel => res.IDS_ZALDELIX_REFINEDATA_FILTER_OPTIONS;

        public string ResetFilterMenuLabel => res.IDS_ZALDELIX_REFINEDATA_RESET_FILTER;

        public string ResetAllFiltersMenuLabel => res.IDS_ZALDELIX_REFINEDATA_RESET_ALL_FILTERS;

        public string CopyToClipboardMenuLabel => res.IDS_ZALDELIX_REFINEDATA_COPY_CLIPBOARD;

        public string CountColumnId => CountColumnName;

        public string NameColumnId => NameColumnName;

        /// <summary>
        /// Label order matters to the menus that bind to them: the first combine-mode entry is the
        /// single-value mode, and the footnote entries run sum, max, min, average.
        /// </summary>
        private static readonly string[] MergeRecordModeLabels = new string[]{
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_SINGLE_VALUE,
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_VALUE_AND
                                                                    };
        private static readonly string[] SummaryFootnoteInsertLabels = new string[]{
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_SUM,
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_MAX,
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_MIN,
                                                                    res.IDS_ZALDELIX_REFINEDATA_AGG_AVG};

        /// <summary>
        /// Loads the filter icon on first read and reuses it after that.
        /// </summary>
        public System.Windows.Media.ImageSource FilterIcon
        {
            get
            {
                if (null == _imgFilter)
                {
                    _imgFilter = IconResources.FilterIcon;
                }
                return _imgFilter;
            }
        }
        /// <summary>
        /// The setter has no equality check and always raises change notices for every property
        /// derived from the context column, so reassigning the same id still refreshes the context
        /// menu's enabled and checked states.
        /// </summary>
        public string ContextColumnId
        {
            get => _contextColumnId;
            set
            {
                _contextColumnId = value;
                OnPropertyChanged("CanInsertSummaryFootnote");
                OnPropertyChanged("CanDeleteSummaryFootnote");
                OnPropertyChanged("IsCombineModeEnable");
                OnPropertyChanged("IsSeparateCombineMode");
                OnPropertyChanged("IsSumCombineMode");
                OnPropertyChanged("CurColHasFilter");
                OnPropertyChanged(nameof(ContextColumnSortAscending));
                OnPropertyChanged(nameof(ContextColumnSortDescending));

            }
        }

        /// <summary>The ticks of the context menu's sort items: the context column leads the sort in that direction.</summary>
        public bool ContextColumnSortAscending => GetFirstSortColumn() == _contextColumnId + " ASC";
        /// <summary>
        /// Descending counterpart of ContextColumnSortAscending. For example, with sort "Qty
        /// DESC,Name ASC" and context column "Qty", this is true and the ascending check is false.
        /// </summary>
        public bool ContextColumnSortDescending => GetFirstSortColumn() == _contextColumnId + " DESC";

        /// <summary>
        /// Shows every report column, resets both special-column flags without going through their
        /// setters, then sends one event with null id and name for the whole set.
        /// </summary>
        public void showAllHiddenColumns()
        {
            _dxReport.ShowAllCols();
            _showCountColumn = true;
            _showNameColumn = true;
            sendMsgToUpdateColVisible(null, null, true);
            OnHiddenColumnsChanged();
        }

        /// <summary>
        /// Combine modes apply only while rows are merged and a context column is set; after that
        /// the report decides whether the column can be summed.
        /// </summary>
        public bool IsCombineModeEnable
        {
            get
            {
                if (false == MergeIdenticalRows)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(_contextColumnId))
                {
                    return false;
                }
                return _dxReport.CanCombineSum(_dxReport.IndexOf(_contextColumnId));
            }
        }
        /// <summary>
        /// Derived from the context column's stored CombineMode each time it is read, and cached in
        /// _isSeparateCombineMode for IsSumCombineMode and the click handlers. ContextColumnId
        /// raises this property before IsSumCombineMode.
        /// </summary>
        public bool IsSeparateCombineMode
        {
            get
            {
                int index = _dxReport.IndexOf(_contextColumnId);
                _isSeparateCombineMode = (_dxReport[index].CombineMode == MidaVexCombineMode.Separate);
                return _isSeparateCombineMode;
            }
            set
            {
            }
        }
        /// <summary>
        /// Negation of the value cached by the last read of IsSeparateCombineMode, not of the
        /// column's current mode, so it follows the column only after that getter has run.
        /// </summary>
        public bool IsSumCombineMode
        {
            get
            {
                return !_isSeparateCombineMode;
            }
            set
            {
            }
        }
        /// <summary>
        /// Changes the combine mode of the context column only when the report reports it as
        /// numeric; other columns stay as they are.
        /// </summary>
        void setContextColCombineMode(MidaVexCombineMode mode)
        {
            int index = _dxReport.IndexOf(_contextColumnId);
            if (_dxReport.IsNumericColumn(index))
            {
                _dxReport[index].CombineMode = mode;
            }
        }
        /// <summary>
        /// Does nothing when the cached state already says Separate, so only a real switch reaches
        /// the report.
        /// </summary>
        public void OnClickSeparateCombineMode()
        {
            if (this._isSeparateCombineMode)
            {
                return;
            }
            setContextColCombineMode(MidaVexCombineMode.Separate);
        }
        public void OnClickSumCombineMode()
        {
            if (false == this._isSeparateCombineMode)
            {
                return;
            }
            setContextColCombineMode(MidaVexCombineMode.Sum);
        }

        /// <summary>
        /// Lists only the columns that are currently hidden, labelled by display name or global
        /// name, for the "show hidden column" submenu.
        /// </summary>
        public IEnumerable<ColumnVisibilityOption> HiddenColumnMenuItems =>
            GetColumnVisibilityOptions().Where(option => !option.IsVisible);

        public bool HasHiddenColumns => (_dxReport.GetHiddenCols().Count > 0)? true: false;
        public IEnumerable<string> MergeRecordModeMenuItems => MergeRecordModeLabels;
        public IEnumerable<string> SummaryFootnoteInsertMenuItems => SummaryFootnoteInsertLabels;

        /// <summary>
        /// Compares object arrays element by element with object.Equals, so two distinct arrays
        /// holding equal values in the same order count as equal.
        /// </summary>
        private sealed class ObjectArrayEqualityComparer : IEqualityComparer<object[]>
        {
            public static readonly ObjectArrayEqualityComparer Instance = new ObjectArrayEqualityComparer();

            public bool Equals(object[] x, object[] y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                // Null against non-null, or arrays of different length, are never equal; two nulls
                // were already matched by the reference check.
                if (x == null || y == null || x.Length != y.Length)
                {
                    return false;
                }

                for (int i = 0; i < x.Length; i++)
                {
                    if (!Equals(x[i], y[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Mixes length and element hashes with the constants 17 and 23, letting the arithmetic
            /// overflow. For example, an empty array hashes to 17*23+0 = 391, and an array holding
            /// one null to 391*23+0 = 8993.
            /// </summary>
            public int GetHashCode(object[] obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                unchecked
                {
                    int hash = 17;
                    hash = hash * 23 + obj.Length;
                    foreach (object item in obj)
                    {
                        hash = hash * 23 + (item != null ? item.GetHashCode() : 0);
                    }

                    return hash;
                }
            }
        }

        /// <summary>
        /// Immutable menu entry tying a column id to its shown label and its visibility at the
        /// moment the list was built.
        /// </summary>
        public sealed class ColumnVisibilityOption
        {
            public ColumnVisibilityOption(string id, string label, bool isVisible)
            {
                Id = id;
                Label = label;
                IsVisible = isVisible;
            }

            public string Id { get; }
            public string Label { get; }
            public bool IsVisible { get; }
        }
        public MidaVexRefineDataView DisplayRows => _dxReport.ReportView;

        /// <summary>
        /// Builds the commands. Most take the column id as the command parameter and can run only
        /// when that parameter is a non-blank string. Inline rename can run only while
        /// RenamingColumnText is non-blank.
        /// </summary>
        public RefineDataStepViewModel(MidaVexDataExtractionManager settings)
            : base(res.IDS_ZALDELIX_REFINEDATA_TITLE, settings)
        {
            ColumnSortOptionsCommand = new RelayCommand(owner => ShowColumnSortOptions(owner));
            FullPreviewCommand = new RelayCommand(owner => ShowFullPreview(owner));
            HideColumnCommand = new RelayCommand(
                param => UpdateColumnVisibility(param as string, false),
                param => param is string str && !string.IsNullOrWhiteSpace(str));

            ShowHiddenColumnCommand = new RelayCommand(
                param => UpdateColumnVisibility(param as string, true),
                param => param is string str && !string.IsNullOrWhiteSpace(str));
            ShowOrHideColumnCommand = new RelayCommand(
                param => UpdateColumnVisibilitySpecial(param as string),
                param => param as string != null && !string.IsNullOrWhiteSpace(param as string));
            RenameColumnCommand = new RelayCommand(
                param => RenameColumn(param as string),
                param => param is string str && !string.IsNullOrWhiteSpace(str));

            // The RenamingColumnText setter raises CanExecuteChanged on this command, so the
            // commit action turns on and off as the user types.
            RenameColumnInlineCommand = new RelayCommand(
                owner => RenameColumnInline(owner),
                _ => !string.IsNullOrWhiteSpace(RenamingColumnText));

            FilterOptionsCommand = new RelayCommand(owner => ShowFilterOptions(owner));
        }

        #region Dataclear

        /// <summary>
        /// The wizard can go on only while the report's view still holds data, which hiding columns
        /// or applying filters can change.
        /// </summary>
        public override bool CanMoveNext() => HasValidData;
        public override void OnEnteringStep()
        {
            // Must come before the base call and before any binding reads the report, because it
            // assigns _dxReport.
            InitValuesList();
            base.OnEnteringStep();
        }

        public override void OnLeavingStep()
        {
            IsCompleted = true;
        }
        #endregion

        /// <summary>
        /// A footer can be added only to a numeric context column that has no footer yet.
        /// </summary>
        public bool CanInsertSummaryFootnote
        {
            get
            {
                if (string.IsNullOrEmpty(_contextColumnId))
                {
                    return false;
                }
                int index = _dxReport.IndexOf(_contextColumnId);
                if (_dxReport[index].SubTotalMode != MidaVexSubTotalMode.None)
                {
                    return false;
                }
                return _dxReport.IsNumericColumn(index);
            }
        }

        /// <summary>
        /// True whenever the context column has any subtotal mode other than None; unlike
        /// insertion, numeric type is not checked here.
        /// </summary>
        public bool CanDeleteSummaryFootnote
        {
            get
            {
                if (string.IsNullOrEmpty(_contextColumnId))
                {
                    return false;
                }
                int index = _dxReport.IndexOf(_contextColumnId);
                return (MidaVexSubTotalMode.None != _dxReport[index].SubTotalMode);
            }
        }
        public bool HasFooter
        {
            get
            {
                return _dxReport.HasSubTotalRow;
            }
        }
        public bool CurColHasFilter
        {
            get
            {
                if (string.IsNullOrEmpty(_contextColumnId))
                {
                    return false;
                }
                int index = _dxReport.IndexOf(_contextColumnId);
                return (false == string.IsNullOrEmpty(_dxReport[index].Filter));
            }
        }
        public bool HasFilter
        {
            get
            {
                return _dxReport.HasFilters();
            }
        }
        /// <summary>
        /// Reads HasSubTotalRow before adding, and calls notifyCountListChanged only if a subtotal
        /// row already existed. When this call creates the first footer, no notice is sent here.
        /// Non-numeric columns are skipped.
        /// </summary>
        public void setContextColFooter(MidaVexSubTotalMode mode)
        {
            int index = _dxReport.IndexOf(_contextColumnId);
            if (!_dxReport.IsNumericColumn(index))
            {
                return;
            }
            bool bSubRow = _dxReport.HasSubTotalRow;
            _dxReport.AddFooter(index, mode);
            if (bSubRow)
            {
                _dxReport.ReportView.notifyCountListChanged();
            }
        }
        /// <summary>
        /// After removing the context column's footer, the count list is refreshed only if a
        /// subtotal row still remains.
        /// </summary>
        public void delContextColFooter()
        {
            int index = _dxReport.IndexOf(_contextColumnId);
            if (!_dxReport.IsNumericColumn(index))
            {
                return;
            }
            _dxReport.RemoveFooter(index);
            if (_dxReport.HasSubTotalRow)
            {
                _dxReport.ReportView.notifyCountListChanged();
            }
        }
        /// <summary>
        /// Adds a Sum footer to each numeric column. Like the single-column version, it sends the
        /// count-list notice only if a subtotal row existed before the loop started.
        /// </summary>
        public void setAllColFooterSum()
        {
            bool bSubRow = _dxReport.HasSubTotalRow;
            for (int i = 0; i < _dxReport.Count; i++)
            {
                if (_dxReport.IsNumericColumn(i))
                {
                    _dxReport.AddFooter(i, MidaVexSubTotalMode.Sum);
                }
            }
            if (bSubRow)
            {
                _dxReport.ReportView.notifyCountListChanged();
            }
        }
        public void delAllColFooter()
        {
            _dxReport.RemoveAllColumnsFooterPublic();
        }
        /// <summary>
        /// Copies the report as tab-separated text: a line of column captions, then one line per
        /// row joined with "\n". string.Join turns each cell into text with ToString, so DBNull
        /// cells come out empty. With no rows, the text is the header line followed by a newline.
        /// </summary>
        public void copyDataToClipboard()
        {
            DataTable dt = _dxReport.CreateTable();
            string headers = string.Join("\t", dt.Columns.Cast<DataColumn>().Select(c => c.Caption));
            string rows = string.Join("\n", dt.Rows.Cast<DataRow>()
                           .Select(r => string.Join("\t", r.ItemArray)));
            System.Windows.Clipboard.SetText(headers + "\n" + rows);
        }

        /// <summary>
        /// Removes the context column's filter and re-evaluates HasValidData, since clearing a
        /// filter can bring rows back into the view.
        /// </summary>
        public void resetContextColFilter()
        {
            _dxReport.RemoveFilter(_dxReport.IndexOf(_contextColumnId));
            OnPropertyChanged("HasValidData");
        }
        public void resetAllFilter()
        {
            _dxReport.ResetAllFilters();
            OnPropertyChanged("HasValidData");
        }
        #region Commands
        public RelayCommand ColumnSortOptionsCommand { get; }
        public RelayCommand FullPreviewCommand { get; }
        public RelayCommand HideColumnCommand { get; }
        public RelayCommand ShowHiddenColumnCommand { get; }
        public RelayCommand RenameColumnCommand { get; }
        public RelayCommand RenameColumnInlineCommand { get; }
        public RelayCommand FilterOptionsCommand { get; }
        public RelayCommand CombineModeCommand { get; }
        public RelayCommand ShowOrHideColumnCommand { get; }
        public string RenamingColumnId
        {
            get => _renamingColumnId;
            set => SetProperty(ref _renamingColumnId, value);
        }

        /// <summary>
        /// A real change re-evaluates whether inline rename can run; RenameColumnInline writes the
        /// backing field directly after a successful rename, which skips both the notice and this
        /// re-evaluation.
        /// </summary>
        public string RenamingColumnText
        {
            get => _renamingColumnText;
            set
            {
                if (SetProperty(ref _renamingColumnText, value))
                {
                    RenameColumnInlineCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool HasValidData => _dxReport.HasDataInView();

        #endregion
        #region Methods
        /// <summary>
        /// Picks the merge state. A report loaded with IsFromZex follows the legacy
        /// GroupMatchingRows setting; any other report reapplies its current aggregate mode. The
        /// mirror fields are then written directly, which skips the setters and their report side
        /// effects, and OnHiddenColumnsChanged announces the visibility flags.
        /// </summary>
        private void InitValuesList()
        {
            _dxReport = _extractionSettings.Report;
            if (_extractionSettings.IsFromZex)
            {
                if (_extractionSettings.LegacyExtractionSettings.GroupMatchingRows)
                {
                    _dxReport.AggregateIdenticalRows();
                }
                else
                {
                    _dxReport.UnAggregateIdenticalRows();
                }
            }
            else
            {
                if (_dxReport.InAggregateMode)
                {
                    _dxReport.AggregateIdenticalRows();
                }
                else
                {
                    _dxReport.UnAggregateIdenticalRows();
                }
            }
            _mergeIdenticalRows = _dxReport.InAggregateMode;
            _showCountColumn = _dxReport[_dxReport.GetCountColIndex()].IsVisible;
            _showNameColumn = _dxReport[_dxReport.GetNameColIndex()].IsVisible;
            OnHiddenColumnsChanged();
        }

        /// <summary>
        /// Opens the full preview as a modal dialog bound to this view model, so it shows the same
        /// report view and commands as the step.
        /// </summary>
        private void ShowFullPreview(object ownerView)
        {
            var previewWindow = new EvnoTec.ZaldeLix.MidaVex.Views.Dialogs.RefineDataPreviewWindow
            {
                DataContext = this,
                Title = TextResources.RefineDataPreviewWindowTitle
            };

            var owner = ResolveOwnerWindow(ownerView);
            if (owner != null)
            {
                previewWindow.Owner = owner;
            }

            previewWindow.ShowInTaskbar = false;
            previewWindow.ShowDialog();
        }

        /// <summary>
        /// Works on a separate options view model over the report; the sort is applied and the sort
        /// event raised only when the dialog returns true. Cancel or close leaves the current sort
        /// untouched.
        /// </summary>
        private void ShowColumnSortOptions(object ownerView)
        {
            var viewModel = new ColumnSortOptionsViewModel(_dxReport);
            var optionsWindow = new ColumnSortOptionsWindow(viewModel);

            var owner = ResolveOwnerWindow(ownerView);
            if (owner != null)
            {
                optionsWindow.Owner = owner;
            }

            optionsWindow.ShowInTaskbar = false;

            if (optionsWindow.ShowDialog() == true)
            {
                ApplyColumnSort(viewModel.SortEntries);
                sendMsgToUpdateColSort();
            }
        }
        /// <summary>
        /// Returns the column and direction that lead the current sort, in the form "Id ASC" or "Id
        /// DESC". With no sort specification it assumes ascending by the first visible column. A
        /// multi-column spec such as "A ASC,B DESC" gives "A ASC".
        /// </summary>
        public string GetFirstSortColumn()
        {
            string strSortSpec = _dxReport.SortSpecification;
            string strFirstColumn = null;
            if (string.IsNullOrEmpty(strSortSpec))
            {
                strFirstColumn = _dxReport.getFirstVisibleColGlobalName() + " ASC";
            }
            else
            {
                if (false == _dxReport.MultiSorted)
                {
                    strFirstColumn = strSortSpec;
                }
                else
                {
                    var multiSortColumn = strSortSpec.Split(',');
                    strFirstColumn = multiSortColumn[0];
                }
            }
            return strFirstColumn;
        }

        /// <summary>
        /// A non-null bAcsend sets that direction outright; a null value makes the call act as a
        /// header click that picks the direction from the current sort state.
        /// </summary>
        public void sortOneColumn(string strName, bool? bAcsend)
        {
            if (bAcsend != null)
            {
                _dxReport.UpdateSortString(strName, (bool)bAcsend);
                return;
            }
            if (_dxReport.MultiSorted) //if currrent sort is multi-sort, and do simple sort, the new simple sort will be ascend order
            {
                _dxReport.UpdateSortString(strName, true);
                return;
            }
            else //if current is simple sort, and do simple sort, ascend == false, else if ascend == true
            {
                string strSortSpec = _dxReport.SortSpecification;
                // With no sort, the first visible column counts as already sorted ascending (as
                // GetFirstSortColumn assumes), so clicking it sorts descending and any other
                // column sorts ascending.
                if (string.IsNullOrEmpty(strSortSpec)) //there was no sort
                {
                    bool bOrderReverse = _dxReport.getFirstVisibleColGlobalName().Equals(strName) ? false : true;
                    _dxReport.UpdateSortString(strName, bOrderReverse);
                    return;
                }
                else //there was a simple sort
                {
                    // Toggles within a simple sort: with spec "Qty ASC", clicking Qty sorts
                    // descending; with "Qty DESC" or any other column's sort, clicking Qty sorts
                    // ascending.
                    string strSortSpecAscend = strName + " ASC";
                    if (strSortSpec.IndexOf(strSortSpecAscend, StringComparison.Ordinal) < 0)
                    {
                        _dxReport.UpdateSortString(strName, true);
                        return;
                    }
                    else
                    {
                        _dxReport.UpdateSortString(strName, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Needs a context column. An OK result that is empty removes that column's filter and a
        /// non-empty one replaces it. The view is then told to refresh filter markers and
        /// HasValidData.
        /// </summary>
        private void ShowFilterOptions(object ownerView)
        {
            if (string.IsNullOrWhiteSpace(_contextColumnId))
            {
                return;
            }

            var targetIndex = _dxReport.IndexOf(_contextColumnId);
            var viewModel = new FilterOptionsViewModel(_dxReport, targetIndex);
            var optionsWindow = new FilterOptionsWindow(viewModel);
            var owner = ResolveOwnerWindow(ownerView);
            if (owner != null)
            {
                optionsWindow.Owner = owner;
            }

            optionsWindow.ShowInTaskbar = false;

            var dialogResult = optionsWindow.ShowDialog();
            if (dialogResult == true)
            {
                var result = viewModel.getResult(_contextColumnId);
                if (string.IsNullOrEmpty(result))
                {
                    _dxReport.RemoveFilter(targetIndex);
                }
                else
                {
                    _dxReport.AddFilter(targetIndex, result);
                }
                sendMsgToUpdateColFilterVisibility();
                OnPropertyChanged("HasValidData");
            }
        }

        /// <summary>
        /// Uses the window that contains the given element when one is passed; otherwise falls back
        /// to the application's main window. Either way the result can be null, and callers set
        /// Owner only when it is not.
        /// </summary>
        private System.Windows.Window ResolveOwnerWindow(object ownerView)
        {
            if (ownerView is System.Windows.DependencyObject dependencyObject)
            {
                return System.Windows.Window.GetWindow(dependencyObject);
            }

            return System.Windows.Application.Current?.MainWindow;
        }

        /// <summary>
        /// Resets to the unsorted state, which GetFirstSortColumn treats as ascending by the first
        /// visible column, and re-sorts the view.
        /// </summary>
        private void clearSort()
        {
            _dxReport.MultiSorted = false;
            _dxReport.SortSpecification = "";
            _dxReport.ReportView.Resort();
        }
        /// <summary>
        /// Builds a comma-separated sort specification from the dialog entries. A null list, or one
        /// in which every column id is blank, clears the sort instead.
        /// </summary>
        private void ApplyColumnSort(IEnumerable<ColumnSortEntry> sortEntries)
        {
            if (sortEntries == null)
            {
                clearSort(); 
                return;
            }
            var entries = sortEntries
                .Select(e => new
                {
                    ColumnId = e.Column.GlobalName,
                    Direction = e.SortDirection,
                })
                .Where(e => !string.IsNullOrWhiteSpace(e.ColumnId))
                .ToList();

            if (!entries.Any())
            {
                clearSort();
                return;
            }
            _dxReport.MultiSorted = true;
            string sortSpec = "";
            foreach (var entry in entries)
            {
                // The direction text is compared with the localized ascending label, so any other
                // text, including a null direction, sorts descending. Two entries give "A ASC,B
                // DESC," before the trailing comma is trimmed.
                sortSpec += entry.ColumnId + (entry.Direction.Equals(TextResources.SortAscending) ? " ASC" : " DESC") + ",";
            }
            if (!string.IsNullOrEmpty(sortSpec))
            {
                sortSpec = sortSpec.Remove(sortSpec.Length - 1, 1); //delete last ,
            }
            _dxReport.SortSpecification = sortSpec;
            _dxReport.ReportView.Resort();
        }

        /// <summary>
        /// Shows or hides any column by id. If that column is one of the special ones, the matching
        /// flag is corrected by field write, so the setter's second report update is skipped; the
        /// later OnHiddenColumnsChanged still announces the flag.
        /// </summary>
        private void UpdateColumnVisibility(string columnId, bool isVisible)
        {
            if (string.IsNullOrWhiteSpace(columnId))
            {
                return;
            }
            var index = _dxReport.IndexOf(columnId);
            if (isVisible)
            {
                _dxReport.ShowColumn(index);
            }
            else
            {
                _dxReport.HideColumn(index);
            }
            if (string.Equals(columnId, CountColumnName) && ShowCountColumn != isVisible)
            {
                _showCountColumn = isVisible;
            }
            else if (string.Equals(columnId, NameColumnName) && ShowNameColumn != isVisible)
            {
                _showNameColumn = isVisible;
            }
            sendMsgToUpdateColVisible(_dxReport[index].GlobalName, _dxReport[index].DisplayName, isVisible);
            OnHiddenColumnsChanged();
        }
        /// <summary>
        /// Flips the visibility of the Count or Name column only, inverting the current flag; any
        /// other id is ignored without a change or event.
        /// </summary>
        private void UpdateColumnVisibilitySpecial(string columnId) // increase Count or Name special property change
        {
            if (string.IsNullOrWhiteSpace(columnId))
            {
                return;
            }
            bool bVisible = false;
            if (string.Equals(columnId, CountColumnName))
            {
                bVisible = !ShowCountColumn;
                _showCountColumn = bVisible;
            }
            else if (string.Equals(columnId, NameColumnName))
            {
                bVisible = !ShowNameColumn;
                _showNameColumn = bVisible;
            }
            else
            {
                return;
            }
            var index = _dxReport.IndexOf(columnId);
            if (bVisible)
            {
                _dxReport.ShowColumn(index);
            }
            else
            {
                _dxReport.HideColumn(index);
            }
            sendMsgToUpdateColVisible(_dxReport[index].GlobalName, _dxReport[index].DisplayName, bVisible);
            OnHiddenColumnsChanged();
        }
        /// <summary>
        /// Shared by the ShowCountColumn and ShowNameColumn setters; it changes only the report and
        /// the visibility event, leaving menu notices to the caller.
        /// </summary>
        private void ApplyColumnVisibilityToggle(string columnId, bool isVisible)
        {
            if (string.IsNullOrWhiteSpace(columnId))
            {
                return;
            }
            var index = _dxReport.IndexOf(columnId);
            if (isVisible)
            {
                _dxReport.ShowColumn(index);
            }
            else
            {
                _dxReport.HideColumn(index);
            }
            sendMsgToUpdateColVisible(_dxReport[index].GlobalName, _dxReport[index].DisplayName, isVisible);
        }
        /// <summary>
        /// Raises notices for everything that depends on column visibility, including HasValidData,
        /// since hiding a column can empty the view.
        /// </summary>
        private void OnHiddenColumnsChanged()
        {
            OnPropertyChanged("HiddenColumnMenuItems");
            OnPropertyChanged("HasHiddenColumns");
            OnPropertyChanged("ShowCountColumn");
            OnPropertyChanged("ShowNameColumn");
            OnPropertyChanged("HasValidData");
        }
        private void RenameColumn(string columnId)
        {
            if (string.IsNullOrWhiteSpace(columnId))
            {
                return;
            }
            PrepareRenameContext(columnId);
        }
        /// <summary>
        /// Starts an inline rename with the column's current header, or an empty string when the id
        /// matches no column or it has no header.
        /// </summary>
        public void PrepareRenameContext(string columnId)
        {
            RenamingColumnId = columnId;
            RenamingColumnText = GetColumnLabel(columnId) ?? string.Empty;
        }
        public string GetColumnHeaderById(string columnId)
        {
            return GetColumnLabel(columnId);
        }
        /// <summary>
        /// Commits an inline rename. The trimmed text is validated; on failure the editor text goes
        /// back to the current header and the rename stays open. On success the label is stored and
        /// the rename is closed. For example, "  Qty  " is saved as "Qty".
        /// </summary>
        private void RenameColumnInline(object ownerView)
        {
            if (_isApplyingRename)
            {
                return;
            }

            var columnId = RenamingColumnId;
            var originalLabel = GetColumnLabel(columnId) ?? string.Empty;
            var newLabel = RenamingColumnText?.Trim();

            // A commit with no column in edit only clears the state; nothing is validated or
            // written.
            if (string.IsNullOrWhiteSpace(columnId))
            {
                RenamingColumnId = null;
                RenameColumnInlineCommand?.RaiseCanExecuteChanged();
                return;
            }

            _isApplyingRename = true;
            try
            {
                if (!ValidateNewLabel(ownerView, columnId, newLabel))
                {
                    RenamingColumnText = originalLabel;
                    RenameColumnInlineCommand?.RaiseCanExecuteChanged();
                    return;
                }

                SetColumnLabel(columnId, newLabel);
                RenameColumnInlineCommand?.RaiseCanExecuteChanged();
                RenamingColumnId = null;
                _renamingColumnText = newLabel;

            }
            finally
            {
                _isApplyingRename = false;
            }
        }
        /// <summary>
        /// Returns the display name, or the global name when the display name is blank, and null
        /// when the id is not found or both names are blank.
        /// </summary>
        internal string GetColumnLabel(string columnId)
        {
            var index = _dxReport.IndexOf(columnId);
            if (-1 == index)
            {
                return null;
            }
            var definition = _dxReport[index];

            string columnLabel = GetDefinitionHeader(definition);
            if (!string.IsNullOrWhiteSpace(columnLabel))
            {
                return columnLabel;
            }
            return null;
        }

        /// <summary>
        /// Sets the display name and records the alias in the wizard settings. Ids that start with
        /// "GlobalName" are looked up in the report's GlobalNameColumnNamePair and stored under the
        /// matching key; other ids, including Count and Name, are stored under the id itself.
        /// </summary>
        private void SetColumnLabel(string columnId, string newLabel)
        {
            var index = _dxReport.IndexOf(columnId);
            if (-1 == index)
            {
                return; // If no such columns ,then ,do nothing
            }
            _dxReport[index].DisplayName = newLabel;
            string strGlobalName = columnId; //Count and Name are the same
            if (columnId.StartsWith("GlobalName"))
            {
                foreach (var nameColumnPair in _extractionSettings.Report.GlobalNameColumnNamePair)
                {
                    if (nameColumnPair.Value == columnId) //found the column Id from columnId 
                    {
                        strGlobalName = nameColumnPair.Key;
                        break;
                    }
                }
            }
            _extractionSettings.WizardSettings.PropertyNameAlias[strGlobalName] = newLabel;
            OnHiddenColumnsChanged();
        }

        private string GetDefinitionHeader(MidaVexRefineDataColumn definition)
        {
            if (definition == null)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(definition.DisplayName))
            {
                return definition.DisplayName;
            }

            return definition.GlobalName;
        }

        /// <summary>
        /// Checks run in order: blank text, then characters the report rejects for display names,
        /// then a case-insensitive clash with another column's header. Each failure shows its own
        /// task dialog owned by the resolved window. For example, "qty" is refused when another
        /// column is shown as "Qty".
        /// </summary>
        private bool ValidateNewLabel(object ownerView, string columnId, string newLabel)
        {
            if (string.IsNullOrWhiteSpace(newLabel))
            {
                EmptyNameWarningTaskDialog.Show(new WindowInteropHelper(ResolveOwnerWindow(ownerView)).Handle);
                return false;
            }

            if (newLabel.IndexOfAny(MidaVexRefineDataTable.GetInvalidCharsForDispName()) >= 0)
            {
                InvalidCharactersWarningTaskDialog.Show(new WindowInteropHelper(ResolveOwnerWindow(ownerView)).Handle);
                return false;
            }

            if (GetOtherColumnLabels(columnId).Any(label => string.Equals(label, newLabel, StringComparison.OrdinalIgnoreCase)))
            {
                DuplicatedNameWarningTaskDialog.Show(new WindowInteropHelper(ResolveOwnerWindow(ownerView)).Handle, newLabel);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Yields the non-blank header of every column except the one being renamed, matched by
        /// exact global name.
        /// </summary>
        private IEnumerable<string> GetOtherColumnLabels(string excludeColumnId)
        {
            foreach (MidaVexRefineDataColumn definition in _dxReport)
            {
                if (string.Equals(definition.GlobalName, excludeColumnId, StringComparison.Ordinal))
                {
                    continue;
                }

                var header = GetDefinitionHeader(definition);
                if (!string.IsNullOrWhiteSpace(header))
                {
                    yield return header;
                }
            }
        }

        /// <summary>
        /// Yields one option per report column in report order; a column with no usable header
        /// falls back to its global name, which may be blank.
        /// </summary>
        private IEnumerable<ColumnVisibilityOption> GetColumnVisibilityOptions()
        {
            foreach (MidaVexRefineDataColumn definition in _dxReport)
            {
                var header = GetDefinitionHeader(definition) ?? definition.GlobalName;
                bool isVisible = definition.IsVisible;
                yield return new ColumnVisibilityOption(definition.GlobalName, header, isVisible);
            }
        }

        #endregion
    }
}
