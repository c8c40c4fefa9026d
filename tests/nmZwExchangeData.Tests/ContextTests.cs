/*
 * Fills the layer and colour combo contexts with records. It then checks the type each context
 * reports, its count and selection, and the record fields. For layers it also checks the handle to
 * the combo object.
 */
using System.Runtime.InteropServices;
using nmZwExchangeData;
using Xunit;

public class ContextTests
{
    [Fact]
    public void LayerAndColourContextsCarryRecordsSelectionAndComboHandle()
    {
        var layers = new ZwLayerInfoCtx();
        Assert.Equal(ZwExchangeDataCtx.eCtxType.eLayerComboCtx, layers.ctxType());
        var walls = new ZwLayerInfo();
        walls.setName("Walls");
        walls.setIsFrozen(true);
        layers.Records.Add(walls);
        layers.setCurSel(0);
        var combo = new object();
        layers.setLayerObject(combo);

        Assert.Equal(1, layers.count());
        Assert.Equal(0, layers.curSel());
        Assert.Equal("Walls", layers.Records[0].name());
        Assert.True(layers.Records[0].isFrozen());
        Assert.False(layers.Records[0].isLocked());
        // native code reaches the combo box through the handle
        Assert.Same(combo, GCHandle.FromIntPtr(layers.layerObject()).Target);

        var colors = new ZwColorComboInfoCtx();
        Assert.Equal(ZwExchangeDataCtx.eCtxType.eColorComboCtx, colors.ctxType());
        // A fresh colour context has no selection, which shows as -1.
        Assert.Equal(-1, colors.curSel());
        var red = new ZwColorComboInfo();
        red.setColorName("Red");
        red.setRed(255);
        colors.Records.Add(red);
        Assert.Equal(1, colors.count());
        Assert.Equal("Red", colors.Records[0].colorName());
        Assert.Equal(255, colors.Records[0].red());
        // Colour parts that were never set read as zero.
        Assert.Equal(0, colors.Records[0].blue());
    }
}
