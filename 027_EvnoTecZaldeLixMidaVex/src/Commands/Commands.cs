/*
 * Registers drawing commands that run a data extraction wizard in a modal WPF window, either to
 * build a new extraction or to edit an existing data link, plus command-line variants. The dialog
 * commands record their command names in static fields, save the pick set, and defer the real work
 * to the next Application.Idle event. The idle handler removes itself and calls an internal
 * method, which locks the active document with the recorded names and creates the shared
 * WorkingExtractionSettings manager for the wizard. It then shows the window, applies the results,
 * and resets the shared settings in a finally block. The hyphen-prefixed commands run a
 * command-line class in application context instead.
 */
using System;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.DatabaseServices;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;
using EvnoTec.ZaldeLix.GraphicsInterface;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Colors;
using Exception = System.Exception;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.Windows;
using System.Windows.Interop;
using System.Windows;
using EvnoTec.ZaldeLix.MidaVex.Views;
using ElmeRia.Properties;
using EvnoTec.ZaldeLix.MidaVexBridge;
using EvnoTec.ZaldeLix.MidaVex.Utility;
using EvnoTec.ZaldeLix.MidaVex.ViewModels;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;
using EvnoTec.ZaldeLix.MidaVex.Models;

namespace EvnoTec.ZaldeLix.MidaVex.Commands
{
    /// <summary>
    /// Main implementation of command functions
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Set by each command entry point and read later by the idle-time internal methods for
        /// LockDocument; they are shared static state, so the most recently invoked command's names
        /// are the ones used.
        /// </summary>
        private static string _curGlobalCmdName = "";
        private static string _curLocalCmdName = "";

        #region Main Commands Implementation

