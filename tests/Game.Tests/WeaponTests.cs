using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valve.VR;
using Xunit;

// The player's hands on the host's rig, driven through the VR stand-in's device input.
class Hands
{
    public const SteamVR_Input_Sources Right = SteamVR_Input_Sources.RightHand;
    public const SteamVR_Input_Sources Left = SteamVR_Input_Sources.LeftHand;
    readonly HashSet<BulletController> seen = new HashSet<BulletController>();

    // The hands are held out in front of the body, clear of the player's own collider, in a range whose floor
    // and end walls stop what flies.
    public Hands()
    {
        RightHand.transform.position = new Vector3(0.2f, 1.2f, 1f);
        LeftHand.transform.position = new Vector3(-0.5f, 1.2f, 1f);
        Block("RangeFloor", "Default", new Vector3(0f, -0.1f, 0f), new Vector3(60f, 0.2f, 60f));
        Block("RangeBackstop", "MapPathSolid", new Vector3(0f, 5f, 25f), new Vector3(60f, 10f, 0.2f));
        Block("RangeRearWall", "MapPathSolid", new Vector3(0f, 5f, -25f), new Vector3(60f, 10f, 0.2f));
    }

    // Boots past the first-run setup room into headquarters left bare: the room's shootable icons and headquarters'
    // contents (trigger volumes in the line of fire, a map that readies the wrist's elevator button, a Menu-layer
    // object the resting hands point at) are not the range's.
    public static Hands InRange(GameRun run)
    {
        run.Boot();
        run.Game.GameSettings.SetupComplete = true;
        Engine.Quit();
        BaseScene.Build();
        Engine.RegisterScene("map00_headquaters", () => new GameObject("Headquarters"));
        Engine.Frames(3);
        Assert.NotNull(GameObject.Find("Headquarters"));
        return new Hands();
    }

    public static void Block(string name, string layer, Vector3 at, Vector3 size)
    {
        GameObject block = new GameObject(name);
        block.layer = LayerMask.NameToLayer(layer);
        block.transform.position = at;
        block.AddComponent<BoxCollider>().size = size;
    }

    public GameObject RightHand { get { return BaseScene.Controller.RightController; } }
    public GameObject LeftHand { get { return BaseScene.Controller.LeftController; } }

    // One press of a button: down for a frame, then up for a frame.
    public static void Press(SteamVR_Action_Boolean action, SteamVR_Input_Sources hand)
    {
        action.SetState(hand, true);
        Engine.Frame();
        action.SetState(hand, false);
        Engine.Frame();
    }

    // Puts a copy of the gun's prefab in the right hand and grabs it.
    public GunController Hold(string name)
    {
        GunController controller = Kit.Weapon<GunController>(name, RightHand.transform.position);
        Press(SteamVR_Actions.default_Grab, Right);
        Engine.Frames(30);
        return controller;
    }

    // The bullets that came out since the last call.
    public List<BulletController> Shots()
    {
        return Object.FindObjectsOfType<BulletController>().Where(b => seen.Add(b)).ToList();
    }

    public static Vector3 Muzzle;
    public static int PulsesInPull;

