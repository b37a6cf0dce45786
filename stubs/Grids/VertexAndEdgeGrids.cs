// Stand-in for the grid library's PointyTriGrid and FlatRhombGrid as FlatHexGrid uses them: the
// grid of a hex grid's vertices and the grid of its edges. Storage is width x height base points
// from offset on, with two vertices or three edges per base point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
    public class PointyTriGrid<TCell> : IGrid<TCell, PointyTriPoint>
    {
        private readonly int width;
        private readonly int height;
        private readonly Func<PointyTriPoint, bool> isInside;
        private readonly FlatHexPoint offset;
        private readonly TCell[,,] cells;

        /// <summary>isInside is given points relative to offset (offset taken off).</summary>
        public PointyTriGrid(int width, int height, Func<PointyTriPoint, bool> isInside, FlatHexPoint offset)
        {
            this.width = width;
            this.height = height;
            this.isInside = isInside;
            this.offset = offset;
            cells = new TCell[width, height, 2];
        }

        public TCell this[PointyTriPoint point]
        {
            get { return cells[point.X - offset.X, point.Y - offset.Y, point.I]; }
            set { cells[point.X - offset.X, point.Y - offset.Y, point.I] = value; }
        }

        public bool Contains(PointyTriPoint point)
        {
            var relative = new PointyTriPoint(point.X - offset.X, point.Y - offset.Y, point.I);
            return relative.X >= 0 && relative.X < width && relative.Y >= 0 && relative.Y < height
                && isInside(relative);
        }

        public IEnumerator<PointyTriPoint> GetEnumerator()
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        var relative = new PointyTriPoint(x, y, i);
                        if (isInside(relative))
                        {
                            yield return relative + offset;
                        }
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static IntRect CalculateStorage(IEnumerable<PointyTriPoint> points)
        {
            return IntRect.Around(points.Select(point => point.BasePoint));
        }

        public static FlatHexPoint GridPointFromArrayPoint(ArrayPoint point)
        {
            return new FlatHexPoint(point.X, point.Y);
        }
    }

    public class FlatRhombGrid<TCell> : IGrid<TCell, FlatRhombPoint>
    {
        private readonly int width;
        private readonly int height;
        private readonly Func<FlatRhombPoint, bool> isInside;
        private readonly FlatHexPoint offset;
        private readonly TCell[,,] cells;

        /// <summary>isInside is given the grid points themselves.</summary>
        public FlatRhombGrid(int width, int height, Func<FlatRhombPoint, bool> isInside, FlatHexPoint offset)
        {
            this.width = width;
            this.height = height;
            this.isInside = isInside;
            this.offset = offset;
            cells = new TCell[width, height, 3];
        }

        public TCell this[FlatRhombPoint point]
        {
            get { return cells[point.X - offset.X, point.Y - offset.Y, point.I]; }
            set { cells[point.X - offset.X, point.Y - offset.Y, point.I] = value; }
        }

        public bool Contains(FlatRhombPoint point)
        {
            int x = point.X - offset.X, y = point.Y - offset.Y;
            return x >= 0 && x < width && y >= 0 && y < height && isInside(point);
        }

        public IEnumerator<FlatRhombPoint> GetEnumerator()
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var point = new FlatRhombPoint(x + offset.X, y + offset.Y, i);
                        if (isInside(point))
                        {
                            yield return point;
                        }
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static IntRect CalculateStorage(IEnumerable<FlatRhombPoint> points)
        {
            return IntRect.Around(points.Select(point => point.BasePoint));
        }

        public static FlatHexPoint GridPointFromArrayPoint(ArrayPoint point)
        {
            return new FlatHexPoint(point.X, point.Y);
        }
    }
}
