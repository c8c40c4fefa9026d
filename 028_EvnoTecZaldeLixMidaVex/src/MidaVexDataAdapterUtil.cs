/*
 * Resolves the extraction settings file behind a data link and uses it to fill a linked table.
 * GetZextFilePath turns the link's connection string into a file path, and GetRelatedFilePaths,
 * IsValid and Update all start from that path. Update loads settings and results through
 * LoadDxExtractionSettings, resizes the table content to a header row plus one row per result row,
 * and writes every cell. Exceptions go to RibbonUpdataEngine.NetExceptionProcess and become a
 * null, a fallback path or an error status rather than being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Windows.Data;

using EvnoTec.ZaldeLix.MidaVex;

using ErrorStatus = EvnoTec.ZaldeLix.Runtime.ErrorStatus;

namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexDataAdapterUtil
    {
        /// <summary>
        /// Tries three locations in order: the connection string as an existing rooted path, the
        /// string combined with the drawing's folder, and the host's file search by bare file name.
        /// For example, "data\r.zext" on a drawing in "C:\p" gives "C:\p\data\r.zext" if that file
        /// exists. When nothing is found, when the link has no database, or after an exception, the
        /// connection string comes back unchanged, so the result may name a file that does not
        /// exist.
        /// </summary>
        public static string GetZextFilePath(DataLink dataLink)
        {
            if(null == dataLink)
            {
                return null;
            }
            try
            {
                string sZextFilePath = dataLink.ConnectionString;
                string sJustFileName = Path.GetFileName(sZextFilePath);
                if (Path.IsPathRooted(sZextFilePath) && File.Exists(sZextFilePath))
                {
                    return sZextFilePath;
                }
                Database database = dataLink.Database;
                if (null == database)
                {
                    return sZextFilePath;
                }
                String currentDir = Path.GetDirectoryName(database.Filename);
                string sFoundPath = Path.Combine(currentDir, sZextFilePath);
                if (File.Exists(sFoundPath))
                {
                    return Path.GetFullPath(sFoundPath);
                }
                // Only the file name is searched here, so any folders given in the connection
                // string are dropped.
                sFoundPath = HostApplicationServices.Current.FindFile(sJustFileName, database, FindFileHint.Default);
                if (File.Exists(sFoundPath))
                {
                    return Path.GetFullPath(sFoundPath);
                }
                return sZextFilePath;
            }
            catch (Exception ex)
            {
				RibbonUpdataEngine.NetExceptionProcess(ex);
            }
            return dataLink.ConnectionString;
        }

        /// <summary>
        /// Returns null for a null link, a missing settings file or any exception. Otherwise it
        /// resolves the drawing list stored in the settings against the settings file's folder and
        /// leaves out entries that resolve to an empty name.
        /// </summary>
        public static List<string> GetRelatedFilePaths(DataLink dataLink)
        {
            if(null == dataLink)
            {
                return null;
            }
            try
            {
                string sZextFilePath = GetZextFilePath(dataLink);
                if (!File.Exists(sZextFilePath))
                {
                    return null;
                }
                List<string> drawingList = new List<string>();
                string currentFolder = Path.GetDirectoryName(sZextFilePath);
                MidaVexDataExtractionManager em = MidaVexDataExtractionManager.FromFile(sZextFilePath);
                MidaVexDrawingInfoCollection  selectDrawingInfos = em.DrawingDataExtractor.Settings.DrawingList;
                IEnumerable<MidaVexFileInfo> fileInfos = selectDrawingInfos.GetAllFiles(currentFolder);
                foreach (MidaVexFileInfo info in fileInfos)
                {
                    string fullName = info.Resolve(currentFolder);
                    if (!string.IsNullOrEmpty(fullName))
                    {
                        drawingList.Add(fullName);
                    }
                }
                return drawingList;
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }
            return null;
        }

        public static bool IsValid(DataLink datalink)
        {
            if (null == datalink)
            {
                return false;
            }
             // A path is returned even when resolution finds nothing, so validity rests only on
             // whether that file exists.
             return File.Exists(MidaVexDataAdapterUtil.GetZextFilePath(datalink));
        }

        /// <summary>
        /// Returns null when extraction fails or no report table can be built; otherwise returns
        /// the loaded manager, whose Report is where Update reads ResultTable from.
        /// </summary>
        public static MidaVexDataExtractionManager LoadDxExtractionSettings(string zextFilePath)
        {
            // The working settings are reused only when they point at the same file and already
            // hold a result table, so extraction is not repeated for them.
            if (null != MidaVexDataExtractionManager.WorkingExtractionSettings
                && (MidaVexUtils.AreFilesSame(MidaVexDataExtractionManager.WorkingExtractionSettings.Filename, zextFilePath)
                    && null != MidaVexDataExtractionManager.WorkingExtractionSettings.Report.ResultTable))
            {
                return MidaVexDataExtractionManager.WorkingExtractionSettings;
            }
            MidaVexDataExtractionManager dxExtractionSettings = MidaVexDataExtractionManager.FromFile(zextFilePath);
            string currentDir = Path.GetDirectoryName(zextFilePath);
            // When no objects are selected in the settings, the untracked files in the settings
            // file's folder are added to the drawing list before extraction.
            if (!dxExtractionSettings.DrawingDataExtractor.Settings.SelectedObjects.Any())
            {
                dxExtractionSettings.DrawingDataExtractor.Settings.DrawingList.AddUntrackFilesInFolders(currentDir);
            }
            if (!dxExtractionSettings.DrawingDataExtractor.ExtractPropertyData(currentDir))
            {
                return null;
            }
            DataTable resultTable = dxExtractionSettings.Report.Create(dxExtractionSettings.DrawingDataExtractor.ExtractedData, dxExtractionSettings.DrawingDataExtractor.Settings.SelectedTypesAndProperties);
            if (null == resultTable)
            {
                return null;
            }
            return dxExtractionSettings;
        }

        public static ErrorStatus Update(DataLink dataLink, LinkedData data)
        {
            try
            {
                string sZextFilePath = GetZextFilePath(dataLink);

                //Judge whether the datalink is valid? For example the data-link is associated with a zext file, but the file is not existed?
                if (!File.Exists(sZextFilePath))
                {
                    // Status 655 is returned when the resolved settings file does not exist.
                    return (ErrorStatus)655;
                }
                TableContent tableContent = data as TableContent;
                if (null == tableContent)
                {
                    return ErrorStatus.InvalidInput;
                }
                MidaVexDataExtractionManager dxExtractionSettings = LoadDxExtractionSettings(sZextFilePath);
                DataTable resultTable = dxExtractionSettings?.Report.ResultTable;
                if (null == resultTable)
                {
                    // Status 660 covers both a load that returned null and a load with no result
                    // table.
                    return (ErrorStatus)660;
                }
                // One extra row holds the column headers, so 3 result rows and 4 columns make a 4
                // by 4 table.
                int rowCount = resultTable.Rows.Count + 1;
                int columnCount = resultTable.Columns.Count;
                int tableContentRowCount = tableContent.NumberOfRows;
                int tableContentColumnCount = tableContent.NumberOfColumns;
                if (tableContentRowCount < rowCount)
                {
                    tableContent.AppendRow(rowCount - tableContentRowCount);
                }
                else if (tableContentRowCount > rowCount)
                {
                    // Surplus rows are deleted starting at index rowCount, which keeps the header
                    // and data rows; surplus columns are trimmed the same way below.
                    tableContent.DeleteRow(rowCount, tableContentRowCount - rowCount);
                }
                if (tableContentColumnCount < columnCount)
                {
                    tableContent.AppendColumn(columnCount - tableContentColumnCount);
                }
                else if (tableContentColumnCount > columnCount)
                {
                    tableContent.DeleteColumn(columnCount, tableContentColumnCount - columnCount);
                }

                for (int column = 0; column < columnCount; ++column)
                {
                    // A non-empty caption is preferred over the column name for the header text.
                    string sColumnName = !string.IsNullOrEmpty(resultTable.Columns[column].Caption)
                        ? resultTable.Columns[column].Caption : resultTable.Columns[column].ColumnName;
                    tableContent.SetValue(0, column, MidaVexUtils.AdaptTableContentStr(sColumnName));
                }

                for (int row = 0; row < resultTable.Rows.Count; row++)
                {
                    for (int column = 0; column < columnCount; ++column)
                    {
                        object oResult = resultTable.Rows[row][column];
                        // Null and DBNull cells become empty strings before being adapted for the
                        // table.
                        String value = (null == oResult || oResult == System.DBNull.Value) ? "" : oResult.ToString();
                        tableContent.SetValue(row + 1, column, MidaVexUtils.AdaptTableContentStr(value));
                    }
                }
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                // Any exception, including one from resizing or writing cells, is reported as
                // invalid input after NetExceptionProcess has handled it.
                return ErrorStatus.InvalidInput;
            }
            return ErrorStatus.OK;
        }
    }
}
