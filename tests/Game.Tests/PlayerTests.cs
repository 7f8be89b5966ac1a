using System.Threading;
using UnityEngine;
using Valve.VR;
using Xunit;

// The things the player jobs need (a plain grabbable object, a copy of a base-scene gun, a table, a drone,
// shots), and the device (a held gun fired at a point).
static class Kit
{
    // A table whose top is 3 cm under the point.
    public static GameObject Table(Vector3 at)
    {
        GameObject table = new GameObject("Table");
        table.transform.position = at - new Vector3(0f, 0.53f, 0f);
        table.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        return table;
    }

    public static Grabbable Thing(string name, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.04f;
        go.AddComponent<Rigidbody>();
        return go.AddComponent<Grabbable>();
    }

    // A copy of one of the base scene's gun prefabs (by drop name), lying at a point.
    public static T Weapon<T>(string name, Vector3 at) where T : GunController
    {
        GameObject gun = Object.Instantiate(BaseScene.Weapons[name]);
        gun.transform.position = at;
        return gun.GetComponentInChildren<T>();
    }

    // A units digit on the HUD that follows the ammo of a type.
    public static HUDAmmoNumber AmmoDigit(AmmoType type)
    {
        GameObject digit = new GameObject(type + "AmmoDigit");
        digit.transform.parent = GlobalGameInfo.Instance.HUD.transform;
        digit.AddComponent<MeshRenderer>().material = new Material("Digits");
        HUDAmmoNumber number = digit.AddComponent<HUDAmmoNumber>();
        number.AmmunitionType = type;
        return number;
    }

    public static float Shown(Component digit)
    {
        return digit.GetComponent<Renderer>().material.mainTextureOffset.x * 16f;
    }

    // A hand-built map (MapStatic) with a floor and its drop container; the map registers itself.
    public static MapStatic Arena()
    {
        GameController game = GlobalGameInfo.Instance.GameControllerInstance;
        if (game.NewMaptext.GetComponentInChildren<ASCIIText>(true) == null)
        {
            game.NewMaptext = Engine.CreatePrefab("NewMaptext");
            BaseScene.Text(game.NewMaptext, "Text");
        }
        GameObject arena = new GameObject("Arena");
        arena.SetActive(false);
        GameObject floor = BaseScene.Child(arena, "Floor");
        floor.transform.position = new Vector3(0f, -0.1f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 0.2f, 40f);
        MapStatic map = arena.AddComponent<MapStatic>();
        map.MapName = "Arena";
        map.MapScale = 8;
        map.ManuallyCreatedDropContainer = BaseScene.Child(arena, "DropContainer");
        map.MapScanOrigin = arena.transform;
        arena.SetActive(true);
        return map;
    }

    // A drone of one hit point hovering at a point, facing away from the player.
    public static Drone Drone(Vector3 at)
    {
        GameObject go = new GameObject("Drone");
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("EnemyDamageCollider");
        go.transform.position = at;
        go.AddComponent<SphereCollider>().radius = 0.3f;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        go.AddComponent<Damageable>().MaxHealth = 1;
        go.AddComponent<Seeker>();
        go.AddComponent<MapNavigator>();
        Drone drone = go.AddComponent<Drone>();
        drone.HoverSection = BaseScene.Child(go, "HoverSection");
        drone.DeadDrone = Engine.CreatePrefab("DeadDrone");
        drone.EyePosition = drone.HoverSection.transform;
        go.SetActive(true);
        GlobalGameInfo.Instance.Map.Enemies.Add(go.GetComponent<Damageable>());
        return drone;
    }

    // A shot of the player's flying along +z from 1 m before a point.
    public static void PlayerShot(Vector3 at)
    {
        GameObject bullet = new GameObject("PlayerBullet");
        bullet.transform.position = at - new Vector3(0f, 0f, 1f);
        Rigidbody body = bullet.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = new Vector3(0f, 0f, 30f);
        BulletController shot = bullet.AddComponent<BulletController>();
        shot.NeverHitPlayer = true;
        shot.NeverSpawnAnyHitObjects = true;
    }

