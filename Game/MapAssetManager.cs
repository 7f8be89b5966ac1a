/*
 * Turns a generated tile grid (MapInfo) into scene objects, and later switches room renderers on
 * or off so that only rooms seen through connectors stay drawn. PlaceAssetsInWorld must run first.
 * It reads the tile-set prefabs into RoomTileSets and picks a style for each room and a door,
 * frame or open state for each connector. It then creates one container per room and per connector
 * and walks every interior tile, choosing floors, roofs, corners, walls, doors, elevators, cover
 * and cosmetics from the neighbouring tiles. Every piece goes through
 * AddWorldAssetFromArrayWithLocationAndFacing, which picks a weighted random prefab and orients
 * it. HideRoomsOtherThanContaining reads the dictionaries filled during placement, so calling it
 * before placement fails on missing keys.
 */
using UnityEngine;
using System.Collections.Generic;



public class MapAssetManager : MonoBehaviour {





	/// <summary>
	/// World size of one grid cell. Tile (x, z) sits at local position (x * TileSize, 0, z *
	/// TileSize) under this object, so with the default 2 tile (3, 4) is centred at local (6, 0,
	/// 8).
	/// </summary>
	public float TileSize = 2f;

	/// <summary>
	/// Each prefab becomes one RoomTileSet at the same index. Its child containers ("FloorTiles",
	/// "WallTiles" and so on) supply the candidate pieces, and a room's RoomStyleIndex selects
	/// among them.
	/// </summary>
	public GameObject[] TileSetPrefabs;
	/// <summary>
	/// Door prefabs shared by every style. They are spawned only for connector tiles marked
	/// HasDoor.
	/// </summary>
	public GameObject[] TileSetConnectorDoors;

	/// <summary>
	/// A connector between two rooms of the same style stays fully open (no frame) when
	/// Random.value is at or below this value.
	/// </summary>
	public float OpenConnectorChance = 0.6f;
	/// <summary>
	/// Among same-style connectors that did get a frame, the fraction that also get a door.
	/// </summary>
	public float SameSetHasDoorChance = 0.1f;

	/// <summary>
	/// Chance per tile, next to at least one plain solid wall, of placing one wall-hugging cover
	/// prop.
	/// </summary>
	public float WallCoverChance = 0.3f;
	/// <summary>
	/// Chance per tile with no plain solid neighbour of placing one free-standing cover prop,
	/// before the strict rules below can still reject it.
	/// </summary>
	public float OpenCoverChance = 0.3f;
	/// <summary>
	/// Rolled separately for every solid side of a tile, so a tile in a corner can get two
	/// cosmetics.
	/// </summary>
	public float CosmeticChance = 0.25f;

	[HideInInspector] public Vector3 PlayerSpawnLocation;
	/// <summary>
	/// Created by SetupProps as a child of this object, so Clear destroys it along with the map.
	/// </summary>
	[HideInInspector] public GameObject DropContainer;

	public GameObject[] CommonEnemies;
	public GameObject[] UncommonEnemies;

	/// <summary>
	/// When false, no wall cosmetic is placed against the outer boundary walls, meaning sides where
	/// x equals OuterSize.x or 2, or z equals OuterSize.z or 2.
	/// </summary>
	public bool AllowCosmeticsOnOuterWalls = true;
	/// <summary>
	/// When false, a wall that received wall cover on this tile gets no cosmetic on the same side.
	/// </summary>
	public bool AllowCoverCosmeticOverlap = true;
	/// <summary>
	/// Rejects open cover when both diagonal tiles on any one side (east, west, north or south
	/// pair) are solid.
	/// </summary>
	public bool StrictOpenCoverRules = false;
	/// <summary>
	/// Only checked when the strict rule did not already apply. It rejects open cover if any
	/// diagonal tile is solid or any of the eight surrounding tiles already has cover.
	/// </summary>
	public bool UltraStrictOpenCoverRules = false;
	/// <summary>
	/// Switches convex-corner detection to IsRoomOrDoorTile, so door tiles count as room space when
	/// deciding where a corner sticks out.
	/// </summary>
	public bool CornerTilesForDoorsOnly = false;
	/// <summary>
	/// Adds a second-ring check so a solid tile whose far sides are room space gets no convex
	/// corner pieces.
	/// </summary>
	public bool NoCornerTilesOnNubs = false;
	/// <summary>
	/// When false, tiles with a connector on any of their four sides get neither wall cover nor
	/// open cover.
	/// </summary>
	public bool AllowWallPropsInFrontOfDoors = false;

    /// <summary>
    /// Indexed by Room.RoomStyleIndex. It holds template GameObjects taken from the prefabs, not
    /// scene instances.
    /// </summary>
    RoomTileSet[] RoomTileSets;

    /// <summary>
    /// Empty container per room under this object. Room tiles and their walls are parented here so
    /// the room's renderers can be found together.
    /// </summary>
    Dictionary<Room, GameObject> RoomParents = new Dictionary<Room, GameObject>();
    /// <summary>
    /// Snapshot of every renderer under each room container, taken once at the end of
    /// PlaceAssetsInWorld. Later-added children are not included.
    /// </summary>
    Dictionary<Room, Renderer[]> RoomRenderers = new Dictionary<Room, Renderer[]>();
    /// <summary>
    /// Last applied visibility per room. It starts true because all renderers are enabled when
    /// spawned, and lets HideRoomsOtherThanContaining touch only rooms whose state changed.
    /// </summary>
    Dictionary<Room, bool> RoomPreviousVisibility = new Dictionary<Room, bool>();
    /// <summary>
    /// Container per connector that holds the frames and connector-tile pieces. These containers
    /// are never included in the room renderer toggling.
    /// </summary>
    Dictionary<RoomConnector, GameObject> RoomConnectorParents = new Dictionary<RoomConnector, GameObject>();
    /// <summary>
    /// Per-pass flag recording which connectors the visibility walk has looked through. It is reset
    /// to false at the start of every HideRoomsOtherThanContaining call.
    /// </summary>
    Dictionary<RoomConnector, bool> RoomConnectorVisibility = new Dictionary<RoomConnector, bool>();




