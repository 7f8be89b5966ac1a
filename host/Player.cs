// The start: the player's parts of the base scene that the grab, inventory and locomotion jobs need.
using UnityEngine;

public static partial class BaseScene
{
    // WeaponMenu's icon fields, in its rank order, with the names GrabWeaponFromInventory takes.
    static readonly string[][] WeaponIcons = {
        new[] { "PlasmaIcon", "PistolController" }, new[] { "BlastIcon", "BlastPistol" },
        new[] { "LaserPistolIcon", "LaserPistol" }, new[] { "BowIcon", "CompoundBow" },
        new[] { "SMGIcon", "MachinePistol" }, new[] { "ARIcon", "AssaultRifleController" },
        new[] { "RevolverIcon", "Revolver" }, new[] { "ShotgunIcon", "NewDoubleShotgun" },
        new[] { "BouncerIcon", "BouncerController" }, new[] { "DartIcon", "DartGun" },
        new[] { "RailIcon", "RailgunController" }, new[] { "LaserRifleIcon", "LaserRifle" },
        new[] { "SPGIcon", "SonicPulseGenerator" }, new[] { "GrenadeIcon", "GrenadeLaucher" },
        new[] { "RocketIcon", "RocketLauncher" }, new[] { "StickyIcon", "StickyLauncher" },
        new[] { "MinigunIcon", "Minigun" } };

    static partial void BuildPlayer(GameController controller);