    // An enemy shot flying at a point from 3 m behind it (fired by the enemy, as EnemyController.TakeShot sets).
    public static void Shoot(Vector3 at, Damageable enemy = null)
    {
        GameObject bullet = new GameObject("EnemyBullet");
        bullet.transform.position = at - new Vector3(0f, 0f, 3f);
        Rigidbody body = bullet.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = new Vector3(0f, 0f, 30f);
        BulletController shot = bullet.AddComponent<BulletController>();
        shot.NeverSpawnAnyHitObjects = true;
        shot.Owner = enemy;
        Engine.Frames(15);
    }

    public static void Hold(SteamVR_Action_Boolean action, SteamVR_Input_Sources hand, bool down)
    {
        action.SetState(hand, down);
        Engine.Frame();
    }

    // The player fires the gun in the right hand at the target until it is dead (30 pulls at most): the hand, a
    // little way from the head towards the target's point at the height given, turns the muzzle to where the shot
    // meets it as it moves, and pulls the trigger (an empty hand first takes a copy of the named gun).
    public static void Fire(Damageable target, float height = 0f, string gun = "PlasmaPistolWeaponDrop")
    {
        Transform hand = GlobalGameInfo.Instance.RightController.transform;
        Transform eye = GlobalGameInfo.Instance.VRCameraEye.transform;
        Grabber grabber = hand.GetComponentInChildren<Grabber>();
        for (int pull = 0; pull < 30 && target != null && !target.IsDead(); pull++)
        {
            hand.position = eye.position + (target.transform.position - eye.position).normalized * 0.4f;
            if (grabber.GrabbedObject == null)
            {
                Weapon<GunController>(gun, hand.position);
                Engine.Frame();
                Hands.Press(SteamVR_Actions.default_Grab, Hands.Right);
                Engine.Frames(30);
            }
            GunController held = grabber.GrabbedObject.GetComponent<GunController>();
            Vector3 was = target.transform.position;
            Engine.Frame();
            Vector3 at = target.transform.position + Vector3.up * height;
            at += (target.transform.position - was) / Time.deltaTime * ((at - eye.position).magnitude / held.BulletSpeed);
            hand.position = eye.position + (at - eye.position).normalized * 0.4f;
            Quaternion grip = Quaternion.Inverse(hand.rotation) * held.BulletSpawnPoint.rotation;
            for (int i = 0; i < 3; i++)
            {
                hand.rotation = Quaternion.LookRotation(at - held.BulletSpawnPoint.position, Vector3.up) * Quaternion.Inverse(grip);
            }
            Hands.Press(SteamVR_Actions.default_Fire, Hands.Right);
            Engine.Frames(15);
        }
    }
}

public class PlayerTests
{
    const SteamVR_Input_Sources Left = SteamVR_Input_Sources.LeftHand;
    const SteamVR_Input_Sources Right = SteamVR_Input_Sources.RightHand;

    [Fact]
    public void GrabTakesTheGunFirstAimsWithBothHandsDropsOnADoubleTapAndThrows()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            InventoryManager inventory = game.player.Inventory;
            Transform left = game.LeftController.transform;
            Transform right = game.RightController.transform;
            Transform drops = Kit.Arena().DropContainer.transform;
            Vector3 table = new Vector3(5f, 1f, 5f);
            Kit.Table(table);
            left.position = table;
            right.position = table + new Vector3(1f, 0f, 0f);
            MachinePistol gun = Kit.Weapon<MachinePistol>("SMGWeaponDrop", table + new Vector3(0.06f, 0f, 0f));
            GameObject clip = Object.Instantiate(gun.MagazinePrefab);
            clip.transform.position = table + new Vector3(0.03f, 0f, 0f);
            clip.GetComponent<Loadable>().NewPickup = true;
            Grabbable box = Kit.Thing("Box", table + new Vector3(0.01f, 0f, 0f));
            Engine.Frame();

            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Same(left.GetComponentInChildren<Grabber>().transform, gun.transform.parent);
            Assert.Same(gun, inventory.EquippedWeaponControllerLeft);

