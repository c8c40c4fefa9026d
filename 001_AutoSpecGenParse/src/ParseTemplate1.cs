/*
 * Builds plain-text spec files under temp/autospec from the worksheets reached through
 * ParseExcelCells.rg: one file lists the sheet names, and five category files (pipe, fittings,
 * flan, valve, boltnut) are each built by the same procedure with a different Settings key and
 * output name. For every sheet and every item label listed in Settings.matchcol for the category,
 * the label's cell is located, the rows it spans are scanned from the column just right of it, and
 * successive cells are matched against the regex rule lines in Settings.cellReg, with captured
 * groups named from Settings.specUserFields. Each fully matched rule line becomes an
 * "item::<name>,field::value" record under a "spec:<sheet>" header. The methods share
 * ParseExcelCells.dnBeginColumn as the scan's start column, and they need ParseExcelCells.rg and
 * ParseExcelCells.AllContents loaded first, with AllContents in the same order as the worksheets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace AutoSpecGenParse
{
    /// <summary>
    /// Static-only class: every method reads shared state in ParseExcelCells and Settings and
    /// writes one file under outputpath, so it holds no per-call data besides local lists.
    /// </summary>
    class ParseTemplate1
    {

        /// <summary>
        /// Resolved once from the executable's folder: three levels up, then temp\autospec. For
        /// example, a start-up path of C:\a\b\c\bin resolves to C:\a\temp\autospec. The folder must
        /// already exist, because File.WriteAllLines does not create directories and throws when
        /// the folder is missing.
        /// </summary>
        static string outputpath = Path.GetFullPath(Path.Combine(Application.StartupPath, "..", "..", "..", "temp", "autospec"));
        /// <summary>
        /// Writes every worksheet name to specs.txt, one per line and in sheet order; with zero
        /// sheets the file is created empty. No encoding is passed, so File.WriteAllLines uses its
        /// UTF-8 default rather than the GB2312 used by the category files.
        /// </summary>
        public static void OutPutSpecstxt()
        {
            List<string> result = new List<string>();
            for(int i=0;i<ParseExcelCells.rg.Worksheets.Count;i++)
                result.Add(ParseExcelCells.rg.Worksheets[i].Name);
            File.WriteAllLines(Path.Combine(outputpath, "specs.txt"), result.ToArray());
        }



        /// <summary>
        /// Builds pipe.txt. Each worksheet gets a "spec:&lt;sheet&gt;" header line even if nothing
        /// below it matches, followed by one record for each rule line that matched a run of cells
        /// beside a configured pipe item label. Results build up in memory and the file is written
        /// once after all sheets, so an exception on any sheet leaves pipe.txt unwritten.
        /// </summary>
        public static void OutPutPipeSpectxt()
        {
            Utils.logger.AddLog("Pipe Begin");
            // beginRow is the row cursor of the block being scanned and endRow is its exclusive
            // end; both are set again for each item from the label cell.
            int beginRow = 0;
            int endRow = 0;
            List<string> result = new List<string>();
            for (int k = 0; k < ParseExcelCells.rg.Worksheets.Count; k++)
            {
                Utils.logger.AddLog("CurSheet:" + ParseExcelCells.rg.Worksheets[k].Name);
                result.Add("spec:" + ParseExcelCells.rg.Worksheets[k].Name);
                // Current cell as (row, column); every cell read in the scan goes through this
                // pair.
                KeyValuePair<int, int> curpos = new KeyValuePair<int, int>();
                for (int p = 0; p < Settings.matchcol["pipe"].Count; p++)
                {
                    var item = Settings.matchcol["pipe"][p];
                    // Spaces are removed from the label before translation. An empty translation
                    // skips the item silently, while an item with no pipe rules is logged with its
                    // name before being skipped.
                    var item_en = ParseExcelCells.transItemCnToEn(item.Replace(" ", ""));
                    if (item_en == "")
                    {
                        continue;
                    }
                    if (!Settings.cellReg["pipe"].ContainsKey(item_en))
                    {
                        Utils.logger.AddLog(item_en + "未提供规则");
                        continue;
                    }
                    // The label is looked up in the k-th AllContents entry while cells are read
                    // from Worksheets[k], so both collections must keep the same order. A Key of
                    // -1 means the label is not on this sheet.
                    var firstpos = ParseExcelCells.getCellFormSheet(item, ParseExcelCells.AllContents.ElementAt(k).Key);
                    if (firstpos.Key == -1)
                        continue;
                    //获取规则省下来
                    List<List<string>> allRegs = new List<List<string>>();
                    List<List<string>> allfields = new List<List<string>>();
                    int totalRegLen = Settings.cellReg["pipe"][item_en].Count;
                    int totalFieldLine = Settings.specUserFields[item_en].Count;
                    if(totalRegLen==0||totalFieldLine==0)
                        continue;
                    Dictionary<int, List<int>> dicspacesLength = new Dictionary<int, List<int>>();
                    for (int i = 0; i < Settings.cellReg["pipe"][item_en][0].Count; i++)
                    {
                        List<string> Reglines = new List<string>();
                        List<string> userFields = new List<string>();
                        List<int> spacesLength = new List<int>();
                        dicspacesLength.Add(i, spacesLength);
                        for (int j = 0; j < Settings.cellReg["pipe"][item_en].Count; j++)
                        {
                            string strReg = Settings.cellReg["pipe"][item_en][j][i];
                            Reglines.Add(strReg);
                            string temp = strReg.Replace("(.+)", "");
                            int curspacesCount = (strReg.Length - temp.Length) / 4;
                            if (i == 0)
                                spacesLength.Add(curspacesCount);
                            else
                                spacesLength.Add(curspacesCount + dicspacesLength[i - 1][j]);
                            for (int q = 0; q < curspacesCount; q++)
                            {
                                if (i == 0)
                                    userFields.Add(Settings.specUserFields[item_en][j][q]);
                                else
                                    userFields.Add(Settings.specUserFields[item_en][j][q + dicspacesLength[i - 1][j]]);
                            }

                        }
                        allRegs.Add(Reglines.Distinct().ToList());
                        allfields.Add(userFields.Distinct().ToList());
                    }

                    // The label cell bounds the block: data starts in the first column past the
                    // label's merged width, and rows run from the label's row through the rows it
                    // spans. Example: a label at row 4, column 1 with colspan 2 and rowspan 3
                    // gives dnBeginColumn 3, beginRow 4 and endRow 7, so rows 4 to 6 are scanned.
                    beginRow = firstpos.Key;
                    // dnBeginColumn is a shared static that each item overwrites; every reset in
                    // the scan below returns to this column.
                    ParseExcelCells.dnBeginColumn = firstpos.Value + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetColspan();
                    endRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetRowspan();
                    curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    // Each pass handles one record row. beginRow grows only by the row span read
                    // at the end of the pass, so the loop stops once it reaches or passes endRow.
                    while (beginRow < endRow)
                    {
                        List<string> curfields = new List<string>();
                        // The record text is built up piece by piece. curfields holds the field
                        // names already used, and its count is the index of the next name to take.
                        string onewrite = "item::" + item_en + ",";
                        bool isFieldsuccess = true;
                        // Rule lines are tried in order, and each is a list of regexes applied to
                        // successive cells. A failed line is dropped and the next line restarts at
                        // dnBeginColumn on the current row. The remaining lines also run after a
                        // successful one, so one row can yield more than one record.
                        for (int i = 0; i < Settings.cellReg["pipe"][item_en].Count; i++)
                        {
                            for (int j = 0; j < Settings.cellReg["pipe"][item_en][i].Count; j++)
                            {
                                // An empty cell reads as an empty string, and CR LF pairs are
                                // removed so multi-line cell text is matched as a single line.
                                string strcellvalue = ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data==null?"":ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data.ToString();
                                strcellvalue = strcellvalue.Replace("\r\n", "");
                                Utils.logger.AddLog(ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Address);
                                // Unanchored match with the pattern text exactly as configured; a
                                // pattern that is not a valid regex throws ArgumentException here
                                // and stops the method before pipe.txt is written.
                                Match match = Regex.Match(strcellvalue, Settings.cellReg["pipe"][item_en][i][j]);
                                // With at most group 0 there is no captured value to record, so
                                // the current rule line is abandoned: the column, the record text
                                // and the field cursor are reset, and the j loop is left for the
                                // next rule line.
                                if (match.Groups.Count == 0 || match.Groups.Count == 1)
                                {
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["pipe"][item_en][i][j] + "   failed:No Match");
                                    curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                    onewrite = "item::" + item_en + ",";
                                    curfields.Clear();
                                    break;
                                }
                                else
                                {
                                    // Captures start at group 1. Each capture takes the next field
                                    // name from the row of specUserFields with the same index i as
                                    // the rule line, so names are used in order across all cells
                                    // of the line. Example: patterns capturing 2 and then 1
                                    // groups, with names [a, b, c], build
                                    // "item::X,a::v1,b::v2,c::v3,".
                                    for (int kp = 1; kp < match.Groups.Count; kp++)
                                    {
                                        // More captures than field names invalidates the whole
                                        // rule line instead of cutting it short. Fewer captures is
                                        // accepted, and the later names simply go unused.
                                        if (curfields.Count >= Settings.specUserFields[item_en][i].Count)
                                        {
                                            Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["pipe"][item_en][i][j] + "   failed:Not Enough Fields");
                                            isFieldsuccess = false;
                                            break;
                                        }
                                        onewrite = onewrite + Settings.specUserFields[item_en][i][curfields.Count] + "::" + match.Groups[kp].Value + ",";
                                        curfields.Add(Settings.specUserFields[item_en][i][curfields.Count]);
                                    }
                                    if (!isFieldsuccess)
                                    {
                                        // The flag is cleared so the next rule line starts valid;
                                        // the rest of the reset matches the no-match branch.
                                        isFieldsuccess = true;
                                        onewrite = "item::" + item_en + ",";
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        curfields.Clear();
                                        break;
                                    }
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["pipe"][item_en][i][j] + "   succeed");
                                    // While patterns remain in the line, curpos moves to the cell
                                    // that getNextRowVisibleCell returns for the current position.
                                    // The row it reaches is kept by the later resets, which
                                    // restore only the column.
                                    if (j < Settings.cellReg["pipe"][item_en][i].Count - 1)
                                    {
                                        curpos = ParseExcelCells.getNextRowVisibleCell(ParseExcelCells.rg.Worksheets[k], curpos.Key, curpos.Value);
                                    }
                                    else
                                    {
                                        // The last pattern of the line has matched, so the column
                                        // goes back to dnBeginColumn for any following rule line
                                        // and the finished record is stored.
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        if (onewrite != "")
                                        {
                                            // Lone CR or LF characters that survived the earlier
                                            // CR LF removal, for example inside captured values,
                                            // are stripped so each record stays on one output
                                            // line.
                                            onewrite = onewrite.Replace("\n", "");
                                            onewrite = onewrite.Replace("\r", "");
                                            // Drops the trailing comma: "item::X,a::1," becomes
                                            // "item::X,a::1". The group check guarantees at least
                                            // one "name::value," pair has been added by this
                                            // point.
                                            onewrite = onewrite.Substring(0, onewrite.Length - 1);
                                            result.Add(onewrite);
                                            onewrite = "item::" + item_en + ",";
                                            curfields.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        // The advance uses the row span of the cell at curpos, which sits on
                        // dnBeginColumn of the row curpos ended on, not always the label's row.
                        // Example: a data cell whose GetRowspan is 2 moves beginRow down two rows.
                        beginRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].GetRowspan();
                        // The next pass starts on the new row at the first data column.
                        curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    }
                }

            }
            // Written once per call with GB2312 encoding, replacing any earlier pipe.txt.
            File.WriteAllLines(Path.Combine(outputpath, "pipe.txt"), result.ToArray(), Encoding.GetEncoding("gb2312"));
        }



        /// <summary>
        /// Runs the same procedure as OutPutPipeSpectxt, driven by the "fittings" keys of
        /// Settings.matchcol and Settings.cellReg, and writes fittings.txt. Field names still come
        /// from Settings.specUserFields keyed only by the translated item name, so an item name
        /// shared by two categories also shares its field lists.
        /// </summary>
        public static void OutPutFittingsSpectxt()
        {
            Utils.logger.AddLog("Fittings Begin");
            int beginRow = 0;
            int endRow = 0;
            List<string> result = new List<string>();
            for (int k = 0; k < ParseExcelCells.rg.Worksheets.Count; k++)
            {
                Utils.logger.AddLog("CurSheet:" + ParseExcelCells.rg.Worksheets[k].Name);
                // The header is added before any item is checked, so a sheet with no matching
                // fittings leaves a bare "spec:" line followed directly by the next sheet's
                // header.
                result.Add("spec:" + ParseExcelCells.rg.Worksheets[k].Name);
                KeyValuePair<int, int> curpos = new KeyValuePair<int, int>();
                for (int p = 0; p < Settings.matchcol["fittings"].Count; p++)
                {
                    var item = Settings.matchcol["fittings"][p];
                    var item_en = ParseExcelCells.transItemCnToEn(item.Replace(" ", ""));
                    if (item_en == "")
                    {
                        continue;
                    }
                    // Items that translate but have no fittings rules are logged by name and
                    // skipped; items whose label is absent from the sheet are skipped without any
                    // log entry.
                    if (!Settings.cellReg["fittings"].ContainsKey(item_en))
                    {
                        Utils.logger.AddLog(item_en + "未提供规则");
                        continue;
                    }
                    // Sheet position k has to match in both AllContents.ElementAt(k) and
                    // Worksheets[k].
                    var firstpos = ParseExcelCells.getCellFormSheet(item, ParseExcelCells.AllContents.ElementAt(k).Key);
                    if (firstpos.Key == -1)
                        continue;
                    //获取规则省下来
                    List<List<string>> allRegs = new List<List<string>>();
                    List<List<string>> allfields = new List<List<string>>();
                    int totalRegLen = Settings.cellReg["fittings"][item_en].Count;
                    int totalFieldLine = Settings.specUserFields[item_en].Count;
                    // Skipping here protects the [0] lookup below from an empty rule list.
                    if(totalRegLen==0||totalFieldLine==0)
                        continue;
                    Dictionary<int, List<int>> dicspacesLength = new Dictionary<int, List<int>>();
                    for (int i = 0; i < Settings.cellReg["fittings"][item_en][0].Count; i++)
                    {
                        List<string> Reglines = new List<string>();
                        List<string> userFields = new List<string>();
                        List<int> spacesLength = new List<int>();
                        dicspacesLength.Add(i, spacesLength);
                        for (int j = 0; j < Settings.cellReg["fittings"][item_en].Count; j++)
                        {
                            string strReg = Settings.cellReg["fittings"][item_en][j][i];
                            Reglines.Add(strReg);
                            string temp = strReg.Replace("(.+)", "");
                            int curspacesCount = (strReg.Length - temp.Length) / 4;
                            if (i == 0)
                                spacesLength.Add(curspacesCount);
                            else
                                spacesLength.Add(curspacesCount + dicspacesLength[i - 1][j]);
                            for (int q = 0; q < curspacesCount; q++)
                            {
                                if (i == 0)
                                    userFields.Add(Settings.specUserFields[item_en][j][q]);
                                else
                                    userFields.Add(Settings.specUserFields[item_en][j][q + dicspacesLength[i - 1][j]]);
                            }

                        }
                        allRegs.Add(Reglines.Distinct().ToList());
                        allfields.Add(userFields.Distinct().ToList());
                    }

                    beginRow = firstpos.Key;
                    // Set again for each item, so the scan of one item never uses the start column
                    // of the previous one.
                    ParseExcelCells.dnBeginColumn = firstpos.Value + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetColspan();
                    endRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetRowspan();
                    curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    // Worked case: a label at row 10 with row span 1 gives endRow 11, so exactly
                    // one pass runs and only the rule lines tried from row 10 can emit records.
                    while (beginRow < endRow)
                    {
                        List<string> curfields = new List<string>();
                        string onewrite = "item::" + item_en + ",";
                        bool isFieldsuccess = true;
                        for (int i = 0; i < Settings.cellReg["fittings"][item_en].Count; i++)
                        {
                            for (int j = 0; j < Settings.cellReg["fittings"][item_en][i].Count; j++)
                            {
                                // A cell whose Data is null is matched as an empty string, so it
                                // yields captures only if the pattern can match empty text with a
                                // group.
                                string strcellvalue = ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data==null?"":ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data.ToString();
                                strcellvalue = strcellvalue.Replace("\r\n", "");
                                Utils.logger.AddLog(ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Address);
                                Match match = Regex.Match(strcellvalue, Settings.cellReg["fittings"][item_en][i][j]);
                                // No usable capture: the partial record and the field cursor are
                                // discarded, so nothing from this rule line carries into the next
                                // one.
                                if (match.Groups.Count == 0 || match.Groups.Count == 1)
                                {
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["fittings"][item_en][i][j] + "   failed:No Match");
                                    curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                    onewrite = "item::" + item_en + ",";
                                    curfields.Clear();
                                    break;
                                }
                                else
                                {
                                    for (int kp = 1; kp < match.Groups.Count; kp++)
                                    {
                                        // curfields.Count is compared with the length of
                                        // field-name row i; once it reaches that length, any
                                        // further capture ends the rule line as a failure.
                                        if (curfields.Count >= Settings.specUserFields[item_en][i].Count)
                                        {
                                            Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["fittings"][item_en][i][j] + "   failed:Not Enough Fields");
                                            isFieldsuccess = false;
                                            break;
                                        }
                                        // The field name is chosen by position, not by group name,
                                        // so the order of groups in the patterns must follow the
                                        // order of names in the field row.
                                        onewrite = onewrite + Settings.specUserFields[item_en][i][curfields.Count] + "::" + match.Groups[kp].Value + ",";
                                        curfields.Add(Settings.specUserFields[item_en][i][curfields.Count]);
                                    }
                                    if (!isFieldsuccess)
                                    {
                                        isFieldsuccess = true;
                                        onewrite = "item::" + item_en + ",";
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        curfields.Clear();
                                        break;
                                    }
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["fittings"][item_en][i][j] + "   succeed");
                                    // An index j below the last pattern means this rule line still
                                    // needs more cells.
                                    if (j < Settings.cellReg["fittings"][item_en][i].Count - 1)
                                    {
                                        curpos = ParseExcelCells.getNextRowVisibleCell(ParseExcelCells.rg.Worksheets[k], curpos.Key, curpos.Value);
                                    }
                                    else
                                    {
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        if (onewrite != "")
                                        {
                                            onewrite = onewrite.Replace("\n", "");
                                            onewrite = onewrite.Replace("\r", "");
                                            // Example: with names [a, b] and captures 50 and 40,
                                            // the stored record is "item::<name>,a::50,b::40".
                                            onewrite = onewrite.Substring(0, onewrite.Length - 1);
                                            result.Add(onewrite);
                                            onewrite = "item::" + item_en + ",";
                                            curfields.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        // If the rule lines moved curpos down through getNextRowVisibleCell, the
                        // span is read at that later row but still added to beginRow.
                        beginRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].GetRowspan();
                        curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    }
                }

            }
            // fittings.txt is written only after every sheet has been processed, in GB2312.
            File.WriteAllLines(Path.Combine(outputpath, "fittings.txt"), result.ToArray(), Encoding.GetEncoding("gb2312"));
        }


        /// <summary>
        /// Flan version of the same scan, using the "flan" keys and writing flan.txt. Missing
        /// labels, empty rule sets, failed lines and extra captures are handled exactly as in the
        /// other category methods.
        /// </summary>
        public static void OutPutFlanSpectxt()
        {
            Utils.logger.AddLog("Flan Begin");
            int beginRow = 0;
            int endRow = 0;
            List<string> result = new List<string>();
            for (int k = 0; k < ParseExcelCells.rg.Worksheets.Count; k++)
            {
                Utils.logger.AddLog("CurSheet:" + ParseExcelCells.rg.Worksheets[k].Name);
                // One header line per sheet, placed before that sheet's flan records in the output
                // order.
                result.Add("spec:" + ParseExcelCells.rg.Worksheets[k].Name);
                KeyValuePair<int, int> curpos = new KeyValuePair<int, int>();
                for (int p = 0; p < Settings.matchcol["flan"].Count; p++)
                {
                    var item = Settings.matchcol["flan"][p];
                    // The translation removes spaces from the label, while the unmodified label
                    // text is what getCellFormSheet searches for below.
                    var item_en = ParseExcelCells.transItemCnToEn(item.Replace(" ", ""));
                    if (item_en == "")
                    {
                        continue;
                    }
                    if (!Settings.cellReg["flan"].ContainsKey(item_en))
                    {
                        Utils.logger.AddLog(item_en + "未提供规则");
                        continue;
                    }
                    // The label search uses the unmodified label text from matchcol, and -1 in Key
                    // means it was not found on this sheet.
                    var firstpos = ParseExcelCells.getCellFormSheet(item, ParseExcelCells.AllContents.ElementAt(k).Key);
                    if (firstpos.Key == -1)
                        continue;
                    //获取规则省下来
                    List<List<string>> allRegs = new List<List<string>>();
                    List<List<string>> allfields = new List<List<string>>();
                    int totalRegLen = Settings.cellReg["flan"][item_en].Count;
                    int totalFieldLine = Settings.specUserFields[item_en].Count;
                    // Both the rule lines for the item and its field-name rows must be non-empty
                    // for the item to be scanned.
                    if(totalRegLen==0||totalFieldLine==0)
                        continue;
                    Dictionary<int, List<int>> dicspacesLength = new Dictionary<int, List<int>>();
                    for (int i = 0; i < Settings.cellReg["flan"][item_en][0].Count; i++)
                    {
                        List<string> Reglines = new List<string>();
                        List<string> userFields = new List<string>();
                        List<int> spacesLength = new List<int>();
                        dicspacesLength.Add(i, spacesLength);
                        for (int j = 0; j < Settings.cellReg["flan"][item_en].Count; j++)
                        {
                            string strReg = Settings.cellReg["flan"][item_en][j][i];
                            Reglines.Add(strReg);
                            string temp = strReg.Replace("(.+)", "");
                            int curspacesCount = (strReg.Length - temp.Length) / 4;
                            if (i == 0)
                                spacesLength.Add(curspacesCount);
                            else
                                spacesLength.Add(curspacesCount + dicspacesLength[i - 1][j]);
                            for (int q = 0; q < curspacesCount; q++)
                            {
                                if (i == 0)
                                    userFields.Add(Settings.specUserFields[item_en][j][q]);
                                else
                                    userFields.Add(Settings.specUserFields[item_en][j][q + dicspacesLength[i - 1][j]]);
                            }

                        }
                        allRegs.Add(Reglines.Distinct().ToList());
                        allfields.Add(userFields.Distinct().ToList());
                    }

                    beginRow = firstpos.Key;
                    // Example: a label at row 0, column 0 merged over 1 column and 4 rows gives
                    // data from column 1, rows 0 to 3, and endRow 4.
                    ParseExcelCells.dnBeginColumn = firstpos.Value + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetColspan();
                    endRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetRowspan();
                    curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    // beginRow is always advanced from the row span at the end of each pass, never
                    // from the label, so the label's span sets only the limit.
                    while (beginRow < endRow)
                    {
                        List<string> curfields = new List<string>();
                        string onewrite = "item::" + item_en + ",";
                        bool isFieldsuccess = true;
                        // Rule line index i also selects the field-name row, so
                        // cellReg["flan"][item_en] and specUserFields[item_en] must line up row by
                        // row.
                        for (int i = 0; i < Settings.cellReg["flan"][item_en].Count; i++)
                        {
                            for (int j = 0; j < Settings.cellReg["flan"][item_en][i].Count; j++)
                            {
                                string strcellvalue = ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data==null?"":ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data.ToString();
                                strcellvalue = strcellvalue.Replace("\r\n", "");
                                Utils.logger.AddLog(ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Address);
                                // Each pattern is applied to one cell; the j-th pattern of a line
                                // reads the j-th cell visited for that line.
                                Match match = Regex.Match(strcellvalue, Settings.cellReg["flan"][item_en][i][j]);
                                // A pattern with no capture group is handled like a failed match,
                                // because group 0 alone leaves nothing to record.
                                if (match.Groups.Count == 0 || match.Groups.Count == 1)
                                {
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["flan"][item_en][i][j] + "   failed:No Match");
                                    curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                    onewrite = "item::" + item_en + ",";
                                    curfields.Clear();
                                    break;
                                }
                                else
                                {
                                    for (int kp = 1; kp < match.Groups.Count; kp++)
                                    {
                                        // Example: field row [a, b] and a pattern capturing three
                                        // groups stores a and b and then fails on the third, so no
                                        // record is kept for this line.
                                        if (curfields.Count >= Settings.specUserFields[item_en][i].Count)
                                        {
                                            Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["flan"][item_en][i][j] + "   failed:Not Enough Fields");
                                            isFieldsuccess = false;
                                            break;
                                        }
                                        onewrite = onewrite + Settings.specUserFields[item_en][i][curfields.Count] + "::" + match.Groups[kp].Value + ",";
                                        curfields.Add(Settings.specUserFields[item_en][i][curfields.Count]);
                                    }
                                    // Leaving the j loop here sends control to the next rule line
                                    // with a clean record, at the column that was just reset.
                                    if (!isFieldsuccess)
                                    {
                                        isFieldsuccess = true;
                                        onewrite = "item::" + item_en + ",";
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        curfields.Clear();
                                        break;
                                    }
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["flan"][item_en][i][j] + "   succeed");
                                    // Only the last pattern of a line completes a record; earlier
                                    // ones just move to the next cell.
                                    if (j < Settings.cellReg["flan"][item_en][i].Count - 1)
                                    {
                                        curpos = ParseExcelCells.getNextRowVisibleCell(ParseExcelCells.rg.Worksheets[k], curpos.Key, curpos.Value);
                                    }
                                    else
                                    {
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        if (onewrite != "")
                                        {
                                            onewrite = onewrite.Replace("\n", "");
                                            onewrite = onewrite.Replace("\r", "");
                                            // The comma removed here is the one added after the
                                            // final "name::value" pair.
                                            onewrite = onewrite.Substring(0, onewrite.Length - 1);
                                            result.Add(onewrite);
                                            onewrite = "item::" + item_en + ",";
                                            curfields.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        // Moves to the next record row by the span of the first data cell on the
                        // row curpos ended on.
                        beginRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].GetRowspan();
                        curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    }
                }

            }
            // flan.txt is written in GB2312 after all sheets and overwrites any earlier file.
            File.WriteAllLines(Path.Combine(outputpath, "flan.txt"), result.ToArray(), Encoding.GetEncoding("gb2312"));
        }


        /// <summary>
        /// Valve version of the scan, keyed by "valve" and writing valve.txt; the output format is
        /// the same "spec:" header followed by "item::" records.
        /// </summary>
        public static void OutPutValveSpectxt()
        {
            Utils.logger.AddLog("Valve Begin");
            int beginRow = 0;
            int endRow = 0;
            List<string> result = new List<string>();
            for (int k = 0; k < ParseExcelCells.rg.Worksheets.Count; k++)
            {
                Utils.logger.AddLog("CurSheet:" + ParseExcelCells.rg.Worksheets[k].Name);
                // Sheets are written in worksheet order, and within a sheet records follow the
                // order of matchcol labels, then rows, then rule lines.
                result.Add("spec:" + ParseExcelCells.rg.Worksheets[k].Name);
                KeyValuePair<int, int> curpos = new KeyValuePair<int, int>();
                for (int p = 0; p < Settings.matchcol["valve"].Count; p++)
                {
                    var item = Settings.matchcol["valve"][p];
                    // Only labels with a non-empty English name and valve rules take part; the
                    // translated name is both the rule key and the record's item value.
                    var item_en = ParseExcelCells.transItemCnToEn(item.Replace(" ", ""));
                    if (item_en == "")
                    {
                        continue;
                    }
                    if (!Settings.cellReg["valve"].ContainsKey(item_en))
                    {
                        Utils.logger.AddLog(item_en + "未提供规则");
                        continue;
                    }
                    // The label lookup uses sheet position k in AllContents, matching
                    // Worksheets[k] used for the cell reads.
                    var firstpos = ParseExcelCells.getCellFormSheet(item, ParseExcelCells.AllContents.ElementAt(k).Key);
                    if (firstpos.Key == -1)
                        continue;
                    //获取规则省下来
                    List<List<string>> allRegs = new List<List<string>>();
                    List<List<string>> allfields = new List<List<string>>();
                    int totalRegLen = Settings.cellReg["valve"][item_en].Count;
                    int totalFieldLine = Settings.specUserFields[item_en].Count;
                    // Both counts must be above zero; an item with rules but no field names is
                    // skipped here.
                    if(totalRegLen==0||totalFieldLine==0)
                        continue;
                    Dictionary<int, List<int>> dicspacesLength = new Dictionary<int, List<int>>();
                    for (int i = 0; i < Settings.cellReg["valve"][item_en][0].Count; i++)
                    {
                        List<string> Reglines = new List<string>();
                        List<string> userFields = new List<string>();
                        List<int> spacesLength = new List<int>();
                        dicspacesLength.Add(i, spacesLength);
                        for (int j = 0; j < Settings.cellReg["valve"][item_en].Count; j++)
                        {
                            string strReg = Settings.cellReg["valve"][item_en][j][i];
                            Reglines.Add(strReg);
                            string temp = strReg.Replace("(.+)", "");
                            int curspacesCount = (strReg.Length - temp.Length) / 4;
                            if (i == 0)
                                spacesLength.Add(curspacesCount);
                            else
                                spacesLength.Add(curspacesCount + dicspacesLength[i - 1][j]);
                            for (int q = 0; q < curspacesCount; q++)
                            {
                                if (i == 0)
                                    userFields.Add(Settings.specUserFields[item_en][j][q]);
                                else
                                    userFields.Add(Settings.specUserFields[item_en][j][q + dicspacesLength[i - 1][j]]);
                            }

                        }
                        allRegs.Add(Reglines.Distinct().ToList());
                        allfields.Add(userFields.Distinct().ToList());
                    }

                    beginRow = firstpos.Key;
                    // The data column is one past the label's merged width: a label at column 2
                    // with colspan 1 gives dnBeginColumn 3.
                    ParseExcelCells.dnBeginColumn = firstpos.Value + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetColspan();
                    endRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetRowspan();
                    curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    // A label row span of 1 limits the scan to a single pass for this item.
                    while (beginRow < endRow)
                    {
                        List<string> curfields = new List<string>();
                        string onewrite = "item::" + item_en + ",";
                        bool isFieldsuccess = true;
                        // Rule lines act as alternatives that are all tried, each starting from
                        // dnBeginColumn on the current row.
                        for (int i = 0; i < Settings.cellReg["valve"][item_en].Count; i++)
                        {
                            for (int j = 0; j < Settings.cellReg["valve"][item_en][i].Count; j++)
                            {
                                // The value is taken through Data.ToString, so numeric cells are
                                // matched as their string form.
                                string strcellvalue = ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data==null?"":ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data.ToString();
                                strcellvalue = strcellvalue.Replace("\r\n", "");
                                Utils.logger.AddLog(ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Address);
                                Match match = Regex.Match(strcellvalue, Settings.cellReg["valve"][item_en][i][j]);
                                // Failure handling is the same as for a mismatch in any category:
                                // nothing from this rule line reaches the output.
                                if (match.Groups.Count == 0 || match.Groups.Count == 1)
                                {
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["valve"][item_en][i][j] + "   failed:No Match");
                                    curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                    onewrite = "item::" + item_en + ",";
                                    curfields.Clear();
                                    break;
                                }
                                else
                                {
                                    for (int kp = 1; kp < match.Groups.Count; kp++)
                                    {
                                        // The field row must have at least as many names as all
                                        // captures in the rule line combined.
                                        if (curfields.Count >= Settings.specUserFields[item_en][i].Count)
                                        {
                                            Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["valve"][item_en][i][j] + "   failed:Not Enough Fields");
                                            isFieldsuccess = false;
                                            break;
                                        }
                                        // Each pair is written as "name::value," with the raw
                                        // captured text; only CR and LF are removed later.
                                        onewrite = onewrite + Settings.specUserFields[item_en][i][curfields.Count] + "::" + match.Groups[kp].Value + ",";
                                        curfields.Add(Settings.specUserFields[item_en][i][curfields.Count]);
                                    }
                                    // The rule line fails as a whole, and control moves to the
                                    // next rule line.
                                    if (!isFieldsuccess)
                                    {
                                        isFieldsuccess = true;
                                        onewrite = "item::" + item_en + ",";
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        curfields.Clear();
                                        break;
                                    }
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["valve"][item_en][i][j] + "   succeed");
                                    // More patterns remain, so the scan continues with the next
                                    // cell of this rule line.
                                    if (j < Settings.cellReg["valve"][item_en][i].Count - 1)
                                    {
                                        curpos = ParseExcelCells.getNextRowVisibleCell(ParseExcelCells.rg.Worksheets[k], curpos.Key, curpos.Value);
                                    }
                                    else
                                    {
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        if (onewrite != "")
                                        {
                                            onewrite = onewrite.Replace("\n", "");
                                            onewrite = onewrite.Replace("\r", "");
                                            // The record text always ends with a comma at this
                                            // point, and Substring removes it.
                                            onewrite = onewrite.Substring(0, onewrite.Length - 1);
                                            result.Add(onewrite);
                                            onewrite = "item::" + item_en + ",";
                                            curfields.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        // The data cell's row span decides how far the next pass moves down.
                        beginRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].GetRowspan();
                        curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    }
                }

            }
            // valve.txt is written in GB2312 only once the sheet loop has finished.
            File.WriteAllLines(Path.Combine(outputpath, "valve.txt"), result.ToArray(), Encoding.GetEncoding("gb2312"));
        }


        /// <summary>
        /// Bolt and nut version of the scan, keyed by "boltnut" and writing boltnut.txt; apart from
        /// the key and the file name it follows OutPutPipeSpectxt step for step.
        /// </summary>
        public static void OutPutBoltNutSpectxt()
        {
            Utils.logger.AddLog("BoltNut Begin");
            int beginRow = 0;
            int endRow = 0;
            List<string> result = new List<string>();
            for (int k = 0; k < ParseExcelCells.rg.Worksheets.Count; k++)
            {
                Utils.logger.AddLog("CurSheet:" + ParseExcelCells.rg.Worksheets[k].Name);
                // Headers are written for every sheet, so boltnut.txt has at least one line per
                // worksheet.
                result.Add("spec:" + ParseExcelCells.rg.Worksheets[k].Name);
                KeyValuePair<int, int> curpos = new KeyValuePair<int, int>();
                for (int p = 0; p < Settings.matchcol["boltnut"].Count; p++)
                {
                    var item = Settings.matchcol["boltnut"][p];
                    // Spaces in the configured label are dropped before translation; a blank
                    // result means the label is ignored.
                    var item_en = ParseExcelCells.transItemCnToEn(item.Replace(" ", ""));
                    if (item_en == "")
                    {
                        continue;
                    }
                    if (!Settings.cellReg["boltnut"].ContainsKey(item_en))
                    {
                        Utils.logger.AddLog(item_en + "未提供规则");
                        continue;
                    }
                    // Not finding the label on sheet k (Key -1) skips only this item on this
                    // sheet.
                    var firstpos = ParseExcelCells.getCellFormSheet(item, ParseExcelCells.AllContents.ElementAt(k).Key);
                    if (firstpos.Key == -1)
                        continue;
                    //获取规则省下来
                    List<List<string>> allRegs = new List<List<string>>();
                    List<List<string>> allfields = new List<List<string>>();
                    int totalRegLen = Settings.cellReg["boltnut"][item_en].Count;
                    int totalFieldLine = Settings.specUserFields[item_en].Count;
                    // An item needs at least one rule line and one field-name row to be scanned.
                    if(totalRegLen==0||totalFieldLine==0)
                        continue;
                    Dictionary<int, List<int>> dicspacesLength = new Dictionary<int, List<int>>();
                    for (int i = 0; i < Settings.cellReg["boltnut"][item_en][0].Count; i++)
                    {
                        List<string> Reglines = new List<string>();
                        List<string> userFields = new List<string>();
                        List<int> spacesLength = new List<int>();
                        dicspacesLength.Add(i, spacesLength);
                        for (int j = 0; j < Settings.cellReg["boltnut"][item_en].Count; j++)
                        {
                            string strReg = Settings.cellReg["boltnut"][item_en][j][i];
                            Reglines.Add(strReg);
                            string temp = strReg.Replace("(.+)", "");
                            int curspacesCount = (strReg.Length - temp.Length) / 4;
                            if (i == 0)
                                spacesLength.Add(curspacesCount);
                            else
                                spacesLength.Add(curspacesCount + dicspacesLength[i - 1][j]);
                            for (int q = 0; q < curspacesCount; q++)
                            {
                                if (i == 0)
                                    userFields.Add(Settings.specUserFields[item_en][j][q]);
                                else
                                    userFields.Add(Settings.specUserFields[item_en][j][q + dicspacesLength[i - 1][j]]);
                            }

                        }
                        allRegs.Add(Reglines.Distinct().ToList());
                        allfields.Add(userFields.Distinct().ToList());
                    }

                    beginRow = firstpos.Key;
                    // dnBeginColumn is the label's column plus its colspan, and it stays fixed
                    // while this item is scanned.
                    ParseExcelCells.dnBeginColumn = firstpos.Value + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetColspan();
                    // endRow is exclusive: label row 7 with rowspan 2 gives endRow 9, so rows 7
                    // and 8 are scanned.
                    endRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[firstpos.Key, firstpos.Value].GetRowspan();
                    curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    while (beginRow < endRow)
                    {
                        List<string> curfields = new List<string>();
                        string onewrite = "item::" + item_en + ",";
                        bool isFieldsuccess = true;
                        // Every rule line runs in each pass, and each one that completes adds its
                        // own record.
                        for (int i = 0; i < Settings.cellReg["boltnut"][item_en].Count; i++)
                        {
                            for (int j = 0; j < Settings.cellReg["boltnut"][item_en][i].Count; j++)
                            {
                                string strcellvalue = ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data==null?"":ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Data.ToString();
                                strcellvalue = strcellvalue.Replace("\r\n", "");
                                Utils.logger.AddLog(ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].Address);
                                // Patterns are matched anywhere in the cell text because the match
                                // is unanchored unless the pattern itself anchors it.
                                Match match = Regex.Match(strcellvalue, Settings.cellReg["boltnut"][item_en][i][j]);
                                // Any cell that yields no capture ends the current rule line
                                // without output.
                                if (match.Groups.Count == 0 || match.Groups.Count == 1)
                                {
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["boltnut"][item_en][i][j] + "   failed:No Match");
                                    curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                    onewrite = "item::" + item_en + ",";
                                    curfields.Clear();
                                    break;
                                }
                                else
                                {
                                    for (int kp = 1; kp < match.Groups.Count; kp++)
                                    {
                                        // Extra captures beyond the field row's length make the
                                        // line fail instead of being dropped quietly.
                                        if (curfields.Count >= Settings.specUserFields[item_en][i].Count)
                                        {
                                            Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["boltnut"][item_en][i][j] + "   failed:Not Enough Fields");
                                            isFieldsuccess = false;
                                            break;
                                        }
                                        onewrite = onewrite + Settings.specUserFields[item_en][i][curfields.Count] + "::" + match.Groups[kp].Value + ",";
                                        curfields.Add(Settings.specUserFields[item_en][i][curfields.Count]);
                                    }
                                    // The whole rule line is discarded, including pairs already
                                    // added from earlier cells of the same line.
                                    if (!isFieldsuccess)
                                    {
                                        isFieldsuccess = true;
                                        onewrite = "item::" + item_en + ",";
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        curfields.Clear();
                                        break;
                                    }
                                    Utils.logger.AddLog(strcellvalue + ":" + Settings.cellReg["boltnut"][item_en][i][j] + "   succeed");
                                    // Moving to the next cell happens only after a successful
                                    // match, so a failed line never moves curpos through
                                    // getNextRowVisibleCell.
                                    if (j < Settings.cellReg["boltnut"][item_en][i].Count - 1)
                                    {
                                        curpos = ParseExcelCells.getNextRowVisibleCell(ParseExcelCells.rg.Worksheets[k], curpos.Key, curpos.Value);
                                    }
                                    else
                                    {
                                        curpos = new KeyValuePair<int, int>(curpos.Key, ParseExcelCells.dnBeginColumn);
                                        if (onewrite != "")
                                        {
                                            onewrite = onewrite.Replace("\n", "");
                                            onewrite = onewrite.Replace("\r", "");
                                            // Example: "item::X,a::M16," is stored as
                                            // "item::X,a::M16".
                                            onewrite = onewrite.Substring(0, onewrite.Length - 1);
                                            result.Add(onewrite);
                                            onewrite = "item::" + item_en + ",";
                                            curfields.Clear();
                                        }
                                    }
                                }
                            }
                        }
                        // beginRow moves down by the span of the cell at dnBeginColumn on curpos's
                        // row.
                        beginRow = beginRow + ParseExcelCells.rg.Worksheets[k].Cells[curpos.Key, curpos.Value].GetRowspan();
                        curpos = new KeyValuePair<int, int>(beginRow, ParseExcelCells.dnBeginColumn);
                    }
                }

            }
            // boltnut.txt is written last in this method, in GB2312, replacing any earlier file.
            File.WriteAllLines(Path.Combine(outputpath, "boltnut.txt"), result.ToArray(), Encoding.GetEncoding("gb2312"));
        }
    }
}
