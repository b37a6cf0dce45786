/*
 * Groups a cannon kind, an upper position, a position and an integer kind into one value type, set
 * in a single constructor call.
 */
using NorvelixLibrary;
using UnityEngine;

public struct BloodStruct
{
    public EnumList.CANNON_KIND bloodType;
    public Vector3 upPos;
    public Vector3 position;
    public int bloodKind;

    /// <summary>
    /// Assigns each argument to one field, so no field keeps its default value.
    /// </summary>
    public BloodStruct(EnumList.CANNON_KIND tmpBloodType, Vector3 tmpUpPos, Vector3 tmpPosition, int tmpKind)
    {
        bloodType = tmpBloodType;
        upPos = tmpUpPos;
        position = tmpPosition;
        bloodKind = tmpKind;
    }
}