            // The other hand takes the second grip; the gun then aims from the grip hand towards it.
            right.position = gun.SecondaryGrip.transform.position;
            Kit.Hold(SteamVR_Actions.default_Grab, Right, true);
            Assert.True(gun.SecondaryGrip.IsGrabbed);
            right.position = left.position + new Vector3(0.15f, 0f, 0.15f);
            Engine.Frames(8);
            Assert.True(Vector3.Angle(new Vector3(1f, 0f, 1f), gun.transform.forward) < 1f);
            Kit.Hold(SteamVR_Actions.default_Grab, Right, false);
            Assert.False(gun.SecondaryGrip.IsGrabbed);
            Assert.Same(left.GetComponentInChildren<Grabber>().transform, gun.transform.parent);

            // With double-tap drop on, letting go of grab keeps the gun; two release presses within
            // the window (0.215 s real time when Fast) drop it, two presses further apart do not.
            // Dropped, the gun floats (GunsFloat) in the drop container.
            game.GameSettings.DoubleTapDrop = true;
            left.position = table + new Vector3(0f, 0.3f, 0f);
            Kit.Hold(SteamVR_Actions.default_Grab, Left, false);
            Hands.Press(SteamVR_Actions.default_ReleaseWeapon, Left);
            Thread.Sleep(300); // real time, whether the clock runs by the machine or by the frames
            Engine.Frames(30);
            Hands.Press(SteamVR_Actions.default_ReleaseWeapon, Left);
            Assert.Same(gun, inventory.EquippedWeaponControllerLeft);
            Hands.Press(SteamVR_Actions.default_ReleaseWeapon, Left);
            Assert.Null(inventory.EquippedWeaponControllerLeft);
            Assert.Equal("Weapon Pickup", gun.transform.parent.name);
            Assert.Same(drops, gun.transform.parent.parent);

            // Ammo comes before other things; let go of, a new pickup goes to the inventory.
            int red = inventory.NumRedAmmo;
            left.position = table;
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Same(left.GetComponentInChildren<Grabber>().GetGrabbedAmmo().gameObject, clip);
            Kit.Hold(SteamVR_Actions.default_Grab, Left, false);
            Assert.True(clip == null);
            Assert.Equal(red + 1, inventory.NumRedAmmo);

            // The rest is thrown with the hand's velocity into the map's drop container.
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Same(box.gameObject, left.GetComponentInChildren<Grabber>().GrabbedObject);
            Vector3 step = new Vector3(0f, 0.01f, 0.02f);
            for (int i = 0; i < 5; i++)
            {
                left.position += step;
                Engine.Frame();
            }
            left.position += step;
            Kit.Hold(SteamVR_Actions.default_Grab, Left, false);
            Assert.Same(drops, box.transform.parent);
            Vector3 velocity = box.GetComponent<Rigidbody>().velocity;
            Assert.True((velocity - step / Time.deltaTime).magnitude < 0.01f, velocity.ToString());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void StoreHandsTheNextGunAndTheOldSchoolerMenuHandsTheChosenOne()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            game.GameSettings.SetupComplete = true;
            InventoryManager inventory = game.player.Inventory;
            Transform left = game.LeftController.transform;
            Vector3 table = new Vector3(5f, 1f, 5f);
            Kit.Table(table);
            left.position = table;
            MachinePistol smg = Kit.Weapon<MachinePistol>("SMGWeaponDrop", table);
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Hands.Press(SteamVR_Actions.default_StoreWeapon, Left);
            Assert.Null(inventory.EquippedWeaponLeft);
            Assert.Same(smg.gameObject, inventory.StoredWeapon);

