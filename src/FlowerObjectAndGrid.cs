/*
 * Bundles a flower GameObject with the grid point it occupies and its hit points.
 */
using Gamelogic.Grids2;
using UnityEngine;

public struct FlowerObjectAndGrid
{
    public GameObject flowerObject;
    public GridPoint2 grid;
    public int hp;

    public FlowerObjectAndGrid(GameObject tmpFlowerObject, GridPoint2 tmpGrid, int tmpHp)
    {
        flowerObject = tmpFlowerObject;
        grid = tmpGrid;
        hp = tmpHp;
    }
}
