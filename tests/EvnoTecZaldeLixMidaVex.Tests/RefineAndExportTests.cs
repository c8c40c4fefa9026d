using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.MidaVex;
using Xunit;

namespace EvnoTecZaldeLixMidaVex.Tests
{
    public class RefineAndExportTests
    {
        private static MidaVexRefineDataTable Report(out DataTable result)
        {
            var report = Drawings.Extracted(Drawings.DoorsAndWindows(Drawings.NewFolder())).Report;
            result = report.CreateTable();
            return report;
        }

        private static string[] Column(MidaVexRefineDataTable report, string globalName)
        {
            var view = report.ReportView;
            return Enumerable.Range(0, view.Count).Select(i => view[i][globalName].ToString()).ToArray();
        }

        [Fact]
        public void LinearUnitFormatsGiveTheDistanceWithTheFormatsPrecision()
        {
            Assert.Equal("1234.57", MidaVexRefineDataTable.ApplyFormat(1234.5678, new MidaVexFormatInfo { Format = "%lu6%pr2" }));
            Assert.Equal("12.500", MidaVexRefineDataTable.ApplyFormat(12.5, new MidaVexFormatInfo { Format = "%lu4%pr3" }));
        }

        [Fact]
        public void SortOrdersTheViewByAColumn()
        {
            var report = Report(out _);
            report.UpdateSortString("ZcDxObjectTypeName", false);
            report.ReportView.Sort = report.SortSpecification;
            Assert.Equal(new[] { "Window", "Door", "Door" }, Column(report, "ZcDxObjectTypeName"));
            report.UpdateSortString("ZcDxObjectTypeName", true);
            report.ReportView.Sort = report.SortSpecification;
            Assert.Equal(new[] { "Door", "Door", "Window" }, Column(report, "ZcDxObjectTypeName"));
        }

        [Fact]
        public void FilterKeepsMatchingRowsAndRefusesOneTheViewCannotEvaluate()
        {
            var report = Report(out _);
            // A new report merges identical rows; the refine step applies that when it opens.
            report.AggregateIdenticalRows();
            int width = report.IndexOf("WIDTH");
            Assert.True(report.AddFilter(width, "[WIDTH] = '1500'"));
            Assert.Equal(new[] { "Window" }, Column(report, "ZcDxObjectTypeName"));
            Assert.False(report.AddFilter(width, "[NOSUCH] = 1"));
            Assert.Equal(new[] { "Window" }, Column(report, "ZcDxObjectTypeName"));
            report.RemoveFilter(width);
            Assert.False(report.HasFilters());
            Assert.Equal(new[] { "Door:2", "Window:1" }, Column(report, "ZcDxObjectTypeName").Zip(Column(report, "ZcDxCount"), (n, c) => n + ":" + c).OrderBy(x => x));
        }

        [Fact]
        public void MergingIdenticalRowsCountsThemAndCanBeUndone()
        {
            var report = Report(out _);
            report.AggregateIdenticalRows();
            Assert.Equal(new[] { "2", "1" }, Enumerable.Range(0, report.ReportView.Count).Select(i => report.ReportView[i]["ZcDxCount"].ToString()).OrderByDescending(x => x));
            report.UnAggregateIdenticalRows();
            Assert.Equal(3, report.ReportView.Count);
        }

        [Fact]
        public void SumCombineModeMergesRowsThatDifferInANumberAndAddsItUp()
        {
            string dir = Drawings.NewFolder(), drawing = Path.Combine(dir, "lines.dwg");
            var db = new Database(true, true);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                ms.AppendEntity(new Line(Point3d.Origin, new Point3d(3, 4, 0)));
                ms.AppendEntity(new Line(Point3d.Origin, new Point3d(6, 8, 0)));
                tr.Commit();
            }
            db.SaveAs(drawing, DwgVersion.Current);
            var manager = Drawings.Collected(drawing);
            var extractor = manager.DrawingDataExtractor;
            extractor.Settings.SetSelectedTypesAndProperties(extractor.AllTypesAndPropertiesMap, new List<string> { "AcDbLine" }, new List<string> { "Layer", "Length" });
            Assert.True(extractor.ExtractPropertyData(dir));
            var report = manager.Report;
            report.Create(extractor.ExtractedData, extractor.Settings.SelectedTypesAndProperties);
            report.AggregateIdenticalRows();
            Assert.Equal(2, report.ReportView.Count);
            // Only a number can be summed: a text column stays separate.
            report[report.IndexOf("Layer")].CombineMode = MidaVexCombineMode.Sum;
            Assert.Equal(MidaVexCombineMode.Separate, report[report.IndexOf("Layer")].CombineMode);
            report[report.IndexOf("Length")].CombineMode = MidaVexCombineMode.Sum;
            var result = report.CreateTable();
            Assert.Equal(new[] { "2|Line|0|15.0000" }, result.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void FooterSumsACountColumn()
        {
            var report = Report(out _);
            int count = report.GetCountColIndex();
            report.AddFooter(count, MidaVexSubTotalMode.Sum);
            Assert.True(report.HasSubTotalRow);
            var result = report.CreateTable();
            Assert.Equal("3", result.Rows[result.Rows.Count - 1][0].ToString());
            report.RemoveFooter(count);
            Assert.False(report.HasSubTotalRow);
        }

        [Fact]
        public void ExportWritesCsvTxtAndXlsx()
        {
            Report(out var table);
            string dir = Drawings.NewFolder();
            MidaVexExportFileUtils.SaveDataTableToFile(Path.Combine(dir, "r.csv"), table, MidaVexExportFileUtils.FileType.csv, true);
            MidaVexExportFileUtils.SaveDataTableToFile(Path.Combine(dir, "r.txt"), table, MidaVexExportFileUtils.FileType.txt, true);
            MidaVexExportFileUtils.SaveDataTableToFile(Path.Combine(dir, "r.xlsx"), table, MidaVexExportFileUtils.FileType.xlsx, true);

            var csv = File.ReadAllLines(Path.Combine(dir, "r.csv"));
            Assert.Equal("Object count,Object Type,WIDTH,MAKER", csv[0].TrimStart('\uFEFF'));
            Assert.Contains("1,Door,900,ACME", csv);
            Assert.Contains("1\tWindow\t1500\t", File.ReadAllLines(Path.Combine(dir, "r.txt")));
            using (var zip = ZipFile.OpenRead(Path.Combine(dir, "r.xlsx")))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                string xml = sheet.ReadToEnd();
                Assert.Contains(">Window<", xml);
                Assert.Contains(">1500<", xml);
            }
        }
    }
}
