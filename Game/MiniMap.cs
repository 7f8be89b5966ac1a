/*
 * Draws a small map of the current level and keeps it in step with the game every frame. Update
 * reads the global game info: it shows the active mutator, an icon for the stored weapon, and a
 * flashing material while enemies are alerted. The first frame that finds both a map generator and
 * map info builds the tile, teleport and exit objects once through GenerateMiniMap. Later frames
 * move player, enemy-direction and boss markers, mark visited tiles, toggle teleport markers and
 * rebuild all drop icons. Reset destroys the built children and clears the map info, so the next
 * Update builds the map again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    public MiniMapTileSet TileSet;

    public GameObject NoMapText;


    public GrowWhenFacing Grower;

    public Renderer MapMapRenderer;
    public Material SafeMaterial;
    public Material DangerMaterial1;
    public Material DangerMaterial2;

    public GameObject NoWeaponIcon;
    public GameObject PistolIcon;
    public GameObject SMGIcon;
    public GameObject AssaultRilfeIcon;
    public GameObject ShotgunIcon;
    public GameObject BouncerIcon;
    public GameObject RailgunIcon;
    public GameObject LaserIcon;
    public GameObject GrenadeLauncherIcon;
    public GameObject RocketLauncherIcon;
    public GameObject DartGunIcon;
    public GameObject RevolverIcon;
    public GameObject StickyIcon;
    public GameObject SPGIcon;
    public GameObject BlastIcon;
    public GameObject LaserPistolIcon;
    public GameObject BowIcon;
    public GameObject MinigunIcon;
    public GameObject OldSchoolIcon;

    public GameObject MutatorScreen;
    public ASCIIText MutatorText;
    MapInfo BasicMapInfo = null;
    MiniMapTile[,] Tiles = null;
    Transform PlayerTransform;
    /// <summary>
    /// One marker per room, filled by GenerateMiniMap; Update looks rooms up here each frame, so
    /// every room in the map info must have an entry.
    /// </summary>
    Dictionary<Room, GameObject> TeleportMarkers = new Dictionary<Room, GameObject>();
    /// <summary>
    /// Parent of the drop icons, so they can be cleared each frame without touching the tiles.
    /// </summary>
    GameObject Drops = null;
    GameObject PlayerIcon = null;
    GameObject ExitIcon = null;
    GameObject ExitUnavailableIcon = null;
    GameObject ClosestEnemyDirection = null;
    GameObject BossLocationMarker = null;

    MapAssetManager MAG;

    int BiggerDimention;
    /// <summary>
    /// Local size of one map tile; together with the centre offsets it converts tile indices to
    /// local positions, as index * MapSize - MapCentre.
    /// </summary>
    float MapSize;
    float MapCentreX;
    float MapCentreZ;

    Mutator PreviousMutator;

    AudioSource GrabberAudioSource;

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset.
    /// Destroying every child removes the tiles, markers and icons; Destroy is deferred to the end
    /// of the frame, so iterating the children while destroying them is fine. Clearing
    /// TeleportMarkers is needed before a rebuild, because Dictionary.Add throws on a room that is
    /// already a key.
    /// </summary>
    public void Reset()
    {
        BasicMapInfo = null;
        TeleportMarkers.Clear();
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        // A fresh drop container is made because the old one was among the destroyed children.
        Drops = new GameObject("DROP CONTAINER");
        Drops.transform.parent = this.transform;
        Drops.transform.localPosition = Vector3.zero;
        Drops.transform.localEulerAngles = Vector3.zero;
        Drops.transform.localScale = Vector3.one;
        if (NoMapText != null)
        {
            NoMapText.SetActive(true);
        }

    }

    // Update is called once per frame
    void Update()
    {

        // The mutator screen is rebuilt only when the active mutator changes, not every frame.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != PreviousMutator)
        {
            PreviousMutator = Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator;
            if (PreviousMutator == Mutator.None)
            {
                MutatorScreen.SetActive(false);
            }
            else
            {
                // The mutator's enum name is split by CamelbackConverter, then each space becomes
                // " # " before the ASCII display is refreshed.
                MutatorText.DisplayText = CamelbackConverter.ConvertFromCamelback(PreviousMutator.ToString()).Replace(" ", " # ");
                MutatorText.UpdateDisplay();
                MutatorScreen.SetActive(true);
            }
        }


        // Every icon is hidden first, so at most one stays visible after the checks below.
        NoWeaponIcon.SetActive(false);
        PistolIcon.SetActive(false);
        SMGIcon.SetActive(false);
        AssaultRilfeIcon.SetActive(false);
        ShotgunIcon.SetActive(false);
        BouncerIcon.SetActive(false);
        RailgunIcon.SetActive(false);
        LaserIcon.SetActive(false);
        GrenadeLauncherIcon.SetActive(false);
        RocketLauncherIcon.SetActive(false);
        DartGunIcon.SetActive(false);
        RevolverIcon.SetActive(false);
        StickyIcon.SetActive(false);
        SPGIcon.SetActive(false);
        BlastIcon.SetActive(false);
        LaserPistolIcon.SetActive(false);
        BowIcon.SetActive(false);
        MinigunIcon.SetActive(false);
        OldSchoolIcon.SetActive(false);

        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasWeaponStored
            && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.OldSchooler)
        {
            // Matching uses the exact runtime type, so a subclass of one of these controllers
            // shows no icon; a stored weapon of any other type leaves all the icons hidden.
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(PistolController)) PistolIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(MachinePistol)) SMGIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(AssaultRifleController)) AssaultRilfeIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(NewDoubleShotgun)) ShotgunIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(BouncerController)) BouncerIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(RailgunController)) RailgunIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(LaserRifle)) LaserIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(GrenadeLaucher)) GrenadeLauncherIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(RocketLauncher)) RocketLauncherIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(DartGun)) DartGunIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(Revolver)) RevolverIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(StickyLauncher)) StickyIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(SonicPulseGenerator)) SPGIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(BlastPistol)) BlastIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(LaserPistol)) LaserPistolIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(CompoundBow)) BowIcon.SetActive(true);
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponController.GetType() == typeof(Minigun)) MinigunIcon.SetActive(true);
        }
        else if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler)
        {
            OldSchoolIcon.SetActive(true);
        }
        else
        {
            NoWeaponIcon.SetActive(true);

        }
        if (Singleton<GlobalGameInfo>.Instance.Map == null || Singleton<GlobalGameInfo>.Instance.Map.NoAlertEnemies())
        {
            MapMapRenderer.material = SafeMaterial;
        }
        else
        {
            // RoundToInt(time * 5) changes every 0.2 seconds, so the two danger materials
            // alternate about 2.5 times a second. realtimeSinceStartup keeps the flashing going
            // even when Time.timeScale is changed.
            MapMapRenderer.material = Mathf.RoundToInt(Time.realtimeSinceStartup * 5) % 2 == 0 ? DangerMaterial1 : DangerMaterial2;
        }
        if (BasicMapInfo == null)
        {
            if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance != null)
            {
                // The map is built only once both the generator and its map info exist; until then
                // the "no map" text stays up, and returning early skips every marker and drop
                // update.
                if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator != null && Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapInfo != null)
                {
                    BasicMapInfo = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapInfo;
                    GenerateMiniMap(BasicMapInfo);
                    if (NoMapText != null)
                    {
                        NoMapText.SetActive(false);
                    }

                    // MAG supplies TileSize for the world-to-map conversions and the drop
                    // container read below.
                    MAG = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.gameObject.GetComponent<MapAssetManager>();
                }
                else
                {
                    if (NoMapText != null)
                    {
                        NoMapText.SetActive(true);
                    }

                    return;
                }

            }
        }

        // On the frame the player transform is first found, nothing else in this block runs; the
        // markers start updating from the next frame.
        if (PlayerTransform == null)
        {
            if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance != null)
            {
                if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.player != null)
                {
                    PlayerTransform = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.player.transform;
                }
            }



        }
        else if (Tiles != null)
        {

            // World position is rounded to the nearest tile index. For example, with a TileSize of
            // 4, x = 9.9 gives 2.475, which rounds to tile 2.
            int CurrentPlayerTileX = (int)(Mathf.Round(PlayerTransform.position.x / MAG.TileSize));
            int CurrentPlayerTileY = (int)(Mathf.Round(PlayerTransform.position.z / MAG.TileSize));
            // Valid indices run from 1 to OuterSize inclusive, matching the loops in
            // GenerateMiniMap; index 0 is never used. Solid cells hold no MiniMapTile, hence the
            // null check.
            if (CurrentPlayerTileX > 0 && CurrentPlayerTileY > 0 && CurrentPlayerTileX <= BasicMapInfo.OuterSize.x && CurrentPlayerTileY <= BasicMapInfo.OuterSize.z)
            {
                if (Tiles[CurrentPlayerTileX, CurrentPlayerTileY] != null)
                {
                    Tiles[CurrentPlayerTileX, CurrentPlayerTileY].GreyTile.SetActive(false);
                    Tiles[CurrentPlayerTileX, CurrentPlayerTileY].BlueTile.SetActive(true);
                    // Marking the room as visited is what later lets its teleport marker appear.
                    BasicMapInfo.MapTiles[CurrentPlayerTileX, CurrentPlayerTileY].Room.HasBeenVisitedByPlayer = true;
                }
            }
            if (PlayerIcon == null)
            {
                PlayerIcon = GameObject.Instantiate(TileSet.PlayerObject);
                PlayerIcon.transform.parent = this.transform;
                PlayerIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            // This is the continuous form of the tile mapping, so the icon sits over the tile the
            // player stands on. For example, with TileSize 4, MapSize 0.06 and MapCentreX 0.66,
            // world x = 8 gives 8 * 0.06 / 4 - 0.66 = -0.54, the same spot as tile 2.
            PlayerIcon.transform.localPosition = new Vector3((PlayerTransform.position.x * MapSize / MAG.TileSize) - MapCentreX, 0.02f, (PlayerTransform.position.z * MapSize / MAG.TileSize) - MapCentreZ);
            // Only the camera's yaw is copied, so the icon turns with the player's view but stays
            // flat on the map.
            PlayerIcon.transform.localRotation = Quaternion.Euler(new Vector3(0, Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.eulerAngles.y, 0f));

            if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.AllEnemiesDead())
            {
                if (ExitIcon != null)
                {
                    // The activeSelf guard makes the swap from the unavailable icon to the exit
                    // icon happen once; this method only ever turns the exit icon on.
                    if (!ExitIcon.activeSelf)
                    {
                        ExitIcon.SetActive(true);
                        ExitUnavailableIcon.SetActive(false);
                    }
                }

            }

            if (ClosestEnemyDirection == null)
            {
                ClosestEnemyDirection = GameObject.Instantiate(TileSet.EnemyDirectionMarker);
                ClosestEnemyDirection.transform.parent = this.transform;
                ClosestEnemyDirection.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            // The arrow is hidden when no enemies are left or when more than five are alive.
            if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.AllEnemiesDead()
            || Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.NumberOfEnemiesAlive() > 5)
            {
                ClosestEnemyDirection.SetActive(false);//mutators too spooly
            }
            else
            {
                ClosestEnemyDirection.SetActive(true);
                Vector3 closests = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.FindLocationOfNearestEnemyTo(PlayerTransform.position);
                // The unit direction to the nearest enemy, divided by 10, places the arrow 0.1
                // local units from the player icon. Its height is then forced to 0.01, just under
                // the player icon's 0.02.
                ClosestEnemyDirection.transform.localPosition = PlayerIcon.transform.localPosition + (((closests - PlayerTransform.position).normalized) / 10f);
                ClosestEnemyDirection.transform.localPosition = new Vector3(ClosestEnemyDirection.transform.localPosition.x, 0.01f, ClosestEnemyDirection.transform.localPosition.z);
                // Looking at a point further along the line from the player icon through the arrow
                // points the arrow's forward away from the player, toward the enemy.
                ClosestEnemyDirection.transform.LookAt(ClosestEnemyDirection.transform.position + (ClosestEnemyDirection.transform.position - PlayerIcon.transform.position), transform.up);
            }

            if (BossLocationMarker == null)
            {
                BossLocationMarker = GameObject.Instantiate(TileSet.EnemyObject);
                BossLocationMarker.transform.parent = this.transform;
                BossLocationMarker.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            // The boss marker reuses the enemy icon prefab and uses the same world-to-map
            // conversion as the player icon.
            if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.IsBossAlive())
            {
                BossLocationMarker.SetActive(false);
            }
            else
            {
                BossLocationMarker.SetActive(true);
                Vector3 bossPosition = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.CurrentMapGenerator.FindBossLocation();
                BossLocationMarker.transform.localPosition = new Vector3((bossPosition.x * MapSize / MAG.TileSize) - MapCentreX, 0.01f, (bossPosition.z * MapSize / MAG.TileSize) - MapCentreZ);
                BossLocationMarker.transform.localEulerAngles = Vector3.zero;
            }

            foreach (Room RoomData in BasicMapInfo.Rooms)
            {
                if (RoomData != null && Singleton<GlobalGameInfo>.Instance.Map != null)
                {
                    // A room's teleport marker shows only when the room was visited, no enemies
                    // are alerted and the Grower reports full size. Its layer switches to 21 while
                    // shown and back to 0 while hidden.
                    if (RoomData.HasBeenVisitedByPlayer && Singleton<GlobalGameInfo>.Instance.Map.NoAlertEnemies() && Grower.IsFullSize())
                    {
                        TeleportMarkers[RoomData].SetActive(true);
                        TeleportMarkers[RoomData].layer = 21;
                    }
                    else
                    {
                        TeleportMarkers[RoomData].SetActive(false);
                        TeleportMarkers[RoomData].layer = 0;
                    }
                }

            }
        }
        if (Drops != null)
        {
            // Drop icons are destroyed and recreated every frame from the live contents of MAG's
            // drop container, so picked-up or new drops show at once. Old icons disappear at the
            // end of the frame, after the new ones are added.
            if (MAG.DropContainer != null)
            {
                foreach (Transform child in Drops.transform)
                {
                    if (child.gameObject != null)
                    {
                        Destroy(child.gameObject);
                    }
                }

                foreach (Transform DropChild in MAG.DropContainer.transform)
                {
                    GameObject NewIcon;
                    Loadable dropper = DropChild.gameObject.GetComponent<Loadable>();
                    // Food is tested first, so an object with both Food and Loadable shows as a
                    // burger; ammo colours without a prefab here are skipped.
                    if (DropChild.gameObject.GetComponent<Food>() != null)
                    {
                        NewIcon = GameObject.Instantiate(TileSet.BurgerObject);
                    }
                    else if (dropper != null)
                    {
                        if (dropper.UsedAmmoType == AmmoType.Green)
                        {
                            NewIcon = GameObject.Instantiate(TileSet.GreenAmmoObject);
                        }
                        else if (dropper.UsedAmmoType == AmmoType.Orange)
                        {
                            NewIcon = GameObject.Instantiate(TileSet.OrangeAmmoObject);
                        }
                        else if (dropper.UsedAmmoType == AmmoType.Purple)
                        {
                            NewIcon = GameObject.Instantiate(TileSet.PurpleAmmoObject);
                        }
                        else if (dropper.UsedAmmoType == AmmoType.Red)
                        {
                            NewIcon = GameObject.Instantiate(TileSet.RedAmmoObject);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (DropChild.gameObject.name.EndsWith("WeaponDrop(Clone)"))
                    {
                        NewIcon = GameObject.Instantiate(TileSet.GunObject);
                    }
                    else
                    {
                        // Under the CompoundBow mutator, a drop whose first child is named with
                        // CompoundBow also shows the gun icon; any other unmatched drop gets no
                        // icon.
                        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow && DropChild.childCount > 0)
                        {
                            if (DropChild.GetChild(0).gameObject.name.Contains("CompoundBow"))
                            {
                                NewIcon = GameObject.Instantiate(TileSet.GunObject);
                            }
                            else continue;
                        }
                        else continue;
                    }

                    NewIcon.transform.parent = Drops.transform;
                    NewIcon.transform.localScale = Vector3.one;
                    // At height 0.015 the drops sit above the floors at 0 and the markers at 0.01,
                    // and under the player and teleport icons at 0.02, so the layers do not share
                    // a depth.
                    NewIcon.transform.localPosition = new Vector3((DropChild.transform.position.x * MapSize / MAG.TileSize) - MapCentreX, 0.015f, (DropChild.transform.position.z * MapSize / MAG.TileSize) - MapCentreZ);
                    NewIcon.transform.localEulerAngles = Vector3.zero;
                }
            }


        }

    }

    void GenerateMiniMap(MapInfo CurrentMapInfo)
    {
        // Sized OuterSize + 1 so that indices 1..OuterSize can be used directly; slots for solid
        // cells stay null.
        Tiles = new MiniMapTile[CurrentMapInfo.OuterSize.x + 1, CurrentMapInfo.OuterSize.z + 1];

        BiggerDimention = CurrentMapInfo.OuterSize.x > CurrentMapInfo.OuterSize.z ? CurrentMapInfo.OuterSize.x : CurrentMapInfo.OuterSize.z;
        // Scaling by the larger dimension fits the whole map to about 1.2 local units along its
        // longer side. For example, a 20 x 10 map gives MapSize 0.06, MapCentreX (22 * 0.5) * 0.06
        // = 0.66 and MapCentreZ (12 * 0.5) * 0.06 = 0.36, so tile x = 11 lands at local x = 0.
        MapSize = 1f / (BiggerDimention) * 1.2f;
        MapCentreX = ((CurrentMapInfo.OuterSize.x + 1 + 1) * 0.5f) * MapSize;
        MapCentreZ = ((CurrentMapInfo.OuterSize.z + 1 + 1) * 0.5f) * MapSize;

        foreach (Room RoomData in CurrentMapInfo.Rooms)
        {
            GameObject NewTeleportMarker = GameObject.Instantiate(TileSet.TeleportMarker);
            NewTeleportMarker.transform.parent = this.transform;
            // This places the marker at the middle of the room's tile span. For example, xPosition
            // 3 and xDimention 4 give (3 + 1.5) * MapSize - MapCentreX, the centre of tiles 3 to
            // 6.
            NewTeleportMarker.transform.localPosition = new Vector3((RoomData.xPosition * MapSize) - MapCentreX + (RoomData.xDimention * MapSize * 0.5f) - (MapSize * 0.5f), 0.02f, (RoomData.zPosition * MapSize) - MapCentreZ + (RoomData.zDimention * MapSize * 0.5f) - (MapSize * 0.5f));
            NewTeleportMarker.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0f));
            // Scale follows MapSize, so tiles and markers shrink as maps get larger.
            NewTeleportMarker.transform.localScale = new Vector3(MapSize * 10f, MapSize * 10f, MapSize * 10f);
            NewTeleportMarker.SetActive(false);
            // The marker is told its room and stays hidden until Update's visit and alert checks
            // allow it.
            NewTeleportMarker.GetComponent<TeleportMarker>().TargetRoom = RoomData;
            TeleportMarkers.Add(RoomData, NewTeleportMarker);
        }

        for (int x = 1; x <= CurrentMapInfo.OuterSize.x; x++)
        {
            for (int z = 1; z <= CurrentMapInfo.OuterSize.z; z++)
            {
                // Each walkable cell gets a grey tile shown now and a blue tile at the same spot
                // shown later; Update swaps them when the player first stands there.
                if (!CurrentMapInfo.MapTiles[x, z].IsSolid)
                {
                    GameObject NewGreyFloor = GameObject.Instantiate(TileSet.GreyFloorObject);
                    NewGreyFloor.transform.parent = this.transform;
                    NewGreyFloor.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0f, (z * MapSize) - MapCentreZ);
                    NewGreyFloor.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0f));
                    NewGreyFloor.transform.localScale = new Vector3(MapSize * 10f, MapSize * 10f, MapSize * 10f);

                    Tiles[x, z] = new MiniMapTile();

                    Tiles[x, z].GreyTile = NewGreyFloor;
                    Tiles[x, z].GreyTile.SetActive(true);

                    GameObject NewBlueFloor = GameObject.Instantiate(TileSet.BlueFloorObject);
                    NewBlueFloor.transform.parent = this.transform;
                    NewBlueFloor.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0f, (z * MapSize) - MapCentreZ);
                    NewBlueFloor.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0f));
                    NewBlueFloor.transform.localScale = new Vector3(MapSize * 10f, MapSize * 10f, MapSize * 10f);

                    Tiles[x, z].BlueTile = NewBlueFloor;
                    Tiles[x, z].BlueTile.SetActive(false);
                }
                else if (CurrentMapInfo.MapTiles[x, z].IsElevator)
                {
                    ExitIcon = GameObject.Instantiate(TileSet.ElevatorObject);
                    ExitIcon.transform.parent = this.transform;
                    ExitIcon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0, 0));
                    ExitIcon.transform.localScale = new Vector3(1, 1, 1);
                    if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.South)
                    {
                        ExitIcon.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0.01f, ((z - 1) * MapSize) - MapCentreZ);

                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.North)
                    {
                        ExitIcon.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0.01f, ((z + 1) * MapSize) - MapCentreZ);

                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.West)
                    {
                        ExitIcon.transform.localPosition = new Vector3(((x - 1) * MapSize) - MapCentreX, 0.01f, (z * MapSize) - MapCentreZ);

                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.East)
                    {
                        ExitIcon.transform.localPosition = new Vector3(((x + 1) * MapSize) - MapCentreX, 0.01f, (z * MapSize) - MapCentreZ);
                    }
                    ExitIcon.SetActive(false);

                    ExitUnavailableIcon = GameObject.Instantiate(TileSet.ElevatorUnavailableObject);
                    ExitUnavailableIcon.transform.parent = this.transform;
                    ExitUnavailableIcon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    ExitUnavailableIcon.transform.localScale = new Vector3(1, 1, 1);
                    if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.South)
                    {
                        ExitUnavailableIcon.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0.01f, ((z - 1) * MapSize) - MapCentreZ);
                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.North)
                    {
                        ExitUnavailableIcon.transform.localPosition = new Vector3((x * MapSize) - MapCentreX, 0.01f, ((z + 1) * MapSize) - MapCentreZ);
                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.West)
                    {
                        ExitUnavailableIcon.transform.localPosition = new Vector3(((x - 1) * MapSize) - MapCentreX, 0.01f, (z * MapSize) - MapCentreZ);
                    }
                    else if (CurrentMapInfo.MapTiles[x, z].FacingDirection == Facing.East)
                    {
                        ExitUnavailableIcon.transform.localPosition = new Vector3(((x + 1) * MapSize) - MapCentreX, 0.01f, (z * MapSize) - MapCentreZ);
                    }
                    ExitUnavailableIcon.SetActive(true);
                }
            }
        }



    }
}
/// <summary>
/// Grey and blue floor objects for one walkable cell, swapped when the cell is visited.
/// </summary>
public class MiniMapTile
{
    public GameObject BlueTile;
    public GameObject GreyTile;
}


/// <summary>
/// Prefabs assigned in the inspector that the minimap instantiates for tiles, markers and icons.
/// </summary>
[System.Serializable]
public class MiniMapTileSet
{
    public GameObject WestWallObject;
    public GameObject NorthSouthDoorObject;
    public GameObject BlueFloorObject;
    public GameObject GreyFloorObject;

    public GameObject PlayerObject;
    public GameObject EnemyObject;
    public GameObject BurgerObject;
    public GameObject PurpleAmmoObject;
    public GameObject RedAmmoObject;
    public GameObject OrangeAmmoObject;
    public GameObject GreenAmmoObject;
    public GameObject ElevatorObject;
    public GameObject ElevatorUnavailableObject;
    public GameObject GunObject;

    public GameObject EnemyDirectionMarker;
    public GameObject ElevatorDirectionMarker;

    public GameObject TeleportMarker;

}
