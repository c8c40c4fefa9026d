/*
 * Drives the options dialog end to end in a child process. The constructor writes three things
 * under Root: a meta XML whose elements give each group's controls and their types, an output XML
 * holding the current values, and two template files made of '|'-separated text lines; it also
 * copies the preview sample drawings into Root/bin. Each Fact calls Drive, which runs one InChild
 * method in a child process with Root/bin as its location. There, RunMain invokes the private
 * Program.Main with an argument string pointing at these files, and a one-shot timer inspects or
 * edits the form once it is up. For OK and Cancel, the host starts ReadPipe first, then checks the
 * line it receives and the contents of out.xml.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using QualeVio;
using QualeVio.DWG;
using Xunit;

public class DialogTests : IDisposable
{
    /// <summary>
    /// Each type attribute (enable, number, check, edit, option, csvmap, file, par) appears exactly
    /// once, which is why the child tests can use Single() per control class.
    /// </summary>
    const string Meta = @"<?xml version=""1.0"" encoding=""utf-8""?>
<options>
  <text name=""文字"">
    <on name=""启用文字"" type=""enable""/>
    <height name=""字高"" type=""number""/>
    <bold name=""加粗"" type=""check""/>
    <font name=""字体"" type=""edit""/>
    <align name=""对齐"" type=""option""><item name=""左"" value=""left""/><item name=""中"" value=""center""/></align>
  </text>
  <!-- a comment between groups -->
  <dim name=""标注"">
    <offset name=""偏移"" type=""csvmap"" csvmap=""x,y""/>
    <template name=""图框"" type=""file"" filter=""DWG|*.dwg""/>
    <prefix name=""前缀"" type=""par""/>
  </dim>
</options>";
    /// <summary>
    /// The enable state is the group's value attribute, height and prefix are attributes of their
    /// group, and the csvmap "x,y" turns into the x and y attributes of offset.
    /// </summary>
    const string Out = @"<?xml version=""1.0"" encoding=""utf-8""?>
<options>
  <text value=""true"" height=""2.5"">
    <bold name=""加粗"" value=""false"" />
    <font name=""字体"" value=""仿宋"" />
    <align value=""left"" />
  </text>
  <dim value=""true"" prefix=""A-"">
    <offset x=""1"" y=""2"" />
    <template value="""" />
  </dim>
</options>";

    /// <summary>
    /// xUnit builds a new instance for each test, so this same path is recreated by the constructor
    /// and deleted by Dispose around every test.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "qualevio-" + Guid.NewGuid().ToString("N"));

    public DialogTests()
    {
        Directory.CreateDirectory(Path.Combine(Root, "templates", "sub"));
        File.WriteAllText(Path.Combine(Root, "in.xml"), Meta);
        File.WriteAllText(Path.Combine(Root, "out.xml"), Out);
        // These templates are plain text lines, and the Ctrl+P test expects the textstyle and
        // dimstyle entries of A3.dwg to be listed from them.
        File.WriteAllText(Path.Combine(Root, "templates", "A3.dwg"), "textstyle|Standard|txt.shx\ntextstyle|HZ|gbcbig.shx\ndimstyle|ISO-25\nmtext|HZ|title\n");
        File.WriteAllText(Path.Combine(Root, "templates", "sub", "A4.dwg"), "textstyle|Standard|txt.shx\ndimstyle|GB\n");
        // The sample drawings of the style previews, beside the program
        Directory.CreateDirectory(Path.Combine(Root, "bin"));
        // text.dwg and Dim.dwg must be present in the test output folder, or the constructor
        // throws and every test fails.
        foreach (var f in new[] { "text.dwg", "Dim.dwg" }) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(Root, "bin", f));
    }

    public void Dispose() { Directory.Delete(Root, true); }

    /// <summary>
    /// The client waits up to 60000 ms for the pipe server and returns only the first line written.
    /// </summary>
    static Task<string> ReadPipe()
    {
        return Task.Run(() =>
        {
            using (var pipe = new NamedPipeClientStream(".", "NetXmlDialog", PipeDirection.InOut))
            {
                pipe.Connect(60000);
                return new StreamReader(pipe).ReadLine();
            }
        });
    }

    void Drive(string method)
    {
        ChildRun.Run(Path.Combine(Root, "bin"), typeof(InChild), method);
    }

    string OutXml() { return File.ReadAllText(Path.Combine(Root, "out.xml")); }

    // In the child process: Program.Main with the host's arguments, the dialog driven from a timer
    public static class InChild
    {
        static string Info(bool templates)
        {
            // Going up two directory levels from the executable gives Root, but only when the
            // child's executable sits directly in Root/bin.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(Application.ExecutablePath));
            // Six '|'-separated fields: the meta path, the output path, a fixed text, root, the
            // templates folder, and either the templates folder again or an empty last field.
            return string.Join("|", Path.Combine(root, "in.xml"), Path.Combine(root, "out.xml"), "选项", root, Path.Combine(root, "templates"),
                templates ? Path.Combine(root, "templates") : "");
        }

        static void RunMain(bool templates, Action<Form1> act)
        {
            var timer = new Timer { Interval = 500 };
            // The handler stops the timer first so the action runs once. Any exception, including
            // a failed Assert, is printed to stderr and ends the process with code 1.
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                try { act(Application.OpenForms.OfType<Form1>().Single()); }
                catch (Exception ex) { Console.Error.WriteLine(ex); Environment.Exit(1); }
            };
            timer.Start();
            // A WinForms timer ticks only on a thread that pumps messages, so the action can run
            // only once Main starts its message loop.
            typeof(Form1).Assembly.GetType("QualeVio.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { "x", Info(templates) } });
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static T[] All<T>(Control c)
        {
            // Collects the matching direct children first and then recurses into every child, so
            // controls nested inside group boxes are found too.
            return c.Controls.OfType<T>().Concat(c.Controls.Cast<Control>().SelectMany(All<T>)).ToArray();
        }

        public static void ShowsGroupsAndValues()
        {
            RunMain(false, form =>
            {
                Assert.Equal(new[] { "文字", "标注" }, All<XmlGroupButton>(form).Select(b => b.Text));
                Assert.Equal(new[] { "文字", "标注" }, All<XmlGroupBox>(form).Select(b => b.Text));
                Assert.True(All<XmlGroupCheckBox>(form).Single().Checked);
                Assert.Equal(2.5m, All<XmlGroupNumeric>(form).Single()._Num.Value);
                Assert.False(All<XmlCheckBox>(form).Single().Checked);
                Assert.Equal("仿宋", All<XmlEdit>(form).Single().t.Text);
                // The saved value "left" appears as its item name "左".
                Assert.Equal("左", All<XmlOptionBox>(form).Single().c.Text);
                // The x and y attributes, 1 and 2, are joined into a single comma-separated text.
                Assert.Equal("1,2", All<XmlCsvMap>(form).Single().t.Text);
                Assert.Equal("", All<XmlSelectFileControl>(form).Single().t.Text);
                Assert.Equal("A-", All<XmlParBox>(form).Single().t.Text);
                Application.Exit();
            });
        }

        public static void EditsAndOk()
        {
            RunMain(false, form =>
            {
                var number = All<XmlGroupNumeric>(form).Single()._Num;
                number.Text = "150";
                // Typing 150 is expected to come back as 100, the clamped value that the OK test
                // later finds saved as height.
                Assert.Equal(100m, number.Value);
                All<XmlCheckBox>(form).Single().Checked = true;
                All<XmlEdit>(form).Single().t.Text = "黑体";
                // Index 1 is the second item, "中", whose value "center" is what gets saved.
                All<XmlOptionBox>(form).Single().c.SelectedIndex = 1;
                All<XmlCsvMap>(form).Single().t.Text = "3,4";
                All<XmlParBox>(form).Single().t.Text = "B-";
                var file = All<XmlSelectFileControl>(form).Single();
                string root = Path.GetDirectoryName(Path.GetDirectoryName(Application.ExecutablePath));
                // SetPath is expected to return true for this existing template file.
                Assert.True(file.SetPath(Path.Combine(root, "templates", "A3.dwg")));
                Field<Button>(form, "OkBtn").PerformClick();
            });
        }

        public static void EditsAndCancel()
        {
            RunMain(false, form =>
            {
                All<XmlEdit>(form).Single().t.Text = "黑体";
                // Cancel runs after an edit, so the host can show that the edit was not written to
                // out.xml.
                Field<Button>(form, "CloseBtn").PerformClick();
            });
        }

        public static void CtrlPShowsTheTemplates()
        {
            RunMain(true, form =>
            {
                Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == "当前设置可通过Ctrl+P预览图框文件样式");
                // Calls the private key handler directly with Ctrl+P instead of sending real
                // keystrokes.
                typeof(Form1).GetMethod("Form1_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, new KeyEventArgs(Keys.Control | Keys.P) });
                var preview = Application.OpenForms.OfType<DwgPreview>().Single();
                Assert.True(preview.Visible);
                Assert.Equal(new[] { "A3.dwg", Path.Combine("sub", "A4.dwg") },
                    preview.AllDwgFile.Items.Cast<string>().Select(f => f.Substring(f.IndexOf("templates") + 10)));
                Assert.Equal(new[] { "Standard", "HZ" }, Field<ListView>(preview, "TextStyleView").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.Equal(new[] { "ISO-25" }, Field<ListView>(preview, "DimStyleView").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.Equal(new[] { "txt.shx", "gbcbig.shx" }, Field<ListView>(preview, "listView1").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
                Application.Exit();
            });
        }
    }

    [Fact]
    public void BuildsTheDialogFromTheMetaXml()
    {
        Drive(nameof(InChild.ShowsGroupsAndValues));
    }

    [Fact]
    public async Task OkSavesTheOutputXmlAndReportsOk()
    {
        // The reader starts before the child, so the pipe client is already trying to connect when
        // the dialog sends its message.
        var message = ReadPipe();
        Drive(nameof(InChild.EditsAndOk));
        Assert.Equal("close|ok", await message);
        var saved = new XmlDocument();
        saved.Load(Path.Combine(Root, "out.xml"));
        Func<string, string> at = xpath => saved.SelectSingleNode(xpath).Value;
        // The numeric value goes back onto the group element as its height attribute.
        Assert.Equal("100", at("/options/text/@height"));
        Assert.Equal("true", at("/options/text/bold/@value"));
        Assert.Equal("黑体", at("/options/text/font/@value"));
        Assert.Equal("center", at("/options/text/align/@value"));
        Assert.Equal("3", at("/options/dim/offset/@x"));
        Assert.Equal("4", at("/options/dim/offset/@y"));
        Assert.Equal(Path.Combine(Root, "templates", "A3.dwg"), at("/options/dim/template/@value"));
        Assert.Equal("B-", at("/options/dim/@prefix"));
    }

    [Fact]
    public async Task CancelReportsWithoutSaving()
    {
        var message = ReadPipe();
        Drive(nameof(InChild.EditsAndCancel));
        Assert.Equal("close|cancel", await message);
        // The whole file text must still equal the original, not just the edited attribute.
        Assert.Equal(Out, OutXml());
    }

    [Fact]
    public void CtrlPOpensThePreviewOfTheTemplates()
    {
        Drive(nameof(InChild.CtrlPShowsTheTemplates));
    }
}
