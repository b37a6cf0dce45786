// Stand-in for Grids 2's TileCell: the component on each cell object of a tile grid.
using UnityEngine;

namespace Gamelogic.Grids2
{
    public class TileCell : MonoBehaviour
    {
    }
}
