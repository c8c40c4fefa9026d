using System;
using System.Linq;
using EvnoTec.ZaldeLix.BoundaryRepresentation;
using Xunit;

public class TraversalTests
{
    // A unit cube on the stand-in topology engine: 6 faces, 12 edges, 8 vertices.
    private static Brep Cube()
    {
        double[][] points = { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 },
                              new double[] { 0, 0, 1 }, new double[] { 1, 0, 1 }, new double[] { 1, 1, 1 }, new double[] { 0, 1, 1 } };
        int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
        return new Brep(Topology.NewPolyhedron(points, faces), true);
    }

    [Fact]
    public void BrepWalksDownAndUpItsTopology()
    {
        Brep cube = Cube();
        Assert.Single(cube.Complexes);
        Assert.Single(cube.Shells);
        Assert.Equal(6, cube.Faces.Count());
        Assert.Equal(12, cube.Edges.Count());
        Assert.Equal(8, cube.Vertices.Count());

        Complex complex = cube.Complexes.Single();
        Shell shell = complex.Shells.Single();
        Assert.Equal(6, shell.Faces.Count());
        foreach (Face face in cube.Faces)
        {
            BoundaryLoop loop = face.Loops.Single();
            Assert.Equal(4, loop.Edges.Count());
            Assert.Equal(4, loop.Vertices.Count());
            Assert.Single(face.Shell.Faces.Take(1));
        }
        Assert.All(cube.Edges, edge => Assert.Equal(2, edge.Loops.Count()));
        Assert.All(cube.Vertices, vertex => Assert.Equal(3, vertex.Edges.Count()));
        Assert.All(cube.Vertices, vertex => Assert.Equal(3, vertex.Loops.Count()));
    }

    [Fact]
    public void StartingFromAnItemSkipsThoseBeforeItAndResetGoesBackToTheFirst()
    {
        Brep cube = Cube();
        Face third = cube.Faces.ElementAt(2);
        Assert.Equal(4, cube.GetFacesStartingFrom(third).Count());

        BrepFaceEnumerator faces = cube.GetFacesStartingFrom(third).GetEnumerator();
        while (faces.MoveNext()) { }
        faces.Reset();
        int count = 0;
        while (faces.MoveNext())
            count++;
        Assert.Equal(6, count);

        // an item that is not in the owner's collection is refused
        Face otherCubesFace = Cube().Faces.First();
        Assert.Throws<EvnoTec.ZaldeLix.Runtime.Exception>(() => cube.GetFacesStartingFrom(otherCubesFace).GetEnumerator());
    }

    [Fact]
    public void Mesh2dWalksItsElementsAndTheirNodes()
    {
        Mesh2d mesh = new Mesh2d(Topology.NewMesh2d(4, new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 3 } }), true);
        Assert.Equal(2, mesh.Element2ds.Count());
        Assert.All(mesh.Element2ds, element => Assert.Equal(3, element.Nodes.Count()));
        Assert.All(mesh.Element2ds.SelectMany(e => e.Nodes), node => Assert.False(node.IsNull));
    }
}