            PistolController pistol = Kit.Weapon<PistolController>("PlasmaPistolWeaponDrop", table);
            Kit.Hold(SteamVR_Actions.default_Grab, Left, false);
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Same(pistol, inventory.EquippedWeaponControllerLeft);
            Hands.Press(SteamVR_Actions.default_StoreWeapon, Left);
            Assert.Same(smg, inventory.EquippedWeaponControllerLeft);
            Assert.Same(left.GetComponentInChildren<Grabber>().transform, smg.transform.parent);
            Assert.Equal(new[] { pistol.gameObject }, inventory.StoredWeapons);

            // OldSchooler: the store button stores the held gun and opens the menu of stored guns, by
            // rank, with loaded/reserve; the action button hands the gun used before the held one.
            game.GameSettings.ActiveMutator = Mutator.OldSchooler;
            Hands.Press(SteamVR_Actions.default_StoreWeapon, Left);
            GameObject menu = WeaponMenu.LeftHandMenu;
            Assert.NotNull(menu);
            Assert.Null(inventory.EquippedWeaponLeft);
            MenuOptionWeapon[] icons = menu.GetComponentsInChildren<MenuOptionWeapon>();
            Assert.Equal(new[] { "MachinePistol", "PistolController" }, System.Array.ConvertAll(icons, i => i.WeaponType));
            Assert.Equal("28/" + 28 * inventory.NumRedAmmo, icons[0].GetComponentInChildren<ASCIIText>().DisplayText);
            Hands.Press(SteamVR_Actions.default_WeaponAction, Left);
            Assert.Same(pistol, inventory.EquippedWeaponControllerLeft);
            Assert.Same(left.GetComponentInChildren<Grabber>().transform, pistol.transform.parent);
            Assert.True(menu == null);
            Assert.Equal(new[] { smg.gameObject }, inventory.StoredWeapons);

            // Pointing at an icon shows its tooltip, and the trigger hands that gun.
            Hands.Press(SteamVR_Actions.default_StoreWeapon, Left);
            MenuOptionWeapon smgIcon = WeaponMenu.LeftHandMenu.GetComponentsInChildren<MenuOptionWeapon>()[0];
            left.position = smgIcon.transform.position;
            Engine.Frame();
            Assert.Equal("MachinePistol", left.GetComponentInChildren<ASCIIText>().DisplayText);
            Hands.Press(SteamVR_Actions.default_Fire, Left);
            Assert.Same(smg, inventory.EquippedWeaponControllerLeft);
            Assert.True(WeaponMenu.LeftHandMenu == null);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void SpawnedAmmoTakesFromTheInventoryAndLoadsAtTheSnapPointUnlessReloadsAreFree()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            InventoryManager inventory = game.player.Inventory;
            Transform left = game.LeftController.transform;
            Transform right = game.RightController.transform;
            Vector3 table = new Vector3(5f, 1f, 5f);
            Kit.Table(table);
            left.position = table;
            right.position = table + new Vector3(0.5f, 0f, 0f);
            AssaultRifleController rifle = Kit.Weapon<AssaultRifleController>("AssaultRifleWeaponDrop", table);
            HUDAmmoNumber digit = Kit.AmmoDigit(AmmoType.Red);
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Equal(5f, Kit.Shown(digit));

            // The rifle comes loaded: after a shot, the action button drops its magazine.
            Engine.Frames(10);
            Hands.Press(SteamVR_Actions.default_Fire, Left);
            Hands.Press(SteamVR_Actions.default_WeaponAction, Left);
            Assert.Null(rifle.CurrentMagazine);

