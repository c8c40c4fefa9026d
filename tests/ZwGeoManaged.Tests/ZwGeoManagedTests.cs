using System.IO;
using ZwGeoManaged;
using Xunit;

public class ZwGeoManagedTests
{
    [Fact]
    public void FacadesAskAndTellTheHostMapModule()
    {
        Module1.ModelSpace = false;
        Module1.TopDownView = true;
        Module1.PartialQueryCount = 4;
        Assert.False(ZwGeoCmdsUtilManaged.IsInModelSpace());
        Assert.True(ZwGeoCmdsUtilManaged.IsTopDownView());
        Assert.Equal(4, ZwMapServiceUtilityManaged.GetCounter());

        ZwMapServiceUtilityManaged.SetTiandituWaterMarkVisible(false);
        Assert.False(Module1.TiandituWaterMarkVisible);
        int refreshes = Module1.MapRefreshCount;
        ZwMapServiceUtilityManaged.RefreshAllMaps();
        Assert.Equal(refreshes + 1, Module1.MapRefreshCount);
    }

    [Fact]
    public void CustomServiceConfigFileKeepsWhatWasWritten()
    {
        string file = Path.GetTempFileName();
        try
        {
            var info = new MapCustomServiceInfoManaged { ServiceName = "Intranet map", ServiceUrl = "http://localhost/wms", IsRevertYAxis = true, MaxLevel = 18 };
            info.ExtraData.Add("offline");
            ZwGeoConfigFileManaged.WriteCustomServiceInfo(file, info);

            MapCustomServiceInfoManaged read = ZwGeoConfigFileManaged.ReadCustomServiceInfo(file);
            Assert.Equal("Intranet map", read.ServiceName);
            Assert.Equal("http://localhost/wms", read.ServiceUrl);
            Assert.True(read.IsRevertYAxis);
            Assert.Equal(-1, read.MinLevel);
            Assert.Equal(18, read.MaxLevel);
            Assert.Equal(new[] { "offline" }, read.ExtraData);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