    public List<BulletController> Pull(int frames = 1)
    {
        Shots();
        Muzzle = RightHand.GetComponentInChildren<Grabber>().GrabbedObject.GetComponent<GunController>().BulletSpawnPoint.position;
        int pulses = Pulses;
        SteamVR_Actions.default_Fire.SetState(Right, true);
        List<BulletController> shots = new List<BulletController>();
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            shots.AddRange(Shots());
        }
        SteamVR_Actions.default_Fire.SetState(Right, false);
        PulsesInPull = Pulses - pulses;
        Engine.Frame();
        return shots;
    }

    // Lets go of the gun in the right hand (a double tap where the settings ask for one) and puts it away.
    public void Drop()
    {
        GameObject gun = RightHand.GetComponentInChildren<Grabber>().GrabbedObject;
        Press(SteamVR_Actions.default_ReleaseWeapon, Right);
        Press(SteamVR_Actions.default_ReleaseWeapon, Right);
        Assert.True(RightHand.GetComponentInChildren<Grabber>().GrabbedObject == null, string.Join("\n", Engine.Exceptions));
        Object.Destroy(gun);
        Engine.Frame();
    }

    public void Action()
    {
        Press(SteamVR_Actions.default_WeaponAction, Right);
    }

    // Takes ammo from the inventory into the left hand and brings it to the gun's snap point.
    public bool Reload(GunController gun, Transform at = null)
    {
        at = at ?? gun.MagazineSnapLocation;
        Grabber grabber = LeftHand.GetComponentInChildren<Grabber>();
        SteamVR_Actions.default_SpawnAmmo.SetState(Left, true);
        Engine.Frames(2);
        bool loaded = false;
        for (int i = 0; i < 20 && !loaded && grabber.HasAmmoInHand; i++)
        {
            LeftHand.transform.position = at.position;
            LeftHand.transform.rotation = at.rotation;
            Engine.Frame();
            loaded = !grabber.HasAmmoInHand;
        }
        SteamVR_Actions.default_SpawnAmmo.SetState(Left, false);
        LeftHand.transform.position = new Vector3(-0.5f, 1.2f, 1f);
        Engine.Frames(2);
        return loaded;
    }

    public int Pulses
    {
        get { return SteamVR_Actions.default_Haptic.Pulses(Right).Count; }
    }
}

public class WeaponTests
{
    static string V(Vector3 v) { return "(" + v.x + "," + v.y + "," + v.z + ")"; }

    // Each bullet flies from the muzzle (where it was before the recoil) at the gun's speed, within its spread,
    // and the hand feels each shot.
    static void AssertFired(GunController gun, List<BulletController> shots, int count, bool oneFrame = true)
    {
        Assert.Equal(count, shots.Count);
        Assert.True(Hands.PulsesInPull > 0);
        foreach (BulletController shot in shots)
        {
            Vector3 velocity = shot.GetComponent<Rigidbody>().velocity;
            Assert.Equal(gun.BulletSpeed, velocity.magnitude, 2);
            if (!oneFrame)
            {
                continue;
            }
            Assert.True(Vector3.Angle(velocity, gun.BulletSpawnPoint.forward) < 20f + gun.RockBack);
            Vector3 fromMuzzle = shot.transform.position - Hands.Muzzle;
            Assert.True(Vector3.Cross(fromMuzzle, velocity.normalized).magnitude < 0.05f, V(fromMuzzle) + V(velocity));
        }
    }

