// The start: the map scenes that NextLevelTrigger names (levels), with blank placeholder art:
// generated maps (MapGenerator with its MapAssetManager, placeholder room tile sets, props, the enemies of Enemies.cs)
// and the hand-built ones (MapStatic): the boss map and "the_end".
using UnityEngine;

public static partial class Scenes
{
    static partial void Map(string name)
    {
        Levels.PlayerBody();
        if (name == "map08_bossbattle")
        {
            Levels.BossBattle(name);
        }
        else if (name == "the_end")
        {
            Levels.TheEnd(name);
        }
        else
        {
            Levels.Generated(name);
        }
    }
}

public static class Levels
{
    public const float TileSize = 2f;

    static readonly string[] Titles = {
        "Underground Sewers 1", "Underground Sewers 2", "Lobby 1", "Lobby 2", "Distribution 1", "Distribution 2",
        "Offices 1", "Offices 2", "Chemical Plant 1", "Chemical Plant 2", "Labs 1", "Labs 2", "Executive 1",
        "Executive 2", "Boss Battle", "The End" };

    static string NextOf(string name)
    {
        int index = System.Array.IndexOf(Scenes.Maps, name);
        return index + 1 < Scenes.Maps.Length ? Scenes.Maps[index + 1] : "map00_headquaters";
    }

    // The player's body capsule (VRPlayerCapsule, which maps reset), where the base scene has none yet; it
    // floats (no gravity) since the base scene's capsule is centred on the floor.
    public static void PlayerBody()
    {
        GameController controller = BaseScene.Controller;
        GameObject body = controller.movecap.gameObject;
        if (body.GetComponent<VRPlayerCapsule>() != null)
        {
            return;
        }
        body.AddComponent<Rigidbody>().useGravity = false;
        VRPlayerCapsule capsule = body.AddComponent<VRPlayerCapsule>();
        capsule.HeadLocation = controller.MainCamera.transform;
        capsule.VRCameraRig = controller.MainCamera.transform.parent.gameObject;
    }

    public static void Generated(string name)
    {
        int index = System.Array.IndexOf(Scenes.Maps, name);
        GameObject map = new GameObject(name);
        map.AddComponent<AudioSource>().loop = true;
        MapAssetManager assets = map.AddComponent<MapAssetManager>();
        assets.TileSize = TileSize;
        assets.TileSetPrefabs = new[] { TileSet("Office"), TileSet("Lab") };
        assets.TileSetConnectorDoors = Doors();
        // Drips heard around the player (a StreamingAssets file may replace them); beside the map, whose
        // generator clears its own children.
        GameObject drips = BaseScene.Child(new GameObject("Ambience"), "AmbientDrips", false);
        drips.transform.localPosition = new Vector3(3, 2, 0);
        drips.AddComponent<AudioSource>().clip = new AudioClip("Drip", 1f);
        drips.AddComponent<PitchRandomizer>();
        drips.AddComponent<AmbientSound>().AmbientSoundSpace = SoundSpace.PlayerSoundSpace;
        drips.AddComponent<AudioReplacer>().ReplacementFile = "drip.wav";
        drips.SetActive(true);

        MapGenerator generator = map.AddComponent<MapGenerator>();
        generator.MapName = Titles[index];
        generator.NextMapName = NextOf(name);
        generator.MapScale = 24;
        generator.MaxRoomSize = 6;
        generator.EnemySpawnRate = 0.25f;
        generator.SpawnWeapons = true;
        EnemyLists(generator, index / 2);
    }

