// Job 24: the flat-top hex grid library (FlatHexGrid shapes, storage, spiral, clone; FlatHexMap).
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

public class HexGridTests : GameTest
{
    static FlatHexPoint P(int x, int y) => new FlatHexPoint(x, y);

    [Fact]
    public void Job24_HexGridShapesStorageSpiralCloneAndMap()
    {
        // A hexagon of side 3 holds the cells fewer than 3 steps from the centre.
        FlatHexGrid<string> hexagon = FlatHexGrid<string>.Hexagon(3);
        Assert.Equal(19, hexagon.Count());
        Assert.True(hexagon.Contains(P(2, -2)));
        Assert.True(hexagon.Contains(P(-2, 0)));
        Assert.False(hexagon.Contains(P(1, 2)));
        Assert.False(hexagon.Contains(P(-2, -1)));

        IntRect storage = FlatHexGrid<string>.CalculateStorage(hexagon);
        Assert.Equal(new ArrayPoint(-2, -2), storage.offset);
        Assert.Equal(new ArrayPoint(5, 5), storage.dimensions);

        // The spiral visits the centre, then ring 1, then ring 2: every cell once.
        FlatHexPoint[] spiral = hexagon.GetSpiralIterator(3).ToArray();
        Assert.Equal(P(0, 0), spiral[0]);
        Assert.Equal<FlatHexPoint>(FlatHexGrid<string>.Hexagon(2).OrderBy(p => p.X).ThenBy(p => p.Y),
            spiral.Take(7).OrderBy(p => p.X).ThenBy(p => p.Y));
        Assert.Equal<FlatHexPoint>(hexagon.OrderBy(p => p.X).ThenBy(p => p.Y), spiral.OrderBy(p => p.X).ThenBy(p => p.Y));

        // The clone has the same cells but none of the contents, and is stored apart.
        hexagon[P(1, -1)] = "flower";
        IGrid<int, FlatHexPoint> clone = hexagon.CloneStructure<int>();
        Assert.Equal<FlatHexPoint>(hexagon, clone);
        Assert.Equal(0, clone[P(1, -1)]);
        clone[P(-2, 2)] = 7;
        Assert.Null(hexagon[P(-2, 2)]);
        Assert.Equal("flower", hexagon[P(1, -1)]);

        // Grid to world and back for every cell; odd columns sit half a cell up.
        var map = new FlatHexMap(new Vector2(2f, 1f));
        Assert.Equal(new Vector2(3f, 1f), map.GridToWorld(P(2, 0)));
        Assert.Equal(new Vector2(1.5f, -1.5f), map.GridToWorld(P(1, -2)));
        foreach (FlatHexPoint point in hexagon)
        {
            Assert.Equal(point, map.RawWorldToGrid(map.GridToWorld(point)));
        }
        NoScriptErrors();
    }

    // Job 24 rule: a rectangle's rows are straight, so every other column starts one step lower
    // (x / 2 down), and the spiral skips cells outside the grid without losing its ring.
    [Fact]
    public void Job24_RectangleEdgesAndSpiralAtItsCorner()
    {
        FlatHexGrid<int> rectangle = FlatHexGrid<int>.Rectangle(4, 3);
        Assert.Equal(12, rectangle.Count());
        Assert.True(rectangle.Contains(P(3, -1)));
        Assert.True(rectangle.Contains(P(1, 2)));
        Assert.False(rectangle.Contains(P(1, -1)));
        Assert.False(rectangle.Contains(P(3, 2)));
        Assert.False(rectangle.Contains(P(4, -2)));

        Assert.Equal(new[] { P(0, 0), P(1, 0), P(0, 1), P(2, -1), P(2, 0), P(1, 1), P(0, 2) },
            rectangle.GetSpiralIterator(3).ToArray());
        NoScriptErrors();
    }

    // Job 24 rule: a world point anywhere inside a cell (near its corners and sides, not only its
    // centre) maps to that cell, and just across a side to the neighbour there.
    [Fact]
    public void Job24_WorldPointsInsideACellMapToIt()
    {
        var map = new FlatHexMap(new Vector2(2f, 1.6f));
        Vector2[] inside = { new Vector2(0.9f, 0f), new Vector2(-0.9f, 0f), new Vector2(0f, 0.75f), new Vector2(0f, -0.75f),
            new Vector2(0.5f, 0.7f), new Vector2(-0.5f, -0.7f), new Vector2(0.7f, -0.45f) };
        foreach (FlatHexPoint cell in new[] { P(0, 0), P(1, 0), P(-3, 2), P(2, -5) })
        {
            Vector2 centre = map.GridToWorld(cell);
            foreach (Vector2 offset in inside)
            {
                Assert.Equal(cell, map.RawWorldToGrid(centre + offset));
            }
            Assert.Equal(cell + FlatHexPoint.North, map.RawWorldToGrid(centre + new Vector2(0f, 0.85f)));
            Assert.Equal(cell + FlatHexPoint.South, map.RawWorldToGrid(centre + new Vector2(0.2f, -0.85f)));
            Assert.Equal(cell + FlatHexPoint.NorthEast, map.RawWorldToGrid(centre + new Vector2(1.05f, 0.1f)));
            Assert.Equal(cell + FlatHexPoint.SouthWest, map.RawWorldToGrid(centre + new Vector2(-1.05f, -0.1f)));
        }
        NoScriptErrors();
    }
}
