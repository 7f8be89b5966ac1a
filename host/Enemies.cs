// The start: enemy, boss and hazard prefabs with blank placeholder art, public factories that
// the maps and the practice area share, and a small hand-built arena (MapStatic) that the bow's test
// still uses.
using System.Linq;
using UnityEngine;

public static partial class BaseScene
{
    // The food that enemies drop for a hurt player (GameController.SpawnDrops), beside the ammo drops.
    static partial void BuildEnemies(GameController controller)
    {
        // A food drop is added only when no entry of Drops already carries a Food component, so a
        // second call, or a scene whose drops already hold food, adds nothing. Drops must not be
        // null and every entry needs a DropObject, or this check throws before anything is added.
        if (!System.Array.Exists(controller.Drops, drop => drop.DropObject.GetComponent<Food>() != null))
        {
            // The new entry's template is a fresh Food prefab named Burger, with its SpawnChance
            // set to 1.
            GameController.Drop burger = new GameController.Drop { DropObject = Enemies.Food("Burger"), SpawnChance = 1f };
            // Append yields a new sequence, so the array is rebuilt and reassigned: existing
            // entries keep their order and the burger goes last.
            controller.Drops = controller.Drops.Append(burger).ToArray();
        }
    }
}

/// <summary>
/// Most enemy factories start from Body, which gives the shared walking rig, then move, add or
/// replace parts. The hazards, props and doors build their own roots, kept inactive until every
/// field is set.
/// </summary>
public static class Enemies
{
    /// <summary>
    /// LayerMask.NameToLayer returns -1 for a name that is not a defined layer, so every name
    /// passed here must exist in the project's layer list.
    /// </summary>
    public static int Layer(string name)
    {
        return LayerMask.NameToLayer(name);
    }

    /// <summary>
    /// A grabbable food template: a Rigidbody so it falls, a 0.2 box collider, Grabbable and Food
    /// behaviours, and an empty Model child where its art goes.
    /// </summary>
    public static GameObject Food(string name)
    {
        GameObject pickup = Engine.CreatePrefab(name);
        pickup.AddComponent<Rigidbody>();
        pickup.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        pickup.AddComponent<Grabbable>();
        pickup.AddComponent<Food>();
        BaseScene.Child(pickup, "Model");
        return pickup;
    }

    /// <summary>
    /// The head height that Arena gives the camera and that Claymore aims its muzzles at, so the
    /// claymore's shots meet the head of a player standing in its gap.
    /// </summary>
    public const float EyeHeight = 1.6f;

    // A hand-built arena whose floor is under the player's body, with the head (what enemies aim at)
    // at eye height above it: floor, drop container and scan origin at the centre; the map registers
    // itself (MapStatic.OnEnable) and the game scans its grids on the next frame. Positions in it are local.
    public static MapStatic Arena(string name = "EnemyArena")
    {
        // Runs before the map is enabled, so areas placed in the arena can find the body trigger
        // by name.
        PlayerBody();
        GameController controller = BaseScene.Controller;
        // Puts the eye EyeHeight above its parent, the camera rig, which is the head height the
        // arena is laid out for.
        controller.MainCamera.transform.localPosition = new Vector3(0, EyeHeight, 0);
        GameObject arena = new GameObject(name);
        // The arena stays inactive while its parts and MapStatic fields are set. MapStatic's
        // OnEnable, which registers the map, therefore runs only at the SetActive(true) at the
        // end, with everything in place.
        arena.SetActive(false);
        CapsuleCollider body = controller.movecap;
        // The bottom of the movement capsule in world height is its object's y, plus its centre's
        // y, minus half its height. For example, an object at y 0 with centre y 1 and height 2
        // gives feet at 0.
        float feet = body.transform.position.y + body.center.y - body.height * 0.5f;
        // The arena's origin sits at those feet, so a local height in it is a height above the
        // floor the player stands on.
        arena.transform.position = new Vector3(0, feet, 0);
        GameObject floor = BaseScene.Child(arena, "Floor");
        // The floor box is 0.2 thick and centred 0.1 down, so its top face lies exactly at the
        // arena's origin. It reaches 20 out from the centre each way.
        floor.transform.localPosition = new Vector3(0, -0.1f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 0.2f, 40f);
        MapStatic map = arena.AddComponent<MapStatic>();
        map.MapName = name;
        map.MapScale = 12;
        map.AddToTime = false;
        map.ManuallyCreatedDropContainer = BaseScene.Child(arena, "Drops");
        map.MapScanOrigin = BaseScene.Child(arena, "ScanOrigin").transform;
        arena.SetActive(true);
        return map;
    }

    // The trigger on the player's body that areas (HeliStartArea, StaticMapArea) look for by name,
    // where the base scene has none yet.
    public static void PlayerBody()
    {
        GameObject body = BaseScene.Controller.movecap.gameObject;
        // The lookup by child name means repeated calls, such as one per Arena, add the trigger
        // only once.
        if (body.transform.Find("PlayerBodyCapsule") == null)
        {
            GameObject bodyCapsule = Part(body, "PlayerBodyCapsule", Vector3.zero);
            bodyCapsule.layer = Layer("PlayerWorldCollider");
            CapsuleCollider capsule = bodyCapsule.AddComponent<CapsuleCollider>();
            // Centre and height are copied from the movement capsule, so the trigger covers the
            // same span as the body. Its radius stays at the collider's default, and later changes
            // to the movement capsule are not followed.
            capsule.center = BaseScene.Controller.movecap.center;
            capsule.height = BaseScene.Controller.movecap.height;
            // Being a trigger, it reports overlaps without taking part in collisions.
            capsule.isTrigger = true;
        }
    }

    // Places an enemy as the map generator does: a clone, listed in the map's enemies (positions in
    // the map).
    public static GameObject Spawn(GameObject prefab, Vector3 position, Vector3 lookAt)
    {
        // Object.Instantiate clones the template, so each spawn is its own enemy and the prefab
        // stays untouched for later spawns.
        GameObject enemy = Object.Instantiate(prefab);
        // The position is an offset added to the map's origin in world axes, not rotated with the
        // map. A map at (0, 2, 0) and position (3, 0, 4) put the enemy at (3, 2, 4).
        enemy.transform.position = GlobalGameInfo.Instance.Map.transform.position + position;
        // The facing drops its height, so the enemy stands upright. Position (0, 0, 0) and lookAt
        // (3, 1.6, 4) give (3, 0, 4), normalized to (0.6, 0, 0.8). lookAt must differ from
        // position across the floor, or the facing has no direction.
        Vector3 facing = lookAt - position;
        facing.y = 0;
        enemy.transform.forward = facing.normalized;
        // Only clones with a Damageable on their root go into the map's Enemies list; any other
        // clone is placed but not listed.
        Damageable damageable = enemy.GetComponent<Damageable>();
        if (damageable != null)
        {
            GlobalGameInfo.Instance.Map.Enemies.Add(damageable);
        }
        return enemy;
    }

    /// <summary>
    /// Bullet templates fly without gravity along whatever velocity their shooter gives them, and
    /// carry BaseDamage, which is 1 unless given.
    /// </summary>
    public static GameObject Bullet(string name, int damage = 1)
    {
        GameObject bullet = Engine.CreatePrefab(name);
        bullet.AddComponent<Rigidbody>().useGravity = false;
        bullet.AddComponent<BulletController>().BaseDamage = damage;
        return bullet;
    }

    /// <summary>
    /// Part builds on Child, so the new object is active unless its caller deactivates it.
    /// </summary>
    public static GameObject Part(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject part = BaseScene.Child(parent, name);
        part.transform.localPosition = localPosition;
        return part;
    }

