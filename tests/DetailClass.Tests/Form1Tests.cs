using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class Form1Tests
{
    const string Classes = "[Class]\n管道=\n阀门=\n钢管=管道\n[管道]\nspec=A1\n钢管=sub\n[钢管]\nspec=A1\n[阀门]\nspec=B2\n[Fields]\nspec=规格\nmaterial=材料\n";
    const string Attris = "[ClassAttri]\nDN=公称直径|int|100\nPN=公称压力|float|1.6\n[管道]\nvalue=DN|PN\n[钢管]\nvalue=DN\n";

    [Fact]
    public void Load_ListsClassTreeFieldsAndAttributeLibrary()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            Assert.Equal("管道,管道/钢管,阀门", ui.TreeText);
            Assert.Equal("spec,material", Ui.Items(ui.List(2)));
            Assert.Equal("DN,PN", Ui.Items(ui.List(4)));
            ui.Select("钢管");
            Assert.Equal("spec", Ui.Items(ui.List(1)));
            Assert.Equal("DN", Ui.Items(ui.List(3)));
        }
    }

    [Fact]
    public void MissingIniFile_ShowsTheProgramsMessage_AndTheWindowOpens()
    {
        using (Ui ui = new Ui(Classes, null))
        {
            Assert.Equal(new[] { Path.Combine(ui.Dir, "sys", "classattri.ini") + "不存在" }, ui.Messages);
            Assert.True(ui.Form.Visible);
            Assert.Equal("管道,管道/钢管,阀门", ui.TreeText);
            Assert.Empty(ui.List(4).Items);
        }
    }

    [Fact]
    public void AddSubClass_WritesTheLinkAndInheritsTheParentsConditions()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            ui.Select("管道");
            ui.Menu("cmtree", 1, "铸铁管");
            Assert.Equal("管道,管道/钢管,管道/铸铁管,阀门", ui.TreeText);
            Assert.Equal("sub", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "管道", "铸铁管", null));
            Assert.Equal("管道", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "Class", "铸铁管", null));
            Assert.Equal("A1", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "铸铁管", "spec", null));
        }
    }

    [Fact]
    public void AddClass_ThenDelClass_OfARootRemovesItAndItsSubclasses()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            ui.Menu("cmtree", 0, "法兰");
            Assert.Equal("", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "Class", "法兰", null));
            ui.Menu("cmtree", 0, "管道");
            Assert.Contains(ui.Messages, m => m == "已存在，请重新输入");
            ui.Select("管道");
            ui.Menu("cmtree", 2);
            Assert.Equal("阀门,法兰", ui.TreeText);
            string ini = ui.Read("detailclass.ini");
            Assert.DoesNotContain("管道", ini);
            Assert.DoesNotContain("钢管", ini);
        }
    }

    [Fact]
    public void Rename_RenamesTheSectionAndTheKeys_AndTheTreeLoadsAgain()
    {
        string saved;
        using (Ui ui = new Ui(Classes.Replace("钢管=管道\n", "钢管=管道\n无缝管=钢管\n").Replace("[钢管]\n", "[钢管]\n无缝管=sub\n"), Attris))
        {
            ui.Select("钢管");
            ui.Menu("cmtree", 5, "铜管");
            Assert.Equal("管道,管道/铜管,铜管/无缝管,阀门", ui.TreeText);
            var items = DetailClass.FileOpr.ReadAllItems(ui.Form.classfile, "Class");
            Assert.Equal("管道", items["铜管"]);
            Assert.Equal("铜管", items["无缝管"]);
            Assert.False(items.ContainsKey("钢管"));
            Assert.Equal("sub", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "管道", "铜管", null));
            Assert.Equal("A1", DetailClass.FileOpr.ReadItemValue(ui.Form.classfile, "铜管", "spec", null));
            Assert.Empty(DetailClass.FileOpr.ReadAllItems(ui.Form.classfile, "钢管"));
            Assert.Equal("DN", DetailClass.FileOpr.ReadItemValue(ui.Form.attrifile, "铜管", "value", null));
            Assert.Empty(DetailClass.FileOpr.ReadAllItems(ui.Form.attrifile, "钢管"));
            saved = ui.Read("detailclass.ini");
        }
        using (Ui ui = new Ui(saved, Attris))
        {
            Assert.Equal("管道,管道/铜管,铜管/无缝管,阀门", ui.TreeText);
            Assert.Empty(ui.Messages);
        }
    }

    [Fact]
    public void ConditionRowsAndFields_AreEditedAndSaved()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            ui.Menu("cmlistview2", 0, "weight,spec");
            ui.Menu("cmlistview2", 2);
            Assert.Equal(new[] { "spec", "material", "weight" }, DetailClass.FileOpr.ReadAllItems(ui.Form.classfile, "Fields").Keys);
            ui.Select("阀门");
            ui.List(2).Items[1].Selected = true;
            ui.Raise("ListView2_MouseDoubleClick");
            ui.List(1).Items[1].Selected = true;
            ui.Raise("ListView1_MouseDoubleClick", "Q235");
            ui.List(1).Items[0].Selected = true;
            ui.Raise("DelField_LV1");
            ui.Menu("cmlistview1", 1);
            var rows = DetailClass.FileOpr.ReadAllItems(ui.Form.classfile, "阀门");
            Assert.Equal("material=Q235", string.Join(",", rows.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }

    [Fact]
    public void Attributes_AreAddedToTheLibraryAndToAClass()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            ui.Menu("cmlv2", 0, "WT,壁厚,float,3.5");
            ui.Menu("cmlv2", 2);
            Assert.Equal("壁厚|float|3.5", DetailClass.FileOpr.ReadItemValue(ui.Form.attrifile, "ClassAttri", "WT", null));
            ui.Select("阀门");
            ui.List(4).Items[1].Selected = true;
            ui.Raise("ListView4_MouseDoubleClick");
            ui.List(4).Items[1].Selected = false;
            ui.List(4).Items[2].Selected = true;
            ui.Raise("ListView4_MouseDoubleClick");
            ui.Menu("cmlv1", 0);
            Assert.Equal("PN|WT", DetailClass.FileOpr.ReadItemValue(ui.Form.attrifile, "阀门", "value", null));
        }
    }

    [Fact]
    public void SaveClass_KeepsASubclassesOwnAttributeList()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            ui.Select("管道");
            ui.Menu("cmtree", 3);
            Assert.Equal("DN", DetailClass.FileOpr.ReadItemValue(ui.Form.attrifile, "钢管", "value", null));
        }
    }

    [Fact]
    public void JsonExport_WritesClassesAttributesAndFieldsInGbk()
    {
        using (Ui ui = new Ui(Classes, Attris, "[管道]\n管道=pipe-tpl\n"))
        {
            ui.Menu("cmtree", 7);
            string json = File.ReadAllText(ui.Form.jsonfile, Ui.Gbk);
            Assert.Equal("{\"classfile\":{\"classes\":{" +
                "\"管道\":{\"tp\":\"pipe-tpl\",\"cond\":{\"spec\":\"A1\"},\"attris\":\"DN|PN\",\"cs\":{\"钢管\":{\"tp\":\"\",\"cond\":{\"spec\":\"A1\"},\"attris\":\"DN\"}}}," +
                "\"阀门\":{\"tp\":\"\",\"cond\":{\"spec\":\"B2\"},\"attris\":\"\"}}}," +
                "\"attrfile\":{\"DN\":{\"en\":\"DN\",\"cn\":\"公称直径\",\"impl\":\"int\",\"eg\":\"100\"},\"PN\":{\"en\":\"PN\",\"cn\":\"公称压力\",\"impl\":\"float\",\"eg\":\"1.6\"}}," +
                "\"fields\":[{\"en\":\"spec\",\"cn\":\"规格\"},{\"en\":\"material\",\"cn\":\"材料\"}]}", json);
            Assert.Contains("OK", ui.Messages);
        }
    }

    [Fact]
    public void CtrlP_CopiesTheIniFilesIntoTheChosenProjectsSysFolder()
    {
        using (Ui ui = new Ui(Classes, Attris))
        {
            string project = Path.Combine(ui.Dir, "other");
            Directory.CreateDirectory(Path.Combine(project, "sys"));
            ui.Key(Keys.Control | Keys.P, project);
            Assert.Equal(ui.Read("detailclass.ini"), File.ReadAllText(Path.Combine(project, "sys", "detailclass.ini"), Ui.Gbk).Replace("\r\n", "\n"));
            Assert.Equal(ui.Read("classattri.ini"), File.ReadAllText(Path.Combine(project, "sys", "classattri.ini"), Ui.Gbk).Replace("\r\n", "\n"));
        }
    }
}
