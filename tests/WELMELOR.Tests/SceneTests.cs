/*
 * Checks that WELMELOR's scene wrappers return what was put into them: an instance tree with one
 * translated child, a layer-type model node, a line set of two vertices, and material colors
 * compared against a copy. Values reads an affine transform through pointer out-parameters, which
 * is why the class is unsafe.
 */
using System;
using WELMELOR;
using Xunit;

public unsafe class SceneTests
{
    private static double[] Values(MELTARAAffineTransformWrapper t)
    {
        // The nine float parts come first and the three double translation parts follow, all
        // widened into one double array.
        float s00, s01, s02, s10, s11, s12, s20, s21, s22;
        double t1, t2, t3;
        t.getValues(&s00, &s01, &s02, &s10, &s11, &s12, &s20, &s21, &s22, &t1, &t2, &t3);
        return new[] { s00, s01, s02, s10, s11, s12, s20, s21, s22, t1, t2, t3 };
    }

    [Fact]
    public void TreesLineSetsAndMaterialsKeepWhatIsPutIn()
    {
        var root = new MELTARAInstanceTreeNodeWrapper();
        using (var move = MELTARAAffineTransformWrapper.createTranslate(1, 0, 0))
        {
            var child = root.createChildNode(move);
            Assert.Equal(1, root.getChildCount());
            Assert.False(root.isLeaf());
            Assert.True(child.isLeaf());
            // createTranslate(1, 0, 0) puts 1.0 in the first translation slot, index 9.
            Assert.Equal(1.0, Values(child.getLocalTransform())[9]);
            Assert.NotEqual(root.getDatabaseId(), child.getDatabaseId());
        }

        var model = new MELTARAModelTreeNodeWrapper(MELTARAModelTreeNodeWrapper.NodeType.LAYER);
        Assert.True(model.addChild(MELTARAModelTreeNodeWrapper.createNode()));
        Assert.Equal(MELTARAModelTreeNodeWrapper.NodeType.LAYER, model.getNodeType());

        var lines = new MELTARALineSetWrapper();
        lines.addVertice(new MELTARAFloat3Wrapper(1, 2, 3));
        lines.addVertice(new MELTARAFloat3Wrapper(4, 5, 6));
        // A line is given by the indices of two vertices that were already added, 0 and 1.
        lines.addLine(0, 1);
        Assert.Equal(2, lines.getVerticeCount());
        Assert.Equal(1, lines.getLineCount());
        Assert.Equal(5f, lines.getVertice(1).GetY());

        var material = new MELTARAMaterialWrapper();
        material.setColor(MELTARAMaterialWrapper.TexType.Specular, new MELTARAColorWrapper(1, 0.5f, 0, 1));
        Assert.Equal(0.5f, material.getColor(MELTARAMaterialWrapper.TexType.Specular).GetG());
        // A texture type never set is expected to read back 0 for green.
        Assert.Equal(0f, material.getColor(MELTARAMaterialWrapper.TexType.Diffuse).GetG());
        var copy = new MELTARAMaterialWrapper(material);
        // The copy constructor yields an equal material, and changing only its transparency makes
        // them differ.
        Assert.True(copy.isSameAs(material));
        copy.setTransparency(0.5f);
        Assert.False(copy.isSameAs(material));
    }
}
