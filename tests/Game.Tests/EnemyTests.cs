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
    static void Fight(GameController game, GameObject prefab, SaveFile.EnemyIDCode id, bool alerts = true, int frames = 600)
    {
        // Low enough that a dropped burger is sure, whoever ends the enemy.
        PlayerHealth.Revive();
        PlayerHealth.ChangeHealth(2 - PlayerHealth.MaxHealth);
        float y = prefab.GetComponent<Rigidbody>().useGravity ? 0f : 1f;
        GameObject enemy = Enemies.Spawn(prefab, new Vector3(0, y, 6), Vector3.zero);
        GameObject ally = Enemies.Spawn(prefab, new Vector3(2, y, 8), new Vector3(2, 0, 20));
        int health = PlayerHealth.GetCurrentHealth();
        Transform drops = GlobalGameInfo.Instance.Map.DropContainer.transform;
        int dropCount = drops.childCount;
        int kills = game.GameSaveFile.GetKills(id);
        int loopKills = game.LoopKills;
        float bonus = game.ScoreBonus;
        for (int i = 0; i < frames && PlayerHealth.GetCurrentHealth() == health; i++)
        {
            Engine.Frame();
        }
        string kind = prefab.name;
        Assert.True(enemy.GetComponent<EnemyController>().IsAlert || !alerts, kind + " saw the player");
        Assert.True(PlayerHealth.GetCurrentHealth() < health, kind + " hurt the player");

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
            Fight(game, Enemies.Soldier(), SaveFile.EnemyIDCode.BlueGuard);
            Fight(game, Enemies.PistolSoldier(), SaveFile.EnemyIDCode.PurpleGuard);
            Fight(game, Enemies.Drone(), SaveFile.EnemyIDCode.BlueDrone);
            Fight(game, Enemies.GreenDrone(), SaveFile.EnemyIDCode.GreenDrone);
            Fight(game, Enemies.Stalker(), SaveFile.EnemyIDCode.BlueStalker);
            Fight(game, Enemies.RailStalker(), SaveFile.EnemyIDCode.OrangeStalker);
            Fight(game, Enemies.SlimeGuy(), SaveFile.EnemyIDCode.KANi, false);
            Fight(game, Enemies.SewerRat(), SaveFile.EnemyIDCode.Rat);
            Fight(game, Enemies.HazmatGuy(), SaveFile.EnemyIDCode.Hazmat);
            Fight(game, Enemies.JetPacker(), SaveFile.EnemyIDCode.BoosterBruce);
            Fight(game, Enemies.SpiderTank(), SaveFile.EnemyIDCode.SpiderTank);
            Fight(game, Enemies.LobbySecurityBot(), SaveFile.EnemyIDCode.KANi);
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

    // The player walks there in the play space; the body follows the head.
    static void WalkTo(GameController game, float x, float z)
    {
        game.MainCamera.transform.localPosition = new Vector3(x, 0, z);
        Engine.Frames(3);
    }

    static void HurtWithin(int frames, string what)
    {
        for (int i = 0; i < frames && PlayerHealth.IsAtMaxHealth(); i++)
        {
            Engine.Frame();
        }
        Assert.False(PlayerHealth.IsAtMaxHealth(), what + " hurt the player");
    }

    // Most maps leave a claymore out (its Start removes it seven times in ten); this places one
    // until one stays.
    static ClaymoreTrap Claymore(GameObject map, Vector3 position)
    {
        for (int i = 0; i < 100; i++)
        {
            ClaymoreTrap trap = Enemies.Claymore(map, position);
            Engine.Frame();
            if (trap != null)
            {
                return trap;
            }
        }
        return null;
    }

    [Fact]
    public void HazardsHurtPropsBreakAndSensorsOpenTheWay()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = InArena(run);
            GameObject map = GlobalGameInfo.Instance.Map.gameObject;

            // A lever: grabbed and pulled up it engages, pushed back down it disengages.
            Lever lever = Enemies.Lever(map, new Vector3(2, 1, 2), "ON", "OFF");
            Engine.Frames(2);
            Transform hand = game.RightController.transform;
            hand.position = lever.LeverTransform.position;
            Engine.Frames(2);
            Valve.VR.SteamVR_Actions.default_Grab.SetState(Valve.VR.SteamVR_Input_Sources.RightHand, true);
            Engine.Frames(2);
            Assert.True(lever.TargetObject.IsGrabbed);
            for (int angle = 0; angle <= 80; angle += 5)
            {
                hand.position = lever.transform.position + Quaternion.Euler(-angle, 0, 0) * new Vector3(0, 0, 0.3f);
                Engine.Frames(2);
            }
            Assert.Equal("ON", lever.ScreenText.DisplayText);
            Assert.Contains(lever.OnSound, lever.GetComponent<AudioSource>().OneShots);
            for (int angle = 80; angle >= 0; angle -= 5)
            {
                hand.position = lever.transform.position + Quaternion.Euler(-angle, 0, 0) * new Vector3(0, 0, 0.3f);
                Engine.Frames(2);
            }
            Assert.Equal("OFF", lever.ScreenText.DisplayText);
            Assert.Contains(lever.OffSound, lever.GetComponent<AudioSource>().OneShots);
            Valve.VR.SteamVR_Actions.default_Grab.SetState(Valve.VR.SteamVR_Input_Sources.RightHand, false);
            Engine.Frames(2);

            // Claymores: crossing the laser sets both halves off into the gap; a half shot to
            // pieces sets off the other.
            ClaymoreTrap crossed = Claymore(map, new Vector3(0, 0, -5));
            Assert.NotNull(GameObject.Find("ClaymoreLaser(Clone)"));
            PlayerHealth.Revive();
            WalkTo(game, 0, -5);
            HurtWithin(60, "the claymore");
            Assert.Null(GameObject.Find("ClaymoreLaser(Clone)"));
            WalkTo(game, 0, 0);
            ClaymoreTrap shot = Claymore(map, new Vector3(6, 0, -5));
            shot.TrapDamageable1.TakeDamage(1);
            Engine.Frame();
            Assert.True(shot.BaseModelBroken1.activeSelf && !shot.BaseModelOK1.activeSelf);
            Assert.NotNull(GameObject.Find("ClaymoreBullet(Clone)"));
            Engine.Frames(30);

            // Gas hurts who stands in it; a slime spray hurts who it reaches.
            Enemies.PoisonArea(map, new Vector3(-6, 1, 0), new Vector3(2, 2, 2));
            PlayerHealth.Revive();
            WalkTo(game, -6, 0);
            HurtWithin(30, "the poison area");
            WalkTo(game, 0, 0);
            ParticleSystem slime = Enemies.Spray(map, "Slime", new Vector3(0, 1, 3), 5f);
            slime.transform.forward = new Vector3(0, 0, -1);
            PlayerHealth.Revive();
            slime.Play();
            HurtWithin(30, "the slime");
            slime.Stop();

            // Props break when their Damageable dies or when they land hard.
            Breakable shotProp = Enemies.Breakable(map, "Vase", new Vector3(3, 0.15f, 3), 100f);
            Engine.Frame();
            shotProp.GetComponent<Damageable>().TakeDamage(1);
            Engine.Frames(2);
            Assert.True(shotProp == null);
            Assert.NotNull(GameObject.Find("VaseBroken(Clone)"));
            Breakable dropped = Enemies.Breakable(map, "Monitor", new Vector3(-3, 3f, 3), 2f);
            for (int i = 0; i < 200 && dropped != null; i++)
            {
                Engine.Frame();
            }
            Assert.True(dropped == null);
            Assert.NotNull(GameObject.Find("MonitorBroken(Clone)"));

            // The loot crate opens while the player is at it: the clips fly off, the lid is free.
            LootCrateController crate = Enemies.LootCrate(map, new Vector3(3, 0, -2));
            Engine.Frame();
            WalkTo(game, 3, -2);
            Engine.Frames(10);
            Assert.Null(crate.ClipLeft.transform.parent);
            Assert.False(crate.ClipRightRB.isKinematic);
            Assert.Equal(110f, crate.LidHinge.limits.max);
            WalkTo(game, 0, 0);

            // Doors: the sensors block the path until the player comes; then they open it.
            DoorSensor slidingSensor = Enemies.SlidingDoor(map, new Vector3(0, 0, 8));
            SlidingDoor sliding = slidingSensor.Doors[0];
            AnimatedDoorOpener doubleDoors = Enemies.AnimatedDoors(map, new Vector3(-6, 0, 8));
            HQDoor hqDoor = Enemies.HQDoor(map, new Vector3(6, 0, 8));
            Engine.Frames(60);
            Pathfinding.GridGraph grid = (Pathfinding.GridGraph)game.PathFinder.graphs[0];
            Bounds doorway = new Bounds(new Vector3(0, 0, 8), new Vector3(1, 400, 1));
            Assert.All(grid.GetNodesInArea(doorway), node => Assert.False(node.Walkable));
            Vector3 closed = sliding.transform.position;
            WalkTo(game, 0, 8);
            Engine.Frames(90);
            Assert.True(sliding.transform.position.x > closed.x + 1.5f, "the sliding door slid open");
            Assert.Contains(grid.GetNodesInArea(doorway), node => node.Walkable);
            WalkTo(game, -6, 8);
            Engine.Frames(60);
            Assert.Equal(Animator.StringToHash("Open"), doubleDoors.DoorAnimators[0].GetCurrentAnimatorStateInfo(0).shortNameHash);
            WalkTo(game, 6, 8);
            Engine.Frames(60);
            Assert.Equal(Animator.StringToHash("Open"), hqDoor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.Contains(hqDoor.OpenClip, hqDoor.DoorAudioSource.OneShots);
            WalkTo(game, 0, 0);
            Engine.Frames(120);
            Assert.Equal(Animator.StringToHash("Closed"), hqDoor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);

            // The lab tank cracks with each hit and the fourth smashes it: its slime guy gets out.
            LabTank tank = Enemies.LabTank(map, new Vector3(-4, 0, -8));
            Engine.Frame();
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
