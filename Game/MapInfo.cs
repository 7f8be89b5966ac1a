/*
 * Holds one map's layout: rooms, connectors, spawn room, outer size, elevator placement and tile
 * grid; ClearData restores every field to its starting default.
 */
using System.Collections.Generic;

public class MapInfo
{
    public List<Room>         Rooms            = new List<Room>();
    public List<RoomConnector> RoomConnectors = new List<RoomConnector>();

    public Room                SpawnRoom;
    public MapCoord            OuterSize        = new MapCoord(0, 0);
    public MapCoord            ElevatorLocation = new MapCoord(0, 0);
    public Facing              ElevatorFacing   = Facing.North;
    
    /// <summary>
    /// Grid of tiles; null until assigned, and null again after ClearData.
    /// </summary>
    public MapTile[,]          MapTiles;

    public void ClearData()
    {
        Rooms.Clear();
        RoomConnectors.Clear();

        SpawnRoom        = null;
        OuterSize        = new MapCoord(0, 0);
        ElevatorLocation = new MapCoord(0, 0);
        ElevatorFacing   = Facing.North;
        
        MapTiles = null;
    }
}
