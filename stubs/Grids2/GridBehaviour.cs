// Stand-in for Grids 2's GridBehaviour and GridMap: a component that gets its grid and the
// grid/world mapping from the grid builder, which then calls InitGrid.
using System;
using UnityEngine;

namespace Gamelogic.Grids2
{
    public class GridBehaviour<TPoint, TCell> : MonoBehaviour
    {
        public IGrid<TPoint, TCell> Grid { get; internal set; }
        public GridMap<TPoint> GridMap { get; internal set; }

        // Called by the builder once Grid and GridMap are set.
        public virtual void InitGrid()
        {
        }
    }

    public class GridMap<TPoint>
    {
        private readonly Func<TPoint, Vector3> gridToWorld;
        private readonly Func<Vector3, TPoint> worldToGrid;

        internal GridMap(Func<TPoint, Vector3> gridToWorld, Func<Vector3, TPoint> worldToGrid)
        {
            this.gridToWorld = gridToWorld;
            this.worldToGrid = worldToGrid;
        }

        public Vector3 GridToWorld(TPoint point)
        {
            return gridToWorld(point);
        }

        public TPoint WorldToGrid(Vector3 position)
        {
            return worldToGrid(position);
        }
    }
}