    [Fact]
    public void MagazineAndCellGunsFireEmptyAndReload()
    {
        using (GameRun run = new GameRun())
        {
            Hands hands = Hands.InRange(run);
            InventoryManager inventory = run.Game.player.Inventory;

            // Plasma pistol: heat from the player's battery, the slide opens when it overheats and closes when cool.
            GunController plasma = hands.Hold("PlasmaPistolWeaponDrop");
            int pulses = hands.Pulses;
            AssertFired(plasma, hands.Pull(), 1);
            Assert.Equal(pulses + 1, hands.Pulses);
            WeaponBattery battery = run.Game.player.Battery;
            Assert.True(battery.Heat > 0f);
            for (int i = 0; i < 10 && !battery.IsOverHeated; i++)
            {
                AssertFired(plasma, hands.Pull(), 1);
            }
            Assert.True(battery.IsOverHeated);
            Assert.Empty(hands.Pull());
            Engine.Frames(300);
            Assert.False(battery.IsOverHeated);
            AssertFired(plasma, hands.Pull(), 1);
            hands.Drop();

            // Blast pistol: three spreads of pellets, then it vents open and closes full again; the action button
            // vents it early.
            GunController blast = hands.Hold("BlastPistolWeaponDrop");
            Transform smoke = ((BlastPistol)blast).Smoke.transform;
            Assert.InRange(smoke.GetComponent<ParticleSystem>().startLifetime, 0.8f, 1.1f);
            Assert.True((smoke.position - blast.transform.position - new Vector3(0f, 0.05f, 0f)).magnitude < 0.001f); // lifted straight up
            for (int i = 0; i < 3; i++)
            {
                AssertFired(blast, hands.Pull(), 6);
            }
            Assert.Empty(hands.Pull());
            Engine.Frames(180);
            AssertFired(blast, hands.Pull(), 6);
            hands.Action();
            Assert.Empty(hands.Pull());
            Engine.Frames(180);
            for (int i = 0; i < 3; i++)
            {
                AssertFired(blast, hands.Pull(), 6);
            }
            hands.Drop();

            // Laser pistol: three charges that come back with time.
            GunController laser = hands.Hold("LaserPistolWeaponDrop");
            for (int i = 0; i < 3; i++)
            {
                AssertFired(laser, hands.Pull(), 1);
            }
            Assert.Empty(hands.Pull());
            Engine.Frames(500);
            AssertFired(laser, hands.Pull(), 1);
            hands.Drop();

            // Minigun: held as the heavy gun it is (eased to the Grabber's fixed tilt), it fires ahead while the trigger
            // is held, spitting pooled cases, and hits what is in front of the hand.
            GunController minigun = hands.Hold("Minigun");
            Engine.Frames(90);
            Damageable target = Target(new Vector3(0.2f, 1.2f, 6f), 100);
            List<BulletController> burst = hands.Pull(90);
            Assert.InRange(burst.Count, 25, 40);
            AssertFired(minigun, burst, burst.Count, false);
            Engine.Frames(30);
            Assert.True(100 - target.GetCurrentHealth() >= burst.Count, target.GetCurrentHealth() + " " + V(minigun.BulletSpawnPoint.forward));
            Object.Destroy(target.gameObject);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "MinigunEmptyCase(Clone)");
            // Each shot's pooled muzzle flash is put away after a moment.
            hands.Pull();
            Assert.Contains(Object.FindObjectsOfType<DeactivateSelf>(), f => f.name == "MinigunMuzzleFlash(Clone)");
            Engine.Frames(10);
            Assert.DoesNotContain(Object.FindObjectsOfType<DeactivateSelf>(), f => f.name == "MinigunMuzzleFlash(Clone)");
            hands.Drop();

            // SMG: 28 shots from 14 cells; a clip from the red ammo goes in, the action button breaks its frame off.
            GunController smg = hands.Hold("SMGWeaponDrop");
            Assert.Equal(28, hands.Pull(200).Count);
            Assert.Empty(hands.Pull(20));
            int red = inventory.GetNumAmmo(AmmoType.Red);
            Assert.True(hands.Reload(smg));
            Assert.Equal(red - 1, inventory.GetNumAmmo(AmmoType.Red));
            Assert.Empty(hands.Pull());
            hands.Action();
            Assert.Null(smg.CurrentMagazine);
            AssertFired(smg, hands.Pull(), 1);
            hands.Drop();

            // Assault rifle: 30 rounds; drop the magazine, load one, close the bolt, fire.
            GunController rifle = hands.Hold("AssaultRifleWeaponDrop");
            Assert.Equal(30, hands.Pull(300).Count);
            Assert.Empty(hands.Pull());
            hands.Action();
            Assert.Null(rifle.CurrentMagazine);
            Assert.True(hands.Reload(rifle));
            Assert.Empty(hands.Pull());
            hands.Action();
            AssertFired(rifle, hands.Pull(), 1);
            hands.Drop();

            // Bouncer: five spreads; unload the spent clip, load an orange one, close it, fire.
            GunController bouncer = hands.Hold("BouncerWeaponDrop");
            for (int i = 0; i < 5; i++)
            {
                AssertFired(bouncer, hands.Pull(), 5);
            }
            Assert.Empty(hands.Pull());
            hands.Action();
            int orange = inventory.GetNumAmmo(AmmoType.Orange);
            Assert.True(hands.Reload(bouncer));
            Assert.Equal(orange - 1, inventory.GetNumAmmo(AmmoType.Orange));
            hands.Action();
            AssertFired(bouncer, hands.Pull(), 5);
            hands.Drop();

            // Dart gun: eight darts; a new strip loads, its safeties ping off on the action button.
            GunController dartGun = hands.Hold("DartWeaponDrop");
            Assert.Equal(8, hands.Pull(120).Count);
            Assert.Empty(hands.Pull());
            Assert.True(hands.Reload(dartGun));
            Assert.Equal(8, dartGun.GetCurrentlyLoadedAmmoCount());
            Assert.Empty(hands.Pull());
            hands.Action();
            AssertFired(dartGun, hands.Pull(), 1);

            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void BreakActionAndSpecialGunsFireOpenLoadAndClose()
    {
        using (GameRun run = new GameRun())
        {
            Hands hands = Hands.InRange(run);
            InventoryManager inventory = run.Game.player.Inventory;
            inventory.SetMaxAmmo();

            // Double shotgun: a spread from each barrel; open spits the shells, a red shell into each barrel, close.
            NewDoubleShotgun shotgun = (NewDoubleShotgun)hands.Hold("NewShotgunWeaponDrop");
            AssertFired(shotgun, hands.Pull(), 8);
            AssertFired(shotgun, hands.Pull(), 8);
            Assert.Empty(hands.Pull());
            hands.Action();
            Engine.Frames(60);
            Assert.Equal(GunController.BarrelState.Empty, shotgun.LeftBarrelState);
            int red = inventory.GetNumAmmo(AmmoType.Red);
            Assert.True(hands.Reload(shotgun, shotgun.LeftShellLoadLocation));
            Assert.True(hands.Reload(shotgun, shotgun.RightShellLoadLocation));
            Assert.Equal(red - 2, inventory.GetNumAmmo(AmmoType.Red));
            hands.Action();
            Engine.Frames(60);
            AssertFired(shotgun, hands.Pull(), 8);
            hands.Drop();

            // The older shotgun, the same steps with its own shells.
            ShotgunController oldShotgun = (ShotgunController)hands.Hold("ShotgunWeaponDrop");
            AssertFired(oldShotgun, hands.Pull(), 8);
            AssertFired(oldShotgun, hands.Pull(), 8);
            hands.Action();
            Engine.Frames(60);
            Assert.True(hands.Reload(oldShotgun, oldShotgun.LeftShellLoadLocation));
            Assert.True(hands.Reload(oldShotgun, oldShotgun.RightShellLoadLocation));
            hands.Action();
            Engine.Frames(60);
            AssertFired(oldShotgun, hands.Pull(), 8);
            hands.Drop();

            // Revolver: six rounds; the cylinder swings out dropping the cases, a speed loader fills it, it swings back.
            GunController revolver = hands.Hold("RevolverWeaponDrop");
            for (int i = 0; i < 6; i++)
            {
                AssertFired(revolver, hands.Pull(), 1);
            }
            Assert.Empty(hands.Pull());
            hands.Action();
            Engine.Frames(60);
            Assert.True(hands.Reload(revolver));
            Assert.Equal(6, revolver.GetCurrentlyLoadedAmmoCount());
            hands.Action();
            Engine.Frames(60);
            AssertFired(revolver, hands.Pull(), 1);
            hands.Drop();

            // Railgun: the bolt cycles after each of four shots; a purple clip goes on top and is stripped in.
            GunController railgun = hands.Hold("RailgunWeaponDrop");
            for (int i = 0; i < 4; i++)
            {
                AssertFired(railgun, hands.Pull(), 1);
                Engine.Frames(45);
            }
            Assert.Empty(hands.Pull());
            int purple = inventory.GetNumAmmo(AmmoType.Purple);
            Assert.True(hands.Reload(railgun));
            Assert.Equal(purple - 1, inventory.GetNumAmmo(AmmoType.Purple));
            hands.Action();
            Engine.Frames(60);
            AssertFired(railgun, hands.Pull(), 1);
            hands.Drop();

            // Laser rifle: the beam charges while the trigger is held and drains the cell; open drops the cell, a new one, close.
            GunController laserRifle = hands.Hold("LaserRifleWeaponDrop");
            Assert.Empty(hands.Pull(60));
            Assert.InRange(hands.Pull(450).Count, 50, 51);
            Assert.True(laserRifle.IsEmpty);
            hands.Action();
            Engine.Frames(60);
            Assert.Null(laserRifle.CurrentMagazine);
            Assert.True(hands.Reload(laserRifle));
            hands.Action();
            Engine.Frames(60);
            Assert.NotEmpty(hands.Pull(200));
            hands.Drop();

            // Rocket launcher: one rocket; a green rocket slides in (FinishLoading).
            GunController rocketLauncher = hands.Hold("RocketLauncherWeaponDrop");
            AssertFired(rocketLauncher, hands.Pull(), 1);
            Assert.Empty(hands.Pull());
            Assert.True(hands.Reload(rocketLauncher));
            Engine.Frames(60);
            AssertFired(rocketLauncher, hands.Pull(), 1);
            hands.Drop();

            // Grenade launcher: one grenade; break it open (the spent shell drops), load, close.
            GunController grenadeLauncher = hands.Hold("GrenadeLauncherWeaponDrop");
            AssertFired(grenadeLauncher, hands.Pull(), 1);
            Assert.Empty(hands.Pull());
            hands.Action();
            Engine.Frames(60);
            Assert.Null(grenadeLauncher.CurrentMagazine);
            Assert.True(hands.Reload(grenadeLauncher));
            hands.Action();
            Engine.Frames(60);
            AssertFired(grenadeLauncher, hands.Pull(), 1);
            hands.Drop();

            // Sticky launcher: three stickies; opening detonates them and drops the cartridge; load, close.
            GunController stickyLauncher = hands.Hold("StickyLauncherWeaponDrop");
            for (int i = 0; i < 3; i++)
            {
                AssertFired(stickyLauncher, hands.Pull(), 1);
            }
            Assert.Empty(hands.Pull());
            Engine.Frames(60);
            hands.Action();
            Engine.Frames(60);
            Assert.Equal(3, Object.FindObjectsOfType<Explosion>().Count(e => e.name == "StickyExplosion(Clone)"));
            Assert.True(hands.Reload(stickyLauncher));
            hands.Action();
            Engine.Frames(60);
            AssertFired(stickyLauncher, hands.Pull(), 1);
            hands.Drop();

            // Sonic pulse generator: nine pulses; the spent battery comes out on the action button, a new one goes in.
            GunController spg = hands.Hold("SPGWeaponDrop");
            for (int i = 0; i < 9; i++)
            {
                hands.Pull();
            }
            Assert.Equal(9, Object.FindObjectsOfType<ConePulse>().Length);
            hands.Pull();
            Assert.Equal(9, Object.FindObjectsOfType<ConePulse>().Length);
            hands.Action();
            Assert.True(hands.Reload(spg));
            hands.Pull();
            Assert.Equal(10, Object.FindObjectsOfType<ConePulse>().Length);
            hands.Drop();

            // ExtraArms: once a gun is spent, the extra hand reloads it by itself from the inventory (the sticky
            // launcher's cylinder still opens on the action button).
            run.Game.GameSettings.ActiveMutator = Mutator.ExtraArms;
            foreach (string name in new[] { "RocketLauncherWeaponDrop", "AssaultRifleWeaponDrop", "BouncerWeaponDrop", "DartWeaponDrop",
                "SMGWeaponDrop", "NewShotgunWeaponDrop", "RevolverWeaponDrop", "RailgunWeaponDrop", "LaserRifleWeaponDrop",
                "GrenadeLauncherWeaponDrop", "StickyLauncherWeaponDrop", "SPGWeaponDrop" })
            {
                inventory.SetMaxAmmo();
                GunController gun = hands.Hold(name);
                AmmoType type = gun.GetAmmoType();
                int stock = inventory.GetNumAmmo(type);
                int frames = name.StartsWith("LaserRifle") ? 400 : 20;
                for (int i = 0; i < 40 && inventory.GetNumAmmo(type) == stock; i++)
                {
                    hands.Pull(frames);
                    if (gun.GetCurrentlyLoadedAmmoCount() == 0)
                    {
                        if (name.StartsWith("Sticky"))
                        {
                            hands.Action();
                        }
                        Engine.Frames(300);
                    }
                }
                Assert.True(inventory.GetNumAmmo(type) < stock, name);
                Engine.Frames(120);
                Assert.True(gun.GetCurrentlyLoadedAmmoCount() > 0, name);
                Assert.True(hands.Pull(frames).Count > 0 || name.StartsWith("SPG"), name);
                hands.Drop();
            }

            Assert.Empty(Engine.Exceptions);
        }
    }

    // Takes the bow's string with the left hand, draws it back by the distance given and lets go.
    static List<BulletController> Draw(Hands hands, CompoundBow bow, float distance, out int guides)
    {
        Engine.Frames(40);
        Transform grip = bow.ArrowGrabLocation.transform;
        Vector3 forward = bow.BulletSpawnPoint.forward;
        hands.LeftHand.transform.position = grip.position;
        SteamVR_Actions.default_Grab.SetState(Hands.Left, true);
        Engine.Frames(2);
        Assert.Equal(grip.gameObject, hands.LeftHand.GetComponentInChildren<Grabber>().GrabbedObjectActual);
        hands.LeftHand.transform.position -= forward * distance;
        Engine.Frames(5);
        guides = GameObject.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("ArrowGuideMarker"));
        hands.Shots();
        SteamVR_Actions.default_Grab.SetState(Hands.Left, false);
        Engine.Frame();
        return hands.Shots();
    }

