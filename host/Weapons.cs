// The start: the guns of the base scene, one blank placeholder prefab each (named as the game's drops),
// with its GunController subclass, grips, body, collider, muzzle and snap point, ammo and bullet prefabs,
// and an Animator whose placeholder controller raises the clip events the gun's code waits for.
using System.Collections.Generic;
using UnityEngine;

public static partial class BaseScene
{
    // Every gun prefab by its drop name (the pistols are in no list of GameController).
    public static readonly Dictionary<string, GameObject> Weapons = new Dictionary<string, GameObject>();

    // The enemies' thrown and dropped projectiles, for whoever throws them.
    public static readonly Dictionary<string, GameObject> Projectiles = new Dictionary<string, GameObject>();

    /// <summary>
    /// Builds every weapon, pooled effect and enemy projectile in a fixed order. Projectiles and
    /// pools come first, then the guns, which fill Weapons as they are made. The ammo-drop pass
    /// runs last because it reads Weapons and would find nothing before the gun builders have run.
    /// </summary>
    static partial void BuildWeapons(GameController controller)
    {
        // Both dictionaries are emptied so a repeated build holds only what this call creates. Gun
        // and CompoundBow write by indexer, so a repeated name overwrites instead of throwing.
        Weapons.Clear();
        Projectiles.Clear();
        // EnemyProjectiles must run after the Clear above, or its three entries would be wiped.
        EnemyProjectiles();
        // The battery component goes on the player object itself and replaces whatever the Battery
        // field held before.
        controller.player.Battery = controller.player.gameObject.AddComponent<WeaponBattery>();
        // The pooled effects: a case that clatters where it lands, the crit marker rising, a hit's sparks and sound
        // (put away once both end), the muzzle flash put away after a moment.
        GameObject minigunCase = Body(Engine.CreatePrefab("MinigunEmptyCase"), 0.02f);
        // playOnAwake is off so a pooled case stays silent when it is taken from the pool; the
        // sound is left to the impact component added on the next lines.
        AudioSource clatter = minigunCase.AddComponent<AudioSource>();
        clatter.clip = Clip("CaseClatter");
        clatter.playOnAwake = false;
        minigunCase.AddComponent<PlaySoundOnImpact>();
        GameObject crit = Engine.CreatePrefab("Crit");
        crit.AddComponent<CritController>();
        GameObject hit = Engine.CreatePrefab("SMGBulletHit");
        ParticleSystem sparks = hit.AddComponent<ParticleSystem>();
        // Sparks are emitted for 0.1 s and each lives 0.2 s, so the last spark can still be
        // visible about 0.3 s after the start.
        sparks.duration = 0.1f;
        sparks.startLifetime = 0.2f;
        hit.AddComponent<AudioSource>().clip = Clip("BulletHit");
        // Not destroying itself keeps the instance alive for the pool to reuse.
        hit.AddComponent<BulletHitController>().DestroySelfOnEnd = false;
        GameObject flash = Engine.CreatePrefab("MinigunMuzzleFlash");
        // The flash turns itself off 0.05 s after it is shown.
        flash.AddComponent<DeactivateSelf>().DeactivationTimerLength = 0.05f;
        // This assignment replaces the pooler's whole list. Every entry gets Count 8 from Pool.
        // The SMGBulletHit and MinigunMuzzleFlash IDs are the ones MachinePistol's bullet and
        // Minigun refer to, so those entries must stay here.
        controller.GameObjectPooler.PooledObjects = new[] {
            Pool(ObjectPooler.PooledObjectID.MinigunEmptyCase, minigunCase),
            Pool(ObjectPooler.PooledObjectID.Crit, crit),
            Pool(ObjectPooler.PooledObjectID.SMGBulletHit, hit),
            Pool(ObjectPooler.PooledObjectID.MinigunMuzzleFlash, flash) };

        // These four are built only so they land in Weapons. Their return values are dropped, so
        // they appear in none of the controller's weapon arrays.
        PlasmaPistol();
        BlastPistol();
        LaserPistol();
        Shotgun();
        // The minigun and the bow each get their own controller field instead of a place in an
        // array.
        controller.MinigunPrefab = Minigun();
        controller.CompoundBowPrefab = CompoundBow();
        // BaseWeapons holds four guns and UnlockableWeapons holds eight. The order in each array
        // is the order of these calls.
        controller.BaseWeapons = new[] { MachinePistol(), DoubleShotgun(), Railgun(), GrenadeLauncher() };
        controller.UnlockableWeapons = new[] { AssaultRifle(), Bouncer(), DartGun(), LaserRifle(), Revolver(), RocketLauncher(),
            SonicPulseGenerator(), StickyLauncher() };

        // Enemies drop ammo for the guns the player holds (more drops, such as food, may be added after these).
        List<GameController.Drop> drops = new List<GameController.Drop>(controller.Drops);
        // Drops are appended in the dictionary's enumeration order, not in the order the guns were
        // built.
        foreach (GameObject gun in Weapons.Values)
        {
            // The search covers the prefab and its children, inactive ones included. This matters
            // for the bow, whose root is a holder with the bow on a child object.
            GunController gunController = gun.GetComponentInChildren<GunController>(true);
            // Guns with no MagazinePrefab are skipped; the three energy pistols set none here. The
            // Exists check keeps one entry per ammo prefab, counting entries already present in
            // controller.Drops.
            if (gunController.MagazinePrefab != null && !drops.Exists(d => d.DropObject == gunController.MagazinePrefab))
            {
                // Each ammo drop gets the same 25% spawn chance.
                drops.Add(new GameController.Drop { DropObject = gunController.MagazinePrefab, SpawnChance = 0.25f });
            }
        }
        // The new array keeps the earlier drops first and the ammo entries after them.
        controller.Drops = drops.ToArray();
    }

    /// <summary>
    /// Every pool entry made here holds 8 instances.
    /// </summary>
    static ObjectPooler.PooledObject Pool(ObjectPooler.PooledObjectID id, GameObject prefab)
    {
        return new ObjectPooler.PooledObject { ID = id, Prefab = prefab, Count = 8 };
    }

    /// <summary>
    /// The collider is a cube whose full side is the given size. For example, Body(x, 0.02f) gives
    /// a 0.02 cube. The Rigidbody keeps its default gravity. The same object is returned so calls
    /// can be chained, as in Body(Engine.CreatePrefab(...), size).
    /// </summary>
    static GameObject Body(GameObject gameObject, float size)
    {
        gameObject.layer = LayerMask.NameToLayer("PhysicsProp");
        gameObject.AddComponent<BoxCollider>().size = Vector3.one * size;
        gameObject.AddComponent<Rigidbody>();
        return gameObject;
    }

    /// <summary>
    /// Makes a named child at a local position and returns its transform. The snap point, muzzle
    /// and eject points of the guns are all built with it.
    /// </summary>
    static Transform Point(GameObject parent, string name, Vector3 position)
    {
        GameObject point = Child(parent, name);
        point.transform.localPosition = position;
        return point.transform;
    }

