// Stand-in for the grid library's points: FlatHexPoint (a cell of a flat-top hex grid), its vertex
// point PointyTriPoint and edge point FlatRhombPoint, ArrayPoint (a storage index) and IntRect.
// Hex axes: X steps north-east, Y steps north (FlatHexMap draws X to the right, half a cell up).
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    public readonly record struct FlatHexPoint(int X, int Y)
    {
        public static readonly FlatHexPoint Zero = new FlatHexPoint(0, 0);
        public static readonly FlatHexPoint NorthEast = new FlatHexPoint(1, 0);
        public static readonly FlatHexPoint North = new FlatHexPoint(0, 1);
        public static readonly FlatHexPoint NorthWest = new FlatHexPoint(-1, 1);
        public static readonly FlatHexPoint SouthWest = new FlatHexPoint(-1, 0);
        public static readonly FlatHexPoint South = new FlatHexPoint(0, -1);
        public static readonly FlatHexPoint SouthEast = new FlatHexPoint(1, -1);

        // Counter-clockwise; the second half are the first half reversed.
        public static readonly IEnumerable<FlatHexPoint> MainDirections = new[]
        {
            NorthEast, North, NorthWest, SouthWest, South, SouthEast
        };

        public FlatHexPoint BasePoint
        {
            get { return this; }
        }

        // Written out because the record's own ToString would list BasePoint, which is this point.
        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }

        public static FlatHexPoint operator +(FlatHexPoint a, FlatHexPoint b)
        {
            return new FlatHexPoint(a.X + b.X, a.Y + b.Y);
        }

        public static FlatHexPoint operator *(FlatHexPoint point, int factor)
        {
            return new FlatHexPoint(point.X * factor, point.Y * factor);
        }

        public FlatHexPoint Subtract(FlatHexPoint other)
        {
            return new FlatHexPoint(X - other.X, Y - other.Y);
        }

        public FlatHexPoint MoveBy(FlatHexPoint offset)
        {
            return this + offset;
        }

        public FlatHexPoint MoveBackBy(FlatHexPoint offset)
        {
            return Subtract(offset);
        }

        /// <summary>The six corners of this cell: the vertices that have this cell as a face.</summary>
        public IEnumerable<PointyTriPoint> GetVertices()
        {
            for (int i = 0; i < 2; i++)
            {
                foreach (FlatHexPoint face in PointyTriPoint.FaceOffsets[i])
                {
                    yield return new PointyTriPoint(X - face.X, Y - face.Y, i);
                }
            }
        }

        /// <summary>The six sides of this cell: the edges that have this cell as a face.</summary>
        public IEnumerable<FlatRhombPoint> GetEdges()
        {
            for (int i = 0; i < 3; i++)
            {
                foreach (FlatHexPoint face in FlatRhombPoint.FaceOffsets[i])
                {
                    yield return new FlatRhombPoint(X - face.X, Y - face.Y, i);
                }
            }
        }
    }

    /// <summary>
    /// A vertex of the hex grid. Cell (X, Y) owns two: I = 0 is its east corner, I = 1 its
    /// north-east corner.
    /// </summary>
    public readonly record struct PointyTriPoint(int X, int Y, int I)
    {
        // The three cells around each kind of vertex, relative to the owning cell.
        internal static readonly FlatHexPoint[][] FaceOffsets =
        {
            new[] { FlatHexPoint.Zero, FlatHexPoint.NorthEast, FlatHexPoint.SouthEast },
            new[] { FlatHexPoint.Zero, FlatHexPoint.North, FlatHexPoint.NorthEast }
        };

        public FlatHexPoint BasePoint
        {
            get { return new FlatHexPoint(X, Y); }
        }

        public static PointyTriPoint operator +(PointyTriPoint point, FlatHexPoint offset)
        {
            return new PointyTriPoint(point.X + offset.X, point.Y + offset.Y, point.I);
        }

        public IEnumerable<FlatHexPoint> GetVertexFaces()
        {
            foreach (FlatHexPoint face in FaceOffsets[I])
            {
                yield return BasePoint + face;
            }
        }
    }

    /// <summary>
    /// An edge of the hex grid. Cell (X, Y) owns three: its north-east (I = 0), north (I = 1) and
    /// north-west (I = 2) sides.
    /// </summary>
    public readonly record struct FlatRhombPoint(int X, int Y, int I)
    {
        // The two cells beside each kind of edge, relative to the owning cell.
        internal static readonly FlatHexPoint[][] FaceOffsets =
        {
            new[] { FlatHexPoint.Zero, FlatHexPoint.NorthEast },
            new[] { FlatHexPoint.Zero, FlatHexPoint.North },
            new[] { FlatHexPoint.Zero, FlatHexPoint.NorthWest }
        };

        public FlatHexPoint BasePoint
        {
            get { return new FlatHexPoint(X, Y); }
        }

        public IEnumerable<FlatHexPoint> GetEdgeFaces()
        {
            foreach (FlatHexPoint face in FaceOffsets[I])
            {
                yield return BasePoint + face;
            }
        }
    }

    public readonly record struct ArrayPoint(int X, int Y);

    /// <summary>A block of storage: its lowest corner and its size.</summary>
    public readonly struct IntRect
    {
        public readonly ArrayPoint offset;
        public readonly ArrayPoint dimensions;

        public IntRect(ArrayPoint offset, ArrayPoint dimensions)
        {
            this.offset = offset;
            this.dimensions = dimensions;
        }

        // The smallest block holding all these base points (sizes are inclusive).
        internal static IntRect Around(IEnumerable<FlatHexPoint> points)
        {
            int xMin = int.MaxValue, yMin = int.MaxValue, xMax = int.MinValue, yMax = int.MinValue;
            foreach (FlatHexPoint point in points)
            {
                xMin = System.Math.Min(xMin, point.X);
                xMax = System.Math.Max(xMax, point.X);
                yMin = System.Math.Min(yMin, point.Y);
                yMax = System.Math.Max(yMax, point.Y);
            }
            return new IntRect(new ArrayPoint(xMin, yMin), new ArrayPoint(xMax - xMin + 1, yMax - yMin + 1));
        }
    }
}
