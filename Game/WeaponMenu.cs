/*
 * Builds a floating weapon-selection menu beside one VR hand from the player's stored weapons.
 * Start registers the menu in a static per-hand slot, sorts the weapons by rank, and instantiates
 * one icon prefab per weapon in a vertical column with an ammo label. Each frame Update closes the
 * menu if the hand's MenuSelector strays from every icon, grabs a weapon when the weapon action is
 * pressed, and turns the menu toward the camera eye. OnDestroy fires OnShutdown and frees the
 * static slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponMenu : MonoBehaviour
{
    /// <summary>
    /// Passed to the inventory on the weapon action to pick which recently equipped weapon to grab;
    /// this class never assigns it.
    /// </summary>
    [HideInInspector]
    public GunController WeaponHeldOnMenuSpawn;

    /// <summary>
    /// These static slots, shared by all menus, hold the menu object open on each hand; Start fills
    /// the slot for its hand and OnDestroy empties it.
    /// </summary>
    [HideInInspector]
    static public GameObject LeftHandMenu;
    [HideInInspector]
    static public GameObject RightHandMenu;

    public GameObject HandIcon;

    /// <summary>
    /// Invoked from OnDestroy, so listeners hear of the close whether the hand moved away or a
    /// weapon was chosen.
    /// </summary>
    public WeaponMenuHandler OnShutdown;

    [HideInInspector]
    public bool IsLeftHand;

    /// <summary>
    /// One icon per sorted weapon in the same order; an entry stays null when the weapon's type has
    /// no prefab.
    /// </summary>
    GameObject[] Members;

    SteamVRWrapper ControllerWrapper;

    // Prefabs
    public GameObject PlasmaIcon;
    public GameObject BlastIcon;
    public GameObject LaserPistolIcon;
    public GameObject BowIcon;
    public GameObject SMGIcon;
    public GameObject ARIcon;
    public GameObject RevolverIcon;
    public GameObject ShotgunIcon;
    public GameObject BouncerIcon;
    public GameObject DartIcon;
    public GameObject RailIcon;
    public GameObject LaserRifleIcon;
    public GameObject SPGIcon;
    public GameObject GrenadeIcon;
    public GameObject RocketIcon;
    public GameObject StickyIcon;
    public GameObject MinigunIcon;

    public delegate void WeaponMenuHandler();

    void OnDestroy()
    {
        if (OnShutdown != null)
        {
            OnShutdown();
        }

        // A slot is cleared only while it still refers to this object, so a newer menu registered
        // for the same hand keeps its entry.
        if (LeftHandMenu == gameObject)
        {
            LeftHandMenu = null;
        }
        if (RightHandMenu == gameObject)
        {
            RightHandMenu = null;
        }
    }

    /// <summary>
    /// Returns a copy sorted by descending WeaponRank, leaving the inventory's array untouched. It
    /// is a bubble sort that restarts from the front after every swap and stops after a pass with
    /// no swap. Example: ranks 0, 5, 2 become 5, 0, 2, then 5, 2, 0.
    /// </summary>
    GunController[] Sort(GunController[] weapons)
    {
        var res = new GunController[weapons.Length];
        weapons.CopyTo(res, 0);

        if (res.Length < 2)
        {
            return res;
        }

        bool needsSorting = true;
        while (needsSorting)
        {
            needsSorting = false;

            for (int i = 0; i < res.Length - 1; i++)
            {
                if (WeaponRank(res[i]) < WeaponRank(res[i + 1]))
                {
                    var gun = res[i];
                    res[i] = res[i + 1];
                    res[i + 1] = gun;
                    needsSorting = true;
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Compares exact runtime types, so a subclass of a listed gun does not match and gets the
    /// fallback rank.
    /// </summary>
    int WeaponRank(GunController weapon)
    {
        if (weapon.GetType() == typeof(PistolController))
        {
            return 0;
        }
        else if (weapon.GetType() == typeof(BlastPistol))
        {
            return 1;
        }
        else if (weapon.GetType() == typeof(LaserPistol))
        {
            return 2;
        }
        else if (weapon.GetType() == typeof(CompoundBow))
        {
            return 3;
        }
        else if (weapon.GetType() == typeof(MachinePistol))
        {
            return 4;
        }
        else if (weapon.GetType() == typeof(AssaultRifleController))
        {
            return 5;
        }
        else if (weapon.GetType() == typeof(Revolver))
        {
            return 6;
        }
        else if (weapon.GetType() == typeof(NewDoubleShotgun))
        {
            return 7;
        }
        else if (weapon.GetType() == typeof(BouncerController))
        {
            return 8;
        }
        else if (weapon.GetType() == typeof(DartGun))
        {
            return 9;
        }
        else if (weapon.GetType() == typeof(RailgunController))
        {
            return 10;
        }
        else if (weapon.GetType() == typeof(LaserRifle))
        {
            return 11;
        }
        else if (weapon.GetType() == typeof(SonicPulseGenerator))
        {
            return 12;
        }
        else if (weapon.GetType() == typeof(GrenadeLaucher))
        {
            return 13;
        }
        else if (weapon.GetType() == typeof(RocketLauncher))
        {
            return 14;
        }
        else if (weapon.GetType() == typeof(StickyLauncher))
        {
            return 15;
        }
        else if (weapon.GetType() == typeof(Minigun))
        {
            return 16;
        }

        // Any unlisted type ranks above all listed ones, so Sort places it first.
        return 666;
    }

    /// <summary>
    /// Uses the same exact-type test as WeaponRank; null input or an unlisted type gives null.
    /// </summary>
    GameObject GetPrefabForWeapon(GunController gc)
    {
        if (gc == null)
        {
            return null;
        }
        else if (gc.GetType() == typeof(PistolController))
        {
            return PlasmaIcon;
        }
        else if (gc.GetType() == typeof(BlastPistol))
        {
            return BlastIcon;
        }
        else if (gc.GetType() == typeof(LaserPistol))
        {
            return LaserPistolIcon;
        }
        else if (gc.GetType() == typeof(CompoundBow))
        {
            return BowIcon;
        }
        else if (gc.GetType() == typeof(MachinePistol))
        {
            return SMGIcon;
        }
        else if (gc.GetType() == typeof(AssaultRifleController))
        {
            return ARIcon;
        }
        else if (gc.GetType() == typeof(Revolver))
        {
            return RevolverIcon;
        }
        else if (gc.GetType() == typeof(NewDoubleShotgun))
        {
            return ShotgunIcon;
        }
        else if (gc.GetType() == typeof(BouncerController))
        {
            return BouncerIcon;
        }
        else if (gc.GetType() == typeof(DartGun))
        {
            return DartIcon;
        }
        else if (gc.GetType() == typeof(RailgunController))
        {
            return RailIcon;
        }
        else if (gc.GetType() == typeof(LaserRifle))
        {
            return LaserRifleIcon;
        }
        else if (gc.GetType() == typeof(SonicPulseGenerator))
        {
            return SPGIcon;
        }
        else if (gc.GetType() == typeof(GrenadeLaucher))
        {
            return GrenadeIcon;
        }
        else if (gc.GetType() == typeof(RocketLauncher))
        {
            return RocketIcon;
        }
        else if (gc.GetType() == typeof(StickyLauncher))
        {
            return StickyIcon;
        }
        else if (gc.GetType() == typeof(Minigun))
        {
            return MinigunIcon;
        }

        return null;
    }

    // Use this for initialization
    void Start()
    {
        if (IsLeftHand)
        {
            LeftHandMenu = this.gameObject;
            ControllerWrapper = Singleton<GlobalGameInfo>.Instance.LeftController.GetComponent<SteamVRWrapper>();
        }
        else
        {
            RightHandMenu = this.gameObject;
            ControllerWrapper = Singleton<GlobalGameInfo>.Instance.RightController.GetComponent<SteamVRWrapper>();
        }

        // Construct the menu from the available weapons
        var weapons = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.StoredWeaponControllers;
        // Sorting before layout ties the Members index to rank, so the highest rank sits lowest in
        // the column because y grows with the index.
        weapons = Sort(weapons);

        Members = new GameObject[weapons.Length];

        // OSize is half the column height and is subtracted from every position; for four weapons
        // it is 0.104, giving heights of -0.104, -0.052, 0 and 0.052.
        float OSize = weapons.Length * 0.5f * 0.052f;
        for (int i = 0; i < Members.Length; i++)
        {
            var prefab = GetPrefabForWeapon(weapons[i]);
            if (prefab == null)
            {
                Debug.LogError("Whoa, unknown weapon type");
                // Skipping leaves Members[i] null, which DistanceToHand ignores.
                continue;
            }

            Members[i] = GameObject.Instantiate(prefab);
            Members[i].transform.parent = this.transform;
            Members[i].transform.localEulerAngles = new Vector3(-90.0f, 0.0f, 0.0f);
            Members[i].transform.localScale = new Vector3(0.004f, 0.004f, 0.004f);
            Members[i].transform.localPosition = new Vector3(0.0f, i * 0.052f - OSize, 0.0f);

            // Each icon prefab must carry a MenuOptionWeapon in its hierarchy, which is told which
            // hand owns the menu.
            MenuOptionWeapon mow = Members[i].GetComponentInChildren<MenuOptionWeapon>();
            mow.IsLeftHand = IsLeftHand;
            ASCIIText at = Members[i].GetComponentInChildren<ASCIIText>();
            if (at != null)
            {
                // Shows loaded rounds, a slash, then magazine capacity times stored ammo divided
                // by ammo per load; with 30 stored, 10 per load and capacity 10, the right side is
                // 30.
                at.DisplayText = weapons[i].GetCurrentlyLoadedAmmoCount()
                    + "/"
                    + (weapons[i].GetMagazineCapacity() *
                        (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.GetNumAmmo(weapons[i].GetAmmoType())
                            / weapons[i].GetAmmoPerLoad()));
            }
        }
    }

    /// <summary>
    /// Returns the smallest distance from the hand's MenuSelector to any icon, or infinity when no
    /// icon exists.
    /// </summary>
    float DistanceToHand()
    {
        float minDistance = Mathf.Infinity;
        MenuSelector ms = IsLeftHand
            ? Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LeftController.GetComponentInChildren<MenuSelector>()
            : Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RightController.GetComponentInChildren<MenuSelector>();

        foreach (var mem in Members)
        {
            if (mem == null)
            {
                continue;
            }
            float distance = (mem.transform.position - ms.transform.position).magnitude;
            if (distance < minDistance)
            {
                minDistance = distance;
            }
        }

        return minDistance;
    }

    // Update is called once per frame
    void Update()
    {
        // Closes the menu once the hand is more than 0.2 units from every icon; a menu without
        // icons has infinite distance and closes on its first Update.
        if (DistanceToHand() > 0.2f)
        {
            Destroy(this.gameObject);
            return;
        }

        if (ControllerWrapper.JustWeaponActionPressed())
        {
            var pc = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance;
            // The inventory picks the weapon from WeaponHeldOnMenuSpawn, and the menu acts only
            // when that weapon also has an icon prefab.
            GunController gcToGrab = pc.Inventory.GetMostRecentlyEquippedWeapon(WeaponHeldOnMenuSpawn);
            GameObject iconForGrabbedWeapon = GetPrefabForWeapon(gcToGrab);
            if (gcToGrab != null && iconForGrabbedWeapon != null)
            {
                // WeaponType is read from the prefab asset's root, not from a spawned icon, and
                // handed to the same hand's Grabber.
                MenuOptionWeapon mowGrabbedWeapon = iconForGrabbedWeapon.GetComponent<MenuOptionWeapon>();

                if (IsLeftHand)
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LeftController
                        .GetComponentInChildren<Grabber>().GrabWeaponFromInventory(mowGrabbedWeapon.WeaponType);
                }
                else
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RightController
                        .GetComponentInChildren<Grabber>().GrabWeaponFromInventory(mowGrabbedWeapon.WeaponType);
                }

                Destroy(this.gameObject);
                return;
            }
        }

        Vector3 vecToCam = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position - transform.position;
        transform.forward = vecToCam;
    }
}
