using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid placement and contents of one room; dimensions default to 1 by 1.
/// </summary>
public class Room  {
	public int xPosition;
	public int zPosition;
	public int xDimention = 1;
	public int zDimention = 1;
	public int EnemyCount;
	public int UncommonEnemyCount;
	public List<RoomConnector> RoomConnectors = new List<RoomConnector>();
	public bool IsConnected;
	public bool HasBeenVisitedByPlayer;
	public List<MapTile> Tiles = new List<MapTile>();

	public int RoomStyleIndex = 1;//this is used to determine what style of objects to use for this room! 

	//Check if this room contains the given position, using world space position instead of grid position
	//Helpful for playr checks
	public bool IsInside(Vector3 position){
		// Tests in world space against each tile, so an empty Tiles list always gives false.
		for(int i = 0; i < Tiles.Count; ++i){
			if(Tiles[i].IsInside(position)){
				return true;
			}
		}
		return false;
	}
}