    /// <summary>
    /// Every clip made through this helper gets the same 0.2f second argument. The heli bomb's beep
    /// is the one clip built directly, with 1.25f.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return new AudioClip(name, 0.2f);
    }

    // A gun prefab: body, grip, muzzle ("Muzzle", 0.2 ahead), snap point ("MagazineSnap", under the grip),
    // sound sources; the component stays off until a hand grabs it, as the Grabber expects.
    static T Gun<T>(string name, SaveFile.WeaponUnlockFlags id, float speed, AnimatorController animator = null) where T : GunController
    {
        // The gun's own body is a 0.1 box on the PhysicsProp layer.
        GameObject gun = Body(Engine.CreatePrefab(name), 0.1f);
        Grabbable grabbable = gun.AddComponent<Grabbable>();
        // The grab is not physics-based.
        grabbable.IsPhysicsBased = false;
        // Guns built without an animator (PlasmaPistol, MachinePistol, DartGun) get no Animator on
        // the root. DartGun adds one later on a child.
        if (animator != null)
        {
            gun.AddComponent<Animator>().controller = animator;
        }
        // The controller is added after the Animator, and it is disabled before any field is set.
        T controller = gun.AddComponent<T>();
        controller.enabled = false;
        controller.WeaponID = id;
        controller.BulletSpeed = speed;
        // Every gun gets this default muzzle. The minigun later moves it, and the Sonic Pulse
        // Generator reuses it as its redirect cone point.
        controller.BulletSpawnPoint = Point(gun, "Muzzle", new Vector3(0f, 0f, 0.2f));
        // ReloadRig and Loaded copy this (0, -0.1, 0) local position, so moving the snap point
        // must happen before they run.
        controller.MagazineSnapLocation = Point(gun, "MagazineSnap", new Vector3(0f, -0.1f, 0f));
        GameObject audio = Child(gun, "GunAudio");
        controller.GunAudioSource = audio.AddComponent<AudioSource>();
        // The shot clip is named after the prefab. For example, "SMGWeaponDrop" gets
        // "SMGWeaponDropShot".
        controller.GunAudioSource.clip = Clip(name + "Shot");
        audio.AddComponent<PitchRandomizer>();
        // This second source, on the root, plays the switch, empty and ammo sounds. The minigun
        // also reuses it for its barrel clicks.
        controller.ActionSoundSource = gun.AddComponent<AudioSource>();
        controller.SwitchSound = Clip("Switch");
        controller.EmptySound = Clip("Empty");
        controller.SetAmmoSound = Clip("SetAmmo");
        controller.UnloadAmmoSound = Clip("UnloadAmmo");
        controller.CantUnloadSound = Clip("CantUnload");
        // The bow is the one weapon that does not pass through here, so it writes its own Weapons
        // entry.
        Weapons[name] = gun;
        return controller;
    }

    /// <summary>
    /// The magazine must be set here before Loaded is called, because Loaded reads
    /// MagazinePrefab.name. This call also creates ReloadAnimObject, which RocketLauncher then
    /// turns and parents a point to.
    /// </summary>
    static T Reloaded<T>(T gun, GameObject magazine) where T : GunController
    {
        gun.MagazinePrefab = magazine;
        ReloadRig(gun);
        return gun;
    }

    // A bullet prefab that flies by its body and credits its kills to the weapon.
    static GameObject Bullet(string name, SaveFile.WeaponUnlockFlags id, int damage)
    {
        // Gravity is off so the bullet flies straight. The grenade turns it back on afterwards.
        GameObject bullet = Engine.CreatePrefab(name);
        bullet.AddComponent<Rigidbody>().useGravity = false;
        BulletController controller = bullet.AddComponent<BulletController>();
        controller.FromWeapon = id;
        // For rockets, grenades and stickies the damage is 0, and the hurt comes from their Blast
        // instead.
        controller.BaseDamage = damage;
        controller.NeverHitPlayer = true;
        return bullet;
    }

    // An ammo prefab (magazine, cell, shell...) that a hand can take from the inventory and load.
    static GameObject Ammo(string name, AmmoType type)
    {
        // Plain ammo uses the base Loadable. The shotguns call the generic form with their own
        // shell types.
        return Ammo<Loadable>(name, type);
    }

    static GameObject Ammo<T>(string name, AmmoType type) where T : Loadable
    {
        // Ammo gets a 0.05 physics body, a mesh filter and a non-physics grab.
        GameObject ammo = Body(Engine.CreatePrefab(name), 0.05f);
        ammo.AddComponent<MeshFilter>();
        ammo.AddComponent<Grabbable>().IsPhysicsBased = false;
        Loadable loadable = ammo.AddComponent<T>();
        loadable.UsedAmmoType = type;
        loadable.NewPickup = false;
        // The Loadable starts disabled and not marked as a new pickup.
        loadable.enabled = false;
        return ammo;
    }

    // An explosion prefab for a weapon's rockets and grenades: damage falls off with distance, walls block it.
    static GameObject Blast(string name, SaveFile.WeaponUnlockFlags id, float range, float damage)
    {
        // Range and damage come per call: rockets 3 and 10, the grenade launcher, stickies and the
        // explosive arrow 3 and 8, the thrown grenade 3 and 2, and the heli bomb 4 and 3.
        GameObject blast = Engine.CreatePrefab(name);
        Explosion explosion = blast.AddComponent<Explosion>();
        explosion.FromWeapon = id;
        explosion.Range = range;
        explosion.Damage = damage;
        // The explosion object removes itself after 2 seconds.
        blast.AddComponent<DisappearWithTime>().TimeUntilDisappear = 2f;
        return blast;
    }

    // The auto-reload rig (ExtraArms): the extra hand brings the ammo to the snap point; its clip then ends with
    // DisableSelf.
    static void ReloadRig(GunController gun)
    {
        // The rig sits under its own holder child of the gun rather than directly on the gun.
        GameObject holder = Child(gun.gameObject, "ReloadRigHolder");
        GameObject rig = Child(holder, "ReloadRig", false);
        // The rig copies the snap point's local position as it is at this moment, so a later
        // change to MagazineSnapLocation does not move it.
        rig.transform.localPosition = gun.MagazineSnapLocation.localPosition;
        rig.AddComponent<AnimationObjectDisabler>();
        // There is a single Reload state of 0.6, with DisableSelf at 0.6. Keep the two values
        // equal so the event stays on the clip's last moment.
        rig.AddComponent<Animator>().controller = new AnimatorController().State("Reload", 0.6f).Event("Reload", 0.6f, "DisableSelf");
        // The gun keeps the rig as its reload object; RocketLauncher rotates it and adds its spawn
        // point to it.
        gun.ReloadAnimObject = rig;
    }

    // A magazine already in the gun, as the game's prefabs come loaded.
    static GameObject Loaded(GunController gun)
    {
        // The in-gun magazine is named after the ammo prefab, so a null MagazinePrefab would throw
        // a NullReferenceException here. That is why every caller runs Reloaded first.
        GameObject magazine = Child(gun.gameObject, gun.MagazinePrefab.name);
        magazine.transform.localPosition = gun.MagazineSnapLocation.localPosition;
        magazine.AddComponent<MeshFilter>();
        return magazine;
    }

    /// <summary>
    /// Children are named with their index appended. For example, ("Cell", 14) gives Cell0 through
    /// Cell13. A count of 0 returns an empty array.
    /// </summary>
    static GameObject[] Parts(GameObject gun, string name, int count)
    {
        GameObject[] parts = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            parts[i] = Child(gun, name + i);
            parts[i].AddComponent<MeshFilter>();
        }
        return parts;
    }

    static GameObject PlasmaPistol()
    {
        // The plasma pistol has no animator and no magazine; bullets fly at 30.
        PistolController pistol = Gun<PistolController>("PlasmaPistolWeaponDrop", SaveFile.WeaponUnlockFlags.PlasmaPistol, 30f);
        pistol.BulletPrefab = Bullet("PlasmaBullet", SaveFile.WeaponUnlockFlags.PlasmaPistol, 1);
        pistol.Slide = Child(pistol.gameObject, "Slide");
        pistol.Barrel = Child(pistol.gameObject, "Barrel");
        pistol.EnergyParticles = Child(pistol.gameObject, "EnergyParticles").AddComponent<ParticleSystem>();
        pistol.SmokeParticles = Child(pistol.gameObject, "SmokeParticles").AddComponent<ParticleSystem>();
        // Five heat indicators, named HeatIndicator0 to HeatIndicator4.
        pistol.HeatIndicatorObjects = Parts(pistol.gameObject, "HeatIndicator", 5);
        pistol.CantFire = Clip("CantFire");
        return pistol.gameObject;
    }

    // Fire: the shot's clip ends with ReadyToFire (which opens it after the last shot); IsOpen: the vent
    // opens (FullyOpen) and, once it is let go, closes (FullyClosed refills the three shots).
    static GameObject BlastPistol()
    {
        // Fire comes from any state on its trigger and returns to Idle. Open runs while IsOpen is
        // true and goes on to Close once it turns false, and Close falls back to Idle. Each event
        // sits at the end of its state.
        BlastPistol pistol = Gun<BlastPistol>("BlastPistolWeaponDrop", SaveFile.WeaponUnlockFlags.BlastPistol, 25f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.2f).State("Open", 0.3f).State("Close", 0.3f)
            .Event("Fire", 0.2f, "ReadyToFire").Event("Open", 0.3f, "FullyOpen").Event("Close", 0.3f, "FullyClosed")
            .Transition("Any", "Fire", "Fire").Transition("Any", "Open", "IsOpen", true)
            .Transition("Fire", "Idle", null).Transition("Open", "Close", "IsOpen", false).Transition("Close", "Idle", null));
        pistol.BulletPrefab = Bullet("BlastBullet", SaveFile.WeaponUnlockFlags.BlastPistol, 2);
        // Six bullets per pull, each spread by 0.1.
        pistol.ShotsPerPull = 6;
        pistol.Randomness = 0.1f;
        // Four LEDs cover 0 to 3 shots left: index 0 means none and index 3 means all three.
        GameObject[] leds = Parts(pistol.gameObject, "ShotLED", 4);
        pistol.NoShotLED = leds[0];
        pistol.OneShotLED = leds[1];
        pistol.TwoShotLED = leds[2];
        pistol.ThreeShotLED = leds[3];
        pistol.Smoke = Child(pistol.gameObject, "Smoke").AddComponent<ParticleSystem>();
        // The smoke controller sits on the smoke particle object with a 0.05 vertical offset.
        pistol.Smoke.gameObject.AddComponent<SmokeController>().VerticalOffset = 0.05f;
        return pistol.gameObject;
    }

    static GameObject LaserPistol()
    {
        // There is one short 0.1 Fire state from any state back to Idle, with no events. Laser
        // bullets are set to speed 80.
        LaserPistol pistol = Gun<LaserPistol>("LaserPistolWeaponDrop", SaveFile.WeaponUnlockFlags.LaserPistol, 80f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.1f).Transition("Any", "Fire", "Fire").Transition("Fire", "Idle", null));
        // The true flag makes Laser use the pistol's own bullet component.
        pistol.BulletPrefab = Laser("LaserPistolBullet", SaveFile.WeaponUnlockFlags.LaserPistol, 1, true);
        // Each of the four charge levels gets a one-element array: Charge00, Charge10, Charge20
        // and Charge30.
        pistol.Charge0Objects = Parts(pistol.gameObject, "Charge0", 1);
        pistol.Charge1Objects = Parts(pistol.gameObject, "Charge1", 1);
        pistol.Charge2Objects = Parts(pistol.gameObject, "Charge2", 1);
        pistol.Charge3Objects = Parts(pistol.gameObject, "Charge3", 1);
        return pistol.gameObject;
    }

    static GameObject MachinePistol()
    {
        MachinePistol pistol = Gun<MachinePistol>("SMGWeaponDrop", SaveFile.WeaponUnlockFlags.SMG, 40f);
        pistol.BulletPrefab = Bullet("SMGBullet", SaveFile.WeaponUnlockFlags.SMG, 1);
        // This ID makes each hit use the pooled SMGBulletHit object built in BuildWeapons.
        pistol.BulletPrefab.GetComponent<BulletController>().HitObjectPooledID = ObjectPooler.PooledObjectID.SMGBulletHit;
        pistol.IsRepeating = true;
        // A minimum of 0.05 s between repeats caps fire at 20 shots a second.
        pistol.MinRepeatFireTime = 0.05f;
        pistol.Randomness = 0.02f;
        Reloaded(pistol, Ammo("SMGClip", AmmoType.Red));
        // Fourteen cell objects, Cell0 to Cell13.
        pistol.Batteries = Parts(pistol.gameObject, "Cell", 14);
        pistol.FrontClamp = Child(pistol.gameObject, "FrontClamp");
        pistol.BackClamp = Child(pistol.gameObject, "BackClamp");
        pistol.LeftPlate = Child(pistol.gameObject, "LeftPlate");
        pistol.RightPlate = Child(pistol.gameObject, "RightPlate");
        pistol.SecondaryGrip = SecondaryGrip(pistol.gameObject);
        return pistol.gameObject;
    }

    // A second grip 0.15 ahead, with a collider the other hand finds; held with both hands, the gun aims from the
    // grip hand to it (the Grabber aims the other way unless reversed).
    static Grabbable SecondaryGrip(GameObject gun)
    {
        // The grip sits 0.15 ahead of the gun's origin, with a 0.04 collider.
        GameObject grip = Child(gun, "SecondaryGrip");
        grip.transform.localPosition = new Vector3(0f, 0f, 0.15f);
        grip.AddComponent<BoxCollider>().size = Vector3.one * 0.04f;
        Grabbable grabbable = grip.AddComponent<Grabbable>();
        // The two grabbables are linked both ways: the grip points to the gun's grabbable, and the
        // gun's grabbable points to the grip below.
        grabbable.ParentGripLocation = gun.GetComponent<Grabbable>();
        // The grip starts disabled. StickyLauncher re-enables its own right after this call.
        grabbable.Disabled = true;
        gun.GetComponent<Grabbable>().SecondaryGripLocation = grabbable;
        gun.GetComponent<Grabbable>().ReverseSecondaryGripDirection = true;
        return grabbable;
    }

    // HasAmmoRemaining carries the bolt (closed with rounds); ShotFired plays the shot.
    static GameObject AssaultRifle()
    {
        // Empty and Ready are zero-length looping rest states chosen by HasAmmoRemaining. After
        // the 0.08 Fire state, the When conditions pick Ready or Empty. The Fire length matches
        // MinRepeatFireTime, so one cycle ends as the next shot can begin.
        AssaultRifleController rifle = Gun<AssaultRifleController>("AssaultRifleWeaponDrop", SaveFile.WeaponUnlockFlags.AssaultRifle, 60f, new AnimatorController()
            .State("Empty", 0f, true).State("Ready", 0f, true).State("Fire", 0.08f)
            .Transition("Any", "Fire", "ShotFired").Transition("Fire", "Ready", null).When("HasAmmoRemaining", true)
            .Transition("Fire", "Empty", null).When("HasAmmoRemaining", false)
            .Transition("Empty", "Ready", "HasAmmoRemaining", true).Transition("Ready", "Empty", "HasAmmoRemaining", false));
        rifle.BulletPrefab = Bullet("RifleBullet", SaveFile.WeaponUnlockFlags.AssaultRifle, 1);
        rifle.IsRepeating = true;
        rifle.MinRepeatFireTime = 0.08f;
        Reloaded(rifle, Ammo("RifleMagazine", AmmoType.Red));
        // The rifle starts with a magazine already in it, placed at the snap point.
        rifle.CurrentMagazine = Loaded(rifle);
        rifle.SpentMagMesh = new Mesh();
        // Cases leave 0.05 to the gun's right as 0.01 physics bodies.
        rifle.CaseExitPoint = Point(rifle.gameObject, "CaseExit", new Vector3(0.05f, 0f, 0f));
        rifle.SpentCase = Body(Engine.CreatePrefab("RifleCase"), 0.01f);
        rifle.SlideSound = Clip("Slide");
        return rifle.gameObject;
    }

    // Open after the last shell or on unloading, Close once a new clip is in, Fire between.
    static GameObject Bouncer()
    {
        // Closed, Open and Fire can each be reached from any state by its own trigger. Fire then
        // falls back to Closed without a trigger.
        BouncerController bouncer = Gun<BouncerController>("BouncerWeaponDrop", SaveFile.WeaponUnlockFlags.Bouncer, 30f, new AnimatorController()
            .State("Closed", 0f, true).State("Fire", 0.2f).State("Open", 0.2f)
            .Transition("Any", "Fire", "Fire").Transition("Any", "Open", "Open").Transition("Any", "Closed", "Close")
            .Transition("Fire", "Closed", null));
        GameObject bullet = Bullet("BouncerBullet", SaveFile.WeaponUnlockFlags.Bouncer, 1);
        // Each bounce keeps a factor of 0.8, for up to 3 bounces.
        bullet.GetComponent<BulletController>().BounceFactor = 0.8f;
        bullet.GetComponent<BulletController>().NumberOfBouncesMax = 3;
        bouncer.BulletPrefab = bullet;
        // Five bullets per pull, matching the five shell indicators below.
        bouncer.ShotsPerPull = 5;
        bouncer.Randomness = 0.08f;
        Reloaded(bouncer, Ammo("BouncerClip", AmmoType.Orange));
        bouncer.CurrentMagazine = Loaded(bouncer);
        bouncer.SpentMagMesh = new Mesh();
        bouncer.SpentShell = Engine.CreatePrefab("BouncerShell");
        bouncer.SpentShellEjectionLocation = Point(bouncer.gameObject, "ShellExit", new Vector3(0.05f, 0f, 0f));
        // Each indicator gets its own MeshRenderer, a fresh "ShellIndicator" material and a
        // HUDNumber. The HUDNumbers fill the five slots in order.
        bouncer.ShellIndicators = new HUDNumber[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject indicator = Child(bouncer.gameObject, "Shell" + i);
            indicator.AddComponent<MeshRenderer>().material = new Material("ShellIndicator");
            bouncer.ShellIndicators[i] = indicator.AddComponent<HUDNumber>();
        }
        bouncer.OpenSound = Clip("Open");
        bouncer.CloseSound = Clip("Close");
        return bouncer.gameObject;
    }

    static GameObject DartGun()
    {
        DartGun dartGun = Gun<DartGun>("DartWeaponDrop", SaveFile.WeaponUnlockFlags.DartGun, 45f);
        // The dart gun's animator lives on its "Darts" child, with a single idle state, because
        // Gun was given no controller.
        dartGun.AnimatorOverride = Child(dartGun.gameObject, "Darts").AddComponent<Animator>();
        dartGun.AnimatorOverride.controller = new AnimatorController().State("Idle", 0f, true);
        GameObject bullet = Bullet("RedBulletDart", SaveFile.WeaponUnlockFlags.DartGun, 1);
        // Darts deal dart damage, at 1 base.
        bullet.GetComponent<BulletController>().DoDartDamage = true;
        dartGun.BulletPrefab = bullet;
        dartGun.IsRepeating = true;
        // A minimum of 0.1 s between repeats allows up to 10 darts a second.
        dartGun.MinRepeatFireTime = 0.1f;
        Reloaded(dartGun, Ammo("DartClip", AmmoType.Red));
        dartGun.FullBulletPrefab = Engine.CreatePrefab("Dart");
        dartGun.DartPos = Point(dartGun.gameObject, "DartPos", Vector3.zero);
        dartGun.FrontClip = Child(dartGun.gameObject, "FrontClip");
        dartGun.BackClip = Child(dartGun.gameObject, "BackClip");
        // There is a single link, Link0, and it starts hidden.
        dartGun.Links = Parts(dartGun.gameObject, "Link", 1);
        dartGun.Links[0].SetActive(false);
        dartGun.FrontHalf = Child(dartGun.gameObject, "FrontHalf").AddComponent<ReverseIfLeftHanded>();
        dartGun.SecondaryGrip = SecondaryGrip(dartGun.gameObject);
        dartGun.PingSound = Clip("Ping");
        // The muzzle object gets its own pitch randomizer, besides the one on the GunAudio child.
        dartGun.BulletSpawnPoint.gameObject.AddComponent<PitchRandomizer>();
        dartGun.gameObject.AddComponent<DartGunLoader>();
        return dartGun.gameObject;
    }

    // The barrel spins while the trigger is held (IsFiring) and stops on Stop. Heavy: held by its grip (the origin),
    // the Grabber eases it to a fixed tilt that turns its z axis up and back from a level hand, so the barrel runs
    // along (0, 2, -1) of the gun and the muzzle sits 0.3 out on it, its up along the world's up in that pose; each of
    // its thirty shots a second barely kicks.
    static GameObject Minigun()
    {
        // IsFiring true moves any state into the looping Spinning state. The Stop trigger moves it
        // back to Stopped.
        Minigun minigun = Gun<Minigun>("Minigun", SaveFile.WeaponUnlockFlags.Minigun, 70f, new AnimatorController()
            .State("Stopped", 0f, true).State("Spinning", 0.1f, true)
            .Transition("Any", "Spinning", "IsFiring", true).Transition("Any", "Stopped", "Stop"));
        // The vector normalized is about (0, 0.894, -0.447). Scaled by 0.3, it puts the muzzle at
        // about (0, 0.268, -0.134).
        Vector3 aim = new Vector3(0f, 2f, -1f).normalized;
        minigun.BulletSpawnPoint.localPosition = aim * 0.3f;
        // The up hint (0, 1, 2) has a dot product of 0 with (0, 2, -1), so it is already at right
        // angles to the aim and the rotation is exact.
        minigun.BulletSpawnPoint.localRotation = Quaternion.LookRotation(aim, new Vector3(0f, 1f, 2f));
        minigun.BulletPrefab = Bullet("MinigunBullet", SaveFile.WeaponUnlockFlags.Minigun, 1);
        minigun.IsRepeating = true;
        // A minimum of 0.03 s between repeats sets the fastest rate.
        minigun.MinRepeatFireTime = 0.03f;
        minigun.Randomness = 0.03f;
        minigun.KnockBack = 0.01f;
        // Kick per shot is 0.01, and rock-back is 0.5.
        minigun.RockBack = 0.5f;
        minigun.MuzzleFlashPoolID = ObjectPooler.PooledObjectID.MinigunMuzzleFlash;
        // The centre of gravity is at the grip, the origin.
        minigun.CenterOfGravity = Point(minigun.gameObject, "CenterOfGravity", Vector3.zero);
        minigun.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        MinigunBarrelAnimator barrel = minigun.gameObject.AddComponent<MinigunBarrelAnimator>();
        // The barrel animator shares ActionSoundSource from Gun for its click and stop-spin
        // sounds.
        barrel.ClickAudio = minigun.ActionSoundSource;
        barrel.Click = Clip("Click");
        barrel.StopSpin = Clip("StopSpin");
        minigun.GetComponent<Grabbable>().Heavy = true;
        return minigun.gameObject;
    }

    /// <summary>
    /// The HUD number object and its material both carry the given name.
    /// </summary>
    static HUDNumber Counter(GameObject gun, string name)
    {
        GameObject counter = Child(gun, name);
        counter.AddComponent<MeshRenderer>().material = new Material(name);
        return counter.AddComponent<HUDNumber>();
    }

    // Both shotguns: OpenClose opens the barrels (StartOpening, SpitShells, Open) and closes them (StartClosing,
    // Close or Closed); Fire plays the shot; each barrel takes one shell at its load point.
    static AnimatorController BreakAction(string open, bool spit, string closed)
    {
        // The open and closed event names are parameters, so each shotgun gets the callbacks it
        // expects. InstantOpen and InstantClose jump from any state with no events, so
        // StartOpening and the rest do not fire on those jumps.
        AnimatorController animator = new AnimatorController()
            .State("Closed", 0f, true).State("Fire", 0.1f).State("Opening", 0.3f).State("Open", 0f, true).State("Closing", 0.3f)
            .Event("Opening", 0f, "StartOpening").Event("Opening", 0.3f, open).Event("Closing", 0f, "StartClosing").Event("Closing", 0.3f, closed)
            .Transition("Closed", "Fire", "Fire").Transition("Fire", "Closed", null)
            .Transition("Closed", "Opening", "OpenClose").Transition("Opening", "Open", null)
            .Transition("Open", "Closing", "OpenClose").Transition("Closing", "Closed", null)
            .Transition("Any", "Open", "InstantOpen").Transition("Any", "Closed", "InstantClose");
        // SpitShells fires at 0.2, before the 0.3 end of Opening, and only when spit is true.
        return spit ? animator.Event("Opening", 0.2f, "SpitShells") : animator;
    }

    static GameObject DoubleShotgun()
    {
        // The new shotgun's events are Open and Close, and its barrels spit their shells.
        NewDoubleShotgun shotgun = Gun<NewDoubleShotgun>("NewShotgunWeaponDrop", SaveFile.WeaponUnlockFlags.DoubleShotgun, 35f, BreakAction("Open", true, "Close"));
        // No Loaded call follows, so the shotgun starts with no magazine object inside.
        Reloaded(shotgun, Ammo<ShotgunShellNew>("ShotgunShell", AmmoType.Red));
        shotgun.BulletPrefab = Bullet("ShotgunPellet", SaveFile.WeaponUnlockFlags.DoubleShotgun, 1);
        // Eight pellets per pull, each spread by 0.1.
        shotgun.ShotsPerPull = 8;
        shotgun.Randomness = 0.1f;
        // Muzzles sit 0.02 to either side at z 0.3. The load points sit at z 0.05.
        shotgun.LeftBulletSpawnPoint = Point(shotgun.gameObject, "LeftMuzzle", new Vector3(-0.02f, 0f, 0.3f));
        shotgun.RightBulletSpawnPoint = Point(shotgun.gameObject, "RightMuzzle", new Vector3(0.02f, 0f, 0.3f));
        shotgun.LeftShellLoadLocation = Point(shotgun.gameObject, "LeftShellLoad", new Vector3(-0.02f, 0f, 0.05f));
        shotgun.RightShellLoadLocation = Point(shotgun.gameObject, "RightShellLoad", new Vector3(0.02f, 0f, 0.05f));
        // The auto-load points reuse the same transforms as the hand load points.
        shotgun.LeftShellAutoLoadLocation = shotgun.LeftShellLoadLocation;
        shotgun.RightShellAutoLoadLocation = shotgun.RightShellLoadLocation;
        // Each shell is a child of its load point, so it moves with it.
        shotgun.LeftShell = Child(shotgun.LeftShellLoadLocation.gameObject, "LeftShell");
        shotgun.RightShell = Child(shotgun.RightShellLoadLocation.gameObject, "RightShell");
        // Indicator order: left loaded, right loaded, left spent, right spent.
        GameObject[] indicators = Parts(shotgun.gameObject, "ShellIndicator", 4);
        shotgun.LeftShellIndicatorLoaded = indicators[0];
        shotgun.RightShellIndicatorLoaded = indicators[1];
        shotgun.LeftShellIndicatorSpent = indicators[2];
        shotgun.RightShellIndicatorSpent = indicators[3];
        shotgun.ShellPrefabSpent = Body(Engine.CreatePrefab("ShotgunShellSpent"), 0.02f);
        shotgun.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        shotgun.OpenSound = Clip("Open");
        shotgun.CloseSound = Clip("Close");
        return shotgun.gameObject;
    }

    // The older shotgun (no drop name): its shells are ShotgunShell.
    static GameObject Shotgun()
    {
        // It shares the DoubleShotgun unlock flag. Its closing event is "Closed", and it has no
        // SpitShells event.
        ShotgunController shotgun = Gun<ShotgunController>("ShotgunWeaponDrop", SaveFile.WeaponUnlockFlags.DoubleShotgun, 35f, BreakAction("Open", false, "Closed"));
        // The shell is set directly rather than through Reloaded, so no reload rig is built for
        // this gun. It still yields an ammo drop.
        shotgun.MagazinePrefab = Ammo<ShotgunShell>("OldShotgunShell", AmmoType.Red);
        shotgun.BulletPrefab = Bullet("OldShotgunPellet", SaveFile.WeaponUnlockFlags.DoubleShotgun, 1);
        shotgun.ShotsPerPull = 8;
        shotgun.Randomness = 0.1f;
        shotgun.LeftBulletSpawnPoint = Point(shotgun.gameObject, "LeftMuzzle", new Vector3(-0.02f, 0f, 0.3f));
        shotgun.RightBulletSpawnPoint = Point(shotgun.gameObject, "RightMuzzle", new Vector3(0.02f, 0f, 0.3f));
        shotgun.LeftShellLoadLocation = Point(shotgun.gameObject, "LeftShellLoad", new Vector3(-0.02f, 0f, 0.05f));
        shotgun.RightShellLoadLocation = Point(shotgun.gameObject, "RightShellLoad", new Vector3(0.02f, 0f, 0.05f));
        shotgun.LeftShell = Child(shotgun.LeftShellLoadLocation.gameObject, "LeftShell");
        shotgun.RightShell = Child(shotgun.RightShellLoadLocation.gameObject, "RightShell");
        shotgun.LeftShellIndicator = Counter(shotgun.gameObject, "LeftShellIndicator");
        shotgun.RightShellIndicator = Counter(shotgun.gameObject, "RightShellIndicator");
        shotgun.ShellPrefabSpent = Body(Engine.CreatePrefab("OldShotgunShellSpent"), 0.02f);
        shotgun.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        return shotgun.gameObject;
    }

    // Open (bool) swings the cylinder out (StartOpen, SetFullyOpen drops the shells) and back (StartClose,
    // SetFullyClosed); InsertBullets plays the speed loader; Fire turns the cylinder.
    static GameObject Revolver()
    {
        // The Open bool drives both Opening and Closing. InsertBullets runs Insert from Open and
        // returns to Open. Fire is reachable only from Closed.
        Revolver revolver = Gun<Revolver>("RevolverWeaponDrop", SaveFile.WeaponUnlockFlags.Revolver, 60f, new AnimatorController()
            .State("Closed", 0f, true).State("Fire", 0.15f).State("Opening", 0.3f).State("Open", 0f, true).State("Insert", 0.2f).State("Closing", 0.3f)
            .Event("Opening", 0f, "StartOpen").Event("Opening", 0.3f, "SetFullyOpen").Event("Closing", 0f, "StartClose").Event("Closing", 0.3f, "SetFullyClosed")
            .Transition("Closed", "Fire", "Fire").Transition("Fire", "Closed", null)
            .Transition("Closed", "Opening", "Open", true).Transition("Opening", "Open", null)
            .Transition("Open", "Insert", "InsertBullets").Transition("Insert", "Open", null)
            .Transition("Open", "Closing", "Open", false).Transition("Closing", "Closed", null));
        Reloaded(revolver, Ammo("SpeedLoader", AmmoType.Red));
        revolver.BulletPrefab = Bullet("RevolverBullet", SaveFile.WeaponUnlockFlags.Revolver, 3);
        // Six live rounds and six spent ones. The spent set starts hidden.
        revolver.Bullets = Parts(revolver.gameObject, "Round", 6);
        revolver.SpentBullets = Parts(revolver.gameObject, "SpentRound", 6);
        foreach (GameObject spent in revolver.SpentBullets)
        {
            spent.SetActive(false);
        }
        revolver.UnfiredBulletPrefab = Body(Engine.CreatePrefab("RevolverRound"), 0.01f);
        revolver.SpentBulletPrefab = Body(Engine.CreatePrefab("RevolverCase"), 0.01f);
        revolver.SpeedLoaderEmpty = Body(Engine.CreatePrefab("SpeedLoaderEmpty"), 0.03f);
        // The cylinder and the ammo counter each flip for left-handed use.
        revolver.Reversible = Child(revolver.gameObject, "Cylinder").AddComponent<ReverseIfLeftHanded>();
        revolver.AmmoCounterReversible = Child(revolver.gameObject, "CounterHolder").AddComponent<ReverseIfLeftHanded>();
        revolver.AmmoCount = Counter(revolver.gameObject, "AmmoCount");
        revolver.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        revolver.LockSound = Clip("Lock");
        revolver.UnlockSound = Clip("Unlock");
        return revolver.gameObject;
    }

    // The bolt: ready on start (SetReadyToFire); Fire cycles it (EjectCasing, ReadyForClip, SetReadyToFire);
    // OpenBolt opens it for a clip; StripBullets strips the clip (PingOffStripper) and closes it.
    static GameObject Railgun()
    {
        // Ready is only the initial state; its event at 0 sets the gun ready on start. Fire,
        // BoltOpen and Strip all end in the looping BoltOpened state. The Fire timeline runs: bolt
        // opens at 0.1, casing ejects at 0.15, ready for a clip at 0.2, bolt closes at 0.3, ready
        // to fire at 0.4.
        RailgunController railgun = Gun<RailgunController>("RailgunWeaponDrop", SaveFile.WeaponUnlockFlags.Railgun, 200f, new AnimatorController()
            .State("Ready", 0f, true).State("Fire", 0.4f).State("BoltOpen", 0.2f).State("BoltOpened", 0f, true).State("Strip", 0.3f)
            .Event("Ready", 0f, "SetReadyToFire")
            .Event("Fire", 0.1f, "BoltSlideOpen").Event("Fire", 0.15f, "EjectCasing").Event("Fire", 0.2f, "ReadyForClip")
            .Event("Fire", 0.3f, "BoltSlideClosed").Event("Fire", 0.4f, "SetReadyToFire")
            .Event("BoltOpen", 0.1f, "BoltSlideOpen").Event("BoltOpen", 0.2f, "ReadyForClip")
            .Event("Strip", 0.1f, "PingOffStripper").Event("Strip", 0.2f, "BoltSlideClosed").Event("Strip", 0.3f, "SetReadyToFire")
            .Transition("Any", "Fire", "Fire").Transition("Fire", "BoltOpened", null)
            .Transition("Any", "BoltOpen", "OpenBolt").Transition("BoltOpen", "BoltOpened", null)
            .Transition("Any", "Strip", "StripBullets").Transition("Strip", "BoltOpened", null));
        Reloaded(railgun, Ammo("RailgunClip", AmmoType.Purple));
        // The railgun's bullet is built directly rather than with Bullet because it needs the
        // hitscan component.
        GameObject bullet = Engine.CreatePrefab("RailgunBullet");
        bullet.AddComponent<Rigidbody>().useGravity = false;
        HitscanBulletController hitscan = bullet.AddComponent<HitscanBulletController>();
        hitscan.FromWeapon = SaveFile.WeaponUnlockFlags.Railgun;
        hitscan.BaseDamage = 5;
        hitscan.NeverHitPlayer = true;
        // Damage 5 and penetrating, so one shot can pass through several targets.
        hitscan.Penetrating = true;
        railgun.BulletPrefab = bullet;
        railgun.StripperClip = Child(railgun.gameObject, "StripperClip", false);
        // The stripper clip's RailgunClip starts disabled.
        railgun.StripperClip.AddComponent<RailgunClip>().enabled = false;
        // There are four rounds and four round bones, matched by index.
        railgun.Bullets = Parts(railgun.gameObject, "Round", 4);
        railgun.BulletBones = Parts(railgun.gameObject, "RoundBone", 4);
        railgun.SpentClip = Body(Engine.CreatePrefab("RailgunSpentClip"), 0.03f);
        GameObject spent = Body(Engine.CreatePrefab("RailgunCase"), 0.01f);
        // The spent case is kinematic and its disappear timer is not counting, so it stays put
        // until that timer is started.
        spent.GetComponent<Rigidbody>().isKinematic = true;
        spent.AddComponent<DisappearWithTime>().IsCountingDown = false;
        railgun.SpentBullet = spent;
        railgun.UnspentBullet = Body(Engine.CreatePrefab("RailgunRound"), 0.01f);
        railgun.BoltTransform = Point(railgun.gameObject, "Bolt", Vector3.zero);
        railgun.BulletsRemainingIndicator = Counter(railgun.gameObject, "BulletsRemaining");
        railgun.BoltSlideOpenSound = Clip("BoltOpen");
        railgun.BoltSlideClosedSound = Clip("BoltClosed");
        railgun.PingClipSound = Clip("PingClip");
        railgun.InsertClipSound = Clip("InsertClip");
        return railgun.gameObject;
    }

    /// <summary>
    /// The pistol flag picks the component. The pistol uses LaserPistolBullet and the rifle uses
    /// the base LaserBulletController.
    /// </summary>
    static GameObject Laser(string name, SaveFile.WeaponUnlockFlags id, int damage, bool pistol)
    {
        GameObject bullet = Engine.CreatePrefab(name);
        bullet.AddComponent<Rigidbody>().useGravity = false;
        LaserBulletController laser = pistol ? bullet.AddComponent<LaserPistolBullet>() : bullet.AddComponent<LaserBulletController>();
        laser.FromWeapon = id;
        laser.BaseDamage = damage;
        laser.NeverHitPlayer = true;
        // The beam prefab and the segment prefab are named from the bullet, for example
        // "LaserRifleBulletBeam". The beam removes itself after 0.2 s.
        laser.LaserObject = Engine.CreatePrefab(name + "Beam");
        laser.LaserObject.AddComponent<DisappearWithTime>().TimeUntilDisappear = 0.2f;
        laser.LaserSegment = Engine.CreatePrefab(name + "Segment");
        return bullet;
    }

    // Open and Close triggers: StartOpening, FinishOpening (drops a used cell), StartClosing, FinishClosing.
    static GameObject LaserRifle()
    {
        // Open and Close triggers step through the four states. InstaClose jumps from any state to
        // Closed without firing StartClosing or FinishClosing.
        LaserRifle rifle = Gun<LaserRifle>("LaserRifleWeaponDrop", SaveFile.WeaponUnlockFlags.LaserRifle, 100f, new AnimatorController()
            .State("Closed", 0f, true).State("Opening", 0.3f).State("Open", 0f, true).State("Closing", 0.3f)
            .Event("Opening", 0f, "StartOpening").Event("Opening", 0.3f, "FinishOpening").Event("Closing", 0f, "StartClosing").Event("Closing", 0.3f, "FinishClosing")
            .Transition("Closed", "Opening", "Open").Transition("Opening", "Open", null)
            .Transition("Open", "Closing", "Close").Transition("Closing", "Closed", null).Transition("Any", "Closed", "InstaClose"));
        rifle.gameObject.AddComponent<AnimationStateManager>();
        Reloaded(rifle, Ammo("LaserRifleCell", AmmoType.Purple));
        // The rifle starts with a cell already in it.
        rifle.CurrentMagazine = Loaded(rifle);
        rifle.BulletPrefab = Laser("LaserRifleBullet", SaveFile.WeaponUnlockFlags.LaserRifle, 1, false);
        rifle.IsRepeating = true;
        // A minimum of 0.05 s between repeats caps fire at 20 shots a second.
        rifle.MinRepeatFireTime = 0.05f;
        // Charge and battery counters each get a material with their own name.
        rifle.Chargeinfo = Counter(rifle.gameObject, "Chargeinfo");
        rifle.Batteryinfo = Counter(rifle.gameObject, "Batteryinfo");
        rifle.ChargeAudio = Child(rifle.gameObject, "ChargeAudio").AddComponent<AudioSource>();
        rifle.ShotSound = Clip("LaserShot");
        rifle.ShotRepeatSound = Clip("LaserRepeat");
        rifle.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        return rifle.gameObject;
    }

    // Fire empties the tube; Load slides a rocket in and ends with FinishLoading.
    static GameObject RocketLauncher()
    {
        // Fire and Load can start from any state and both return to Idle. During Load,
        // PlaySlideSound fires at 0.1 and FinishLoading fires at the 0.4 end.
        RocketLauncher launcher = Gun<RocketLauncher>("RocketLauncherWeaponDrop", SaveFile.WeaponUnlockFlags.RocketLauncher, 20f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.2f).State("Load", 0.4f)
            .Event("Load", 0.1f, "PlaySlideSound").Event("Load", 0.4f, "FinishLoading")
            .Transition("Any", "Fire", "Fire").Transition("Fire", "Idle", null).Transition("Any", "Load", "Load").Transition("Load", "Idle", null));
        // Reloaded must run before the rotation line below, which reads ReloadAnimObject.
        Reloaded(launcher, Ammo("Rocket", AmmoType.Green));
        launcher.CurrentMagazine = Loaded(launcher);
        GameObject rocket = Bullet("RocketProjectile", SaveFile.WeaponUnlockFlags.RocketLauncher, 0);
        // The rocket itself deals 0 damage. On a hit it becomes a 3-range, 10-damage explosion,
        // which replaces the target's own hit object.
        rocket.GetComponent<BulletController>().HitObject = Blast("RocketExploded", SaveFile.WeaponUnlockFlags.RocketLauncher, 3f, 10f);
        rocket.GetComponent<BulletController>().OverrideTargetHitObject = true;
        launcher.BulletPrefab = rocket;
        launcher.Light1 = Child(launcher.gameObject, "Light1");
        launcher.Light2 = Child(launcher.gameObject, "Light2");
        // The sight flips for left-handed use.
        launcher.ReversableSight = Child(launcher.gameObject, "Sight").AddComponent<ReverseIfLeftHanded>();
        launcher.SlideSound = Clip("Slide");
        launcher.FinishSlideSound = Clip("FinishSlide");
        // The code turns the spawn point on the rig; the rig's end pose turns the rocket back into line.
        launcher.ReloadAnimObject.transform.localRotation = Quaternion.Inverse(Quaternion.Euler(0f, 21.527f, 90f));
        // SpawnPos sits at the rig's origin, so it takes the rig's rotation.
        launcher.AutoReloadSpawnPos = Point(launcher.ReloadAnimObject, "SpawnPos", Vector3.zero);
        return launcher.gameObject;
    }

    // OpenClose breaks the barrel open (BeginOpen, Eject drops the spent shell) and shut (BeginClose, Closed).
    static GameObject GrenadeLauncher()
    {
        // The type name GrenadeLaucher stands as written. OpenClose toggles between the open and
        // closed states, with Eject at the end of Opening.
        GrenadeLaucher launcher = Gun<GrenadeLaucher>("GrenadeLauncherWeaponDrop", SaveFile.WeaponUnlockFlags.GrenadePistol, 15f, new AnimatorController()
            .State("Closed", 0f, true).State("Opening", 0.3f).State("Open", 0f, true).State("Closing", 0.3f)
            .Event("Opening", 0f, "BeginOpen").Event("Opening", 0.3f, "Eject").Event("Closing", 0f, "BeginClose").Event("Closing", 0.3f, "Closed")
            .Transition("Closed", "Opening", "OpenClose").Transition("Opening", "Open", null)
            .Transition("Open", "Closing", "OpenClose").Transition("Closing", "Closed", null));
        Reloaded(launcher, Ammo("Grenade", AmmoType.Green));
        launcher.CurrentMagazine = Loaded(launcher);
        GameObject grenade = Bullet("GrenadeProjectile", SaveFile.WeaponUnlockFlags.GrenadePistol, 0);
        // Grenades arc under gravity, unlike the other bullets, which Bullet builds without it.
        grenade.GetComponent<Rigidbody>().useGravity = true;
        // A grenade hit becomes a 3-range, 8-damage blast.
        grenade.GetComponent<BulletController>().HitObject = Blast("GrenadeExploded", SaveFile.WeaponUnlockFlags.GrenadePistol, 3f, 8f);
        grenade.GetComponent<BulletController>().OverrideTargetHitObject = true;
        launcher.BulletPrefab = grenade;
        launcher.SpentShellPrefab = Body(Engine.CreatePrefab("GrenadeShellSpent"), 0.02f);
        launcher.FullIndicator = Child(launcher.gameObject, "FullIndicator");
        // The empty indicator is made with Child's false flag, while the full indicator is made
        // without it.
        launcher.EmptyIndicator = Child(launcher.gameObject, "EmptyIndicator", false);
        launcher.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        launcher.OpenSound = Clip("Open");
        launcher.CloseSound = Clip("Close");
        return launcher.gameObject;
    }

    // Open (bool) swings the cylinder out (StartOpen, DropUsedAmmo, SetFullyOpen) and back (StartClose,
    // SetFullyClosed); Load and Fire play in place.
    static GameObject StickyLauncher()
    {
        // The Open bool drives both directions. DropUsedAmmo fires halfway through Opening, at
        // 0.15. InstantOpen jumps from any state straight to Open.
        StickyLauncher launcher = Gun<StickyLauncher>("StickyLauncherWeaponDrop", SaveFile.WeaponUnlockFlags.StickyLauncher, 12f, new AnimatorController()
            .State("Closed", 0f, true).State("Opening", 0.3f).State("Open", 0f, true).State("Closing", 0.3f)
            .Event("Opening", 0f, "StartOpen").Event("Opening", 0.15f, "DropUsedAmmo").Event("Opening", 0.3f, "SetFullyOpen")
            .Event("Closing", 0f, "StartClose").Event("Closing", 0.3f, "SetFullyClosed")
            .Transition("Closed", "Opening", "Open", true).Transition("Opening", "Open", null)
            .Transition("Open", "Closing", "Open", false).Transition("Closing", "Closed", null)
            .Transition("Any", "Open", "InstantOpen"));
        Reloaded(launcher, Ammo("StickyCartridge", AmmoType.Green));
        GameObject sticky = Bullet("StickyGrenade", SaveFile.WeaponUnlockFlags.StickyLauncher, 0);
        // Stickies have no HitObject. Their blast prefab is kept on the launcher instead.
        sticky.GetComponent<BulletController>().IsSticky = true;
        launcher.BulletPrefab = sticky;
        launcher.GrenadeExplosionPrefab = Blast("StickyExplosion", SaveFile.WeaponUnlockFlags.StickyLauncher, 3f, 8f);
        launcher.SpentGrenadeCartridgePrefab = Body(Engine.CreatePrefab("StickyCartridgeSpent"), 0.03f);
        launcher.GrenadeCartridge = Child(launcher.gameObject, "GrenadeCartridge");
        launcher.SecondaryGrip = SecondaryGrip(launcher.gameObject);
        // This re-enables the grip that SecondaryGrip created disabled, so the sticky launcher can
        // be held with two hands from the start.
        launcher.SecondaryGrip.Disabled = false;
        launcher.Reversible = Child(launcher.gameObject, "Cylinder").AddComponent<ReverseIfLeftHanded>();
        launcher.AmmoCounterReversible = Child(launcher.gameObject, "CounterHolder").AddComponent<ReverseIfLeftHanded>();
        launcher.AmmoCount = Counter(launcher.gameObject, "AmmoCount");
        launcher.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        launcher.OpenSound = Clip("Open");
        launcher.CloseSound = Clip("Close");
        launcher.DetonateSound = Clip("Detonate");
        return launcher.gameObject;
    }

    // Fire and Fire2 play the pulse; the pulse itself is a cone of spheres in front of the muzzle.
    static GameObject SonicPulseGenerator()
    {
        // Speed is 0 because the pulse is a kinematic object, not a flying bullet. Fire and Fire2
        // are separate 0.2 states that both return to Idle.
        SonicPulseGenerator spg = Gun<SonicPulseGenerator>("SPGWeaponDrop", SaveFile.WeaponUnlockFlags.SonicPulseGenerator, 0f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.2f).State("Fire2", 0.2f)
            .Transition("Any", "Fire", "Fire").Transition("Any", "Fire2", "Fire2").Transition("Fire", "Idle", null).Transition("Fire2", "Idle", null));
        Reloaded(spg, Ammo("SPGBattery", AmmoType.Purple));
        spg.CurrentMagazine = Loaded(spg);
        GameObject pulse = Engine.CreatePrefab("ConePulse");
        pulse.AddComponent<Rigidbody>().isKinematic = true;
        ConePulse cone = pulse.AddComponent<ConePulse>();
        // The spheres widen and move out with the index: index 0 at z 0.5 with scale 1, index 1 at
        // z 1.7 with scale 2, index 2 at z 2.9 with scale 3.
        cone.PulseCollisionSpheres = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            cone.PulseCollisionSpheres[i] = Child(pulse, "Sphere" + i);
            cone.PulseCollisionSpheres[i].transform.localPosition = new Vector3(0f, 0f, 0.5f + 1.2f * i);
            cone.PulseCollisionSpheres[i].transform.localScale = Vector3.one * (1f + i);
        }
        // The pulse object removes itself after 1 s.
        pulse.AddComponent<DisappearWithTime>().TimeUntilDisappear = 1f;
        spg.BulletPrefab = pulse;
        // The redirect cone uses the muzzle transform itself, not a copy of it.
        spg.RedirectConeTransform = spg.BulletSpawnPoint;
        spg.RedirectConePrefab = Engine.CreatePrefab("RedirectCone");
        // Only the lower ammo count is set here, on a child named AmmoCount.
        spg.AmmoCountLower = Counter(spg.gameObject, "AmmoCount");
        spg.InsertedBattery = Child(spg.gameObject, "InsertedBattery");
        spg.EmptyBattery = Body(Engine.CreatePrefab("SPGBatteryEmpty"), 0.03f);
        spg.LowAmmo1 = Clip("LowAmmo1");
        spg.LowAmmo2 = Clip("LowAmmo2");
        spg.LowAmmo3 = Clip("LowAmmo3");
        return spg.gameObject;
    }

    /// <summary>
    /// Arrows keep gravity on their Rigidbody and credit no weapon (NoWeapon). They penetrate by
    /// default.
    /// </summary>
    static GameObject Arrow(string name, int damage)
    {
        GameObject arrow = Engine.CreatePrefab(name);
        arrow.AddComponent<Rigidbody>();
        arrow.AddComponent<ParticleSystem>();
        CompoundBowArrow controller = arrow.AddComponent<CompoundBowArrow>();
        controller.FromWeapon = SaveFile.WeaponUnlockFlags.NoWeapon;
        controller.BaseDamage = damage;
        controller.NeverHitPlayer = true;
        controller.Penetrates = true;
        Child(arrow, "Shaft");
        controller.Wobbler = arrow.AddComponent<ArrowWobbler>();
        // The wobbler is added disabled, and the arrow keeps a reference to it.
        controller.Wobbler.enabled = false;
        arrow.AddComponent<ArrowController>();
        return arrow;
    }

    // The bow (model units are centimetres, its z axis points back at the archer): the other hand takes the
    // string (BowSecondaryGripLocation, its second grip, resting 18 behind the grip) and draws it back, the bow
    // aiming from the string hand through the grip hand; Draw is scrubbed by the draw, Fire plays on release.
    static GameObject CompoundBow()
    {
        // The drop is a holder with the bow as a child. Only the child gets the body, grab and
        // controller.
        GameObject holder = Engine.CreatePrefab("CompoundBowWeaponDrop");
        // Size 20 inside a 0.01 scale gives a 0.2 box in world units.
        GameObject gameObject = Body(Child(holder, "CompoundBow"), 20f);
        gameObject.transform.localScale = Vector3.one * 0.01f;
        Grabbable grabbable = gameObject.AddComponent<Grabbable>();
        grabbable.IsPhysicsBased = false;
        // The 180-degree snap turns the bow's back-pointing z axis to face forward in the hand.
        grabbable.SnapRotation = new Vector3(0f, 180f, 0f);
        gameObject.AddComponent<Animator>().controller = new AnimatorController()
            .State("Draw", 1f).State("Fire", 0.2f).Transition("Any", "Fire", "Fire").Transition("Fire", "Draw", null);
        gameObject.AddComponent<AnimationStateManager>();
        CompoundBow bow = gameObject.AddComponent<CompoundBow>();
        bow.enabled = false;
        bow.GrabComponent = grabbable;
        // At 18 along z, which points back at the archer, the arrow spawn sits 18 cm behind the
        // grip.
        bow.ArrowSpawnLocation = Point(gameObject, "ArrowSpawn", new Vector3(0f, 0f, 18f));
        bow.BulletSpawnPoint = Point(bow.ArrowSpawnLocation.gameObject, "Nock", Vector3.zero);
        // The nock is turned 180 degrees about y, so bullets leave along the bow's forward
        // direction, opposite its z axis.
        bow.BulletSpawnPoint.localRotation = Quaternion.Euler(0f, 180f, 0f);
        // The arrow spawn, the snap point, the string mimic and the string grip all share one
        // position.
        bow.MagazineSnapLocation = bow.ArrowSpawnLocation;
        bow.GrabMimicTransform = Point(gameObject, "StringMimic", bow.ArrowSpawnLocation.localPosition);
        GameObject stringGrip = Child(gameObject, "BowSecondaryGripLocation");
        stringGrip.transform.localPosition = bow.ArrowSpawnLocation.localPosition;
        bow.ArrowGrabLocation = stringGrip.AddComponent<Grabbable>();
        bow.ArrowGrabLocation.ParentGripLocation = grabbable;
        // With an offset of 0, the string grip is used exactly at its position.
        bow.ArrowGrabLocation.SecondaryGripOffset = 0f;
        grabbable.SecondaryGripLocation = bow.ArrowGrabLocation;
        grabbable.ReverseSecondaryGripDirection = true;
        bow.GrabHelperCollider = stringGrip.AddComponent<SphereCollider>();
        // A radius of 5 in bow units is 0.05 in world units. The collider starts disabled.
        bow.GrabHelperCollider.radius = 5f;
        bow.GrabHelperCollider.enabled = false;
        // The layer is copied from the bow, which Body set to PhysicsProp. The holder keeps its
        // own layer.
        stringGrip.layer = gameObject.layer;
        // A standard arrow deals 4. The explosive arrow deals 1 on contact and then a 3-range,
        // 8-damage blast.
        bow.StandardArrowPrefab = Arrow("Arrow", 4);
        GameObject explosive = Arrow("ExplosiveArrow", 1);
        // The explosive arrow stops at its first hit instead of passing through, so that hit can
        // become its blast.
        explosive.GetComponent<BulletController>().Penetrates = false;
        explosive.GetComponent<BulletController>().HitObject = Blast("ArrowExploded", SaveFile.WeaponUnlockFlags.NoWeapon, 3f, 8f);
        explosive.GetComponent<BulletController>().OverrideTargetHitObject = true;
        bow.ExplosiveStandardArrowPrefab = explosive;
        bow.ArrowGuideMarker = Engine.CreatePrefab("ArrowGuideMarker");
        bow.ArrowOnBow = Child(gameObject, "ArrowOnBow", false);
        bow.ExplosiveArrowOnBow = Child(gameObject, "ExplosiveArrowOnBow", false);
        bow.Arrowtexture = Child(bow.ArrowOnBow, "Texture").AddComponent<AnimatedTexture>();
        bow.Arrowtexture.gameObject.AddComponent<MeshRenderer>().material = new Material("Arrow");
        bow.ExplosveArrowtexture = Child(bow.ExplosiveArrowOnBow, "Texture").AddComponent<AnimatedTexture>();
        bow.ExplosveArrowtexture.gameObject.AddComponent<MeshRenderer>().material = new Material("ExplosiveArrow");
        Child(gameObject, "Sight").AddComponent<BowSight>();
        bow.Reversible = Child(gameObject, "Riser").AddComponent<ReverseIfLeftHanded>();
        bow.StringStretchSound = gameObject.AddComponent<AudioSource>();
        bow.ActionSoundSource = Child(gameObject, "ActionAudio").AddComponent<AudioSource>();
        // The shot source is the same AudioSource as the string-stretch sound on the bow.
        bow.GunAudioSource = bow.StringStretchSound;
        bow.SwitchSound = Clip("Switch");
        bow.SetAmmoSound = Clip("Nock");
        // The bow has no knock-back and no rock-back.
        bow.KnockBack = 0f;
        bow.RockBack = 0f;
        // The entry points to the holder. The ammo-drop pass finds the bow's component on the
        // child through GetComponentInChildren.
        Weapons["CompoundBowWeaponDrop"] = holder;
        return holder;
    }

    /// <summary>
    /// Sets the time, whether the countdown is running and the object to replace this one with.
    /// Passing null leaves no replacement.
    /// </summary>
    static DisappearWithTime Timer(GameObject gameObject, float time, bool counting, GameObject replaceWith)
    {
        DisappearWithTime timer = gameObject.AddComponent<DisappearWithTime>();
        timer.TimeUntilDisappear = time;
        timer.IsCountingDown = counting;
        timer.ReplaceWith = replaceWith;
        return timer;
    }

    // The hazmat grenade sticks where it lands and goes after its time; a breakable grenade is shot apart
    // (its fuse cut short); the helicopter's bomb beeps before it blows up.
    static void EnemyProjectiles()
    {
        GameObject hazmat = Body(Engine.CreatePrefab("HazmatGrenade"), 0.1f);
        // Body set the PhysicsProp layer; this line sets the hazmat grenade's layer back to 0.
        hazmat.layer = 0;
        hazmat.AddComponent<AudioSource>().clip = Clip("GrenadeLand");
        hazmat.AddComponent<HazmatGrenade>();
        // The timer is 3 s but not counting, with no replacement, so it starts paused.
        Timer(hazmat, 3f, false, null);
        Projectiles["HazmatGrenade"] = hazmat;

        GameObject grenade = Engine.CreatePrefab("ThrownGrenade");
        grenade.AddComponent<ParticleSystem>();
        grenade.AddComponent<Rigidbody>();
        // The thrown grenade's fuse is already counting at 4 s, and it is replaced by a 3-range,
        // 2-damage blast.
        Timer(grenade, 4f, true, Blast("GrenadeExplosion", SaveFile.WeaponUnlockFlags.NoWeapon, 3f, 2f));
        GameObject shell = Child(grenade, "Breakable");
        // The breakable shell sits on the enemy damage layer, with a 0.1 sphere collider.
        shell.layer = LayerMask.NameToLayer("EnemyDamageCollider");
        shell.AddComponent<SphereCollider>().radius = 0.1f;
        // A MaxHealth of 1 means one point of damage is enough to break it.
        shell.AddComponent<Damageable>().MaxHealth = 1;
        shell.AddComponent<BreakableGrenade>();
        Projectiles["BreakableGrenade"] = grenade;

        // The heli bomb is a 0.3 body whose 1.25 beep clip plays from its own source.
        GameObject bomb = Body(Engine.CreatePrefab("HeliBomb"), 0.3f);
        bomb.AddComponent<AudioSource>().clip = new AudioClip("Beep", 1.25f);
        // The bomb's 3 s timer starts counting at once, and it is replaced by a 4-range, 3-damage
        // blast.
        Timer(bomb, 3f, true, Blast("HeliBombExplosion", SaveFile.WeaponUnlockFlags.NoWeapon, 4f, 3f));
        bomb.AddComponent<HeliBomb>();
        Projectiles["HeliBomb"] = bomb;
    }
}
