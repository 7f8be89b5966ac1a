// The start: the guns of the base scene, one blank placeholder prefab each (named as the game's drops),
// with its GunController subclass, grips, body, collider, muzzle and snap point, ammo and bullet prefabs,
// and an Animator whose placeholder controller raises the clip events the gun's code waits for.
using System.Collections.Generic;
using UnityEngine;

public static partial class BaseScene
{
    // Every gun prefab by its drop name (the pistols are in no list of GameController).
    public static readonly Dictionary<string, GameObject> Weapons = new Dictionary<string, GameObject>();

    static partial void BuildWeapons(GameController controller)
    {
        Weapons.Clear();
        controller.player.Battery = controller.player.gameObject.AddComponent<WeaponBattery>();
        controller.GameObjectPooler.PooledObjects = new[] {
            Pool(ObjectPooler.PooledObjectID.MinigunEmptyCase, Body(Engine.CreatePrefab("MinigunEmptyCase"), 0.02f)),
            Pool(ObjectPooler.PooledObjectID.Crit, Engine.CreatePrefab("Crit")),
            Pool(ObjectPooler.PooledObjectID.SMGBulletHit, Engine.CreatePrefab("SMGBulletHit")),
            Pool(ObjectPooler.PooledObjectID.MinigunMuzzleFlash, Engine.CreatePrefab("MinigunMuzzleFlash")) };

        PlasmaPistol();
        BlastPistol();
        LaserPistol();
        controller.MinigunPrefab = Minigun();
        controller.BaseWeapons = new[] { MachinePistol() };
        controller.UnlockableWeapons = new[] { AssaultRifle(), Bouncer(), DartGun() };
    }

    static ObjectPooler.PooledObject Pool(ObjectPooler.PooledObjectID id, GameObject prefab)
    {
        return new ObjectPooler.PooledObject { ID = id, Prefab = prefab, Count = 8 };
    }

    static GameObject Body(GameObject gameObject, float size)
    {
        gameObject.layer = LayerMask.NameToLayer("PhysicsProp");
        gameObject.AddComponent<BoxCollider>().size = Vector3.one * size;
        gameObject.AddComponent<Rigidbody>();
        return gameObject;
    }

    static Transform Point(GameObject parent, string name, Vector3 position)
    {
        GameObject point = Child(parent, name);
        point.transform.localPosition = position;
        return point.transform;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip(name, 0.2f);
    }

    // A gun prefab: body, grip, muzzle ("Muzzle", 0.2 ahead), snap point ("MagazineSnap", under the grip),
    // sound sources; the component stays off until a hand grabs it, as the Grabber expects.
    static T Gun<T>(string name, SaveFile.WeaponUnlockFlags id, float speed, AnimatorController animator = null) where T : GunController
    {
        GameObject gun = Body(Engine.CreatePrefab(name), 0.1f);
        Grabbable grabbable = gun.AddComponent<Grabbable>();
        grabbable.IsPhysicsBased = false;
        if (animator != null)
        {
            gun.AddComponent<Animator>().controller = animator;
        }
        T controller = gun.AddComponent<T>();
        controller.enabled = false;
        controller.WeaponID = id;
        controller.BulletSpeed = speed;
        controller.BulletSpawnPoint = Point(gun, "Muzzle", new Vector3(0f, 0f, 0.2f));
        controller.MagazineSnapLocation = Point(gun, "MagazineSnap", new Vector3(0f, -0.1f, 0f));
        GameObject audio = Child(gun, "GunAudio");
        controller.GunAudioSource = audio.AddComponent<AudioSource>();
        controller.GunAudioSource.clip = Clip(name + "Shot");
        audio.AddComponent<PitchRandomizer>();
        controller.ActionSoundSource = gun.AddComponent<AudioSource>();
        controller.SwitchSound = Clip("Switch");
        controller.EmptySound = Clip("Empty");
        controller.SetAmmoSound = Clip("SetAmmo");
        controller.UnloadAmmoSound = Clip("UnloadAmmo");
        controller.CantUnloadSound = Clip("CantUnload");
        Weapons[name] = gun;
        return controller;
    }

