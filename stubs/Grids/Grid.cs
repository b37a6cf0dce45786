// Stand-in for the grid library's grid interfaces and AbstractUniformGrid, the base of a grid that
// keeps one cell per storage slot in a width x height array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    /// <summary>A set of points, each holding a cell; enumerating it gives the points.</summary>
    public interface IGrid<TCell, TPoint> : IEnumerable<TPoint>
    {
        TCell this[TPoint point] { get; set; }
        bool Contains(TPoint point);
    }

    public interface IEvenGrid<TCell, TPoint, TBasePoint> : IGrid<TCell, TPoint>
    {
    }

    public interface ISupportsVertexGrid<TVertexPoint>
    {
    }

    public interface ISupportsEdgeGrid<TEdgePoint>
    {
    }

    /// <summary>
    /// Storage slot (x, y) holds the cell of grid point PointTransform(PointFromArrayPoint(x, y));
    /// InversePointTransform takes a grid point back to its storage point. A point is in the grid
    /// when its slot is in storage and the isInside function (given the grid point) accepts it.
    /// </summary>
    public abstract class AbstractUniformGrid<TCell, TPoint> : IGrid<TCell, TPoint>
    {
        protected readonly int width;
        protected readonly int height;
        protected readonly Func<TPoint, bool> contains;
        private readonly TCell[,] cells;

        protected AbstractUniformGrid(int width, int height, Func<TPoint, bool> isInside,
            Func<TPoint, TPoint> gridPointTransform, Func<TPoint, TPoint> inverseGridPointTransform,
            IEnumerable<TPoint> neighborDirections)
        {
            this.width = width;
            this.height = height;
            contains = isInside;
            PointTransform = gridPointTransform;
            InversePointTransform = inverseGridPointTransform;
            NeighborDirections = neighborDirections;
            cells = new TCell[width, height];
        }

        protected Func<TPoint, TPoint> PointTransform { get; }
        protected Func<TPoint, TPoint> InversePointTransform { get; }
        protected IEnumerable<TPoint> NeighborDirections { get; }
        protected abstract TPoint GridOrigin { get; }

        public TCell this[TPoint point]
        {
            get
            {
                ArrayPoint slot = ArrayPointFromPoint(InversePointTransform(point));
                return cells[slot.X, slot.Y];
            }
            set
            {
                ArrayPoint slot = ArrayPointFromPoint(InversePointTransform(point));
                cells[slot.X, slot.Y] = value;
            }
        }

        public bool Contains(TPoint point)
        {
            ArrayPoint slot = ArrayPointFromPoint(InversePointTransform(point));
            return slot.X >= 0 && slot.X < width && slot.Y >= 0 && slot.Y < height && contains(point);
        }

        public IEnumerator<TPoint> GetEnumerator()
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    TPoint point = PointTransform(PointFromArrayPoint(x, y));
                    if (contains(point))
                    {
                        yield return point;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract IGrid<TNewCellType, TPoint> CloneStructure<TNewCellType>();

        protected abstract TPoint PointFromArrayPoint(int x, int y);
        protected abstract ArrayPoint ArrayPointFromPoint(int x, int y);
        protected abstract ArrayPoint ArrayPointFromPoint(TPoint point);
    }
}
