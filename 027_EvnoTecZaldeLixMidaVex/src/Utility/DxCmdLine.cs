/*
 * Runs a data extraction from the command line. Execute asks for the path of an extraction
 * settings file, loads it, and publishes it as the shared working settings. It then extracts the
 * data and, if the report has rows to show, writes the optional output file and inserts the
 * optional drawing table. These steps run in a fixed order and share the loaded settings in
 * _settings. The working settings are cleared again on every exit path.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ElmeRia;
using ElmeRia.Properties;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows;
using EvnoTec.ZaldeLix.Windows.Data;
using Exception = System.Exception;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    public class DxCmdLine
    {
        /// <summary>
        /// Set once in the constructor from the document that is active at that moment; every
        /// prompt and message of the run goes through it.
        /// </summary>
        private Editor _editor = null;
        /// <summary>
        /// Loaded in Execute before DoExtract, DoSaveOutputFile and DoInsertTable run, because all
        /// three read it without checking for null.
        /// </summary>
        private MidaVexDataExtractionManager _settings;

        public DxCmdLine()
        {
            Document dwg = EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            _editor = dwg.Editor;
        }
        /// <summary>
        /// Extract and insert in command line
        /// </summary>
        public void Execute()
        {
            try
            {
                if(_editor == null)
                    return;
                // prompt for zext file
                string zexteType = GetExtractionSettings();
                // GetExtractionSettings returns null when the user cancels or ends the prompt, so
                // nothing is loaded.
                if (string.IsNullOrEmpty(zexteType))
                    return;
                // DoExtract zext file
                _settings = MidaVexDataExtractionManager.FromFile(zexteType);
                // The chosen path is stored on the settings. DoExtract takes its folder, and the
                // table code uses the same string to find or name a data link.
                _settings.Filename = zexteType;
                MidaVexDataExtractionManager.WorkingExtractionSettings = _settings;
                // The || operator stops at the first true test, so the result table is only
                // checked when extraction succeeded. It is only asked about visible data when the
                // table is not null.
                if (!DoExtract() || _settings.Report.ResultTable == null || !_settings.Report.HasDataInView())
                {
                    _editor.WriteMessage(ElmeRiaRes.IDS_ZALDELIX_EMPTY_RESULT_MESSAGE);
                    return;
                }
                // Only Cancel at the overwrite prompt stops the run. Answering "No" returns OK, so
                // the file is left alone but the table is still inserted.
                if (DoSaveOutputFile() == PromptStatus.Cancel)
                {
                    return;
                }
                DoInsertTable();
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return;
            }
            finally
            {
                // extractionChoise.cs don't reset, so reset here
                MidaVexDataExtractionManager.WorkingExtractionSettings = null;
            }
        }

        private string GetExtractionSettings()
        {
            string invalidFileMessage = ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_RELOAD;
            string promptMessage = ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_INPUT_FILEPATH;
            // Repeats until an existing, valid file is given or the prompt returns anything but
            // OK. Blank input re-prompts without a message.
            while (true)
            {
                PromptStringOptions pso = new PromptStringOptions(promptMessage);
                pso.AllowSpaces = true;
                PromptResult pr = _editor.GetString(pso);
                if (pr.Status != PromptStatus.OK)
                    return null;

                string fileName = pr.StringResult.Trim();
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (!File.Exists(fileName))
                    {
                        _editor.WriteMessage(invalidFileMessage + "\n");
                        continue;//没有文件
                    }
                    else
                    {
                        // A file that exists but fails the validity check gets the same reload
                        // message as a missing one, and the loop asks again.
                        if (MidaVexUtils.IsZextFileValid(fileName))
                        {
                            return fileName;
                        }
                        else
                        {
                            _editor.WriteMessage(invalidFileMessage + "\n");
                        }
                    }
                }
            }
        }
        private bool DoExtract()
        {
            string directory = System.IO.Path.GetDirectoryName(_settings.Filename);
            // When the settings name no selected objects, the drawings found in the settings
            // file's folder are added to the drawing list before extracting.
            if (!_settings.DrawingDataExtractor.Settings.SelectedObjects.Any())
            {
                _settings.DrawingDataExtractor.Settings.DrawingList.AddUntrackFilesInFolders(directory);
            }

            bool success = _settings.DrawingDataExtractor.ExtractPropertyData(directory);

            if (!success)
                return false;

            // Builds the report's result table from the extracted data and the selected types and
            // properties; a null result counts as failure.
            var dataTable = _settings.Report.Create(_settings.DrawingDataExtractor.ExtractedData, _settings.DrawingDataExtractor.Settings.SelectedTypesAndProperties);
            return dataTable != null;
        }

        private PromptStatus DoSaveOutputFile()
        {
            try
            {
                // Returns OK whenever no file is written, so Execute goes on to the table step.
                if (!_settings.OutputSettings.OutputFlags.HasFlag(MidaVexOutputFlags.File))
                    return PromptStatus.OK;

                var file = _settings.OutputSettings.FileName;
                if (string.IsNullOrWhiteSpace(file))
                    return PromptStatus.OK;

                if (File.Exists(file))
                {
                    PromptKeywordOptions opt = new PromptKeywordOptions(string.Format(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_FILE_EXIST, file), "Yes No");
                    opt.Keywords.Default = "Yes";
                    var pr = _editor.GetKeywords(opt);
                    if (pr.Status != PromptStatus.OK || string.Equals(pr.StringResult, "No"))
                    {
                        return pr.Status;
                    }
                }
                try
                {
                    // The export format comes from the file's extension.
                    MidaVexExportFileUtils.SaveDataTableToFile(file, _settings.Report.ResultTable, CommonUtilities.GetExternalFileExtType(file), true);
                    // The success message is shown only if the file exists afterwards.
                    if (File.Exists(file))
                    {
                        _editor.WriteMessage(string.Format(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_FILE_EXPORT_SUCCESS, file) + "\n");
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Access and I/O errors print the same message and still return OK, so a
                    // failed save does not stop the table insertion.
                    _editor.WriteMessage(string.Format(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_UNAUTHORIZED_ACCESS_CMDLINE, file));
                }
                catch (IOException)
                {
                    _editor.WriteMessage(string.Format(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_UNAUTHORIZED_ACCESS_CMDLINE, file));
                }
                catch (Exception exp)
                {
                    RibbonUpdataEngine.NetExceptionProcess(exp);
                }
                return PromptStatus.OK;
            }
            catch(Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return PromptStatus.OK;
            }
        }
        
        private void DoInsertTable()
        {
            try
            {
                if (!_settings.OutputSettings.OutputFlags.HasFlag(MidaVexOutputFlags.Table))
                {
                    return;
                }
                // true marks command-line use: a table over 2000 cells is confirmed with a Yes/No
                // keyword prompt instead of a window.
                Utility.TableInsertUtilities.InsertTableFromReport(_settings, true);
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }
        }
    }
}