    [Fact]
    public void BowDrawnPastHalfLaunchesArrowsThatHurtByTheDrawAndIsLetGoAndTakenAgain()
    {
        using (GameRun run = new GameRun())
        {
            Hands hands = Hands.InRange(run);
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);
            run.Game.GameSettings.ArrowGuideSettings = Settings.ArrowGuideMode.AlwaysOn;
            CompoundBow bow = (CompoundBow)hands.Hold("CompoundBowWeaponDrop");
            int guides;

            // Under half draw the string goes back without an arrow or a guide.
            Assert.Empty(Draw(hands, bow, 0.2f, out guides));
            Assert.Equal(0, guides);

            // The action button of the hand on the string switches to the explosive arrow (and back), which takes
            // green ammo; full draw shows the aim guide and the hand on the string feels the draw.
            System.Action switchArrows = () =>
            {
                hands.LeftHand.transform.position = bow.ArrowGrabLocation.transform.position;
                SteamVR_Actions.default_Grab.SetState(Hands.Left, true);
                Engine.Frames(2);
                Hands.Press(SteamVR_Actions.default_WeaponAction, Hands.Left);
                SteamVR_Actions.default_Grab.SetState(Hands.Left, false);
                Engine.Frames(40);
            };
            InventoryManager inventory = run.Game.player.Inventory;
            int green = inventory.GetNumAmmo(AmmoType.Green);
            switchArrows();
            int pulses = SteamVR_Actions.default_Haptic.Pulses(Hands.Left).Count;
            BulletController arrow = Assert.Single(Draw(hands, bow, 0.7f, out guides));
            Assert.StartsWith("ExplosiveArrow", arrow.name);
            Assert.Equal(green - 1, inventory.GetNumAmmo(AmmoType.Green));
            Assert.Equal(49, guides);
            Assert.True(SteamVR_Actions.default_Haptic.Pulses(Hands.Left).Count > pulses);
            switchArrows();

            // A security robot (4 health) ahead, its back turned; with the guide set off, none is drawn. Three
            // quarters of the draw gives 0.75 of the speed and 0.5625 of the damage (rounded up: 3): the arrow
            // sticks in it, wobbling, and it lives.
            run.Game.GameSettings.ArrowGuideSettings = Settings.ArrowGuideMode.AlwaysOff;
            Enemies.Arena();
            Engine.Frames(2);
            EnemyController robot = Enemies.Spawn(Enemies.SecurityRobot(), new Vector3(0.2f, 0f, 6f), new Vector3(0.2f, 0f, 20f)).GetComponent<EnemyController>();
            int kills = run.Game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueSecurity);
            int loopKills = run.Game.LoopKills;
            arrow = Assert.Single(Draw(hands, bow, 0.45f, out guides));
            Assert.Equal(0, guides);
            Assert.IsType<CompoundBowArrow>(arrow);
            Assert.Equal(65f * 0.75f, arrow.GetComponent<Rigidbody>().velocity.magnitude, 0);
            Engine.Frames(15);
            Assert.Equal("HitBox", arrow.transform.parent.name);
            Assert.True(arrow.GetComponent<ArrowWobbler>().enabled);
            Vector3 toPlayer = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position - arrow.transform.position;
            Assert.True(Vector3.Angle(arrow.transform.up, Vector3.ProjectOnPlane(toPlayer, arrow.transform.forward)) < 1f); // its flat side rolled to the player
            Assert.Equal(1, robot.GetComponent<Damageable>().GetCurrentHealth());

