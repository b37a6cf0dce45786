using UnityEngine;

/// <summary>
/// A splash hit: the bullet's level sets the bomb's size and the position is where it burst.
/// </summary>
public struct BombLevel
{
    public int lv;
    public Vector3 position;

    public BombLevel(int tmpLv, Vector3 tmpPosition)
    {
        lv = tmpLv;
        position = tmpPosition;
    }
}