            // The off hand makes the held gun's magazine and pays for it.
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, true);
            Loadable magazine = right.GetComponentInChildren<Grabber>().GetGrabbedAmmo();
            Assert.Equal("RifleMagazine(Clone)", magazine.name);
            Assert.Equal(4, inventory.NumRedAmmo);
            Engine.Frames(2);
            Assert.Equal(4f, Kit.Shown(digit));

            // Brought to the snap point it loads, and the hand is free.
            right.position = rifle.MagazineSnapLocation.position;
            Engine.Frames(30);
            Assert.Same(magazine.gameObject, rifle.CurrentMagazine);
            Assert.Same(rifle.MagazineSnapLocation, rifle.CurrentMagazine.transform.parent);
            Assert.Null(right.GetComponentInChildren<Grabber>().GrabbedObjectActual);
            Assert.Equal(4, inventory.NumRedAmmo);
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, false);

            // A magazine let go of unloaded goes back to the inventory.
            right.position = table + new Vector3(0.5f, 0f, 0f);
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, true);
            Assert.Equal(3, inventory.NumRedAmmo);
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, false);
            Assert.Equal(4, inventory.NumRedAmmo);

            // While the free-reload power-up runs, a magazine costs nothing.
            game.FreeReloadPowerupEffect.SetActive(true);
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, true);
            Assert.NotNull(right.GetComponentInChildren<Grabber>().GetGrabbedAmmo());
            Kit.Hold(SteamVR_Actions.default_SpawnAmmo, Right, false);
            Assert.Null(right.GetComponentInChildren<Grabber>().GrabbedObjectActual);
            Assert.Equal(4, inventory.NumRedAmmo);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ShotsLowerHealthUnlessShieldedOrImmortalFoodHealsAndDeathEndsTheRun()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            Damageable health = game.player.DamageableComponent;
            Transform left = game.LeftController.transform;
            Transform head = game.player.transform;
            int max = health.MaxHealth;
            Assert.Equal(max, health.GetCurrentHealth());

            Kit.Shoot(head.position);
            Assert.Equal(max - 1, health.GetCurrentHealth());
            Assert.NotNull(GameObject.Find("PainPlane(Clone)"));

            game.ShieldPowerupEffect.SetActive(true);
            Kit.Shoot(head.position);
            Assert.Equal(max - 1, health.GetCurrentHealth());
            Assert.False(game.ShieldPowerupEffect.activeSelf);
            Assert.True(game.BrokenHelmetEffect.activeSelf);

            game.GameSettings.IMMORTAN = true;
            Kit.Shoot(head.position);
            Assert.Equal(max - 1, health.GetCurrentHealth());
            game.GameSettings.IMMORTAN = false;

            // A burger held to the mouth is eaten and heals.
            game.MainCamera.transform.position = new Vector3(0f, 1.6f, 0f);
            left.position = new Vector3(-0.5f, 1.2f, -0.5f);
            Grabbable burger = Kit.Thing("Burger", left.position);
            burger.GetComponent<Rigidbody>().useGravity = false;
            burger.gameObject.AddComponent<Food>();
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            left.position = game.player.MouthTransform.position;
            Engine.Frames(40);
            Assert.True(burger == null);
            Assert.Null(left.GetComponentInChildren<Grabber>().GrabbedObject);
            Assert.Equal(max, health.GetCurrentHealth());

            // A drone's shot to the head kills, and the save file counts the drone's kind as the killer.
            Kit.Arena();
            Drone drone = Kit.Drone(new Vector3(0f, 1f, 20f));
            Engine.Frame();
            for (int i = 1; i < max; i++)
            {
                Kit.Shoot(head.position);
            }
            Assert.Equal(0, game.GameSaveFile.GetKilledBy(drone.IDCode));
            Kit.Shoot(head.position, drone.GetComponent<Damageable>());
            Assert.True(health.IsDead());
            Assert.Equal(1, game.GameSaveFile.GetKilledBy(drone.IDCode));
            Assert.True(game.player.DeathScreen.activeSelf);
            Assert.False(game.LeftController.activeSelf);
            Assert.False(game.RightController.activeSelf);
            Assert.Equal(1, game.GameSaveFile.TimesDied());
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Whether a point is over one of the room's tiles.
    static bool InRoom(Room room, Vector3 at)
    {
        int x = Mathf.RoundToInt(at.x / Levels.TileSize);
        int z = Mathf.RoundToInt(at.z / Levels.TileSize);
        return x >= room.xPosition && x < room.xPosition + room.xDimention && z >= room.zPosition && z < room.zPosition + room.zDimention;
    }

    [Fact]
    public void TheBodyFollowsTheHeadTheStickWalksTurnsSnapTheArcTeleportsAndAFallResets()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            game.GameSettings.SetupComplete = true;
            Transform rig = GlobalGameInfo.Instance.VRCameraRig.transform;
            Transform eye = game.MainCamera.transform;
            Transform body = game.movecap.transform;
            Transform left = game.LeftController.transform;
            Transform right = game.RightController.transform;
            eye.localPosition = new Vector3(0.3f, 1.6f, 0.2f);
            Engine.Frames(3);
            Assert.Equal(eye.position.x, body.position.x, 3);
            Assert.Equal(eye.position.z, body.position.z, 3);

            // Controller based: with locomotion enabled, the left stick pushes along the left hand's
            // flattened forward, speeding up to MaxSpeed, with footsteps; let go, the momentum dies away.
            Kit.Hold(SteamVR_Actions.default_EnableLocomotion, Left, true);
            left.rotation = Quaternion.Euler(30f, 90f, 0f);
            Vector3 start = rig.position;
            SteamVR_Actions.default_Locomotion.SetAxis(Left, new Vector2(0f, 1f));
            Engine.Frames(90);
            Vector3 walked = rig.position - start;
            Assert.InRange(walked.x, 2.0f, 2.5f);
            Assert.InRange(Mathf.Abs(walked.z) + Mathf.Abs(walked.y), 0f, 0.01f);
            Assert.NotEmpty(game.movecap.GetComponent<AudioSource>().OneShots);
            SteamVR_Actions.default_Locomotion.SetAxis(Left, Vector2.zero);
            Engine.Frames(2);
            Vector3 coast = rig.position;
            Engine.Frame();
            Assert.True(rig.position.x - coast.x > 0.01f);
            Engine.Frames(90);
            coast = rig.position;
            Engine.Frame();
            Assert.True(rig.position.x - coast.x < 0.001f);

            // Head based: the head's facing leads.
            game.GameSettings.MovementBasedOn = Settings.MovementBase.HeadsetBased;
            eye.rotation = Quaternion.Euler(0f, 180f, 0f);
            start = rig.position;
            SteamVR_Actions.default_Locomotion.SetAxis(Left, new Vector2(0f, 1f));
            Engine.Frames(45);
            SteamVR_Actions.default_Locomotion.SetAxis(Left, Vector2.zero);
            Engine.Frames(90);
            Assert.True(start.z - rig.position.z > 0.5f);
            Assert.Equal(start.x, rig.position.x, 2);

            // The right hand's turn button turns the rig by SnapTurnAmount around the body.
            Vector3 around = body.position;
            Hands.Press(SteamVR_Actions.default_TurnRight, Right);
            Assert.Equal(45f, rig.eulerAngles.y, 1);
            Assert.Equal(around.x, body.position.x, 2);
            Assert.Equal(around.z, body.position.z, 2);

            // On a generated map, the minimap's marker of a visited room, pressed with the other hand's
            // trigger while the wrist faces the eye, takes the player to that room.
            game.RandomSeedEnabled = true;
            game.RandomSeed = TextToNumber.ConvertToSeedNumber("ABCD");
            MapGenerator map = (MapGenerator)LevelTests.Enter("map01_sewers");
            MapInfo info = game.CurrentMapInfo;
            // The map's enemies are put down first (alert ones hide the minimap's markers).
            LevelTests.KillAll(map);

            // Teleport: the arc from the left hand onto the level's floor shows a marker, and letting go
            // puts the head over it.
            game.GameSettings.PreferredMovementStyle = Settings.MovementStyle.Teleport;
            left.position = eye.position - new Vector3(0f, 0.6f, 0f);
            left.rotation = Quaternion.Euler(30f, info.SpawnRoom.zDimention >= info.SpawnRoom.xDimention ? 0f : 90f, 0f);
            Kit.Hold(SteamVR_Actions.default_Teleport, Left, true);
            GameObject marker = GameObject.Find("DestinationMarker(Clone)");
            Assert.NotNull(marker);
            Vector3 target = marker.transform.position;
            Assert.True((target - left.position).magnitude > 1f);
            Kit.Hold(SteamVR_Actions.default_Teleport, Left, false);
            Engine.Frames(2);
            Assert.Equal(target.x, eye.position.x, 2);
            Assert.Equal(target.z, eye.position.z, 2);
            Assert.Null(GameObject.Find("DestinationMarker(Clone)"));

            // A fall off the level puts the player back in its spawn room.
            game.VRSpace.transform.position = new Vector3(0f, -20f, 0f);
            Engine.Frames(2);
            Assert.True(map.IsInsideSpawnRoom(eye.position));
            Assert.True(body.position.y > -1f);

            Room room = System.Linq.Enumerable.First(info.Rooms, r => r != info.SpawnRoom && r.IsConnected);
            Vector3 spawn = eye.position;
            eye.position = new Vector3(room.xPosition * Levels.TileSize, spawn.y, room.zPosition * Levels.TileSize);
            Engine.Frames(3);
            eye.position = spawn;
            Engine.Frames(3);
            Assert.True(room.HasBeenVisitedByPlayer);
            left.rotation = Quaternion.identity;
            left.position = eye.position + new Vector3(0f, -0.3f, 0.3f);
            Engine.Frames(90);
            TeleportMarker roomMarker = System.Array.Find(game.LeftController.GetComponentsInChildren<TeleportMarker>(), m => m.TargetRoom == room);
            Assert.NotNull(roomMarker);
            Assert.False(InRoom(room, eye.position));
            int teleports = game.GameSaveFile.TimesTeleported();
            right.position = roomMarker.transform.position;
            Hands.Press(SteamVR_Actions.default_Fire, Right);
            Assert.True(InRoom(room, eye.position));
            Assert.Equal(teleports + 1, game.GameSaveFile.TimesTeleported());

            // On a hand-built map its ResetPlayerLocation puts the head back over the origin after a fall.
            LevelTests.Enter("map08_bossbattle");
            game.VRSpace.transform.position = new Vector3(3f, -20f, 3f);
            Engine.Frames(2);
            Assert.Equal(0f, eye.position.x, 2);
            Assert.Equal(0f, eye.position.z, 2);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void DeathsDropAmmoThatHomesInOrVanishes()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);
            InventoryManager inventory = game.player.Inventory;
            Transform left = game.LeftController.transform;
            MapStatic map = Kit.Arena();
            Engine.Frame();
            left.position = new Vector3(-1f, 1f, 0f);
            AssaultRifleController rifle = Kit.Weapon<AssaultRifleController>("AssaultRifleWeaponDrop", left.position);
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            game.Drops = new[] { new GameController.Drop { DropObject = rifle.MagazinePrefab, SpawnChance = 1f } };

            // A near and a far drone die; each drops the held gun's magazine into the map's drops,
            // set to vanish after 20 s on Hard.
            Kit.Drone(new Vector3(3f, 1f, 2f));
            Kit.Drone(new Vector3(3f, 1f, 9f));
            Engine.Frame();
            Kit.PlayerShot(new Vector3(3f, 1f, 2f));
            Kit.PlayerShot(new Vector3(3f, 1f, 9f));
            Engine.Frames(5);
            Loadable[] drops = map.DropContainer.GetComponentsInChildren<Loadable>();
            Assert.Equal(2, drops.Length);
            Loadable near = drops[0].transform.position.z < 5f ? drops[0] : drops[1];
            Loadable far = drops[0] == near ? drops[1] : drops[0];
            Assert.True(near.NewPickup);
            Assert.NotNull(near.GetComponent<VisiblePickup>());
            Assert.Equal(20f, far.GetComponent<DisappearWithTime>().TimeUntilDisappear);

            // Under OldSchooler a drop near the player flies to it and goes to the inventory.
            int red = inventory.NumRedAmmo;
            game.GameSettings.ActiveMutator = Mutator.OldSchooler;
            Engine.Frames(90);
            Assert.True(near == null);
            Assert.Equal(red + 1, inventory.NumRedAmmo);
            game.GameSettings.ActiveMutator = Mutator.None;
            Engine.Frames(90 * 17);
            Assert.True(far != null);
            Engine.Frames(90 * 2);
            Assert.True(far == null);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ALevelsVenderStocksMagazinesForTheHeldGunAndItsCaseHandsAPistolThatComesBack()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = run.Boot();
            InventoryManager inventory = game.player.Inventory;
            Transform left = game.LeftController.transform;
            Transform right = game.RightController.transform;
            // The first seed whose level holds both stations; its enemies are cleared.
            game.RandomSeedEnabled = true;
            MapBase map = null;
            for (int seed = 1; seed < 30 && (Object.FindObjectsOfType<AmmoVender>().Length == 0 || Object.FindObjectsOfType<EmergencyFirearm>().Length == 0); seed++)
            {
                game.RandomSeed = seed;
                map = LevelTests.Enter("map01_sewers");
            }
            LevelTests.KillAll(map);
            AmmoVender vender = Object.FindObjectsOfType<AmmoVender>()[0];
            EmergencyFirearm glassCase = Object.FindObjectsOfType<EmergencyFirearm>()[0];

            // The vender stocks nothing while the player has no gun with magazines; the player takes a rifle.
            Engine.Frames(2);
            Assert.Equal(0, vender.AmmoSpawnLocation1.childCount);
            left.position = vender.transform.position + Vector3.up * 1.5f;
            AssaultRifleController rifle = Kit.Weapon<AssaultRifleController>("AssaultRifleWeaponDrop", left.position);
            Engine.Frame();
            Kit.Hold(SteamVR_Actions.default_Grab, Left, true);
            Assert.Same(rifle, inventory.EquippedWeaponControllerLeft);

            // The case's pistol, taken away, breaks its glass into shards; a new one appears after 15 s.
            PistolController pistol = glassCase.GetComponentInChildren<PistolController>();
            Vector3 spawn = pistol.transform.position;
            right.position = spawn;
            Kit.Hold(SteamVR_Actions.default_Grab, Right, true);
            Assert.Same(pistol, inventory.EquippedWeaponControllerRight);
            right.position = spawn + new Vector3(0f, 1f, 0f);
            Engine.Frames(3);
            Assert.NotNull(GameObject.Find("CaseGlassBroken(Clone)"));

            // Once 30 s pass with its spots empty, the vender offers the held rifle's magazine.
            Engine.Frames(90 * 31);
            Collider refill = System.Array.Find(Physics.OverlapSphere(spawn, 0.01f), c => c.GetComponent<PistolController>() != null);
            Assert.NotNull(refill);
            Assert.NotSame(pistol, refill.GetComponent<PistolController>());
            Assert.Equal("RifleMagazine(Clone)", vender.AmmoSpawnLocation1.GetChild(0).name);
            Assert.True(vender.AmmoSpawnLocation1.GetComponentInChildren<Loadable>().NewPickup);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
