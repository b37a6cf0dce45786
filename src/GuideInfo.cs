/*
 * Groups a flower kind, a world position and a top flag into one guide value.
 */
using UnityEngine;

public struct GuideInfo
{
    public bool isTop;
    public int flowerKind;
    public Vector3 position;

    public GuideInfo(bool tmpIsTop, int tmpFlowerKind, Vector3 tmpPosition)
    {
        isTop = tmpIsTop;
        flowerKind = tmpFlowerKind;
        position = tmpPosition;
    }
}
