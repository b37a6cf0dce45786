// Stand-in for the grid library's WrappedGrid and the four flat-hex point wrappers: a wrapped grid
// is a grid whose points outside it are folded back onto its own cells.
using System.Collections;
using System.Collections.Generic;
using Gamelogic.Extensions;

namespace Gamelogic.Grids
{
    public interface IPointWrapper<TPoint>
    {
        TPoint Wrap(TPoint point);
    }

    public class WrappedGrid<TCell, TPoint> : IGrid<TCell, TPoint>
    {
        private readonly IGrid<TCell, TPoint> grid;
        private readonly IPointWrapper<TPoint> wrapper;

        public WrappedGrid(IGrid<TCell, TPoint> grid, IPointWrapper<TPoint> wrapper)
        {
            this.grid = grid;
            this.wrapper = wrapper;
        }

        public TCell this[TPoint point]
        {
            get { return grid[wrapper.Wrap(point)]; }
            set { grid[wrapper.Wrap(point)] = value; }
        }

        public bool Contains(TPoint point)
        {
            return grid.Contains(wrapper.Wrap(point));
        }

        public IEnumerator<TPoint> GetEnumerator()
        {
            return grid.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FlatHexHorizontalWrapper : IPointWrapper<FlatHexPoint>
    {
        private readonly int width;

        public FlatHexHorizontalWrapper(int width)
        {
            this.width = width;
        }

        public FlatHexPoint Wrap(FlatHexPoint point)
        {
            return new FlatHexPoint(point.X.FloorMod(width), point.Y);
        }
    }

    public class FlatHexVerticalWrapper : IPointWrapper<FlatHexPoint>
    {
        private readonly int height;

        public FlatHexVerticalWrapper(int height)
        {
            this.height = height;
        }

        public FlatHexPoint Wrap(FlatHexPoint point)
        {
            return new FlatHexPoint(point.X, point.Y.FloorMod(height));
        }
    }

    public class FlatHexParallelogramWrapper : IPointWrapper<FlatHexPoint>
    {
        private readonly int width;
        private readonly int height;

        public FlatHexParallelogramWrapper(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public FlatHexPoint Wrap(FlatHexPoint point)
        {
            return new FlatHexPoint(point.X.FloorMod(width), point.Y.FloorMod(height));
        }
    }

    /// <summary>
    /// Wraps onto the hexagon of this side centred at zero. Copies of the hexagon tile the plane,
    /// centred on the lattice spanned by (2n + 1, -n) and (n, n + 1) with n = side - 1;
    /// (n * y - (n + 1) * x) mod (3n^2 + 3n + 1) is zero on that lattice and tells the hexagon's
    /// cells apart, so it names the cell a point folds onto.
    /// </summary>
    public class FlatHexHexagonWrapper : IPointWrapper<FlatHexPoint>
    {
        private readonly int n;
        private readonly FlatHexPoint[] cellOfIndex;

        public FlatHexHexagonWrapper(int side)
        {
            n = side - 1;
            cellOfIndex = new FlatHexPoint[3 * n * n + 3 * n + 1];
            for (int x = -n; x <= n; x++)
            {
                for (int y = -n; y <= n; y++)
                {
                    if (System.Math.Abs(x + y) <= n)
                    {
                        var cell = new FlatHexPoint(x, y);
                        cellOfIndex[Index(cell)] = cell;
                    }
                }
            }
        }

        public FlatHexPoint Wrap(FlatHexPoint point)
        {
            return cellOfIndex[Index(point)];
        }

        private int Index(FlatHexPoint point)
        {
            return (n * point.Y - (n + 1) * point.X).FloorMod(cellOfIndex.Length);
        }
    }
}
