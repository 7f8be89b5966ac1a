using UnityEngine;
using Xunit;

public class EnemyTests
{
    static GameController InArena(GameRun run)
    {
        GameController game = run.Boot();
        // The arena takes the place of the setup room that a first run loads, as a level change does.
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("StartArea");
        Enemies.Arena();
        Engine.Frames(2);
        return game;
    }

    static Damageable PlayerHealth { get { return GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent; } }

    // One kind at a time in front of the player with an ally behind it that cannot see the player.
    static void Fight(GameController game, GameObject prefab, SaveFile.EnemyIDCode id, bool alerts = true, bool chases = true, int frames = 600, float distance = 6f)
    {
        // The player is back in the middle, still (a blast may have pushed the body off).
        game.movecap.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Transform rig = game.MainCamera.transform.parent;
        rig.position = new Vector3(0, rig.position.y, 0);
        game.MainCamera.transform.localPosition = new Vector3(0, Enemies.EyeHeight, 0);
        game.movecap.GetComponent<VRPlayerCapsule>().Reset();
        // Low enough that a dropped burger is sure, whoever ends the enemy.
        PlayerHealth.Revive();
        PlayerHealth.ChangeHealth(2 - PlayerHealth.MaxHealth);
        float y = prefab.GetComponent<Rigidbody>().useGravity ? 0f : 1f;
        GameObject enemy = Enemies.Spawn(prefab, new Vector3(0, y, distance), Vector3.zero);
        GameObject ally = Enemies.Spawn(prefab, new Vector3(2, y, distance + 2), new Vector3(2, 0, 20));
        int health = PlayerHealth.GetCurrentHealth();
        Transform drops = GlobalGameInfo.Instance.Map.DropContainer.transform;
        int dropCount = drops.childCount;
        int kills = game.GameSaveFile.GetKills(id);
        int loopKills = game.LoopKills;
        float bonus = game.ScoreBonus;
        Vector3 start = enemy.transform.position;
        float moved = 0f;
        for (int i = 0; i < frames && PlayerHealth.GetCurrentHealth() == health; i++)
        {
            Engine.Frame();
            moved = Mathf.Max(moved, (enemy.transform.position - start).magnitude);
        }
        string kind = prefab.name;
        Assert.True(enemy.GetComponent<EnemyController>().IsAlert || !alerts, kind + " saw the player");
        Assert.True(PlayerHealth.GetCurrentHealth() < health, kind + " hurt the player");
        Assert.True(!chases || (enemy.GetComponent<MapNavigator>().IsPathValid && moved > 0.1f), kind + " came along its path");

        PlayerHealth.ChangeHealth(1 - PlayerHealth.GetCurrentHealth());
        if (!enemy.GetComponent<Damageable>().IsDead())
        {
            enemy.GetComponent<Damageable>().TakeDamage(100);
        }
        Engine.Frames(3);
        Transform limb = enemy == null ? null : enemy.transform.Find("Head");
        Assert.True(limb == null || !limb.GetComponent<Rigidbody>().isKinematic, kind + " went to ragdoll");
        Assert.True(ally == null || ally.GetComponent<EnemyController>().IsAlert, kind + " alerted its ally");
        Assert.Equal(kills + 1, game.GameSaveFile.GetKills(id));
        Assert.Equal(loopKills + 1, game.LoopKills);
        Assert.Equal(bonus + prefab.GetComponent<EnemyController>().BonusPointsOnDeath, game.ScoreBonus);
        Assert.True(drops.childCount > dropCount, kind + " dropped");
        foreach (Transform drop in drops)
        {
            UnityEngine.Object.Destroy(drop.gameObject);
        }
        UnityEngine.Object.Destroy(enemy);
        UnityEngine.Object.Destroy(ally);
        Engine.Frames(2);
    }