    /// <summary>
    /// Linear scan over the whole interior grid for the walkable (or elevator) tile whose square
    /// contains the point's x and z; height is ignored. Returns null when the point is outside
    /// every such tile.
    /// </summary>
    MapTile FindTileThatContains(MapInfo InternalMapInfo, Vector3 position) {

        for (int x = 1; x <= InternalMapInfo.OuterSize.x; x++) {

            for (int z = 1; z <= InternalMapInfo.OuterSize.z; z++) {

                // World-space centre of tile (x, z), offset by this object's position but not its
                // rotation or scale.
                float xPosition = this.transform.position.x + x * TileSize;
                float zPosition = this.transform.position.z + z * TileSize;


                // Solid tiles are skipped unless they are elevators, so points inside walls
                // resolve to null.
                if ((!InternalMapInfo.MapTiles[x, z].IsSolid || InternalMapInfo.MapTiles[x, z].IsElevator)) {


                    // Strict inequalities on both sides. With TileSize 2 and this object at the
                    // origin, x = 5.5 falls in tile x = 3 (range 5 to 7), while x = 5.0 lies
                    // exactly on a boundary and matches neither neighbour.
                    if (position.x > xPosition - TileSize * 0.5f && position.x < xPosition + TileSize * 0.5f 
                        && position.z > zPosition - TileSize * 0.5f && position.z < zPosition + TileSize * 0.5f) {

                        return InternalMapInfo.MapTiles[x, z];
                    }



                }

            }




        }

        return null;
    }



    /// <summary>
    /// Maps a point to a Room. Ordinary tiles return their own Room, and connector tiles are split
    /// at their centre line between the two rooms they join.
    /// </summary>
    Room FindRoomThatContains(MapInfo InternalMapInfo, Vector3 position) {

        MapTile tile = FindTileThatContains(InternalMapInfo, position);

        if (tile == null) {
            return null;
        }

        // A connector tile belongs to two rooms, so the side of its centre the point lies on
        // decides which one is returned.
        if (tile.RoomConnector != null) {

            if (tile.FacingDirection == Facing.EastWest) {

                // EastWest connectors split along x. With TileSize 2 and the tile at x = 4 (centre
                // 8), a point at x = 8.3 returns Room2 and one at x = 7.9 returns Room1.
                if (position.x > this.transform.position.x + tile.x * TileSize) {
                    return tile.RoomConnector.Room2;
                } else {
                    return tile.RoomConnector.Room1;
                }



            } else if (tile.FacingDirection == Facing.NorthSouth) {

                if (position.z > this.transform.position.z + tile.z * TileSize) {
                    return tile.RoomConnector.Room2;
                } else {
                    return tile.RoomConnector.Room1;
                }


            }


            // Reached only when FacingDirection is neither EastWest nor NorthSouth.
            return tile.RoomConnector.Room1;

        }


        return tile.Room;
    }




    /// <summary>
    /// Entry point of the recursive portal walk. For each connector of the room it tries the room
    /// on the far side, and TryToAddRoom recurses back here for rooms it adds. When isInRoom is
    /// true, a connector only needs to touch the camera frustum. Deeper levels pass false and use
    /// the narrower portal test.
    /// </summary>
    void FindRoomsVisibleFrom(Room room, MapInfo InternalMapInfo, Vector3 position, ref List<Room> visibleRooms, bool isInRoom = true) {

        if (room == null) {
            return;
        }

        Plane[] frustumPlanes = null;


            // Planes are recomputed on every call, including each recursive one, from the main
            // camera held by GlobalGameInfo. The same frustum is used at every depth.
            frustumPlanes = GeometryUtility.CalculateFrustumPlanes(GlobalGameInfo.Instance.GameControllerInstance.MainCamera);

        foreach (RoomConnector connector in room.RoomConnectors) {


            // The neighbour, not the current room, is the candidate being tested.
            TryToAddRoom(OtherRoom(room, connector), connector, InternalMapInfo, position, ref visibleRooms, isInRoom, frustumPlanes);






        }





    }


    /// <summary>
    /// Picks the far side by reference identity. Any room that is not Room1, including null, yields
    /// Room1.
    /// </summary>
    Room OtherRoom(Room room, RoomConnector connector) {
        if (System.Object.ReferenceEquals(room, connector.Room1)) {
            return connector.Room2;
        } else {
            return connector.Room1;
        }
    }



