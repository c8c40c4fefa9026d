using System.Data;
using System.Linq;
using EvnoTec.ZaldeLix.MidaVex;
using Xunit;

namespace EvnoTecZaldeLixMidaVex.Tests
{
    public class ExtractionTests
    {
        [Fact]
        public void CollectFindsEachBlockWithItsAttributes()
        {
            var manager = Drawings.Collected(Drawings.DoorsAndWindows(Drawings.NewFolder()));
            var types = manager.DrawingDataExtractor.AllTypesAndPropertiesMap;
            var door = types[MidaVexBlockReferenceTypeDef.GetKeyName("Door")];
            Assert.True(door.IsInUse);
            Assert.Contains("WIDTH", door.PropertyMap.Keys);
            Assert.Contains("MAKER", door.PropertyMap.Keys);
            Assert.True(types.ContainsKey("AcDbLine"));
        }

        [Fact]
        public void ExtractGivesOneRowPerBlockWithCountsAndValues()
        {
            var manager = Drawings.Extracted(Drawings.DoorsAndWindows(Drawings.NewFolder()));
            var raw = manager.DrawingDataExtractor.ExtractedData;
            Assert.Equal(3, raw.Rows.Count);
            manager.Report.AggregateIdenticalRows();
            var result = manager.Report.CreateTable();
            var rows = result.Rows.Cast<DataRow>().Select(r => string.Join("|", result.Columns.Cast<DataColumn>().Select(c => r[c].ToString()))).OrderBy(x => x).ToList();
            Assert.Equal(new[] { "Object count|Object Type|WIDTH|MAKER" }, new[] { string.Join("|", result.Columns.Cast<DataColumn>().Select(c => c.Caption)) });
            Assert.Equal(new[] { "1|Window|1500|", "2|Door|900|ACME" }, rows);
        }
    }
}
