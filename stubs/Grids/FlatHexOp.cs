// Stand-in for the grid library's FlatHexOp: the shape builder behind FlatHexGrid.BeginShape().
// Each shape collects its cells; EndShape makes a grid holding exactly those cells.
using System;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    public class FlatHexOp<TCell>
    {
        private readonly HashSet<FlatHexPoint> points = new HashSet<FlatHexPoint>();

        public FlatHexOp<TCell> Parallelogram(int width, int height)
        {
            return Columns(0, width, x => 0, x => height);
        }

        public FlatHexOp<TCell> Default(int width, int height)
        {
            return Parallelogram(width, height);
        }

        /// <summary>Straight rows: odd columns sit half a cell higher.</summary>
        public FlatHexOp<TCell> Rectangle(int width, int height)
        {
            return Columns(0, width, x => -(x / 2), x => height);
        }

        /// <summary>A rectangle whose odd columns have one more cell, at the bottom.</summary>
        public FlatHexOp<TCell> FatRectangle(int width, int height)
        {
            return Columns(0, width, x => -(x / 2) - x % 2, x => height + x % 2);
        }

        /// <summary>A rectangle whose odd columns have one cell fewer, at the top.</summary>
        public FlatHexOp<TCell> ThinRectangle(int width, int height)
        {
            return Columns(0, width, x => -(x / 2), x => height - x % 2);
        }

        /// <summary>The cells less than side steps from the centre.</summary>
        public FlatHexOp<TCell> Hexagon(FlatHexPoint centre, int side)
        {
            int n = side - 1;
            return Columns(-n, 2 * n + 1, x => Math.Max(-n, -n - x), x => 2 * n + 1 - Math.Abs(x), centre);
        }

        public FlatHexOp<TCell> Hexagon(int side)
        {
            return Hexagon(FlatHexPoint.Zero, side);
        }

        /// <summary>Points left: corners (0, 0), (side - 1, 0) and (side - 1, 1 - side).</summary>
        public FlatHexOp<TCell> LeftTriangle(int side)
        {
            return Columns(0, side, x => -x, x => x + 1);
        }

        /// <summary>Points right: corners (0, 0), (0, side - 1) and (side - 1, 0).</summary>
        public FlatHexOp<TCell> RightTriangle(int side)
        {
            return Columns(0, side, x => 0, x => side - x);
        }

        /// <summary>side cells along north-east by side cells along south-east.</summary>
        public FlatHexOp<TCell> Diamond(int side)
        {
            int n = side - 1;
            return Columns(0, 2 * n + 1, x => -Math.Min(x, n), x => Math.Min(x, n) - Math.Max(0, x - n) + 1);
        }

        public FlatHexOp<TCell> Single()
        {
            return Columns(0, 1, x => 0, x => 1);
        }

        public FlatHexGrid<TCell> EndShape()
        {
            IntRect storage = IntRect.Around(points);
            return new FlatHexGrid<TCell>(storage.dimensions.X, storage.dimensions.Y, points.Contains,
                new FlatHexPoint(storage.offset.X, storage.offset.Y));
        }

        // Adds columns x0 .. x0 + count - 1; column x holds rows first(x) .. first(x) + length(x) - 1.
        private FlatHexOp<TCell> Columns(int x0, int count, Func<int, int> first, Func<int, int> length,
            FlatHexPoint offset = default)
        {
            for (int x = x0; x < x0 + count; x++)
            {
                for (int y = first(x); y < first(x) + length(x); y++)
                {
                    points.Add(new FlatHexPoint(x, y) + offset);
                }
            }
            return this;
        }
    }
}
