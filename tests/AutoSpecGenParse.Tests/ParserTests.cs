/*
 * Tests the AutoSpecGenParse parser in three steps: reading category headings from settings.ini
 * into Settings.matchcol, compiling rule rows into patterns and field names, and writing the
 * matching rows of each sheet to the text exports. The parser keeps its state in static members.
 * The constructor therefore clears that state, writes settings.ini and reads it again before every
 * test. Rule files and workbooks come from Spec.LoadRules and Spec.Table.
 */
using System.IO;
using System.Linq;
using AutoSpecGenParse;
using Xunit;

public class ParserTests
{
    /// <summary>
    /// [Match] gives each category the heading its rows carry in a sheet. [ItemCnToEn] gives the
    /// item key that the rule rows use for that heading.
    /// </summary>
    const string Match = "[Match]\npipe=钢管\nfittings=弯头\nflan=法兰\nvalve=闸阀\nboltnut=螺栓\n[ItemCnToEn]\n钢管=pipe\n弯头=elbow\n法兰=wn\n闸阀=gate\n螺栓=bolt\n";

    public ParserTests()
    {
        Spec.Reset();
        Spec.Settings_(Match);
        Settings.initSettings();
    }

    [Fact]
    public void InitSettings_ReadsTheHeadingsOfEachCategory()
    {
        Assert.Equal(new[] { "pipe", "fittings", "flan", "valve", "boltnut" }, Settings.matchcol.Keys);
        Assert.Equal(new[] { "钢管" }, Settings.matchcol["pipe"]);
        // Once settings.ini is gone, reading the settings again leaves no category at all.
        File.Delete(Path.Combine(Spec.Exe, "settings.ini"));
        Spec.Reset();
        Settings.initSettings();
        Assert.Empty(Settings.matchcol);
    }

    [Fact]
    public void InitSpecFile_TurnsEachRowIntoPatternsAndFieldNames()
    {
        // Each {field} becomes a (.+) group, and {stan\4} becomes a group of exactly four
        // characters. The parentheses around it come out escaped. The leading [pipe] is the item
        // key, not a pattern.
        Assert.True(Spec.LoadRules("pipe\n[pipe][DN{min-dn}~{max-dn}][({stan\\4})]\n"));
        Assert.Equal(new[] { "DN(.+)~(.+)", "\\((....)\\)" }, Settings.cellReg["pipe"]["pipe"].Single());
        Assert.Equal(new[] { "min-dn", "max-dn", "stan" }, Settings.specUserFields["pipe"].Single());
    }

    [Fact]
    public void InitSpecFile_StopsAtACategoryItDoesNotKnow()
    {
        // The file names bolt, which settings.ini does not list (it has boltnut), so loading
        // fails. Spec catches the text of the message box.
        Assert.False(Spec.LoadRules("pipe\n[pipe][{stan}]\nbolt\n[b][{stan}]\n"));
        Assert.StartsWith("等级文件解析失败,原因无法解析的分类:bolt", Spec.Messages.Single());
    }

    static readonly string[] Empty = new string[0];

    [Fact]
    public void OutPutSpecstxt_ListsTheSheets()
    {
        ParseExcelCells.LoadFile(Spec.Table(("A1", new[] { new[] { "x" } }, Empty, new int[0]), ("B2", new[] { new[] { "y" } }, Empty, new int[0])));
        ParseTemplate1.OutPutSpecstxt();
        Assert.Equal(new[] { "A1", "B2" }, File.ReadAllLines(Path.Combine(Spec.Output, "specs.txt")));
    }

    [Fact]
    public void OutPutPipeSpectxt_MatchesTheRowsBesideTheHeadingOnEverySheet_SkippingHiddenRows()
    {
        Assert.True(Spec.LoadRules("pipe\n[pipe][DN{min-dn}~{max-dn}][{stan}]\n"));
        // On A1 the merged heading spans rows 2 and 3: DN15~50 gives min-dn 15 and max-dn 50, and
        // the next row gives stan. On B2 row index 2 is hidden, so its text is not taken and stan
        // comes from row 4.
        ParseExcelCells.LoadFile(Spec.Table(
            ("A1", new[] { new[] { "等级A1" }, new[] { "钢管", "DN15~50" }, new[] { "", "GB/T 8163" } }, new[] { "A2:A3" }, new int[0]),
            ("B2", new[] { new[] { "等级B2" }, new[] { "钢管", "DN65~200" }, new[] { "", "废弃" }, new[] { "", "GB/T 9711" } }, new[] { "A2:A4" }, new[] { 2 })));
        ParseTemplate1.OutPutPipeSpectxt();
        Assert.Equal(new[] { "spec:A1", "item::pipe,min-dn::15,max-dn::50,stan::GB/T 8163", "spec:B2", "item::pipe,min-dn::65,max-dn::200,stan::GB/T 9711" }, Spec.Read("pipe.txt"));
    }

    [Theory]
    [InlineData("fittings", "弯头", "elbow", "90°{type}", "90°LR", "fittings.txt", "type::LR")]
    [InlineData("flan", "法兰", "wn", "{stan} PN{pn}", "HG/T 20592 PN16", "flan.txt", "stan::HG/T 20592,pn::16")]
    [InlineData("valve", "闸阀", "gate", "{type} DN{max-dn}", "Z41H-16C DN50", "valve.txt", "type::Z41H-16C,max-dn::50")]
    [InlineData("boltnut", "螺栓", "bolt", "{stdSer}", "HG/T 20613", "boltnut.txt", "stdSer::HG/T 20613")]
    public void EachCategoryExport_WritesItsMatchedRows(string category, string heading, string key, string rule, string cell, string file, string values)
    {
        // Each category gets one rule, and its export holds only the row that has the heading.
        Assert.True(Spec.LoadRules($"{category}\n[{key}][{rule}]\n"));
        ParseExcelCells.LoadFile(Spec.Table(("S", new[] { new[] { heading, cell }, new[] { "", "不匹配" } }, Empty, new int[0])));
        new System.Collections.Generic.Dictionary<string, System.Action>
        {
            { "fittings", ParseTemplate1.OutPutFittingsSpectxt }, { "flan", ParseTemplate1.OutPutFlanSpectxt },
            { "valve", ParseTemplate1.OutPutValveSpectxt }, { "boltnut", ParseTemplate1.OutPutBoltNutSpectxt },
        }[category]();
        Assert.Equal(new[] { "spec:S", "item::" + key + "," + values }, Spec.Read(file));
    }
}
