using System;
using System.IO;
using System.Linq;
using DallaRel;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Geometry;
using Xunit;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

public class DimOrdinateCommandTests : IDisposable
{
    private readonly string m_drawing = Path.GetTempFileName();

    public DimOrdinateCommandTests()
    {
        File.WriteAllText(m_drawing, "# empty drawing\n");
        Application.DocumentManager.Open(m_drawing);
        Application.SetSystemVariable("DIMLAYER", ".");
        Application.SetSystemVariable("CVPORT", 2);
        DimOrdinateBlock.DefaultOpt = null;
        new PlugInApplication().Initialize();
    }

    public void Dispose()
    {
        File.Delete(m_drawing);
    }

    private static Database Db
    {
        get { return HostApplicationServices.WorkingDatabase; }
    }

    // Runs the command with the answers given, one a line.
    private static void Run(string answers)
    {
        Editor.Input = new StringReader(answers);
        Editor.Output = new StringWriter();
        new DimOrdinateCommand().DimOrdinate();
    }

    private static BlockReference[] Labels(string space)
    {
        var btr = (BlockTableRecord)((BlockTable)Db.BlockTableId.GetObject(OpenMode.ForRead))[space].GetObject(OpenMode.ForRead);
        return btr.Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForRead)).OfType<BlockReference>().ToArray();
    }

    private static Entity[] Entities(BlockReference label)
    {
        var block = (BlockTableRecord)label.BlockTableRecord.GetObject(OpenMode.ForRead);
        return block.Cast<ObjectId>().Select(id => (Entity)id.GetObject(OpenMode.ForRead)).ToArray();
    }

    private static void SetOptions(Matrix3d dimCS, Action<DimOrdinateOption> change)
    {
        DimOrdinateBlock.DefaultOpt = new DimOrdinateOption(Db, dimCS) { Decimal = 1 };
        change(DimOrdinateBlock.DefaultOpt);
    }

    [Fact]
    public void LabelIsAnAnonymousBlockWithLeaderTextsOnTheDimLayerAndXData()
    {
        var current = (LayerTableRecord)Db.Clayer.GetObject(OpenMode.ForWrite);
        current.ColorIndex = 3;
        Application.SetSystemVariable("DIMLAYER", "DIM");

        Run("10.5,20.25,0\n30,40,0\n");

        BlockReference label = Labels(BlockTableRecord.ModelSpace).Single();
        Assert.Equal(new Point3d(30, 40, 0), label.Position);
        Assert.True(((BlockTableRecord)label.BlockTableRecord.GetObject(OpenMode.ForRead)).IsAnonymous);
        Entity[] entities = Entities(label);
        var leader = entities.OfType<Leader>().Single();
        Assert.Equal(new Point3d(-19.5, -19.75, 0), leader.VertexAt(0));
        Assert.Equal(Point3d.Origin, leader.VertexAt(1));
        Assert.Single(entities.OfType<Line>());
        Assert.Equal(new[] { "X=10.5000", "Y=20.2500" }, entities.OfType<DBText>().Select(t => t.TextString));

        // the missing layer is made from the current one
        var layers = (LayerTable)Db.LayerTableId.GetObject(OpenMode.ForRead);
        Assert.True(layers.Has("DIM"));
        Assert.Equal(3, ((LayerTableRecord)layers["DIM"].GetObject(OpenMode.ForRead)).ColorIndex);
        Assert.All(entities.Concat(new[] { label }), e => Assert.Equal("DIM", e.Layer));

        Assert.True(((RegAppTable)Db.RegAppTableId.GetObject(OpenMode.ForRead)).Has(PlugInApplication.AppName));
        object[] xdata = label.GetXDataForApplication(PlugInApplication.AppName).AsArray().Select(v => v.Value).ToArray();
        Assert.Equal(PlugInApplication.AppName, xdata[0]);
        Assert.StartsWith("ZB_", (string)xdata[1]);
        Assert.Equal(new object[] { "10.5000", "20.2500", "10.5,20.25,0", "30,40,0" }, xdata.Skip(2));
    }

    [Fact]
    public void ExistingDimLayerIsTakenAndADotMeansTheCurrentLayer()
    {
        Application.SetSystemVariable("DIMLAYER", "DIM");
        Run("0,0,0\n5,5,0\n");
        Run("1,1,0\n6,6,0\n");
        Assert.Equal(new[] { "0", "DIM" }, ((LayerTable)Db.LayerTableId.GetObject(OpenMode.ForRead)).Select(id => ((LayerTableRecord)id.GetObject(OpenMode.ForRead)).Name));

        Application.SetSystemVariable("DIMLAYER", ".");
        Run("2,2,0\n7,7,0\n");
        Assert.Equal(new[] { "DIM", "DIM", "0" }, Labels(BlockTableRecord.ModelSpace).Select(l => l.Layer));
    }

    [Fact]
    public void TextsSitAtTheShoulderEndAwayFromTheDefiningPointAndFollowTheDirectionOption()
    {
        // "X=1.0" is 5 characters, 8.75 long at the default height: the shoulder is 10.5 long
        SetOptions(Matrix3d.Identity, o => { });
        Run("1,0,0\n11,0,0\n");
        SetOptions(Matrix3d.Identity, o => { });
        Run("1,0,0\n-9,0,0\n");
        SetOptions(Matrix3d.Identity, o => o.Exchange = true);
        Run("1,0,0\n11,0,0\n");
        SetOptions(Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin), o => o.TextDirection = DimOrdinateOption.ETextDirection.ArrowDirection);
        Run("1,0,0\n0,11,0\n");

        DBText[][] texts = Labels(BlockTableRecord.ModelSpace).Select(l => Entities(l).OfType<DBText>().ToArray()).ToArray();
        Assert.Equal(0.875, texts[0][0].Position.X, 6);
        Assert.Equal(-10.5 + 0.875, texts[1][0].Position.X, 6);
        Assert.True(texts[0][0].Position.Y > texts[0][1].Position.Y);
        Assert.True(texts[2][0].Position.Y < texts[2][1].Position.Y);
        // along the dimension coordinate system turned a quarter: its coordinates, its direction
        Assert.Equal(new[] { "X=1.0", "Y=0.0" }, texts[3].Select(t => t.TextString));
        Assert.Equal(Math.PI / 2, texts[3][0].Rotation, 6);
        Assert.Equal(0.875, texts[3][0].Position.Y, 6);
    }

    [Fact]
    public void ADrawingOpenedLaterTakesTheOptionsFromItself()
    {
        Run("0,0,0\n5,5,0\n");
        Application.DocumentManager.Open(m_drawing);
        Run("0,0,0\n5,5,0\n");

        Assert.All(Entities(Labels(BlockTableRecord.ModelSpace).Single()).OfType<DBText>(), t => Assert.Same(Db, t.TextStyleId.Database));
    }

    [Fact]
    public void LabelGoesToPaperSpaceOnlyWithPaperSpaceActiveAndNoViewportEntered()
    {
        Db.TileMode = false;
        Run("0,0,0\n5,5,0\n");
        Application.SetSystemVariable("CVPORT", 1);
        Run("0,0,0\n5,5,0\n");

        Assert.Single(Labels(BlockTableRecord.ModelSpace));
        Assert.Single(Labels(BlockTableRecord.PaperSpace));
    }

    [Fact]
    public void AnEmptyAnswerCancelsTheDragAndLeavesTheDrawingUnchanged()
    {
        Run("0,0,0\n5,5,0\n");
        Run("1,1,0\n\n");

        Assert.Single(Labels(BlockTableRecord.ModelSpace));
        Assert.Equal(1, ((BlockTable)Db.BlockTableId.GetObject(OpenMode.ForRead)).Count(id => ((BlockTableRecord)id.GetObject(OpenMode.ForRead)).IsAnonymous));
    }
}
