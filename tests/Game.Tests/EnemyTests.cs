using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    static Damageable PlayerHealth { get { return GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent; } }

    // A generated map of a fixed seed, reached as the game reaches it (an exit trigger to it).
    internal static MapBase Level(GameController game, string map, string seed = "ABCD")
    {
        game.RandomSeedEnabled = true;
        game.RandomSeed = TextToNumber.ConvertToSeedNumber(seed);
        MapBase level = LevelTests.Enter(map);
        // Its enemies wait out of play (each test brings on the one it fights), and its hazards and gun
        // cameras are put out of play: only the enemy fought hurts the player here.
        foreach (Component hazard in level.Enemies.Concat<Component>(Object.FindObjectsOfType<PoisonDamageArea>())
            .Concat(Object.FindObjectsOfType<ClaymoreTrap>()).Concat(Object.FindObjectsOfType<GunCamera>()))
        {
            hazard.gameObject.SetActive(false);
        }
        // Its doors stand open, as the player leaves them coming through (after their sensors have shut the
        // doorways to the enemies' paths, half a second in): the enemies come after the player into other rooms.
        Engine.Frames(60);
        foreach (Component door in Object.FindObjectsOfType<DoorSensor>().Concat<Component>(Object.FindObjectsOfType<AnimatedDoorOpener>()))
        {
            door.GetType().GetMethod("OnTriggerStay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(door, new object[] { null });
        }
        return level;
    }

    // Turns the enemy to the freest of eight ways and gives the room it has there, up to the given
    // distance, short of the walls, props and doorways.
    internal static float Turn(GameObject enemy, float distance)
    {
        // Over the floor under it (the flyers hover), the walls and props met at waist height.
        Vector3 from = new Vector3(enemy.transform.position.x, 0, enemy.transform.position.z);
        int solid = (1 << LayerMask.NameToLayer("MapPathSolid")) | (1 << LayerMask.NameToLayer("MapPathInvisible"));
        float free = 0f;
        for (int i = 0; i < 8; i++)
        {
            Vector3 direction = Quaternion.Euler(0, i * 45f, 0) * Vector3.forward;
            RaycastHit hit;
            float length = Physics.Raycast(from + Vector3.up, direction, out hit, distance + 1f, solid) ? hit.distance - 1f : distance;
            // On the level's floor.
            int floor = 1 << LayerMask.NameToLayer("MapPathSolid");
            for (float step = 0f; step < length; step += 0.25f)
            {
                if (!Physics.Raycast(from + direction * step + Vector3.up, Vector3.down, out hit, 2f, floor))
                {
                    length = step - 1f;
                }
            }
            if (length > free)
            {
                enemy.transform.forward = direction;
                free = length;
            }
        }
        return free;
    }

    // One enemy of the map at a time (the others wait out of play): it sees the player and hurts it; it
    // comes along its A* path (after the player when out of its sight); it dies with a drop, its kill
    // counted, its ragdoll and its alert to the nearest other.
    static void Fight(GameController game, MapBase map, GameObject enemy, float room)
    {
        string kind = enemy.name.Replace("(Clone)", "");
        // Low enough that a dropped burger is sure, whoever ends the enemy (the green drone ends itself).
        PlayerHealth.Revive();
        PlayerHealth.ChangeHealth(2 - PlayerHealth.MaxHealth);
        enemy.SetActive(true);
        // The player stands before it: the head at eye height over the play space's floor.
        Transform eye = GlobalGameInfo.Instance.VRCameraEye.transform;
        Vector3 at = enemy.transform.position + enemy.transform.forward * room;
        eye.position = new Vector3(at.x, eye.parent.position.y + Enemies.EyeHeight, at.z);
        Transform drops = map.DropContainer.transform;
        int dropCount = drops.childCount;
        SaveFile.EnemyIDCode id = enemy.GetComponent<EnemyController>().IDCode;
        int kills = game.GameSaveFile.GetKills(id);
        int loopKills = game.LoopKills;
        float bonus = game.ScoreBonus;
        MapNavigator navigator = enemy.GetComponent<MapNavigator>();
        Vector3 start = enemy.transform.position;
        float moved = 0f;
        bool pathed = false;
        for (int i = 0; i < 600 && PlayerHealth.GetCurrentHealth() == 2; i++)
        {
            Engine.Frame();
            moved = Mathf.Max(moved, (enemy.transform.position - start).magnitude);
            pathed |= navigator.IsPathValid;
        }
        Assert.True(enemy.GetComponent<EnemyController>().IsAlert, kind + " saw the player");
        Assert.True(PlayerHealth.GetCurrentHealth() < 2, kind + " hurt the player");
        // A leaper comes down again (its animator leaves the air).
        Animator body = enemy.GetComponentInChildren<Animator>();
        int air = Animator.StringToHash("InAir");
        for (int i = 0; i < 200 && body != null && body.GetCurrentAnimatorStateInfo(0).shortNameHash == air; i++)
        {
            Engine.Frame();
        }
        Assert.True(body == null || body.GetCurrentAnimatorStateInfo(0).shortNameHash != air, kind + " came down");

        // The player goes off to the nearest room out of its sight.
        PlayerHealth.Revive();
        int solid = (1 << LayerMask.NameToLayer("MapPathSolid")) | (1 << LayerMask.NameToLayer("MapPathInvisible"));
        Vector3 seen = new Vector3(enemy.transform.position.x, 1, enemy.transform.position.z);
        Vector3 away = game.CurrentMapInfo.Rooms.Where(r => r.IsConnected)
            .Select(r => new Vector3(r.xPosition * Levels.TileSize, seen.y, r.zPosition * Levels.TileSize))
            .Where(c => Physics.Raycast(seen, c - seen, out RaycastHit wall, (c - seen).magnitude, solid))
            .OrderBy(c => (c - seen).magnitude).First();
        eye.position = new Vector3(away.x, eye.position.y, away.z);
        for (int i = 0; i < 900 && !(pathed && moved > 1f) && !enemy.GetComponent<Damageable>().IsDead(); i++)
        {
            Engine.Frame();
            moved = Mathf.Max(moved, (enemy.transform.position - start).magnitude);
            pathed |= navigator.IsPathValid;
        }
        Assert.True(pathed && moved > 1f, kind + " came along its path");

        Damageable ally = map.Enemies.Where(e => e != null && !e.IsDead() && e.gameObject != enemy)
            .OrderBy(e => (e.transform.position - enemy.transform.position).magnitude).FirstOrDefault();
        bool near = ally != null && (ally.transform.position - enemy.transform.position).magnitude < 7f;
        PlayerHealth.ChangeHealth(1 - PlayerHealth.GetCurrentHealth());
        if (!enemy.GetComponent<Damageable>().IsDead())
        {
            enemy.GetComponent<Damageable>().TakeDamage(100);
        }
        Engine.Frames(3);
        Transform limb = enemy == null ? null : enemy.transform.Find("Head");
        Assert.True(limb == null || !limb.GetComponent<Rigidbody>().isKinematic, kind + " went to ragdoll");
        Assert.True(!near || ally.GetComponent<EnemyController>().IsAlert, kind + " alerted its ally");
        Assert.Equal(kills + 1, game.GameSaveFile.GetKills(id));
        Assert.Equal(loopKills + 1, game.LoopKills);
        Assert.True(game.ScoreBonus > bonus, kind + " paid its bonus");
        Assert.True(drops.childCount > dropCount, kind + " dropped");
        // The player takes none of it (food lying about stops more from dropping).
        foreach (Transform drop in drops)
        {
            Object.Destroy(drop.gameObject);
        }
        Engine.Frame();
    }

    [Fact]
    public void EachAreasEnemiesSeeChaseHurtAndDieWithDropsAndStats()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            HashSet<string> kinds = new HashSet<string>();
            // The maps in order until every kind the lists hold has fought (the accountant is a boss of
            // its own below).
            foreach (string name in Scenes.Maps.Take(14).OrderBy(map => map.EndsWith("_b")))
            {
                MapBase map = Level(game, name);
                GameObject[] enemies = map.Enemies.Select(e => e.gameObject).ToArray();
                foreach (GameObject enemy in enemies.Where(e => e.name != "AccountantBoss(Clone)").GroupBy(e => e.name).Select(g => g.First()))
                {
                    // The lobby bot shoots from beyond 5.5 and leaps from within 4.5: from between, it comes and leaps.
                    bool lobby = enemy.name == "LobbySecurityBot(Clone)";
                    float room = Turn(enemy, lobby ? 5f : 6f);
                    if (!kinds.Contains(enemy.name) && room > (lobby ? 4.5f : 3f))
                    {
                        Fight(game, map, enemy, room);
                        kinds.Add(enemy.name);
                    }
                }
                if (kinds.Count == 13)
                {
                    break;
                }
            }
            Assert.Equal(13, kinds.Count);
            Assert.Empty(Engine.Exceptions);
            // The kills are in the progress file when the game starts again.
            Engine.Quit();
            Assert.Equal(1, run.Boot().GameSaveFile.GetKills(SaveFile.EnemyIDCode.GoldLeader));
        }
    }

    [Fact]
    public void BossesFightWithTheirShieldAndWaypointsAndTheirDeathsPayOff()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();

            // The offices' boss, the accountant: its shield wakes it when hit and shocks it when
            // broken; its death breaks what is left, counts the kill and sends its achievement.
            // The first seed whose accountant is still unaware once the player is in (one of its allies may see
            // the player come in and wake it).
            MapBase offices = null;
            GameObject accountant = null;
            foreach (string seed in new[] { "ABCD", "BCDE", "CDEF", "DEFG", "EFGH" })
            {
                offices = Level(game, "map04_offices", seed);
                accountant = offices.Enemies.Single(e => e.IsBoss).gameObject;
                if (!accountant.GetComponent<AccountantBoss>().IsAlert)
                {
                    break;
                }
            }
            Assert.Equal("AccountantBoss(Clone)", accountant.name);
            accountant.SetActive(true);
            Transform eye = GlobalGameInfo.Instance.VRCameraEye.transform;
            Vector3 at = accountant.transform.position + Turn(accountant, 6f) * accountant.transform.forward;
            eye.position = new Vector3(at.x, eye.parent.position.y + Enemies.EyeHeight, at.z);
            Assert.False(accountant.GetComponent<AccountantBoss>().IsAlert);
            Damageable shield = accountant.transform.Find("Shield/Plate").GetComponent<Damageable>();
            shield.TakeDamage(1);
            Assert.True(accountant.GetComponent<AccountantBoss>().IsAlert);
            PlayerHealth.Revive();
            for (int i = 0; i < 1500 && PlayerHealth.IsAtMaxHealth(); i++)
            {
                Engine.Frame();
            }
            Assert.False(PlayerHealth.IsAtMaxHealth(), "the accountant hurt the player");
            accountant.GetComponent<Damageable>().TakeDamage(100);
            Engine.Frames(5);
            Assert.True(shield.IsDead());
            Assert.Null(accountant.transform.Find("Cigar"));
            Assert.Equal(1, game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant));
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_ACCOUNTANT", out bool accounted) && accounted);

            // The roof's helicopter waits at its landing spot until the player walks into its start area.
            MapBase roof = LevelTests.Enter("map08_bossbattle");
            Helicopter heli = roof.GetComponentInChildren<Helicopter>();
            Vector3 landing = heli.transform.position;
            Engine.Frames(30);
            Assert.Equal(landing, heli.transform.position);
            PlayerHealth.Revive();
            eye.position = roof.transform.position + new Vector3(0, eye.parent.position.y + Enemies.EyeHeight, -6);
            bool bombed = false;
            bool shot = false;
            bool hurt = false;
            for (int i = 0; i < 3000 && !(bombed && shot && hurt); i++)
            {
                Engine.Frame();
                bombed |= GameObject.Find("HeliBomb(Clone)") != null;
                shot |= GameObject.Find("HeliBullet(Clone)") != null;
                hurt |= !PlayerHealth.IsAtMaxHealth();
                // Hurt once, the player takes no more (a death would put the hands away).
                game.GameSettings.IMMORTAN = hurt;
            }
            Assert.True(hurt, "the helicopter hurt the player");
            Assert.True(bombed && shot, "the helicopter bombed and shot");
            Assert.NotEqual(landing, heli.transform.position);

            // The player shoots it: each defeat sends it off to hide while guards come for the player; once they
            // are shot down it comes back, and the third defeat brings it down for good.
            Damageable heliHealth = heli.GetComponent<Damageable>();
            float bonus = 0f;
            for (int round = 1; round <= 3; round++)
            {
                int enemies = GlobalGameInfo.Instance.Map.Enemies.Count;
                bonus = game.ScoreBonus;
                Kit.Fire(heliHealth);
                Assert.True(heliHealth.IsDead(), "the helicopter was shot down");
                if (round == 3)
                {
                    break;
                }
                for (int i = 0; i < 3000 && GlobalGameInfo.Instance.Map.Enemies.Count < enemies + 3; i++)
                {
                    Engine.Frame();
                }
                Assert.Equal(enemies + 3, GlobalGameInfo.Instance.Map.Enemies.Count);
                foreach (Damageable guard in GlobalGameInfo.Instance.Map.Enemies.GetRange(enemies, 3))
                {
                    Assert.True(guard.GetComponent<EnemyController>().IsAlert);
                    Engine.Frame();
                    Kit.Fire(guard, 1f);
                }
                for (int i = 0; i < 600 && heliHealth.IsDead(); i++)
                {
                    Engine.Frame();
                }
                Assert.False(heliHealth.IsDead(), "the helicopter came back after its guards fell");
                Assert.Equal(0, game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Helicopter));
            }
            Engine.Frames(2);
            Assert.True(heli.IsTruelyDead);
            Assert.Equal(bonus + 50000f, game.ScoreBonus);
            Assert.Equal(1, game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Helicopter));
            Assert.True(game.GameSaveFile.ChallengeModeUnlocked);
            Assert.NotNull(GameObject.Find("ExitOpen"));
            // It comes down in the street and blows up; the roof's music fades out after it.
            AudioSource music = roof.GetComponent<AudioSource>();
            float volume = music.volume;
            for (int i = 0; i < 900 && heli != null; i++)
            {
                Engine.Frame();
            }
            Assert.NotNull(GameObject.Find("ExplodedHelicopter(Clone)"));
            Engine.Frames(60);
            Assert.True(music.volume < volume);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The player stands up and is put there as the wrist minimap's marker does (the head over the spot, the body under it).
    internal static void GoTo(GameController game, Vector3 spot)
    {
        game.MainCamera.transform.localPosition = new Vector3(0, Enemies.EyeHeight, 0);
        game.SetPlayerPosition(new Vector3(spot.x, 0, spot.z), spot + Vector3.forward);
        Engine.Frames(3);
    }

    static void HurtWithin(int frames, string what)
    {
        PlayerHealth.Revive();
        for (int i = 0; i < frames && PlayerHealth.IsAtMaxHealth(); i++)
        {
            Engine.Frame();
        }
        Assert.False(PlayerHealth.IsAtMaxHealth(), what + " hurt the player");
    }

    static T Find<T>() where T : Object
    {
        T[] found = Object.FindObjectsOfType<T>();
        Assert.NotEmpty(found);
        return found[0];
    }

    static int ClaymoreLasers()
    {
        return System.Array.FindAll(Object.FindObjectsOfType<LaserBeam>(), laser => laser.name == "ClaymoreLaser(Clone)").Length;
    }

    static bool HoldsEachHazard()
    {
        return Object.FindObjectsOfType<ClaymoreTrap>().Length > 0 && Object.FindObjectsOfType<PoisonDamageArea>().Length > 0
            && Object.FindObjectsOfType<LootCrateController>().Length > 0 && Object.FindObjectsOfType<LabTank>().Length > 0
            && Object.FindObjectsOfType<AnimatedDoorOpener>().Length > 0;
    }

    [Fact]
    public void HazardsHurtPropsBreakAndSensorsOpenTheWay()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            // The first seed whose level holds each kind of hazard (most doorways' claymores remove themselves).
            game.RandomSeedEnabled = true;
            MapBase map = null;
            for (int seed = 1; seed < 30 && !HoldsEachHazard(); seed++)
            {
                game.RandomSeed = seed;
                map = LevelTests.Enter("map01_sewers");
            }
            // The level's enemies are cleared first, so only its hazards hurt the player.
            LevelTests.KillAll(map);
            Engine.Frames(60);

            // Doors: their sensors block the path until the player comes; then the doors open it.
            System.Reflection.FieldInfo triggered = typeof(DoorSensor).GetField("Triggered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            DoorSensor sensor = System.Array.Find(Object.FindObjectsOfType<DoorSensor>(), door => !(bool)triggered.GetValue(door));
            SlidingDoor sliding = sensor.Doors[0];
            Pathfinding.GridGraph grid = (Pathfinding.GridGraph)game.PathFinder.graphs[0];
            Bounds doorway = new Bounds(sensor.transform.position, new Vector3(0.5f, 400, 0.5f));
            Assert.All(grid.GetNodesInArea(doorway), node => Assert.False(node.Walkable));
            Vector3 closed = sliding.transform.position;
            GoTo(game, sensor.transform.position);
            Engine.Frames(90);
            Assert.True((sliding.transform.position - closed).magnitude > 1.5f, "the sliding door slid open");
            Assert.Contains(grid.GetNodesInArea(doorway), node => node.Walkable);
            AnimatedDoorOpener doubleDoors = Find<AnimatedDoorOpener>();
            GoTo(game, doubleDoors.transform.position);
            Engine.Frames(60);
            Assert.Equal(Animator.StringToHash("Open"), doubleDoors.DoorAnimators[0].GetCurrentAnimatorStateInfo(0).shortNameHash);

            // A desk's monitor shot from before the desk breaks into debris.
            Breakable monitor = System.Array.Find(Object.FindObjectsOfType<Breakable>(), prop => prop.name == "Monitor(Clone)");
            GoTo(game, monitor.transform.parent.position + monitor.transform.parent.forward * 0.8f);
            Kit.Fire(monitor.GetComponent<Damageable>());
            Engine.Frames(2);
            Assert.True(monitor == null);
            Assert.NotNull(GameObject.Find("MonitorBroken(Clone)"));

            // The lab tank shot from straight before it cracks with each hit and the fourth smashes it: its slime guy gets out.
            LabTank tank = Find<LabTank>();
            GoTo(game, tank.transform.position + tank.transform.forward * 3f);
            Kit.Fire(tank.GlassDamageable);
            Engine.Frames(120);
            Assert.Null(tank.GetComponent<LabTank>());
            Assert.False(tank.FloatingGuy.activeSelf);
            GameObject slime = GameObject.Find("SlimeGuy(Clone)");
            Assert.NotNull(slime);
            // It is cleared, so only the hazards below hurt the player.
            slime.GetComponent<Damageable>().TakeDamage(100);

            // A claymore across a doorway: crossing its laser sets both halves off into the gap.
            ClaymoreTrap claymore = Find<ClaymoreTrap>();
            int lasers = ClaymoreLasers();
            Assert.True(lasers > 0);
            GoTo(game, claymore.transform.position);
            HurtWithin(60, "the claymore");
            Assert.Equal(lasers - 1, ClaymoreLasers());

            // Gas hurts who stands in it (once in 4 s at most: a window past that).
            GoTo(game, Find<PoisonDamageArea>().transform.position);
            HurtWithin(400, "the gas");

            // The loot crate opens while the player is at it.
            LootCrateController crate = Find<LootCrateController>();
            GoTo(game, crate.transform.position);
            Engine.Frames(10);
            Assert.Null(crate.ClipLeft.transform.parent);
            Assert.False(crate.ClipRightRB.isKinematic);
            Assert.Equal(110f, crate.LidHinge.limits.max);

            Assert.Empty(Engine.Exceptions);
        }
    }

    // The bonus enemies that a level's tile set holds: the gun camera fires at the player before it and
    // dies; the cleaner bot drives about, turns from what its scanner finds and bursts
    // when shot.
    [Fact]
    public void ALevelsGunCameraShootsThePlayerAndItsCleanerBotTurnsAndBursts()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            game.RandomSeedEnabled = true;
            MapBase map = null;
            for (int seed = 1; seed < 30 && (Object.FindObjectsOfType<GunCamera>().Length == 0 || Object.FindObjectsOfType<CleanerBot>().Length == 0); seed++)
            {
                game.RandomSeed = seed;
                map = LevelTests.Enter("map01_sewers");
                Engine.Frame();
            }
            LevelTests.KillAll(map);
            Engine.Frames(60);

            GunCamera camera = Find<GunCamera>();
            Assert.Contains(camera.GetComponent<Damageable>(), map.BonusEnemies);
            Vector3 before = camera.transform.position + camera.transform.forward * 3f;
            GoTo(game, new Vector3(before.x, 0, before.z));
            PlayerHealth.Revive();
            HurtWithin(400, "the gun camera");
            // The player shoots it (its bursts no longer hurt), and then the cleaner bot from over it.
            game.GameSettings.IMMORTAN = true;
            Kit.Fire(camera.GetComponent<Damageable>());
            Assert.Null(camera.GetComponent<GunCamera>());

            CleanerBot bot = Find<CleanerBot>();
            Vector3 heading = bot.transform.forward;
            for (int i = 0; i < 900 && Vector3.Angle(heading, bot.transform.forward) < 30f; i++)
            {
                Engine.Frame();
            }
            Assert.True(Vector3.Angle(heading, bot.transform.forward) >= 30f, "the cleaner bot turned");
            GoTo(game, bot.transform.position);
            Kit.Fire(bot.GetComponent<Damageable>());
            Engine.Frames(100);
            Assert.True(bot == null);
            Assert.NotNull(GameObject.Find("BrokenCleanerBot(Clone)"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
