/*
 * Groups prefab GameObject arrays by room piece: floors, roofs, north walls, south-east corners,
 * connectors, cover, cosmetics and elevators. It is plain data with no behaviour.
 */
using UnityEngine;

public class RoomTileSet  {
	public GameObject[] FloorObjects;
	public GameObject[] RoofObjects;
	public GameObject[] NorthWallObjects;
	public GameObject[] NorthOuterWallObjects;
	public GameObject[] NorthWallDecoratorObjects;
	public GameObject[] SouthEastCornerConvexObjects;
	public GameObject[] SouthEastCornerConcaveObjects;
	public GameObject[] NorthEdgeOnlyObjects;
	public GameObject[] ConnectorObjects;
	public GameObject[] SetConnectorObjects;
	public GameObject[] WallCoverObjects;
	public GameObject[] NorthNubObjects;
	public GameObject[] OpenCoverObjects;
	//wall and open can be at the same point, or combined
	public GameObject[] WallCosmeticObjects;
	public GameObject[] OpenCosmeticObjects;

	public GameObject[] ElevatorObjects;
}
