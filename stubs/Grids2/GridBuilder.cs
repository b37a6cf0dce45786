// Stand-in for Grids 2's rectangular tile grid builder: on the grid object, it makes a
// width x height rectangle of cells from a cell prefab (cell (0, 0) at the object's position,
// x to the right, y up, cellSize apart), hands the grid and its map to every GridBehaviour on the
// object and calls their InitGrid. The library builds on load; here the scene calls Build() once
// after setting the fields.
using System;
using UnityEngine;

namespace Gamelogic.Grids2
{
    public class GridBuilder : MonoBehaviour
    {
        public int width;
        public int height;
        public TileCell cellPrefab;
        public Vector2 cellSize = new Vector2(1, 1);

        public void Build()
        {
            var grid = new PointGrid<GridPoint2, TileCell>();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var point = new GridPoint2(x, y);
                    TileCell cell = Instantiate(cellPrefab, GridToWorld(point), Quaternion.identity);
                    cell.transform.SetParent(transform);
                    grid.Add(point, cell);
                }
            }

            var map = new GridMap<GridPoint2>(GridToWorld, WorldToGrid);
            foreach (var behaviour in GetComponents<GridBehaviour<GridPoint2, TileCell>>())
            {
                behaviour.Grid = grid;
                behaviour.GridMap = map;
                behaviour.InitGrid();
            }
        }

        private Vector3 GridToWorld(GridPoint2 point)
        {
            return transform.position + new Vector3(point.X * cellSize.x, point.Y * cellSize.y, 0);
        }

        // The point whose cell centre is nearest; it may lie outside the rectangle.
        private GridPoint2 WorldToGrid(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            int x = (int)Math.Floor(offset.x / cellSize.x + 0.5f);
            int y = (int)Math.Floor(offset.y / cellSize.y + 0.5f);
            return new GridPoint2(x, y);
        }
    }
}
