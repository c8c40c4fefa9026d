/*
 * Turns the extraction report's DataTable into a drawing table and lets the user place it by
 * dragging. InsertTableFromReport checks the data and asks for confirmation above 2000 cells, on
 * the command line or in a message box. It then calls InsertTableWithJig, which builds the filled
 * table inside one transaction. It then drags an empty table of the same size with TableInsertJig.
 * Only when the drag ends with OK is the filled table appended to the current space at the picked
 * point. CreateTableFromDataTable either writes title, header and data rows or links one cell to a
 * data link, then sizes rows and columns.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ElmeRia.Properties;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;
using Exception = System.Exception;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    public class TableInsertUtilities
    {
        internal class DxTableInsertJig
        {
            /// <summary>
            /// Returns the new table's id, or ObjectId.Null when there is no document, the drag is
            /// not accepted, the current space can't be opened, or an exception occurs. The
            /// transaction is committed only on the success path; every other path aborts it.
            /// </summary>
            public static ObjectId InsertTableWithJig(MidaVexDataExtractionManager settings)
            {
                Document dwg = DbUtilities.CurDoc();
                if (dwg == null)
                    return ObjectId.Null;

                Editor ed = dwg.Editor;
                Database db = dwg.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        //1、Create zcTable with data table
                        Table dataTable = CreateTableFromDataTable(tr, db, settings);
                        // Orientation is set before RecomputeTableBlock so the block is built in
                        // the current UCS plane.
                        SetTableNormalAndDirection(db, dataTable);
                        dataTable.RecomputeTableBlock(true);

                        //2、Create a temporary block to jig
                        Table zcTableForJig = new Table();
                        zcTableForJig.TableStyle = dataTable.TableStyle;
                        zcTableForJig.SetSize(dataTable.Rows.Count, dataTable.Columns.Count);
                        zcTableForJig.Height = dataTable.Height;
                        zcTableForJig.Width = dataTable.Width;
                        zcTableForJig.MergeCells(CellRange.Create(zcTableForJig, 0, 0, 0, dataTable.Columns.Count - 1));
                        SetTableNormalAndDirection(db, zcTableForJig);
                        zcTableForJig.GenerateLayout();

                        TableInsertJig jig = new TableInsertJig(zcTableForJig);
                        // Any drag status other than OK, for example a cancel, aborts the
                        // transaction and disposes the filled table, which was never added to the
                        // database.
                        if (ed.Drag(jig).Status == PromptStatus.OK)
                        {
                            dataTable.Position = zcTableForJig.Position;
                            BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                            if (null != btr)
                            {
                                //3、Append zcTable to db
                                ObjectId idTable = btr.AppendEntity(dataTable);
                                tr.AddNewlyCreatedDBObject(dataTable, true);
                                tr.Commit();
                                return idTable;
                            }
                            else
                            {
                                tr.Abort();
                                dataTable.Dispose();
                                return ObjectId.Null;
                            }
                        }
                        else
                        {
                            tr.Abort();
                            dataTable.Dispose();
                            return ObjectId.Null;
                        }
                    }
                    catch (Exception ex)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(ex);
                        tr.Abort();
                        return ObjectId.Null;
                    }
                    finally
                    {
                        // Runs on every exit, including after an exception, so the drag preview is
                        // cleared from the screen.
                        DbUtilities.CurDoc()?.Editor?.UpdateScreen();
                    }
                }
            }
            /// <summary>
            /// Calculate Text Width
            /// </summary>
            /// <param name="text"></param>
            /// <param name="textStyleId"></param>
            /// <param name="textHeight"></param>
            /// <param name="curDb"></param>
            /// <returns></returns>
            private static double CalTextWidth(string text, EvnoTec.ZaldeLix.DatabaseServices.ObjectId textStyleId, double textHeight, Database curDb)
            {
                // Measures text by building a temporary MText that is never added to a drawing.
                // Empty text is measured as "Y", so an empty cell still gets one character's
                // width. If ActualWidth is not positive, the width of the geometric extents is
                // used. If that is not positive either, it estimates 0.7 × height per character:
                // "abc" at height 2.5 gives 3 × 2.5 × 0.7 = 5.25.
                using (MText mText = new MText())
                {
                    try
                    {
                        var db = curDb;
                        mText.SetDatabaseDefaults(db);

                        mText.Contents = string.IsNullOrEmpty(text) ? "Y" : text;
                        mText.TextHeight = textHeight;

                        if (!textStyleId.IsNull)
                            mText.TextStyleId = textStyleId;

                        // Width 0 lets the MText run on one line, so ActualWidth is the length of
                        // the whole string.
                        mText.Width = 0;
                        double textWidth = mText.ActualWidth;

                        if (textWidth <= 0)
                        {
                            var mtextExtents = mText.GeometricExtents;
                            textWidth = mtextExtents.MaxPoint.X - mtextExtents.MinPoint.X;

                            if (textWidth <= 0)
                            {
                                textWidth = text.Length * textHeight * 0.7;
                            }
                        }

                        return textWidth;
                    }
                    catch (Exception ex)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(ex);
                        return text.Length * textHeight * 0.7;
                    }
                }
            }
            /// <summary>
            /// Height is two vertical margins plus the text height and a third of it, times
            /// nRowHeight. With text height 3 and margin 1.5: 1.5 + 1.5 + (3 + 1) × 1 = 7. Row
            /// types other than data, title and header get 1.0.
            /// </summary>
            private static double GetRowHeight(TableStyle style, RowType rt, int nRowHeight = 1)
            {
                double height = 1.0;
                if (rt == RowType.DataRow || rt == RowType.TitleRow || rt == RowType.HeaderRow)
                {
                    double rowTextHeight = style.TextHeight(rt);
                    double margin = style.VerticalCellMargin;
                    height = margin + margin + (rowTextHeight + rowTextHeight / 3.0) * nRowHeight;
                }
                return height;
            }

            /// <summary>
            /// Gives every row the data-row height, then overrides the title and header rows. The
            /// header sits at index 1 when a title is shown and at index 0 when the title is
            /// suppressed. It uses its own transaction; a missing style leaves the heights
            /// unchanged.
            /// </summary>
            private static void SetTableHeight(Table zcTable, Database db)
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        TableStyle style = tr.GetObject(zcTable.TableStyle, OpenMode.ForRead) as TableStyle;
                        if (null != style)
                        {
                            // Applies the data-row height to all rows at once; the title and
                            // header calls below overwrite their single rows.
                            zcTable.SetRowHeight(GetRowHeight(style, RowType.DataRow));

                            int titleRowHeight = 0;
                            if (!style.IsTitleSuppressed)
                            {
                                zcTable.SetRowHeight(titleRowHeight, GetRowHeight(style, RowType.TitleRow));
                                titleRowHeight = 1;
                            }

                            if (!style.IsHeaderSuppressed)
                            {
                                zcTable.SetRowHeight(titleRowHeight, GetRowHeight(style, RowType.HeaderRow));
                            }

                        }
                        tr.Commit();
                        return;
                    }
                    catch (Exception ex)
                    {
                        RibbonUpdataEngine.NetExceptionProcess(ex);
                        tr.Abort();
                        return;
                    }
                }
            }
            /// <summary>
            /// Adjust Table Cell Size
            /// </summary>
            /// <param name="zcTable"></param>
            private static void AdjustTableCellSize(Transaction tr, Database db, Table zcTable)
            {
                // Row heights are set first; the column widths below depend only on each cell's
                // text height and style.
                SetTableHeight(zcTable, db);

                int rows = zcTable.Rows.Count;
                int columns = zcTable.Columns.Count;

                ObjectId style = zcTable.TableStyle;
                var curDb = DbUtilities.CurDb();
                double margin = 0;
                try
                {
                    // If the style can't be opened or read, the margin stays 0 and widths are
                    // based on text alone.
                    margin = (tr.GetObject(style, OpenMode.ForRead) as TableStyle)?.HorizontalCellMargin ?? 0;
                }
                catch { }

                for (int j = 0; j < columns; j++)
                {
                    double maxWidth = 0;
                    // Starts at row 1, so the merged title row, whose text spans every column,
                    // does not widen column 0.
                    for (int i = 1; i < rows; i++)
                    {
                        ObjectId textStyleId = zcTable.TextStyle(i, j);
                        double textHeight = zcTable.GetTextHeight(i, j, 0);
                        double textWidth = CalTextWidth(zcTable.TextString(i, j), textStyleId, textHeight, curDb);
                        maxWidth = textWidth > maxWidth ? textWidth : maxWidth;
                    }

                    // The width is the larger of 30% extra and five horizontal margins of extra.
                    // With maxWidth 10 and margin 1 this is max(13, 15) = 15; with margin 0.06 it
                    // is max(13, 10.3) = 13.
                    zcTable.SetColumnWidth(j, Math.Max(maxWidth * 1.3, maxWidth + 5.0 * margin));
                }
            }
            /// <summary>
            /// Set Table Normal And Direction
            /// </summary>
            /// <param name="db"></param>
            /// <param name="zcTable"></param>
            private static void SetTableNormalAndDirection(Database db, Table zcTable)
            {
                Vector3d Vx;    //x-axis
                Vector3d Vy;    //y-axis

                //get the viewports number
                int iViewportNumber = int.Parse(EvnoTec.ZaldeLix.ApplicationServices.Core.Application.GetSystemVariable("CVPORT").ToString());

                // When TileMode is off and CVPORT is 1, the axes come from the paper-space UCS
                // (Pucsxdir/Pucsydir); otherwise from the current UCS.
                if (!db.TileMode && 1 == iViewportNumber)
                {
                    //in ModelSpace,use PUcs to set
                    Vx = db.Pucsxdir;
                    Vy = db.Pucsydir;
                }
                else
                {
                    //use UCS to set
                    Vx = db.Ucsxdir;
                    Vy = db.Ucsydir;
                }

                zcTable.Direction = Vx;
                // The normal is x × y. For the world axes (1,0,0) and (0,1,0) this gives (0,0,1).
                zcTable.Normal = Vx.CrossProduct(Vy);
            }
            private static Table CreateTableFromDataTable(Transaction tr, Database db, MidaVexDataExtractionManager settings)
            {
                /// To insert a table, first see if 1) “dataLink” style is selected;  2)filename is empty ("empty case")
                ///  if  1) is true, and 2) is not true. Use data link for zcTable
                ///   else if 1) is not true, or 2)is true; we will use column name stored separately,  as is always done now.
                DataTable dataTable = settings.Report.ResultTable;
                // A null table or one without columns throws. InsertTableWithJig catches it and
                // returns ObjectId.Null.
                if (dataTable == null || dataTable.Columns.Count == 0)
                    throw new ArgumentException("null datatable", "settings.Report.ReportTable");
                // one row for the table title, one for the column headers
                int rowNum = dataTable.Rows.Count + 2;
                int colNum = dataTable.Columns.Count;
                ///主标题起始
                int titleIndex = 0;//[titleIndex,HeaderIndex)=titles,[HeaderIndex,DataStartIndex)=headers
                ///列标题起始
                int headerIndex = 1;
                ///数据起始
                int dataStartIndex = 2;

                // An unknown style name yields ObjectId.Null, and the database's current table
                // style is used instead.
                ObjectId zcTableStyleId = GetTableStyle(db, settings.OutputSettings.TableStyleName);
                if (zcTableStyleId.IsNull)
                {
                    zcTableStyleId = db.Tablestyle;
                }
                Table zcTable = new Table();
                zcTable.TableStyle = zcTableStyleId;
                // Support DataLink for table
                ObjectId dataLinkId = ObjectId.Null;
                // The data-link path needs both the option and a non-empty settings file name,
                // because the link's connection string is that file name.
                if (settings.OutputSettings.UseDataLinkForTable && !string.IsNullOrEmpty(settings.Filename))
                {
                    DataLinkManager manager = db.DataLinkManager;
                    ObjectIdCollection datalinkids = manager.GetDataLink();
                    for (int i = 0; i < datalinkids.Count; i++)
                    {
                        if (datalinkids[i].IsValid)
                        {
                            DataLink dl = tr.GetObject(datalinkids[i], OpenMode.ForRead) as DataLink;
                            // An existing link is reused only when its connection string matches
                            // the settings file name exactly, compared case-sensitively.
                            if (null != dl && string.Equals(dl.ConnectionString, settings.Filename))
                            {
                                dataLinkId = datalinkids[i];
                                break;
                            }
                        }
                    }
                    if (dataLinkId == ObjectId.Null)
                    {
                        string dlName = System.IO.Path.GetFileName(settings.Filename);
                        string fp = dlName;
                        int iid = 1;
                        // A new link is named after the file. If the name is taken, a counter is
                        // appended: "a.zext", then "a.zext1", "a.zext2" and so on, until an unused
                        // name is found.
                        while (manager.GetDataLink(fp) != ObjectId.Null)
                        {
                            fp = dlName + iid.ToString();
                            iid = iid += 1;
                        }
                        var newDataLink = new EvnoTec.ZaldeLix.DatabaseServices.DataLink()
                        {
                            Name = fp,
                            DataAdapterId = MidaVexUtils.DxDataLinkAdapterId(),
                            ConnectionString = settings.Filename,
                            ToolTip = "",
                            UpdateOption = (int)EvnoTec.ZaldeLix.DatabaseServices.UpdateOption.SkipFormat,
                            DataLinkOption = DataLinkOption.Anonymous
                        };
                        dataLinkId = manager.AddDataLink(newDataLink);
                        tr.AddNewlyCreatedDBObject(newDataLink, true);
                    }
                    // With a data link the table is only 2 × 1. Row 0 gets the "_DATA" style, cell
                    // (1,0) is bound to the link, and both rows start at height 0.01.
                    zcTable.SetSize(2, 1); ;
                    zcTable.SetCellStyle(0, -1, "_DATA");
                    zcTable.SetDataLink(1, 0, dataLinkId, true);
                    for (int i = 0; i < zcTable.Rows.Count; i++)
                    {
                        zcTable.Rows[i].Height = 0.01;
                    }
                }
                else
                {
                    zcTable.SetSize(rowNum, colNum);
                    zcTable.MergeCells(CellRange.Create(zcTable, titleIndex, 0, titleIndex, colNum - 1));
                    for (int icol = 0; icol < colNum; icol++)
                    {
                        // Header text is the column's Caption, falling back to ColumnName when the
                        // caption is blank.
                        var value = string.IsNullOrWhiteSpace(dataTable.Columns[icol].Caption) ? dataTable.Columns[icol].ColumnName : dataTable.Columns[icol].Caption;
                        zcTable.SetValue(headerIndex, icol, MidaVexUtils.AdaptTableContentStr(value));
                    }
                    for (int irow = 0; irow < dataTable.Rows.Count; irow++)
                    {
                        for (int icol = 0; icol < colNum; icol++)
                        {
                            var cellValue = dataTable.Rows[irow][icol];
                            // Null and DBNull cells become empty strings.
                            var str = (cellValue == null || cellValue == System.DBNull.Value) ? "" : cellValue.ToString();
                            zcTable.SetValue(dataStartIndex + irow, icol, MidaVexUtils.AdaptTableContentStr(str));
                        }
                    }
                }

                // Table Style
                zcTable.MergeCells(CellRange.Create(zcTable, 0, 0, 0, zcTable.Columns.Count - 1));
                zcTable.SetCellStyle(0, -1, settings.OutputSettings.TitleCellStyle);
                // Without a configured title, the title cell keeps whatever text it had.
                if (!string.IsNullOrEmpty(settings.OutputSettings.TableTitle))
                {
                    zcTable.Cells[0, 0].TextString = MidaVexUtils.AdaptTableContentStr(settings.OutputSettings.TableTitle);
                }
                zcTable.SetCellStyle(headerIndex, -1, settings.OutputSettings.HeaderCellStyle);
                // The data style is applied to every row from index 2 on. In the 2-row data-link
                // table no row qualifies.
                for (int i = dataStartIndex; i < zcTable.Rows.Count; i++)
                {
                    zcTable.SetCellStyle(i, -1, settings.OutputSettings.DataCellStyle);
                }
                // Adjust zcTable cell size
                AdjustTableCellSize(tr, db, zcTable);
                zcTable.GenerateLayout();
                return zcTable;
            }
        }
        /// <summary>
        /// Drags a table to an insertion point. Sampler records each new point and Update moves the
        /// table there.
        /// </summary>
        internal class TableInsertJig : EntityJig
        {
            private Point3d _position;
            private const double _tolerance = 0.0001;
            public TableInsertJig(Table table) : base(table)
            {
                // The start position is the origin. A first pick within 0.0001 of the origin is
                // therefore reported as NoChange.
                _position = Point3d.Origin;
            }
            protected override bool Update()
            {
                try
                {
                    if (Entity is Table table)
                    {
                        table.Position = _position;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    RibbonUpdataEngine.NetExceptionProcess(ex);
                    return false;
                }
                return false;
            }
            protected override SamplerStatus Sampler(JigPrompts prompts)
            {
                JigPromptPointOptions options = new JigPromptPointOptions(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_INSERT_POINT);
                options.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted);
                PromptPointResult res = prompts.AcquirePoint(options);
                if (res.Status == PromptStatus.OK)
                {
                    // Points that move no more than 0.0001 from the last one return NoChange, so
                    // the table is not redrawn for them.
                    if (_position.DistanceTo(res.Value) > _tolerance)
                    {
                        _position = res.Value;
                        return SamplerStatus.OK;
                    }
                    else
                        return SamplerStatus.NoChange;
                }
                else if (res.Status == PromptStatus.Cancel)
                {
                    return SamplerStatus.Cancel;
                }
                else
                {
                    // Prompt statuses other than OK and Cancel leave the position as it is.
                    return SamplerStatus.NoChange;
                }
            }
        }

        /// <summary>
        /// DataTable convert to Table and insert into CAD.
        /// </summary>
        public static void InsertTableFromReport(MidaVexDataExtractionManager settings, bool bCmd = false)
        {
            // Returns without a message when there are no settings, no active document, or an
            // empty result table.
            if (settings == null)
                return;

            Document dwg = EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (dwg == null)
                return;

            Editor ed = dwg.Editor;
            Database db = dwg.Database;

            try
            {
                DataTable table = settings.Report.ResultTable;
                if (table == null || table.Rows.Count == 0)
                {
                    return;
                }
                // The limit is on the cell count. For example, 250 rows × 9 columns = 2250
                // triggers the question, while 200 × 10 = 2000 does not.
                if (table.Rows.Count * table.Columns.Count > 2000)
                {
                    bool bInsert = false;
                    if (bCmd)
                    {
                        // cancel still return false, 'no' return true
                        PromptKeywordOptions opt = new PromptKeywordOptions(ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_CMDLINE_EXCEED_2000, "Yes No");
                        opt.Keywords.Default = "Yes";
                        var pr = ed.GetKeywords(opt);
                        // Only an OK status with "Yes" proceeds; "No", cancel or any other status
                        // skips the insertion.
                        bInsert = pr.Status == PromptStatus.OK && string.Equals(pr.StringResult, "Yes");
                    }
                    else
                    {
                        bInsert = ConfirmLargeTableInWindow();
                    }
                    if (!bInsert)
                    {
                        return;
                    }
                }
                DxTableInsertJig.InsertTableWithJig(settings);
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
                return;
            }
        }

        // The window's question stands in a method of its own, so that the command line's path, which never
        // asks it, runs where the WPF assemblies are missing (Mono).
        private static bool ConfirmLargeTableInWindow()
        {
            // True only when the Yes button is chosen.
            return MessageBoxResult.Yes == LocalizedMessageBox.Show(EvnoTec.ZaldeLix.ApplicationServices.Core.Application.MainWindow.Handle, ElmeRiaRes.IDS_ZALDELIX_CHOOSEOUTPUT_PROMPT_EXCEED_2000, ElmeRiaRes.IDS_ZALDELIX_APP_NAME, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Get a TableStyle based on zctable style's name
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tableStyleName"></param>
        /// <returns></returns>
        public static ObjectId GetTableStyle(Database db, string tableStyleName)
        {
            // Returns ObjectId.Null when the style dictionary can't be opened or an exception
            // occurs.
            ObjectId styleId = ObjectId.Null;

            using (var tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    var stylesDic = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (null != stylesDic)
                    {
                        styleId = stylesDic.GetAt(tableStyleName);
                    }
                    tr.Commit();
                    return styleId;
                }
                catch (Exception ex)
                {
                    RibbonUpdataEngine.NetExceptionProcess(ex);
                    tr.Abort();
                    return styleId;
                }
            }
        }
    }
}