    [Fact]
    public void EachEnemyKindSeesAlertsAttacksHurtsAndDiesWithDropsAndStats()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = InArena(run);
            Fight(game, Enemies.SecurityRobot(), SaveFile.EnemyIDCode.BlueSecurity);
            // The soldiers stand and shoot while they see the player.
            Fight(game, Enemies.Soldier(), SaveFile.EnemyIDCode.BlueGuard, true, false);
            Fight(game, Enemies.PistolSoldier(), SaveFile.EnemyIDCode.PurpleGuard, true, false);
            Fight(game, Enemies.Drone(), SaveFile.EnemyIDCode.BlueDrone);
            Fight(game, Enemies.GreenDrone(), SaveFile.EnemyIDCode.GreenDrone);
            Fight(game, Enemies.Stalker(), SaveFile.EnemyIDCode.BlueStalker);
            Fight(game, Enemies.RailStalker(), SaveFile.EnemyIDCode.OrangeStalker);
            Fight(game, Enemies.SlimeGuy(), SaveFile.EnemyIDCode.KANi, false);
            Fight(game, Enemies.SewerRat(), SaveFile.EnemyIDCode.Rat);
            // The hazmat guy starts at the edge of its spray's reach.
            Fight(game, Enemies.HazmatGuy(), SaveFile.EnemyIDCode.Hazmat, true, false);
            Fight(game, Enemies.JetPacker(), SaveFile.EnemyIDCode.BoosterBruce);
            Fight(game, Enemies.SpiderTank(), SaveFile.EnemyIDCode.SpiderTank);
            // The lobby bot shoots from beyond 5.5 (its leap from 4.5 flies under the head).
            Fight(game, Enemies.LobbySecurityBot(), SaveFile.EnemyIDCode.KANi, true, true, 600, 8f);
            Fight(game, Enemies.Leader(), SaveFile.EnemyIDCode.GoldLeader);

            // The bonus enemies: the gun camera fires at the player and dies without a kill stat;
            // the cleaner bot backs off the wall its scanner finds, turns, and bursts when shot.
            PlayerHealth.Revive();
            GameObject camera = Enemies.Spawn(Enemies.GunCamera(), new Vector3(0, 2.5f, 5), Vector3.zero);
            for (int i = 0; i < 400 && PlayerHealth.GetCurrentHealth() == PlayerHealth.MaxHealth; i++)
            {
                Engine.Frame();
            }
            Assert.True(PlayerHealth.GetCurrentHealth() < PlayerHealth.MaxHealth, "the gun camera hurt the player");
            camera.GetComponent<Damageable>().TakeDamage(100);
            Engine.Frames(2);
            Assert.Null(camera.GetComponent<GunCamera>());
            Assert.Null(camera.GetComponent<RotateTowards>());

