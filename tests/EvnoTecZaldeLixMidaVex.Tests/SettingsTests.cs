using System.IO;
using System.Linq;
using EvnoTec.ZaldeLix.MidaVex;
using Xunit;

namespace EvnoTecZaldeLixMidaVex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ZextRoundTripKeepsDrawingsSelectionReportAndOutput()
        {
            string dir = Drawings.NewFolder();
            string drawing = Drawings.DoorsAndWindows(dir);
            var manager = Drawings.Extracted(drawing);
            manager.Report.AggregateIdenticalRows();
            manager.OutputSettings.OutputFlags = MidaVexOutputFlags.File | MidaVexOutputFlags.Table;
            manager.OutputSettings.FileName = Path.Combine(dir, "out.csv");
            manager.WizardSettings.PropertyNameAlias["WIDTH"] = "Width";
            string zext = Path.Combine(dir, "doors.zext");
            manager.Save(zext);

            Assert.True(MidaVexUtils.IsZextFileValid(zext));
            var loaded = MidaVexDataExtractionManager.FromFile(zext);
            var settings = loaded.DrawingDataExtractor.Settings;
            Assert.Equal(drawing, settings.DrawingList.Files.Single().ToString());
            Assert.Equal(new[] { "MidaVexBlockReferenceTypeDef.Door", "MidaVexBlockReferenceTypeDef.Window" }, settings.SelectedTypesAndProperties.Select(t => t.GlobalName));
            Assert.Equal(new[] { "MAKER", "WIDTH" }, settings.SelectedTypesAndProperties[0].PropertyMap.Keys.OrderBy(k => k));
            Assert.True(loaded.Report.InAggregateMode);
            Assert.Equal(MidaVexOutputFlags.File | MidaVexOutputFlags.Table, loaded.OutputSettings.OutputFlags);
            Assert.Equal("Width", loaded.WizardSettings.PropertyNameAlias["WIDTH"]);
        }

        [Fact]
        public void ZextThatIsNoSettingsFileIsInvalid()
        {
            string dir = Drawings.NewFolder();
            string bad = Path.Combine(dir, "bad.zext");
            File.WriteAllText(bad, "not xml");
            Assert.False(MidaVexUtils.IsZextFileValid(bad));
            Assert.False(MidaVexUtils.IsZextFileValid(Path.Combine(dir, "missing.zext")));
        }

        [Fact]
        public void LegacyZexTemplateIsRead()
        {
            string zex = Path.Combine(Drawings.NewFolder(), "old.zex");
            File.WriteAllText(zex, @"<DataExtraction>
  <OutputTableTitle>Doors</OutputTableTitle>
  <GroupMatchingRows>true</GroupMatchingRows>
  <ShowTotalRow>true</ShowTotalRow>
  <SelectedTypeNames><Item>Door</Item></SelectedTypeNames>
  <SelectedPropertyNames><Item>WIDTH</Item></SelectedPropertyNames>
  <PropertyAliases><Alias Name=""WIDTH"" Value=""Width"" /></PropertyAliases>
  <TotalColumns><Item>Count</Item></TotalColumns>
</DataExtraction>");
            var manager = new MidaVexDataExtractionManager();
            manager.FromZexFile(zex);

            Assert.True(manager.IsFromZex);
            var legacy = manager.LegacyExtractionSettings;
            Assert.Equal("Doors", manager.OutputSettings.TableTitle);
            Assert.True(legacy.GroupMatchingRows);
            Assert.True(legacy.ShowTotalRow);
            Assert.Equal(new[] { "Door" }, legacy.SelectedTypeNames);
            Assert.Equal(new[] { "WIDTH" }, legacy.SelectedPropertyNames);
            Assert.Equal("Width", legacy.PropertyAliases["WIDTH"]);
            Assert.Equal(new[] { "Count" }, legacy.TotalColumns);
            Assert.True(MidaVexUtils.IsZexFileValid(zex));
        }
    }
}
