/*
 * One grid cell: flags and derived properties classify it as wall, room, door or connector, and
 * IsInside tests a world position against it.
 */
using UnityEngine;

public class MapTile
{
    public int  x, z;
    public Room Room;

    public RoomConnector RoomConnector;

    public bool IsConnector;
    public bool IsSolid = true;

    public bool  HasDoor;
    public Facing FacingDirection;

    public bool HasCover;

    public bool IsElevator;

    public bool IsWallOrDoor      => IsSolid || HasDoor;
    public bool IsRoomTile       => !IsConnector && !IsSolid;
    public bool IsRoomOrDoorTile => (!IsSolid && !IsConnector) || (IsConnector && HasDoor);
    public bool IsRoomOrOpenConnectorTile => (!IsSolid && !IsConnector) || (IsConnector && !HasDoor);

    public bool IsInside(Vector3 position)
    {
        // The cell spans half a unit either side of its coordinates, edges included: x = 2 accepts
        // 1.5 to 2.5.
        if (position.x + 0.5f >= x && position.x + 0.5f <= x + 1 &&
            position.z + 0.5f >= z && position.z + 0.5f <= z + 1)
        {
            return true;
        }

        return false;
    }
}
