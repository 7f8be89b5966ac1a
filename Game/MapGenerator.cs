/*
 * Builds a random tile-grid level and answers questions about it during play. CreateMap picks a
 * seed and keeps rebuilding a layout on a MapScale by MapScale grid until the connection check
 * accepts it. Each layout places a spawn room with an elevator, packs larger rooms around it,
 * grows them by one tile, joins them with one-tile doorways starting from the spawn room, and
 * fills unreached rooms back in. The accepted MapInfo then goes to the MapAssetManager for
 * geometry, after which enemies, bosses and pickups are placed with physics tests and the VR rig
 * is moved into the spawn room. InternalMapInfo is the shared state that every generation step
 * reads and writes, and one seeded UnityEngine.Random stream drives all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// CreateMap fetches this component with GetComponent and uses it without a null check, so the
/// attribute keeps it present.
/// </summary>
[RequireComponent(typeof(MapAssetManager))]
public class MapGenerator : MapBase {


    /// <summary>
    /// Assigned in CreateMap. The spatial queries below return false while it is still null.
    /// </summary>
    [HideInInspector]
    public MapAssetManager MAG;

    /// <summary>
    /// Holds the tile grid, the rooms, the connectors, the spawn room and the elevator location of
    /// the current layout. Every generation attempt replaces it with a new instance.
    /// </summary>
    public MapInfo InternalMapInfo;

    /// <summary>
    /// Width and depth, in tiles, of the square spawn room. CreateNewLargeRoom uses this size while
    /// the layout has no SpawnRoom yet.
    /// </summary>
    public int SpawnRoomSize = 3;

    /// <summary>
    /// Inclusive bounds, in tiles, for each side of an ordinary room. MaxRoomSize also sets how
    /// many placement attempts are made.
    /// </summary>
    public int MinRoomSize = 2;
    public int MaxRoomSize = 10;
    /// <summary>
    /// Multiplies the number of room placement attempts in CalculateNumberOfLargeRoomAttemps.
    /// </summary>
    public int RoomDensityMultiplier = 2;

    /// <summary>
    /// Enemies that roll as uncommon are drawn from UncommonEnemies until a room hits its uncommon
    /// cap. Under ChaosCompound, Start replaces this array.
    /// </summary>
    public GameObject[] CommonEnemies;
    public GameObject[] UncommonEnemies;

    /// <summary>
    /// Each prefab in the array picked for the current difficulty gets one spawn attempt per map.
    /// </summary>
    public GameObject[] EasyBosses;
    public GameObject[] MediumBosses;
    public GameObject[] HardBosses;

    /// <summary>
    /// Pool for the ChaosCompound mutator. Start draws the uncommon enemy set from this pool,
    /// leaving out anything already in CommonEnemies.
    /// </summary>
    public GameObject[] RandomCompatibleEnemies;

    /// <summary>
    /// World height of the floor. It is used for the player spawn point and as the base height of
    /// enemy and weapon spawn probes.
    /// </summary>
    public float FloorHeight;

    /// <summary>
    /// Upper bound on how many enemies one chosen tile may receive. The PeoplePopulator mutator can
    /// raise it.
    /// </summary>
    public int EnemiesPerTile = 1;
    /// <summary>
    /// Chance per room tile, compared against Random.value, that the tile gets enemies. A value of
    /// 1 or more picks every eligible tile.
    /// </summary>
    public float EnemySpawnRate;

    /// <summary>
    /// Rebuilt in CreateMap on every map, so any value set in the Inspector is replaced.
    /// </summary>
    public int MapLayerMask;

    public bool SpawnWeapons;

    /// <summary>
    /// World position at the centre of the spawn room, recomputed by ResetPlayerPosition.
    /// </summary>
    Vector3 PlayerSpawnLocation;

    /// <summary>
    /// Taken from GameController.VRSpace. It stays unset when no GameController object exists,
    /// which is why ResetPlayerPosition is only called in that case.
    /// </summary>
    GameObject VRSpawnRig;

    Transform PlayerTransform;


    /// <summary>
    /// Pickups created here (saved guns, the bow and random weapons) are parented under the asset
    /// manager's container rather than under this object.
    /// </summary>
    public override GameObject DropContainer
    {
        get
        {
            return MAG.DropContainer;
        }
    }

    /// <summary>
    /// Passes the current eye position so the asset manager can hide every room other than the one
    /// that contains the eye.
    /// </summary>
    public void UpdateVisibility() {
        MAG.HideRoomsOtherThanContaining(InternalMapInfo, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position);
    }

    /// <summary>
    /// Tile (x, z) is centred at (x*TileSize, z*TileSize) and reaches half a tile to each side. The
    /// test below shifts the position by half a tile and compares it with the room's span. For
    /// example, with TileSize 4, xPosition 10 and xDimention 3, the span is 40 to 52, so x is
    /// accepted from 38 to 50, the outer edges of tiles 10 and 12. The bounds are inclusive.
    /// </summary>
    public override bool IsInsideSpawnRoom(Vector3 position) {
       
        if (InternalMapInfo == null) { return false; }

        if (MAG == null) { return false; }


        var tileSizes = MAG.TileSize;

        var spawnRoomPositions = InternalMapInfo.SpawnRoom;

        // The X and Z axes are checked separately, and a failure on either one rejects the
        // position. Height is ignored.
        if (position.x + tileSizes*0.5f < spawnRoomPositions.xPosition * tileSizes || position.x+ tileSizes * 0.5f > spawnRoomPositions.xPosition * tileSizes + spawnRoomPositions.xDimention*tileSizes) {
            return false;
        }
        if (position.z + tileSizes * 0.5f < spawnRoomPositions.zPosition* tileSizes || position.z + tileSizes * 0.5f > spawnRoomPositions.zPosition * tileSizes + spawnRoomPositions.zDimention* tileSizes) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ElevatorLocation is the spawn-room tile next to the elevator tile. The test accepts any
    /// point inside that one tile's square footprint, bounds included, at any height.
    /// </summary>
    public override bool IsInFrontOfElevator(Vector3 position) {
        if (InternalMapInfo == null) { return false; }

        if (MAG == null) { return false; }


        var tileSizes = MAG.TileSize;

        var spawnRoomPositions = InternalMapInfo.SpawnRoom;

        // Converts the tile index to the world position of the tile's centre.
        var elevatorPos = new Vector3(InternalMapInfo.ElevatorLocation.x * tileSizes, 0, InternalMapInfo.ElevatorLocation.z * tileSizes);
        if (position.x < elevatorPos.x - tileSizes * 0.5f) {
            return false;
        }
        if (position.x > elevatorPos.x + tileSizes * 0.5f) {
            return false;
        }
        if (position.z < elevatorPos.z - tileSizes * 0.5f) {
            return false;
        }
        if (position.z > elevatorPos.z + tileSizes * 0.5f) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Looks for a living enemy flagged as a boss. The scan stops at the first one found.
    /// </summary>
    public bool IsBossAlive() {
        foreach (var enemy in Enemies) {
            if (!enemy.IsDead() && enemy.IsBoss) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the position of the first living boss in Enemies. When there is none it returns
    /// Vector3.zero, which cannot be told apart from a boss standing at the origin.
    /// </summary>
    public Vector3 FindBossLocation() {
        foreach (var enemy in Enemies) {
            if (!enemy.IsDead() && enemy.IsBoss) {
                return enemy.transform.position;
            }
        }
        return Vector3.zero;
    }

    public int NumberOfEnemiesAlive() {
        var count = 0;
        foreach(var enemy in Enemies) {
            if (!enemy.IsDead()) {
                count++;
            }
        }
        return count;

    }

    /// <summary>
    /// Compares squared distances, which keeps the same order as true distances without a square
    /// root. If no enemy is alive it returns the origin.
    /// </summary>
    public Vector3 FindLocationOfNearestEnemyTo(Vector3 location) {
        var smallestDistance = float.PositiveInfinity;
        var nearestTransform = new Vector3(0, 0, 0);
        foreach (var enemy in Enemies) {
            if (!enemy.IsDead()) {
                var dist = location - enemy.transform.position;
                if (dist.sqrMagnitude < smallestDistance) {
                    smallestDistance = dist.sqrMagnitude;
                    nearestTransform = enemy.transform.position;
                }
            }
        }

        return nearestTransform;
    }

    /// <summary>
    /// Read-only access to the grid width, which is shared by both axes.
    /// </summary>
    public int CurrentMapScale {
        get {
            return MapScale;
        }
    }



    /// <summary>
    /// Returns false as soon as one enemy is alive.
    /// </summary>
    public override bool AllEnemiesDead() {
        foreach (var enemy in Enemies) {
            if (!enemy.IsDead()) {
                return false;
            }
        }
        // With no enemy alive, the answer follows FinishedLoading. A map that is still being
        // built, or has no enemies yet, therefore does not count as cleared until CreateMap sets
        // the flag.
        return FinishedLoading;
    }

    /// <summary>
    /// Tears down the current level and builds a new one from the current seed settings. It returns
    /// the new MapInfo.
    /// </summary>
    public MapInfo Reset() {
        ClearAllData();
        return CreateMap();
    }

    /// <summary>
    /// Every enemy is parented to this transform, so destroying the children removes them. Unity
    /// delays Destroy until the end of the frame. The asset manager and the MapInfo then drop their
    /// own data, and the Enemies list is emptied so the queries above stop seeing old enemies.
    /// </summary>
    void ClearAllData() {
        foreach(Transform child in transform) {
            Destroy(child.gameObject);
        }
        if(MAG != null) {
            MAG.Clear();
        }
        if(InternalMapInfo != null) {
            InternalMapInfo.ClearData();
        }
        Enemies.Clear();
    }

    private void OnDestroy() {
        ClearAllData();
    }

    /// <summary>
    /// Cleared first so AllEnemiesDead reports false until a map has been fully built.
    /// </summary>
    private void Start() {
        FinishedLoading = false;


        // Applies only under the ChaosCompound mutator and only with a non-empty pool. The
        // uncommon enemy set is rerolled before this map's CreateMap reseeds the random generator,
        // so it does not follow the map seed.
        if (Singleton<GlobalGameInfo>.Instance != null && Singleton<GlobalGameInfo>.Instance.GameSettings != null && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound && RandomCompatibleEnemies != null && RandomCompatibleEnemies.Length != 0) {
            List<GameObject> candidates = new List<GameObject>();
            foreach (GameObject candidate in RandomCompatibleEnemies) {
                candidates.Add(candidate);
            }
            foreach (GameObject commonEnemy in CommonEnemies) {
                candidates.Remove(commonEnemy);
            }
            // Random.Range with ints excludes the upper bound. With 10 candidates the count is
            // drawn from 1 to 6. With one candidate both bounds are 1 and the count is 1. With
            // none it is 0.
            int minCount = Mathf.Min(candidates.Count, 1);
            int maxCount = Mathf.Min(candidates.Count, 7);
            int chosenCount = UnityEngine.Random.Range(minCount, maxCount);
            List<GameObject> chosenEnemies = new List<GameObject>();
            for (int k = 0; k < chosenCount; k++) {
                // Each pick is removed from the candidates, so the chosen enemies contain no
                // duplicates.
                GameObject chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                candidates.Remove(chosen);
                chosenEnemies.Add(chosen);
            }
            UncommonEnemies = chosenEnemies.ToArray();
        }


        // When a GameController exists, this component only registers itself. Otherwise it builds
        // a map right away with default state.
        var GC = GameObject.Find("GameController");

        if (GC != null) {
            GC.GetComponent<GameController>().SetMap(this);

        }
        else {

            InternalMapInfo = new MapInfo();

            CreateMap();
        }

        if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance != null) {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetMusicVolume();
           
        }
        // IncreaseDifficultyOnExit comes from MapBase. This call needs a NextLevelTrigger
        // somewhere under this object.
        if (IncreaseDifficultyOnExit) {
            GetComponentInChildren<NextLevelTrigger>().IncreaseLoop = true;
        }


        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeIn();
        
        // On the fallback path this runs after CreateMap, so the boost only affects maps built
        // later by this component. Example: a rate of 0.8 doubles to 1.6, which exceeds 1.5, so
        // EnemiesPerTile grows by (int)(0.6*4) = 2.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator) {
            EnemySpawnRate *= 2;
            if (EnemySpawnRate > 1.5f) {
                EnemiesPerTile += (int)((EnemySpawnRate - 1)*4);
            }

        }

    }

    /// <summary>
    /// One full generation attempt. It starts from a new MapInfo so that a rejected attempt leaves
    /// nothing behind. Rooms must be placed before ConnectRoom scans for neighbours, and cleanup
    /// must come last so it knows which rooms were reached.
    /// </summary>
    void CreateBaseMap() {

        InternalMapInfo = new MapInfo();

        CreateEmpyTileGrid();

        PlaceRooms();
        ConnectRooms();
        CleanupDisconnectedRooms();

    }

    /// <summary>
    /// Rooms that the connection pass never reached are turned back into solid tiles. They remain
    /// in Rooms with IsConnected false, which is why boss and enemy placement filter on
    /// IsConnected.
    /// </summary>
    void CleanupDisconnectedRooms() {
        foreach (Room pr in InternalMapInfo.Rooms) {
            if (!pr.IsConnected) {
                foreach (MapTile ch in pr.Tiles) {
                    ch.IsSolid = true;
                    ch.Room = null;
                }
            }
        }
    }

    /// <summary>
    /// Computes the spawn-room centre and moves the VR rig so the player's eye, not the rig origin,
    /// ends up there. It can optionally turn the rig so the player looks at the elevator.
    /// </summary>
    public void ResetPlayerPosition(bool faceElevator = false) {


        var tileSizes = MAG.TileSize;
        // The centre of a tile span is start*ts + dim*ts/2 - ts/2. For example, with xPosition 10,
        // xDimention 3 and ts 4, this gives 40 + 6 - 2 = 44, the centre of tile 11. With even
        // dimensions it falls on the edge between the two middle tiles.
        PlayerSpawnLocation =  new Vector3(InternalMapInfo.SpawnRoom.xPosition * tileSizes + (InternalMapInfo.SpawnRoom.xDimention*tileSizes)/2 - tileSizes/2, FloorHeight, InternalMapInfo.SpawnRoom.zPosition * tileSizes + (InternalMapInfo.SpawnRoom.zDimention*tileSizes) / 2 - tileSizes / 2);


        // The eye's local offset inside the tracked space. It is subtracted in X and Z so the
        // headset, wherever it sits in the play area, lands over the spawn point.
        Vector3 offset = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.localPosition;

        VRSpawnRig.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);

        VRSpawnRig.transform.position = PlayerSpawnLocation - new Vector3(offset.x, 0, offset.z);
        GameObject.Find("PlayerCapsule").GetComponent<VRPlayerCapsule>().Reset();
        // Clearing the rig yaw first gives a known orientation before the optional turn and the
        // rotator resets.
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles = new Vector3(0, 0, 0);

        // The angle between the flattened eye forward and the direction to the elevator comes from
        // acos and lies between 0 and pi. The dot product with the eye's right vector supplies the
        // sign, so positive values turn toward a target on the right.
        if (faceElevator) {

            var elevatorPos = new Vector3(InternalMapInfo.ElevatorLocation.x * tileSizes, 0, InternalMapInfo.ElevatorLocation.z * tileSizes);
            var eyePos = new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.z);
            Vector3 targetDir = (elevatorPos - eyePos).normalized;

            Vector3 forwardDir = (new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.z)).normalized;

            Vector3 rightDir = (new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.z)).normalized;

            var clockW = 1.0f;
            if(Vector3.Dot(rightDir, targetDir) < 0) {
                clockW = -1.0f;
            }
            // Clamp keeps rounding errors from pushing the dot product outside the range of acos,
            // which would give NaN. RotateAround expects degrees, so the result is multiplied by
            // 57.23f.
            float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(targetDir, forwardDir), -1f, 1f)) * clockW * 57.23f;

            // Rotating about the eye position around world up turns the view without moving the
            // eye off the spawn point.
            Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position, new Vector3(0, 1, 0), angle);
        }

        // Called after the rig has been placed and turned, so every FrontFacingRotator under the
        // rig resets against the final orientation.
        foreach (var rotator in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>()){
            rotator.Reset();
        }


    }

    /// <summary>
    /// Does the same as ResetPlayerPosition, but the eye is placed at a given world position. The
    /// view is always turned toward lookPosition, with height ignored, using the same signed acos
    /// method.
    /// </summary>
    public void SetPlayerPosition(Vector3 position, Vector3 lookPosition) {


        var tileSizes = MAG.TileSize;


        Vector3 offset = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.localPosition;

        VRSpawnRig.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);

        VRSpawnRig.transform.position = position - new Vector3(offset.x, 0, offset.z);
        GameObject.Find("PlayerCapsule").GetComponent<VRPlayerCapsule>().Reset();
        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles = new Vector3(0, 0, 0);


            
        Vector3 newTargetDir = new Vector3(lookPosition.x, 0, lookPosition.z);
        var eyePos = new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.z);
        Vector3 targetDir = (newTargetDir - eyePos).normalized;

        Vector3 forwardDir = (new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.forward.z)).normalized;

        Vector3 rightDir = (new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.x, 0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.right.z)).normalized;

        var clockW = 1.0f;
        if (Vector3.Dot(rightDir, targetDir) < 0) {
            clockW = -1.0f;
        }
        float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(targetDir, forwardDir), -1f, 1f)) * clockW * 57.23f;

        Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position, new Vector3(0, 1, 0), angle);
        

        foreach (var rotator in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>()) {
            rotator.Reset();
        }


    }


    /// <summary>
    /// Builds a complete level: seed, physics mask, accepted layout, geometry, enemies, pickups,
    /// then the player position. It sets FinishedLoading only at the very end.
    /// </summary>
    MapInfo CreateMap() {


        // Characters 3 and 4 of the map name are parsed as the level number. int.Parse throws if
        // they are not digits, and Substring throws if the name is shorter than five characters.
        int loopCount = int.Parse(Singleton<GlobalGameInfo>.Instance.CurrentMapName.Substring(3, 2));

        // Example: level digits 03 with the _b suffix at Loop 1 give 3 + 10 + 100 = 113. This
        // value offsets the seed, so every level of a run gets its own stream.
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName.EndsWith("_b")) {
            loopCount += 10;
        }

        loopCount += Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop * 100;

        // A new seed is drawn only at the start of a normal run: first level, no fixed seed, loop
        // zero, and not ChaosCompound. Otherwise the stored RandomSeed carries over, so later
        // levels can be reproduced from it.
        if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled && loopCount == 1 && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.ChaosCompound && Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop == 0) {

            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = TextToNumber.GenerateRandomSeed();



            
        }
        else if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound && NextLevelTrigger.IsNewRandomMap && Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop == 0) {


            // Under ChaosCompound, a new seed is drawn whenever NextLevelTrigger flags a new
            // random map, as long as no fixed seed is set and the loop is zero.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = TextToNumber.GenerateRandomSeed();


        }







        // Overrides any seed chosen above. The seed text is the last two digits of the current UTC
        // year followed by the two-digit month, so every run in the same month gets the same
        // layouts.
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode) {
            DateTime now = DateTime.UtcNow;
            string seedString = now.Year.ToString().Substring(2) + string.Format("{0:00}", now.Month);
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = TextToNumber.ConvertToSeedNumber(seedString);
        }

        // Every Random call after this point, including room sizes, connectors, enemy rolls and
        // weapon picks, depends on this one seed. Adding extra Random calls anywhere below changes
        // every layout that follows. The int addition wraps silently if it overflows.
        UnityEngine.Random.InitState(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed + loopCount);

        // The shift binds tighter than the OR, so each named layer adds one bit. This mask decides
        // which colliders block the enemy, boss and weapon spawn checks.
        MapLayerMask = 1 <<  LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("MapPathSolid") | 1 << LayerMask.NameToLayer("MapPathInvisible") | 1 << LayerMask.NameToLayer("EnemyCollider")|1 << LayerMask.NameToLayer("NavigationCollider")|1 << LayerMask.NameToLayer("Sensor");


        MAG = GetComponent<MapAssetManager>();


        // The GameController provides the VR rig. Without it, the player is never moved and the
        // global Map reference is not set.
        GameObject GC = GameObject.Find("GameController");

        if(GC != null) {
            GameController GCOM = GC.GetComponent<GameController>();
            PlayerTransform = GameObject.Find("Camera (eye)").transform;
            VRSpawnRig = GCOM.VRSpace;
        }


        // The loop regenerates the whole layout until MapIsCorrectlyConnected accepts it. There is
        // no attempt limit, so settings that can never give four rooms with two spawn-room
        // doorways would never finish.
        InternalMapInfo = new MapInfo();
        while (!MapIsCorrectlyConnected()) {
            CreateBaseMap();
        }

        // Geometry has to exist before the placement steps below, because they depend on physics
        // overlap tests and raycasts against the map.
        MAG.PlaceAssetsInWorld(InternalMapInfo);


        
        PlaceEnemiesInRooms();


        // Saved guns are laid out in a row along X, 0.5 apart and centred on the spawn-room
        // centre. For example, three guns start 0.5 left of centre and end 0.5 right of it. The
        // list is then cleared so it is used only once.
        if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns != null) {
            var weps = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns;

            var tileSize = MAG.TileSize;

            float xPos = InternalMapInfo.SpawnRoom.xPosition * tileSize + (InternalMapInfo.SpawnRoom.xDimention * tileSize) *0.5f - tileSize*0.5f;
            float zPos = InternalMapInfo.SpawnRoom.zPosition * tileSize + (InternalMapInfo.SpawnRoom.zDimention * tileSize) * 0.5f - tileSize * 0.5f;
            var start = new Vector3(xPos - (weps.Length-1)*0.5f*0.5f, 0, zPos);
            for (int i = 0; i < weps.Length; i++) {
                var w = Instantiate(weps[i]);
                w.transform.parent = MAG.DropContainer.transform;
                w.transform.position = start + new Vector3(0.5f * i, 0, 0); 
            }

            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SaveGuns = null;
        }

        // Under the CompoundBow mutator, a bow is placed at the spawn-room centre whenever the
        // player does not already have one.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow && !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.HasBow()) {

            var tileSize = MAG.TileSize;

            float xPos = InternalMapInfo.SpawnRoom.xPosition * tileSize + (InternalMapInfo.SpawnRoom.xDimention * tileSize) *0.5f - tileSize*0.5f;
            float zPos = InternalMapInfo.SpawnRoom.zPosition * tileSize + (InternalMapInfo.SpawnRoom.zDimention * tileSize) * 0.5f - tileSize * 0.5f;
            var start = new Vector3(xPos, 0, zPos);
           
                var w = Instantiate(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CompoundBowPrefab);
                w.transform.parent = MAG.DropContainer.transform;
                w.transform.position = start;


        }

        // Random weapon pickups are skipped under both bow-based mutators.
        if (SpawnWeapons && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.CompoundBow && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.ChaosCompound) {
            PlaceWeaponsInMap();
        }

        // Published only when a GameController is present, because ResetPlayerPosition needs the
        // VR rig that CreateMap took from it.
        if(GC != null) {
            Singleton<GlobalGameInfo>.Instance.Map = this;
            ResetPlayerPosition();
        }
        
        // From here on, AllEnemiesDead can return true.
        FinishedLoading = true;

        return InternalMapInfo;

    }

    



    /// <summary>
    /// Accepts a layout only if it has at least four rooms, at least two doorways out of the spawn
    /// room, and no more than two rooms left unconnected. Example: 6 rooms with 4 connected passes,
    /// while 3 connected fails. The room-count test comes first, so an empty layout is rejected
    /// before SpawnRoom is read.
    /// </summary>
    bool MapIsCorrectlyConnected() {
        if(InternalMapInfo.Rooms.Count < 4) {
            return false;
        }
        if(InternalMapInfo.SpawnRoom.RoomConnectors.Count < 2) {
            return false;
        }
        int connectedRooms = 0;
        foreach(Room ro in InternalMapInfo.Rooms) {
            if (ro.IsConnected) {
                connectedRooms++;
            }
        }
        if (connectedRooms < InternalMapInfo.Rooms.Count - 2) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Allocates a new square grid and writes each tile's own coordinates into it. Rooms are later
    /// carved into this grid by clearing IsSolid.
    /// </summary>
    void CreateEmpyTileGrid() {
        InternalMapInfo.MapTiles = new MapTile[MapScale, MapScale];
        for (int x = 0; x < MapScale; x++) {
            for (int z = 0; z < MapScale; z++) {
                InternalMapInfo.MapTiles[x, z] = new MapTile();
                InternalMapInfo.MapTiles[x, z].x = x;
                InternalMapInfo.MapTiles[x, z].z = z;
            }
        }
    }

    /// <summary>
    /// The spawn room always gets the elevator. It is placed first, so it becomes Rooms[0], and it
    /// is positioned at random instead of by scanning.
    /// </summary>
    void PlaceSpawnRoom() {
        Room room = CreateNewLargeRoom();

        // The int range excludes its upper bound, so xPosition runs from 4 to MapScale - dim - 6.
        // For example, with MapScale 30 and dimension 3, that is 4 to 21. The margin keeps the
        // elevator tile and the two-tile neighbour scans inside the grid.
        room.xPosition = UnityEngine.Random.Range(4, MapScale - room.xDimention - 5);
        room.zPosition = UnityEngine.Random.Range(4, MapScale - room.zDimention - 5);



        // Two coin flips choose one of four walls. The elevator tile sits just outside the room,
        // next to a random tile on that wall, and faces into the room. West means x-1 facing East,
        // east means x+1 facing West, south means z-1 facing North, and north means z+1 facing
        // South.
        if (UnityEngine.Random.value > 0.5f) {
            if (UnityEngine.Random.value > 0.5f) {
                // ElevatorLocation is the room tile on the west wall. The elevator tile itself is
                // the one at x-1.
                InternalMapInfo.ElevatorLocation.x = room.xPosition;
                InternalMapInfo.ElevatorLocation.z = room.zPosition + UnityEngine.Random.Range(0, room.zDimention);
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x - 1, InternalMapInfo.ElevatorLocation.z].IsElevator = true;


                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x - 1, InternalMapInfo.ElevatorLocation.z].Room = room;


                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x - 1, InternalMapInfo.ElevatorLocation.z].FacingDirection = Facing.East;
            }
            else {
                // Last column of the room. The elevator tile is one step further east.
                InternalMapInfo.ElevatorLocation.x = room.xPosition + room.xDimention - 1;
                InternalMapInfo.ElevatorLocation.z = room.zPosition + UnityEngine.Random.Range(0, room.zDimention);
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x + 1, InternalMapInfo.ElevatorLocation.z].IsElevator = true;


                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x + 1, InternalMapInfo.ElevatorLocation.z].Room = room;
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x + 1, InternalMapInfo.ElevatorLocation.z].FacingDirection = Facing.West;
            }
        }
        else {
            if (UnityEngine.Random.value > 0.5f) {
                // South wall: the elevator tile is at z-1.
                InternalMapInfo.ElevatorLocation.x = room.xPosition + UnityEngine.Random.Range(0, room.xDimention);
                InternalMapInfo.ElevatorLocation.z = room.zPosition;
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z - 1].IsElevator = true;


                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z - 1].Room = room;
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z - 1].FacingDirection = Facing.North;
            }
            else {
                // North wall, on the room's last row.
                InternalMapInfo.ElevatorLocation.x = room.xPosition + UnityEngine.Random.Range(0, room.xDimention);
                InternalMapInfo.ElevatorLocation.z = room.zPosition + room.zDimention - 1;
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z + 1].IsElevator = true;


                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z + 1].Room = room;
                InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z + 1].FacingDirection = Facing.South;
            }
        }

        InternalMapInfo.MapTiles[InternalMapInfo.ElevatorLocation.x, InternalMapInfo.ElevatorLocation.z].Room = room;
        // Carving happens after the elevator is marked. IsOpen and ConnectRoom both check
        // IsElevator, so no other room or doorway can take that tile.
        InternalMapInfo.SpawnRoom = room;
        PlaceRoom(room);

        InternalMapInfo.Rooms.Add(room);

    }

    /// <summary>
    /// The spawn room goes first so later rooms fit around it and its elevator. Then each attempt
    /// creates a random-size room and keeps it only if the scan finds space.
    /// </summary>
    void PlaceRooms() {

        PlaceSpawnRoom();

        var numberOfLargeRoomAttemps = CalculateNumberOfLargeRoomAttemps();

        // Rooms that fit nowhere are dropped without a retry, so the real room count can be lower
        // than the number of attempts.
        for (int i = 0; i < numberOfLargeRoomAttemps; i++) {
            Room room = CreateNewLargeRoom();
            var res = FindPositionFor(room);
            if(res) { //place if there's space
                PlaceRoom(room);
                InternalMapInfo.Rooms.Add(room);
            }
        }

        // Makes sure OuterSize, the largest carved X and Z, also covers the elevator location.
        // Weapon placement samples tiles up to this bound.
        if(InternalMapInfo.ElevatorLocation.x > InternalMapInfo.OuterSize.x) {
            InternalMapInfo.OuterSize.x = InternalMapInfo.ElevatorLocation.x;
        }
        if (InternalMapInfo.ElevatorLocation.z > InternalMapInfo.OuterSize.z) {
            InternalMapInfo.OuterSize.z = InternalMapInfo.ElevatorLocation.z;
        }


        // Growth happens after every room is placed, so each room checks its clearance against all
        // the others.
        ExpandAllRooms();
    }

    /// <summary>
    /// Connection starts only from the spawn room. Rooms it cannot reach by one-tile walls stay
    /// unconnected.
    /// </summary>
    void ConnectRooms() {
        ConnectRoom(InternalMapInfo.SpawnRoom);
    }

    /// <summary>
    /// Each edge tile of a non-spawn room can add one tile outward. This happens only when a window
    /// covering the new tile and the one beyond it, across the three tiles around that row or
    /// column, is free of other rooms and elevators. That keeps a wall between rooms.
    /// </summary>
    void ExpandAllRooms() {

        foreach (Room ro in InternalMapInfo.Rooms) {
            // The spawn room keeps its exact square shape, because its size and centre drive the
            // player spawn point and the pickup positions.
            if(ro != InternalMapInfo.SpawnRoom) {
                foreach(MapTile t in GetFacingTiles(ro, Facing.West)) {
                    // For a west edge tile at (x, z), the window covers columns x-2 and x-1 and
                    // rows z-1 to z+1. The t.x >= 3 guard keeps the window inside the grid.
                    if(t.x >= 3 && IsOpen(t.x - 2, t.z - 1, 2,3, ro)) {
                        InternalMapInfo.MapTiles[t.x - 1, t.z].IsSolid = false;
                        InternalMapInfo.MapTiles[t.x - 1, t.z].Room = ro;
                        ro.Tiles.Add(InternalMapInfo.MapTiles[t.x - 1, t.z]);
                    }
                }

                foreach (MapTile t in GetFacingTiles(ro, Facing.East)) {
                    // East and north growth are bounded by OuterSize, the furthest carved tile,
                    // not by the grid size.
                    if (t.x <= InternalMapInfo.OuterSize.x - 3 && IsOpen(t.x + 1, t.z - 1, 2, 3, ro)) {
                        InternalMapInfo.MapTiles[t.x + 1, t.z].IsSolid = false;
                        InternalMapInfo.MapTiles[t.x + 1, t.z].Room = ro;
                        ro.Tiles.Add(InternalMapInfo.MapTiles[t.x + 1, t.z]);
                    }
                }

                foreach (MapTile t in GetFacingTiles(ro, Facing.South)) {
                    // Same test along Z: a 3-wide, 2-deep window below the tile must be open.
                    if (t.z >= 3 && IsOpen(t.x - 1, t.z - 2, 3, 2, ro)) {
                        InternalMapInfo.MapTiles[t.x, t.z - 1].IsSolid = false;
                        InternalMapInfo.MapTiles[t.x, t.z - 1].Room = ro;

                        ro.Tiles.Add(InternalMapInfo.MapTiles[t.x, t.z - 1]);
                    }
                }

                foreach (MapTile t in GetFacingTiles(ro, Facing.North)) {
                    // Tiles added here are not reflected in the room's position or size.
                    // GetFacingTiles still returns the original edges, so each room grows at most
                    // one tile per side.
                    if (t.z <= InternalMapInfo.OuterSize.z - 3 && IsOpen(t.x - 1, t.z + 1, 3, 2, ro)) {
                        InternalMapInfo.MapTiles[t.x, t.z + 1].IsSolid = false;
                        InternalMapInfo.MapTiles[t.x, t.z + 1].Room = ro;
                        ro.Tiles.Add(InternalMapInfo.MapTiles[t.x , t.z + 1]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the tiles along one side of the room's original rectangle, in increasing coordinate
    /// order. It rewrites their stored coordinates on the way.
    /// </summary>
    MapTile[] GetFacingTiles(Room room, Facing facing) {
        MapTile[] facingTiles;
        if(facing == Facing.West || facing == Facing.East) {
            facingTiles = new MapTile[room.zDimention];
            int zl = room.zPosition;
            int l = 0;
            while (zl < room.zPosition + room.zDimention) {
                int x = facing == Facing.West ? room.xPosition : room.xPosition + room.xDimention - 1;
                 
                facingTiles[l] = InternalMapInfo.MapTiles[x, zl];
                facingTiles[l].x = x;
                facingTiles[l].z = zl;
                zl++;
                l++;
            }
        } else if (facing == Facing.South || facing == Facing.North) {
            facingTiles = new MapTile[room.xDimention];
            int xl = room.xPosition;
            int l = 0;
            while(xl < room.xPosition + room.xDimention) {
                int z = facing == Facing.South ? room.zPosition : room.zPosition + room.zDimention - 1;
                facingTiles[l] = InternalMapInfo.MapTiles[xl, z];
                facingTiles[l].x = xl;
                facingTiles[l].z = z;
                xl++;
                l++;
            }
        } else {
            // Connector facings such as NorthSouth or EastWest are not sides, so they return null.
            return null;
        }

        return facingTiles;
    }

    /// <summary>
    /// For each row and column of the spawn room, fills the tile two steps outside the wall when
    /// another room's tile lies three steps out. The tile joins that room, which narrows the gap to
    /// one wall tile. Rows or columns within three tiles of the grid edge are skipped.
    /// </summary>
    void ExpandRoomsNearSpawnRoom() {
        for (int x = InternalMapInfo.SpawnRoom.xPosition; x < InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention; x++) {
            if (x < 3 || x > MapScale - 3 || InternalMapInfo.SpawnRoom.zPosition < 3 || (InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention) >= MapScale - 3) {
                continue;
            }
            if (InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 3].IsRoomTile && !InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 2].IsRoomTile) {
                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 2].IsSolid = false;

                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 2].Room = InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 3].Room;
                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 2].Room.Tiles.Add(InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition - 2]);
            }
            if (InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 2].IsRoomTile && !InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 1].IsRoomTile) {
                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 1].IsSolid = false;

                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 1].Room = InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 2].Room;
                InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 1].Room.Tiles.Add(InternalMapInfo.MapTiles[x, InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention + 1]);
            }
        }

        for (int z = InternalMapInfo.SpawnRoom.zPosition; z < InternalMapInfo.SpawnRoom.zPosition + InternalMapInfo.SpawnRoom.zDimention; z++) {
            if (z < 3 || z > MapScale - 3 || InternalMapInfo.SpawnRoom.xPosition < 3 || (InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention) >= MapScale - 3) {
                continue;
            }
            if (InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 3, z].IsRoomTile && !InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 2, z].IsRoomTile) {
                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 2, z].IsSolid = false;
                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 2, z].Room = InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 3, z].Room;
                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 2, z].Room.Tiles.Add(InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition - 2, z]);
            }
            if (InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 2, z].IsRoomTile && !InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 1, z].IsRoomTile) {
                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 1, z].IsSolid = false;

                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 1, z].Room = InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 2, z].Room;
                InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 1, z].Room.Tiles.Add(InternalMapInfo.MapTiles[InternalMapInfo.SpawnRoom.xPosition + InternalMapInfo.SpawnRoom.xDimention + 1, z]);
            }
        }
    }

    /// <summary>
    /// Depth-first flood over rooms. Each room is marked before it looks at its neighbours, so the
    /// recursion cannot loop. A doorway can only be carved through a single wall tile that has a
    /// room tile directly behind it.
    /// </summary>
    void ConnectRoom(Room room) {

        if (room.IsConnected) {
            return;
        }
        room.IsConnected = true;

        Stack connectors = new Stack();
        Stack wTiles = new Stack();
        Stack eTiles = new Stack();
        Stack nTiles = new Stack();
        Stack sTiles = new Stack();

        // For each column of the room, the tile two steps south or north is checked. If it is a
        // room tile and the wall tile between them is not the elevator, a doorway candidate is
        // made. Candidates to rooms that are already connected are thrown away.
        for (int x = room.xPosition; x < room.xPosition + room.xDimention; x++) {

            // Room1 is always the room on the lower-coordinate side of the doorway and Room2 the
            // higher one.
            if (InternalMapInfo.MapTiles[x, room.zPosition - 2].IsRoomTile && !InternalMapInfo.MapTiles[x, room.zPosition - 1].IsElevator) {
                RoomConnector connector = new RoomConnector();
                connector.xPosition = x;
                connector.zPosition = room.zPosition - 1;
                connector.FacingDirection = Facing.NorthSouth;
                connector.Room1 = InternalMapInfo.MapTiles[x, room.zPosition - 2].Room;
                connector.Room2 = room;
                if (connector.Room1 != null && !connector.Room1.IsConnected) {
                    sTiles.Push(connector);
                }
            }
            if (InternalMapInfo.MapTiles[x, room.zPosition + room.zDimention + 1].IsRoomTile && !InternalMapInfo.MapTiles[x, room.zPosition + room.zDimention].IsElevator) {
                RoomConnector connector = new RoomConnector();
                connector.xPosition = x;
                connector.zPosition = room.zPosition + room.zDimention;
                connector.FacingDirection = Facing.NorthSouth;
                connector.Room1 = room;
                connector.Room2 = InternalMapInfo.MapTiles[x, room.zPosition + room.zDimention + 1].Room;
                if (connector.Room2 != null && !connector.Room2.IsConnected) {
                    nTiles.Push(connector);
                }
            }
        }

        // The same scan runs along the west and east walls for each row.
        for (int z = room.zPosition; z < room.zPosition + room.zDimention; z++) {

            if (InternalMapInfo.MapTiles[room.xPosition - 2, z].IsRoomTile && !InternalMapInfo.MapTiles[room.xPosition - 1, z].IsElevator) {
                RoomConnector connector = new RoomConnector();
                connector.xPosition = room.xPosition - 1;
                connector.zPosition = z;
                connector.FacingDirection = Facing.EastWest;
                connector.Room1 = InternalMapInfo.MapTiles[room.xPosition - 2, z].Room;
                connector.Room2 = room;
                if (connector.Room1 != null && !connector.Room1.IsConnected) {
                    wTiles.Push(connector);
                }
            }
            if (InternalMapInfo.MapTiles[room.xPosition + room.xDimention + 1, z].IsRoomTile && !InternalMapInfo.MapTiles[room.xPosition + room.xDimention, z].IsElevator) {
                RoomConnector connector = new RoomConnector();
                connector.xPosition = room.xPosition + room.xDimention;
                connector.zPosition = z;
                connector.FacingDirection = Facing.EastWest;
                connector.Room1 = room;
                connector.Room2 = InternalMapInfo.MapTiles[room.xPosition + room.xDimention + 1, z].Room;
                if (connector.Room2 != null && !connector.Room2.IsConnected) {
                    eTiles.Push(connector);
                }

            }

        }

        // One candidate per side is kept, chosen at random, so a single call makes at most four
        // doorways.
        if (wTiles.Count > 0) {
            connectors.Push(wTiles.ToArray()[UnityEngine.Random.Range(0, wTiles.Count)]);
        }
        if (eTiles.Count > 0) {
            connectors.Push(eTiles.ToArray()[UnityEngine.Random.Range(0, eTiles.Count)]);
        }
        if (nTiles.Count > 0) {
            connectors.Push(nTiles.ToArray()[UnityEngine.Random.Range(0, nTiles.Count)]);
        }
        if (sTiles.Count > 0) {
            connectors.Push(sTiles.ToArray()[UnityEngine.Random.Range(0, sTiles.Count)]);
        }

        var totalConnectors = connectors.Count;

        var index1 = UnityEngine.Random.Range(0, connectors.Count);
        int index2 = UnityEngine.Random.Range(0, connectors.Count);
        
        if(index1 == index2) {
            index2++;
            if(index2 == connectors.Count) {
                index2 = 0;
            }
        }

        if(index2 >= index1 - 2 && index2 <= index1 + 2) {
            index2 = totalConnectors;
        }

        // Each neighbour is recursed into before its doorway is carved. A later candidate's room
        // may already have been reached by an earlier branch. Its doorway is still carved, which
        // can create loops in the map.
        for (int i = 0; i < totalConnectors; i++) {
            
            RoomConnector connector = (RoomConnector)connectors.Pop();
            

            if (connector.Room1 == room) {
                ConnectRoom(connector.Room2);

            }
            else {
                ConnectRoom(connector.Room1);
            }


            // The doorway tile belongs to the room that carved it. The facing tells the asset
            // manager which way the passage runs.
            InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].IsSolid = false;
            InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].Room = room;
            InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].FacingDirection = connector.FacingDirection;
            InternalMapInfo.MapTiles[connector.xPosition, connector.zPosition].RoomConnector = connector;

            // Both rooms record the connector. The spawn room's count is what
            // MapIsCorrectlyConnected checks.
            connector.Room1.RoomConnectors.Add(connector);
            connector.Room2.RoomConnectors.Add(connector);
            InternalMapInfo.RoomConnectors.Add(connector);

        }

        

    }

    /// <summary>
    /// The division happens before the multiplication, so values are truncated. For example,
    /// MapScale 40 and MaxRoomSize 10 give 1600 / 100 * 2 = 32. A grid smaller than one maximum
    /// room gives 0, which is raised to a single attempt.
    /// </summary>
    int CalculateNumberOfLargeRoomAttemps() {
        int attempts = MapScale * MapScale / (MaxRoomSize * MaxRoomSize) * RoomDensityMultiplier;
        if(attempts < 1) {
            Debug.Log("Warning! Number of large room creation attemps less than 1!");
            attempts = 1;
        }
        return attempts;
    }



    /// <summary>
    /// Gives the SpawnRoomSize square while the layout has no spawn room yet. After that it gives
    /// random sizes.
    /// </summary>
    Room CreateNewLargeRoom() {
        Room room = new Room();

        if(InternalMapInfo.SpawnRoom == null) {
            room.xDimention = SpawnRoomSize;
            room.zDimention = SpawnRoomSize;
        } 
        else {
            // The upper bound gets +1 because the int Range excludes it, so sizes run from
            // MinRoomSize to MaxRoomSize inclusive.
            room.xDimention = UnityEngine.Random.Range(MinRoomSize, MaxRoomSize + 1);
            room.zDimention = UnityEngine.Random.Range(MinRoomSize, MaxRoomSize + 1);
        }

        return room;
    }

    /// <summary>
    /// Each side is 1 or 2 tiles, since the int range excludes 3.
    /// </summary>
    Room CreateNewSmallRoom() {
        Room room = new Room();
        room.xDimention = UnityEngine.Random.Range(1, 3);
        room.zDimention = UnityEngine.Random.Range(1, 3);
        return room;
    }

    /// <summary>
    /// Scans columns first from the low corner and takes the first position that fits. Rooms
    /// therefore pack toward low X and Z, and only their sizes are random.
    /// </summary>
    bool FindPositionFor(Room room) {


        // Keeps xPosition between 2 and MapScale - dim - 3, so the neighbour scans two tiles out
        // in ConnectRoom stay inside the grid.
        for (int i = 2; i < MapScale - room.xDimention - 2; i++) {
            for (int j = 2; j < MapScale - room.zDimention - 2; j++) {

                if (IsValidPosition(i, j, room)) {
                    room.xPosition = i;
                    room.zPosition = j;
                    return true;
                }

            }
        }

        return false;
    }

    /// <summary>
    /// Checks the room's rectangle grown by one tile on every side, so a one-tile wall always
    /// separates it from other rooms. For example, a 3x3 room at (5,5) checks tiles 4 to 8 on both
    /// axes.
    /// </summary>
    bool IsValidPosition(int xSuggested, int zSuggested, Room room) {

        return IsOpen(xSuggested - 1, zSuggested - 1, room.xDimention + 2, room.zDimention + 2, room);

    }

    /// <summary>
    /// A tile blocks the window if it is open and belongs to a different room, or if it is an
    /// elevator. Solid tiles always pass. There is no bounds check, so callers must keep the window
    /// inside the grid.
    /// </summary>
    private bool IsOpen(int xSuggested, int zSuggested, int xDimention, int zDimention, Room room) {
        for (int x = xSuggested; x < xSuggested + xDimention; x++) {
            for (int z = zSuggested; z < zSuggested + zDimention; z++) {
                if ((InternalMapInfo.MapTiles[x, z].IsSolid == false && InternalMapInfo.MapTiles[x, z].Room != room) || InternalMapInfo.MapTiles[x, z].IsElevator) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Carves every tile of the rectangle, assigns it to the room and records it. OuterSize grows
    /// to the largest carved X and Z.
    /// </summary>
    void PlaceRoom(Room room) {
        for (int x = room.xPosition; x < room.xPosition + room.xDimention; x++) {
            for (int z = room.zPosition; z < room.zPosition + room.zDimention; z++) {
                InternalMapInfo.MapTiles[x, z].IsSolid = false;
                InternalMapInfo.MapTiles[x, z].Room = room;
                InternalMapInfo.MapTiles[x, z].x = x;
                InternalMapInfo.MapTiles[x, z].z = z;

                room.Tiles.Add(InternalMapInfo.MapTiles[x, z]);

                if(x > InternalMapInfo.OuterSize.x) {
                    InternalMapInfo.OuterSize.x = x;
                }
                if (z > InternalMapInfo.OuterSize.z) {
                    InternalMapInfo.OuterSize.z = z;
                }
            }
        }
    }

    /// <summary>
    /// Sets per-room caps from the mutator, difficulty and loop. It then places bosses, then
    /// regular enemies tile by tile, using physics tests to find free floor.
    /// </summary>
    void PlaceEnemiesInRooms() {

        // Default caps per room: 3 enemies in total, of which 1 may be uncommon. Example:
        // OldSchooler gives 7 and 2. At difficulty 3 or higher, with both coin flips won and
        // LoopModifier 1, that becomes 9 and 4.
        int enemyCount = 3;
        int uncommonEnemyCount = 1;

        if (Singleton<GlobalGameInfo>.Instance.GameSettings != null && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator) {
            enemyCount = 6;
            uncommonEnemyCount = 2;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GameSettings != null && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler) {
            enemyCount = 7;
            uncommonEnemyCount = 2;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GameSettings != null && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound) {
            uncommonEnemyCount++;
        }

        if ((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= 3) {
            if(UnityEngine.Random.value > 0.5f) {
                uncommonEnemyCount++;
            }
            if (UnityEngine.Random.value > 0.5f) {
                enemyCount++;
            }
          
        }


        if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance != null) {
            enemyCount += Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopModifier;
            uncommonEnemyCount += Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopModifier;
        }
        
        int roomCount = InternalMapInfo.Rooms.Count;

        GameObject[] bossTypes = null;

        // Only one boss array is used, chosen by difficulty. Each prefab in it gets one placement
        // try.
        if ((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() == 0) {
            bossTypes = EasyBosses;
        } else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium) {
            bossTypes = MediumBosses;
        } else if((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= 2) {
            bossTypes = HardBosses;
        }

        if (bossTypes != null) {
            foreach (GameObject boss in bossTypes) {

                bool spawned = false;
                // Up to 40 random room picks, each with up to 20 random points. If every point is
                // blocked the boss is skipped without notice. The index starts at 1 to skip
                // Rooms[0], the spawn room, and MapIsCorrectlyConnected guarantees at least four
                // rooms.
                for (int i = 0; i < 40 && !spawned; i++) {
                    int roomIndex = UnityEngine.Random.Range(1, roomCount);
                    bool valid = false;
                    if (InternalMapInfo.Rooms[roomIndex].IsConnected) {
                        for (int j = 0; j < 20 && !spawned && !valid; j++) {

                            float tileSizes = MAG.TileSize;
                            Room roomToSpawnIn = InternalMapInfo.Rooms[roomIndex];

                            int xPos = roomToSpawnIn.xPosition + UnityEngine.Random.Range(0, roomToSpawnIn.xDimention);
                            int zPos = roomToSpawnIn.zPosition + UnityEngine.Random.Range(0, roomToSpawnIn.zDimention);

                            // A random point inside a random tile of the room's original
                            // rectangle, 0.4 above the floor.
                            Vector3 spawnPosition = new Vector3(xPos * tileSizes + tileSizes * (UnityEngine.Random.value - 0.5f), 0.4f + FloorHeight, zPos * tileSizes + tileSizes * (UnityEngine.Random.value - 0.5f));

                            // A sphere of radius 0.5 centred 0.55 above the point must touch
                            // nothing in MapLayerMask, counting triggers.
                            if (!Physics.CheckSphere(spawnPosition + new Vector3(0, 0.55f, 0), 0.5f, MapLayerMask, QueryTriggerInteraction.Collide)) {
                                var enemy = Instantiate(boss);
                                enemy.transform.position = spawnPosition;
                                // Both components come from Random.value and are never negative,
                                // so bosses face somewhere between +X and +Z.
                                enemy.transform.forward = new Vector3(UnityEngine.Random.value, 0, UnityEngine.Random.value).normalized;
                                // Parenting under this object means ClearAllData destroys the
                                // enemy with the map.
                                enemy.transform.parent = transform;
                                Enemies.Add(enemy.GetComponentInChildren<Damageable>());
                                valid = true;
                                spawned = true;
                            }

                        }
                    }
                }


            }
        }


       

        // Only tiles inside each room's original rectangle are considered, not tiles added by
        // ExpandAllRooms.
        foreach (Room room in InternalMapInfo.Rooms) {
            for (int x = room.xPosition; x < room.xPosition + room.xDimention; x++) {
                for (int z = room.zPosition; z < room.zPosition + room.zDimention; z++) {

                    // The room cap is checked once per tile. A tile that places several enemies
                    // can push the room past the cap.
                    if (UnityEngine.Random.value <= EnemySpawnRate && room != InternalMapInfo.SpawnRoom && room.IsConnected && room.EnemyCount < enemyCount) {

                        // Rolled once per tile, so every enemy placed on a tile takes the same
                        // common or uncommon path unless the uncommon cap is reached.
                        float enemyRarityRand = UnityEngine.Random.value;

                        int placedEnemyCount = 0;

                        // Between 1 and EnemiesPerTile enemies are wanted. The attempt budget is
                        // three per wanted enemy plus ten, so 13 attempts for one enemy.
                        var varEnemyCount = UnityEngine.Random.Range(1, EnemiesPerTile + 1);
                        
                        for(int i = 0; i < varEnemyCount*3 + 10; i++) {
                            float tileSize = MAG.TileSize;



                            Vector3 pos = new Vector3((x) * tileSize + tileSize * (UnityEngine.Random.value - 0.5f), 0.4f + FloorHeight, (z) * tileSize + tileSize * (UnityEngine.Random.value - 0.5f));
                        
                            bool soldierCheck = false;
                            // If a wider capsule of radius 0.55 would touch geometry, only prefabs
                            // with Soldier in their name may spawn here. Others are rejected and
                            // the attempt moves on.
                            if (Physics.CheckCapsule(pos + new Vector3(0, 0.55f, 0), pos + new Vector3(0, 1.25f, 0), 0.55f, MapLayerMask, QueryTriggerInteraction.Collide)) {
                                soldierCheck = true;
                            }

                            // The spot must leave a thin capsule, radius 0.3 and up to 1.5 high,
                            // clear. EnemyCount is raised before the prefab filters run and
                            // lowered again by each rejection below.
                            if (!Physics.CheckCapsule(pos + new Vector3(0, 0.3f, 0), pos + new Vector3(0, 1.5f, 0), 0.3f, MapLayerMask, QueryTriggerInteraction.Collide)) {
                                room.EnemyCount++;



                                GameObject enemy;
                                var hasSettings = Singleton<GlobalGameInfo>.Instance != null && Singleton<GlobalGameInfo>.Instance.GameSettings != null;
                                // Under ChaosCompound, 15% of rolls go uncommon instead of 5%.
                                var multiValue = hasSettings && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound ? 0.85f : 0.95f;

                                // Falls back to common enemies when the roll is common, when the
                                // room's uncommon cap is reached, or when there are no uncommon
                                // prefabs.
                                if (enemyRarityRand < multiValue ||
                                    room.UncommonEnemyCount >= uncommonEnemyCount || UncommonEnemies.Length == 0) {
                                    var enemyToSpawn = CommonEnemies[UnityEngine.Random.Range(0, CommonEnemies.Length)];
                                    if (!enemyToSpawn.name.Contains("Soldier") && soldierCheck) {
                                        room.EnemyCount--;
                                        continue;
                                    }
                                    // Under CompoundBow, drones never spawn below difficulty 2 and
                                    // are rejected 70% of the time above it. Each rejection uses
                                    // up one attempt.
                                    if(hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow) {

                                        if ((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() < 2 || UnityEngine.Random.value < 0.7f) {
                                            room.EnemyCount--;
                                            continue;
                                        }
                                    }

                                    // Under OldSchooler and PeoplePopulator, 70% of common drones
                                    // are rejected. For uncommon drones further below, the rate is
                                    // 40%.
                                    if (hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler && UnityEngine.Random.value < 0.7f) {
                                        room.EnemyCount--;
                                            continue;
                                       
                                    }

                                    if (hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator && UnityEngine.Random.value < 0.7f) {
                                        room.EnemyCount--;
                                        continue;

                                    }

                                    enemy = Instantiate(enemyToSpawn);
                                }
                                else {
                                    var enemyToSpawn = UncommonEnemies[UnityEngine.Random.Range(0, UncommonEnemies.Length)];

                                    if (!enemyToSpawn.name.Contains("Soldier") && soldierCheck) {
                                        room.EnemyCount--;
                                        continue;
                                    }

                                    if (hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow){

                                        if ((int)Singleton<GlobalGameInfo>.Instance.GetDifficulty() < 2 || UnityEngine.Random.value < 0.7f) {
                                            room.EnemyCount--;
                                            continue;
                                        }
                                    }

                                    if (hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler && UnityEngine.Random.value < 0.4f) {
                                        room.EnemyCount--;
                                            continue;
                                       
                                    }

                                    if (hasSettings && enemyToSpawn.name.Contains("Drone") && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator && UnityEngine.Random.value < 0.4f) {
                                        room.EnemyCount--;
                                        continue;

                                    }


                                    // Only counted once the uncommon prefab has passed every
                                    // filter.
                                    room.UncommonEnemyCount++;
                                    enemy = Instantiate(enemyToSpawn);
                                }


                                // Casts eight horizontal rays, along both axes and both diagonals,
                                // from the spawn point. The enemy faces the direction with the
                                // farthest hit. A ray that hits nothing never wins. Ties keep the
                                // earlier direction. If nothing is hit, the enemy faces +X.
                                Vector3 facing = new Vector3(1, 0, 0);
                                float maxDist = 0;
                                RaycastHit hit;
                                // These raycasts use the default layers and unlimited distance,
                                // not MapLayerMask.
                                if (Physics.Raycast(pos, new Vector3(1, 0, 0), out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = new Vector3(1, 0, 0);
                                        maxDist = hit.distance;
                                    }
                                }
                                if (Physics.Raycast(pos, new Vector3(-1, 0, 0), out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = new Vector3(-1, 0, 0);
                                        maxDist = hit.distance;
                                    }
                                }
                                if (Physics.Raycast(pos, new Vector3(0, 0, 1), out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = new Vector3(0, 0, 1);
                                        maxDist = hit.distance;
                                    }
                                }
                                if (Physics.Raycast(pos, new Vector3(0, 0, -1), out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = new Vector3(0, 0, -1);
                                        maxDist = hit.distance;
                                    }
                                }

                                // The diagonals are normalized so hit distances can be compared
                                // with the axis rays.
                                var f = new Vector3(1, 0, 1).normalized;
                                if (Physics.Raycast(pos, f, out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = f;
                                        maxDist = hit.distance;
                                    }
                                }

                                f = new Vector3(1, 0, -1).normalized;
                                if (Physics.Raycast(pos, f, out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = f;
                                        maxDist = hit.distance;
                                    }
                                }

                                f = new Vector3(-1, 0, 1).normalized;
                                if (Physics.Raycast(pos, f, out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = f;
                                        maxDist = hit.distance;
                                    }
                                }

                                f = new Vector3(-1, 0, -1).normalized;
                                if (Physics.Raycast(pos, f, out hit)) {
                                    if (hit.distance > maxDist) {
                                        facing = f;
                                        maxDist = hit.distance;
                                    }
                                }

                                enemy.transform.position = pos;
                                enemy.transform.forward = facing;
                                enemy.transform.parent = transform;
                                Enemies.Add(enemy.GetComponentInChildren<Damageable>());
                                placedEnemyCount++;

                                // Stops once the wanted count is reached. Otherwise the attempt
                                // budget runs out with fewer enemies placed.
                                if(placedEnemyCount == varEnemyCount) {
                                    break;
                                }
                            }
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Places at most one random weapon on an open, non-doorway tile outside the spawn room. The
    /// prefab used last time is left out, and under OldSchooler so is any weapon the player already
    /// carries.
    /// </summary>
    void PlaceWeaponsInMap() {
        int weaponCount = 1;
        int maxTries = 500;

        var caseSpecificWeapons = new List<GameObject>();
        foreach(var weapon in Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BaseWeapons) {
            if(weapon != Singleton<GlobalGameInfo>.Instance.GameControllerInstance.PreviousSpawnWeapon) {
                if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.OldSchooler || !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasWeapon(weapon)) {
                    caseSpecificWeapons.Add(weapon);
                }
            }
        }

        var weaponsToRandomlyPlace = caseSpecificWeapons.ToArray();


        // Nothing is placed when every base weapon has been excluded.
        if(weaponsToRandomlyPlace.Length == 0) {
            return;
        }

        // Random picks that land on solid tiles only use up this outer budget. Picks on eligible
        // open tiles count against maxTries, and the 500th such pick ends the search before it is
        // tested.
        for (int i = 0; i < 10000; i++) {
            

            float ts = MAG.TileSize;
            // The int range excludes its upper bound, so the +1 includes OuterSize itself.
            // Sampling starts at 2 because rooms never start lower.
            int xPos = UnityEngine.Random.Range(2, InternalMapInfo.OuterSize.x + 1);
            int zPos = UnityEngine.Random.Range(2, InternalMapInfo.OuterSize.z + 1);
            MapTile tile = InternalMapInfo.MapTiles[xPos, zPos];

            if (!tile.IsSolid && !tile.IsConnector && tile.Room != InternalMapInfo.SpawnRoom) {
                maxTries--;
                if (maxTries == 0) {
                    break;
                }


                Vector3 weaponSpawnPos = new Vector3((xPos) * ts + (UnityEngine.Random.value) * ts - ts * 0.5f, 0.4f + FloorHeight, (zPos) * ts + (UnityEngine.Random.value) * ts - ts * 0.5f);

                // This capsule test leaves trigger handling to the global physics setting, unlike
                // the enemy checks, which include triggers explicitly.
                if (!Physics.CheckCapsule(weaponSpawnPos + new Vector3(0, 0.3f, 0), weaponSpawnPos + new Vector3(0, 1.5f, 0), 0.3f, MapLayerMask)) {

                    var weaponPrefab = weaponsToRandomlyPlace[UnityEngine.Random.Range(0, weaponsToRandomlyPlace.Length)];

                    var weapon = Instantiate(weaponPrefab);
                    weapon.transform.parent = MAG.DropContainer.transform;
                    weapon.transform.position = weaponSpawnPos;

                    // Remembered on the GameController so the next map leaves this prefab out.
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.PreviousSpawnWeapon = weaponPrefab;

                    //Spawn weapon
                    weaponCount--;
                    // weaponCount starts at 1, so the first weapon that fits ends the search.
                    if (weaponCount <= 0) {
                        break;
                    }

                }
            }

        }
    }
    
}
