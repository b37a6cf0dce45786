// Stand-in for the grid library's AbstractMap: converts between grid points and world positions
// for cells of the given size.
using UnityEngine;

namespace Gamelogic.Grids
{
    public abstract class AbstractMap<TPoint>
    {
        protected readonly Vector2 cellDimensions;

        protected AbstractMap(Vector2 cellDimensions)
        {
            this.cellDimensions = cellDimensions;
        }

        public abstract Vector2 GridToWorld(TPoint point);
        public abstract TPoint RawWorldToGrid(Vector2 point);
    }
}