        /// <summary>
        /// Display a modal WPF window.
        ///
        /// When the window asks for an interactive selection in the drawing,
        /// it is hidden, which ends the current modal session. After the
        /// selection the window is shown modally again, unless the selection
        /// was cancelled.
        /// </summary>
        /// <param name="window">The data extraction window to show.</param>
        private static void ShowWpfWindow(DataExtractionWindow window)
        {
            // Parents the WPF window to the host's main owner window.
            var zaldelixMainWnd = new WindowInteropHelper(window);
            zaldelixMainWnd.Owner = EvnoTec.ZaldeLix.ApplicationServices.Application.GetMainOwner();

            // isHide tells the loop that the modal session ended because of a selection request,
            // so the window must be reopened; isRunning becomes false when the user cancels that
            // selection.
            bool isHide = false;
            bool isRunning = true;

            // Runs when the window requests an in-drawing selection. It fills
            // e.SelectedObjectHandles from the prompt result and sets e.IsConfirmed only when the
            // prompt returns OK.
            EventHandler<SelectObjectsEventArgs> onNeedSelectInteraction = delegate(object sender, SelectObjectsEventArgs e)
                {
                    Document mdiActiveDoc = Application.DocumentManager.MdiActiveDocument;
                    // With no active document the handler returns before hiding, so no selection
                    // happens and the window stays open.
                    if (mdiActiveDoc == null)
                        return;

                    // Hide window and show current active document from top
                    window.Hide();
                    // Set before prompting so that, when ShowModalWindow returns because of the
                    // Hide, the loop knows to show the window again.
                    isHide = true;

                    Editor editor = mdiActiveDoc.Editor;
                    // Blocks on a drawing selection prompt while the window is hidden.
                    PromptSelectionResult psr =editor .GetSelection();
                    if (psr != null &&
                        psr.Status == PromptStatus.OK)
                    {
                        // Confirmed even for an empty set; handles are only added when Count is
                        // above zero.
                        e.IsConfirmed = true;
                        SelectionSet ss = psr.Value;
                        if (ss.Count > 0)
                        {
                            foreach (ObjectId id in ss.GetObjectIds())
                            {
                                e.SelectedObjectHandles.Add(id.Handle);
                            }

                        }
                    }
                    else if (psr != null &&
                        psr.Status == PromptStatus.Cancel)
                    {
                        // Ends the loop: isHide is still true, so the loop resets it and re-checks
                        // isRunning, which is now false. Statuses other than OK or Cancel leave
                        // isRunning true, so the window reopens with IsConfirmed unset.
                        isRunning = false;
                    }
                };

            // Subscribed before the first show so that requests made during the first modal
            // session are handled.
            window.NeedSelectInteraction += onNeedSelectInteraction;

            // loop only here
            while (isRunning)
            {
                // Returns either when the window closes or when the selection handler hides it.
                Application.ShowModalWindow(
                       Application.MainWindow.Handle,
                       window, false);

                // Trace: the user picks once and then finishes. The first call returns on Hide
                // with isHide true, so it is reset and the loop repeats. The second call returns
                // on close with isHide false, so the loop breaks.
                if (isHide == true)
                {
                    isHide = false;

                    // don't forget wait for next loop
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// To run data extraction new data link wizard
        /// </summary>
        [CommandMethod("ZRX_DATA_EXTRACT", "DATAEXTRACTION", "ID_RB6602",
                       CommandFlags.UsePickSet | CommandFlags.NoBlockEditor)]
        public static void CmdDataExtraction()
        {
            // save command name string for internal use
            _curGlobalCmdName = "DATAEXTRACTION";
            // The localized name is looked up from the resource id. Both names are passed to
            // LockDocument once the idle handler runs.
            _curLocalCmdName = SupportResourceUtil.GetString("ID_RB6602");

            // Saved now so that the pick set is still available after the work moves to the idle
            // handler.
            CommonUtilities.SaveCurrentPickSet();
            // The wizard runs on the next idle event rather than inside the command call itself.
            Application.Idle += OnIdleDataExtraction;
        }
        private static void OnIdleDataExtraction(object sender, EventArgs e)
        {
            // Unsubscribing first makes the handler run once per command invocation rather than on
            // every later idle event.
            Application.Idle -= OnIdleDataExtraction;
            CmdDataExtractionInternal();
        }
        public static void CmdDataExtractionInternal()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            // Every step below, including the wizard and table insertion, runs under a write lock
            // named after the current command.
            using (doc.LockDocument(DocumentLockMode.Write, _curGlobalCmdName, _curLocalCmdName, true))
            {
                // Check if a long transaction is still active
                if (Application.LongTransactionManager.CurrentLongTransactionFor(doc).IsNull == false)
                {
                    // The command is refused while the document has an active long transaction.
                    doc.Editor.WriteMessage(string.Format(ElmeRiaRes.IDS_ZALDELIX_COMMAND_NOT_ALLOWED, "DATAEXTRACTION"));
                    return;
                }

                // An unnamed drawing must be saved first. The method stops if the user declines
                // the prompt, if the save fails, or if the drawing is still unnamed afterwards
                // because the save-as was cancelled.
                if (doc.IsNamedDrawing == false)
                {
                    // if no named drawing, we are going to trigger save as dialog
                    if (MessageBoxResult.OK != LocalizedMessageBox.Show(Application.MainWindow.Handle,
                        ElmeRiaRes.IDS_ZALDELIX_NEED_SAVE_DRAWING,
                        ElmeRiaRes.IDS_ZALDELIX_NEED_SAVE_DRAWING_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                    {
                        return;
                    }
                    if (false == EvnoTec.ZaldeLix.Internal.Utils.SaveMdiActiveDocument())
                    {
                        return;
                    }
                    // if not name yet, we cancelled; else, we get dwg, turn to next step
                    if (doc.IsNamedDrawing == false)
                    {
                        return;
                    }
                }

                // create manager to be used by the wizard
                MidaVexDataExtractionManager.WorkingExtractionSettings = new MidaVexDataExtractionManager();
                // The finally block clears the shared manager and the text editor buffer even if
                // the wizard or post-processing throws.
                try
                {
                    // Call the WPF dialog to display stepping used to ask for stuff.
                    DataExtractionWindow dlg = new DataExtractionWindow(new CreateWindowParams
                    {
                        Purpose = CreateWindowParams.CreatePurpose.CreateNewExtraction,
                        ExtractionSettings = MidaVexDataExtractionManager.WorkingExtractionSettings,
                    });

                    // Returns only when the window has closed for good, not when it was merely
                    // hidden for a selection.
                    ShowWpfWindow(dlg);

                    // Call post processing function here
                    PostProcess(dlg);
                }
                finally
                {
                    // Reset so a later command never sees this wizard's manager.
                    MidaVexDataExtractionManager.WorkingExtractionSettings = null;
                    BridgeUtil.ClearActiveDocTextEditorBuffer();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the wizard was completed. A table is inserted only when the output
        /// flags include Table, and no other output flag is handled here.
        /// </summary>
        private static void PostProcess(DataExtractionWindow dlg)
        {
            if (!dlg.IsWizardCompleted)
                return;

            // Settings are read back through the window's view model.
            DataExtractionViewModel viewModel = dlg.DataContext as DataExtractionViewModel;
            var outputSettings = viewModel.ExtractionSettings.OutputSettings;
            if (outputSettings.OutputFlags.HasFlag(MidaVexOutputFlags.Table))
            {
                TableInsertUtilities.InsertTableFromReport(viewModel.ExtractionSettings, false);
            }
             
        }

        /// <summary>
        /// Launch the ODataExtraction command line
        /// </summary>
        [CommandMethod("ZRX_DATA_EXTRACT", "-DATAEXTRACTION", "ID_RB6603",
                       CommandFlags.UsePickSet)]
        public static void CmdODataExtraction()
        {
            // Runs the command-line flow in application context rather than document context.
            Application.DocumentManager.ExecuteInApplicationContext(
                (obj) =>
                {
                    var cmdLine = new DxCmdLine();
                    cmdLine.Execute();

                }, null);
        }


 
        /// <summary>
        /// dialog-based method for updating a single Data Link
        /// </summary>
        [CommandMethod("ZRX_DATA_EXTRACT", "EDITDATAEXTRACTIONLINK", "ID_RB6604",
                       CommandFlags.UsePickSet | CommandFlags.NoHistory)]
        public static void CmdEditDataExtractionLink()
        {
            // save command name string for internal use
            _curGlobalCmdName = "EDITDATAEXTRACTIONLINK";
            _curLocalCmdName = SupportResourceUtil.GetString("ID_RB6604");

            // Prompts for the data link name right away, before the pick set is saved and the work
            // deferred. The idle handler reads the name from _curDataLinkEdit.
            BridgeUtil.GetStringC(true, ElmeRiaRes.IDS_ZALDELIX_ENTER_DATALINK_NAME, ref _curDataLinkEdit);

            CommonUtilities.SaveCurrentPickSet();

            Application.Idle += OnIdleEditDataExtractionLink;

            return;
        }

        private static void OnIdleEditDataExtractionLink(object sender, EventArgs e)
        {
            Application.Idle -= OnIdleEditDataExtractionLink;
            CmdEditDataExtractionLinkInternal();
        }

        /// <summary>
        /// Carries the data link name from the command to its idle handler.
        /// </summary>
        static string _curDataLinkEdit = string.Empty;
        public static void CmdEditDataExtractionLinkInternal()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor editor = doc?.Editor;
            if (doc == null || editor == null)
            {
                return;
            }


            using (doc.LockDocument(DocumentLockMode.Write, _curGlobalCmdName, _curLocalCmdName, true))
            {
                // Retrieves the pick set saved by the command. If it is empty the method returns
                // silently, and only the first id is used as the target table.
                ObjectId[] idSet = CommonUtilities.LoadPickFirstSet();
                if (idSet.Length == 0)
                {
                    return;
                }

                var dataLinkName = _curDataLinkEdit;
                // The source file is resolved from the data link name. An invalid file prints a
                // message and stops before any wizard opens.
                var zextFilePath = DbUtilities.GetDataLinkSourceFile(doc.Database, dataLinkName);
                if (!MidaVexUtils.IsZextFileValid(zextFilePath))
                {
                    editor.WriteMessage(ElmeRiaRes.IDS_ZALDELIX_INVALID_ZEXT_FROM_DATALINK);
                    return;
                }

                // create manager to be used by the wizard
                MidaVexDataExtractionManager.WorkingExtractionSettings = new MidaVexDataExtractionManager();
                try
                {
                    // Call the WPF dialog to display stepping used to ask for stuff.
                    DataExtractionWindow dlg = new DataExtractionWindow(new CreateWindowParams
                    {
                        Purpose = CreateWindowParams.CreatePurpose.EditExistExtractionLink,
                        DatalinkName = dataLinkName,
                        ZextPath = zextFilePath,
                        ExtractionSettings = MidaVexDataExtractionManager.WorkingExtractionSettings,
                    });
                    ShowWpfWindow(dlg);
                    // Returning here still runs the finally block, so the shared manager is
                    // cleared.
                    if (!dlg.IsWizardCompleted)
                        return;

                    var viewModel = dlg.DataContext as DataExtractionViewModel;
                    var newTableStyleName = viewModel.ExtractionSettings.OutputSettings.TableStyleName;

                    // If the first picked object is not a Table, the restyle is skipped but the
                    // data link is still updated.
                    var tableId = idSet[0];
                    var datalinkId = DbUtilities.GetDataLinkId(doc.Database, dataLinkName);
                    using (EvnoTec.ZaldeLix.DatabaseServices.Transaction trx = doc.Database.TransactionManager.StartTransaction())
                    {
                        if (trx.GetObject(tableId, EvnoTec.ZaldeLix.DatabaseServices.OpenMode.ForWrite) is EvnoTec.ZaldeLix.DatabaseServices.Table table)
                        {
                            // The style changes only when the wizard gave a non-empty name that
                            // differs from the current one and exists in the database.
                            if (!string.IsNullOrEmpty(newTableStyleName) &&
                                !string.Equals(newTableStyleName, table.TableStyleName))
                            {
                                var newTableStyleId = TableInsertUtilities.GetTableStyle(doc.Database, newTableStyleName);
                                if (!newTableStyleId.IsNull)
                                {
                                    table.TableStyle = newTableStyleId;
                                }
                            }
                        }

                        if (trx.GetObject(datalinkId, EvnoTec.ZaldeLix.DatabaseServices.OpenMode.ForWrite) is EvnoTec.ZaldeLix.DatabaseServices.DataLink datalink)
                        {
                            // Refreshes the link from its source using the link's own update
                            // option.
                            datalink.Update(EvnoTec.ZaldeLix.DatabaseServices.UpdateDirection.SourceToData, (EvnoTec.ZaldeLix.DatabaseServices.UpdateOption)datalink.UpdateOption);
                        }

                        // One commit covers both the style change and the data link update.
                        trx.Commit();
                    }


                }
                finally
                {
                    MidaVexDataExtractionManager.WorkingExtractionSettings = null;
                }
            }
        }

        /// <summary>
        /// To eat text
        /// </summary>
        [CommandMethod("ZRX_DATA_EXTRACT", "EATTEXT", "ID_RB6605",
                       CommandFlags.UsePickSet | CommandFlags.NoBlockEditor)]
        public static void CmdEatText()
        {
            // save command name string for internal use
            _curGlobalCmdName = "EATTEXT";
            _curLocalCmdName = SupportResourceUtil.GetString("ID_RB6605");

            CommonUtilities.SaveCurrentPickSet();
            // Reuses the data extraction idle handler, so EATTEXT opens the same new-extraction
            // wizard and differs only in the command names recorded for the lock.
            Application.Idle += OnIdleDataExtraction;
        }

        /// <summary>
        /// Launch the -EATTEXT command line
        /// </summary>
        [CommandMethod("ZRX_DATA_EXTRACT", "-EATTEXT", "ID_RB6606",
                       CommandFlags.UsePickSet)]
        public static void Cmd0EatText()
        {
            // -EATTEXT runs the same command-line flow as -DATAEXTRACTION.
            CmdODataExtraction();
        }

        #endregion
    }
}
