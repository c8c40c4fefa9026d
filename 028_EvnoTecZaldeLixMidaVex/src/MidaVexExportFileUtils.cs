/*
 * Writes a DataTable or DataSet to disk as an xlsx workbook or as comma- or tab-delimited text.
 * Both table overloads copy the table into a new DataSet and pass it to SaveDataSetToFile, which
 * checks its arguments, deletes any existing file, creates the folder and then switches on
 * FileType. The xlsx path writes one worksheet per table with every cell as inline text. The
 * delimited paths write only the first table and quote fields as needed. With FileType.none the
 * old file is still deleted and the folder created, but nothing is written.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using EvnoTec.ZaldeLix.Windows.Data;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexExportFileUtils
    {
        public enum FileType
        {
            none,
            xlsx,
            csv,
            txt
            
        }

        public static void SaveDataTableToFile(string filename, DataTable dataTable, FileType outputType)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("Null or empty string not allowed", "filename");
            }

            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            DataSet dataSet = new DataSet();
            // A DataTable can belong to only one DataSet, and Tables.Add throws for a table that
            // already has one, so a copy is added and the caller's table is left untouched.
            dataSet.Tables.Add(dataTable.Copy());
            SaveDataSetToFile(filename, dataSet, outputType,false);
        }
        public static void SaveDataTableToFile(string filename, DataTable dataTable, FileType outputType,bool useColumnNameAsHeader)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("Null or empty string not allowed", "filename");
            }

            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(dataTable.Copy());
            SaveDataSetToFile(filename, dataSet, outputType, useColumnNameAsHeader);
        }

        /// <summary>
        /// Requires a non-empty filename and a DataSet with at least one table; these argument
        /// errors throw before anything on disk changes.
        /// </summary>
        public static void SaveDataSetToFile(string filename, DataSet dataSet, FileType outputType, bool useColumnNameAsHeader)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("Null or empty string not allowed", "filename");
            }

            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }

            if (dataSet.Tables.Count == 0)
            {
                throw new ArgumentException("No tables present in dataset", "dataSet");
            }
            // The old file is removed before the folder is created or data is written, so a write
            // that fails later leaves no old file behind.
            DeleteDataFile(filename);

            // create needed folders
            string directory = Path.GetDirectoryName(filename);
            // A bare name such as "out.csv" has an empty directory part, so no folder is made and
            // the path resolves against the current directory.
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            switch (outputType)
            {
                case FileType.none:
                    break;
                case FileType.xlsx:
                    SaveDataSetToXlsxFile(filename, dataSet, useColumnNameAsHeader);
                    break;
                case FileType.csv:
                    SaveDataTableToTxtFile(filename, dataSet.Tables[0], ",", useColumnNameAsHeader);
                    break;
                case FileType.txt:
                    SaveDataTableToTxtFile(filename, dataSet.Tables[0], "\t", useColumnNameAsHeader);
                    break;
            }
        }

        /// <summary>
        /// Throws IOException when an existing file cannot be removed; a missing file is not an
        /// error.
        /// </summary>
        private static void DeleteDataFile(string filename)
        {
            var file = new FileInfo(filename);
            // Delete if the file exist
            if (file.Exists)
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                    throw new IOException("Unable to write to file: " + filename);
                }
                catch(Exception ex)
                {
                    // Other failures, such as missing permission, are passed to
                    // RibbonUpdataEngine.NetExceptionProcess rather than thrown here; if that call
                    // returns, the re-check below decides.
                    EvnoTec.ZaldeLix.Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
                }


                // Check if the file is delected
                file = new FileInfo(filename);
                // A fresh FileInfo is needed because FileInfo caches Exists; if the file is still
                // there, deletion failed and this throws.
                if (file.Exists)
                {
                    throw new IOException("Unable to write to file: " + filename);
                }
            }
        }

        /// <summary>
        /// tableId starts at 1 and both numbers the sheets and names untitled tables, so a second
        /// table with no name becomes "Sheet2".
        /// </summary>
        private static void SaveDataSetToXlsxFile(string filename, DataSet dataSet, bool useColumnNameAsHeader)
        {
            // Create a spreadsheet document
            using (SpreadsheetDocument mySpreadsheet = SpreadsheetDocument.Create(filename, SpreadsheetDocumentType.Workbook))
            {
                // Add a WorkbookPart to the document.
                WorkbookPart workbookpart = mySpreadsheet.AddWorkbookPart();
                workbookpart.Workbook = new Workbook();


                uint tableId = 1;
                foreach (DataTable dataTable in dataSet.Tables)
                {
                    // Add a WorksheetPart to the WorkbookPart.
                    var sheetPart = workbookpart.AddNewPart<WorksheetPart>();
                    sheetPart.Worksheet = new Worksheet(new SheetData());

                    // Add Sheets to the Workbook.
                    string sheetName = string.IsNullOrEmpty(dataTable.TableName) ? string.Format("Sheet{0}", tableId) : dataTable.TableName;
                    // Removes characters Excel rejects and cuts the name to 31 characters before
                    // it is stored.
                    sheetName = SanitizeSheetName(sheetName);

                    Sheets sheets = mySpreadsheet.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                    if (sheets == null)
                    {
                        sheets = new Sheets();
                        mySpreadsheet.WorkbookPart.Workbook.Append(sheets);
                    }

                    // Id ties the sheet to its worksheet part through the relationship id, and
                    // SheetId must be unique, which the increasing counter gives.
                    Sheet sheet = new Sheet()
                    {
                        Id = mySpreadsheet.WorkbookPart.GetIdOfPart(sheetPart),
                        SheetId = (UInt32Value)tableId,
                        Name = sheetName
                    };
                    sheets.Append(sheet);


                    WriteWorksheet(sheetPart.Worksheet, dataTable, useColumnNameAsHeader);
                    tableId++;

                }
                
                workbookpart.Workbook.Save();
            }
        }

        /// <summary>
        /// Overwrites the file in UTF-8 with a byte order mark; the header uses column Captions,
        /// which default to the column names.
        /// </summary>
        private static void SaveDataTableToTxtFile(string filename, DataTable dataTable, string delimiter, bool useColumnNameAsHeader)
        {
            using (StreamWriter sw = new StreamWriter(filename, false, new UTF8Encoding(true)))
            {
                if (useColumnNameAsHeader)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(delimiter);
                        }
                        sb.Append(EscapeDelimitedField(dataTable.Columns[i].Caption, delimiter));
                    }
                    sw.WriteLine(sb.ToString());
                }
                foreach (DataRow row in dataTable.Rows)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int col = 0; col < dataTable.Columns.Count; col++)
                    {
                        if (col > 0)
                        {
                            sb.Append(delimiter);
                        }
                        // Null database values arrive as DBNull, whose ToString is empty, so they
                        // are written as empty fields.
                        object item = row[col] ?? string.Empty;
                        string field = item.ToString();

                        sb.Append(EscapeDelimitedField(field, delimiter));
                    }

                    sw.WriteLine(sb.ToString());
                }

            }
        }






        /// <summary>
        /// Quotes a field only if it contains the delimiter, a double quote, CR or LF, and doubles
        /// the inner quotes; with a comma delimiter, say "hi", ok becomes "say ""hi"", ok". Null or
        /// empty input yields an empty field.
        /// </summary>
        private static string EscapeDelimitedField(string field, string delimiter)
        {
            if (string.IsNullOrEmpty(field))
            {
                return "";
            }

            // Escape fields that contain control characters
            var hasComma = field.Contains(delimiter) || field.Contains('"') || field.Contains('\n') || field.Contains('\r');

            if (hasComma == false)
            {
                return field;
            }


            var escapedfield = field.Replace("\"", "\"\"");

            return "\"" + escapedfield + "\"";
        }

        /// <summary>
        /// Drops the characters [ ] * ? / and backslash, trims, and keeps at most 31 characters;
        /// for example "[Q1] Sales/Costs" becomes "Q1 SalesCosts". Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string SanitizeSheetName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var invalidChars = new[] { '[', ']', '*', '?', '/', '\\' };
                name = new string(name.Where(c => !invalidChars.Contains(c)).ToArray());
                name = name.Trim();
                name = name.Substring(0, Math.Min(31, name.Length));
            }

            return name;
        }

        /// <summary>
        /// Appends an optional header row and one row per DataRow to the worksheet's SheetData,
        /// writing at most 255 columns; further columns are left out of xlsx output but not out of
        /// delimited output.
        /// </summary>
        private static void WriteWorksheet(Worksheet worksheet, DataTable table, bool useColumnNameAsHeader)
        {
            SheetData sheetData = worksheet.GetFirstChild<SheetData>();
            int colCount = table.Columns.Count > 255 ? 255 : table.Columns.Count;
            if (useColumnNameAsHeader)
            {
                Row row = new Row() { RowIndex = 1 };

                for (int col = 0; col < colCount; col++)
                {

                    var cell = CreateCell(table.Columns[col].Caption);
                    row.Append(cell);
                }

                sheetData.Append(row);
            }

            

            for (int r = 0; r < table.Rows.Count; r++)
            {
                // The header takes row 1, so DataRow r lands at r + 2 with a header and at r + 1
                // without; the first data row (r = 0) is row 2 or row 1.
                Row row = new Row() { RowIndex = (UInt32)(r + (useColumnNameAsHeader ? 2 : 1)) }; // See how we come up with the row index?

                for (int col = 0; col < colCount; col++)
                {


                    object item = table.Rows[r][col] ?? string.Empty;
                    string field = item.ToString() ;

                    var cell = CreateCell(field);
                    row.Append(cell);
                }

                sheetData.Append(row);
            }
        }

        /// <summary>
        /// Inline strings keep the text inside the cell, so no shared string table part is needed;
        /// numbers and dates are written as text too. Preserve keeps leading and trailing spaces.
        /// </summary>
        private static Cell CreateCell(string value)
        {
            Cell cell = new Cell
            {
                DataType = CellValues.InlineString
            };

            InlineString inlineString = new InlineString();
            Text t = new Text(value)
            {
                Space = SpaceProcessingModeValues.Preserve
            };

            inlineString.Append(t);
            cell.Append(inlineString);
            return cell;
        }
    }



}