    // The regular kinds each area mixes: blue guards and drones first, purple guards, green drones and
    // orange stalkers further on (SaveFile.EnemyIDCode's colours).
    static readonly int[][] CommonKinds = { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 0, 1 }, new[] { 4, 2 }, new[] { 4, 1 }, new[] { 4, 2 }, new[] { 4, 1 } };
    static readonly int[][] UncommonKinds = { new[] { 2 }, new[] { 1, 3 }, new[] { 5, 3 }, new[] { 3 }, new[] { 5, 6 }, new[] { 6, 5 }, new[] { 6, 3 } };

    // Each area's named enemy (kill ids 101-107, one trophy each) is its boss: the rat in the sewers
    // ("Stinky"), the lobby bot at reception ("Difficult customer", KANi), the spider tank in the warehouse,
    // the accountant in the offices ("Manage this"), the hazmat guy in the chemical plant, the jet packer
    // in the labs and the gold leader in the executive floor ("Corporate restructuring").
    static readonly System.Func<GameObject>[] Bosses = { Enemies.SewerRat, Enemies.LobbySecurityBot,
        Enemies.SpiderTank, Enemies.Accountant, Enemies.HazmatGuy, Enemies.JetPacker, Enemies.Leader };

    // The map's enemy lists from the real prefabs, built once for this map: every regular kind may
    // come under ChaosCompound.
    static void EnemyLists(MapGenerator generator, int area)
    {
        GameObject[] regular = { Enemies.Soldier(), Enemies.Drone(), Enemies.SecurityRobot(), Enemies.Stalker(),
            Enemies.PistolSoldier(), Enemies.GreenDrone(), Enemies.RailStalker() };
        generator.CommonEnemies = System.Array.ConvertAll(CommonKinds[area], kind => regular[kind]);
        generator.UncommonEnemies = System.Array.ConvertAll(UncommonKinds[area], kind => regular[kind]);
        generator.RandomCompatibleEnemies = regular;
        GameObject boss = Bosses[area]();
        boss.GetComponent<Damageable>().IsBoss = true;
        generator.EasyBosses = new[] { boss };
        generator.MediumBosses = generator.EasyBosses;
        generator.HardBosses = generator.EasyBosses;
    }

    static GameObject Piece(GameObject group, string name, Vector3 colliderCenter, Vector3 colliderSize, string layer = "Default")
    {
        GameObject piece = BaseScene.Child(group, name);
        piece.AddComponent<Commonness>();
        piece.AddComponent<MeshRenderer>();
        if (colliderSize != Vector3.zero)
        {
            piece.layer = LayerMask.NameToLayer(layer);
            BoxCollider solid = piece.AddComponent<BoxCollider>();
            solid.center = colliderCenter;
            solid.size = colliderSize;
        }
        return piece;
    }

    // The groups MapAssetManager reads from a tile-set prefab, one blank piece each (walls face +z): the
    // floor the teleport arc lands on, claymores across open doorways (most remove themselves), desks with
    // a monitor that breaks, loot crates and lab tanks as open cover, the level's stations (ammo vender,
    // emergency pistol case) as wall cover, and gas leaks among the wall cosmetics.
    static GameObject TileSet(string style)
    {
        GameObject set = Engine.CreatePrefab(style + "TileSet");
        float half = TileSize * 0.5f;
        // Floors on MapPathSolid: ground for the lobby bot's landing and the map generator's checks, in the arc's
        // mask; the path grid is scanned above them.
        Piece(BaseScene.Child(set, "FloorTiles"), "Floor", new Vector3(0, -0.1f, 0), new Vector3(TileSize, 0.2f, TileSize), "MapPathSolid").tag = "TeleportPlane";
        Piece(BaseScene.Child(set, "RoofTiles"), "Roof", Vector3.zero, Vector3.zero);
        Piece(BaseScene.Child(set, "WallTiles"), "Wall", new Vector3(0, 1.25f, half), new Vector3(TileSize, 2.5f, 0.2f), "MapPathSolid");
        Piece(BaseScene.Child(set, "ConvexCornerTiles"), "ConvexCorner", Vector3.zero, Vector3.zero);
        Piece(BaseScene.Child(set, "ConcaveCornerTiles"), "ConcaveCorner", Vector3.zero, Vector3.zero);
        // A doorway's frames, one from each room, floor the connector tile between them.
        Vector3 doorwayFloor = new Vector3(TileSize, 0.2f, half);
        GameObject frame = Piece(BaseScene.Child(set, "ConnectorTiles"), "DoorFrame", new Vector3(0, -0.1f, TileSize * 0.75f), doorwayFloor, "MapPathSolid");
        frame.tag = "TeleportPlane";
        Enemies.Claymore(frame, new Vector3(0, 0, half)).HumSound.gameObject.AddComponent<RandomSoundOffset>();
        Piece(BaseScene.Child(set, "SetConnectorTiles"), "SetDoorFrame", new Vector3(0, -0.1f, TileSize * 0.75f), doorwayFloor, "MapPathSolid").tag = "TeleportPlane";
        GameObject wallCover = BaseScene.Child(set, "WallCoverProps");
        Piece(wallCover, "Crate", new Vector3(0, 0.5f, half - 0.5f), new Vector3(1, 1, 1), "MapPathSolid");
        AmmoVender(wallCover, half);
        EmergencyCase(wallCover, half);
        GameObject openCover = BaseScene.Child(set, "OpenCoverProps");
        GameObject cover = Piece(openCover, "Desk", new Vector3(0, 0.5f, 0), new Vector3(1.2f, 1, 0.6f), "MapPathSolid");
        RandomProp prop = cover.AddComponent<RandomProp>();
        prop.AllowInFrontOfElevator = false;
        prop.LocalPosMin = prop.LocalPosMax = new Vector3(0, 1.2f, 0);
        prop.Props = new[] { new RandomProp.Prop { PropToSpawn = Enemies.Breakable("Monitor", 2f) }, new RandomProp.Prop { PropToSpawn = Engine.CreatePrefab("Plant") } };
        GameObject crate = Piece(openCover, "LootCrateCover", Vector3.zero, Vector3.zero);
        crate.GetComponent<Commonness>().CommonnessFactor = 0.3f;
        Enemies.LootCrate(crate, Vector3.zero);
        GameObject tank = Piece(openCover, "LabTankCover", Vector3.zero, Vector3.zero);
        tank.GetComponent<Commonness>().CommonnessFactor = 0.3f;
        Enemies.LabTank(tank, Vector3.zero);
        Bonus(openCover, "CleanerBotCover", Enemies.CleanerBot(), new Vector3(0, 0.2f, 0));
        GameObject cosmetics = BaseScene.Child(set, "WallCosmetics");
        Piece(cosmetics, "Poster", Vector3.zero, Vector3.zero);
        Bonus(cosmetics, "GunCameraMount", Enemies.GunCamera(), new Vector3(0, 2.2f, half - 0.4f));
        GameObject leak = Piece(cosmetics, "GasLeak", Vector3.zero, Vector3.zero);
        leak.GetComponent<Commonness>().CommonnessFactor = 0.15f;
        Enemies.PoisonArea(leak, new Vector3(0, 1, 0), new Vector3(TileSize, 2, TileSize));
        AudioSource hiss = leak.AddComponent<AudioSource>();
        hiss.clip = new AudioClip("GasHiss", 3f);
        hiss.loop = true;
        leak.AddComponent<RepeatAudioFromRandomStart>();
        Elevator(BaseScene.Child(set, "Elevators"));
        return set;
    }

    // A rare piece that holds one of the bonus enemies (they list themselves with the map), facing the room.
    static void Bonus(GameObject group, string name, GameObject enemy, Vector3 position)
    {
        GameObject piece = Piece(group, name, Vector3.zero, Vector3.zero);
        piece.GetComponent<Commonness>().CommonnessFactor = 0.1f;
        RandomProp prop = piece.AddComponent<RandomProp>();
        prop.Props = new[] { new RandomProp.Prop { PropToSpawn = enemy } };
        prop.LocalPosMin = position;
        prop.LocalPosMax = position;
        prop.LocalRotMin = new Vector3(0, 180, 0);
        prop.LocalRotMax = prop.LocalRotMin;
    }

    // A level station against the wall, rarer than cover: a cabinet with what it offers on top.
    static GameObject Station(GameObject group, string name, float half)
    {
        GameObject station = Piece(group, name, new Vector3(0, 0.5f, half - 0.25f), new Vector3(1, 1, 0.5f), "MapPathSolid");
        station.GetComponent<Commonness>().CommonnessFactor = 0.15f;
        return station;
    }

    static Transform Top(GameObject station, string name, float x, float half)
    {
        Transform top = BaseScene.Child(station, name).transform;
        top.localPosition = new Vector3(x, 1.05f, half - 0.25f);
        return top;
    }

    // Three spots that the machine stocks with magazines for the player's guns.
    static GameObject AmmoVender(GameObject group, float half)
    {
        GameObject station = Station(group, "AmmoVenderStation", half);
        AmmoVender vender = station.AddComponent<AmmoVender>();
        vender.AmmoSpawnLocation1 = Top(station, "AmmoSlot1", -0.3f, half);
        vender.AmmoSpawnLocation2 = Top(station, "AmmoSlot2", 0, half);
        vender.AmmoSpawnLocation3 = Top(station, "AmmoSlot3", 0.3f, half);
        return station;
    }

    // A glass case with a pistol (or an unlocked blast or laser pistol); its glass breaks into shards when
    // the gun is taken or the glass is hit.
    static GameObject EmergencyCase(GameObject group, float half)
    {
        GameObject station = Station(group, "EmergencyStation", half);
        GameObject glassCase = Top(station, "EmergencyFirearm", 0, half).gameObject;
        EmergencyFirearm emergency = glassCase.AddComponent<EmergencyFirearm>();
        emergency.FirearmPrefab = BaseScene.Weapons["PlasmaPistolWeaponDrop"];
        emergency.BlastPistolPrefab = BaseScene.Weapons["BlastPistolWeaponDrop"];
        emergency.LaserPistolPrefab = BaseScene.Weapons["LaserPistolWeaponDrop"];
        emergency.CaseTransform = BaseScene.Child(glassCase, "Case").transform;
        emergency.CaseInsides1 = Engine.CreatePrefab("CaseInsides");
        emergency.CaseInsides2 = Engine.CreatePrefab("CaseInsidesLaser");
        GameObject glass = BaseScene.Child(glassCase, "CaseGlass");
        glass.transform.localPosition = new Vector3(0, 0.1f, -0.2f);
        glass.AddComponent<Damageable>().MaxHealth = 1;
        glass.AddComponent<Breakable>().BrokenVersion = Enemies.Debris("CaseGlass");
        return station;
    }

    // The door between rooms of different sets: it slides aside when something comes to its sensor;
    // some are double doors that swing open.
    static GameObject[] Doors()
    {
        GameObject sliding = Engine.CreatePrefab("ConnectorDoor");
        sliding.AddComponent<Commonness>();
        Enemies.SlidingDoor(sliding, Vector3.zero);
        GameObject swinging = Engine.CreatePrefab("DoubleDoor");
        swinging.AddComponent<Commonness>().CommonnessFactor = 0.5f;
        Enemies.AnimatedDoors(swinging, Vector3.zero);
        return new[] { sliding, swinging };
    }

    // Placed at the spawn-room tile in front of the lift, facing it: sliding doors that open once the map is
    // cleared (ElevatorDoorOpener), the exit trigger one tile further in, and the save corner beside the doors.
    static void Elevator(GameObject group)
    {
        GameObject elevator = BaseScene.Child(group, "Elevator");
        elevator.AddComponent<Commonness>();
        ElevatorDoorOpener opener = elevator.AddComponent<ElevatorDoorOpener>();
        opener.Arrow = BaseScene.Child(elevator, "Arrow", false);
        opener.ElevatorFloor = BaseScene.Child(elevator, "ElevatorFloor");
        opener.ElevatorFloor.transform.localPosition = new Vector3(0, 0, TileSize);
        GameObject doors = BaseScene.Child(elevator, "Doors");
        doors.transform.localPosition = new Vector3(0, 0, TileSize * 0.5f);
        opener.Doors = new[] { SlidingDoor(doors, "LeftDoor", -1), SlidingDoor(doors, "RightDoor", 1) };

        GameObject exit = BaseScene.Child(elevator, "ExitTrigger");
        exit.transform.localPosition = new Vector3(0, 1, TileSize);
        exit.AddComponent<BoxCollider>().isTrigger = true;
        exit.GetComponent<BoxCollider>().size = new Vector3(TileSize * 0.8f, 2, TileSize * 0.8f);
        exit.AddComponent<Rigidbody>().isKinematic = true;
        NextLevelTrigger trigger = exit.AddComponent<NextLevelTrigger>();
        trigger.RequireAllEnemiesDead = true;
        HQ.SaveCorner(elevator, new Vector3(0.7f, 1f, 0.6f));
    }

    static SlidingDoor SlidingDoor(GameObject doors, string name, float side)
    {
        GameObject leaf = BaseScene.Child(doors, name);
        leaf.transform.localPosition = new Vector3(side * TileSize * 0.25f, 1.25f, 0);
        leaf.AddComponent<BoxCollider>().size = new Vector3(TileSize * 0.5f, 2.5f, 0.1f);
        GameObject target = BaseScene.Child(doors, name + "Open");
        target.transform.localPosition = new Vector3(side * TileSize * 0.75f, 1.25f, 0);
        SlidingDoor door = leaf.AddComponent<SlidingDoor>();
        door.SlideTarget = target.transform;
        return door;
    }

    static MapStatic Static(string name, int scale)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        root.AddComponent<AudioSource>().loop = true;
        MapStatic map = root.AddComponent<MapStatic>();
        map.MapName = Titles[System.Array.IndexOf(Scenes.Maps, name)];
        map.MapScale = scale;
        map.ManuallyCreatedDropContainer = BaseScene.Child(root, "DropContainer");
        map.ManuallyCreatedDropContainer.transform.localPosition = new Vector3(0, 0, 2);
        map.MapScanOrigin = root.transform;
        GameObject floor = BaseScene.Child(root, "Floor");
        floor.transform.localPosition = new Vector3(0, -0.1f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(scale, 0.2f, scale);
        floor.layer = LayerMask.NameToLayer("TeleportSurface");
        floor.tag = "TeleportPlane";
        root.AddComponent<ResetPlayerLocation>();
        return map;
    }

    static NextLevelTrigger Exit(GameObject root, string name, Vector3 position, string next)
    {
        GameObject exit = BaseScene.Child(root, name);
        exit.transform.localPosition = position;
        exit.AddComponent<BoxCollider>().isTrigger = true;
        exit.GetComponent<BoxCollider>().size = new Vector3(1.6f, 2, 1.6f);
        exit.AddComponent<Rigidbody>().isKinematic = true;
        NextLevelTrigger trigger = exit.AddComponent<NextLevelTrigger>();
        trigger.NextMapName = next;
        return trigger;
    }

    // The boss arena on the roof: the helicopter waits at its landing spot until the player's body trigger
    // walks into its start area; once it is down the lift ahead starts the next loop (harder), the one behind
    // ends the run with the comic. The music fades out after it.
    public static void BossBattle(string name)
    {
        MapStatic map = Static(name, 20);
        map.NextMapName = "map01_sewers";
        map.IncreaseDifficultyOnExit = true;
        BossStations(map.gameObject);
        Exit(map.gameObject, "LoopExit", new Vector3(0, 1, 8), "map01_sewers").RequireAllEnemiesDead = true;
        Exit(map.gameObject, "EndExit", new Vector3(0, 1, -8), "the_end").RequireAllEnemiesDead = true;
        // The street below the roof, where the helicopter comes down for good (it blows up on solid map).
        GameObject street = BaseScene.Child(map.gameObject, "Street");
        street.transform.localPosition = new Vector3(0, -3, 0);
        street.layer = LayerMask.NameToLayer("MapPathSolid");
        street.AddComponent<BoxCollider>().size = new Vector3(80, 2, 80);
        Enemies.PlayerBody();
        Helicopter heli = Enemies.Helicopter(map);
        map.gameObject.AddComponent<BossMapMusicController>().Boss = heli.gameObject;
        map.gameObject.SetActive(true);
    }

    // The boss map's stations behind the player's start (the case offers no blast pistol here), and a
    // gas leak only on the hard difficulties.
    static void BossStations(GameObject root)
    {
        AmmoVender(root, TileSize * 0.5f).transform.localPosition = new Vector3(-4, 0, -4);
        EmergencyCase(root, TileSize * 0.5f).transform.localPosition = new Vector3(4, 0, -4);
        GameObject hard = BaseScene.Child(root, "HardOnly");
        hard.AddComponent<DifficultyModifier>().modifiers = new[] { GlobalGameInfo.Difficulty.Hard, GlobalGameInfo.Difficulty.Spicy };
        Enemies.PoisonArea(hard, new Vector3(6, 1, 0), new Vector3(2, 2, 2));
    }

    static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = new AudioClip(name + (i + 1), 2f);
        }
        return clips;
    }

    // The end comic: six pages turned with the trigger; the placeholder animator opens the cover, turns
    // pages and closes it, raising the comic's events (audio, text, ready to turn, finished). Its holder on the
    // floor stays under the player and turns the comic after the view.
    public static void TheEnd(string name)
    {
        MapStatic map = Static(name, 8);
        GameObject holder = BaseScene.Child(map.gameObject, "ComicRotator");
        holder.AddComponent<ComicRotator>();
        GameObject book = BaseScene.Child(holder, "Comic");
        book.transform.localPosition = new Vector3(0, 1.2f, 0.6f);
        book.AddComponent<AudioSource>();
        book.AddComponent<Animator>().controller = new AnimatorController()
            .State("Closed", 1f, true)
            .State("Opening", 1f)
            .Event("Opening", 0.1f, "PlayMoveAudio")
            .Event("Opening", 0.5f, "PlayPageAudio")
            .Event("Opening", 0.6f, "ShowText")
            .Event("Opening", 1f, "SetReadyToTurnPage")
            .State("OpenIdle", 1f, true)
            .State("PageTurn", 1f)
            .Event("PageTurn", 0.2f, "PlayPageAudio")
            .Event("PageTurn", 0.6f, "ShowText")
            .Event("PageTurn", 1f, "SetReadyToTurnPage")
            .State("Closing", 1f)
            .Event("Closing", 0.1f, "PlayMoveAudio")
            .Event("Closing", 0.9f, "SetFinished")
            .Event("Closing", 1f, "SetReadyToTurnPage")
            .State("ClosedEnd", 1f, true)
            .Transition("Closed", "Opening", "Open", true)
            .Transition("Opening", "OpenIdle", null)
            .Transition("OpenIdle", "PageTurn", "TurnPage")
            .Transition("PageTurn", "OpenIdle", null)
            .Transition("OpenIdle", "Closing", "Open", false)
            .Transition("Closing", "ClosedEnd", null);
        book.AddComponent<NextLevelTrigger>().NextMapName = "map00_headquaters";
        GameObject pages = BaseScene.Child(book, "Pages");
        pages.AddComponent<MeshRenderer>().material = new Material("ComicPages");
        pages.AddComponent<AnimatedTexture>().Columns = 6;
        GameObject voice = BaseScene.Child(book, "VoiceOver");
        voice.AddComponent<AudioSource>();
        VoiceOver voiceOver = voice.AddComponent<VoiceOver>();
        voiceOver.EasyClips = Clips("VoiceEasy", 3);
        voiceOver.MediumClips = Clips("VoiceMedium", 3);
        voiceOver.HardClips = Clips("VoiceHard", 3);

        Comic comic = book.AddComponent<Comic>();
        comic.ComicRenderer = pages.GetComponent<MeshRenderer>();
        foreach (string material in new[] { "EasyMaterial", "MediumMaterial", "HardMaterial", "EasyMaterialNoGore", "MediumMaterialNoGore", "HardMaterialNoGore" })
        {
            typeof(Comic).GetField(material).SetValue(comic, new Material("Comic" + material));
        }
        comic.StoryText = BaseScene.Text(book, "StoryText").gameObject;
        comic.ContinuePrompt = BaseScene.Text(book, "ContinuePrompt").gameObject;
        GameObject stats = BaseScene.Child(book, "StatsText", false);
        StatsText statsText = stats.AddComponent<StatsText>();
        statsText.ASCIITextObject = comic.StoryText.GetComponent<ASCIIText>().ASCIITextObject;
        statsText.DisplayText = "#Difficulty # Time #Time # Loop #Loop # Kills #Kills # Hits #HitsTaken # Score #Score";
        comic.StatsText = stats;
        comic.EasyAudio = Clips("StoryEasy", 3);
        comic.MediumAudio = Clips("StoryMedium", 3);
        comic.HardAudio = Clips("StoryHard", 3);
        comic.Silence = new AudioClip("Silence", 1f);
        comic.PageTurnClips = Clips("PageTurn", 2);
        comic.ComicMoveClips = Clips("ComicMove", 2);
        comic.PageAudioSource = BaseScene.Child(book, "PageAudio").AddComponent<AudioSource>();
        comic.MusicSource1 = BaseScene.Child(book, "Music1").AddComponent<AudioSource>();
        comic.MusicSource2 = BaseScene.Child(book, "Music2").AddComponent<AudioSource>();
        map.gameObject.SetActive(true);
    }
}
