/*
 * Runs whole levels of the game in xUnit tests: each test boots a GameRun, acts as the player by
 * moving the headset or controllers and setting SteamVR action states, then advances Engine frames
 * until a condition holds or a frame cap runs out. Enter and Arrive share the level-change path:
 * Enter puts a NextLevelTrigger on the player and waits for the old map to unload, then Arrive
 * waits for the new map to finish loading. All state is read through the GlobalGameInfo singleton.
 * Enter, KillAll and Board are internal because the menu tests reuse them. Each test ends by
 * asserting that Engine.Exceptions stayed empty.
 */
using System.Linq;
using Steamworks;
using Valve.VR;
using System.Text;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Read on every access instead of being cached, so it follows whatever instance GlobalGameInfo
    /// holds after a boot or a reboot.
    /// </summary>
    static GlobalGameInfo Info
    {
        get { return GlobalGameInfo.Instance; }
    }

    // Walks the player into an exit trigger to the given map, as the headquarters' elevator does, and runs
    // frames until the map has loaded.
    internal static MapBase Enter(string map)
    {
        GameObject exit = new GameObject("Exit to " + map);
        // Placed at the player's position so that the trigger overlaps the player on the next
        // physics step without the player having to move.
        exit.transform.position = Info.PlayerControllerInstance.transform.position;
        exit.AddComponent<BoxCollider>().isTrigger = true;
        // A kinematic Rigidbody lets Unity raise trigger events for this collider while physics
        // never moves it.
        exit.AddComponent<Rigidbody>().isKinematic = true;
        NextLevelTrigger trigger = exit.AddComponent<NextLevelTrigger>();
        trigger.NextMapName = map;
        // Kept false so that the cleared-map count, which the lift test expects to be exactly 1,
        // only changes through real lifts.
        trigger.IncreaseCompletedMapCount = false;
        // Stops once the old map is gone (Map is null) and the requested name is recorded, which
        // marks the start of the change. The cap of 300 frames keeps a trigger that never fires
        // from hanging the test.
        for (int i = 0; i < 300 && !(Info.Map == null && Info.CurrentMapName == map); i++)
        {
            Engine.Frame();
        }
        // Removed once the change has begun, so the trigger takes no part in the map that loads
        // next.
        Object.Destroy(exit);
        return Arrive();
    }

    // Runs frames until the map that a level change asked for has loaded.
    static MapBase Arrive()
    {
        // Waits up to 300 frames for a map that reports FinishedLoading. If it never does, the
        // last Info.Map is returned, possibly null, and callers assert on that.
        for (int i = 0; i < 300 && !(Info.Map != null && Info.Map.FinishedLoading); i++)
        {
            Engine.Frame();
        }
        // The extra frame lets the loaded map run one update before callers inspect its objects.
        Engine.Frame();
        return Info.Map;
    }

    static void Pull(SteamVR_Input_Sources hand)
    {
        // The press and the release fall on separate frames, so the game sees one down edge and
        // then one up edge, just like a single trigger pull.
        SteamVR_Actions.default_Fire.SetState(hand, true);
        Engine.Frame();
        SteamVR_Actions.default_Fire.SetState(hand, false);
        Engine.Frame();
    }

    // The player walks there in the play space: the headset moves and the body follows it.
    static void Walk(Vector3 position, int frames = 120)
    {
        Transform eye = Info.VRCameraEye.transform;
        // Only x and z move and the eye keeps its height. The body follows the headset over the
        // next frames.
        eye.position = new Vector3(position.x, eye.position.y, position.z);
        // Ends early once Info.Map goes null, that is, as soon as walking onto an exit has started
        // a level change, and leaves the waiting to Arrive.
        for (int i = 0; i < frames && Info.Map != null; i++)
        {
            Engine.Frame();
        }
    }

    static bool Achieved(string id)
    {
        bool achieved;
        // The call's own return value is not checked, so only the out flag decides the result.
        SteamUserStats.GetAchievement(id, out achieved);
        return achieved;
    }

    internal static void KillAll(MapBase map)
    {
        // A security robot takes itself off the list as it dies.
        foreach (Damageable enemy in map.Enemies.ToArray())
        {
            // A hit of 100 is what these tests rely on to kill an enemy outright. The array copy
            // above lets the loop go on while dying enemies leave the list.
            enemy.TakeDamage(100);
        }
    }

    // Blank weapon drops where the base scene has no weapons (the weapons' part fills BaseWeapons).
    static void Weapons(GameController game)
    {
        // Filled only when the list is empty, so calling this twice in one run builds the drops
        // only once.
        if (game.BaseWeapons.Length == 0)
        {
            game.BaseWeapons = new[] { "PistolWeaponDrop", "BlastWeaponDrop", "LaserPistolWeaponDrop" }.Select(name =>
            {
                GameObject drop = Engine.CreatePrefab(name);
                drop.AddComponent<WeaponPickup>();
                // Each drop gets "Stand" and "Gun" children under it, in addition to its
                // WeaponPickup.
                BaseScene.Child(drop, "Stand");
                BaseScene.Child(drop, "Gun");
                return drop;
            }).ToArray();
        }
    }

    internal static string[] Board()
    {
        // Builds the board name from "personal_best" plus the difficulty suffix. On Spicy it also
        // adds a "2" after the suffix.
        string board = "personal_best" + GlobalGameInfo.DifficultySuffix() + (Info.GameSettings.PreferredDifficulty == GlobalGameInfo.Difficulty.Spicy ? "2" : "");
        string[] entries = null;
        // Asks for global-best rows 1 to 10. The callback stores the rows, and the loop below
        // watches for that.
        LeaderBoardWrapper.RequestLeaderboardResults(board, found => entries = found, 1, 10, LeaderBoardWrapper.RequestType.GlobalBest);
        // Gives the answer at most 30 frames. If none comes, null is returned and Assert.Contains
        // on it fails.
        for (int i = 0; i < 30 && entries == null; i++)
        {
            Engine.Frame();
        }
        return entries;
    }

    static void Headquarters()
    {
        for (int i = 0; i < 300 && GameObject.Find("Headquarters") == null; i++)
        {
            Engine.Frame();
        }
        Engine.Frame();
        // The expected name is spelled exactly as the scene is named.
        Assert.Equal("map00_headquaters", Info.CurrentMapName);
        Assert.NotNull(GameObject.Find("Headquarters"));
    }

    static Transform[] Icons(Transform parent, string name)
    {
        // Passing true includes inactive icons, which several asserts need because they check
        // activeSelf. The names match spawned clones such as "MiniMapPlayerObject(Clone)".
        return parent.GetComponentsInChildren<Transform>(true).Where(t => t.name == "MiniMap" + name + "(Clone)").ToArray();
    }

    static Vector3 Flat(Vector3 v)
    {
        // Drops the height and normalizes, so a dot product of two results compares horizontal
        // direction only. A purely vertical input gives the zero vector.
        return new Vector3(v.x, 0, v.z).normalized;
    }

    static string Layout(MapInfo info)
    {
        StringBuilder text = new StringBuilder();
        foreach (MapTile tile in info.MapTiles)
        {
            // One character per tile, in the order MapTiles enumerates them. Elevator wins over
            // door, door over connector, and connector over solid, so two maps give the same
            // string only when every tile falls into the same class.
            text.Append(tile.IsElevator ? 'E' : tile.HasDoor ? 'D' : tile.IsConnector ? 'C' : tile.IsSolid ? '#' : '.');
        }
        return text.ToString();
    }

    static int Count(MapBase map, string name)
    {
        // Counts by exact name and includes inactive objects.
        return map.GetComponentsInChildren<Transform>(true).Count(t => t.name == name);
    }

    [Fact]
    public void GeneratedMapBuildsRoomsEnemiesAndPlayerFromTheSeed()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Weapons(run.Game);
            run.Game.RandomSeedEnabled = true;
            // A fixed seed makes generation repeatable. That lets the layout string below be
            // compared with later maps.
            run.Game.RandomSeed = TextToNumber.ConvertToSeedNumber("ABCD");
            MapGenerator map = (MapGenerator)Enter("map01_sewers");
            Assert.NotNull(map);
            MapInfo info = run.Game.CurrentMapInfo;
            Assert.True(info.Rooms.Count >= 4);
            Assert.True(info.SpawnRoom.RoomConnectors.Count >= 2);
            Assert.True(Count(map, "ConnectorDoor(Clone)") > 0);
            Assert.True(Count(map, "Floor(Clone)") > 0);
            Assert.True(Count(map, "Elevator(Clone)") == 1);
            Transform[] desks = map.GetComponentsInChildren<RandomProp>().Select(p => p.transform).ToArray();
            Assert.NotEmpty(desks);
            // Every random desk prop has picked either a monitor or a plant as its first child.
            Assert.All(desks, desk => Assert.Contains(desk.GetChild(0).name, new[] { "Monitor(Clone)", "Plant(Clone)" }));
            Assert.NotEmpty(map.Enemies);
            // The player starts in the spawn room, while at least one enemy and the first weapon
            // drop lie outside it.
            Assert.True(map.IsInsideSpawnRoom(Info.VRCameraEye.transform.position));
            Assert.Contains(map.Enemies, e => !map.IsInsideSpawnRoom(e.transform.position));
            Transform weapon = map.DropContainer.transform.GetChild(0);
            Assert.EndsWith("WeaponDrop(Clone)", weapon.name);
            Assert.False(map.IsInsideSpawnRoom(weapon.position));
            string layout = Layout(info);

            // Re-entering the same map with the same seed must rebuild an identical layout.
            Enter("map01_sewers");
            Assert.Equal(layout, Layout(run.Game.CurrentMapInfo));

            // A different map name under the same seed gives a different layout, and so does the
            // same map under a new seed.
            Enter("map01_sewers_b");
            Assert.NotEqual(layout, Layout(run.Game.CurrentMapInfo));

            run.Game.RandomSeed = TextToNumber.ConvertToSeedNumber("WXYZ");
            Enter("map01_sewers");
            Assert.NotEqual(layout, Layout(run.Game.CurrentMapInfo));

            MapBase boss = Enter("map08_bossbattle");
            // The boss map is a MapStatic and not generated.
            Assert.IsType<MapStatic>(boss);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ClearingAMapOpensTheLiftToTheNextMapAndTheBossLiftStartsTheNextLoop()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            MapGenerator map = (MapGenerator)Enter("map01_sewers_b");
            // The lift button sits on the left controller. Before the map is cleared, neither its
            // ready state, the lift arrow nor the win screen shows.
            ElevatorButton button = run.Game.LeftController.GetComponentInChildren<ElevatorButton>();
            ElevatorDoorOpener lift = map.GetComponentInChildren<ElevatorDoorOpener>();
            Engine.Frames(200);
            Assert.False(button.ButtonReady.activeSelf);
            Assert.False(lift.Arrow.activeSelf);
            Assert.Null(Info.VRCameraEye.transform.Find("WinScreen(Clone)"));

            // The lift's exit waits for the map to be cleared.
            Vector3 spawn = Info.VRCameraEye.transform.position;
            // Standing on the lift floor for 60 frames must not change the map, because the exit
            // is closed until the map is cleared. Walking back to spawn then keeps later steps
            // from starting on the lift.
            Walk(lift.ElevatorFloor.transform.position, 60);
            Assert.Same(map, Info.Map);
            Walk(spawn, 2);

            KillAll(map);
            // Gives the clear-map effects 200 frames to appear: win screen, arrow, the floor
            // tagged as a teleport plane, and the button ready.
            Engine.Frames(200);
            Assert.NotNull(Info.VRCameraEye.transform.Find("WinScreen(Clone)"));
            Assert.True(lift.Arrow.activeSelf);
            Assert.Equal("TeleportPlane", lift.ElevatorFloor.tag);
            Assert.True(button.ButtonReady.activeSelf);

            // The wrist button brings the player back to the spawn room, facing the lift.
            run.Game.RightController.transform.position = button.ButtonReady.transform.position;
            Pull(SteamVR_Input_Sources.RightHand);
            Transform eye = Info.VRCameraEye.transform;
            Assert.True(map.IsInsideSpawnRoom(eye.position));
            Vector3 toLift = lift.ElevatorFloor.transform.position - eye.position;
            // A dot product above 0.9 between the horizontal direction to the lift and the view
            // direction means the player faces the lift within about 25.8 degrees.
            Assert.True(Vector3.Dot(new Vector3(toLift.x, 0, toLift.z).normalized, eye.forward) > 0.9f);

            Walk(lift.ElevatorFloor.transform.position);
            Assert.NotNull(Arrive());
            Assert.Equal("map02_lobby", Info.CurrentMapName);
            // One cleared map is recorded because the lift was used. Enter keeps the count
            // unchanged.
            Assert.Equal(1, run.Game.MapsCleared);
            Assert.True(Achieved("ACH_SEWERS"));

            MapBase boss = Enter("map08_bossbattle");
            KillAll(boss);
            // The boss map's LoopExit leads back to the first generated map and starts loop 1. The
            // test expects Medium difficulty after that.
            Walk(boss.transform.Find("LoopExit").position);
            Assert.IsType<MapGenerator>(Arrive());
            Assert.Equal("map01_sewers", Info.CurrentMapName);
            Assert.Equal(1, run.Game.Loop);
            Assert.Equal(GlobalGameInfo.Difficulty.Medium, Info.GetDifficulty());
            Assert.True(Achieved("ACH_ROOFTOP") && Achieved("ACH_LOOP") && Achieved("ACH_NODAMAGE"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ChaosCompoundDrawsMapsFromTheShuffleAndDealsTwoGunsAndAmmo()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Weapons(run.Game);
            // The mutator is set before entering, so the name the test asked for is replaced by a
            // draw from the shuffle. That is why the map's real name is read afterwards.
            Info.GameSettings.ActiveMutator = Mutator.ChaosCompound;
            MapGenerator map = (MapGenerator)Enter("map01_sewers");
            string first = Info.CurrentMapName;
            // The first map must come from the first six entries of Scenes.Maps.
            Assert.Contains(first, Scenes.Maps.Take(6));
            Transform[] guns = map.DropContainer.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("WeaponDrop(Clone)")).ToArray();
            Assert.Equal(2, guns.Length);
            // Two different guns lie in the spawn room.
            Assert.NotEqual(guns[0].name, guns[1].name);
            Assert.All(guns, gun => Assert.True(map.IsInsideSpawnRoom(gun.position)));
            InventoryManager inventory = Info.PlayerControllerInstance.Inventory;
            // Every ammo type must lie strictly above its starting amount and at least 2 below its
            // maximum.
            Assert.All(InventoryManager.AmmoTypes, ammo => Assert.InRange(inventory.GetNumAmmo(ammo), inventory.StartAmmo(ammo) + 1, inventory.MaxAmmo(ammo) - 2));
            Assert.InRange(map.UncommonEnemies.Length, 1, 4);
            // The map has one to four uncommon enemy types, and the first common type is not among
            // them.
            Assert.DoesNotContain(map.CommonEnemies[0], map.UncommonEnemies);

            KillAll(map);
            Engine.Frames(200);
            Walk(map.GetComponentInChildren<ElevatorDoorOpener>().ElevatorFloor.transform.position);
            Assert.NotNull(Arrive());
            Assert.NotEqual(first, Info.CurrentMapName);
            // The next map differs from the first and comes from the first seven entries.
            Assert.Contains(Info.CurrentMapName, Scenes.Maps.Take(7));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void DeathShowsTheContinuePromptAndItsTriggerReturnsToHqWithTheScoreOnTheBoard()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            MapBase map = Enter("map01_sewers");
            // All enemies except the first are killed, so the score is above zero while the map
            // stays uncleared.
            foreach (Damageable enemy in map.Enemies.Skip(1).ToArray())
            {
                enemy.TakeDamage(100);
            }
            Engine.Frames(90);
            Info.PlayerControllerInstance.DamageableComponent.TakeDamage(100);
            Assert.True(Info.PlayerControllerInstance.IsDead());
            // The score is read when the player dies. The board entry checked later must carry
            // this rounded value.
            int score = Mathf.RoundToInt(run.Game.TotalScore);
            Assert.True(score > 0);
            // The continue prompt is still hidden after 200 frames and appears within the next
            // 100.
            Engine.Frames(200);
            Assert.False(run.Game.PressToContinue.activeSelf);
            Engine.Frames(100);
            Assert.True(run.Game.PressToContinue.activeSelf);

            Pull(SteamVR_Input_Sources.LeftHand);
            Headquarters();
            Assert.False(run.Game.PressToContinue.activeSelf);
            Assert.False(Info.PlayerControllerInstance.IsDead());
            // Returning to headquarters resets the run time to zero.
            Assert.Equal(0f, run.Game.RunTime);
            // The test's own score is expected as the top global entry, in the format "1.Player -
            // <score> pts".
            Assert.Contains("1.Player - " + score + " pts", Board());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheEndComicTurnsPagesOnTheTriggerThenRecordsTheEndingAndReturnsToHq()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            MapBase boss = Enter("map08_bossbattle");
            KillAll(boss);
            Walk(boss.transform.Find("EndExit").position);
            Comic comic = Arrive().GetComponentInChildren<Comic>();
            Assert.Equal("the_end", Info.CurrentMapName);
            ASCIIText prompt = comic.ContinuePrompt.GetComponent<ASCIIText>();
            GlobalGameInfo.Difficulty difficulty = Info.GetDifficulty();
            // Easy maps to EasyEnding and Medium to MediumEnding. Any other difficulty maps to
            // HardEnding.
            SaveFile.EndingFlags ending = difficulty == GlobalGameInfo.Difficulty.Easy ? SaveFile.EndingFlags.EasyEnding
                : difficulty == GlobalGameInfo.Difficulty.Medium ? SaveFile.EndingFlags.MediumEnding : SaveFile.EndingFlags.HardEnding;
            for (int page = 0; page < 6; page++)
            {
                Pull(SteamVR_Input_Sources.RightHand);
                Engine.Frames(200);
                // Each of six trigger pulls turns a page. The story text stays visible for the
                // first three pages and is hidden from the fourth on.
                Assert.Equal(page < 3, comic.StoryText.activeSelf);
            }
            Assert.True(comic.StatsText.activeSelf);
            Assert.Equal("Press either trigger to return to HQ ...", prompt.DisplayText);
            // While the stats page shows, the ending is not yet recorded. Only the next trigger
            // pull saves it.
            Assert.False(run.Game.GameSaveFile.HasSeenEnding(ending));

            Pull(SteamVR_Input_Sources.RightHand);
            int score = Mathf.RoundToInt(run.Game.TotalScore);
            Assert.True(score > 0);
            Assert.True(run.Game.GameSaveFile.HasSeenEnding(ending));
            Headquarters();
            Assert.Contains("1.Player - " + score + " pts", Board());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void WristMiniMapShowsTilesVisitedRoomsPlayerExitBossNearestEnemyAndDrops()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Weapons(run.Game);
            // A fixed seed: a map where no spot for the boss is found leaves it out.
            run.Game.RandomSeedEnabled = true;
            run.Game.RandomSeed = TextToNumber.ConvertToSeedNumber("ABCD");
            MapGenerator map = (MapGenerator)Enter("map01_sewers");
            // Its gun cameras are put out of play (one that sees the player alerts the enemies, which hides the markers).
            foreach (GunCamera camera in Object.FindObjectsOfType<GunCamera>())
            {
                camera.gameObject.SetActive(false);
            }
            Transform mini = run.Game.LeftController.GetComponentInChildren<MiniMap>().transform;
            Engine.Frames(60);
            MapInfo info = run.Game.CurrentMapInfo;
            // Counts the open tiles inside the bounds from 1 to OuterSize on both axes, ends
            // included. With an OuterSize.x of 10, columns 1 to 10 count and column 0 does not.
            // Each such tile expects one grey floor icon.
            int open = info.MapTiles.Cast<MapTile>().Count(t => !t.IsSolid && t.x >= 1 && t.z >= 1 && t.x <= info.OuterSize.x && t.z <= info.OuterSize.z);
            Assert.Equal(open, Icons(mini, "GreyFloorObject").Length);
            // Only the spawn room is visited at first, so exactly one blue floor icon and one
            // teleport marker are active, out of one marker per room.
            Assert.Single(Icons(mini, "BlueFloorObject"), t => t.gameObject.activeSelf);
            Assert.Equal(info.Rooms.Count, Icons(mini, "TeleportMarker").Length);
            Assert.Single(Icons(mini, "TeleportMarker"), t => t.gameObject.activeSelf);
            Assert.True(info.SpawnRoom.HasBeenVisitedByPlayer);
            // The elevator shows as unavailable until the map is cleared.
            Assert.True(Icons(mini, "ElevatorUnavailableObject")[0].gameObject.activeSelf);
            Assert.False(Icons(mini, "ElevatorObject")[0].gameObject.activeSelf);
            Assert.Single(map.Enemies, e => e.IsBoss);
            // The first enemy icon is taken to be the boss's. It must hide once the boss dies.
            Transform bossIcon = Icons(mini, "EnemyObject")[0];
            Assert.True(bossIcon.gameObject.activeSelf);
            Assert.Single(Icons(mini, "GunObject"));

            Transform player = Icons(mini, "PlayerObject")[0];
            Room room = info.Rooms.First(r => r != info.SpawnRoom && r.IsConnected);
            Vector3 before = player.localPosition;
            // Walks to the first connected room other than spawn, with tile coordinates scaled by
            // TileSize into world units. Three frames are enough to mark the room visited and to
            // move the player icon.
            Walk(new Vector3(room.xPosition * Levels.TileSize, 0, room.zPosition * Levels.TileSize), 3);
            Assert.True(room.HasBeenVisitedByPlayer);
            Assert.NotEqual(before, player.localPosition);
            Assert.Equal(2, Icons(mini, "BlueFloorObject").Count(t => t.gameObject.activeSelf));

            Damageable last = map.Enemies.First(e => !e.IsBoss);
            // Kills every enemy but one that is not the boss, so the boss icon hides and the
            // direction marker points at the survivor.
            foreach (Damageable enemy in map.Enemies.Where(e => e != last).ToArray())
            {
                enemy.TakeDamage(100);
            }
            Engine.Frame();
            Assert.False(bossIcon.gameObject.activeSelf);
            Transform arrow = Icons(mini, "EnemyDirectionMarker")[0];
            Assert.True(arrow.gameObject.activeSelf);
            Vector3 toEnemy = Flat(last.transform.position - Info.PlayerControllerInstance.transform.position);
            // A dot product above 0.99 means the marker's direction from the player icon is within
            // about 8.1 degrees of the real direction to the last enemy.
            Assert.True(Vector3.Dot(toEnemy, Flat(arrow.localPosition - player.localPosition)) > 0.99f);

            last.TakeDamage(100);
            Engine.Frame();
            Assert.False(arrow.gameObject.activeSelf);
            // Killing the last enemy hides the marker and swaps the elevator icon from unavailable
            // to available.
            Assert.True(Icons(mini, "ElevatorObject")[0].gameObject.activeSelf);
            Assert.False(Icons(mini, "ElevatorUnavailableObject")[0].gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static float Tile(Transform hud, string name)
    {
        // Reads the digit a HUD cell shows from its texture offset, treated as one of 16 cells. An
        // offset of 0.5625 reads as 9.
        return hud.Find(name).GetComponent<Renderer>().material.mainTextureOffset.x * 16f;
    }

    [Fact]
    public void HudShowsHealthAmmoWarningsMessagesPointsAndPowerupCountdown()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Transform hud = Info.HUD.transform;
            Damageable body = Info.PlayerControllerInstance.DamageableComponent;
            InventoryManager inventory = Info.PlayerControllerInstance.Inventory;
            inventory.SetAmmo(AmmoType.Red, 29);
            // A single point of damage is enough to make the health digits and bar update from
            // their starting values.
            body.TakeDamage(1);
            Engine.Frames(3);
            int health = body.GetCurrentHealth();
            Assert.Equal(health, Tile(hud, "Health"));
            // The bar has 6 steps. For example, health 99 of 100 gives 5.94, which rounds to 6.
            Assert.Equal(Mathf.RoundToInt(6f * health / body.MaxHealth), Tile(hud, "HealthBar"));
            // Red ammo of 29 splits into a tens digit of 2 and a units digit of 9. The ammo bar
            // then shows 6.
            Assert.Equal(2f, Tile(hud, "RedAmmoTens"));
            Assert.Equal(9f, Tile(hud, "RedAmmoUnits"));
            Assert.Equal(6f, Tile(hud, "RedAmmoBar"));
            Assert.Equal(health == 1, run.Game.LowHpIndicator.activeSelf);
            while (body.GetCurrentHealth() > 1)
            {
                Engine.Frame();
                // A hit of health minus 1 aims at exactly 1. The loop repeats it, a frame apart,
                // until health reads 1, and the low-health indicator must then be on.
                body.TakeDamage(body.GetCurrentHealth() - 1);
            }
            Engine.Frame();
            Assert.True(run.Game.LowHpIndicator.activeSelf);

            // A counter of three columns (as a gun's ammo counter) shows each digit of 472.
            GameObject counter = new GameObject("Counter");
            HUDNumber[] digits = Enumerable.Range(0, 3).Select(column =>
            {
                GameObject digit = BaseScene.Child(counter, "Column" + column);
                digit.AddComponent<MeshRenderer>().material = new Material("HUDDigits");
                HUDNumber number = digit.AddComponent<HUDNumber>();
                number.ColumnIndex = column;
                number.SetToValue(472);
                return number;
            }).ToArray();
            // Column 0 shows the hundreds, so 472 reads 2, 7 and 4 across the three columns.
            Assert.Equal(new[] { 2f, 7f, 4f }, digits.Select(d => Tile(counter.transform, d.name)));

            MessageDisplay messages = run.Game.MessageSystem;
            messages.AddMessage("Spicy # Unlocked");
            messages.AddMessage("Dart Gun Unlocked");
            Engine.Frames(2);
            Assert.Equal("Spicy # Unlocked", messages.MainText.DisplayText);
            Vector3[] glyphs = messages.MainText.GetComponent<MeshFilter>().mesh.vertices;
            // Counts 4 vertices per glyph quad: 4 × (5 + 8) = 52. So only the letters of "Spicy"
            // and "Unlocked" produce quads, not the spaces or the '#'.
            Assert.Equal(4 * ("Spicy".Length + "Unlocked".Length), glyphs.Length);
            Assert.Equal(-1.5f, glyphs.Min(v => v.y));
            // Messages are queued: the second one replaces the first after 200 frames, and the
            // display hides 200 frames after that.
            Engine.Frames(200);
            Assert.Equal("Dart Gun Unlocked", messages.MainText.DisplayText);
            Engine.Frames(200);
            Assert.False(messages.gameObject.activeSelf);

            run.Game.ShieldPowerupEffect.SetActive(true);
            ASCIIText countdown = run.Game.ShieldPowerupEffect.GetComponentInChildren<ASCIIText>();
            Engine.Frames(2);
            Assert.Equal("SHIELD 8.0", countdown.DisplayText);
            Engine.Frames(360);
            // Going from 8.0 to 4.0 in 360 frames means 90 frames per second. The next 360 frames
            // run the countdown out and hide the effect.
            Assert.Equal("SHIELD 4.0", countdown.DisplayText);
            Engine.Frames(360);
            Assert.False(run.Game.ShieldPowerupEffect.activeSelf);

            while (!body.IsDead())
            {
                Engine.Frame();
                // Hits of 1 are repeated a frame apart until the player dies.
                body.TakeDamage(1);
            }
            // The score is taken before the frame that fills the death screen, which must then
            // show exactly this rounded value.
            int score = Mathf.RoundToInt(run.Game.TotalScore);
            Engine.Frame();
            Assert.Equal("Score " + score, run.Game.player.DeathScreen.GetComponentInChildren<PointsText>().DisplayText);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
