/*
 * Runs one VR game session: OnEnable loads settings and save data, and Start registers this
 * controller, the player and the VR rig objects in the GlobalGameInfo singleton before asking the
 * SceneChanger for the first scene. Each SetMap overload makes a generated or static map current,
 * clears powerup effects and minimaps, shows the map and loop banners, and raises MapScanTrigger
 * so the next Update resizes and rescans both A* grid graphs for that map. Update then handles
 * falling out of the map, the death countdown that fades into GoBackToHQ, the low health indicator
 * and the delayed win screen. SpawnDrops rolls powerups, food, ammo and mutator weapons at a
 * point, and MakeIntoDrop turns each spawned object into a timed pickup. The score properties
 * combine run time, hits taken and map progress.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameController : MonoBehaviour
{
    [Serializable]
    public class Drop
    {
        public GameObject DropObject;
        /// <summary>
        /// Not a plain probability: SpawnDrops multiplies it by difficulty, mutator, health and
        /// ammo factors and compares the result with one random value shared by every entry, so the
        /// threshold can move well above or below this number.
        /// </summary>
        public float SpawnChance = 0.5f;
    };

    public ObjectPooler GameObjectPooler;
    public GameObject FreeReloadPowerupEffect;
    public GameObject ShieldPowerupEffect;
    public GameObject BrokenHelmetEffect;
    public GameObject FreeReloadPowerup;
    public GameObject ShieldPowerup;

    /// <summary>
    /// Negative infinity lets the five second powerup cooldown in SpawnDrops pass on the very first
    /// call.
    /// </summary>
    private float LastPowerupSpawnedAt = -Mathf.Infinity;

    /// <summary>
    /// Seconds the player must stay dead before PressToContinue appears and a trigger pull is
    /// accepted; Update reloads TimeUntilReset from this whenever the player is alive.
    /// </summary>
    public float MapResetTime = 3f;
    public bool EnableGameReset = true;

    /// <summary>
    /// Drop table read by SpawnDrops; every entry's DropObject is checked for Food, and entries
    /// without Food are treated as ammo.
    /// </summary>
    public Drop[] Drops;

    /// <summary>
    /// Replaced by BuildWeaponList with the base weapons plus any unlocked ones; the gun magnet
    /// spawn and GetWeaponObject both read the extended array.
    /// </summary>
    public GameObject[] BaseWeapons;
    public GameObject[] UnlockableWeapons;

    public GameObject CompoundBowPrefab;
    public GameObject MinigunPrefab;

    public GameObject HuntedIcon;

    public MessageDisplay MessageSystem;

    public GameObject RedDropBack;
    public GameObject GreenDropBack;
    public GameObject OrangeDropBack;
    public GameObject PurpleDropBack;
    public MapFader MapFaderController;
    public PlayerController player;
    [HideInInspector] public MapGenerator CurrentMapGenerator;
    [HideInInspector] public MapInfo CurrentMapInfo;
    public CapsuleCollider movecap;

    public GameObject WinScreen;
    public GameObject PressToContinue;
    public GameObject LowHpIndicator;
    public GameObject VRSpace;
    public GameObject NewMaptext;
    public GameObject ChallengeBanner;
    public GameObject Looptext;
    public Camera MainCamera;
    /// <summary>
    /// Win screen delay in seconds; Update resets it to the literal 1.5 rather than to a field, so
    /// a change here must also be made there.
    /// </summary>
    private float TimeUntilClearScreen = 1.5f;
    
    [HideInInspector] public GameObject PreviousSpawnWeapon;
    [HideInInspector] public GameObject[] SaveGuns;

    /// <summary>
    /// LoopHitsTaken feeds HitScore, Loop drives the "Loop N" banner once above zero, and
    /// LoopModifier only grows in IncreaseLoop once difficulty is already Spicy; GoBackToHQ clears
    /// Loop and LoopModifier.
    /// </summary>
    [HideInInspector] public int LoopKills = 0;
    [HideInInspector] public int LoopHitsTaken = 0;
    [HideInInspector] public int Loop = 0;
    [HideInInspector] public int LoopModifier = 0;

    [HideInInspector] public int RandomSeed = TextToNumber.ConvertToSeedNumber("AAAA");
    [HideInInspector] public bool RandomSeedEnabled = false;
    [HideInInspector] public bool MonthlyChallengeMode = false;

    [HideInInspector] public bool BlueWeaponTouched = false;
    [HideInInspector] public bool MinigunTouched = false;

    public bool TriggerSaveOnNextMapChange = false;

    private MapAssetManager CurrentMapAssetmanager;
    /// <summary>
    /// Counts down only while the player is dead; reaching below zero enables the continue prompt.
    /// </summary>
    private float TimeUntilReset;

    public AstarPath PathFinder;
    /// <summary>
    /// Set by both SetMap overloads and cleared by Update after it has rescanned the graphs, so
    /// each new map is scanned once, in the first frame that has a map.
    /// </summary>
    private bool MapScanTrigger = true;

    /// <summary>
    /// Stops the win screen from being instantiated again while a cleared map stays current; SetMap
    /// sets it back to false.
    /// </summary>
    private bool MapClearScreenShown = false;
    public GameObject LeftController, RightController;
    private NextLevelTrigger NLT;
    private SceneChanger SC;

    [HideInInspector] public Settings GameSettings;
    [HideInInspector] public SaveFile GameSaveFile;

    /// <summary>
    /// RunTime, MapsCleared and ScoreBonus feed the score properties and are zeroed at the end of
    /// GoBackToHQ, after any leaderboard update.
    /// </summary>
    [HideInInspector] public float RunTime;
    [HideInInspector] public int MapsCleared;
    [HideInInspector] public float ScoreBonus;

    /// <summary>
    /// Adds progress through the current map to the whole maps cleared, for example 2 cleared maps
    /// and a CompletionRatio of 0.5 give 2.5; with no map it is just MapsCleared.
    /// </summary>
    public float MapsClearedActual {
        get
        {
            if (Singleton<GlobalGameInfo>.Instance.Map == null)
            {
                return (float)MapsCleared;
            }
            return MapsCleared + Singleton<GlobalGameInfo>.Instance.Map.CompletionRatio;
        }
    }
    /// <summary>
    /// Grants 300 seconds per map of progress and subtracts the elapsed run time, clamped at zero:
    /// 2.5 maps and 600 seconds give 750 - 600 = 150.
    /// </summary>
    public float TimeScore { 
        get
        {
            return Mathf.Max((300 * MapsClearedActual) - RunTime, 0);
        } 
    }
    /// <summary>
    /// Allows five hits per map of progress: 2.5 maps and 3 hits taken give 12.5 - 3 = 9.5, and
    /// more hits than that clamp to zero.
    /// </summary>
    public float HitScore { 
        get
        {
            return Mathf.Max((5 * MapsClearedActual) - LoopHitsTaken, 0);
        } 
    }
    /// <summary>
    /// Multiplies the two partial scores, so either one reaching zero leaves only the bonus: 150 *
    /// 9.5 = 1425 plus ScoreBonus in the example above.
    /// </summary>
    public float TotalScore
    {
        get
        {
            return (TimeScore * HitScore) + ScoreBonus;
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so settings and save data are loaded before the renderer and
    /// framerate settings read them and before Start copies GameSettings into the singleton.
    /// </summary>
    void OnEnable() {
        GameSettings = new Settings();
        GameSettings.Load();
        GameSaveFile = new SaveFile();
        GameSaveFile.Load();
        
        UpdateAdaptiveRenderer();
        UpdateTargetFramerate();

        // The true argument includes inactive children, so the grabbers are found even while a
        // controller's hierarchy is disabled.
        LeftGrabber = LeftController.GetComponentInChildren<Grabber>(true);
        RightGrabber = RightController.GetComponentInChildren<Grabber>(true);
    }

    private Grabber LeftGrabber, RightGrabber;

    /// <summary>
    /// Shows a hand's trigger hint only when visibility is requested and that hand holds nothing;
    /// every other case hides it.
    /// </summary>
    public void SetTriggerTutorial(bool isLeft, bool visibility)
    {
        Grabber grabber = isLeft ? LeftGrabber : RightGrabber;
        if (visibility)
        {
            if (grabber.GrabbedObject == null)
            {
                grabber.TriggerTutorial.SetActive(true);
            }
            else
            {
                grabber.TriggerTutorial.SetActive(false);
            }
        }
        else
        {
            grabber.TriggerTutorial.SetActive(false);
        }
    }

    /// <summary>
    /// Matches ammo by GetCleanName rather than by instance, checking the left hand and then the
    /// right; a null ammo type is never held.
    /// </summary>
    public bool IsHoldingAmmoType(Loadable ammoType)
    {
        if (ammoType == null)
        {
            return false;
        }

        Loadable HeldAmmo = LeftGrabber.GetGrabbedAmmo();

        if (HeldAmmo != null && HeldAmmo.GetCleanName() == ammoType.GetCleanName())
        {
            return true;
        }

        HeldAmmo = RightGrabber.GetGrabbedAmmo();

        if (HeldAmmo != null && HeldAmmo.GetCleanName() == ammoType.GetCleanName())
        {
            return true;
        }

        return false;

    }

    /// <summary>
    /// This overwrites BaseWeapons with the base weapons plus the unlocked ones. Start calls it,
    /// and SaveFile.AddKill again after an unlock: a weapon already in the list is not added twice.
    /// </summary>
    public void BuildWeaponList()
    {
        List<GameObject> FinalWeaponList = new List<GameObject>();

        foreach (GameObject baseWeapon in BaseWeapons)
        {
            FinalWeaponList.Add(baseWeapon);
        }

        foreach (GameObject unlockableWeapon in UnlockableWeapons)
        {
            // Unlockables whose names are not in GetWeaponUnlockFlag's switch map to NoWeapon, so
            // whether they are added depends on how SaveFile.IsUnlocked answers for NoWeapon.
            SaveFile.WeaponUnlockFlags CorrespondingWeaponUnlockFlag = GetWeaponUnlockFlag(unlockableWeapon);
            if (GameSaveFile.IsUnlocked(CorrespondingWeaponUnlockFlag) && !FinalWeaponList.Contains(unlockableWeapon))
            {
                FinalWeaponList.Add(unlockableWeapon);
            }
        }

        // The array now holds base weapons first and then unlocked ones in UnlockableWeapons
        // order; a later call starts from this extended list, which is why the Contains check is
        // needed.
        BaseWeapons = FinalWeaponList.ToArray();
    }

    /// <summary>
    /// Maps an unlock flag to the exact prefab object name that GetWeaponObject compares against,
    /// so renaming a weapon prefab breaks the lookup; any unlisted flag yields "Unknown Weapon",
    /// which no prefab is expected to match.
    /// </summary>
    private string GetWeaponName(SaveFile.WeaponUnlockFlags weaponUnlockFlag)
    {
        switch (weaponUnlockFlag)
        {
            case SaveFile.WeaponUnlockFlags.AssaultRifle:
                {
                    return "AssaultRifleWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.Bouncer:
                {
                    return "BouncerWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.DartGun:
                {
                    return "DartWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.LaserRifle:
                {
                    return "LaserRifleWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.Revolver:
                {
                    return "RevolverWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.RocketLauncher:
                {
                    return "RocketLauncherWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.SonicPulseGenerator:
                {
                    return "SPGWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.StickyLauncher:
                {
                    return "StickyLauncherWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.SMG:
                {
                    return "SMGWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.DoubleShotgun:
                {
                    return "NewShotgunWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.Railgun:
                {
                    return "RailgunWeaponDrop";
                }
            case SaveFile.WeaponUnlockFlags.GrenadePistol:
                {
                    return "GrenadeLauncherWeaponDrop";
                }
            default:
                {
                    return "Unknown Weapon";
                }
        }
    }

    /// <summary>
    /// The minigun is returned directly from its own prefab field; other flags are searched by name
    /// in UnlockableWeapons first and then in BaseWeapons, and null comes back when no name
    /// matches.
    /// </summary>
    public GameObject GetWeaponObject(SaveFile.WeaponUnlockFlags WeaponUnlockFlags)
    {
        if (WeaponUnlockFlags == SaveFile.WeaponUnlockFlags.Minigun)
        {
            return MinigunPrefab;
        }
        foreach (GameObject unlockableWeapon in UnlockableWeapons)
        {
            if (unlockableWeapon.name == GetWeaponName(WeaponUnlockFlags))
            {
                return unlockableWeapon;
            }
        }
        foreach (GameObject baseWeapon in BaseWeapons)
        {
            if (baseWeapon.name == GetWeaponName(WeaponUnlockFlags))
            {
                return baseWeapon;
            }
        }

        return null;
    }

    /// <summary>
    /// Reverse of the name mapping for the eight drop names listed here; any other object name
    /// yields NoWeapon. It reads weaponObject.name, so the argument must not be null.
    /// </summary>
    public SaveFile.WeaponUnlockFlags GetWeaponUnlockFlags(GameObject weaponObject)
    {
        switch (weaponObject.name)
        {
            case "AssaultRifleWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.AssaultRifle;
                }
            case "BouncerWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.Bouncer;
                }
            case "DartWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.DartGun;
                }
            case "LaserRifleWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.LaserRifle;
                }
            case "RevolverWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.Revolver;
                }
            case "RocketLauncherWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.RocketLauncher;
                }
            case "SPGWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.SonicPulseGenerator;
                }
            case "StickyLauncherWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.StickyLauncher;
                }
            default:
                {
                    return SaveFile.WeaponUnlockFlags.NoWeapon;
                }
        }
    }

    /// <summary>
    /// Same eight name to flag pairs as GetWeaponUnlockFlags; BuildWeaponList uses this one to ask
    /// the save file about each unlockable prefab.
    /// </summary>
    public SaveFile.WeaponUnlockFlags GetWeaponUnlockFlag(GameObject weaponObject)
    {
        switch (weaponObject.name)
        {
            case "AssaultRifleWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.AssaultRifle;
                }
            case "BouncerWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.Bouncer;
                }
            case "DartWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.DartGun;
                }
            case "LaserRifleWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.LaserRifle;
                }
            case "RevolverWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.Revolver;
                }
            case "RocketLauncherWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.RocketLauncher;
                }
            case "SPGWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.SonicPulseGenerator;
                }
            case "StickyLauncherWeaponDrop":
                {
                    return SaveFile.WeaponUnlockFlags.StickyLauncher;
                }
            default:
                {
                    return SaveFile.WeaponUnlockFlags.NoWeapon;
                }
        }
    }

    void Start()
    {
        // The weapon list is built before anything can spawn a weapon drop from BaseWeapons.
        BuildWeaponList();
        TimeUntilReset = MapResetTime;
        PathFinder = GetComponent<AstarPath>();
        Singleton<GlobalGameInfo>.Instance.GameSettings = GameSettings;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance = this;
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance = player;
        Singleton<GlobalGameInfo>.Instance.VRSpaceObject = VRSpace;
        // Clearing Map makes Update, ChangeMusicVolume and the map dependent paths return early
        // until a SetMap call supplies one.
        Singleton<GlobalGameInfo>.Instance.Map = null;

        // Walks every transform under the VR space, inactive ones included, and matches exact
        // object names; if several objects share a name, the last one visited wins.
        foreach (Transform ObjectTransform in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<Transform>(true))
        {
            if (ObjectTransform.gameObject.name == "HUD")
            {
                Singleton<GlobalGameInfo>.Instance.HUD = ObjectTransform.gameObject;
            }
            if (ObjectTransform.gameObject.name == "[CameraRig]")
            {
                Singleton<GlobalGameInfo>.Instance.VRCameraRig = ObjectTransform.gameObject;
            }
            if (ObjectTransform.gameObject.name == "Camera (eye)")
            {
                Singleton<GlobalGameInfo>.Instance.VRCameraEye = ObjectTransform.gameObject;
            }
        }

        Singleton<GlobalGameInfo>.Instance.LeftController = LeftController;
        Singleton<GlobalGameInfo>.Instance.RightController = RightController;

        MapClearScreenShown = false;

        NLT = GetComponent<NextLevelTrigger>();
        SC = GetComponent<SceneChanger>();
        SetMasterVolume();
        // The scene change is requested last, after every singleton field above has been set.
        SC.ChangeScene();
    }

    public void UpdateTargetFramerate()
    {
        // Unity's captureFramerate, when above zero, advances game time by a fixed 1/value per
        // rendered frame regardless of real time; zero returns to real time.
        Time.captureFramerate = GameSettings.TargetFramerate;
    }

    public void UpdateAdaptiveRenderer()
    {
        // Copies three settings onto the ValveCamera on the main camera: the adaptive quality
        // switch, the maximum render target scale, and an MSAA level of 2 when enabled or 0 when
        // not.
        var CameraComponent = MainCamera.gameObject.GetComponent<ValveCamera>();
        if (GameSettings.ValveAdaptiveQualityEnabled)
        {
            CameraComponent.m_adaptiveQualityEnabled = true;
        }
        else
        {
            CameraComponent.m_adaptiveQualityEnabled = false;
        }
        CameraComponent.m_maxRenderTargetScale = GameSettings.ValveCameraMaxRenderTarget;
        if (GameSettings.ValveMSAAEnabled)
        {
            CameraComponent.m_MSAALevel = 2;
        }
        else
        {
            CameraComponent.m_MSAALevel = 0;
        }
    }
    public void ActivateHuntedMessage()
    {
        HuntedIcon.SetActive(true);
    }

    // This will only convert it to a drop if a conversion is necessary.
    public void MakeIntoDrop(GameObject newDrop)  
    {
        // A VisiblePickup marks an object already converted, so a second call changes nothing.
        if(newDrop.GetComponent<VisiblePickup>() != null)
        {
            return;
        }

        // The object needs a Rigidbody and a Grabbable; both branches make the body kinematic so
        // the drop stays where it was placed, and set MakePhysicalAfterGrab on the Grabbable.
        Rigidbody itemRigidbody = newDrop.GetComponent<Rigidbody>();

        Loadable loadableComponent = newDrop.GetComponent<Loadable>();
        if(loadableComponent != null)
        {
            itemRigidbody.isKinematic = true;
            loadableComponent.NewPickup = true;
            newDrop.GetComponent<Grabbable>().MakePhysicalAfterGrab = true;

            // The backdrop colour follows the ammo colour; an ammo type outside these four gets no
            // backdrop but still gets the timer.
            if(loadableComponent.UsedAmmoType == AmmoType.Green)
            {
                GameObject greenDropBackToSpawn = Instantiate(GreenDropBack);
                // Each backdrop is parented to the drop with zero local offset and rotation, so it
                // moves and turns with the pickup.
                greenDropBackToSpawn.transform.parent = newDrop.transform;
                greenDropBackToSpawn.transform.localPosition = Vector3.zero;
                greenDropBackToSpawn.transform.localEulerAngles = Vector3.zero;
            }
            else if (loadableComponent.UsedAmmoType == AmmoType.Orange)
            {
                GameObject orangeDropBackToSpawn = Instantiate(OrangeDropBack);
                orangeDropBackToSpawn.transform.parent = newDrop.transform;
                orangeDropBackToSpawn.transform.localPosition = Vector3.zero;
                orangeDropBackToSpawn.transform.localEulerAngles = Vector3.zero;
            }
            else if (loadableComponent.UsedAmmoType == AmmoType.Purple)
            {
                GameObject purpleDropBackToSpawn = Instantiate(PurpleDropBack);
                purpleDropBackToSpawn.transform.parent = newDrop.transform;
                purpleDropBackToSpawn.transform.localPosition = Vector3.zero;
                purpleDropBackToSpawn.transform.localEulerAngles = Vector3.zero;
            }
            else if (loadableComponent.UsedAmmoType == AmmoType.Red)
            {
                GameObject redDropBackToSpawn = Instantiate(RedDropBack);
                redDropBackToSpawn.transform.parent = newDrop.transform;
                redDropBackToSpawn.transform.localPosition = Vector3.zero;
                redDropBackToSpawn.transform.localEulerAngles = Vector3.zero;
            }

            // Drops disappear after 30 seconds by default, 20 on Hard and 12.5 on Spicy, flash
            // before vanishing, and have DisableOnEasy set; Medium keeps 30.
            VisiblePickup visiblePickupScript = newDrop.AddComponent<VisiblePickup>();
            DisappearWithTime disappearTimer = newDrop.AddComponent<DisappearWithTime>();
            disappearTimer.DisableOnEasy = true;
            disappearTimer.FlashBeforeDisappearing = true;
            disappearTimer.IsCountingDown = true;
            disappearTimer.TimeUntilDisappear = 30;
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
            {
                disappearTimer.TimeUntilDisappear = 20;
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Spicy)
            {
                disappearTimer.TimeUntilDisappear = 12.5f;
            }
        }
        else
        {
            // Objects without a Loadable always get the red backdrop and the same timer, but no
            // NewPickup flag.
            itemRigidbody.isKinematic = true;
            newDrop.GetComponent<Grabbable>().MakePhysicalAfterGrab = true;
            GameObject redDropBackToSpawn = Instantiate(RedDropBack);
            redDropBackToSpawn.transform.parent = newDrop.transform;
            redDropBackToSpawn.transform.localPosition = Vector3.zero;
            redDropBackToSpawn.transform.localEulerAngles = Vector3.zero;

            VisiblePickup visiblePickupScript = newDrop.AddComponent<VisiblePickup>();
            DisappearWithTime disappearTimer = newDrop.AddComponent<DisappearWithTime>();
            disappearTimer.DisableOnEasy = true;
            disappearTimer.FlashBeforeDisappearing = true;
            disappearTimer.IsCountingDown = true;
            disappearTimer.TimeUntilDisappear = 30;
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
            {
                disappearTimer.TimeUntilDisappear = 20;
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Spicy)
            {
                disappearTimer.TimeUntilDisappear = 12.5f;
            }
        }

    }

    // Returns the last spawned drop, or null if nothing was spawned.
    public GameObject SpawnDrops(float enemyChanceModifier, int dropCount, Vector3 position, bool NoHealth = false)
    {
        // A powerup is considered only when more than five real seconds have passed since the last
        // one, neither powerup effect is active, and a 15 percent roll succeeds;
        // realtimeSinceStartup keeps the cooldown independent of Time.timeScale.
        if(Time.realtimeSinceStartup > LastPowerupSpawnedAt + 5 && !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.activeSelf && !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ShieldPowerupEffect.activeSelf && UnityEngine.Random.value < 0.15f)
        {
            // About 70 percent of powerups are free reloads and 30 percent shields; under the
            // CompoundBow or GunMagnet mutator the free reload is skipped, yet the cooldown below
            // still restarts.
            if (UnityEngine.Random.value > 0.3f)
            {
                var TryMutater = Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator;
                if (TryMutater != Mutator.CompoundBow && TryMutater != Mutator.GunMagnet)
                {
                    GameObject PowerUp = Instantiate(FreeReloadPowerup);
                    PowerUp.transform.position = position;
                    // Powerups are parented to the current map's DropContainer, so a map must be
                    // set; on the practice area the local height is then flattened to zero.
                    PowerUp.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
                    if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
                    {
                        PowerUp.transform.localPosition = new Vector3(PowerUp.transform.localPosition.x, 0.0f, PowerUp.transform.localPosition.z);
                    }
                }
            }
            else
            {
                GameObject PowerUp = Instantiate(ShieldPowerup);
                PowerUp.transform.position = position;
                PowerUp.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
                if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
                {
                    PowerUp.transform.localPosition = new Vector3(PowerUp.transform.localPosition.x, 0.0f, PowerUp.transform.localPosition.z);
                }
            }

            LastPowerupSpawnedAt = Time.realtimeSinceStartup;
        }

        List<Drop> DropsToSpawn = new List<Drop>();

        // One roll serves every entry in the drop table, so entries are not independent: every
        // entry whose final threshold is above this single value becomes a candidate at once.
        float SpawnRand = UnityEngine.Random.value;

        GameObject SpawnedWeapon = null;

        List<Food> Foods = new List<Food>();
        List<Loadable> Loadables = new List<Loadable>();

        // Food and ammo already lying in the DropContainer are collected so the checks below can
        // refuse drops the player could not use.
        if (Singleton<GlobalGameInfo>.Instance.Map != null)
        {
            foreach (Food existingFood in Singleton<GlobalGameInfo>.Instance.Map.DropContainer.GetComponentsInChildren<Food>())
            {
                Foods.Add(existingFood);
            }
            foreach (Loadable existingLoadable in Singleton<GlobalGameInfo>.Instance.Map.DropContainer.GetComponentsInChildren<Loadable>())
            {
                Loadables.Add(existingLoadable);
            }
        }

        var damageableComponent = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetComponent<Damageable>();
        // Exact equality with MaxHealth; full health blocks every food entry below.
        bool PlayerHealthFull = (damageableComponent.GetCurrentHealth() == damageableComponent.MaxHealth);

        //Inventory
        var inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;

        //loop through the drops that are available
        foreach (Drop dropObject in Drops)
        {
            // Base multiplier is 1.7 times the enemy's modifier, doubled on Easy and raised by
            // half under the OldSchooler mutator, so an Easy run with that mutator gets 1.7 * 2 *
            // 1.5 = 5.1 times the enemy modifier.
            float ModifiedSpawnMod = 1.7f * enemyChanceModifier;

            //makes the probability for drops twice as high on Easy Mode
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
            {
                ModifiedSpawnMod *= 2;
            }

            if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler)
            {
                ModifiedSpawnMod *= 1.5f;
            }

            if (dropObject.DropObject.GetComponent<Food>() != null) //if currentobject is a food
            {
                //if the player already has full health it won't spawn food
                if (PlayerHealthFull || NoHealth)
                {
                    continue;
                }
                //modify drop chance relative to player health
                ModifiedSpawnMod *= (1.0f - ((float)(damageableComponent.GetCurrentHealth()-1) / (float)(damageableComponent.MaxHealth-1)));
                // Outside Easy, food is skipped once current health plus food already on the floor
                // reaches the maximum, for example 3 health and 2 lying foods with a maximum of 5.
                if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() != GlobalGameInfo.Difficulty.Easy
                    && damageableComponent.GetCurrentHealth() + Foods.Count >= damageableComponent.MaxHealth)
                {
                    continue;
                }
                // Food chance is then cut to 75 percent on Medium, 60 percent on Hard and 45
                // percent on Spicy.
                if(Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
                {
                    ModifiedSpawnMod *= 0.75f;
                }
                if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
                {
                    ModifiedSpawnMod *= 0.6f;
                }
                if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Spicy)
                {
                    ModifiedSpawnMod *= 0.45f;
                }
            }
            else //no food = is ammo
            {
                //ammo is only spawned for weapons the player has, and not while the gun magnet mutator is active
                if (!Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasWeaponForDrop(dropObject.DropObject) || Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet)
                {
                    continue;
                }

                Loadable AmmoType = dropObject.DropObject.GetComponent<Loadable>();

                if (AmmoType == null || Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.IsMaxAmmo(AmmoType.UsedAmmoType))
                {
                    continue;
                }
                // Sums the rounds that matching ammo pickups already on the floor would give, so
                // uncollected drops count toward the cap below.
                int TotalNewAmmo = 0;

                foreach(Loadable existingLoadable in Loadables)
                {
                    if(existingLoadable.UsedAmmoType == AmmoType.UsedAmmoType)
                    {
                        TotalNewAmmo += existingLoadable.AmmoPerNewPickup;
                    }
                }

                // Outside Easy, ammo is skipped when held rounds plus lying rounds reach the
                // type's maximum; Easy ignores floor ammo here.
                if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() != GlobalGameInfo.Difficulty.Easy 
                    && (inventory.GetNumAmmo(AmmoType.UsedAmmoType) + TotalNewAmmo) >= inventory.MaxAmmo(AmmoType.UsedAmmoType))
                {
                    continue;
                }

                //modify drop chance relative to the amount of ammo of this type the player has
                ModifiedSpawnMod *= 1.0f - ((float)Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.GetNumAmmo(AmmoType.UsedAmmoType) / (float)Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MaxAmmo(AmmoType.UsedAmmoType));
            }

            // For example SpawnChance 0.5 with a multiplier of 1.7 * 1 * 0.5 = 0.85 gives a
            // threshold of 0.425, so a roll of 0.3 makes the entry a candidate.
            if (SpawnRand < dropObject.SpawnChance * ModifiedSpawnMod)  //check if the spawn chance is defined as higher than the generated Random value
            {
                //add this object to list of objects that will be spawned
                DropsToSpawn.Add(dropObject);
            }
        }

        // Chance of a gun magnet weapon: 0.7 by default, 0.8 on Medium, 0.9 on Hard and any
        // difficulty ordered after it, and 1 whenever NoHealth is passed.
        float WeaponSwapChance = 0.7f;
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
        {
            WeaponSwapChance = 0.8f;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard)
        {
            WeaponSwapChance = 0.9f;
        }

        if (NoHealth)
        {
            WeaponSwapChance = 1f;
        }
        
        // Only under GunMagnet: a uniformly chosen entry of BaseWeapons, including unlocked
        // weapons, is dropped at the position.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && UnityEngine.Random.value < WeaponSwapChance)
        {
            GameObject theBaseWeapon = Instantiate(BaseWeapons[UnityEngine.Random.Range(0, BaseWeapons.Length)]);
            theBaseWeapon.transform.position = position;
            theBaseWeapon.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
            SpawnedWeapon = theBaseWeapon;
            if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
            {
                theBaseWeapon.transform.localPosition = new Vector3(theBaseWeapon.transform.localPosition.x, 0.0f, theBaseWeapon.transform.localPosition.z);
            }
        }

        //generate a random number of objects that will be spawned (max = dropCount)
        int objectsToSpawn = UnityEngine.Random.Range(1, dropCount + 1);

        //Spawns the objects defined before
        for (int i = 0; i < objectsToSpawn; i++)
        {
            // Each spawn picks a candidate uniformly with repetition, so the same drop can appear
            // several times; an empty candidate list spawns nothing however high the count.
            if (DropsToSpawn.Count > 0)
            {
                GameObject dropObject = Instantiate(DropsToSpawn[UnityEngine.Random.Range(0, DropsToSpawn.Count)].DropObject);
                SpawnedWeapon = dropObject;
                // Spread up to 0.3 units sideways, then thrown with horizontal speed between -2
                // and 2 and upward speed between 0 and 4.
                dropObject.transform.position = position + new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), 0, UnityEngine.Random.Range(-0.3f, 0.3f));
                dropObject.GetComponent<Rigidbody>().velocity = new Vector3((UnityEngine.Random.value * 4f) - 2f, UnityEngine.Random.value * 4f, (UnityEngine.Random.value * 4f) - 2f);
                dropObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
                if(Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
                {
                    dropObject.transform.localPosition = new Vector3(dropObject.transform.localPosition.x, 0.0f, dropObject.transform.localPosition.z);
                }
                // Converted after parenting, so the backdrop and timer are added to the object
                // already in the DropContainer.
                MakeIntoDrop(dropObject);
            }
        }

        // Holds the last drop spawned in the loop if any, otherwise the gun magnet weapon,
        // otherwise null.
        return SpawnedWeapon;
    }

    public void SetFractionOfMasterVolume(float fraction)
    {
        // The scaled volume is truncated to an integer: MasterVolume 75 with fraction 0.5 gives
        // 37, so the listener is set to 0.37.
        ChangeMasterVolume((int)(GameSettings.MasterVolume * fraction));
    }

    public void SetMasterVolume()
    {
        ChangeMasterVolume(GameSettings.MasterVolume);
    }

    public void SetMusicVolume()
    {
        ChangeMusicVolume(GameSettings.MusicVolume);
    }

    public void ChangeMasterVolume(int volume)
    {
        // Settings store volume as an integer scaled by 0.01 here, so 80 becomes a listener volume
        // of 0.8.
        AudioListener.volume = volume * 0.01f;
    }
    public void ChangeMusicVolume(int volume)
    {
        if (Singleton<GlobalGameInfo>.Instance.Map == null) //if there is no active map,
            return;                                       //it returns

        AudioSource musicSource = Singleton<GlobalGameInfo>.Instance.Map.GetComponent<AudioSource>();

        // Static maps play music 1.5 times louder: a setting of 100 gives 0.3 on a generated map
        // and 0.45 on a static one.
        float musicMultiplier = Singleton<GlobalGameInfo>.Instance.Map.GetType() == typeof(MapStatic) ? 1.5f : 1; // volume control, diference between static and generated map
        if (musicSource != null)
        {
            musicSource.volume = volume * 0.003f * musicMultiplier;
        }
    }

    void OnDestroy()
    {
        // Both files are written when the controller is destroyed, so changes made during play
        // persist through this path.
        GameSettings.Save();
        GameSaveFile.Save();
    }

    public bool IsMapEndState
    {
        get
        {
            // On a static map CurrentMapGenerator is null, so this is only safe to read there
            // while the player is dead and the second check is skipped.
            return player.IsDead() || CurrentMapGenerator.AllEnemiesDead();
        }
    }

    //Increase the current loop by one, changing the difficulty when nescessary
    public void IncreaseLoop()
    {
        // Loop always grows; difficulty then steps up one level per call, Easy to Medium to Hard
        // to Spicy, and only at Spicy does LoopModifier grow instead, so three calls from Medium
        // give Hard, Spicy and then LoopModifier 1.
        Loop++;
        if(Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
        {
            Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Medium);
            return;
        }
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
        {
            Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);
            return;
        }
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
        {
            Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Spicy);
            return;
        }
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Spicy)
        {
            LoopModifier++;
            return;
        }
    }

    public void ResetPlayerMiniMaps()
    {
        foreach(MiniMap miniMap in VRSpace.GetComponentsInChildren<MiniMap>(true))
        {
            miniMap.Reset();
        }
    }

    public void SetMap(MapGenerator newMapGenerator)
    {
        // Powerup effects are cleared before the map changes, and MapScanTrigger makes the next
        // Update rescan the grids with generated map settings.
        DisablePowerups();
        CurrentMapGenerator = newMapGenerator;
        Singleton<GlobalGameInfo>.Instance.Map = newMapGenerator;
        MapScanTrigger = true;

        CurrentMapInfo = new MapInfo();

        // CurrentMapInfo comes from the generator's Reset.
        CurrentMapInfo = CurrentMapGenerator.Reset();

        ResetPlayerMiniMaps();
        player.EnableHands();
        MapClearScreenShown = false;

        //if it's a normal loop 0 skirmish 
        if (MonthlyChallengeMode && newMapGenerator.MapName == "Underground Sewers 1" && Loop == 0)
        {
            ChallengeBanner.SetActive(true);
        }
        else
        {
            //otherwise show the map name
            GameObject ShowMapName = Instantiate(NewMaptext);

            ShowMapName.GetComponentInChildren<ASCIIText>().DisplayText = newMapGenerator.MapName;
            // Banners are parented to the eye camera with zero offset so they appear in the
            // player's view and follow the head.
            ShowMapName.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
            ShowMapName.transform.localPosition = Vector3.zero;
            ShowMapName.transform.localEulerAngles = Vector3.zero;
        }
       

        //if is the first loop do not show text
        if (Loop > 0)
        {
            GameObject ShowLoopNumber = Instantiate(Looptext);
            ShowLoopNumber.GetComponentInChildren<ASCIIText>().DisplayText = "Loop " + Loop;
            ShowLoopNumber.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
            ShowLoopNumber.transform.localPosition = Vector3.zero;
            ShowLoopNumber.transform.localEulerAngles = Vector3.zero;
        }
    }

    public void SetMap(MapStatic newStaticMap)
    {
        DisablePowerups();
        // With no generator set, Update scans the graphs with static map settings and skips the
        // win screen logic, and ResetPlayerPosition and SetPlayerPosition do nothing;
        // CurrentMapInfo keeps its previous value.
        CurrentMapGenerator = null;
        Singleton<GlobalGameInfo>.Instance.Map = newStaticMap;
        MapScanTrigger = true;

        ResetPlayerMiniMaps();
        MapClearScreenShown = false;

        // On the "the_end" map the VR space is moved to the world origin with no rotation and the
        // hands are disabled; every other static map enables them.
        if (newStaticMap.name == "the_end")
        {
            VRSpace.transform.position = Vector3.zero;
            VRSpace.transform.eulerAngles = Vector3.zero;
            player.DisableHands();
        }
        else
        {
            player.EnableHands();
        }

        GameObject ShowMapName = Instantiate(NewMaptext);
        ShowMapName.GetComponentInChildren<ASCIIText>().DisplayText = newStaticMap.MapName;
        ShowMapName.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
        ShowMapName.transform.localPosition = Vector3.zero;
        ShowMapName.transform.localEulerAngles = Vector3.zero;

        //if is the first loop do not show text
        if (Loop > 0)
        {
            GameObject ShowLoopNumber = Instantiate(Looptext);
            ShowLoopNumber.GetComponentInChildren<ASCIIText>().DisplayText = "Loop " + Loop;
            ShowLoopNumber.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
            ShowLoopNumber.transform.localPosition = Vector3.zero;
            ShowLoopNumber.transform.localEulerAngles = Vector3.zero;
        }
    }

    public void ResetPlayerPosition(bool faceElevator=false)
    {
        // Only generated maps can reposition the player; on a static map this returns without
        // moving anyone.
        if (CurrentMapGenerator == null)
        {
            return;
        }
        CurrentMapGenerator.ResetPlayerPosition(faceElevator);
    }

    public void SetPlayerPosition(Vector3 position, Vector3 lookPosition)
    {
        if (CurrentMapGenerator == null)
        {
            return;
        }
        CurrentMapGenerator.SetPlayerPosition(position, lookPosition);
    }

    private void OnInputFocus(params object[] args)
    {
        // args[0] must be a bool; gaining focus restores normal speed and losing it halves game
        // time.
        if ((bool)args[0])
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0.5f;
        }
    }

    public void SetPathfinding(Bounds bounds, bool enable)
    {
        // The copy is stretched 200 units up and down so every node inside the footprint is caught
        // whatever its height.
        Bounds testBounds = new Bounds(bounds.center, bounds.size);
        testBounds.extents = new Vector3(testBounds.extents.x, testBounds.extents.y + 200, testBounds.extents.z);

        foreach (Pathfinding.GridNode node in ((Pathfinding.GridGraph)PathFinder.graphs[0]).GetNodesInArea(testBounds))
        {
            if (enable)
            {
                List<Pathfinding.GraphNode> connections = new List<Pathfinding.GraphNode>();
                node.GetConnections(connections.Add);
                // When enabling, nodes with no connections are left as they are, so isolated nodes
                // are not turned walkable.
                if (connections.Count == 0)
                {
                    continue;
                }
            }
            
            node.Walkable = enable;
        }
        if(!enable)
        {
            // Disabling on Underground Sewers 2 at Hard or Spicy stops after the first graph,
            // leaving the second graph's nodes walkable.
            if(Singleton<GlobalGameInfo>.Instance.Map.MapName == "Underground Sewers 2" && (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard || Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Spicy))
            {
                return;
            }
        }
        foreach (Pathfinding.GridNode node in ((Pathfinding.GridGraph)PathFinder.graphs[1]).GetNodesInArea(testBounds))
        {
            if (enable)
            {
                List<Pathfinding.GraphNode> connections = new List<Pathfinding.GraphNode>();
                node.GetConnections(connections.Add);
                if(connections.Count == 0)
                {
                    continue;
                }
            }
            
            node.Walkable = enable;
        }
    }

    public void GoBackToHQ()
    {
        // The leaderboard is updated only when the rounded score is positive and the run ends
        // outside headquarters and the practice area.
        if (Mathf.RoundToInt(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TotalScore) > 0 &&
            Singleton<GlobalGameInfo>.Instance.Map != null &&
            Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map00_headquaters" &&
            Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area")
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.UpdateLeaderboardsWithScore();
        }

        PressToContinue.SetActive(false);
        DisablePowerups();
        Loop = 0;
        LoopModifier = 0;
        player.Reset();
        player.EnableHands();
        foreach (MiniMap miniMap in VRSpace.GetComponentsInChildren<MiniMap>(true))
        {
            miniMap.Reset();
        }
        CurrentMapInfo = null;

        // Leaving the practice area reloads the practice area without immortality; any other run
        // returns to headquarters with immortality on arrival.
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
        {
            NLT.StartLevelAsImmortal = false;
            NLT.NextMapName = "practice_area";
        }
        else
        {
            NLT.StartLevelAsImmortal = true;
            NLT.NextMapName = "map00_headquaters";
        }

        // Run statistics are zeroed after the level change is requested, so the leaderboard call
        // above still saw the final values.
        NLT.ChangeLevel();
        RunTime = 0;
        MapsCleared = 0;
        ScoreBonus = 0;
    }

    private void DisablePowerups()
    {
        FreeReloadPowerupEffect.SetActive(false);
        ShieldPowerupEffect.SetActive(false);
    }

    void Update()
    {
        //Reset the player if they are below the ground
        if (CurrentMapGenerator != null && player.transform.position.y < CurrentMapGenerator.transform.position.y - 10.0f)
        {
            CurrentMapGenerator.ResetPlayerPosition();
        }

        if (player.IsDead())
        {
            DisablePowerups();
            TimeUntilReset -= Time.deltaTime;

            var leftSteamVR = LeftController != null ? LeftController.GetComponent<SteamVRWrapper>() : null;
            var rightSteamVR = RightController != null ? RightController.GetComponent<SteamVRWrapper>() : null;

            if (TimeUntilReset < 0)
            {
                PressToContinue.SetActive(true);
                // Either hand's trigger starts the fade once the countdown has expired; the
                // IsFading check keeps GoBackToHQ from being subscribed again while a fade is
                // running.
                if (((rightSteamVR != null && rightSteamVR.JustTriggerPulled()) || (leftSteamVR != null && leftSteamVR.JustTriggerPulled())) && !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.IsFading)
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.OnFadeOutComplete += GoBackToHQ;
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeOut();
                }
            }
        }
        else
        {
            TimeUntilReset = MapResetTime;
        }

        // The indicator appears only at exactly one health point.
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.GetCurrentHealth() == 1)
        {
            LowHpIndicator.SetActive(true);
        }
        else
        {
            LowHpIndicator.SetActive(false);
        }

        if (Singleton<GlobalGameInfo>.Instance.Map == null)
            return;

        // Static maps: both graphs are centred on the map's scan origin with 0.5 unit nodes; a
        // MapScale of 20 gives 20 / 0.25 - 8 = 72 nodes per side on the first graph and 76 on the
        // second. The cast requires the current map to be a MapStatic whenever no generator is
        // set.
        if (MapScanTrigger && CurrentMapGenerator == null)
        {
            Pathfinding.GridGraph DefaultGraph = (Pathfinding.GridGraph)PathFinder.graphs[0];
            float newMapScale = Singleton<GlobalGameInfo>.Instance.Map.MapScale;
            DefaultGraph.nodeSize = 0.5f;
            DefaultGraph.maxClimb = 0.5f * 0.5f;
            DefaultGraph.collision.fromHeight = 20f;
            DefaultGraph.center = ((MapStatic)Singleton<GlobalGameInfo>.Instance.Map).MapScanOrigin.position;
            DefaultGraph.width = (int)((newMapScale / 0.25f) - 8);
            DefaultGraph.depth = (int)((newMapScale / 0.25f) - 8);
            DefaultGraph.UpdateSizeFromWidthDepth();
            PathFinder.Scan();
            
            Pathfinding.GridGraph ChunkyDefaultGraph = (Pathfinding.GridGraph)PathFinder.graphs[1];
            ChunkyDefaultGraph.nodeSize = 0.5f;
            ChunkyDefaultGraph.maxClimb = 0.5f * 0.5f;
            ChunkyDefaultGraph.collision.fromHeight = 20f;
            ChunkyDefaultGraph.center = ((MapStatic)Singleton<GlobalGameInfo>.Instance.Map).MapScanOrigin.position;
            ChunkyDefaultGraph.width = (int)((newMapScale / 0.25f) - 4);
            ChunkyDefaultGraph.depth = (int)((newMapScale / 0.25f) - 4);
            ChunkyDefaultGraph.UpdateSizeFromWidthDepth();
            PathFinder.Scan();
            MapScanTrigger = false;
        }

        if (CurrentMapGenerator == null)
            return;

        CurrentMapAssetmanager = CurrentMapGenerator.gameObject.GetComponent<MapAssetManager>();

        if (MapScanTrigger)
        {
            Pathfinding.GridGraph DefaultGraph = (Pathfinding.GridGraph)PathFinder.graphs[0];
            // Generated maps: CurrentMapScale 11 and TileSize 2 give 8 * 2 = 16 units; the first
            // graph gets 16 / 0.25 - 4 / 0.25 = 48 nodes of 0.25, the second 16 / 0.5 - 4 / 0.5 =
            // 24 nodes of 0.5, both 12 units wide.
            float newMapScale = (CurrentMapGenerator.CurrentMapScale - 3) * CurrentMapAssetmanager.TileSize;
            DefaultGraph.nodeSize = 0.25f;
            DefaultGraph.maxClimb = 0.25f * 0.5f;
            DefaultGraph.collision.fromHeight = 1.8f;
            // The centre sits half the scaled map plus half a tile in, minus half a node: 8 + 1 -
            // 0.125 = 8.875 in the example, and 8.75 for the second graph.
            DefaultGraph.center = new Vector3((newMapScale / 2) + (CurrentMapAssetmanager.TileSize * 0.5f) - 0.125f, -0.2f, (newMapScale / 2) + (CurrentMapAssetmanager.TileSize * 0.5f) - 0.125f);
            DefaultGraph.width = (int)((newMapScale / 0.25f) - ((CurrentMapAssetmanager.TileSize * 2) / 0.25f));
            DefaultGraph.depth = (int)((newMapScale / 0.25f) - ((CurrentMapAssetmanager.TileSize * 2) / 0.25f));
            DefaultGraph.UpdateSizeFromWidthDepth();
            PathFinder.Scan();


            Pathfinding.GridGraph ChunkyDefaultGraph = (Pathfinding.GridGraph)PathFinder.graphs[1];
            newMapScale = (CurrentMapGenerator.CurrentMapScale - 3) * CurrentMapAssetmanager.TileSize;
            ChunkyDefaultGraph.nodeSize = 0.5f;
            ChunkyDefaultGraph.maxClimb = 0.5f * 0.5f;
            ChunkyDefaultGraph.collision.fromHeight = 2f;
            ChunkyDefaultGraph.center = new Vector3((newMapScale / 2) + (CurrentMapAssetmanager.TileSize * 0.5f) - 0.25f, -0.2f, (newMapScale / 2) + (CurrentMapAssetmanager.TileSize * 0.5f) - 0.25f);
            ChunkyDefaultGraph.width = (int)((newMapScale / 0.5f) - ((CurrentMapAssetmanager.TileSize * 2) / 0.5f));
            ChunkyDefaultGraph.depth = (int)((newMapScale / 0.5f) - ((CurrentMapAssetmanager.TileSize * 2) / 0.5f));
            ChunkyDefaultGraph.UpdateSizeFromWidthDepth();
            PathFinder.Scan();
            MapScanTrigger = false;
        }


        if (!EnableGameReset)
        {
            return;
        }

        // The win screen appears once all enemies have stayed dead for 1.5 seconds; any frame with
        // a living enemy restarts the wait.
        if (CurrentMapGenerator.AllEnemiesDead() && !MapClearScreenShown)
        {
            TimeUntilClearScreen -= Time.deltaTime;
            if (TimeUntilClearScreen < 0)
            {
                GameObject ShowWinScreen = Instantiate(WinScreen);
                ShowWinScreen.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform;
                ShowWinScreen.transform.localPosition = Vector3.zero;
                ShowWinScreen.transform.localEulerAngles = Vector3.zero;
                MapClearScreenShown = true;
            }
        }
        else
        {
            TimeUntilClearScreen = 1.5f;
        }
    }
}