    /// <summary>
    /// Decides whether the room beyond the connector is visible and, if so, adds it, flags the
    /// connector and recurses from it. The room parameter is the far room, and otherRoom below is
    /// the near room the view is coming from.
    /// </summary>
    void TryToAddRoom(Room room, RoomConnector connector, MapInfo InternalMapInfo, Vector3 position, ref List<Room> visibleRooms, bool isInRoom, Plane[] cameraPlanes = null) {
        // Each room is added before recursing from it, so this check keeps cycles in the room
        // graph from recursing forever.
        if (visibleRooms.Contains(room)) {
            return;
        }


        // Centre of the connector cube, lifted half a tile above this object so it covers
        // floor-to-roof height at one tile tall.
        Vector3 connectorLocation = new Vector3(this.transform.position.x + connector.xPosition * TileSize, this.transform.position.y + TileSize * 0.5f, this.transform.position.z + connector.zPosition * TileSize);
        // Because room is already the far side, this yields the near room whose connectors were
        // reached earlier in the walk.
        Room otherRoom = OtherRoom(room, connector);

        if (isInRoom) { 


            // The first level needs the camera frustum, so without planes nothing is added.
            if (cameraPlanes == null) {
                return;
            }


            // A cube one tile on each side around the connector. Touching the frustum at all is
            // enough to see through it from inside the current room.
            Bounds connectorBounds = new Bounds(connectorLocation, new Vector3(TileSize, TileSize, TileSize));

            if (GeometryUtility.TestPlanesAABB(cameraPlanes, connectorBounds)) {

                // Adding the room and flagging the connector before recursing lets deeper levels
                // find this connector as the one the view entered through.
                visibleRooms.Add(room);
                RoomConnectorVisibility[connector] = true;
                FindRoomsVisibleFrom(room, InternalMapInfo, position, ref visibleRooms, false);
            }


        } else {

            // The portal planes below are built from the camera's own right and up axes, so they
            // follow camera roll and pitch.
            Transform cam = GlobalGameInfo.Instance.GameControllerInstance.MainCamera.transform;

            // Midpoints of the four edges of a one-tile square around the connector centre, facing
            // the camera.
            Vector3 connectorTopLocation = connectorLocation + cam.up * TileSize * 0.5f;
            Vector3 connectorBottomLocation = connectorLocation - cam.up * TileSize * 0.5f;
            Vector3 connectorRightLocation = connectorLocation + cam.right * TileSize * 0.5f;
            Vector3 connectorLeftLocation = connectorLocation - cam.right * TileSize * 0.5f;




            // Directions from the camera to each edge midpoint; each plane contains the camera ray
            // to its edge.
            Vector3 topRayDirection = (connectorTopLocation - cam.position).normalized;
            Vector3 bottomRayDirection = (connectorBottomLocation - cam.position).normalized;
            Vector3 leftRayDirection = (connectorLeftLocation - cam.position).normalized;
            Vector3 rightRayDirection = (connectorRightLocation - cam.position).normalized;



            // Each normal is perpendicular to its ray and to the camera axis along that edge. The
            // cross-product order is flipped for bottom and right so that all four normals point
            // toward the opening's inside.
            Vector3 topPlaneNormal = Vector3.Cross(cam.right, topRayDirection);
            Vector3 bottomPlaneNormal = Vector3.Cross(bottomRayDirection, cam.right);
            Vector3 leftPlaneNormal = Vector3.Cross(cam.up, leftRayDirection);
            Vector3 rightPlaneNormal = Vector3.Cross(rightRayDirection, cam.up);



            // Planes through the edge midpoints, so together they form a pyramid from the camera
            // through the connector opening.
            Plane topPlane = new Plane(topPlaneNormal, connectorTopLocation);

            Plane bottomPlane = new Plane(bottomPlaneNormal, connectorBottomLocation);

            Plane leftPlane = new Plane(leftPlaneNormal, connectorLeftLocation);

            Plane rightPlane = new Plane(rightPlaneNormal, connectorRightLocation);


            // Four side planes with no near or far plane, so depth along the view is unbounded.
            Plane[] nextPlanes = new Plane[4] { topPlane, bottomPlane, leftPlane, rightPlane };


            // Only connectors of the near room that this pass has already flagged, other than this
            // one, can vouch for seeing through to the far room.
            foreach (RoomConnector nextConnector in otherRoom.RoomConnectors) {


                // The indexer needs every connector to have a key. HideRoomsOtherThanContaining
                // resets them all before the walk starts.
                if (!System.Object.ReferenceEquals(nextConnector, connector) && RoomConnectorVisibility[nextConnector]) {



                    Vector3 nextConnectorLocation = new Vector3(this.transform.position.x + nextConnector.xPosition * TileSize, this.transform.position.y + TileSize * 0.5f, this.transform.position.z + nextConnector.zPosition * TileSize);





                    // Flattened to the ground plane, so only the horizontal viewing angle toward
                    // the connector counts.
                    Vector3 dirToConnector = (new Vector3(connectorLocation.x, 0, connectorLocation.z) - new Vector3(cam.position.x, 0, cam.position.z)).normalized;
                    // Axis the opening is crossed along: x for EastWest connectors, z for the
                    // rest.
                    Vector3 connectorFacing = connector.FacingDirection == Facing.EastWest ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1);




                    // Requires looking within 60 degrees of the crossing axis. Straight on gives
                    // 1, at 45 degrees about 0.71 passes, and at 70 degrees about 0.34 fails.
                    if (Mathf.Abs(Vector3.Dot(dirToConnector, connectorFacing)) >= 0.5f) {




                        // Same one-tile cube as the first level, but around the previously flagged
                        // connector.
                        Bounds nextConnectorBounds = new Bounds(nextConnectorLocation, new Vector3(TileSize, TileSize, TileSize));


                        Bounds connectorBounds = new Bounds(connectorLocation, new Vector3(TileSize, TileSize, TileSize));



                        // Both must hold: the earlier connector lies inside this connector's
                        // portal pyramid, and this connector is in the camera frustum.
                        if (GeometryUtility.TestPlanesAABB(nextPlanes, nextConnectorBounds) && GeometryUtility.TestPlanesAABB(cameraPlanes, connectorBounds)) {


                            visibleRooms.Add(room);
                            RoomConnectorVisibility[connector] = true;
                            FindRoomsVisibleFrom(room, InternalMapInfo, position, ref visibleRooms, false);
                            // One qualifying earlier connector is enough, and returning stops the
                            // far room from being added twice.
                            return;
                        }


                    }



                }



            }











        }









    }






    /// <summary>
    /// Rebuilds the visible-room set from a world position and enables or disables each room's
    /// renderers to match. It needs PlaceAssetsInWorld to have filled RoomRenderers,
    /// RoomPreviousVisibility and RoomConnectorVisibility.
    /// </summary>
    public void HideRoomsOtherThanContaining(MapInfo InternalMapInfo, Vector3 position) {

        Room containerRoom = FindRoomThatContains(InternalMapInfo, position);

        List<Room> visibleRooms = new List<Room>();

        // Added before the walk so the containing room is always visible. If the position is in no
        // tile this is null and FindRoomsVisibleFrom returns at once.
        visibleRooms.Add(containerRoom);




        // Flags left from the previous call would let the portal test treat stale connectors as
        // already looked through.
        foreach (RoomConnector connector in InternalMapInfo.RoomConnectors) {
            RoomConnectorVisibility[connector] = false;
        }

        // Fills visibleRooms through the recursion. The list passed by reference is shared by
        // every level.
        FindRoomsVisibleFrom(containerRoom, InternalMapInfo, position, ref visibleRooms);





		foreach (Room room in InternalMapInfo.Rooms) {

			bool newVisibility = visibleRooms.Contains(room);

			// Renderers are touched only when a room's state flips, so calling this every frame
			// costs little for rooms that stay as they were.
			if (RoomPreviousVisibility[room] != newVisibility) {



				foreach (Renderer parentRenderer in RoomRenderers[room]) {


					// Renderers whose objects have been destroyed compare equal to null in Unity
					// and are skipped.
					if (parentRenderer == null) {
						continue;
					}

					if (newVisibility) {
						parentRenderer.enabled = true;
					} else {
						parentRenderer.enabled = false;
					}

				}
			}



			// Recorded for every room, changed or not, so the next call compares against the state
			// just applied.
			RoomPreviousVisibility[room] = newVisibility;



		}
			




        


    }








    /// <summary>
    /// Destroys every child of this object, which covers room and connector containers, pieces
    /// parented directly here and the drop container. Unity's Destroy takes effect at the end of
    /// the frame, not immediately.
    /// </summary>
    public void Clear() {






        // Enumerating a transform while queuing children for destruction is allowed, because the
        // destruction is deferred.
        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }



    }

    /// <summary>
    /// First step of PlaceAssetsInWorld. It must run before SetRoomStyles, which needs
    /// RoomTileSets.Length.
    /// </summary>
    void SetupProps() {
        MakeTileSetInfoFromAllPrefabs();




        // Named container for dropped objects, parented here so Clear removes it too.
        DropContainer = new GameObject("DROP CONTAINER");
        DropContainer.transform.parent = transform;
    }



    /// <summary>
    /// Uniform random style for each room. Random.Range with ints excludes the upper bound, so
    /// indexes run from 0 to RoomTileSets.Length - 1.
    /// </summary>
    void SetRoomStyles(MapInfo InternalMapInfo) {
        foreach(Room room in InternalMapInfo.Rooms) {
            // Different rooms often get different styles, which in turn drives connector door
            // choice in SetConnectorStyles.
            room.RoomStyleIndex = Random.Range(0, RoomTileSets.Length);
        }
    }

    /// <summary>
    /// Marks each connector's tile as open, frame-only (IsConnector) or frame with door
    /// (IsConnector and HasDoor). Placement reads these flags later when choosing frames and doors.
    /// </summary>
    void SetConnectorStyles(MapInfo InternalMapInfo) {
        foreach(RoomConnector connector in InternalMapInfo.RoomConnectors) {

            // Connectors between differently styled rooms, or touching the spawn room, always get
            // a door so the style change happens at a door.
            if (connector.Room1.RoomStyleIndex != connector.Room2.RoomStyleIndex || System.Object.ReferenceEquals(connector.Room1, InternalMapInfo.SpawnRoom) || System.Object.ReferenceEquals(connector.Room2, InternalMapInfo.SpawnRoom)) {
               // set Has Door and is Connector
                InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].IsConnector = true;
                InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].HasDoor = true;
            } else {
                // if random calculation is good, change this to a non-set polybased connector, but with the same model to make transitions seamless
                if (Random.value > OpenConnectorChance) {
                    // With the defaults: 60% stay open, 40% get a frame, and of those 10% also get
                    // a door. That makes 36% frame only and 4% door overall for same-style
                    // connectors.
                    InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].IsConnector = true;
                    // Left open, the tile keeps IsConnector false, so placement treats it like a
                    // room tile and gives it floor and roof under its connector container.
                    if (Random.value < SameSetHasDoorChance) {
                        InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].HasDoor = true;
                    }
                }
            }

        }
    }



    /// <summary>
    /// Builds RoomTileSets with one entry per TileSetPrefabs element. With no prefabs it logs and
    /// leaves RoomTileSets as it was.
    /// </summary>
    void MakeTileSetInfoFromAllPrefabs() {



        if (TileSetPrefabs == null || TileSetPrefabs.Length == 0) {
            Debug.Log("No tileset prefabs to populate data with");
            return;
        }

        // Replaces any earlier array, so a second call discards the previous tile-set data.
        RoomTileSets = new RoomTileSet[TileSetPrefabs.Length];

        int index = 0;
        // The index is tracked by hand so that each prefab fills the slot matching its position in
        // TileSetPrefabs.
        foreach (GameObject tileSetPrefab in TileSetPrefabs) {

            MakeTileSetInfoFromSinglePrefab(tileSetPrefab, index);

            index++;

        }




    }

    /// <summary>
    /// Fills one RoomTileSet from named child containers of the prefab. A missing container leaves
    /// its field null, and AddWorldAssetFromArrayWithLocationAndFacing then places nothing for it.
    /// </summary>
    void MakeTileSetInfoFromSinglePrefab(GameObject tileSetPrefab, int setIndex) {


        RoomTileSets[setIndex] = new RoomTileSet();

        // Floor and roof are placed on every open tile, so a style without these containers leaves
        // bare tiles.
        RoomTileSets[setIndex].FloorObjects = GenerateMapPartsFrom(tileSetPrefab, "FloorTiles");
        RoomTileSets[setIndex].RoofObjects = GenerateMapPartsFrom(tileSetPrefab, "RoofTiles");
        // Wall and corner pieces are authored in one orientation (north for walls, south-east for
        // corners) and rotated at placement time.
        RoomTileSets[setIndex].NorthWallObjects = GenerateMapPartsFrom(tileSetPrefab, "WallTiles");
		RoomTileSets[setIndex].NorthOuterWallObjects = GenerateMapPartsFrom(tileSetPrefab, "OuterWallTiles");

        RoomTileSets[setIndex].SouthEastCornerConvexObjects = GenerateMapPartsFrom(tileSetPrefab, "ConvexCornerTiles");
        RoomTileSets[setIndex].SouthEastCornerConcaveObjects = GenerateMapPartsFrom(tileSetPrefab, "ConcaveCornerTiles");

        // ConnectorObjects are used for frames without doors; SetConnectorObjects for frames that
        // have a door.
        RoomTileSets[setIndex].ConnectorObjects = GenerateMapPartsFrom(tileSetPrefab, "ConnectorTiles");
        RoomTileSets[setIndex].SetConnectorObjects = GenerateMapPartsFrom(tileSetPrefab, "SetConnectorTiles");
        RoomTileSets[setIndex].WallCoverObjects = GenerateMapPartsFrom(tileSetPrefab, "WallCoverProps");
        RoomTileSets[setIndex].OpenCoverObjects = GenerateMapPartsFrom(tileSetPrefab, "OpenCoverProps");
        RoomTileSets[setIndex].WallCosmeticObjects = GenerateMapPartsFrom(tileSetPrefab, "WallCosmetics");
        RoomTileSets[setIndex].OpenCosmeticObjects = GenerateMapPartsFrom(tileSetPrefab, "OpenCosmetics");
        RoomTileSets[setIndex].ElevatorObjects = GenerateMapPartsFrom(tileSetPrefab, "Elevators");


        // Edge-only pieces go against straight wall runs, and nubs against single-tile-wide wall
        // protrusions.
        RoomTileSets[setIndex].NorthEdgeOnlyObjects = GenerateMapPartsFrom(tileSetPrefab, "EdgeOnlyTiles");
        RoomTileSets[setIndex].NorthNubObjects = GenerateMapPartsFrom(tileSetPrefab, "Nubs");



		// Only a missing container falls back to normal walls; an empty "OuterWallTiles" container
		// yields a zero-length array and no outer walls.
		if (RoomTileSets[setIndex].NorthOuterWallObjects == null) {
			RoomTileSets[setIndex].NorthOuterWallObjects = RoomTileSets[setIndex].NorthWallObjects;
		}


    }



    /// <summary>
    /// Collects the direct children of the named container as template objects. It returns null if
    /// no such child exists, or an empty array if the container has no children.
    /// </summary>
    GameObject[] GenerateMapPartsFrom(GameObject tileSetPrefab, string containerName) {
        GameObject[] ret = null;

        // Transform.Find with a plain name searches only direct children of the prefab root.
        Transform tileParentTransform = tileSetPrefab.transform.Find(containerName);

        if (tileParentTransform != null) {
            int tileCount = tileParentTransform.childCount;
            ret = new GameObject[tileCount];

            for (int i = 0; i < tileCount; i++) {

                // These are references into the prefab, not instances; they are cloned later by
                // Instantiate.
                ret[i] = tileParentTransform.GetChild(i).gameObject;

            }


        }

        return ret;

    }


    /// <summary>
    /// Builds the whole map from InternalMapInfo. It reads each interior tile and its neighbours up
    /// to two cells away, so the grid needs solid padding around OuterSize. It also fills the
    /// dictionaries that the visibility pass depends on.
    /// </summary>
    public void PlaceAssetsInWorld(MapInfo InternalMapInfo) {


        // Order matters: styles need RoomTileSets from SetupProps, and connector states need the
        // room styles.
        SetupProps();
        SetRoomStyles(InternalMapInfo);
        SetConnectorStyles(InternalMapInfo);

        int roomIndex = 0;
        // Room containers are created before the tile loop because every tile looks up its room's
        // container.
        foreach (Room room in InternalMapInfo.Rooms) {

            GameObject roomObj = new GameObject("Room Container " + roomIndex);
            roomObj.transform.parent = transform;
            roomObj.transform.localPosition = Vector3.zero;
            roomObj.transform.localEulerAngles = Vector3.zero;
            roomIndex++;

            // Dictionary.Add throws if a room is already present, so this expects the dictionaries
            // to be empty on entry.
            RoomParents.Add(room, roomObj);
            // Starts true because spawned renderers are enabled, matching what
            // HideRoomsOtherThanContaining will compare against.
            RoomPreviousVisibility.Add(room, true);

        }


        int connectorIndex = 0;
        // Connector containers are built the same way as room containers, at zero local offset and
        // rotation, so pieces keep grid-based local positions.
        foreach (RoomConnector connector in InternalMapInfo.RoomConnectors) {
            GameObject connectorObj = new GameObject("Room Connector " + connectorIndex);
            connectorObj.transform.parent = transform;
            connectorObj.transform.localPosition = Vector3.zero;
            connectorObj.transform.localEulerAngles = Vector3.zero;
            connectorIndex++;

            RoomConnectorParents.Add(connector, connectorObj);
            // Every connector gets a key here, which the portal test depends on when it reads the
            // indexer.
            RoomConnectorVisibility.Add(connector, false);

        }


        // Interior indices run from 1 to OuterSize inclusive, and neighbours at x - 1, x + 1 (and
        // further for nubs) are read, so MapTiles must extend beyond this range.
        for (int x = 1; x <= InternalMapInfo.OuterSize.x; x++) {
            for (int z = 1; z <= InternalMapInfo.OuterSize.z; z++) {


                // only create objects if the map tile isn't a solid block or a connector tile
                if (!InternalMapInfo.MapTiles[x, z].IsSolid && !InternalMapInfo.MapTiles[x, z].IsConnector) {


                    // transform which the tile parts will measure their rotations off of
                    Room currentRoom = InternalMapInfo.MapTiles[x, z].Room;
                    // Pieces for this tile go under its room's container by default.
                    Transform roomParentTransform = RoomParents[currentRoom].transform;

                    // Tiles that carry a RoomConnector (for example open connectors) are parented
                    // under the connector container, so they are not part of any room's renderer
                    // toggling.
                    if (InternalMapInfo.MapTiles[x, z].RoomConnector != null) {
                        roomParentTransform = RoomConnectorParents[InternalMapInfo.MapTiles[x, z].RoomConnector].transform;
                    }

                    // Frames facing a neighbouring connector go under that connector's container;
                    // when there is no connector the transform is null.
                    Transform westConnectorParentTransform = InternalMapInfo.MapTiles[x - 1, z].RoomConnector == null ? null : RoomConnectorParents[InternalMapInfo.MapTiles[x - 1, z].RoomConnector].transform;
                    Transform eastConnectorParentTransform = InternalMapInfo.MapTiles[x + 1, z].RoomConnector == null ? null : RoomConnectorParents[InternalMapInfo.MapTiles[x + 1, z].RoomConnector].transform;
                    Transform southConnectorParentTransform = InternalMapInfo.MapTiles[x, z - 1].RoomConnector == null ? null : RoomConnectorParents[InternalMapInfo.MapTiles[x, z - 1].RoomConnector].transform;
                    Transform northConnectorParentTransform = InternalMapInfo.MapTiles[x, z + 1].RoomConnector == null ? null : RoomConnectorParents[InternalMapInfo.MapTiles[x, z + 1].RoomConnector].transform;


                    RoomTileSet RoomTileSet;

                    // Tiles without a room fall back to style 0.
                    if (currentRoom == null) {
                        RoomTileSet = RoomTileSets[0];
                    } else {
                        RoomTileSet = RoomTileSets[currentRoom.RoomStyleIndex];
                    }








                    // floor and roof added no matter what
                    AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.RoofObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // Roof
                    // Floor and roof are placed first on every non-solid, non-connector tile.
                    // Everything after depends on which neighbours are room, wall, connector or
                    // elevator.
                    AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.FloorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // Floor



                    // Convex corners
                    if (CornerTilesForDoorsOnly) {



                        // Convex corner: the diagonal tile is not room or door while both
                        // orthogonal tiles between it and this tile are. The SE piece is then
                        // rotated by facing to the matching corner.
                        if (!InternalMapInfo.MapTiles[x-1, z-1].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x-1, z].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x, z-1].IsRoomOrDoorTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x+1, z-1].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x+1, z ].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x, z-1].IsRoomOrDoorTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x-1, z+1].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x-1, z].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x, z+1].IsRoomOrDoorTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x+1, z+1].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x+1, z].IsRoomOrDoorTile && InternalMapInfo.MapTiles[x, z+1].IsRoomOrDoorTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
                        }



                    } else if (NoCornerTilesOnNubs) {


                        // Same rule plus two more tiles beyond the solid diagonal. For the
                        // south-west diagonal at (x-1, z-1), tiles (x-2, z-1) and (x-1, z-2) must
                        // also be non-room, so a single-tile pillar surrounded by room gets no
                        // convex corners.
                        if (!InternalMapInfo.MapTiles[x - 1, z - 1].IsRoomTile && InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z - 1].IsRoomTile && !InternalMapInfo.MapTiles[x-2, z-1].IsRoomTile && !InternalMapInfo.MapTiles[x-1, z-2].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x + 1, z - 1].IsRoomTile && InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z - 1].IsRoomTile && !InternalMapInfo.MapTiles[x+2, z-1].IsRoomTile && !InternalMapInfo.MapTiles[x+1, z-2].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x - 1, z + 1].IsRoomTile && InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z + 1].IsRoomTile && !InternalMapInfo.MapTiles[x-2, z+1].IsRoomTile && !InternalMapInfo.MapTiles[x-1, z+2].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x + 1, z + 1].IsRoomTile && InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z + 1].IsRoomTile && !InternalMapInfo.MapTiles[x+2, z+1].IsRoomTile && !InternalMapInfo.MapTiles[x+1, z+2].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
                        }
                    } else {

                        // Plain rule using IsRoomTile only, so door tiles count as non-room here.
                        if (!InternalMapInfo.MapTiles[x - 1, z - 1].IsRoomTile && InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z - 1].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x + 1, z - 1].IsRoomTile && InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z - 1].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x - 1, z + 1].IsRoomTile && InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z + 1].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
                        }
                        if (!InternalMapInfo.MapTiles[x + 1, z + 1].IsRoomTile && InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && InternalMapInfo.MapTiles[x, z + 1].IsRoomTile) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConvexObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
                        }



                    }



                    // Concave Corners
                    if (!InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && !InternalMapInfo.MapTiles[x, z - 1].IsRoomTile) { // SOUTH EAST
                        // Concave corner: both orthogonal neighbours on one corner are non-room,
                        // so two walls meet at this tile's corner. Each of the four cases rotates
                        // the same SE piece.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConcaveObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
                    }

                    if (!InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && !InternalMapInfo.MapTiles[x, z - 1].IsRoomTile) { // SOUTH WEST
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConcaveObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
                    }

                    if (!InternalMapInfo.MapTiles[x - 1, z].IsRoomTile && !InternalMapInfo.MapTiles[x, z + 1].IsRoomTile) { // NORTH EAST
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConcaveObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
                    }

                    if (!InternalMapInfo.MapTiles[x + 1, z].IsRoomTile && !InternalMapInfo.MapTiles[x, z + 1].IsRoomTile) { // NORTH WEST
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SouthEastCornerConcaveObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
                    }






                    // Connectors / doors, special case doors for non-same room connectors, then cases for doors which are part of the same room connector (an actual Set)

                    // Door frames, non sets
                    if (InternalMapInfo.MapTiles[x + 1, z].IsConnector && !InternalMapInfo.MapTiles[x + 1, z].HasDoor) {
                        // Frame pieces are placed on this room tile facing the neighbouring
                        // connector tile, and parented to that connector's container.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), eastConnectorParentTransform);
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsConnector && !InternalMapInfo.MapTiles[x - 1, z].HasDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), westConnectorParentTransform);
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsConnector && !InternalMapInfo.MapTiles[x, z + 1].HasDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), northConnectorParentTransform);
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsConnector && !InternalMapInfo.MapTiles[x, z - 1].HasDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), southConnectorParentTransform);
                    }

            
                    // Door frames, same set
                    if (InternalMapInfo.MapTiles[x + 1, z].IsConnector && InternalMapInfo.MapTiles[x + 1, z].HasDoor) {
                        // The door itself sits one tile east, on the connector tile, and is
                        // parented directly to this object. It is never hidden with either room.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SetConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), eastConnectorParentTransform);
                        // Only the east and north checks spawn the door, so a door connector
                        // between two floor tiles receives it from just one side.
                        AddWorldAssetFromArrayWithLocationAndFacing(TileSetConnectorDoors, new Vector3(x * TileSize + TileSize, 0, z * TileSize), new Vector3(1, 0, 0), null);
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsConnector && InternalMapInfo.MapTiles[x - 1, z].HasDoor) {
                        // West and south neighbours get the frame only; the door comes from the
                        // tile on the other side of the connector.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SetConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), westConnectorParentTransform);
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsConnector && InternalMapInfo.MapTiles[x, z + 1].HasDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SetConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), northConnectorParentTransform);
                        AddWorldAssetFromArrayWithLocationAndFacing(TileSetConnectorDoors, new Vector3(x * TileSize, 0, z * TileSize + TileSize), new Vector3(0, 0, 1), null);
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsConnector && InternalMapInfo.MapTiles[x, z - 1].HasDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.SetConnectorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), southConnectorParentTransform);
                    }




                    // straight edge walls
                    if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && x != InternalMapInfo.OuterSize.x) {

                        // The inner wall is skipped only when the neighbour is an elevator and
                        // this tile is in the spawn room. Elevator pieces are placed there instead
                        // further down.
                        if (!InternalMapInfo.MapTiles[x + 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform); // East 
                        }
                    }
                    // x == 2 (and z == 2 below) is treated as the low boundary, matching OuterSize
                    // on the high side. Boundary walls are handled by the outer-wall pass instead.
                    if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && x != 2) {
                        if (!InternalMapInfo.MapTiles[x - 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform); // West
                        }
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && z != InternalMapInfo.OuterSize.z) {
                        if (!InternalMapInfo.MapTiles[x, z + 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // North
                        }
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && z != 2) {
                        if (!InternalMapInfo.MapTiles[x, z - 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                            AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform); // South
                        }
                    }




                    // Nubs
                    if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && !InternalMapInfo.MapTiles[x + 1, z + 1].IsSolid && !InternalMapInfo.MapTiles[x + 1, z - 1].IsSolid) {
                        // A solid neighbour whose two side neighbours are both open, i.e. a wall
                        // one tile wide poking into the room.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthNubObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform); // East (Facing West)
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && !InternalMapInfo.MapTiles[x - 1, z + 1].IsSolid && !InternalMapInfo.MapTiles[x - 1, z - 1].IsSolid) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthNubObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform); // West (Facing East)
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && !InternalMapInfo.MapTiles[x - 1, z + 1].IsSolid && !InternalMapInfo.MapTiles[x + 1, z + 1].IsSolid) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthNubObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // North (Facing South)
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && !InternalMapInfo.MapTiles[x - 1, z - 1].IsSolid && !InternalMapInfo.MapTiles[x + 1, z - 1].IsSolid) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthNubObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform); // South (Facing North)
                    }



                    // edge only tiles (stuff sticking out further from the wall on exposed edges, but flat against anything else
                    if (InternalMapInfo.MapTiles[x + 1, z].IsWallOrDoor && InternalMapInfo.MapTiles[x + 1, z - 1].IsWallOrDoor && InternalMapInfo.MapTiles[x + 1, z + 1].IsWallOrDoor) {
                        // The neighbour and both of its side neighbours are wall or door, so this
                        // tile faces a straight run and not an exposed end.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthEdgeOnlyObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform); // East (Facing West)
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsWallOrDoor && InternalMapInfo.MapTiles[x - 1, z - 1].IsWallOrDoor && InternalMapInfo.MapTiles[x - 1, z + 1].IsWallOrDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthEdgeOnlyObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform); // West (Facing East)
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsWallOrDoor && InternalMapInfo.MapTiles[x + 1, z + 1].IsWallOrDoor && InternalMapInfo.MapTiles[x - 1, z + 1].IsWallOrDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthEdgeOnlyObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // North (Facing South)
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsWallOrDoor && InternalMapInfo.MapTiles[x + 1, z - 1].IsWallOrDoor && InternalMapInfo.MapTiles[x - 1, z - 1].IsWallOrDoor) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthEdgeOnlyObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform); // South (Facing North)
                    }




                    // exterior walls, floor and elevators
                    if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && InternalMapInfo.MapTiles[x + 1, z].IsElevator && System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                        // Elevators only appear from the spawn room. They are parented to this
                        // object, not a room container, so they are never hidden.
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ElevatorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), null); // East 
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && InternalMapInfo.MapTiles[x - 1, z].IsElevator && System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ElevatorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), null); // West
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && InternalMapInfo.MapTiles[x, z + 1].IsElevator && System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ElevatorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), null); // North
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && InternalMapInfo.MapTiles[x, z - 1].IsElevator && System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {
                        AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.ElevatorObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), null); // South
                    }






                    // Outer walls mirror the inner-wall rule, but only on boundary tiles and never
                    // in front of elevators.
                    if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && !InternalMapInfo.MapTiles[x + 1, z].IsElevator && x == InternalMapInfo.OuterSize.x) {
						AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthOuterWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform); // East 
                    }
                    if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && !InternalMapInfo.MapTiles[x - 1, z].IsElevator && x == 2) {
						AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthOuterWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform); // West
                    }
                    if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && !InternalMapInfo.MapTiles[x, z + 1].IsElevator && z == InternalMapInfo.OuterSize.z) {
						AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthOuterWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform); // North
                    }
                    if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && !InternalMapInfo.MapTiles[x, z - 1].IsElevator && z == 2) {
						AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.NorthOuterWallObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform); // South
                    }





					// Record which side got wall cover on this tile, so the cosmetic pass can
					// avoid doubling up when overlap is disallowed.
					bool northWallCovered = false;
					bool southWallCovered = false;
					bool eastWallCovered = false;
					bool westWallCovered = false;


                    // Reduces to: props allowed anywhere, or no orthogonal neighbour is a
                    // connector.
                    if (AllowWallPropsInFrontOfDoors || !AllowWallPropsInFrontOfDoors && !InternalMapInfo.MapTiles[x + 1, z].IsConnector && !InternalMapInfo.MapTiles[x - 1, z].IsConnector && !InternalMapInfo.MapTiles[x, z + 1].IsConnector && !InternalMapInfo.MapTiles[x, z - 1].IsConnector) {



                        // Any orthogonal elevator neighbour blocks wall cover in the spawn room
                        // and all open cover.
                        bool adjacentToEspace = false;
                        if (InternalMapInfo.MapTiles[x + 1, z].IsElevator || InternalMapInfo.MapTiles[x - 1, z].IsElevator || InternalMapInfo.MapTiles[x, z + 1].IsElevator || InternalMapInfo.MapTiles[x, z - 1].IsElevator) {
                            adjacentToEspace = true;
                        }



                        List<Vector3> possibleCoverDirections = new List<Vector3>();

                        // Only plain solid walls qualify as cover backing; elevator tiles are
                        // excluded.
                        if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && !InternalMapInfo.MapTiles[x + 1, z].IsElevator) {
                            possibleCoverDirections.Add(new Vector3(1, 0, 0));
                        }
                        if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && !InternalMapInfo.MapTiles[x - 1, z].IsElevator) {
                            possibleCoverDirections.Add(new Vector3(-1, 0, 0));
                        }
                        if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && !InternalMapInfo.MapTiles[x, z + 1].IsElevator) {
                            possibleCoverDirections.Add(new Vector3(0, 0, 1));
                        }
                        if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && !InternalMapInfo.MapTiles[x, z - 1].IsElevator) {
                            possibleCoverDirections.Add(new Vector3(0, 0, -1));
                        }

						Vector3 selectedCoverDirection;

                        // Wall cover needs at least one backing wall and a successful roll, and
                        // must not be a spawn-room tile next to an elevator.
                        if (possibleCoverDirections.Count > 0 && Random.value < WallCoverChance && !(System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom) && adjacentToEspace)) {
							// When several walls qualify, one is picked uniformly, so a corner
							// tile gets at most one wall-cover prop.
							int index = Random.Range(0, possibleCoverDirections.Count);
							selectedCoverDirection = possibleCoverDirections[index];


							// Directions are exact unit axes, so a 0.9 threshold identifies the
							// side.
							if (selectedCoverDirection.z > 0.9f) {
								northWallCovered = true;
							}
							if (selectedCoverDirection.z < -0.9f) {	
								southWallCovered = true;
							}

							if (selectedCoverDirection.x > 0.9f) {
								eastWallCovered = true;
							}
							if (selectedCoverDirection.x < -0.9f) {
								westWallCovered = true;
							}
								
							// Wall cover does not set HasCover, so the cosmetic checks below and
							// the ultra-strict neighbour check do not see it.
							AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCoverObjects, new Vector3(x * TileSize, 0, z * TileSize), selectedCoverDirection, roomParentTransform);

                        } else if (possibleCoverDirections.Count == 0 && Random.value < OpenCoverChance && !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom) && !adjacentToEspace) {





                            // When either strict rule rejects, continue moves to the next z and
                            // also skips the wall-cosmetic pass for this tile.
                            if (StrictOpenCoverRules && ((InternalMapInfo.MapTiles[x + 1, z + 1].IsSolid && InternalMapInfo.MapTiles[x + 1, z - 1].IsSolid || InternalMapInfo.MapTiles[x - 1, z + 1].IsSolid && InternalMapInfo.MapTiles[x - 1, z - 1].IsSolid) || (InternalMapInfo.MapTiles[x + 1, z + 1].IsSolid && InternalMapInfo.MapTiles[x - 1, z + 1].IsSolid || InternalMapInfo.MapTiles[x + 1, z - 1].IsSolid && InternalMapInfo.MapTiles[x - 1, z - 1].IsSolid))) {
                                // Too many walls around, don't put
                                continue;
                            } else if (UltraStrictOpenCoverRules && ((InternalMapInfo.MapTiles[x + 1, z + 1].IsSolid || InternalMapInfo.MapTiles[x + 1, z - 1].IsSolid || InternalMapInfo.MapTiles[x - 1, z + 1].IsSolid || InternalMapInfo.MapTiles[x - 1, z - 1].IsSolid || InternalMapInfo.MapTiles[x + 1, z + 1].HasCover || InternalMapInfo.MapTiles[x + 1, z - 1].HasCover || InternalMapInfo.MapTiles[x - 1, z + 1].HasCover || InternalMapInfo.MapTiles[x - 1, z - 1].HasCover || InternalMapInfo.MapTiles[x + 1, z].HasCover || InternalMapInfo.MapTiles[x - 1, z].HasCover || InternalMapInfo.MapTiles[x, z + 1].HasCover || InternalMapInfo.MapTiles[x, z - 1].HasCover))) {
                                // Too many walls or cover around, don't put
                                continue;
                            }














                            // Set before spawning, and set even if the cover array is empty or
                            // nothing passes the commonness roll. The grid is walked x outer and z
                            // inner, so the ultra-strict check only sees cover on tiles at lower x
                            // or at the same x with lower z.
                            InternalMapInfo.MapTiles[x, z].HasCover = true;






                            // Integer Random.Range excludes 4, giving one of four equally likely
                            // facings.
                            int rand = Random.Range(0, 4);

                            if (rand == 0) {
                                AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.OpenCoverObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
                            }

                            if (rand == 1) {
                                AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.OpenCoverObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
                            }

                            if (rand == 2) {
                                AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.OpenCoverObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
                            }

                            if (rand == 3) {
                                AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.OpenCoverObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
                            }



                        }






                    }








                    // cosmetics placed on walls

                    if (!AllowCoverCosmeticOverlap) {


												// Skipped entirely when wall cover was placed
												// against the east wall on this tile.
												if (!eastWallCovered) {


													// On the high x boundary the outer wall is excluded
													// when cosmetics on outer walls are off.
													if (AllowCosmeticsOnOuterWalls || x != InternalMapInfo.OuterSize.x) {
														// East
														if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
															// Same elevator exception as the inner walls: no
															// cosmetic on an elevator seen from the spawn room.
															if (!InternalMapInfo.MapTiles[x + 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

																AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
															}
														}
													}


												}



												if (!westWallCovered) {
													if (AllowCosmeticsOnOuterWalls || x != 2) {

														// West
														if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
															if (!InternalMapInfo.MapTiles[x - 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

																AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
															}
														}


													}



												}




												if (!northWallCovered) {
													if (AllowCosmeticsOnOuterWalls || z != InternalMapInfo.OuterSize.z) {

														// North
														if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
															if (!InternalMapInfo.MapTiles[x, z + 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

																AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
															}
														}


													}



												}



												if (!southWallCovered) {
													if (AllowCosmeticsOnOuterWalls || z != 2) {

														// South
														if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
															if (!InternalMapInfo.MapTiles[x, z - 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

																AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
															}
														}


													}



												}



						} else {
                    // cosmetics allowed to overlap wall cover

						if (AllowCosmeticsOnOuterWalls || x != InternalMapInfo.OuterSize.x) {
							// East
							if (InternalMapInfo.MapTiles[x + 1, z].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
								// Same four rolls as above, but without the covered-side checks,
								// so a cosmetic can share a wall with wall cover.
								if (!InternalMapInfo.MapTiles[x + 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

									AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(1, 0, 0), roomParentTransform);
								}
							}
						}

						if (AllowCosmeticsOnOuterWalls || x != 2) {

							// West
							if (InternalMapInfo.MapTiles[x - 1, z].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
								if (!InternalMapInfo.MapTiles[x - 1, z].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

									AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(-1, 0, 0), roomParentTransform);
								}
							}
						}
						if (AllowCosmeticsOnOuterWalls || z != InternalMapInfo.OuterSize.z) {

							// North
							if (InternalMapInfo.MapTiles[x, z + 1].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
								if (!InternalMapInfo.MapTiles[x, z + 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

									AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, 1), roomParentTransform);
								}
							}
						}

						if (AllowCosmeticsOnOuterWalls || z != 2) {
							// South
							if (InternalMapInfo.MapTiles[x, z - 1].IsSolid && Random.value < CosmeticChance && !InternalMapInfo.MapTiles[x, z].HasCover) {
								if (!InternalMapInfo.MapTiles[x, z - 1].IsElevator || !System.Object.ReferenceEquals(InternalMapInfo.MapTiles[x, z].Room, InternalMapInfo.SpawnRoom)) {

									AddWorldAssetFromArrayWithLocationAndFacing(RoomTileSet.WallCosmeticObjects, new Vector3(x * TileSize, 0, z * TileSize), new Vector3(0, 0, -1), roomParentTransform);
								}
							}
						}

					}




                }


            }
        }




        // Renderers are gathered only after every tile is placed, so the snapshot includes all
        // pieces parented under each room container.
        foreach (Room room in InternalMapInfo.Rooms) {
            Renderer[] theseRenderers = RoomParents[room].gameObject.gameObject.GetComponentsInChildren<Renderer>();

            RoomRenderers.Add(room, theseRenderers);

        }




    }





    /// <summary>
    /// Instantiates one weighted random prefab from the array under the given parent (or this
    /// object if null) at a local grid position, facing a parent-local direction. It returns the
    /// new transform, or null when nothing is placed.
    /// </summary>
    Transform AddWorldAssetFromArrayWithLocationAndFacing(GameObject[] assetArray, Vector3 location, Vector3 facing, Transform parentTransform = null) {

        // A missing or empty container from GenerateMapPartsFrom makes that feature silently
        // absent.
        if (assetArray == null || assetArray.Length == 0) {
            return null;
        }


        int chosenAssetId = 0;
        float rand;

        List<int> possibleIndexes = new List<int>();

        // One roll per call is shared by all candidates.
        rand = Random.value;

        // first add all that pass the rand test
        for (int i = 0; i < assetArray.Length; i++) {
            // Candidates without a Commonness component are never eligible.
            Commonness comp = assetArray[i].GetComponent<Commonness>();

            // An asset is eligible when its CommonnessFactor is at least the roll. With factors
            // 1.0, 0.5 and 0.1 and a roll of 0.3, the first two qualify. An asset with factor 0.1
            // is therefore eligible in only 10% of calls.
            if (comp != null && comp.CommonnessFactor >= rand) {
                possibleIndexes.Add(i);
            }
        }








        // If the roll exceeds every factor, no piece is placed at this spot.
        if (possibleIndexes.Count == 0) {

            return null;
        }



        // Uniform pick among the eligible indexes, so commonness only gates eligibility and does
        // not weight the final choice.
        chosenAssetId = possibleIndexes[Random.Range(0, possibleIndexes.Count)];




        // Assigning parent afterwards keeps the world pose, but both rotation and local position
        // are overwritten next.
        GameObject goRef = GameObject.Instantiate(assetArray[chosenAssetId]);

        // Null parents fall back to this object, which puts doors and elevators outside any room
        // container.
        if (parentTransform == null) {
            goRef.transform.parent = this.transform;
        } else {
            goRef.transform.parent = parentTransform;
        }

        // facing is treated as a direction in the parent's local space, so the piece's forward
        // axis follows any rotation of the container.
        goRef.transform.forward = goRef.transform.parent.localToWorldMatrix.MultiplyVector(facing);
        // Set after parenting so the grid position is interpreted relative to the parent.
        // Containers sit at zero local offset, so this matches the tile layout used elsewhere.
        goRef.transform.localPosition = location;

        // Callers here ignore the result.
        return goRef.transform;

    }












}