            // Let go of, the bow lies in the map's drops; the hand takes it again. Full draw: the fastest arrow with
            // full damage (4) kills the robot, and the kill counts.
            Hands.Press(SteamVR_Actions.default_ReleaseWeapon, Hands.Right);
            Hands.Press(SteamVR_Actions.default_ReleaseWeapon, Hands.Right);
            Assert.Null(hands.RightHand.GetComponentInChildren<Grabber>().GrabbedObject);
            Assert.Same(GlobalGameInfo.Instance.Map.DropContainer.transform, bow.transform.parent.parent);
            hands.RightHand.transform.position = bow.transform.position;
            Hands.Press(SteamVR_Actions.default_Grab, Hands.Right);
            Assert.Same(bow.gameObject, hands.RightHand.GetComponentInChildren<Grabber>().GrabbedObject);
            arrow = Assert.Single(Draw(hands, bow, 0.7f, out guides));
            Assert.Equal(65f, arrow.GetComponent<Rigidbody>().velocity.magnitude, 0);
            Assert.Equal(4, arrow.BaseDamage);
            Engine.Frames(10);
            Assert.True(robot == null || robot.GetComponent<Damageable>().IsDead());
            Assert.Equal(kills + 1, run.Game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueSecurity));
            Assert.Equal(loopKills + 1, run.Game.LoopKills);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static Damageable Target(Vector3 at, int health, string layer = "EnemyCollider")
    {
        GameObject target = new GameObject("Target");
        target.layer = LayerMask.NameToLayer(layer);
        target.transform.position = at;
        target.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 0.3f);
        Damageable damageable = target.AddComponent<Damageable>();
        damageable.MaxHealth = health;
        return damageable;
    }

    static void Wall(Vector3 at)
    {
        Hands.Block("Wall", "MapPathSolid", at, new Vector3(6f, 4f, 0.2f));
    }

    [Fact]
    public void ProjectilesDamageByTheRulesAndCreditKills()
    {
        using (GameRun run = new GameRun())
        {
            // The railgun's hitscan shot goes through three of a level's enemies lined up in the first one's freest
            // way (ShishKebab): each kill counts for the railgun.
            MapBase map = EnemyTests.Level(run.Boot(), "map01_sewers");
            GameObject[] row = map.Enemies.Select(e => e.gameObject).Where(e => EnemyTests.Turn(e, 6f) > 4f).Take(3).ToArray();
            for (int i = 0; i < 3; i++)
            {
                row[i].transform.position = row[0].transform.position + row[0].transform.forward * i;
                row[i].SetActive(true);
            }
            EnemyTests.GoTo(run.Game, row[0].transform.position + row[0].transform.forward * 4f);
            Kit.Fire(row[0].GetComponent<Damageable>(), 1f, "RailgunWeaponDrop");
            Assert.All(row, e => Assert.True(e.GetComponent<Damageable>().IsDead()));
            Assert.Equal(3, run.Game.GameSaveFile.GetKills(SaveFile.WeaponUnlockFlags.Railgun));
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_KEBAB", out bool kebab) && kebab);

            Hands hands = Hands.InRange(run);
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);
            Vector3 ahead = new Vector3(0.2f, 1.2f, 6f);

            // A plasma bolt takes its base damage on Hard, twice that on Easy.
            Damageable target = Target(ahead, 3);
            GunController plasma = hands.Hold("PlasmaPistolWeaponDrop");
            hands.Pull();
            Engine.Frames(30);
            Assert.Equal(2, target.GetCurrentHealth());
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Easy);
            hands.Pull();
            Engine.Frames(30);
            Assert.True(target.IsDead());
            Object.Destroy(target.gameObject);
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);

            // A critical area multiplies the damage and shows the crit marker.
            target = Target(ahead, 3);
            Damageable.DamageModifiedArea head = new Damageable.DamageModifiedArea();
            head.CollisionAreas = new Collider[] { target.GetComponent<Collider>() };
            head.IsCritArea = true;
            head.DamageModifier = 2f;
            target.DamageModifiedAreas = new[] { head };
            Engine.Frames(300);
            hands.Pull();
            Engine.Frames(30);
            Assert.Equal(1, target.GetCurrentHealth());
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Crit(Clone)");
            Object.Destroy(target.gameObject);

            // DamageAmplifier: any hit takes all the health.
            run.Game.GameSettings.ActiveMutator = Mutator.DamageAmplifier;
            target = Target(ahead, 10);
            Engine.Frames(300);
            hands.Pull();
            Engine.Frames(30);
            Assert.True(target.IsDead());
            Object.Destroy(target.gameObject);
            run.Game.GameSettings.ActiveMutator = Mutator.None;
            hands.Drop();

            // Darts hurt more with each one a target has taken, red darts one more on Hard: 2, 3, 4.
            target = Target(ahead, 10);
            hands.Hold("DartWeaponDrop");
            for (int i = 0; i < 3; i++)
            {
                hands.Pull();
                Engine.Frames(30);
            }
            Assert.Equal(1, target.GetCurrentHealth());
            Object.Destroy(target.gameObject);
            hands.Drop();

            // The railgun's shot goes through what is in its way and stops at a wall.
            Damageable[] line = { Target(ahead, 5), Target(ahead + Vector3.forward, 5), Target(ahead + Vector3.forward * 2f, 5) };
            Wall(ahead + Vector3.forward * 3f);
            Damageable behind = Target(ahead + Vector3.forward * 4f, 5);
            hands.Hold("RailgunWeaponDrop");
            hands.Pull();
            Engine.Frames(60);
            Assert.All(line, d => Assert.True(d.IsDead()));
            Assert.Equal(5, behind.GetCurrentHealth());
            hands.Drop();

            // A rocket bursts on the wall: damage falls off with distance, and the wall shields what is behind it.
            foreach (Damageable d in line)
            {
                Object.Destroy(d.gameObject);
            }
            Object.Destroy(behind.gameObject);
            Vector3 burst = ahead + Vector3.forward * 2.35f;
            Damageable near = Target(burst + Vector3.right * 1f, 20);
            Damageable far = Target(burst - Vector3.right * 2f, 20);
            Damageable shielded = Target(ahead + Vector3.forward * 3.5f, 20);
            hands.Hold("RocketLauncherWeaponDrop");
            hands.Pull();
            Engine.Frames(60);
            Assert.Equal(20 - 7, near.GetCurrentHealth());
            Assert.Equal(20 - 4, far.GetCurrentHealth());
            Assert.Equal(20, shielded.GetCurrentHealth());
            hands.Drop();

            // Enemy projectiles: a hazmat grenade sticks where it lands and then goes.
            GameObject hazmat = Object.Instantiate(BaseScene.Projectiles["HazmatGrenade"]);
            hazmat.transform.position = new Vector3(3f, 1f, 3f);
            Engine.Frames(60);
            Assert.Null(hazmat.GetComponent<Rigidbody>());
            Assert.Equal(0.05f, hazmat.transform.position.y, 2);
            Engine.Frames(300);
            Assert.True(hazmat == null);

            // A thrown grenade shot in the air has its fuse cut to two seconds.
            GameObject grenade = Object.Instantiate(BaseScene.Projectiles["BreakableGrenade"]);
            grenade.GetComponent<Rigidbody>().isKinematic = true;
            grenade.transform.position = ahead;
            hands.Hold("PlasmaPistolWeaponDrop");
            hands.Pull();
            Engine.Frames(30);
            Assert.True(grenade.GetComponentInChildren<Damageable>().IsDead());
            Assert.True(grenade.GetComponent<DisappearWithTime>().GetRemainingTime() <= 2f);
            Engine.Frames(200);
            Assert.True(grenade == null);
            Assert.Contains(Object.FindObjectsOfType<Explosion>(), e => e.name == "GrenadeExplosion(Clone)");

            // The helicopter's bomb beeps in its last second and blows up on the player nearby.
            Damageable player = run.Game.player.GetComponent<Damageable>();
            int health = player.GetCurrentHealth();
            GameObject bomb = Object.Instantiate(BaseScene.Projectiles["HeliBomb"]);
            bomb.GetComponent<Rigidbody>().isKinematic = true;
            bomb.transform.position = run.Game.player.transform.position + Vector3.right * 1.5f;
            Engine.Frames(150);
            Assert.False(bomb.GetComponent<AudioSource>().isPlaying);
            Engine.Frames(30);
            Assert.True(bomb.GetComponent<AudioSource>().isPlaying);
            Engine.Frames(120);
            Assert.True(bomb == null);
            Assert.True(player.GetCurrentHealth() < health);

            Assert.Empty(Engine.Exceptions);
        }
    }
}