            GameObject wall = new GameObject("Wall");
            wall.layer = LayerMask.NameToLayer("MapPathSolid");
            wall.transform.parent = GlobalGameInfo.Instance.Map.transform;
            wall.transform.localPosition = new Vector3(-5, 1, 3);
            wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 2f, 4f);
            GameObject bot = Enemies.Spawn(Enemies.CleanerBot(), new Vector3(-3, 0.2f, 3), new Vector3(-5, 0.2f, 3));
            for (int i = 0; i < 600 && Vector3.Dot(bot.transform.forward, new Vector3(-1, 0, 0)) > 0.9f; i++)
            {
                Engine.Frame();
            }
            Assert.True(bot.transform.position.x > -4.6f && Vector3.Dot(bot.transform.forward, new Vector3(-1, 0, 0)) <= 0.9f, "the cleaner bot turned from the wall");
            bot.GetComponent<Damageable>().TakeDamage(1);
            Engine.Frames(100);
            Assert.True(bot == null);
            Assert.NotNull(GameObject.Find("BrokenCleanerBot(Clone)"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void BossesFightWithTheirShieldAndWaypointsAndTheirDeathsPayOff()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = InArena(run);

            // The accountant: its shield wakes it when hit and shocks it when broken; its death
            // breaks what is left, counts the kill and sends its achievement.
            GameObject accountant = Enemies.Spawn(Enemies.Accountant(), new Vector3(0, 0, 6), Vector3.zero);
            accountant.transform.forward = new Vector3(0, 0, 1);
            Engine.Frames(5);
            Damageable shield = accountant.transform.Find("Shield/Plate").GetComponent<Damageable>();
            shield.TakeDamage(1);
            Assert.True(accountant.GetComponent<AccountantBoss>().IsAlert);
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

            // The helicopter waits at its landing spot until the player walks into its start area.
            Helicopter heli = Enemies.Helicopter((MapStatic)GlobalGameInfo.Instance.Map);
            Vector3 landing = heli.transform.position;
            Engine.Frames(30);
            Assert.Equal(landing, heli.transform.position);
            PlayerHealth.Revive();
            game.MainCamera.transform.localPosition += new Vector3(0, 0, -6);
            bool bombed = false;
            bool shot = false;
            for (int i = 0; i < 3000 && !(bombed && shot && !PlayerHealth.IsAtMaxHealth()); i++)
            {
                Engine.Frame();
                bombed |= GameObject.Find("HeliBomb(Clone)") != null;
                shot |= GameObject.Find("HeliBullet(Clone)") != null;
            }
            Assert.False(PlayerHealth.IsAtMaxHealth(), "the helicopter hurt the player");
            Assert.True(bombed && shot, "the helicopter bombed and shot");
            Assert.NotEqual(landing, heli.transform.position);

            // Each defeat sends it off to hide while guards come for the player; once they are down
            // it comes back, and the third defeat brings it down for good.
            game.GameSettings.IMMORTAN = true;
            Damageable heliHealth = heli.GetComponent<Damageable>();
            float bonus = 0f;
            for (int round = 1; round <= 3; round++)
            {
                int enemies = GlobalGameInfo.Instance.Map.Enemies.Count;
                bonus = game.ScoreBonus;
                heliHealth.TakeDamage(100);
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
                    guard.TakeDamage(100);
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
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The player stands up and is put there as the wrist minimap's marker does (the head over the spot, the body under it).
    static void GoTo(GameController game, Vector3 spot)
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
            foreach (Damageable enemy in map.Enemies)
            {
                enemy.TakeDamage(1000);
            }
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

            // A claymore across a doorway: crossing its laser sets both halves off into the gap.
            ClaymoreTrap claymore = Find<ClaymoreTrap>();
            int lasers = ClaymoreLasers();
            Assert.True(lasers > 0);
            GoTo(game, claymore.transform.position);
            HurtWithin(60, "the claymore");
            Assert.Equal(lasers - 1, ClaymoreLasers());

            // Gas hurts who stands in it.
            GoTo(game, Find<PoisonDamageArea>().transform.position);
            HurtWithin(300, "the gas");

            // A desk's monitor shot breaks into debris; the loot crate opens while the player is at it.
            Breakable monitor = System.Array.Find(Object.FindObjectsOfType<Breakable>(), prop => prop.name == "Monitor(Clone)");
            monitor.GetComponent<Damageable>().TakeDamage(1);
            Engine.Frames(2);
            Assert.True(monitor == null);
            Assert.NotNull(GameObject.Find("MonitorBroken(Clone)"));
            LootCrateController crate = Find<LootCrateController>();
            GoTo(game, crate.transform.position);
            Engine.Frames(10);
            Assert.Null(crate.ClipLeft.transform.parent);
            Assert.False(crate.ClipRightRB.isKinematic);
            Assert.Equal(110f, crate.LidHinge.limits.max);

            // The lab tank cracks with each hit and the fourth smashes it: its slime guy gets out.
            LabTank tank = Find<LabTank>();
            for (int i = 0; i < 4; i++)
            {
                tank.GlassDamageable.TakeDamage(1);
            }
            Engine.Frames(120);
            Assert.Null(tank.GetComponent<LabTank>());
            Assert.False(tank.FloatingGuy.activeSelf);
            Assert.NotNull(GameObject.Find("SlimeGuy(Clone)"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
