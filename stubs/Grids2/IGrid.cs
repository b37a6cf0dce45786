// Stand-in for Grids 2's IGrid: cells stored by point. Enumerating a grid gives each cell in the
// order it was added; CloneStructure makes a grid over the same points with new cells.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids2
{
    public interface IGrid<TPoint, TCell> : IEnumerable<PointCellPair<TPoint, TCell>>
    {
        TCell this[TPoint point] { get; }

        IGrid<TPoint, TNewCell> CloneStructure<TNewCell>(Func<TPoint, TNewCell> makeCell);
    }

    public struct PointCellPair<TPoint, TCell>
    {
        public readonly TCell cell;

        public PointCellPair(TCell cell)
        {
            this.cell = cell;
        }
    }

    // The one grid implementation: a point-to-cell table that remembers the order of its points.
    internal class PointGrid<TPoint, TCell> : IGrid<TPoint, TCell>
    {
        private readonly List<TPoint> points = new List<TPoint>();
        private readonly Dictionary<TPoint, TCell> cells = new Dictionary<TPoint, TCell>();

        public TCell this[TPoint point]
        {
            get { return cells[point]; }
        }

        public void Add(TPoint point, TCell cell)
        {
            points.Add(point);
            cells.Add(point, cell);
        }

        public IGrid<TPoint, TNewCell> CloneStructure<TNewCell>(Func<TPoint, TNewCell> makeCell)
        {
            var clone = new PointGrid<TPoint, TNewCell>();
            foreach (TPoint point in points)
            {
                clone.Add(point, makeCell(point));
            }
            return clone;
        }

        public IEnumerator<PointCellPair<TPoint, TCell>> GetEnumerator()
        {
            foreach (TPoint point in points)
            {
                yield return new PointCellPair<TPoint, TCell>(cells[point]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
