/*
 * Sets up a throwaway folder tree for each test run so the parser finds its files, and drives the
 * parser's modal windows from a timer. The static constructor makes Root/a/b/c the program's
 * folder, so ../../../temp/autospec from there is Output. It names the program's exe in that
 * folder as the runtime's command line and starts a 50 ms timer. LoadRules sets answer and then
 * calls initSpecFile. While that file dialog is open, Answer types the path and clicks Open, and
 * records and closes any message box. Table writes a minimal .xlsx, and Read returns an export
 * from Output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using AutoSpecGenParse;

/// <summary>
/// The program's folder (settings.ini beside it, exports under its ../../../temp/autospec), small
/// spec tables, rule files chosen in the program's own file dialog, and a reset of the parser's
/// static state between tests.
/// </summary>
static class Spec
{
    /// <summary>
    /// Resolved from the running Mono runtime itself. It sets the arguments the runtime reports as
    /// the process's command line.
    /// </summary>
    [DllImport("__Internal")]
    static extern int mono_runtime_set_main_args(int argc, string[] argv);

    /// <summary>
    /// A fresh Guid for each run keeps runs from sharing files.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "asg" + Guid.NewGuid().ToString("N"));
    public static readonly string Exe = Path.Combine(Root, "a", "b", "c");
    public static readonly string Output = Path.Combine(Root, "temp", "autospec");
    public static readonly List<string> Messages = new List<string>();
    /// <summary>
    /// Path to type into the next file dialog. Answer sets it back to null once used, so each
    /// LoadRules fills at most one dialog.
    /// </summary>
    static string answer;

    static Spec()
    {
        Directory.CreateDirectory(Exe);
        Directory.CreateDirectory(Output);
        mono_runtime_set_main_args(1, new[] { Path.Combine(Exe, "AutoSpecGenParse.exe") });
        // A Windows Forms timer ticks on the message loop of the thread that made it. A modal
        // dialog or message box keeps that loop running, so Answer runs while initSpecFile waits
        // on its dialog.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += Answer;
        timer.Start();
    }

    public static void Reset()
    {
        // Settings.matchcol is not cleared here; the ParserTests constructor reads it again from
        // settings.ini.
        Settings.specFields.Clear();
        Settings.specUserFields.Clear();
        Settings.splitString.Clear();
        Settings.cellReg.Clear();
        Messages.Clear();
    }

    public static void Settings_(string text) => File.WriteAllText(Path.Combine(Exe, "settings.ini"), text.Replace("\n", "\r\n"));

    /// <summary>Writes a rule file (the four separator lines first) and picks it in the dialog of initSpecFile.</summary>
    public static bool LoadRules(string rows)
    {
        string file = Path.Combine(Root, "rules.spec");
        // The rows follow the four lines [, ], { and }, all with \r\n line ends.
        File.WriteAllText(file, ("[\n]\n{\n}\n" + rows).Replace("\n", "\r\n"));
        answer = file;
        return Settings.initSpecFile(0);
    }

    /// <summary>Fills the open file dialog with the answer and opens it; records message boxes and closes them.</summary>
    static void Answer(object sender, EventArgs e)
    {
        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
        {
            // A modal form with a private msgbox_text field is taken to be a message box. Its text
            // is kept and the form is closed, so the code that showed it can go on.
            string text = (string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f);
            if (text != null)
            {
                Messages.Add(text);
                f.Close();
                continue;
            }
            // A file dialog is recognised by two controls: an editable combo box for the name, and
            // a button that reads Open once its & mnemonic is removed.
            ComboBox name = All(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            Button open = All(f).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
            if (name == null || open == null || answer == null) continue;
            name.Text = answer;
            // Cleared before the click, so a later tick can't type it into another dialog.
            answer = null;
            open.PerformClick();
        }
    }

    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>Writes an .xlsx of sheets given as rows of cell texts ("" for none), with merged ranges ("A2:A3") and hidden rows (from 0).</summary>
    public static string Table(params (string name, string[][] rows, string[] merges, int[] hidden)[] sheets)
    {
        string file = Path.Combine(Root, "spec.xlsx");
        File.Delete(file);
        using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
        {
            const string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                + string.Concat(sheets.Select((s, i) => $"<Override PartName=\"/xl/worksheets/sheet{i + 1}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>")) + "</Types>");
            Add(zip, "_rels/.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Add(zip, "xl/workbook.xml", $"<workbook {ns} xmlns:r=\"{rel}\"><sheets>" + string.Concat(sheets.Select((s, i) => $"<sheet name=\"{s.name}\" sheetId=\"{i + 1}\" r:id=\"rId{i + 1}\"/>")) + "</sheets></workbook>");
            Add(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + string.Concat(sheets.Select((s, i) => $"<Relationship Id=\"rId{i + 1}\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet{i + 1}.xml\"/>")) + "</Relationships>");
            for (int i = 0; i < sheets.Length; i++)
            {
                StringBuilder x = new StringBuilder($"<worksheet {ns}><sheetData>");
                for (int r = 0; r < sheets[i].rows.Length; r++)
                {
                    // hidden holds 0-based indexes while rows are written 1-based, so hidden {2}
                    // marks row 3.
                    x.Append($"<row r=\"{r + 1}\"{(sheets[i].hidden.Contains(r) ? " hidden=\"1\"" : "")}>");
                    for (int c = 0; c < sheets[i].rows[r].Length; c++)
                        if (sheets[i].rows[r][c] != "")
                            x.Append($"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(sheets[i].rows[r][c])}</t></is></c>");
                    x.Append("</row>");
                }
                x.Append("</sheetData>");
                if (sheets[i].merges.Length > 0)
                    x.Append("<mergeCells>" + string.Concat(sheets[i].merges.Select(m => $"<mergeCell ref=\"{m}\"/>")) + "</mergeCells>");
                Add(zip, $"xl/worksheets/sheet{i + 1}.xml", x.Append("</worksheet>").ToString());
            }
        }
        return file;
    }

    static void Add(ZipArchive zip, string name, string xml)
    {
        // A StreamWriter over a stream writes UTF-8 without a byte order mark, which matches the
        // declaration.
        using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open()))
            w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
    }

    public static string[] Read(string name) => File.ReadAllLines(Path.Combine(Output, name), Encoding.GetEncoding("gb2312"));
}
