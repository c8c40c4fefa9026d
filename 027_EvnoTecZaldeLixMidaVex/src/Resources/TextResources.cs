/*
 * Maps the wizard's property names onto keys of ElmeRiaRes, with one read-only static property for
 * each string, grouped by the screen or dialog that each name points to. No property adds logic:
 * the text comes back exactly as ElmeRiaRes gives it. Placeholders in the Format-suffixed entries
 * are left for the caller to fill, and nothing here substitutes text when a value is empty. No two
 * properties share a key, so the several OK, Cancel, Yes, No, Close and Stop labels can be
 * translated independently. Property names do not always mirror their keys, so trace a string by
 * the key after the arrow, not by guessing from the name.
 */
using ElmeRia.Properties;

namespace EvnoTec.ZaldeLix.MidaVex.Resources
{
    /// <summary>
    /// Exposes the wizard's localized strings so views and view models can bind to stable names
    /// instead of resource keys. Each property reads through to ElmeRiaRes on every access, so a
    /// culture change after startup is picked up by the next read rather than cached here. Renaming
    /// a property breaks any binding or caller that uses it by name, even when the underlying key
    /// stays the same.
    /// </summary>
    public static class TextResources
    {
        /// <summary>
        /// A caption can come from this general name, from the Warning and Error titles below, or
        /// from a per-dialog title further down, and each of these reads its own key.
        /// </summary>
        public static string ApplicationName => ElmeRiaRes.IDS_ZALDELIX_APP_NAME;
        public static string HelpWindowTitle => ElmeRiaRes.IDS_ZALDELIX_HELP_WINDOW_TITLE;
        public static string FinishWindowTitle => ElmeRiaRes.IDS_ZALDELIX_FINISH_WINDOW_TITLE;
        public static string WarningTitle => ElmeRiaRes.IDS_ZALDELIX_WARNING_TITLE;
        public static string ErrorTitle => ElmeRiaRes.IDS_ZALDELIX_ERROR_TITLE;
        /// <summary>
        /// The title and the message come from separate keys, so translating one leaves the other
        /// untouched.
        /// </summary>
        public static string NonUniformScaleWarningTitle => ElmeRiaRes.IDS_ZALDELIX_NONUNIFORMSCALE_TITLE;
        public static string NonUniformScaleWarningMessage => ElmeRiaRes.IDS_ZALDELIX_NONUNIFORMSCALE_MESSAGE;
        /// <summary>
        /// These generic labels sit under BUTTON_ keys. The per-dialog OK, Cancel, Yes and No
        /// labels further down use their own keys, so rewording a generic label leaves those
        /// dialogs unchanged.
        /// </summary>
        public static string ButtonOk => ElmeRiaRes.IDS_ZALDELIX_BUTTON_OK;
        public static string ButtonCancel => ElmeRiaRes.IDS_ZALDELIX_BUTTON_CANCEL;
        public static string ButtonYes => ElmeRiaRes.IDS_ZALDELIX_BUTTON_YES;
        public static string ButtonNo => ElmeRiaRes.IDS_ZALDELIX_BUTTON_NO;
        public static string ButtonClose => ElmeRiaRes.IDS_ZALDELIX_BUTTON_CLOSE;
        /// <summary>
        /// TitleBase and TitleWithStepFormat are separate keys. The step variant is returned
        /// unformatted, so whoever builds the title supplies its arguments and chooses when to use
        /// the base instead.
        /// </summary>
        public static string DataExtractionExitConfirmationMessage => ElmeRiaRes.IDS_ZALDELIX_DATAEXTRACTION_EXIT_CONFIRM;
        public static string DataExtractionWindowTitleBase => ElmeRiaRes.IDS_ZALDELIX_DATAEXTRACTION_TITLE;
        public static string DataExtractionWindowTitleWithStepFormat => ElmeRiaRes.IDS_ZALDELIX_DATAEXTRACTION_STEP_FORMAT;
        /// <summary>
        /// Both Format entries here are returned with their placeholders intact, and
        /// ProgressDialogEmptyFileLabel is a plain key beside them, so no formatting happens on any
        /// of the three.
        /// </summary>
        public static string ProgressDialogWindowTitle => ElmeRiaRes.IDS_ZALDELIX_PROGRESS_TITLE;
        public static string ProgressDialogCurrentFileLabelFormat => ElmeRiaRes.IDS_ZALDELIX_PROGRESS_CURRENT_FILE;
        public static string ProgressDialogEmptyFileLabel => ElmeRiaRes.IDS_ZALDELIX_PROGRESS_EMPTY_FILE;
        public static string ProgressDialogStatusFormat => ElmeRiaRes.IDS_ZALDELIX_PROGRESS_STATUS;
        public static string ProgressDialogStopButtonLabel => ElmeRiaRes.IDS_ZALDELIX_PROGRESS_STOP;
        /// <summary>
        /// CancelButtonLabel reads IDS_ZALDELIX_CANCEL, which is a different key from
        /// ButtonCancel's IDS_ZALDELIX_BUTTON_CANCEL, so the two can differ in translation.
        /// </summary>
        public static string RememberSettingsLabel => ElmeRiaRes.IDS_ZALDELIX_REMEMBER_SETTINGS;
        public static string PreviousButtonLabel => ElmeRiaRes.IDS_ZALDELIX_PREVIOUS;
        public static string NextButtonLabel => ElmeRiaRes.IDS_ZALDELIX_NEXT;
        public static string FinishButtonLabel => ElmeRiaRes.IDS_ZALDELIX_FINISH;
        public static string CancelButtonLabel => ElmeRiaRes.IDS_ZALDELIX_CANCEL;
        /// <summary>
        /// The Begin strings share the BEGIN_ key prefix; BeginBrowseButtonLabel is separate from
        /// DataSourceBrowseButton below.
        /// </summary>
        public static string BeginTitle => ElmeRiaRes.IDS_ZALDELIX_BEGIN_TITLE;
        public static string BeginDescription => ElmeRiaRes.IDS_ZALDELIX_BEGIN_DESCRIPTION;
        public static string BeginCreateNewLabel => ElmeRiaRes.IDS_ZALDELIX_BEGIN_CREATE_NEW;
        public static string BeginUseTemplateLabel => ElmeRiaRes.IDS_ZALDELIX_BEGIN_USE_TEMPLATE;
        public static string BeginEditExistingLabel => ElmeRiaRes.IDS_ZALDELIX_BEGIN_EDIT_EXISTING;
        public static string BeginBrowseButtonLabel => ElmeRiaRes.IDS_ZALDELIX_BEGIN_BROWSE_BUTTON;
        /// <summary>
        /// These three read LOADING_ keys, while LoadingFilesWindowTitle,
        /// LoadingFilesUnknownFileLabel and LoadingFilesStopButtonLabel further down read
        /// LOADINGFILES_ keys. One name prefix therefore spans two key families, so check both when
        /// tracing a loading-screen string.
        /// </summary>
        public static string LoadingFilesCurrentFileLabelFormat => ElmeRiaRes.IDS_ZALDELIX_LOADING_CURRENT;
        public static string LoadingFilesProgressStatusFormat => ElmeRiaRes.IDS_ZALDELIX_LOADING_STATUS;
        public static string LoadingFilesNoFilesMessage => ElmeRiaRes.IDS_ZALDELIX_LOADING_NOFILES;
        /// <summary>
        /// Labels and tooltips are paired only by name. For example, AddFolderAutoIncludeLabel
        /// reads ADDFOLDER_AUTO_INCLUDE, while its tooltip below reads
        /// ADDFOLDER_TOOLTIP_AUTOINCLUDE, spelled without the inner underscore.
        /// </summary>
        public static string AddFolderOptionsTitle => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_TITLE;
        public static string AddFolderFolderLabel => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_FOLDER_LABEL;
        public static string AddFolderOptionsHeader => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_OPTIONS_HEADER;
        public static string AddFolderAutoIncludeLabel => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_AUTO_INCLUDE;
        public static string AddFolderIncludeSubFoldersLabel => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_INCLUDE_SUB;
        public static string AddFolderUseWildcardLabel => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_USE_WILDCARD;
        public static string AddFolderAutoIncludeTooltip => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_TOOLTIP_AUTOINCLUDE;
        public static string AddFolderIncludeSubTooltip => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_TOOLTIP_INCLUDESUB;
        public static string AddFolderWildcardTooltip => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_TOOLTIP_WILDCARD;
        public static string AddFolderBrowseDialogDescription => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_BROWSE_DESC;
        /// <summary>
        /// The two messages are separate keys; neither has Format in its name, unlike the browse
        /// error entry after them.
        /// </summary>
        public static string AddFolderInvalidFolderMessage => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_INVALID_FOLDER;
        public static string AddFolderNoDrawingsMessage => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_NO_DRAWINGS;
        /// <summary>
        /// This entry is returned raw, so the caller must pass arguments that match whatever
        /// placeholders the resource text holds.
        /// </summary>
        public static string AddFolderBrowseErrorMessageFormat => ElmeRiaRes.IDS_ZALDELIX_ADDFOLDER_BROWSE_ERROR;
        /// <summary>
        /// DeleteNodeTitle and DeleteFolderTitle both live under DELETENODE_ keys. The prompts come
        /// in single and All forms for folders and for drawings, four keys in total, and each
        /// Always text pairs with one kind of node.
        /// </summary>
        public static string DeleteNodeTitle => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_TITLE;
        public static string DeleteFolderTitle => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_FOLDER_TITLE;
        public static string DeleteFolderPrompt => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_FOLDER_PROMPT;
        public static string DeleteDrawingPrompt => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_DRAWING_PROMPT;
        public static string DeleteAllFolderPrompt => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_ALL_FOLDER_PROMPT;
        public static string DeleteAllDrawingPrompt => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_ALL_DRAWING_PROMPT;
        public static string AlwaysDeleteFolderText => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_ALWAYS_FOLDER;
        public static string AlwaysDeleteDrawingText => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_ALWAYS_DRAWING;
        /// <summary>
        /// These Yes and No labels are distinct from ButtonYes and ButtonNo, so the delete dialog
        /// can be worded on its own.
        /// </summary>
        public static string DeleteNodeYesButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_YES;
        public static string DeleteNodeNoButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DELETENODE_NO;
        /// <summary>
        /// The FindNew strings share the FINDNEW_ key prefix, including their own OK and Cancel
        /// labels and two column headers.
        /// </summary>
        public static string FindNewDrawingsWindowTitle => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_TITLE;
        public static string FindNewDrawingsDescription => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_DESCRIPTION;
        public static string FindNewDrawingsLabel => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_LABEL;
        public static string FindNewDrawingsNameColumnHeader => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_NAME_HEADER;
        public static string FindNewDrawingsLocationColumnHeader => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_LOCATION_HEADER;
        public static string FindNewDrawingsOkButtonLabel => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_OK;
        public static string FindNewDrawingsCancelButtonLabel => ElmeRiaRes.IDS_ZALDELIX_FINDNEW_CANCEL;
        /// <summary>
        /// Names here say ExternalRefs, but their keys say XREF, so search by the key form when
        /// looking up these entries.
        /// </summary>
        public static string OtherSettingsWindowTitle => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_TITLE;
        public static string OtherSettingsExtractionSettingsHeader => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_EXTRACT_HEADER;
        public static string OtherSettingsExtractionScopeHeader => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_SCOPE_HEADER;
        public static string OtherSettingsExtractFromBlocksLabel => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_FROM_BLOCKS;
        public static string OtherSettingsExtractFromExternalRefsLabel => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_FROM_XREF;
        public static string OtherSettingsIncludeExternalRefsLabel => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_INCLUDE_XREF;
        public static string OtherSettingsModelSpaceLabel => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_MODELSPACE;
        public static string OtherSettingsAllObjectsLabel => ElmeRiaRes.IDS_ZALDELIX_OTHERSETTINGS_ALLOBJECTS;
        /// <summary>
        /// The password prompt has only a title and a tooltip here.
        /// </summary>
        public static string PasswordPromptWindowTitle => ElmeRiaRes.IDS_ZALDELIX_PASSWORD_TITLE;
        public static string PasswordPromptTooltip => ElmeRiaRes.IDS_ZALDELIX_PASSWORD_TOOLTIP;
        /// <summary>
        /// The units-mismatch strings serve a confirm dialog with its own Yes and No labels, plus a
        /// separate log window whose strings start below.
        /// </summary>
        public static string UnitsMismatchWindowTitle => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_TITLE;
        public static string UnitsMismatchMessage => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_MESSAGE;
        public static string UnitsMismatchContinuePrompt => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_CONTINUE;
        public static string UnitsMismatchViewLogLabel => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_VIEWLOG;
        public static string UnitsMismatchYesButtonLabel => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_YES;
        public static string UnitsMismatchNoButtonLabel => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_NO;
        /// <summary>
        /// The log window's title, description and two column headers all read UNITSMISMATCH_LOG_
        /// keys.
        /// </summary>
        public static string UnitsMismatchLogWindowTitle => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_LOG_TITLE;
        public static string UnitsMismatchLogDescription => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_LOG_DESC;
        public static string UnitsMismatchLogFileColumnHeader => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_LOG_FILE;
        public static string UnitsMismatchLogUnitColumnHeader => ElmeRiaRes.IDS_ZALDELIX_UNITSMISMATCH_LOG_UNIT;
        /// <summary>
        /// FilterOptionsTitle and FilterOptionsTitleFormat are separate keys, one plain and one
        /// with unfilled placeholders.
        /// </summary>
        public static string FilterOptionsTitle => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_TITLE;
        public static string FilterOptionsTitleFormat => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_TITLE_FORMAT;
        public static string FilterOptionsPrompt => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_PROMPT;
        public static string FilterOptionsAnd => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_AND;
        public static string FilterOptionsFilterValues => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_FILTER_VALUES;
        public static string FilterOptionsHeaderValue => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_HEADER_VALUE;
        public static string FilterOptionsOk => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_OK;
        public static string FilterOptionsCancel => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CANCEL;
        /// <summary>
        /// There are eleven comparison labels, from None to Outside. These properties give display
        /// text only, and their order in this class defines no order for any list built from them.
        /// </summary>
        public static string FilterOptionsChoiceNone => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_NONE;
        public static string FilterOptionsChoiceEqual => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_EQUAL;
        public static string FilterOptionsChoiceNotEqual => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_NOT_EQUAL;
        public static string FilterOptionsChoiceContains => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_CONTAINS;
        public static string FilterOptionsChoiceBeginsWith => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_BEGINS_WITH;
        public static string FilterOptionsChoiceGreater => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_GREATER;
        public static string FilterOptionsChoiceGreaterEqual => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_GREATER_EQUAL;
        public static string FilterOptionsChoiceLess => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_LESS;
        public static string FilterOptionsChoiceLessEqual => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_LESS_EQUAL;
        public static string FilterOptionsChoiceBetween => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_BETWEEN;
        public static string FilterOptionsChoiceOutside => ElmeRiaRes.IDS_ZALDELIX_FILTEROPTIONS_CHOICE_OUTSIDE;
        /// <summary>
        /// DefineColumnSortOrder reads the COLUMNSORT_INSTRUCTION key, so its name does not match
        /// its key.
        /// </summary>
        public static string ColumnSortOptionsTitle => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_TITLE;
        public static string DefineColumnSortOrder => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_INSTRUCTION;
        public static string ColumnSortHeaderColumn => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_HEADER_COLUMN;
        public static string ColumnSortHeaderOrder => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_HEADER_ORDER;
        /// <summary>
        /// These general-sounding names read COLUMNSORT_ keys, so rewording them changes only the
        /// column-sort text.
        /// </summary>
        public static string AddEntry => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_ADD;
        public static string RemoveEntry => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_REMOVE;
        public static string MoveUp => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_MOVE_UP;
        public static string MoveDown => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_MOVE_DOWN;
        public static string ColumnSortOk => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_OK;
        public static string ColumnSortCancel => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_CANCEL;
        public static string ColumnSortHelp => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_HELP;
        /// <summary>
        /// The sort directions and DefaultColumnChoice are also column-sort keys, despite carrying
        /// no ColumnSort prefix.
        /// </summary>
        public static string SortAscending => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_SORT_ASC;
        public static string SortDescending => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_SORT_DESC;
        public static string DefaultColumnChoice => ElmeRiaRes.IDS_ZALDELIX_COLUMNSORT_DEFAULT_COLUMN;
        /// <summary>
        /// This title reads the REFINEPREVIEW_ key; no other property here uses that prefix.
        /// </summary>
        public static string RefineDataPreviewWindowTitle => ElmeRiaRes.IDS_ZALDELIX_REFINEPREVIEW_TITLE;
        /// <summary>
        /// This is the second loading family, which uses LOADINGFILES_ keys rather than the
        /// LOADING_ keys above.
        /// </summary>
        public static string LoadingFilesWindowTitle => ElmeRiaRes.IDS_ZALDELIX_LOADINGFILES_TITLE;
        public static string LoadingFilesUnknownFileLabel => ElmeRiaRes.IDS_ZALDELIX_LOADINGFILES_UNKNOWN_FILE;
        /// <summary>
        /// This label is separate from ProgressDialogStopButtonLabel, so the two Stop buttons can
        /// read differently.
        /// </summary>
        public static string LoadingFilesStopButtonLabel => ElmeRiaRes.IDS_ZALDELIX_LOADINGFILES_STOP;
        public static string DataSourceOpenFileDialogTitle => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_OPEN_FILE_TITLE;
        /// <summary>
        /// The filter text is returned untouched, so any syntax its consumer expects has to be
        /// present in the resource value itself.
        /// </summary>
        public static string DataSourceOpenFileDialogFilter => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_OPEN_FILE_FILTER;
        /// <summary>
        /// The DataSource strings share the DATASOURCE_ key prefix, and the button labels and menu
        /// labels use distinct keys.
        /// </summary>
        public static string DataSourceTitle => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_TITLE;
        public static string DataSourceDrawingCollectionLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_DRAWING_COLLECTION_LABEL;
        public static string DataSourceIncludeCurrentDrawingLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_INCLUDE_CURRENT_DRAWING_LABEL;
        public static string DataSourceObjectSelectionLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_OBJECT_SELECTION_LABEL;
        public static string DataSourceBrowseButton => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_BROWSE_BUTTON;
        public static string DataSourceSelectObjectsTooltip => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_SELECT_OBJECTS_TOOLTIP;
        public static string DataSourceAddDrawingButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_ADD_DRAWING_BUTTON;
        public static string DataSourceAddFolderButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_ADD_FOLDER_BUTTON;
        public static string DataSourceDeleteButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_DELETE_BUTTON;
        public static string DataSourceSettingsButtonLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_SETTINGS_BUTTON;
        public static string DataSourceGroupHeaderLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_GROUP_HEADER;
        public static string DataSourceTreeLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_TREE_LABEL;
        /// <summary>
        /// Each context-menu label reads a DATASOURCE_MENU_ key, separate from the button labels of
        /// the same action, such as DataSourceDeleteButtonLabel.
        /// </summary>
        public static string DataSourceEditFolderSettingsMenuLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_MENU_EDIT_FOLDER_SETTINGS;
        public static string DataSourceDeleteSelectedNodeMenuLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_MENU_DELETE;
        public static string DataSourceSelectAllNodesMenuLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_MENU_SELECT_ALL;
        public static string DataSourceDeselectAllNodesMenuLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_MENU_DESELECT_ALL;
        public static string DataSourceInvertSelectionMenuLabel => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_MENU_INVERT_SELECTION;
        /// <summary>
        /// This entry is returned with its placeholders unfilled.
        /// </summary>
        public static string DataSourceCurrentDrawingFormat => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_CURRENT_DRAWING_FORMAT;
        /// <summary>
        /// The folder and drawings group names are two separate keys, and both are distinct from
        /// DataSourceGroupHeaderLabel.
        /// </summary>
        public static string DataSourceFolderGroupName => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_FOLDER_GROUP_NAME;
        public static string DataSourceDrawingsGroupName => ElmeRiaRes.IDS_ZALDELIX_DATASOURCE_DRAWINGS_GROUP_NAME;
        /// <summary>
        /// This Close label is separate from ButtonClose, so rewording one leaves the other as it
        /// is.
        /// </summary>
        public static string InvalidCharactersWarningClose => ElmeRiaRes.IDS_ZALDELIX_INVALIDCHARS_CLOSE;
        /// <summary>
        /// The key is NODRAWING_SELECTED, with no DATASOURCE_ prefix, so it sits outside the
        /// DataSource family even though it follows it here.
        /// </summary>
        public static string NoDrawingSelectedMessage => ElmeRiaRes.IDS_ZALDELIX_NODRAWING_SELECTED;
    }
}