    // A bullet prefab that flies by its body and credits its kills to the weapon.
    static GameObject Bullet(string name, SaveFile.WeaponUnlockFlags id, int damage)
    {
        GameObject bullet = Engine.CreatePrefab(name);
        bullet.AddComponent<Rigidbody>().useGravity = false;
        BulletController controller = bullet.AddComponent<BulletController>();
        controller.FromWeapon = id;
        controller.BaseDamage = damage;
        controller.NeverHitPlayer = true;
        return bullet;
    }

    // An ammo prefab (magazine, cell, shell...) that a hand can take from the inventory and load.
    static GameObject Ammo(string name, AmmoType type)
    {
        GameObject ammo = Body(Engine.CreatePrefab(name), 0.05f);
        ammo.AddComponent<MeshFilter>();
        ammo.AddComponent<Grabbable>().IsPhysicsBased = false;
        Loadable loadable = ammo.AddComponent<Loadable>();
        loadable.UsedAmmoType = type;
        loadable.NewPickup = false;
        return ammo;
    }

    // A magazine already in the gun, as the game's prefabs come loaded.
    static GameObject Loaded(GunController gun)
    {
        GameObject magazine = Child(gun.gameObject, gun.MagazinePrefab.name);
        magazine.transform.localPosition = gun.MagazineSnapLocation.localPosition;
        magazine.AddComponent<MeshFilter>();
        return magazine;
    }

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
        PistolController pistol = Gun<PistolController>("PlasmaPistolWeaponDrop", SaveFile.WeaponUnlockFlags.PlasmaPistol, 30f);
        pistol.BulletPrefab = Bullet("PlasmaBullet", SaveFile.WeaponUnlockFlags.PlasmaPistol, 1);
        pistol.Slide = Child(pistol.gameObject, "Slide");
        pistol.Barrel = Child(pistol.gameObject, "Barrel");
        pistol.EnergyParticles = Child(pistol.gameObject, "EnergyParticles").AddComponent<ParticleSystem>();
        pistol.SmokeParticles = Child(pistol.gameObject, "SmokeParticles").AddComponent<ParticleSystem>();
        pistol.HeatIndicatorObjects = Parts(pistol.gameObject, "HeatIndicator", 5);
        pistol.CantFire = Clip("CantFire");
        return pistol.gameObject;
    }

    // Fire: the shot's clip ends with ReadyToFire (which opens it after the last shot); IsOpen: the vent
    // opens (FullyOpen) and, once it is let go, closes (FullyClosed refills the three shots).
    static GameObject BlastPistol()
    {
        BlastPistol pistol = Gun<BlastPistol>("BlastPistolWeaponDrop", SaveFile.WeaponUnlockFlags.BlastPistol, 25f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.2f).State("Open", 0.3f).State("Close", 0.3f)
            .Event("Fire", 0.2f, "ReadyToFire").Event("Open", 0.3f, "FullyOpen").Event("Close", 0.3f, "FullyClosed")
            .Transition("Any", "Fire", "Fire").Transition("Any", "Open", "IsOpen", true)
            .Transition("Fire", "Idle", null).Transition("Open", "Close", "IsOpen", false).Transition("Close", "Idle", null));
        pistol.BulletPrefab = Bullet("BlastBullet", SaveFile.WeaponUnlockFlags.BlastPistol, 2);
        pistol.ShotsPerPull = 6;
        pistol.Randomness = 0.1f;
        GameObject[] leds = Parts(pistol.gameObject, "ShotLED", 4);
        pistol.NoShotLED = leds[0];
        pistol.OneShotLED = leds[1];
        pistol.TwoShotLED = leds[2];
        pistol.ThreeShotLED = leds[3];
        pistol.Smoke = Child(pistol.gameObject, "Smoke").AddComponent<ParticleSystem>();
        return pistol.gameObject;
    }

    static GameObject LaserPistol()
    {
        LaserPistol pistol = Gun<LaserPistol>("LaserPistolWeaponDrop", SaveFile.WeaponUnlockFlags.LaserPistol, 80f, new AnimatorController()
            .State("Idle", 0f, true).State("Fire", 0.1f).Transition("Any", "Fire", "Fire").Transition("Fire", "Idle", null));
        pistol.BulletPrefab = Bullet("LaserPistolBullet", SaveFile.WeaponUnlockFlags.LaserPistol, 1);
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
        pistol.IsRepeating = true;
        pistol.MinRepeatFireTime = 0.05f;
        pistol.Randomness = 0.02f;
        pistol.MagazinePrefab = Ammo("SMGClip", AmmoType.Red);
        pistol.Batteries = Parts(pistol.gameObject, "Cell", 14);
        pistol.FrontClamp = Child(pistol.gameObject, "FrontClamp");
        pistol.BackClamp = Child(pistol.gameObject, "BackClamp");
        pistol.LeftPlate = Child(pistol.gameObject, "LeftPlate");
        pistol.RightPlate = Child(pistol.gameObject, "RightPlate");
        pistol.SecondaryGrip = SecondaryGrip(pistol.gameObject);
        return pistol.gameObject;
    }

    static Grabbable SecondaryGrip(GameObject gun)
    {
        GameObject grip = Child(gun, "SecondaryGrip");
        grip.transform.localPosition = new Vector3(0f, 0f, 0.15f);
        Grabbable grabbable = grip.AddComponent<Grabbable>();
        grabbable.ParentGripLocation = gun.GetComponent<Grabbable>();
        grabbable.Disabled = true;
        gun.GetComponent<Grabbable>().SecondaryGripLocation = grabbable;
        return grabbable;
    }

    // HasAmmoRemaining carries the bolt (closed with rounds); ShotFired plays the shot.
    static GameObject AssaultRifle()
    {
        AssaultRifleController rifle = Gun<AssaultRifleController>("AssaultRifleWeaponDrop", SaveFile.WeaponUnlockFlags.AssaultRifle, 60f, new AnimatorController()
            .State("Empty", 0f, true).State("Ready", 0f, true).State("Fire", 0.08f)
            .Transition("Any", "Fire", "ShotFired").Transition("Fire", "Ready", null).When("HasAmmoRemaining", true)
            .Transition("Fire", "Empty", null).When("HasAmmoRemaining", false)
            .Transition("Empty", "Ready", "HasAmmoRemaining", true).Transition("Ready", "Empty", "HasAmmoRemaining", false));
        rifle.BulletPrefab = Bullet("RifleBullet", SaveFile.WeaponUnlockFlags.AssaultRifle, 1);
        rifle.IsRepeating = true;
        rifle.MinRepeatFireTime = 0.08f;
        rifle.MagazinePrefab = Ammo("RifleMagazine", AmmoType.Red);
        rifle.CurrentMagazine = Loaded(rifle);
        rifle.SpentMagMesh = new Mesh();
        rifle.CaseExitPoint = Point(rifle.gameObject, "CaseExit", new Vector3(0.05f, 0f, 0f));
        rifle.SpentCase = Body(Engine.CreatePrefab("RifleCase"), 0.01f);
        rifle.SlideSound = Clip("Slide");
        return rifle.gameObject;
    }

    // Open after the last shell or on unloading, Close once a new clip is in, Fire between.
    static GameObject Bouncer()
    {
        BouncerController bouncer = Gun<BouncerController>("BouncerWeaponDrop", SaveFile.WeaponUnlockFlags.Bouncer, 30f, new AnimatorController()
            .State("Closed", 0f, true).State("Fire", 0.2f).State("Open", 0.2f)
            .Transition("Any", "Fire", "Fire").Transition("Any", "Open", "Open").Transition("Any", "Closed", "Close")
            .Transition("Fire", "Closed", null));
        GameObject bullet = Bullet("BouncerBullet", SaveFile.WeaponUnlockFlags.Bouncer, 1);
        bullet.GetComponent<BulletController>().BounceFactor = 0.8f;
        bouncer.BulletPrefab = bullet;
        bouncer.ShotsPerPull = 5;
        bouncer.Randomness = 0.08f;
        bouncer.MagazinePrefab = Ammo("BouncerClip", AmmoType.Orange);
        bouncer.CurrentMagazine = Loaded(bouncer);
        bouncer.SpentMagMesh = new Mesh();
        bouncer.SpentShell = Engine.CreatePrefab("BouncerShell");
        bouncer.SpentShellEjectionLocation = Point(bouncer.gameObject, "ShellExit", new Vector3(0.05f, 0f, 0f));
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
        dartGun.AnimatorOverride = Child(dartGun.gameObject, "Darts").AddComponent<Animator>();
        dartGun.AnimatorOverride.controller = new AnimatorController().State("Idle", 0f, true);
        GameObject bullet = Bullet("RedBulletDart", SaveFile.WeaponUnlockFlags.DartGun, 1);
        bullet.GetComponent<BulletController>().DoDartDamage = true;
        dartGun.BulletPrefab = bullet;
        dartGun.IsRepeating = true;
        dartGun.MinRepeatFireTime = 0.1f;
        dartGun.MagazinePrefab = Ammo("DartClip", AmmoType.Red);
        dartGun.FullBulletPrefab = Engine.CreatePrefab("Dart");
        dartGun.DartPos = Point(dartGun.gameObject, "DartPos", Vector3.zero);
        dartGun.FrontClip = Child(dartGun.gameObject, "FrontClip");
        dartGun.BackClip = Child(dartGun.gameObject, "BackClip");
        dartGun.Links = Parts(dartGun.gameObject, "Link", 1);
        dartGun.Links[0].SetActive(false);
        dartGun.FrontHalf = Child(dartGun.gameObject, "FrontHalf").AddComponent<ReverseIfLeftHanded>();
        dartGun.SecondaryGrip = SecondaryGrip(dartGun.gameObject);
        dartGun.PingSound = Clip("Ping");
        dartGun.BulletSpawnPoint.gameObject.AddComponent<PitchRandomizer>();
        dartGun.gameObject.AddComponent<DartGunLoader>();
        return dartGun.gameObject;
    }

    // The barrel spins while the trigger is held (IsFiring) and stops on Stop.
    static GameObject Minigun()
    {
        Minigun minigun = Gun<Minigun>("Minigun", SaveFile.WeaponUnlockFlags.Minigun, 70f, new AnimatorController()
            .State("Stopped", 0f, true).State("Spinning", 0.1f, true)
            .Transition("Any", "Spinning", "IsFiring", true).Transition("Any", "Stopped", "Stop"));
        minigun.BulletPrefab = Bullet("MinigunBullet", SaveFile.WeaponUnlockFlags.Minigun, 1);
        minigun.IsRepeating = true;
        minigun.MinRepeatFireTime = 0.03f;
        minigun.Randomness = 0.03f;
        minigun.MuzzleFlashPoolID = ObjectPooler.PooledObjectID.MinigunMuzzleFlash;
        minigun.CenterOfGravity = Point(minigun.gameObject, "CenterOfGravity", Vector3.zero);
        minigun.gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
        MinigunBarrelAnimator barrel = minigun.gameObject.AddComponent<MinigunBarrelAnimator>();
        barrel.ClickAudio = minigun.ActionSoundSource;
        barrel.Click = Clip("Click");
        barrel.StopSpin = Clip("StopSpin");
        minigun.GetComponent<Grabbable>().Heavy = true;
        return minigun.gameObject;
    }
}