    // A walking body: capsule on the navigation layer (what sight rays and steering see), a hit box
    // for the player's bullets, Rigidbody, Damageable (its kill counted for the weapon, as the
    // helicopter counts its last), MapNavigator with Seeker, voice, eye, muzzle. A flying one has a
    // sphere and no gravity.
    public static GameObject Body<T>(string name, SaveFile.EnemyIDCode id, int health, bool flying = false, bool sphere = false) where T : EnemyController
    {
        // Each call makes a new template named after the kind, so two kinds never share parts or
        // clips.
        GameObject enemy = Engine.CreatePrefab(name);
        enemy.layer = Layer("NavigationCollider");
        // A flying body gets a sphere centred on its pivot. A grounded sphere (sphere true, flying
        // false) is lifted by its radius so its bottom rests at the pivot: radius 0.4 with centre
        // y 0.4 spans 0 to 0.8.
        if (flying || sphere)
        {
            SphereCollider ball = enemy.AddComponent<SphereCollider>();
            ball.radius = 0.4f;
            ball.center = new Vector3(0, flying ? 0f : 0.4f, 0);
        }
        else
        {
            // A walker gets a capsule from 0 to 2 above the pivot (centre 1, height 2), so the
            // pivot is at its feet.
            CapsuleCollider body = enemy.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0, 1, 0);
            body.radius = 0.4f;
            body.height = 2f;
        }
        // Gravity is on only for non-flying bodies; JetPacker switches it off afterwards, though
        // it is built as a walker.
        enemy.AddComponent<Rigidbody>().useGravity = !flying;
        // The hit box spans 0.1 to 1.9 above the pivot for every kind, flying ones included.
        // Factories such as SpiderTank and SewerRat leave it as it is.
        GameObject hitBox = Part(enemy, "HitBox", new Vector3(0, 1, 0));
        hitBox.layer = Layer("EnemyDamageCollider");
        hitBox.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
        Damageable damageable = enemy.AddComponent<Damageable>();
        damageable.MaxHealth = health;
        damageable.AddToWeaponKillCount = true;
        // This one AudioSource is shared. Damageable plays death clips on it, the controller's
        // voice takes it below, and the footstep helpers fetch it with GetComponent, so it must be
        // added before any of them.
        damageable.Audio = enemy.AddComponent<AudioSource>();
        // Each list holds one clip named after the kind, e.g. SoldierDeath; the Agro and Idle
        // lists below follow the same pattern.
        damageable.DeathSounds = new[] { new AudioClip(name + "Death", 1f) };
        enemy.AddComponent<Seeker>();
        MapNavigator navigator = enemy.AddComponent<MapNavigator>();
        navigator.GraphIndex = 2;
        // NoGravity follows flying, matching the Rigidbody's gravity setting above.
        navigator.NoGravity = flying;
        // T is added after Damageable, Seeker and MapNavigator, so those components already exist
        // on the object when the controller is added.
        T controller = enemy.AddComponent<T>();
        controller.IDCode = id;
        controller.VoiceAudio = enemy.GetComponent<AudioSource>();
        controller.AgroSounds = new[] { new AudioClip(name + "Agro", 1f) };
        controller.IdleSounds = new[] { new AudioClip(name + "Idle", 1f) };
        // Angry idling reuses the same array as idling rather than a copy, so changing an element
        // of one changes the other.
        controller.AngryIdleSounds = controller.IdleSounds;
        // Eye and muzzle are placed for a standing body, 1.6 and 1.3 up; flying and low kinds move
        // them afterwards.
        controller.EyePosition = Part(enemy, "Eye", new Vector3(0, 1.6f, 0.3f)).transform;
        controller.BulletExitPoint = Part(enemy, "Muzzle", new Vector3(0, 1.3f, 0.5f)).transform;
        // Each call makes a new bullet prefab named after the kind. A kind can therefore change
        // its own bullet's damage, as RailStalker does, without touching any other.
        controller.BulletObject = Bullet(name + "Bullet");
        // These aiming and timing values (speed 20, miss factor 0, reaction times 0.2, 100 bonus
        // points) hold for each Body kind unless its factory changes them.
        controller.BulletSpeed = 20f;
        controller.MissFactor = 0f;
        controller.InitialReactionTime = 0.2f;
        controller.ReactionTime = 0.2f;
        controller.BonusPointsOnDeath = 100f;
        return enemy;
    }

    public static GameObject SecurityRobot()
    {
        GameObject robot = Body<SecurityRobotController>("SecurityRobot", SaveFile.EnemyIDCode.BlueSecurity, 4);
        SecurityRobotController controller = robot.GetComponent<SecurityRobotController>();
        // The turret base sits 1 up, and the gun 0.3 above it as its child, so the gun turns with
        // the base.
        controller.TurretBase = Part(robot, "TurretBase", new Vector3(0, 1f, 0));
        controller.TurretGun = Part(controller.TurretBase, "TurretGun", new Vector3(0, 0.3f, 0));
        // Setting parent keeps the muzzle's world position. It stays where Body placed it, at (0,
        // 1.3, 0.5), but now follows the turret gun's turning.
        controller.BulletExitPoint.parent = controller.TurretGun.transform;
        controller.Electricity = Part(robot, "Electricity", Vector3.zero).AddComponent<ParticleSystem>();
        // The gib template carries only a Rigidbody; the single RobotGib entry pairs it with
        // GibSpot, 1 up.
        GameObject gib = Engine.CreatePrefab("RobotGib");
        gib.AddComponent<Rigidbody>();
        GameObject gibSpot = Part(robot, "GibSpot", new Vector3(0, 1f, 0));
        controller.RobotGibs = new[] { new SecurityRobotController.RobotGib { SpawnTransform = gibSpot.transform, GibObject = gib } };
        return robot;
    }

    // A soldier's animator: idle, aim (ShootReady once aiming), shoot, pain and walk states.
    static AnimatorController SoldierAnimator()
    {
        // Each aiming or walking state is entered from Idle when its bool turns true, and left
        // when the same bool turns false. TakeDamage1 can be entered from any state by its
        // parameter, and returns to Idle through a transition with no parameter.
        return new AnimatorController()
            .State("Idle", 1f, true)
            .State("ShootReady", 0.5f, true)
            .State("ShootReadyCrouch", 0.5f, true)
            .State("TakeDamage1", 0.5f)
            .State("Walk", 1f, true)
            .Event("Walk", 0f, "PlaySound")
            .Event("Walk", 0.5f, "PlaySound")
            .Transition("Any", "TakeDamage1", "TakeDamage1")
            .Transition("TakeDamage1", "Idle", null)
            .Transition("Idle", "ShootReady", "TakingAim", true)
            .Transition("Idle", "ShootReadyCrouch", "TakingAimCrouching", true)
            .Transition("Idle", "Walk", "Walking", true)
            .Transition("Walk", "Idle", "Walking", false)
            .Transition("ShootReady", "Idle", "TakingAim", false)
            .Transition("ShootReadyCrouch", "Idle", "TakingAimCrouching", false);
    }

    // Ragdoll limbs: bodies under the root that the enemy switches to physics on death (blank, with
    // no colliders: the stand-in has no layer matrix to keep them from the body's own capsule), the
    // root's RagdollAdjuster, and the limbs' TransformResetters for the kinds whose death resets them.
    static void Limbs(GameObject enemy, bool resetters = true)
    {
        // RagdollAdjuster goes on the root, and the limb bodies are its children at 1.7 (Head),
        // 1.2 (Chest) and 0.5 (Legs) above the pivot.
        enemy.AddComponent<RagdollAdjuster>();
        foreach (string limb in new[] { "Head", "Chest", "Legs" })
        {
            // Any name other than Head or Chest falls through to 0.5, the legs' height.
            GameObject part = Part(enemy, limb, new Vector3(0, limb == "Head" ? 1.7f : limb == "Chest" ? 1.2f : 0.5f, 0));
            part.AddComponent<Rigidbody>();
            // Soldier, Stalker and SpiderTank pass false; the other callers keep the
            // TransformResetters.
            if (resetters)
            {
                part.AddComponent<TransformResetter>();
            }
        }
    }

    // The steps that a soldier's walk raises (PlaySound events).
    static void Footsteps(GameObject soldier)
    {
        // The emitter takes the AudioSource that Body added, so Footsteps must be called on a
        // Body-built object; each step clip is 0.2 long.
        SoldierFootstepEmitter steps = soldier.AddComponent<SoldierFootstepEmitter>();
        steps.FootstepSounds = new[] { new AudioClip("SoldierStep", 0.2f) };
        steps.FootstepSoundSource = soldier.GetComponent<AudioSource>();
    }

    public static GameObject Soldier()
    {
        GameObject soldier = Body<SoldierController>("Soldier", SaveFile.EnemyIDCode.BlueGuard, 3);
        soldier.AddComponent<Animator>().controller = SoldierAnimator();
        SoldierController controller = soldier.GetComponent<SoldierController>();
        // The weapon is an empty part 0.3 to the right, 1.2 up and 0.3 ahead.
        controller.Weapon = Part(soldier, "Weapon", new Vector3(0.3f, 1.2f, 0.3f));
        Footsteps(soldier);
        Limbs(soldier, false);
        return soldier;
    }

    public static GameObject Drone()
    {
        // Built as flying: a 0.4 sphere centred on the pivot, no gravity, and a navigator with
        // NoGravity.
        GameObject drone = Body<Drone>("Drone", SaveFile.EnemyIDCode.BlueDrone, 2, true);
        Drone controller = drone.GetComponent<Drone>();
        // Eye and muzzle drop from Body's standing heights to the height of the sphere's centre,
        // 0.3 and 0.5 ahead of it.
        controller.EyePosition.localPosition = new Vector3(0, 0, 0.3f);
        controller.BulletExitPoint.localPosition = new Vector3(0, 0, 0.5f);
        controller.HoverSection = Part(drone, "HoverSection", Vector3.zero);
        controller.DeadDrone = Engine.CreatePrefab("DeadDrone");
        return drone;
    }

    /// <summary>
    /// An Explosion template holding its blast radius (Range) and its damage.
    /// </summary>
    public static GameObject Explosion(string name, float range, float damage)
    {
        GameObject explosion = Engine.CreatePrefab(name);
        Explosion blast = explosion.AddComponent<Explosion>();
        blast.Range = range;
        blast.Damage = damage;
        return explosion;
    }

    // Flies at the player and blows up beside it.
    public static GameObject GreenDrone()
    {
        GameObject drone = Body<DroneGreen>("GreenDrone", SaveFile.EnemyIDCode.GreenDrone, 2, true);
        DroneGreen controller = drone.GetComponent<DroneGreen>();
        controller.EyePosition.localPosition = new Vector3(0, 0, 0.3f);
        controller.HoverSection = Part(drone, "HoverSection", Vector3.zero);
        // DeadDrone holds an explosion template (range 3, damage 1) where a plain Drone has a
        // wreck template.
        controller.DeadDrone = Explosion("GreenDroneExplosion", 3f, 1f);
        controller.BlowupSound = new AudioClip("Blowup", 2f);
        // The navigator's speed is set after Body has created the navigator.
        drone.GetComponent<MapNavigator>().TravelSpeed = 4f;
        return drone;
    }

    // The pistol soldier: aims (IsReady), fires (Fire), reloads with its events, flinches in pain.
    static AnimatorController PistolSoldierAnimator()
    {
        // Each call builds a new controller, so the pistol-carrying kinds (JetPacker,
        // PistolSoldier, Accountant) never share one. Reload plays its sound at 0.2 and finishes
        // at 0.9, before the clip's end at 1.
        AnimatorController animator = new AnimatorController()
            .State("Idle", 1f, true)
            .State("ShootReadyPistol", 0.5f, true)
            .State("FirePistol", 0.3f)
            .State("Reload", 1f)
            .Event("Reload", 0.2f, "PlayReloadSound")
            .Event("Reload", 0.9f, "FinishReloading")
            .State("WalkPistol", 1f, true)
            .Event("WalkPistol", 0f, "PlaySound")
            .Event("WalkPistol", 0.5f, "PlaySound");
        // The two pain states are built alike. Each sets SetInPain to 1 at its start and back to 0
        // at 0.45, just before the 0.5 clip ends. Each is entered from any state by its own
        // parameter and returns to Idle.
        foreach (string pain in new[] { "TakeDamage1", "TakeDamage2" })
        {
            animator.State(pain, 0.5f).Event(pain, 0f, "SetInPain", 1).Event(pain, 0.45f, "SetInPain", 0)
                .Transition("Any", pain, pain).Transition(pain, "Idle", null);
        }
        // Aiming is one bool in both directions. FirePistol and Reload are entered only from
        // ShootReadyPistol, and return to it through transitions with no parameter.
        return animator
            .Transition("Idle", "ShootReadyPistol", "IsReady", true)
            .Transition("ShootReadyPistol", "Idle", "IsReady", false)
            .Transition("ShootReadyPistol", "FirePistol", "Fire")
            .Transition("FirePistol", "ShootReadyPistol", null)
            .Transition("ShootReadyPistol", "Reload", "Reload")
            .Transition("Reload", "ShootReadyPistol", null)
            .Transition("Idle", "WalkPistol", "IsWalking", true)
            .Transition("WalkPistol", "Idle", "IsWalking", false);
    }

    // Hovers on its jet pack at a wandering height and fires its pistol like the pistol soldier.
    public static GameObject JetPacker()
    {
        // Built as a walker (capsule, standing hit box), then freed from gravity on both the
        // Rigidbody and the navigator, so it hovers without a sphere.
        GameObject jetPacker = Body<JetPacker>("JetPacker", SaveFile.EnemyIDCode.BoosterBruce, 3);
        jetPacker.GetComponent<Rigidbody>().useGravity = false;
        jetPacker.GetComponent<MapNavigator>().NoGravity = true;
        jetPacker.AddComponent<Animator>().controller = PistolSoldierAnimator();
        JetPacker controller = jetPacker.GetComponent<JetPacker>();
        controller.Weapon = Part(jetPacker, "Weapon", new Vector3(0.3f, 1.2f, 0.3f));
        // It reloads after 3 shots, as Accountant does; PistolSoldier reloads after 2.
        controller.ReloadAfterShots = 3;
        controller.ReloadSound = new AudioClip("Reload", 0.5f);
        controller.HeightModulator.Speed = 1.5f;
        controller.HeightModulator.Variation = 0.5f;
        // The pack rides on the back, 1.2 up and 0.3 behind, with its own AudioSource, Rigidbody
        // and a Flame particle child, all in place before JetPack is added.
        GameObject pack = Part(jetPacker, "JetPack", new Vector3(0, 1.2f, -0.3f));
        pack.AddComponent<AudioSource>();
        pack.AddComponent<Rigidbody>();
        Part(pack, "Flame", Vector3.zero).AddComponent<ParticleSystem>();
        controller.AttachedJetPack = pack.AddComponent<JetPack>();
        controller.AttachedJetPack.ShutDownClip = new AudioClip("JetPackOff", 1f);
        Limbs(jetPacker);
        return jetPacker;
    }

    public static GameObject PistolSoldier()
    {
        // PurpleGuard code, health 3, the pistol animator, and a reload after every 2 shots.
        GameObject soldier = Body<SoldierControllerReworked>("PistolSoldier", SaveFile.EnemyIDCode.PurpleGuard, 3);
        soldier.AddComponent<Animator>().controller = PistolSoldierAnimator();
        SoldierControllerReworked controller = soldier.GetComponent<SoldierControllerReworked>();
        controller.Weapon = Part(soldier, "Weapon", new Vector3(0.3f, 1.2f, 0.3f));
        controller.ReloadAfterShots = 2;
        controller.ReloadSound = new AudioClip("Reload", 0.5f);
        Footsteps(soldier);
        Limbs(soldier);
        return soldier;
    }

    // Turns its part about the axis toward the Axis child so the Facing child points at the target.
    public static RotateTowards Rotator(GameObject part, Vector3 axis)
    {
        // The Axis child sits at the given offset, so Vector3.up makes the part yaw and
        // Vector3.right makes it pitch. The Facing child, one unit forward, marks the direction
        // the part aims.
        RotateTowards rotator = part.AddComponent<RotateTowards>();
        rotator.AxisDirection = Part(part, "Axis", axis).transform;
        rotator.FacingDirection = Part(part, "Facing", Vector3.forward).transform;
        // Every rotator starts with a turn rate of 360 and AutoUpdate on; GunCamera switches
        // AutoUpdate off for its head.
        rotator.RotationSpeed = 360f;
        rotator.AutoUpdate = true;
        return rotator;
    }

    // A walker with a turning upper body and two guns that pitch, firing from each in turn; its walk
    // raises its steps and the sway's turn sounds.
    public static GameObject Stalker<T>(string name, SaveFile.EnemyIDCode id) where T : Stalker
    {
        // Both stalker kinds get health 5, and T is the controller that Body added.
        GameObject stalker = Body<T>(name, id, 5);
        // Each 1-long walk cycle calls TurnLeft, FootStep, TurnRight and FootStep at quarter
        // steps, so sway sounds and steps alternate.
        stalker.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true).State("Walk", 1f, true)
            .Event("Walk", 0f, "TurnLeft").Event("Walk", 0.25f, "FootStep")
            .Event("Walk", 0.5f, "TurnRight").Event("Walk", 0.75f, "FootStep")
            .Transition("Idle", "Walk", "IsWalking", true).Transition("Walk", "Idle", "IsWalking", false);
        StalkerFootStepController steps = stalker.AddComponent<StalkerFootStepController>();
        steps.FootstepSounds = new[] { new AudioClip("StalkerStep", 0.3f) };
        steps.FootstepSoundSource = stalker.GetComponent<AudioSource>();
        steps.FootStepPitchRandomizer = stalker.AddComponent<PitchRandomizer>();
        StalkerLeftRightRotateController turns = stalker.AddComponent<StalkerLeftRightRotateController>();
        // The turn sounds play on the same AudioSource as the footsteps.
        turns.TurnSource = steps.FootstepSoundSource;
        turns.LeftTurnSound = new AudioClip("StalkerTurnLeft", 0.3f);
        turns.RightTurnSound = new AudioClip("StalkerTurnRight", 0.3f);
        T controller = stalker.GetComponent<T>();
        // The upper body yaws 1.3 up. Each gun is its child, 0.4 to one side, and pitches about
        // its own right axis, so a gun's aim is the upper body's yaw plus the gun's own pitch.
        GameObject upper = Part(stalker, "Upper", new Vector3(0, 1.3f, 0));
        controller.MainBodyRotator = Rotator(upper, Vector3.up);
        GameObject left = Part(upper, "LeftGun", new Vector3(-0.4f, 0, 0));
        GameObject right = Part(upper, "RightGun", new Vector3(0.4f, 0, 0));
        controller.LeftGunRotator = Rotator(left, Vector3.right);
        controller.RightGunRotator = Rotator(right, Vector3.right);
        // Each muzzle is 0.5 ahead on its gun, so it moves with both rotations; Body's own
        // BulletExitPoint is left where it was.
        controller.BulletExitPointLeft = Part(left, "MuzzleLeft", new Vector3(0, 0, 0.5f)).transform;
        controller.BulletExitPointRight = Part(right, "MuzzleRight", new Vector3(0, 0, 0.5f)).transform;
        controller.Smoke = Part(stalker, "Smoke", Vector3.up);
        controller.Sparks = Part(stalker, "Sparks", Vector3.up);
        controller.Electricity = Part(stalker, "Electricity", Vector3.up);
        // The three damage effects start hidden.
        foreach (GameObject effect in new[] { controller.Smoke, controller.Sparks, controller.Electricity })
        {
            effect.SetActive(false);
        }
        // The renderer goes on the same object as the MaterialChanger, whose NewMaterial is
        // Busted.
        upper.AddComponent<MeshRenderer>();
        controller.BustedMaterialChanger = upper.AddComponent<MaterialChanger>();
        controller.BustedMaterialChanger.NewMaterial = new Material("Busted");
        Limbs(stalker, false);
        return stalker;
    }

    public static GameObject Stalker()
    {
        return Stalker<Stalker>("Stalker", SaveFile.EnemyIDCode.BlueStalker);
    }

    // Holds its targeting laser on the player, beeping faster, then fires its rail shot.
    public static GameObject RailStalker()
    {
        GameObject stalker = Stalker<RailStalker>("RailStalker", SaveFile.EnemyIDCode.OrangeStalker);
        RailStalker controller = stalker.GetComponent<RailStalker>();
        // The targeting laser starts at the right gun's muzzle, so it turns and pitches with that
        // gun.
        controller.TargetLaserOrigin = controller.BulletExitPointRight;
        controller.TargetAudioSource = Part(stalker, "TargetBeep", Vector3.up).AddComponent<AudioSource>();
        // The laser template is built the same way as the Laser helper further down: a LaserBeam
        // with beam and segment templates.
        controller.TargetLaserPrefab = Engine.CreatePrefab("TargetLaser");
        LaserBeam beam = controller.TargetLaserPrefab.AddComponent<LaserBeam>();
        beam.LaserObject = Engine.CreatePrefab("TargetLaserBeam");
        beam.LaserSegment = Engine.CreatePrefab("TargetLaserSegment");
        controller.ReactTime = 1f;
        // This changes only the RailStalker's own bullet template, which Body made fresh, raising
        // its damage from 1 to 2.
        controller.BulletObject.GetComponent<BulletController>().BaseDamage = 2;
        return stalker;
    }

    // Walks up to the player and swings: the swing's events slide it forward into the player.
    public static GameObject SlimeGuy()
    {
        // KANi code, also used by LobbySecurityBot, with health 4.
        GameObject slime = Body<SlimeGuy>("SlimeGuy", SaveFile.EnemyIDCode.KANi, 4);
        // The swing lasts 1.2: SlideForward at 0.4, StopSliding at 0.8 and EndSwing at its end.
        // The Swing and Idle parameters can each cut in from any state.
        slime.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true)
            .State("Swing", 1.2f)
            .Event("Swing", 0.4f, "SlideForward")
            .Event("Swing", 0.8f, "StopSliding")
            .Event("Swing", 1.2f, "EndSwing")
            .Transition("Any", "Swing", "Swing")
            .Transition("Swing", "Idle", null)
            .Transition("Any", "Idle", "Idle");
        // The sleep child starts hidden.
        slime.GetComponent<SlimeGuy>().SleepAnimation = Part(slime, "Sleep", Vector3.zero);
        slime.GetComponent<SlimeGuy>().SleepAnimation.SetActive(false);
        Limbs(slime);
        return slime;
    }

    // The ball that the player's bullets hit (their masks leave out the navigation layer).
    static void HitBox(GameObject parent, float radius)
    {
        // Only this sphere is on EnemyDamageCollider; the owner's own collider stays on the
        // navigation layer.
        GameObject hitBox = Part(parent, "HitBox", Vector3.zero);
        hitBox.layer = Layer("EnemyDamageCollider");
        hitBox.AddComponent<SphereCollider>().radius = radius;
    }

    // A ceiling camera (a bonus enemy): scans, turns to the player and fires bursts.
    public static GameObject GunCamera()
    {
        // Built without Body, so none of Body's parts or defaults apply, and each field it uses is
        // set here.
        GameObject camera = Engine.CreatePrefab("GunCamera");
        camera.layer = Layer("NavigationCollider");
        // Two 0.3 spheres: one on the navigation layer, and one on the damage layer that bullets
        // hit.
        camera.AddComponent<SphereCollider>().radius = 0.3f;
        HitBox(camera, 0.3f);
        camera.AddComponent<Damageable>().MaxHealth = 2;
        // The scan loops over 4, with the turn sound at 1 and the end-of-travel sound at 2. Fire
        // is a 0.1 state that returns to Scan, and Die can be entered from anything.
        camera.AddComponent<Animator>().controller = new AnimatorController()
            .State("Scan", 4f, true)
            .Event("Scan", 1f, "PlayTurnSound")
            .Event("Scan", 2f, "PlayEndOfTravelSound")
            .State("Fire", 0.1f)
            .State("Die", 1f)
            .Transition("Any", "Fire", "Fire")
            .Transition("Fire", "Scan", null)
            .Transition("Any", "Die", "Die");
        camera.AddComponent<AnimationStateManager>();
        GunCamera controller = camera.AddComponent<GunCamera>();
        // The pivot yaws and the head beneath it pitches. The head's rotator has AutoUpdate off,
        // and the pivot lists it as a child rotator to update.
        GameObject pivot = Part(camera, "Pivot", Vector3.zero);
        controller.PivotRotator = Rotator(pivot, Vector3.up);
        GameObject head = Part(pivot, "Head", Vector3.zero);
        controller.CameraRotator = Rotator(head, Vector3.right);
        controller.CameraRotator.AutoUpdate = false;
        controller.PivotRotator.UpdateChildren = true;
        controller.PivotRotator.ChildRotators = new[] { controller.CameraRotator };
        // Eye and muzzle ride on the turning head, while EyeActual and MuzzleActual sit at the
        // root's origin and do not turn.
        controller.CameraEye = Part(head, "Eye", new Vector3(0, 0, 0.35f)).transform;
        controller.BulletExitPoint = Part(head, "Muzzle", new Vector3(0, -0.1f, 0.4f)).transform;
        controller.CameraEyeActual = Part(camera, "EyeActual", Vector3.zero).transform;
        controller.BulletExitPointActual = Part(camera, "MuzzleActual", Vector3.zero).transform;
        controller.BulletObject = Bullet("GunCameraBullet");
        controller.BulletSpeed = 20f;
        controller.GunCameraAudio = camera.AddComponent<AudioSource>();
        controller.GunCameraAlarm = Part(camera, "Alarm", Vector3.zero).AddComponent<AudioSource>();
        controller.GunCameraRenderer = head.AddComponent<MeshRenderer>();
        controller.GreenLightRenderer = Part(head, "GreenLight", Vector3.zero).AddComponent<MeshRenderer>();
        controller.RedLightRenderer = Part(head, "RedLight", Vector3.zero).AddComponent<MeshRenderer>();
        controller.DeathMaterial = new Material("GunCameraDead");
        // These fields are set by name through reflection. Type.GetField(string) finds only public
        // fields and returns null for a missing name, so a renamed field makes SetValue throw here
        // at run time rather than fail to compile.
        foreach (string clip in new[] { "TurnSound", "EndOfTravelSound", "UnawareIdleSound", "AwareIdleSound", "NoticeSound", "DeathSound" })
        {
            typeof(GunCamera).GetField(clip).SetValue(controller, new AudioClip(clip, 0.5f));
        }
        foreach (string effect in new[] { "FlashingLight", "Smoke", "Sparks", "Electricity" })
        {
            // Each effect is a new ParticleSystem on its own part at the root.
            typeof(GunCamera).GetField(effect).SetValue(controller, Part(camera, effect, Vector3.zero).AddComponent<ParticleSystem>());
        }
        return camera;
    }

    // Drives about, backs off what its scanner finds, turns; shot, it bursts (its Die clip's event).
    public static GameObject CleanerBot()
    {
        // Also built without Body: EnemyCollider layer, a flat 0.6 by 0.3 box, a gravity-free
        // Rigidbody and 1 health.
        GameObject bot = Engine.CreatePrefab("CleanerBot");
        bot.layer = Layer("EnemyCollider");
        bot.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.6f);
        bot.AddComponent<Rigidbody>().useGravity = false;
        bot.AddComponent<Damageable>().MaxHealth = 1;
        // The death clip raises Explode at 0.5, its end, so the burst waits for the clip to
        // finish.
        bot.AddComponent<Animator>().controller = new AnimatorController()
            .State("Drive", 1f, true)
            .State("Die", 0.5f)
            .Event("Die", 0.5f, "Explode")
            .Transition("Any", "Die", "Die");
        CleanerBot controller = bot.AddComponent<CleanerBot>();
        // The scanner sits 0.8 ahead on Ignore Raycast, so rays pass through it. Its trigger box,
        // centred on the scanner, is 30 wide, 10 high and 10 deep.
        GameObject scanner = Part(bot, "Scanner", new Vector3(0, 0, 0.8f));
        scanner.layer = Layer("Ignore Raycast");
        controller.ScannerBox = scanner.AddComponent<BoxCollider>();
        controller.ScannerBox.size = new Vector3(30f, 10f, 10f);
        controller.ScannerBox.isTrigger = true;
        controller.BrokenSelf = Engine.CreatePrefab("BrokenCleanerBot");
        controller.SpeakerAudio = bot.AddComponent<AudioSource>();
        // There are two audio sources: the speaker's on the body and the cleaner's on the scanner.
        controller.CleanerAudio = scanner.AddComponent<AudioSource>();
        controller.IdleSounds = new[] { new AudioClip("CleanerIdle", 1f) };
        controller.BumpSounds = new[] { new AudioClip("CleanerBump", 1f) };
        controller.SpeakerDeath = new AudioClip("SpeakerDeath", 1f);
        controller.CleanerDeath = new AudioClip("CleanerDeath", 1f);
        return bot;
    }

    // A spray of particles that hurts what it reaches (SlimeDamage), off until played.
    public static ParticleSystem Spray(GameObject parent, string name, Vector3 localPosition, float range)
    {
        // The particle speed is the range and the lifetime is 1, so unslowed particles travel
        // range units: 4 for the rat, 6 for the hazmat guy.
        GameObject spray = Part(parent, name, localPosition);
        ParticleSystem particles = spray.AddComponent<ParticleSystem>();
        // It is off on awake and loops, so it runs from whatever plays it until that stops it.
        particles.playOnAwake = false;
        particles.loop = true;
        // Collision messages tell SlimeDamage, on the same object, what the particles hit.
        particles.sendCollisionMessages = true;
        particles.startLifetime = 1f;
        particles.startSpeed = range;
        spray.AddComponent<SlimeDamage>();
        return particles;
    }

    // Runs at the player and, close by, spits: its model's Spit clip starts and ends the vomit.
    public static GameObject SewerRat()
    {
        // A grounded sphere body (radius 0.4, centre 0.4) with health 2, under the Rat code.
        GameObject rat = Body<SewerRat>("SewerRat", SaveFile.EnemyIDCode.Rat, 2, false, true);
        rat.AddComponent<PitchRandomizer>();
        SewerRat controller = rat.GetComponent<SewerRat>();
        // The eye drops to 0.5 to suit the low body.
        controller.EyePosition.localPosition = new Vector3(0, 0.5f, 0.3f);
        // The renderer and animator go on the Model child, so Spit's events reach components on
        // that child, such as the VomitController added next.
        GameObject model = Part(rat, "Model", Vector3.zero);
        model.AddComponent<SkinnedMeshRenderer>();
        // Spit calls StartVomit at 0.3, StopVomit at 1.2 and ResumeHunt at 1.5, its end, then goes
        // on to Run. Idle and Run switch on the IsRunning bool.
        model.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true)
            .State("Run", 0.5f, true)
            .State("Spit", 1.5f)
            .Event("Spit", 0.3f, "StartVomit")
            .Event("Spit", 1.2f, "StopVomit")
            .Event("Spit", 1.5f, "ResumeHunt")
            .Transition("Any", "Spit", "Spit")
            .Transition("Spit", "Run", null)
            .Transition("Idle", "Run", "IsRunning", true)
            .Transition("Run", "Idle", "IsRunning", false);
        VomitController vomit = model.AddComponent<VomitController>();
        // A single spray, 0.4 up and 0.4 ahead on the model, reaching 4.
        vomit.VomitEffects = new[] { Spray(model, "RatSlime", new Vector3(0, 0.4f, 0.4f), 4f) };
        // Spat up at the head of a player standing where the rat stops (3 from its eye).
        vomit.VomitEffects[0].transform.localRotation = Quaternion.Euler(-24f, 0, 0);
        controller.InnerMouth = Part(model, "InnerMouth", new Vector3(0, 0.4f, 0.3f));
        controller.SleepAnimation = Part(rat, "Sleep", Vector3.zero);
        controller.SleepAnimation.SetActive(false);
        controller.VomitSounds = new[] { new AudioClip("Vomit", 1f) };
        // The three damage materials and the drool are set by name through reflection, so each
        // name must stay a public field of SewerRat.
        foreach (string level in new[] { "DamageLevel1", "DamageLevel2", "DamageLevel3", "BloodDrool" })
        {
            typeof(SewerRat).GetField(level).SetValue(controller, new Material(level));
        }
        Limbs(rat);
        return rat;
    }

    // Closes in and sprays its virus from the right side (Ready's events); further off, on Hard and
    // up, it throws grenades (Throw's events).
    public static GameObject HazmatGuy()
    {
        // Health 4, under the Hazmat code.
        GameObject hazmat = Body<HazmatGuy>("HazmatGuy", SaveFile.EnemyIDCode.Hazmat, 4);
        // Ready loops and calls VirusOn at 0.2; dropping IsReady passes through Unready, whose
        // VirusOff at its start ends the spray before Idle. Throw shows the grenade at 0.2 and
        // throws it at 0.6. Both damage states freeze it at their start and unfreeze it at their
        // end, 0.6.
        hazmat.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true)
            .State("Walk", 1f, true)
            .State("Run", 0.6f, true)
            .State("Ready", 1f, true)
            .Event("Ready", 0.2f, "VirusOn")
            .State("Unready", 0.3f)
            .Event("Unready", 0f, "VirusOff")
            .State("Throw", 1f)
            .Event("Throw", 0.2f, "ShowGrenade")
            .Event("Throw", 0.6f, "ThrowGrenade")
            .State("Damage1", 0.6f).Event("Damage1", 0f, "Freeze").Event("Damage1", 0.6f, "Unfreeze")
            .State("Damage2", 0.6f).Event("Damage2", 0f, "Freeze").Event("Damage2", 0.6f, "Unfreeze")
            .Transition("Any", "Throw", "Throw").Transition("Throw", "Idle", null)
            .Transition("Any", "Damage1", "Damage1").Transition("Damage1", "Idle", null)
            .Transition("Any", "Damage2", "Damage2").Transition("Damage2", "Idle", null)
            .Transition("Idle", "Ready", "IsReady", true).Transition("Ready", "Unready", "IsReady", false)
            .Transition("Unready", "Idle", null)
            .Transition("Idle", "Walk", "IsWalking", true).Transition("Walk", "Idle", "IsWalking", false)
            .Transition("Idle", "Run", "IsRunning", true).Transition("Run", "Idle", "IsRunning", false);
        HazmatGuy controller = hazmat.GetComponent<HazmatGuy>();
        // RightSide is the origin of every jet: 0.3 right, 1.3 up and 0.3 ahead.
        controller.RightSide = Part(hazmat, "RightSide", new Vector3(0.3f, 1.3f, 0.3f)).transform;
        // The spray fans out (one ray per jet), tipped up to the head of a player at its reach.
        controller.Virus = new ParticleSystem[5];
        for (int i = 0; i < 5; i++)
        {
            controller.Virus[i] = Spray(controller.RightSide.gameObject, "HazmatSlime", Vector3.zero, 6f);
            // The yaw (i - 2) × 2 gives -4, -2, 0, 2 and 4 degrees across the five jets, and the
            // pitch of -3 tips each one up.
            controller.Virus[i].transform.localRotation = Quaternion.Euler(-3f, (i - 2) * 2f, 0);
        }
        // The spray's sound comes from the same RightSide point.
        controller.SprayAudio = controller.RightSide.gameObject.AddComponent<AudioSource>();
        // A grenade held in the hand, 0.3 right and 1.5 up, kept apart from the thrown template.
        controller.GrenadeModel = Part(hazmat, "GrenadeModel", new Vector3(0.3f, 1.5f, 0));
        controller.GrenadePrefab = Grenade();
        controller.PainOverrideSounds = new[] { new AudioClip("HazmatPain", 1f) };
        controller.DeathMaterial = new Material("HazmatDead");
        Part(hazmat, "Suit", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        GameObject tank = Part(hazmat, "Tank", new Vector3(0, 1.2f, -0.3f));
        tank.AddComponent<Rigidbody>();
        tank.AddComponent<FixedJoint>();
        Limbs(hazmat);
        return hazmat;
    }

    // The hazmat guy's grenade: it sticks where it lands and its fuse leaves a cloud of gas that hurts
    // who stands in it, its hiss swelling and fading with the cloud's time.
    static GameObject Grenade()
    {
        // A 0.05 sphere with a Rigidbody, so it falls and lands.
        GameObject grenade = Engine.CreatePrefab("HazmatGrenade");
        grenade.AddComponent<Rigidbody>();
        grenade.AddComponent<SphereCollider>().radius = 0.05f;
        grenade.AddComponent<AudioSource>();
        grenade.AddComponent<HazmatGrenade>();
        DisappearWithTime fuse = grenade.AddComponent<DisappearWithTime>();
        // The fuse starts stopped; once it counts down, the grenade gives way to ReplaceWith after
        // 1.
        fuse.IsCountingDown = false;
        fuse.TimeUntilDisappear = 1f;
        fuse.ReplaceWith = Engine.CreatePrefab("PoisonGas");
        // The gas is a trigger sphere of radius 2 that lasts 8; its AudioSource starts at volume
        // 0.
        SphereCollider cloud = fuse.ReplaceWith.AddComponent<SphereCollider>();
        cloud.radius = 2f;
        cloud.isTrigger = true;
        fuse.ReplaceWith.AddComponent<PoisonDamageArea>();
        fuse.ReplaceWith.AddComponent<AudioSource>().volume = 0f;
        fuse.ReplaceWith.AddComponent<DisappearWithTime>().TimeUntilDisappear = 8f;
        fuse.ReplaceWith.AddComponent<PoisonGasAudio>();
        return grenade;
    }

    // Walks on its legs, swivels and tilts its turret; charges and fires its cannon (on Easy), or
    // bursts its gun, turn about.
    public static GameObject SpiderTank()
    {
        // Built as a grounded sphere, then enlarged to radius 0.6 with centre 0.6, which keeps the
        // bottom at the pivot. The hit box from Body is left as it is.
        GameObject tank = Body<SpiderTank>("SpiderTank", SaveFile.EnemyIDCode.SpiderTank, 6, false, true);
        tank.GetComponent<SphereCollider>().radius = 0.6f;
        tank.GetComponent<SphereCollider>().center = new Vector3(0, 0.6f, 0);
        // The walk animator sits on a Model child and switches on IsWalking.
        GameObject model = Part(tank, "Model", Vector3.zero);
        model.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true).State("Walk", 1f, true)
            .Transition("Idle", "Walk", "IsWalking", true).Transition("Walk", "Idle", "IsWalking", false);
        SpiderTank controller = tank.GetComponent<SpiderTank>();
        controller.EyePosition.localPosition = new Vector3(0, 0.8f, 0.3f);
        // Swivel yaws 0.9 up, and Tilt beneath it pitches, so the cannon and gun aim with both.
        GameObject swivel = Part(tank, "Swivel", new Vector3(0, 0.9f, 0));
        controller.SwivelRotator = Rotator(swivel, Vector3.up);
        GameObject tilt = Part(swivel, "Tilt", Vector3.zero);
        controller.TiltRotator = Rotator(tilt, Vector3.right);
        // The cannon is 0.6 ahead and the gun 0.2 right and 0.5 ahead, each with its own bullet
        // template, TankShell and TankBullet.
        controller.CanonExitPoint = Part(tilt, "Canon", new Vector3(0, 0, 0.6f)).transform;
        controller.GunExitPoint = Part(tilt, "Gun", new Vector3(0.2f, 0, 0.5f)).transform;
        // Body's muzzle is moved to the turret's height, 0.9 up and 0.6 ahead. It stays on the
        // root, so it does not turn with the turret.
        controller.BulletExitPoint.localPosition = new Vector3(0, 0.9f, 0.6f);
        controller.CanonBulletObject = Bullet("TankShell");
        controller.GunBulletObject = Bullet("TankBullet");
        controller.FloorSmoke = Engine.CreatePrefab("FloorSmoke");
        // The charge effect and its 1.5 clip sit on the tilt, so they follow the cannon.
        controller.ChargeEffect = Part(tilt, "Charge", Vector3.zero).AddComponent<ParticleSystem>();
        controller.ChargeSound = controller.ChargeEffect.gameObject.AddComponent<AudioSource>();
        controller.ChargeSound.clip = new AudioClip("Charge", 1.5f);
        controller.SmokeEffect = Part(tank, "Smoke", Vector3.up);
        controller.ElectricityEffect = Part(tank, "Electricity", Vector3.up);
        // The damage effects start hidden.
        controller.SmokeEffect.SetActive(false);
        controller.ElectricityEffect.SetActive(false);
        Limbs(tank, false);
        return tank;
    }

    // Shoots from behind its shield at range; close in, it drops the shield and leaps (Leap's events).
    public static GameObject LobbySecurityBot()
    {
        // A grounded sphere under the KANi code, with health 5 on the body and a separate 5 on the
        // shield's own Damageable.
        GameObject bot = Body<LobbySecurityBot>("LobbySecurityBot", SaveFile.EnemyIDCode.KANi, 5, false, true);
        // It unfolds from Folded to Idle on UnFold. Leap calls JumpReady at 0.1 and Leap at 0.5,
        // then hands over to the looping InAir until Land, which returns to Idle.
        bot.AddComponent<Animator>().controller = new AnimatorController()
            .State("Folded", 0.5f)
            .State("Idle", 1f, true)
            .State("Walk", 1f, true)
            .State("Leap", 0.6f)
            .Event("Leap", 0.1f, "JumpReady")
            .Event("Leap", 0.5f, "Leap")
            .State("InAir", 1f, true)
            .State("Land", 0.3f)
            .State("Aim", 1f, true, 1)
            .Transition("Folded", "Idle", "UnFold")
            .Transition("Idle", "Walk", "IsWalking", true).Transition("Walk", "Idle", "IsWalking", false)
            .Transition("Any", "Leap", "Leap").Transition("Leap", "InAir", null)
            .Transition("Any", "Land", "Land").Transition("Land", "Idle", null);
        LobbySecurityBot controller = bot.GetComponent<LobbySecurityBot>();
        controller.EyePosition.localPosition = new Vector3(0, 0.7f, 0.2f);
        controller.LeftEye = Part(bot, "LeftEye", new Vector3(-0.2f, 0.9f, 0.4f)).transform;
        controller.RightEye = Part(bot, "RightEye", new Vector3(0.2f, 0.9f, 0.4f)).transform;
        GameObject swivel = Part(bot, "Swivel", new Vector3(0, 0.9f, 0));
        controller.SwivelRotator = Rotator(swivel, Vector3.up);
        GameObject tilt = Part(swivel, "Tilt", Vector3.zero);
        controller.TiltRotator = Rotator(tilt, Vector3.right);
        controller.GunExitPoint = Part(tilt, "Gun", new Vector3(0, 0, 0.7f)).transform;
        controller.BulletExitPoint.localPosition = new Vector3(0, 0.9f, 0.7f);
        // The shield is a 0.8 sphere about the body's middle on EnemyShield, with its own
        // Damageable, renderer and LobbyBotShield, which holds a whole and a cracked material and
        // a flash.
        controller.Shield = Part(bot, "Shield", new Vector3(0, 0.6f, 0));
        controller.Shield.layer = Layer("EnemyShield");
        controller.Shield.AddComponent<SphereCollider>().radius = 0.8f;
        controller.Shield.AddComponent<MeshRenderer>();
        controller.Shield.AddComponent<Damageable>().MaxHealth = 5;
        LobbyBotShield shield = controller.Shield.AddComponent<LobbyBotShield>();
        shield.DamageLevels = new[] { new Material("ShieldWhole"), new Material("ShieldCracked") };
        shield.DamageFlashMaterial = new Material("ShieldFlash");
        // Hidden only after all its components are added.
        controller.Shield.SetActive(false);
        controller.SmokeEffect = Part(bot, "Smoke", Vector3.up);
        controller.ElectricityEffect = Part(bot, "Electricity", Vector3.up);
        controller.SmokeEffect.SetActive(false);
        controller.ElectricityEffect.SetActive(false);
        controller.JumpReadySounds = new[] { new AudioClip("JumpReady", 0.5f) };
        controller.JumpScreams = new[] { new AudioClip("JumpScream", 0.5f) };
        controller.ShieldUp = new AudioClip("ShieldUp", 0.5f);
        controller.ShieldDown = new AudioClip("ShieldDown", 0.5f);
        GameObject antenna = Part(bot, "Antenna", new Vector3(0, 1.3f, 0));
        antenna.AddComponent<Rigidbody>();
        antenna.AddComponent<FixedJoint>();
        return bot;
    }

    // The gold leader: aims (Aim's event readies the gun), strafes and ducks, fires a spread close
    // in, or holds its laser on the player and fires a rail shot from behind its bubble far off.
    public static GameObject Leader()
    {
        // Health 8, under the GoldLeader code.
        GameObject leader = Body<Leader>("Leader", SaveFile.EnemyIDCode.GoldLeader, 8);
        // StrafeSpeed and RunSpeed are integers: 1 or 2 enters Strafe or Run, and 0 leaves it.
        // Duck is entered when DuckClose or DuckFar turns true, and left only when both are false;
        // When adds the second condition.
        leader.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 1f, true)
            .State("Aim", 0.5f, true)
            .Event("Aim", 0.1f, "SetGunReady")
            .State("Shoot", 0.2f)
            .State("Run", 0.6f, true)
            .State("Strafe", 0.6f, true)
            .State("Duck", 1f, true)
            .State("Pain", 0.5f, false, 1)
            .Transition("Idle", "Aim", "IsAiming", true).Transition("Aim", "Idle", "IsAiming", false)
            .Transition("Aim", "Shoot", "TakeShot").Transition("Shoot", "Aim", null)
            .Transition("Aim", "Strafe", "StrafeSpeed", 1).Transition("Aim", "Strafe", "StrafeSpeed", 2)
            .Transition("Strafe", "Aim", "StrafeSpeed", 0)
            .Transition("Aim", "Duck", "DuckClose", true).Transition("Aim", "Duck", "DuckFar", true)
            .Transition("Duck", "Aim", "DuckClose", false).When("DuckFar", false)
            .Transition("Idle", "Run", "RunSpeed", 1).Transition("Idle", "Run", "RunSpeed", 2)
            .Transition("Run", "Idle", "RunSpeed", 0)
            .Transition("Any", "Pain", "TakePain");
        Leader controller = leader.GetComponent<Leader>();
        // Four sight points: left, right, far right (0.8 out) and groin.
        controller.LeftEye = Part(leader, "LeftEye", new Vector3(-0.3f, 1.5f, 0.3f)).transform;
        controller.RightEye = Part(leader, "RightEye", new Vector3(0.3f, 1.5f, 0.3f)).transform;
        controller.FarRightEye = Part(leader, "FarRightEye", new Vector3(0.8f, 1.5f, 0.3f)).transform;
        controller.GroinEye = Part(leader, "GroinEye", new Vector3(0, 0.9f, 0.3f)).transform;
        // Close pellets do 1 damage and the far rail does 2; BulletObject starts as the close
        // pellet.
        controller.CloseProjectile = Bullet("LeaderPellet");
        controller.FarProjectile = Bullet("LeaderRail", 2);
        controller.BulletObject = controller.CloseProjectile;
        // The laser template is built as RailStalker's is.
        controller.LaserPrefab = Engine.CreatePrefab("LeaderLaser");
        LaserBeam beam = controller.LaserPrefab.AddComponent<LaserBeam>();
        beam.LaserObject = Engine.CreatePrefab("LeaderLaserBeam");
        beam.LaserSegment = Engine.CreatePrefab("LeaderLaserSegment");
        controller.LaserWarning = Part(leader, "LaserWarning", Vector3.up).AddComponent<AudioSource>();
        controller.GunObject = Part(leader, "Gun", new Vector3(0.3f, 1.3f, 0.4f));
        GameObject bubble = Part(leader, "Bubble", Vector3.up);
        controller.ShieldBubbleAnimator = bubble.AddComponent<BubbleAnimation>();
        controller.ShieldBubbleAnimator.AnimationObject = Part(bubble, "BubbleModel", Vector3.zero);
        // The bubble model carries two materials, and its LeaderShield two ripple materials of its
        // own.
        controller.ShieldBubbleAnimator.AnimationObject.AddComponent<MeshRenderer>().materials = new[] { new Material("Bubble"), new Material("BubbleRipple") };
        controller.ShieldBubbleAnimator.AnimationObject.AddComponent<LeaderShield>().ShieldAnimMaterials = new[] { new Material("Ripple1"), new Material("Ripple2") };
        controller.LeaderBodyRenderer = Part(leader, "Model", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        controller.LeaderPainMaterial = new Material("LeaderPain");
        controller.PainSounds = new[] { new AudioClip("LeaderPain", 0.5f) };
        // CharacterFacePlayer turns the Spine part, 1.2 up.
        CharacterFacePlayer facing = leader.AddComponent<CharacterFacePlayer>();
        facing.FacingTransform = Part(leader, "Spine", new Vector3(0, 1.2f, 0)).transform;
        GameObject belt = Part(leader, "Belt", new Vector3(0, 1f, 0));
        belt.AddComponent<Rigidbody>();
        belt.AddComponent<FixedJoint>();
        Limbs(leader);
        return leader;
    }

    // The accountant boss: a pistol soldier that keeps its distance behind a shield it carries.
    public static GameObject Accountant()
    {
        // Health 10, marked as a boss.
        GameObject boss = Body<AccountantBoss>("AccountantBoss", SaveFile.EnemyIDCode.Accountant, 10);
        boss.GetComponent<Damageable>().IsBoss = true;
        boss.AddComponent<Animator>().controller = PistolSoldierAnimator();
        AccountantBoss controller = boss.GetComponent<AccountantBoss>();
        controller.Weapon = Part(boss, "Weapon", new Vector3(0.3f, 1.2f, 0.3f));
        controller.ReloadAfterShots = 3;
        controller.ReloadSound = new AudioClip("Reload", 0.5f);
        controller.RightEye = Part(boss, "RightEye", new Vector3(0.3f, 1.6f, 0.3f)).transform;
        controller.Cigar = Part(boss, "Cigar", new Vector3(0, 1.6f, 0.35f));
        controller.InflictSounds = new[] { new AudioClip("Inflict1", 1f), new AudioClip("Inflict2", 1f) };
        controller.ShockSounds = new[] { new AudioClip("Shock", 1f) };
        // The shield is carried at the front left: -0.3 across, 1 up, 0.6 ahead. Its Plate child
        // takes the hits on EnemyShield, with 5 health of its own.
        controller.Shield = Part(boss, "Shield", new Vector3(-0.3f, 1f, 0.6f));
        GameObject plate = Part(controller.Shield, "Plate", Vector3.zero);
        plate.layer = Layer("EnemyShield");
        plate.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.1f);
        plate.AddComponent<Damageable>().MaxHealth = 5;
        OfficeShield grid = plate.AddComponent<OfficeShield>();
        grid.ShieldRenderer = plate.AddComponent<MeshRenderer>();
        // Three grid materials, with the renderer starting on the first.
        grid.ShieldGridMaterials = new[] { new Material("ShieldGrid1"), new Material("ShieldGrid2"), new Material("ShieldGrid3") };
        grid.ShieldRenderer.material = grid.ShieldGridMaterials[0];
        grid.DamageFlashMaterial = new Material("ShieldFlash");
        // AccountantShiled, on the shield root, points back to the boss.
        controller.Shield.AddComponent<AccountantShiled>().Boss = controller;
        Footsteps(boss);
        Limbs(boss);
        return boss;
    }

    /// <summary>
    /// A HeliWaypoint on a new child, at a position local to its parent.
    /// </summary>
    static HeliWaypoint Waypoint(GameObject parent, string name, Vector3 position)
    {
        GameObject point = BaseScene.Child(parent, name);
        point.transform.localPosition = position;
        return point.AddComponent<HeliWaypoint>();
    }

    static AudioClip[] Clips(string name)
    {
        // Two clips per set, named after it: StartClips gives StartClips1 and StartClips2.
        return new[] { new AudioClip(name + "1", 1f), new AudioClip(name + "2", 1f) };
    }

    // The rooftop helicopter of the boss map: it waits at its landing spot until the player walks into
    // its start area, then circles a ring of waypoints about the player, strafes with bombs and
    // shoots; each defeat sends it off to hide while guards come, and the third brings it down.
    public static Helicopter Helicopter(MapStatic map)
    {
        GameObject area = map.gameObject;
        // Made inactive, so its components wake only at the SetActive(true) after the waypoints,
        // with every field set.
        GameObject heli = BaseScene.Child(area, "HelicopterBoss", false);
        // The helicopter starts 6 up and 18 along z from the map's origin.
        heli.transform.localPosition = new Vector3(0, 6, 18);
        heli.layer = Layer("NavigationCollider");
        heli.AddComponent<SphereCollider>().radius = 1.5f;
        HitBox(heli, 1.5f);
        Damageable damageable = heli.AddComponent<Damageable>();
        // Health 3, marked as a boss.
        damageable.MaxHealth = 3;
        damageable.IsBoss = true;
        heli.AddComponent<Animator>().controller = new AnimatorController()
            .State("Closed", 1f, true).State("Open", 1f, true)
            .Transition("Closed", "Open", "IsOpen", true).Transition("Open", "Closed", "IsOpen", false);
        heli.AddComponent<TrackedObjectPhysicsCalculator>();
        Helicopter controller = heli.AddComponent<Helicopter>();
        controller.HeliEngineSource = heli.AddComponent<AudioSource>();
        controller.PilotVoiceSource = Part(heli, "Pilot", Vector3.zero).AddComponent<AudioSource>();
        foreach (string set in new[] { "StartClips", "GiveDamageClips", "TakeDamageClips", "DeathClips", "TauntClips", "SendGuardsClips", "DeadGuardsClips" })
        {
            // The seven line sets are set by name through reflection, each to two clips from
            // Clips, so each name must stay a public field of Helicopter.
            typeof(Helicopter).GetField(set).SetValue(controller, Clips(set));
        }
        controller.HoverSection = Part(heli, "HoverSection", Vector3.zero).transform;
        // The rotor is a child of the hover section, 1.2 up, spinning about up at a speed of 900
        // that varies by 100.
        HelicopterBlades blades = Part(controller.HoverSection.gameObject, "Rotor", new Vector3(0, 1.2f, 0)).AddComponent<HelicopterBlades>();
        blades.SpinAxis = Vector3.up;
        blades.BladesSpeedModulator.Speed = 900f;
        blades.BladesSpeedModulator.Variation = 100f;
        controller.EyePosition = Part(heli, "Eye", new Vector3(0, -0.5f, 1f)).transform;
        controller.BulletExitPoint = Part(heli, "Gun", new Vector3(0, -1f, 1.7f)).transform;
        controller.BulletObject = Bullet("HeliBullet");
        // Its bullets are faster than Body's default of 20, with no miss factor.
        controller.BulletSpeed = 25f;
        controller.MissFactor = 0f;
        // Bombs leave from a hatch 1.6 below, which has its own AudioSource. The bomb template has
        // a 0.1 sphere and a Rigidbody, and its 2-long fuse gives way to a blast of range 2 and
        // damage 1.
        controller.BombLocation = Part(heli, "BombHatch", new Vector3(0, -1.6f, 0)).transform;
        controller.BombLocation.gameObject.AddComponent<AudioSource>();
        controller.BombPrefab = Engine.CreatePrefab("HeliBomb");
        controller.BombPrefab.AddComponent<Rigidbody>();
        controller.BombPrefab.AddComponent<SphereCollider>().radius = 0.1f;
        controller.BombPrefab.AddComponent<AudioSource>();
        DisappearWithTime fuse = controller.BombPrefab.AddComponent<DisappearWithTime>();
        fuse.TimeUntilDisappear = 2f;
        fuse.ReplaceWith = Explosion("HeliBombExplosion", 2f, 1f);
        controller.BombPrefab.AddComponent<HeliBomb>();
        controller.ExplodedHelicopter = Engine.CreatePrefab("ExplodedHelicopter");
        controller.SmokeObjects = new[] { Part(heli, "Smoke", Vector3.zero) };
        controller.FireObjects = new[] { Part(heli, "Fire", Vector3.zero) };
        controller.SmokeObjects[0].SetActive(false);
        controller.FireObjects[0].SetActive(false);
        // ExitClosed shows while ExitOpen starts hidden.
        controller.ExitClosed = BaseScene.Child(area, "ExitClosed");
        controller.ExitOpen = BaseScene.Child(area, "ExitOpen", false);
        // One pistol soldier template for the guards. The four spawn points lie on the floor 8
        // ahead, 4 apart along x from -6 to 6, and share the name GuardSpawn.
        controller.BackupEnemies = new[] { PistolSoldier() };
        controller.BackupSpawnLocations = new[] { -6f, -2f, 2f, 6f }.Select(x => Part(area, "GuardSpawn", new Vector3(x, 0, 8)).transform).ToArray();

        // A ring of four about the player, each linked to its neighbours; two run-away points, each
        // leading on to a hiding place off the roof, which leads back to the ring.
        HeliWaypoint[] ring = new HeliWaypoint[4];
        for (int i = 0; i < 4; i++)
        {
            // A quarter turn per point, 9 out and 6 up: i = 0 gives (0, 6, 9), 1 gives (9, 6, 0),
            // 2 gives (0, 6, -9) and 3 gives (-9, 6, 0).
            float angle = i * Mathf.PI * 0.5f;
            ring[i] = Waypoint(area, "HeliWaypoint" + i, new Vector3(Mathf.Sin(angle) * 9f, 6f, Mathf.Cos(angle) * 9f));
        }
        for (int i = 0; i < 4; i++)
        {
            // (i + 3) % 4 is the previous point and (i + 1) % 4 the next, wrapping around: ring
            // 0's left is ring 3 and its right is ring 1.
            ring[i].LeftPoint = ring[(i + 3) % 4];
            ring[i].RightPoint = ring[(i + 1) % 4];
        }
        controller.HeliWaypoints = ring;
        controller.RunAwaypoints = new[] { Waypoint(area, "RunAway0", new Vector3(-14, 8, 14)), Waypoint(area, "RunAway1", new Vector3(14, 8, 14)) };
        controller.HideAwaypoints = new[] { Waypoint(area, "Hide0", new Vector3(-18, 3, 18)), Waypoint(area, "Hide1", new Vector3(18, 3, 18)) };
        // Each run-away point's right leads to its hiding place and its left back to ring 0. Each
        // hiding place's left leads to ring 0, and its right is set to the hiding place itself.
        for (int i = 0; i < 2; i++)
        {
            controller.RunAwaypoints[i].RightPoint = controller.HideAwaypoints[i];
            controller.RunAwaypoints[i].LeftPoint = ring[0];
            controller.HideAwaypoints[i].RightPoint = controller.HideAwaypoints[i];
            controller.HideAwaypoints[i].LeftPoint = ring[0];
        }
        // The centre links to ring 1 and ring 3, the points at x 9 and x -9.
        controller.MapCenterWaypoint = Waypoint(area, "MapCenter", new Vector3(0, 6, 0));
        controller.MapCenterWaypoint.LeftPoint = ring[1];
        controller.MapCenterWaypoint.RightPoint = ring[3];
        // The landing waypoint sits at the helicopter's own start, the spot where it waits.
        controller.HeliLandWaypoint = Waypoint(area, "HeliLand", heli.transform.localPosition);
        controller.StrafeWaypoint = Waypoint(area, "Strafe", Vector3.zero);
        // It faces -z, from its start at z 18 toward the roof's centre.
        heli.transform.forward = new Vector3(0, 0, -1);
        heli.SetActive(true);
        // It is listed directly, since it is built within the map rather than placed by Spawn.
        map.Enemies.Add(damageable);

        // A 4-wide trigger cube, 1 up and 6 toward -z, given to HeliStartArea with the boss it
        // starts.
        GameObject start = BaseScene.Child(area, "HeliStartArea");
        start.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        start.GetComponent<BoxCollider>().isTrigger = true;
        HeliStartArea trigger = start.AddComponent<HeliStartArea>();
        trigger.HeliBoss = controller;
        trigger.StartAreaContainer = start;
        start.transform.localPosition = new Vector3(0, 1, -6);
        return controller;
    }

    /// <summary>
    /// A renderer whose material is named after the light, with a two-column AnimatedTexture that
    /// does not play on awake.
    /// </summary>
    static AnimatedTexture Light(GameObject parent, string name)
    {
        GameObject light = Part(parent, name, Vector3.zero);
        light.AddComponent<MeshRenderer>().material = new Material(name);
        AnimatedTexture texture = light.AddComponent<AnimatedTexture>();
        texture.Columns = 2;
        texture.PlayeOnAwake = false;
        return texture;
    }

    /// <summary>
    /// A laser template whose beam and segment templates are named from it: ClaymoreLaser gives
    /// ClaymoreLaserBeam and ClaymoreLaserSegment.
    /// </summary>
    static GameObject Laser(string name)
    {
        GameObject laser = Engine.CreatePrefab(name);
        LaserBeam beam = laser.AddComponent<LaserBeam>();
        beam.LaserObject = Engine.CreatePrefab(name + "Beam");
        beam.LaserSegment = Engine.CreatePrefab(name + "Segment");
        return laser;
    }

    // A claymore pair across a gap, 1.6 wide; its laser runs between the halves 0.3 above the floor,
    // and both halves shoot at the head of whoever stands in the gap.
    public static ClaymoreTrap Claymore(GameObject parent, Vector3 position)
    {
        GameObject root = Part(parent, "ClaymoreTrap", Vector3.zero);
        // Inactive until both halves are built, so ClaymoreTrap wakes with all its fields set.
        root.SetActive(false);
        root.transform.localPosition = position;
        ClaymoreTrap trap = root.AddComponent<ClaymoreTrap>();
        trap.BulletPrefab = Bullet("ClaymoreBullet");
        trap.MuzzleFlashPrefab = Engine.CreatePrefab("ClaymoreFlash");
        trap.MuzzleFlashPrefabAudio = Engine.CreatePrefab("ClaymoreFlashAudio");
        trap.HumSound = root.AddComponent<AudioSource>();
        trap.LaserPrefab = Laser("ClaymoreLaser");
        // The laser runs from 0.6 left to 0.6 right, 0.3 up, 1.2 long.
        trap.LaserStart = Part(root, "LaserStart", new Vector3(-0.6f, 0.3f, 0)).transform;
        trap.LaserEnd = Part(root, "LaserEnd", new Vector3(0.6f, 0.3f, 0)).transform;
        // LaserExit is the same transform as LaserStart, so turning it to +x turns the start
        // toward the end.
        trap.LaserExit = trap.LaserStart;
        trap.LaserExit.forward = new Vector3(1, 0, 0);
        for (int half = 1; half <= 2; half++)
        {
            // Half 1 is on the left (side -1) at x -0.8, and half 2 on the right at x 0.8.
            float side = half == 1 ? -1f : 1f;
            GameObject body = Part(root, "Half" + half, new Vector3(side * 0.8f, 0.3f, 0));
            body.layer = Layer("EnemyDamageCollider");
            // Each half is a 0.2 by 0.3 box with 1 health, on the layer that bullets hit.
            body.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
            Damageable damageable = body.AddComponent<Damageable>();
            damageable.MaxHealth = 1;
            Transform[] exits = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Three muzzles per half, 0.2 toward the gap and 0.4 above the half, spread 0.1
                // apart along z.
                exits[i] = Part(body, new[] { "Left", "Middle", "Right" }[i], new Vector3(-side * 0.2f, 0.4f, (i - 1) * 0.1f)).transform;
                // Each muzzle aims at the point EyeHeight above the root, at its own z. The left
                // middle muzzle is offset (-0.6, 0.7, 0) from the root, so its aim is (0, 1.6, 0)
                // - (-0.6, 0.7, 0) = (0.6, 0.9, 0): up and across the gap. This holds while the
                // root's parent is unrotated and unscaled.
                exits[i].forward = new Vector3(0, EyeHeight, (i - 1) * 0.1f) - exits[i].position + root.transform.position;
            }
            // OK shows, while Broken and the effect start hidden. The effect holds shrapnel whose
            // velocity lies between -2 and 2 across and 2 to 4 up, and which shrinks away.
            GameObject ok = Part(body, "OK", Vector3.zero);
            GameObject broken = Part(body, "Broken", Vector3.zero);
            GameObject effect = Part(body, "BrokenEffect", Vector3.zero);
            GameObject shrapnel = Part(effect, "Shrapnel", Vector3.zero);
            shrapnel.AddComponent<Rigidbody>();
            FlyingChunk chunk = shrapnel.AddComponent<FlyingChunk>();
            chunk.MinVelocity = new Vector3(-2, 2, -2);
            chunk.MaxVelocity = new Vector3(2, 4, 2);
            shrapnel.AddComponent<ShrinkOverTime>();
            broken.SetActive(false);
            effect.SetActive(false);
            AnimatedTexture light = Light(body, "LaserLight");
            // The parts just built fill the trap's slot-1 or slot-2 fields, by half.
            if (half == 1)
            {
                trap.TrapDamageable1 = damageable;
                trap.Trap1ExitPoints = exits;
                trap.BaseModelOK1 = ok;
                trap.BaseModelBroken1 = broken;
                trap.BrokenEffect1 = effect;
                trap.LaserLight1 = light;
            }
            else
            {
                trap.TrapDamageable2 = damageable;
                trap.Trap2ExitPoints = exits;
                trap.BaseModelOK2 = ok;
                trap.BaseModelBroken2 = broken;
                trap.BrokenEffect2 = effect;
                trap.LaserLight2 = light;
            }
        }
        root.SetActive(true);
        return trap;
    }

    // A trigger box of gas.
    public static PoisonDamageArea PoisonArea(GameObject parent, Vector3 position, Vector3 size)
    {
        // A trigger box of the given size, at a position local to the parent.
        GameObject gas = Part(parent, "PoisonDamageArea", Vector3.zero);
        gas.transform.localPosition = position;
        BoxCollider box = gas.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return gas.AddComponent<PoisonDamageArea>();
    }

    // A physics prop that breaks into its debris when its Damageable dies or when it lands hard, and is
    // gone if it falls out of the level.
    public static GameObject Breakable(string name, float breakForce)
    {
        GameObject prop = Engine.CreatePrefab(name);
        // On the shootable props' layer, which every bullet's mask holds (BulletController).
        prop.layer = Layer("ShootableFood");
        // A 0.3 box with a Rigidbody, whose landing is weighed against BreakForce.
        prop.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        prop.AddComponent<Rigidbody>();
        Breakable breakable = prop.AddComponent<Breakable>();
        breakable.BreakForce = breakForce;
        // The broken version is a Debris template named from the prop: a prop named Crate gives
        // CrateBroken.
        breakable.BrokenVersion = Debris(name);
        prop.AddComponent<DestroyIfOutOfLevel>();
        return prop;
    }

    // Broken pieces that fly apart and shrink away.
    public static GameObject Debris(string name)
    {
        GameObject debris = Engine.CreatePrefab(name + "Broken");
        debris.AddComponent<ExplodeChildren>();
        // Three 0.1 pieces: i = 0, 1 and 2 give (-0.1, 0.1, 0), (0, 0.1, 0) and (0.1, 0.1, 0).
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = Part(debris, "Piece" + i, new Vector3(i - 1, 1, 0) * 0.1f);
            piece.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            piece.AddComponent<Rigidbody>();
            piece.AddComponent<ShrinkOverTime>();
        }
        return debris;
    }

    // A lab tank with a slime guy floating in it: its glass cracks with each hit and the fourth
    // smashes it, letting the slime guy out.
    public static LabTank LabTank(GameObject parent, Vector3 position)
    {
        GameObject root = Part(parent, "LabTank", Vector3.zero);
        // Inactive until built, so LabTank wakes with its fields set.
        root.SetActive(false);
        // Open cover: its tank is solid, so the enemies' paths go around it.
        root.layer = Layer("MapPathSolid");
        root.transform.localPosition = position;
        LabTank tank = root.AddComponent<LabTank>();
        // The top sits 2.2 up, at the upper end of the tank's capsule, which spans 0 to 2.2
        // (centre 1.1, height 2.2).
        tank.Top = Part(root, "Top", new Vector3(0, 2.2f, 0));
        GameObject glass = Part(root, "Glass", new Vector3(0, 1.1f, 0));
        // The glass box spans 0.1 to 2.1 up, about the same centre, on the layer bullets hit.
        glass.layer = Layer("EnemyDamageCollider");
        // The glass wraps the tank's capsule (radius 0.6), so shots meet it first from every side.
        glass.AddComponent<BoxCollider>().size = new Vector3(1.3f, 2f, 1.3f);
        tank.GlassDamageable = glass.AddComponent<Damageable>();
        tank.GlassDamageable.MaxHealth = 4;
        // The crack stages are an AnimatedTexture on the root.
        tank.GlassCracks = Light(root, "GlassCracks");
        tank.GlassObjects = new[] { glass };
        tank.SmashParticles = new[] { Part(root, "Splash", Vector3.up).AddComponent<ParticleSystem>() };
        tank.SmashParticles[0].playOnAwake = false;
        GameObject liquid = Part(root, "Liquid", Vector3.up);
        tank.LiquidAnimator = liquid.AddComponent<Animator>();
        // The liquid goes from Full to Smash on its parameter, then on to a looping Empty.
        tank.LiquidAnimator.controller = new AnimatorController()
            .State("Full", 1f, true).State("Smash", 1f).State("Empty", 1f, true)
            .Transition("Full", "Smash", "Smash").Transition("Smash", "Empty", null);
        tank.TankCollider = root.AddComponent<CapsuleCollider>();
        tank.TankCollider.center = new Vector3(0, 1.1f, 0);
        tank.TankCollider.radius = 0.6f;
        tank.TankCollider.height = 2.2f;
        tank.SmashSound = root.AddComponent<AudioSource>();
        tank.SmashSound.clip = new AudioClip("Smash", 1f);
        tank.FloatingGuy = Part(root, "FloatingGuy", Vector3.up);
        // Each tank builds a fresh SlimeGuy template through the SlimeGuy factory.
        tank.SlimeGuyPrefab = SlimeGuy();
        // Crack sounds come from a RandomClipPlayer on the glass, with an AudioSource and a
        // PitchRandomizer beside it.
        tank.RCP = glass.AddComponent<RandomClipPlayer>();
        tank.RCP.clips = new[] { new AudioClip("Crack", 0.3f) };
        glass.AddComponent<AudioSource>();
        tank.PR = glass.AddComponent<PitchRandomizer>();
        GameObject bubbles = Part(root, "Bubbles", Vector3.up);
        bubbles.AddComponent<AudioSource>().clip = new AudioClip("Bubbles", 1f);
        bubbles.AddComponent<RandomlyPlaySound>();
        root.SetActive(true);
        return tank;
    }

    // A loot crate: its lid locked by a hinge and two clips until something stays in its sensor.
    public static LootCrateController LootCrate(GameObject parent, Vector3 position)
    {
        GameObject root = Part(parent, "LootCrate", Vector3.zero);
        // Inactive until built, so LootCrateController wakes with its fields set.
        root.SetActive(false);
        root.transform.localPosition = position;
        root.AddComponent<AudioSource>().clip = new AudioClip("CrateOpen", 1f);
        LootCrateController crate = root.AddComponent<LootCrateController>();
        crate.Lid = Part(root, "Lid", new Vector3(0, 0.5f, 0));
        crate.Lid.AddComponent<Rigidbody>();
        crate.LidHinge = crate.Lid.AddComponent<HingeJoint>();
        // The lid sits 0.5 up, on a hinge limited to 0 to 110 degrees.
        crate.LidHinge.limits = new JointLimits { min = 0, max = 110 };
        crate.ClipLeft = Part(root, "ClipLeft", new Vector3(-0.4f, 0.45f, 0));
        crate.ClipRight = Part(root, "ClipRight", new Vector3(0.4f, 0.45f, 0));
        crate.ClipLeftRB = crate.ClipLeft.AddComponent<Rigidbody>();
        crate.ClipRightRB = crate.ClipRight.AddComponent<Rigidbody>();
        // Being kinematic, the clips are not moved by forces or collisions.
        crate.ClipLeftRB.isKinematic = true;
        crate.ClipRightRB.isKinematic = true;
        crate.ParticleEffects = new[] { Part(root, "Sparkle", Vector3.up).AddComponent<ParticleSystem>() };
        // A 1-unit trigger cube about the crate's middle on the Sensor layer; its CrateSensor
        // points back to the crate.
        GameObject sensor = Part(root, "CrateSensor", new Vector3(0, 0.5f, 0));
        sensor.layer = Layer("Sensor");
        BoxCollider box = sensor.AddComponent<BoxCollider>();
        box.size = new Vector3(1f, 1f, 1f);
        box.isTrigger = true;
        sensor.AddComponent<CrateSensor>().LootCrate = crate;
        root.SetActive(true);
        return crate;
    }

    /// <summary>
    /// Returns the box on an inactive object. Each of the three door factories adds its component
    /// and then activates the object, so that component wakes with its fields set.
    /// </summary>
    static BoxCollider Sensor(GameObject parent, string name, Vector3 position, Vector3 size)
    {
        GameObject sensor = Part(parent, name, Vector3.zero);
        sensor.SetActive(false);
        sensor.transform.localPosition = position;
        sensor.layer = Layer("Sensor");
        BoxCollider box = sensor.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return box;
    }

    // A sliding door in a wall gap with its sensor in front; the sensor blocks the path until it opens.
    // The door blocks sight, not the path grid: the grid is scanned with the door shut, and a node
    // scanned as blocked stays blocked when the sensor opens its area (GameController.SetPathfinding).
    public static DoorSensor SlidingDoor(GameObject parent, Vector3 position)
    {
        GameObject door = Part(parent, "SlidingDoor", Vector3.zero);
        // The door is raised 1, so its 2-high box spans from the floor to 2 above position; its
        // only layer is SightBlocker.
        door.transform.localPosition = position + new Vector3(0, 1, 0);
        door.layer = Layer("SightBlocker");
        door.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
        door.AddComponent<AudioSource>();
        SlidingDoor sliding = door.AddComponent<SlidingDoor>();
        // The slide target is a sibling placed 2 along world x, one door width, so the door slides
        // sideways off its gap.
        sliding.SlideTarget = Part(parent, "SlideTarget", Vector3.zero).transform;
        sliding.SlideTarget.position = door.transform.position + new Vector3(2f, 0, 0);
        sliding.OpenSound = new AudioClip("DoorOpen", 1f);
        sliding.CloseSound = new AudioClip("DoorStop", 0.5f);
        // The sensor is 3 deep against the door's 0.2, reaching 1.5 to each side.
        BoxCollider box = Sensor(parent, "DoorSensor", position + new Vector3(0, 1, 0), new Vector3(2f, 2f, 3f));
        DoorSensor sensor = box.gameObject.AddComponent<DoorSensor>();
        sensor.Doors = new[] { sliding };
        box.gameObject.SetActive(true);
        return sensor;
    }

    // Double doors that an animator swings open ("OpenDoor") when something is in their sensor.
    public static AnimatedDoorOpener AnimatedDoors(GameObject parent, Vector3 position)
    {
        BoxCollider box = Sensor(parent, "AnimatedDoorOpener", position + new Vector3(0, 1, 0), new Vector3(2f, 2f, 3f));
        AnimatedDoorOpener opener = box.gameObject.AddComponent<AnimatedDoorOpener>();
        opener.DoorAnimators = new Animator[2];
        // Two doors, 0.5 either side of the centre. Each animator goes from Closed through Opening
        // (0.5) to Open on OpenDoor, and has no transition back.
        for (int i = 0; i < 2; i++)
        {
            GameObject door = Part(parent, "Door" + i, Vector3.zero);
            door.transform.localPosition = position + new Vector3(i == 0 ? -0.5f : 0.5f, 1, 0);
            opener.DoorAnimators[i] = door.AddComponent<Animator>();
            opener.DoorAnimators[i].controller = new AnimatorController()
                .State("Closed", 1f, true).State("Opening", 0.5f).State("Open", 1f, true)
                .Transition("Closed", "Opening", "OpenDoor").Transition("Opening", "Open", null);
        }
        box.gameObject.SetActive(true);
        return opener;
    }

    // The headquarters door: its sensor keeps it open while anything is inside (with its sounds).
    public static HQDoor HQDoor(GameObject parent, Vector3 position)
    {
        // The sensor, animator and HQDoor component share this one object, a 2-unit cube.
        BoxCollider box = Sensor(parent, "HQDoor", position + new Vector3(0, 1, 0), new Vector3(2f, 2f, 2f));
        GameObject door = box.gameObject;
        // Opening plays the open sound at 0 and the squeak at 0.4. Closing bumps at its end, 0.6,
        // passing 0.5 with the event. IsOpen drives both directions.
        door.AddComponent<Animator>().controller = new AnimatorController()
            .State("Closed", 1f, true)
            .State("Opening", 0.6f).Event("Opening", 0f, "PlayOpenSound").Event("Opening", 0.4f, "PlaySqueakSound")
            .State("Open", 1f, true)
            .State("Closing", 0.6f).Event("Closing", 0.6f, "PlayBumpSound", 0.5f)
            .Transition("Closed", "Opening", "IsOpen", true).Transition("Opening", "Open", null)
            .Transition("Open", "Closing", "IsOpen", false).Transition("Closing", "Closed", null);
        HQDoor hqDoor = door.AddComponent<HQDoor>();
        hqDoor.DoorAudioSource = door.AddComponent<AudioSource>();
        hqDoor.DoorPitchRandomizer = door.AddComponent<PitchRandomizer>();
        hqDoor.OpenClip = new AudioClip("HQDoorOpen", 1f);
        hqDoor.SqueakClip = new AudioClip("HQDoorSqueak", 1f);
        hqDoor.BumpClip = new AudioClip("HQDoorBump", 0.5f);
        door.SetActive(true);
        return hqDoor;
    }
}
