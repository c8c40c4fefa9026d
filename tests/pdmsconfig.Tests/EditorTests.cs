/*
 * Drives Form1, which shows three pipe-separated data files in tabs of grids and saves them
 * through its context menu. Each test writes the files into its own temp root under temp/pdms. It
 * runs one InChild method in a child process whose exe sits in root/bin/x, so the form works from
 * there. After the child exits, the test reads the files back. Two inputs use \n line ends and one
 * uses \r\n, while every saved file here comes back with \r\n, so comparing texts shows which
 * files a save rewrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using pdmsconfig;
using Xunit;

public class EditorTests : IDisposable
{
    const string Color = "1|2\n3|5\n7|红\n";
    const string Comp = "ELBO,BEND,BW,BW,,|ELBW\r\nTEE,TEE,BW,BW,BW,|TEBW\r\n";
    const string Type = "ELBW|ELBO\nTEBW|TEE\n";
    /// <summary>
    /// A new root for each instance; xUnit makes one instance per test, so tests do not share
    /// files.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "pdmsconfig-" + Guid.NewGuid().ToString("N"));
    readonly string data;

    public EditorTests()
    {
        data = Path.Combine(root, "temp", "pdms");
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "coloridx.dat"), Color);
        File.WriteAllText(Path.Combine(data, "CompDataToSkey.dat"), Comp);
        File.WriteAllText(Path.Combine(data, "SkeyToType.dat"), Type);
    }

    public void Dispose() { Directory.Delete(root, true); }

    /// <summary>
    /// Every test uses the same exe folder under its own root.
    /// </summary>
    void Drive(string method) { ChildRun.Run(Path.Combine(root, "bin", "x"), typeof(InChild), method); }

    string Read(string file) { return File.ReadAllText(Path.Combine(data, file)); }

    // In the child process: Form1 as Main creates it, its tabs and its context menu
    public static class InChild
    {
        static Form1 form;

        static SuperTabControl Open(int tab)
        {
            form = new Form1();
            form.Show();
            var tabs = form.Controls.OfType<SuperTabControl>().Single();
            tabs.SelectedIndex = tab;
            return tabs;
        }

        static DataGridView View(SuperTabControl tabs, int tab)
        {
            // The grid is the first control inside the first control of the tab's page.
            return (DataGridView)tabs.Tabs[tab].AttachedControl.Controls[0].Controls[0];
        }

        static void Menu(int item)
        {
            // The menu is a private field, so it is read by reflection; items 0 to 3 are used here
            // as save current tab, save all, insert row and delete rows.
            var menu = (ContextMenuStrip)typeof(Form1).GetField("contextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            menu.Items[item].PerformClick();
        }

        static string[][] Cells(DataGridView view)
        {
            return view.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToArray();
        }

        public static void LoadShowsTheThreeTables()
        {
            var tabs = Open(0);
            Assert.Equal(new[] { "Color", "CompToSkey", "SkeyToType" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal(new[] { new[] { "1", "2" }, new[] { "3", "5" }, new[] { "7", "红" } }, Cells(View(tabs, 0)));
            // A CompDataToSkey line holds six comma fields and the skey after the pipe, so each
            // row has seven cells and empty fields show as "".
            Assert.Equal(new[] { new[] { "ELBO", "BEND", "BW", "BW", "", "", "ELBW" }, new[] { "TEE", "TEE", "BW", "BW", "BW", "", "TEBW" } }, Cells(View(tabs, 1)));
            Assert.Equal(new[] { new[] { "ELBW", "ELBO" }, new[] { "TEBW", "TEE" } }, Cells(View(tabs, 2)));
        }

        public static void EditAndSaveCurrentTab()
        {
            var tabs = Open(1);
            // Cell 5 is the sixth comma field, empty in the input, and the save writes it as
            // ",,SW|".
            View(tabs, 1).Rows[0].Cells[5].Value = "SW";
            Menu(0);
        }

        public static void EditTwoTabsAndSaveAll()
        {
            var tabs = Open(0);
            View(tabs, 0).Rows[1].Cells[1].Value = "6";
            View(tabs, 2).Rows[0].Cells[1].Value = "ELBOW";
            Menu(1);
        }

        public static void InsertAboveTheSelectedRowAndSave()
        {
            var view = View(Open(2), 2);
            view.ClearSelection();
            // With row 1 selected, the insert puts the new row at index 1 above TEBW, and the new
            // row is filled before saving.
            view.Rows[1].Selected = true;
            Menu(2);
            view.Rows[1].Cells[0].Value = "FLWN";
            view.Rows[1].Cells[1].Value = "FLAN";
            Menu(0);
        }

        public static void DeleteTheSelectedRowsAndSave()
        {
            var view = View(Open(0), 0);
            view.ClearSelection();
            view.Rows[0].Selected = true;
            // Rows 0 and 2 are both selected, so one delete removes both and leaves 3|5.
            view.Rows[2].Selected = true;
            Menu(3);
            Menu(0);
        }
    }

    [Fact]
    public void LoadShowsEachFileInItsTab()
    {
        Drive(nameof(InChild.LoadShowsTheThreeTables));
    }

    [Fact]
    public void SaveCurrentTabWritesOnlyItsFile()
    {
        Drive(nameof(InChild.EditAndSaveCurrentTab));
        Assert.Equal("ELBO,BEND,BW,BW,,SW|ELBW\r\nTEE,TEE,BW,BW,BW,|TEBW\r\n", Read("CompDataToSkey.dat"));
        // The untouched files keep their \n line ends, which shows that saving the current tab did
        // not rewrite them.
        Assert.Equal(Color, Read("coloridx.dat"));
        Assert.Equal(Type, Read("SkeyToType.dat"));
    }

    [Fact]
    public void SaveAllWritesTheThreeFiles()
    {
        Drive(nameof(InChild.EditTwoTabsAndSaveAll));
        Assert.Equal("1|2\r\n3|6\r\n7|红\r\n", Read("coloridx.dat"));
        // Comp already used \r\n, so it reads the same whether or not Save all rewrote it.
        Assert.Equal(Comp, Read("CompDataToSkey.dat"));
        Assert.Equal("ELBW|ELBOW\r\nTEBW|TEE\r\n", Read("SkeyToType.dat"));
    }

    [Fact]
    public void InsertRowGoesAboveTheSelectedRow()
    {
        Drive(nameof(InChild.InsertAboveTheSelectedRowAndSave));
        Assert.Equal("ELBW|ELBO\r\nFLWN|FLAN\r\nTEBW|TEE\r\n", Read("SkeyToType.dat"));
    }

    [Fact]
    public void DeleteRowsRemovesTheSelectedRows()
    {
        Drive(nameof(InChild.DeleteTheSelectedRowsAndSave));
        Assert.Equal("3|5\r\n", Read("coloridx.dat"));
    }
}
