using ZwGeoManaged;
using Xunit;

/// <summary>
/// The managed facades read and change state of the host map module, which Module1 holds in static
/// members, so each assert checks one facade call against that state.
/// </summary>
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
}