    static partial void BuildPlayer(GameController controller)
    {
        // The power-ups that enemy deaths may spawn (GameController.SpawnDrops); VisiblePickup
        // knows them by name and flies them to the player.
        if (controller.FreeReloadPowerup == null)
        {
            controller.FreeReloadPowerup = PowerUp("FreeReloadPowerup");
        }
        if (controller.ShieldPowerup == null)
        {
            controller.ShieldPowerup = PowerUp("HelmetPowerup");
        }
        GameObject menu = Engine.CreatePrefab("WeaponMenu");
        WeaponMenu weaponMenu = menu.AddComponent<WeaponMenu>();
        foreach (string[] icon in WeaponIcons)
        {
            GameObject prefab = Engine.CreatePrefab(icon[0]);
            prefab.layer = LayerMask.NameToLayer("Menu");
            prefab.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 2f);
            Child(prefab, "Icon").AddComponent<MeshRenderer>();
            Text(prefab, "Ammo");
            MenuOptionWeapon option = prefab.AddComponent<MenuOptionWeapon>();
            option.WeaponType = icon[1];
            option.ToolTipText = icon[1];
            typeof(WeaponMenu).GetField(icon[0]).SetValue(weaponMenu, prefab);
        }
        // The head that enemy bullets and sight rays hit (layer 8, EnemyController), named as
        // BulletController credits the killing enemy: a trigger (held food does not bump it) with a
        // kinematic body, so level triggers meet the PlayerController on it.
        GameObject head = controller.player.gameObject;
        head.layer = LayerMask.NameToLayer("PlayerDamageCollider");
        SphereCollider skull = head.AddComponent<SphereCollider>();
        skull.radius = 0.15f;
        skull.isTrigger = true;
        head.AddComponent<Rigidbody>().isKinematic = true;
        // The body under the head that enemy shots and blows meet (layer 8: the rail stalker's shot aimed
        // 0.35 under the head, a lobby bot's leap, a slime guy's slide), a trigger as the head is, held
        // upright as the head turns; under the head, so a bullet finds the player's Damageable above it.
        GameObject torso = Child(head, "PlayerBody");
        torso.layer = head.layer;
        CapsuleCollider trunk = torso.AddComponent<CapsuleCollider>();
        trunk.radius = 0.2f;
        trunk.height = 1.4f;
        trunk.center = new Vector3(0f, -0.85f, 0f);
        trunk.isTrigger = true;
        torso.AddComponent<RotationFreeze>();
        // The body under the head, pushed by explosions (Explosion) and never hit by bullets; no wider
        // than the head plus the 0.1 that a slime guy's slide reaches past its own front (SlimeGuy).
        controller.movecap.gameObject.layer = LayerMask.NameToLayer("PlayerWorldCollider");
        controller.movecap.radius = 0.2f;
        controller.movecap.height = 1.4f;
        controller.movecap.center = new Vector3(0f, 0.7f, 0f);
        BuildLocomotion(controller);
        GameObject mouth = controller.player.MouthTransform.gameObject;
        SphereCollider bite = mouth.AddComponent<SphereCollider>();
        bite.isTrigger = true;
        bite.radius = 0.08f;
        mouth.AddComponent<Mouth>().MouthOwner = controller.player.GetComponent<Damageable>();
        foreach (GameObject hand in new[] { controller.LeftController, controller.RightController })
        {
            // The hands' magazine spawners that teleporting, restarting and the hands' burn look for.
            hand.AddComponent<MagazineSpawner>();
            // The smoothed hand point that two-handed aiming reads (Grabber.TwoHandGrabModeUpdate).
            Child(hand, "SmoothLocation").AddComponent<SmoothLocationTracker>();
            Grabber grabber = hand.GetComponentInChildren<Grabber>();
            grabber.WeaponMenuPrefab = menu;
            grabber.WeaponMenuSpawnLocation = Child(hand, "WeaponMenuSpawn").transform;
            grabber.WeaponMenuSpawnLocation.localPosition = new Vector3(0f, 0f, 0.08f);
        }
    }

    static GameObject PowerUp(string name)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        GameObject model = Child(prefab, "Model");
        model.AddComponent<Spinner>().spinSpeed = new Vector3(0f, 90f, 0f);
        model.AddComponent<Bobbing>();
        prefab.AddComponent<VisiblePickup>().GrabbalePickup = false;
        return prefab;
    }

    // The body under the head (no gravity: the placeholder scenes do not all have floors, so it keeps
    // the height the maps give it; drag stands in for the floor's friction, so a blast's push dies
    // out), walking by the stick with footsteps, snap turns and the teleport arc on each hand.
    static void BuildLocomotion(GameController controller)
    {
        GameObject player = controller.movecap.gameObject;
        GameObject eye = controller.MainCamera.gameObject;
        Rigidbody body = player.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = 5f;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        VRPlayerCapsule capsule = player.AddComponent<VRPlayerCapsule>();
        capsule.HeadLocation = eye.transform;
        capsule.VRCameraRig = eye.transform.parent.gameObject;
        ArtificialLocomotor locomotor = player.AddComponent<ArtificialLocomotor>();
        locomotor.MaxSpeed = 2.5f;
        locomotor.Acceleration = 10f;
        locomotor.PlayerObject = capsule;
        locomotor.LeftHand = controller.LeftController;
        locomotor.RightHand = controller.RightController;
        locomotor.Head = eye;
        locomotor.LeftHandGrabber = controller.LeftController.GetComponentInChildren<Grabber>();
        locomotor.RightHandGrabber = controller.RightController.GetComponentInChildren<Grabber>();
        player.AddComponent<AudioSource>();
        player.AddComponent<FootStepEmitter>().FootstepSounds = new[] { new AudioClip("Footstep", 0.3f) };

        GameObject good = Engine.CreatePrefab("GoodArcMarker");
        GameObject bad = Engine.CreatePrefab("BadArcMarker");
        GameObject destination = Engine.CreatePrefab("DestinationMarker");
        GameObject badDestination = Engine.CreatePrefab("BadDestinationMarker");
        foreach (GameObject hand in new[] { controller.LeftController, controller.RightController })
        {
            hand.AddComponent<FrontFacingRotator>().VRWrapper = hand.GetComponent<SteamVRWrapper>();
            ArcTeleporter arc = Child(hand, "ArcTeleporter").AddComponent<ArcTeleporter>();
            arc.goodArcMarkerPrefab = good;
            arc.badArcMarkerPrefab = bad;
            arc.destinationMarkerPrefab = destination;
            arc.badDestinationMarkerPrefab = badDestination;
            arc.PlayerHead = eye;
            arc.VRSpace = controller.VRSpace;
            arc.PlayerCapsule = capsule;
        }
    }
}
