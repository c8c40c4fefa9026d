/*
 * Drives the add-in's commands through Driver and checks their results. The constructor saves
 * every file in the add-in's config folder and copies the project's default config over them.
 * Dispose deletes files the tests added and restores the saved ones, unless KEEP_TMP is set.
 * Export tests write the ticked serial categories to LastSerialSet.txt, answer the save dialog and
 * read back the .eim. Import tests write a binary .eem of three geometry records and count the
 * DirectShapes created. The config test answers each editor window in turn and then reads the ini
 * files they saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Xunit;

namespace PrileDor.Tests
{
    /// <summary>The add-in's export, import and configuration commands run through the Revit host stand-in.</summary>
    public class AddinTests : IDisposable
    {
        /// <summary>
        /// Keyed by full path, so Dispose can tell the original files from the ones the tests
        /// added.
        /// </summary>
        readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();
        readonly string tmp = Path.Combine(Path.GetTempPath(), "prileDor-" + Guid.NewGuid().ToString("N"));

        public AddinTests()
        {
            Directory.CreateDirectory(tmp);
            foreach (string f in Directory.GetFiles(Driver.ConfigDir))
                saved[f] = File.ReadAllBytes(f);
            // Overwrite is on, so the defaults replace whatever an earlier run left in the config
            // folder.
            foreach (string f in Directory.GetFiles(Path.Combine(Driver.Root, "003_PrileDor", "config")))
                File.Copy(f, Path.Combine(Driver.ConfigDir, Path.GetFileName(f)), true);
        }

        public void Dispose()
        {
            // With KEEP_TMP set, both the changed config and the temporary folder are left for
            // inspection.
            if (Environment.GetEnvironmentVariable("KEEP_TMP") != null) return;
            foreach (string f in Directory.GetFiles(Driver.ConfigDir).Where(f => !saved.ContainsKey(f)))
                File.Delete(f);
            foreach (var kv in saved)
                File.WriteAllBytes(kv.Key, kv.Value);
            if (Environment.GetEnvironmentVariable("KEEP_TMP") == null) Directory.Delete(tmp, true);
        }

        /// <summary>Exports the sample model: ticks the given categories, closes SerialSetForm and saves to an .eim.</summary>
        Eim Export(params string[] serialCategories)
        {
            // One category per CRLF line; with no arguments, the file is empty.
            Driver.WriteConfig("LastSerialSet.txt", string.Join("\r\n", serialCategories));
            string eim = Path.Combine(tmp, "out.eim");
            // A file dialog gets the .eim path typed in; every other window, such as the category
            // picker, is just closed.
            Driver.Run("PrileDorExport", Document.Open(Driver.Data("sample.model")), f =>
            {
                FileDialog d = Driver.FileDialogOf(f);
                if (d != null) Driver.Choose(d, eim);
                else f.Close();
            });
            return Eim.Read(eim);
        }

        [Fact]
        public void StructExportWritesMappedParametersAndInsertionPoints()
        {
            Eim eim = Export();
            Assert.Equal("sample.model", eim.Project);
            Assert.Contains(eim.Families, f => f.SequenceEqual(new[] { "Column-Rect", "struct", "arcolumn_rect" }));
            var column = eim.Elements["Column-Rect"].Single();
            Assert.Equal(600, (double)column["W"], 6);
            Assert.Equal(3048, (double)column["L"], 6);
            Assert.Equal("C1", column["Comments"]);
            // Coordinates are compared element by element within 1e-6.
            Assert.Equal(new[] { 304.8, 304.8, 0 }, (double[])column["InsPt"], new Close());
            var pipe = eim.Elements["Pipe-Steel"].Single();
            Assert.Equal(152.4, (double)pipe["D"], 6);
            Assert.Equal(new[] { 1524, 0, 304.8 }, (double[])pipe["InsPt"], new Close());
            Assert.Equal(new[] { 1.0, 0, 0 }, (double[])pipe["InsDir"], new Close());
        }

        [Fact]
        public void SerialExportFitsACylinderToThePipeAndPlatesToTheBox()
        {
            // An empty Map.ini leaves the families unmapped, and the test expects the ticked
            // categories to be exported as serial.
            Driver.WriteConfig("Map.ini", "");
            Eim eim = Export("OST_PipeCurves", "OST_StructuralColumns");
            Assert.Contains(eim.Families, f => f.SequenceEqual(new[] { "Pipe-Steel", "serial" }));
            var pipe = eim.Elements["Pipe-Steel"].Single();
            Assert.Equal("OST_PipeCurves", pipe["revitCategory"]);
            // The pipe is expected to yield a single record geo0 of eight numbers, with no geo1.
            Assert.Equal(new[] { 0, 1524, 0, 304.8, 4572, 0, 304.8, 76.2 }, (double[])pipe["geo0"], new Close());
            Assert.False(pipe.ContainsKey("geo1"));
            var column = eim.Elements["Column-Rect"].Single();
            // The column is expected to yield six geo records, each equal to { 3, 5 }.
            Assert.Equal(6, column.Keys.Count(k => k.StartsWith("geo")));
            Assert.All(column.Where(kv => kv.Key.StartsWith("geo")), kv => Assert.Equal(new double[] { 3, 5 }, (double[])kv.Value));
        }

        [Fact]
        public void SerialExportLeavesOutCategoriesThatAreNotTicked()
        {
            Driver.WriteConfig("Map.ini", "");
            Eim eim = Export("OST_PipeCurves");
            Assert.True(eim.Elements.ContainsKey("Pipe-Steel"));
            Assert.False(eim.Elements.ContainsKey("Column-Rect"));
        }

        [Fact]
        public void PolyfaceExportTriangulatesEveryFace()
        {
            // Maps both families to the polyface class, so the export writes triangulated faces
            // instead of serial shapes.
            Driver.WriteConfig("Map.ini", "[Column-Rect]\r\nclass=polyface\r\nskey=box\r\n\r\n[Pipe-Steel]\r\nclass=polyface\r\nskey=pipe\r\n");
            Eim eim = Export();
            Assert.Contains(eim.Families, f => f.SequenceEqual(new[] { "Pipe-Steel", "polyface" }));
            var column = eim.Elements["Column-Rect"].Single();
            var geos = column.Where(kv => kv.Key.StartsWith("geo")).Select(kv => (double[])kv.Value).ToList();
            Assert.Equal(6, geos.Count);
            // The box column gives six geo records, each { 5, 4, 2 }; the pipe gives four.
            Assert.All(geos, g => Assert.Equal(new double[] { 5, 4, 2 }, g));
            var pipe = eim.Elements["Pipe-Steel"].Single();
            Assert.Equal(4, pipe.Keys.Count(k => k.StartsWith("geo")));
        }

        /// <summary>An .eem: the first run's end, then records (tag, payload), then the ENDE trailer.</summary>
        static void WriteEem(string path, bool trailer)
        {
            // BinaryWriter's text encoding is GB2312, which also applies to the char[] trailer
            // written at the end.
            var gb = Encoding.GetEncoding("GB2312");
            using (var bw = new BinaryWriter(File.Create(path), gb))
            {
                // A tag is its GB2312 byte count as an int, followed by those bytes.
                void Tag(string t) { bw.Write(gb.GetByteCount(t)); bw.Write(gb.GetBytes(t)); }
                void Vec(double x, double y, double z) { bw.Write(x); bw.Write(y); bw.Write(z); }
                // The stream opens with the int.MaxValue marker that the summary calls the first
                // run's end.
                bw.Write(int.MaxValue);
                // Each shape writes its type code, its vectors and numbers, then a 0. The import
                // test expects them to come out as two extrusions and one swept blend.
                Action[] shapes =
                {
                    () => { bw.Write(0); Vec(0, 0, 0); Vec(0, 0, 1000); bw.Write(50.0); bw.Write(0); },
                    () => { bw.Write(1); Vec(2000, 0, 0); Vec(1, 0, 0); Vec(0, 1, 0); Vec(300, 200, 100); bw.Write(0); },
                    () => { bw.Write(17); Vec(0, 5000, 0); Vec(1000, 5000, 0); Vec(0, 0, 1); bw.Write(Math.PI / 2); bw.Write(100.0); bw.Write(100.0); bw.Write(0); },
                };
                for (int i = 0; i < shapes.Length; i++)
                {
                    Tag("OBJID:");
                    // Object ids 1 to 3 are expected back as ApplicationDataId values "Pelrilin:1"
                    // to "Pelrilin:3".
                    bw.Write((ulong)(i + 1));
                    Tag("GEO:");
                    bw.Write(1);
                    shapes[i]();
                    // int.MaxValue separates the records and 0 follows the last one.
                    bw.Write(i < shapes.Length - 1 ? int.MaxValue : 0);
                }
                // Without these four characters, the import is expected to reject the file and add
                // nothing.
                if (trailer) bw.Write("ENDE".ToCharArray());
            }
        }

        Document Import(string eem)
        {
            Document doc = Document.Open(Driver.Data("sample.model"));
            // Only the file dialog is answered here; other windows stay open.
            Driver.Run("PrileDorImport", doc, f =>
            {
                FileDialog d = Driver.FileDialogOf(f);
                if (d != null) Driver.Choose(d, eem);
            });
            return doc;
        }

        [Fact]
        public void ImportAddsOneDirectShapePerGeometryRecord()
        {
            string eem = Path.Combine(tmp, "in.eem");
            WriteEem(eem, true);
            Document doc = Import(eem);
            var shapes = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>().ToList();
            Assert.Equal(new[] { "Pelrilin:1", "Pelrilin:2", "Pelrilin:3" }, shapes.Select(s => s.ApplicationDataId));
            var kinds = shapes.Select(s => s.get_Geometry(new Options()).OfType<Solid>().Single().Kind).ToList();
            Assert.Equal(new[] { "extrusion", "extrusion", "sweptblend" }, kinds);
            // The 50 mm radius and 1000 mm height are divided by 304.8 to convert millimetres to
            // feet, Revit's internal length unit. The solid's volume may be up to 2% below this
            // cylinder.
            double cylinder = Math.PI * Math.Pow(50 / 304.8, 2) * (1000 / 304.8);
            Assert.InRange(shapes[0].get_Geometry(new Options()).OfType<Solid>().Single().Volume, cylinder * 0.98, cylinder);
            Assert.Equal("PelrilinModel", doc.GetElement(shapes[0].GetTypeId()).Name);
        }

        [Fact]
        public void ImportOfAFileWithoutTrailerAddsNothing()
        {
            string eem = Path.Combine(tmp, "bad.eem");
            WriteEem(eem, false);
            var output = new StringWriter();
            TextWriter stdout = Console.Out;
            // Console output is captured so the validation message can be checked.
            Console.SetOut(output);
            try
            {
                Document doc = Import(eem);
                Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)));
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave Console writing into
                // the StringWriter.
                Console.SetOut(stdout);
            }
            Assert.Contains("文件校验失败", output.ToString());
        }

        static void Click(Control parent, string text)
        {
            // Single throws unless exactly one button carries the text.
            parent.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        [Fact]
        public void ConfigEditorsSaveIntoTheIniFiles()
        {
            // The editors are opened in this order, one per pass of the settings window.
            var editors = new Queue<string>(new[] { "MAPRULE", "ORDER", "MAP" });
            Driver.Run("PrileDorConfig", Document.Open(Driver.Data("sample.model")), f =>
            {
                // Forms are matched by type name, since the test does not reference the add-in's
                // form types.
                switch (f.GetType().Name)
                {
                    case "MapRuleFrm":
                        ((TextBox)f.GetType().GetField("newtb").GetValue(f)).Text = "\r\n[beam_x]\r\nL=INSTANCE_LENGTH_PARAM\r\n";
                        f.Close();
                        break;
                    case "OrderFrm":
                        var lst = (ListBox)f.GetType().GetField("lst").GetValue(f);
                        // Moving the second entry up and saving is expected to give Pipe-Steel
                        // order 0 and Column-Rect order 1.
                        lst.SelectedIndex = 1;
                        Click(f, "上移");
                        Click(f, "保存");
                        f.Close();
                        break;
                    case "MapUserFrm":
                        var tb = (TextBox)f.GetType().GetField("tb").GetValue(f);
                        var dgv = (DataGridView)f.GetType().GetField("dgv").GetValue(f);
                        var ms = (MenuStrip)f.GetType().GetField("ms").GetValue(f);
                        // Names two families, runs the first menu item, sets a skey cell and saves
                        // with the second item; Slab-New is expected in Map.ini with skey
                        // plat_plines.
                        tb.Text = "Column-Rect\r\nSlab-New";
                        ms.Items[0].PerformClick();
                        dgv.Rows[0].Cells[1].Value = "plat_plines";
                        ms.Items[1].PerformClick();
                        f.Close();
                        break;
                    case "Form" when f.Text == "导出设置":
                        // One editor at a time, as a user would; the window closes after the last.
                        if (Application.OpenForms.Count == 1)
                        {
                            if (editors.Count > 0)
                                Click(f, editors.Dequeue());
                            else
                                f.Close();
                        }
                        // Clearing the "answered" mark makes Driver's timer pass this window to
                        // the answer again on a later tick, once the editor closes.
                        f.Tag = null;
                        break;
                    default:
                        f.Close();
                        break;
                }
            });
            Assert.EndsWith("[beam_x]\r\nL=INSTANCE_LENGTH_PARAM\r\n", Driver.ReadConfig("MapRule.ini"));
            string map = Driver.ReadConfig("Map.ini");
            Assert.Matches(@"\[Pipe-Steel\][^\[]*order=0", map);
            Assert.Matches(@"\[Column-Rect\][^\[]*order=1", map);
            Assert.Matches(@"\[Slab-New\][^\[]*skey=plat_plines", map);
            Assert.Contains("HOST_AREA_COMPUTED=GET", Driver.ReadConfig("RevitParam.ini"));
        }
    }

    /// <summary>
    /// Treats doubles closer than 1e-6 as equal. The constant hash means near-equal values never
    /// differ by hash code, so only Equals decides.
    /// </summary>
    class Close : IEqualityComparer<double>
    {
        public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
        public int GetHashCode(double d) => 0;
    }
}
