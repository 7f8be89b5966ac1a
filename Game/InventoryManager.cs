using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Holds the player's loadout: a GameObject per hand with its cached GunController, a list of
/// stored weapon controllers, and four ammo pools each capped at a maximum.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    private GameObject _EquippedWeaponLeft;
    private GameObject _EquippedWeaponRight;
    private GameObject _LastEquippedWeapon;
    /// <summary>
    /// Stored weapons are kept as controllers. Index 0 is the one that StoredWeapon,
    /// StoredWeaponController and TakeStoredWeaponFromInventory treat as "the" stored weapon.
    /// </summary>
    private List<GunController> _StoredWeaponControllers = new List<GunController>();

    /// <summary>
    /// These cache GetComponent&lt;GunController&gt;() of the matching hand object. The hand
    /// setters, UnEquip methods and ResetWeapons keep each one in step with its hand field.
    /// </summary>
    private GunController _EquippedWeaponControllerLeft = null;
    private GunController _EquippedWeaponControllerRight = null;

    /// <summary>
    /// Current counts. They begin equal to the start counts, so the first map starts as if
    /// ResetAmmo had run.
    /// </summary>
    private int _NumRedAmmo = 5;
    private int _NumPurpleAmmo = 2;
    private int _NumOrangeAmmo = 1;
    private int _NumGreenAmmo = 3;

    /// <summary>
    /// Upper bounds enforced by ClampMaxAmmo. For example, 28 red plus 5 gives 33, clamped to 30.
    /// </summary>
    private int _MaxRedAmmo = 30;
    private int _MaxPurpleAmmo = 10;
    private int _MaxOrangeAmmo = 5;
    private int _MaxGreenAmmo = 9;

    /// <summary>
    /// Counts restored by ResetAmmo outside the GunMagnet mutator, and returned by StartAmmo.
    /// </summary>
    private int _StartRedAmmo = 5;
    private int _StartPurpleAmmo = 2;
    private int _StartOrangeAmmo = 1;
    private int _StartGreenAmmo = 3;

    /// <summary>
    /// Lists the four pooled types. AmmoType.None is not among them.
    /// </summary>
    public static AmmoType[] AmmoTypes = { AmmoType.Green, AmmoType.Orange, AmmoType.Purple, AmmoType.Red };


    /// <summary>
    /// Reset the inventory at the start of a new map.
    /// </summary>
    public void Reset()
    {
        ResetWeapons();
        ResetAmmo();
    }

    /// <summary>
    /// Returns the stored controller with the largest TimeLastEquipped, skipping weaponToExclude.
    /// It returns null when nothing is stored or every candidate is excluded. With exactly one
    /// stored weapon, that weapon is returned as is, without the exclusion check or any time
    /// comparison.
    /// </summary>
    public GunController GetMostRecentlyEquippedWeapon(GunController weaponToExclude = null)
    {
        // Negative infinity lets any real time win the first comparison. Because the comparison is
        // strict, the earliest one in list order wins among equal times.
        float mostRecentTimeValue = float.NegativeInfinity;
        GunController mostRecentlyEquippedWeapon = null;

        if(_StoredWeaponControllers.Count == 1)
        {
            return _StoredWeaponControllers[0];
        }
        else
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.TimeLastEquipped > mostRecentTimeValue && controller != weaponToExclude)
                {
                    mostRecentTimeValue = controller.TimeLastEquipped;
                    mostRecentlyEquippedWeapon = controller;
                }
            }
        }
        return mostRecentlyEquippedWeapon;
    }


    /// <summary>
    /// Keeps the first stored weapon and destroys the GameObjects of all the others. Index 1 is
    /// removed each pass so the remaining entries shift down into it. For example, with three
    /// stored weapons, [1] is destroyed, then the old [2] becomes [1] and is destroyed, leaving
    /// one. With zero or one stored weapon nothing happens.
    /// </summary>
    public void ClearExtraWeapons()
    {
        while (_StoredWeaponControllers.Count > 1)
        {
            Destroy(_StoredWeaponControllers[1].gameObject);
            _StoredWeaponControllers.RemoveAt(1);
        }
    }

    /// <summary>
    /// Reset all the weapons in the player's inventory.
    /// </summary>
    public void ResetWeapons()
    {
        // Stored controllers are only dropped from the list here. Their GameObjects are not
        // destroyed.
        _StoredWeaponControllers.Clear();

        Grabbable leftGrabbable;
        Grabbable rightGrabbable;

        if (_EquippedWeaponLeft != null)
        {
            leftGrabbable = _EquippedWeaponLeft.GetComponent<Grabbable>();
            if (leftGrabbable != null)
            {
                // The secondary grip is released before the main grip. Each Release is invoked
                // only when it is non-null.
                if (leftGrabbable.SecondaryGripLocation != null
                    && leftGrabbable.SecondaryGripLocation.Release != null)
                {
                    leftGrabbable.SecondaryGripLocation.Release();
                }
                if (leftGrabbable.Release != null)
                {
                    leftGrabbable.Release();
                }
            }
        }
        if (_EquippedWeaponRight != null)
        {
            rightGrabbable = _EquippedWeaponRight.GetComponent<Grabbable>();
            if (rightGrabbable != null)
            {
                if (rightGrabbable.SecondaryGripLocation != null 
                    && rightGrabbable.SecondaryGripLocation.Release != null)
                {
                    rightGrabbable.SecondaryGripLocation.Release();
                }
                if (rightGrabbable.Release != null)
                {
                    rightGrabbable.Release();
                }
            }
        }

        // The fields are cleared directly rather than through the setters, so both hands, both
        // controllers and the last-equipped weapon all end up null.
        _EquippedWeaponLeft = _EquippedWeaponRight = _LastEquippedWeapon = null;

        _EquippedWeaponControllerLeft = _EquippedWeaponControllerRight = null;
    }

    /// <summary>
    /// Reset all ammo to the starting counts.
    /// </summary>
    public void ResetAmmo()
    {
        // With the GunMagnet mutator, every pool starts the map at zero instead of its start
        // count.
        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet)
        {
            _NumRedAmmo = 0;
            _NumPurpleAmmo = 0;
            _NumOrangeAmmo = 0;
            _NumGreenAmmo = 0;

            return;
        }

        _NumRedAmmo = _StartRedAmmo;
        _NumPurpleAmmo = _StartPurpleAmmo;
        _NumOrangeAmmo = _StartOrangeAmmo;
        _NumGreenAmmo = _StartGreenAmmo;
    }

    /// <summary>
    /// An unrecognised type, including None, returns 0.
    /// </summary>
    public int StartAmmo(AmmoType ammoType)
    {
        if(ammoType == AmmoType.Green)
        {
            return _StartGreenAmmo;
        }
        else if(ammoType == AmmoType.Purple)
        {
            return _StartPurpleAmmo;
        }
        else if(ammoType == AmmoType.Red)
        {
            return _StartRedAmmo;
        }
        else if(ammoType == AmmoType.Orange)
        {
            return _StartOrangeAmmo;
        }

        return 0;
    }

    /// <summary>
    /// Return the weapon that's equipped in the specified hand.
    /// </summary>
    /// <param name="isLeftHand">
    /// Whether the weapon should be in the left hand.
    /// </param>
    /// <returns>
    /// The equipped weapon in the specified hand.
    /// </returns>
    public GameObject GetEquippedWeapon(bool isLeftHand)
    {
        if (isLeftHand)
        {
            return EquippedWeaponLeft;
        }
        else
        {
            return EquippedWeaponRight;
        }
    }

    /// <summary>
    /// Set which weapon should be equipped in the specified hand.
    /// </summary>
    /// <param name="isLeftHand">
    /// Whether the weapon should be in the left hand.
    /// </param>
    /// <param name="newWeapon">
    /// The new weapon to equip in the specified hand.
    /// </param>
    public void SetEquippedWeapon(bool isLeftHand, GameObject newWeapon)
    {
        if (isLeftHand)
        {
            EquippedWeaponLeft = newWeapon;
        }
        else
        {
            EquippedWeaponRight = newWeapon;
        }

        // This becomes the last equipped weapon whichever hand was set, even when newWeapon is
        // null.
        _LastEquippedWeapon = newWeapon;
    }

    public GameObject LastEquippedWeapon
    {
        get
        {
            return _LastEquippedWeapon;
        }
    }

    public bool HasEquippedWeaponLeft
    {
        get
        {
            return _EquippedWeaponLeft != null;
        }
    }

    public GameObject EquippedWeaponLeft
    {
        get
        {
            return _EquippedWeaponLeft;
        }
        // The setter recaches the controller with GetComponent. For an object without a
        // GunController, the controller is null while HasEquippedWeaponLeft still reports true.
        set
        {
            if(value == null)
            {
                _EquippedWeaponLeft = null;
                _EquippedWeaponControllerLeft = null;
            }
            else
            {
                _EquippedWeaponLeft = value;
                _EquippedWeaponControllerLeft = value.GetComponent<GunController>();
            }
        }
    }

    public bool HasEquippedWeaponRight
    {
        get
        {
            return _EquippedWeaponRight != null;
        }
    }

    public GameObject EquippedWeaponRight
    {
        get
        {
            return _EquippedWeaponRight;
        }
        // This works the same as the left-hand setter. Hand object and cached controller always
        // change together here.
        set
        {
            if (value == null)
            {
                _EquippedWeaponRight = null;
                _EquippedWeaponControllerRight = null;
            }
            else
            {
                _EquippedWeaponRight = value;
                _EquippedWeaponControllerRight = value.GetComponent<GunController>();
            }
        }
    }

    /// <summary>
    /// Returns only the first stored weapon, or null when none is stored.
    /// </summary>
    public GameObject StoredWeapon
    {
        get
        {
            if (_StoredWeaponControllers.Count > 0)
            {
                return _StoredWeaponControllers[0].gameObject;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Builds a new array on each call, so changing it leaves the stored list untouched.
    /// </summary>
    public GameObject[] StoredWeapons
    {
        get
        {
            GameObject[] storedWeapons = new GameObject[_StoredWeaponControllers.Count];
            for (int i = 0; i < _StoredWeaponControllers.Count; i++)
            {
                storedWeapons[i] = _StoredWeaponControllers[i].gameObject;
            }

            return storedWeapons;
        }
    }

    /// <summary>
    /// Matches by exact runtime type, so a subclass does not match its base class's name. The
    /// string must equal one of the branch names exactly as spelled there. The loops do not break,
    /// so with several matches the last one in list order wins. A found weapon is removed from the
    /// stored list before it is returned. An unknown name or no match returns null and leaves the
    /// list unchanged.
    /// </summary>
    public GameObject GetStoredWeapon(string weaponType)
    {
        GunController findWeaponController = null;

        if (weaponType == "PistolController")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(PistolController))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if(weaponType == "BlastPistol")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(BlastPistol))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "LaserPistol")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(LaserPistol))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "CompoundBow")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(CompoundBow))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "MachinePistol")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(MachinePistol))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if(weaponType == "AssaultRifleController")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(AssaultRifleController))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if(weaponType == "Revolver")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(Revolver))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "NewDoubleShotgun")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(NewDoubleShotgun))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "BouncerController")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(BouncerController))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "DartGun")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(DartGun))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "RailgunController")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(RailgunController))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "LaserRifle")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(LaserRifle))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "SonicPulseGenerator")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(SonicPulseGenerator))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if(weaponType == "GrenadeLaucher")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if(controller.GetType() == typeof(GrenadeLaucher))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "RocketLauncher")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(RocketLauncher))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if (weaponType == "StickyLauncher")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(StickyLauncher))
                {
                    findWeaponController = controller;
                }
            }
        }
        else if( weaponType == "Minigun")
        {
            foreach (GunController controller in _StoredWeaponControllers)
            {
                if (controller.GetType() == typeof(Minigun))
                {
                    findWeaponController = controller;
                }
            }
        }

        if(findWeaponController == null)
        {
            return null;
        }
        else
        {
            _StoredWeaponControllers.Remove(findWeaponController);
            return findWeaponController.gameObject;
        }
        
    }

    /// <summary>
    /// A copy, so changes to the array do not reach the stored list.
    /// </summary>
    public GunController[] StoredWeaponControllers
    {
        get
        {
            GunController[] storedWeapons = new GunController[_StoredWeaponControllers.Count];
            for (int i = 0; i < _StoredWeaponControllers.Count; i++)
            {
                storedWeapons[i] = _StoredWeaponControllers[i];
            }

            return storedWeapons;
        }
    }

    /// <summary>
    /// Counting first sizes the array with no empty slots. The order is stored weapons in list
    /// order, then left, then right. For example, two stored weapons and a left-hand weapon give a
    /// length of 3.
    /// </summary>
    public GunController[] AllWeaponControllers
    {
        get
        {
            int numWeapons = _StoredWeaponControllers.Count;
            if (EquippedWeaponControllerLeft != null)
            {
                numWeapons += 1;
            }

            if (EquippedWeaponControllerRight != null)
            {
                numWeapons += 1;
            }
            int index = 0;

            GunController[] allWeapons = new GunController[numWeapons];

            //foreach with index
            for(int i = 0; i < _StoredWeaponControllers.Count; ++i)
            {
                allWeapons[index] = _StoredWeaponControllers[i];
                ++index;
            }

            if (EquippedWeaponControllerLeft != null)
            {
                allWeapons[index] = EquippedWeaponControllerLeft;
                ++index;
            }

            if (EquippedWeaponControllerRight != null)
            {
                allWeapons[index] = EquippedWeaponControllerRight;
            }

            return allWeapons;
        }
    }

    public GunController StoredWeaponController
    {
        get
        {
            return _StoredWeaponControllers == null || _StoredWeaponControllers.Count == 0 
                ? null 
                : _StoredWeaponControllers[0];
        }
    }

    /// <summary>
    /// Return the weapon controller of the weapon that's equipped in the specified hand.
    /// </summary>
    /// <param name="isLeftHand">
    /// Whether the weapon should be in the left hand.
    /// </param>
    /// <returns>
    /// The equipped weapon controller in the specified hand.
    /// </returns>
    public GunController EquippedWeaponController(bool isLeftHand)
    {
        if (isLeftHand)
        {
            return EquippedWeaponControllerLeft;
        }
        else
        {
            return EquippedWeaponControllerRight;
        }
    }

    /// <summary>
    /// Return the prefab for the ammo in the weapon that's equipped in the specified hand.
    /// </summary>
    /// <param name="isLeftHand">
    /// Whether the weapon should be in the left hand.
    /// </param>
    /// <returns>
    /// The loadable prefab for the weapon in the specified hand.
    /// </returns>
    public GameObject EquippedWeaponLoadablePrefab(bool isLeftHand)
    {
        if (isLeftHand)
        {
            return EquippedWeaponLoadablePrefabLeft;
        }
        else
        {
            return EquippedWeaponLoadablePrefabRight;
        }
    }

    public GunController EquippedWeaponControllerLeft
    {
        get
        {
            return _EquippedWeaponControllerLeft;
        }
    }

    /// <summary>
    /// Null when no controller is cached for the left hand. Otherwise it is that controller's
    /// MagazinePrefab.
    /// </summary>
    public GameObject EquippedWeaponLoadablePrefabLeft
    {
        get
        {
            return _EquippedWeaponControllerLeft == null
                ? null
                : _EquippedWeaponControllerLeft.MagazinePrefab;
        }
    }

    public GunController EquippedWeaponControllerRight
    {
        get
        {
            return _EquippedWeaponControllerRight;
        }
    }

    public GameObject EquippedWeaponLoadablePrefabRight
    {
        get
        {
            return _EquippedWeaponControllerRight == null
                ? null
                : _EquippedWeaponControllerRight.MagazinePrefab;
        }
    }

    public bool HasWeaponEquipped(bool isLeftHand)
    {
        if (isLeftHand)
        {
            return HasWeaponEquippedLeft;
        }
        else
        {
            return HasWeaponEquippedRight;
        }
    }

    public bool HasWeaponEquippedLeft
    {
        get
        {
            return _EquippedWeaponLeft != null;
        }
    }

    public bool HasWeaponEquippedRight
    {
        get
        {
            return _EquippedWeaponRight != null;
        }
    }

    /// <summary>
    /// Checks if the player is currently holding a weapon in their inventory.
    /// </summary>
    /// <returns>
    /// Whether the player has a weapon stored in their inventory.
    /// </returns>
    public bool HasWeaponStored
    {
        get
        {
            return _StoredWeaponControllers.Count > 0;
        }
    }

    /// <summary>
    /// Checks if the player is currently holding a weapon that takes
    /// the specified type of ammo.
    /// </summary>
    /// <param name="loadablePrefab">
    /// The prefab for the ammo type to check.
    /// </param>
    /// <returns>
    /// Whether the player has a weapon equipped or stored in their inventory that takes the 
    /// specified ammo type.
    /// </returns>
    public bool HasWeaponForDrop(GameObject loadablePrefab)
    {
        // Compares prefab references, so a weapon counts only if it uses this exact prefab. Both
        // hands are checked, then every stored weapon.
        if(HasEquippedWeaponLeft && EquippedWeaponControllerLeft.MagazinePrefab == loadablePrefab)
        {
            return true;
        }

        if(HasEquippedWeaponRight && EquippedWeaponControllerRight.MagazinePrefab == loadablePrefab)
        {
            return true;
        }

        foreach(GunController controller in _StoredWeaponControllers)
        {
            if(controller.MagazinePrefab == loadablePrefab)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds 1 to the specified ammo type.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to increase by 1.
    /// </param>
    public void IncreaseAmmo(AmmoType ammoType)
    {
        // Going through ChangeAmmo means the maximum cap applies.
        ChangeAmmo(ammoType, 1);
    }

    /// <summary>
    /// Subtracts 1 from the specified ammo type.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to reduce by 1.
    /// </param>
    public void DecreaseAmmo(AmmoType ammoType)
    {
        ChangeAmmo(ammoType, -1);
    }

    /// <summary>
    /// Set all ammo counts to their maximum values.
    /// </summary>
    public void SetMaxAmmo()
    {
        SetMaxAmmo(AmmoType.Green);
        SetMaxAmmo(AmmoType.Orange);
        SetMaxAmmo(AmmoType.Purple);
        SetMaxAmmo(AmmoType.Red);
    }

    /// <summary>
    /// Sets each pool one below its maximum: red 29, purple 9, orange 4, green 8.
    /// </summary>
    public void SetAlmostMaxAmmo()
    {
        SetAmmo(AmmoType.Green, MaxGreenAmmo - 1);
        SetAmmo(AmmoType.Purple, MaxPurpleAmmo - 1);
        SetAmmo(AmmoType.Red, MaxRedAmmo - 1);
        SetAmmo(AmmoType.Orange, MaxOrangeAmmo - 1);
               
    }

    /// <summary>
    /// Set the specified ammo count to its maximum value.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to set to its maximum value.
    /// </param>
    public void SetMaxAmmo(AmmoType ammoType)
    {
        if (ammoType == AmmoType.Green)
        {
            _NumGreenAmmo = MaxGreenAmmo;
        }
        else if (ammoType == AmmoType.Purple)
        {
            _NumPurpleAmmo = MaxPurpleAmmo;
        }
        else if (ammoType == AmmoType.Red)
        {
            _NumRedAmmo = MaxRedAmmo;
        }
        else if (ammoType == AmmoType.Orange)
        {
            _NumOrangeAmmo = MaxOrangeAmmo;
        }
    }

    /// <summary>
    /// Change the count of the specified ammo type by the specified amount.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to change.
    /// </param>
    /// <param name="amount">
    /// The amount to change the ammo count by.
    /// </param>
    public void ChangeAmmo(AmmoType ammoType, int amount)
    {
        // A negative amount subtracts. The upper cap is applied afterwards, so green at 8 plus 3
        // gives 11, clamped to 9.
        if (ammoType == AmmoType.Green)
        {
            _NumGreenAmmo += amount;
        }
        else if (ammoType == AmmoType.Purple)
        {
            _NumPurpleAmmo += amount;
        }
        else if (ammoType == AmmoType.Red)
        {
            _NumRedAmmo += amount;
        }
        else if (ammoType == AmmoType.Orange)
        {
            _NumOrangeAmmo += amount;
        }

        ClampMaxAmmo();
    }

    /// <summary>
    /// Set the count of the specified ammo type to the specified amount.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to change.
    /// </param>
    /// <param name="amount">
    /// The amount to set the ammo count to.
    /// </param>
    public void SetAmmo(AmmoType ammoType, int amount)
    {
        // Negative amounts become 0 before assignment, and ClampMaxAmmo then caps the top. For
        // example, SetAmmo(Red, 40) gives 30 and SetAmmo(Red, -2) gives 0.
        if (amount < 0)
        {
            amount = 0;
        }

        if (ammoType == AmmoType.Green)
        {
            _NumGreenAmmo = amount;
        }
        else if (ammoType == AmmoType.Purple)
        {
            _NumPurpleAmmo = amount;
        }
        else if (ammoType == AmmoType.Red)
        {
            _NumRedAmmo = amount;
        }
        else if (ammoType == AmmoType.Orange)
        {
            _NumOrangeAmmo = amount;
        }

        ClampMaxAmmo();
    }

    /// <summary>
    /// Return the current count of the specified ammo type.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to return.
    /// </param>
    /// <returns>
    /// The current count of the specified ammo type. Returns 0 if the ammo type
    /// does not match any possible types.
    /// </returns>
    public int GetNumAmmo(AmmoType ammoType)
    {
        if (ammoType == AmmoType.Green)
        {
            return _NumGreenAmmo;
        }
        else if (ammoType == AmmoType.Purple)
        {
            return _NumPurpleAmmo;
        }
        else if (ammoType == AmmoType.Red)
        {
            return _NumRedAmmo;
        }
        else if (ammoType == AmmoType.Orange)
        {
            return _NumOrangeAmmo;
        }

        return 0;
    }

    /// <summary>
    /// The current count of Red ammo.
    /// </summary>
    public int NumRedAmmo
    {
        get
        {
            return _NumRedAmmo;
        }
    }

    /// <summary>
    /// The current count of Purple ammo.
    /// </summary>
    public int NumPurpleAmmo
    {
        get
        {
            return _NumPurpleAmmo;
        }
    }

    /// <summary>
    /// The current count of Orange ammo.
    /// </summary>
    public int NumOrangeAmmo
    {
        get
        {
            return _NumOrangeAmmo;
        }
    }

    /// <summary>
    /// The current count of Green ammo.
    /// </summary>
    public int NumGreenAmmo
    {
        get
        {
            return _NumGreenAmmo;
        }
    }

    /// <summary>
    /// The maximum possible count of the specified ammo type.
    /// </summary>
    /// <param name="ammoType">
    /// The type of ammo count to return.
    /// </param>
    /// <returns>
    /// The maximum possible count of the specified ammo type. Returns 0 if the ammo type
    /// does not match any possible types.
    /// </returns>
    public int MaxAmmo(AmmoType ammoType)
    {
        if (ammoType == AmmoType.Green)
        {
            return MaxGreenAmmo;
        }
        else if (ammoType == AmmoType.Purple)
        {
            return MaxPurpleAmmo;
        }
        else if (ammoType == AmmoType.Red)
        {
            return MaxRedAmmo;
        }
        else if (ammoType == AmmoType.Orange)
        {
            return MaxOrangeAmmo;
        }

        return 0;
    }

    /// <summary>
    /// The maximum possible count of Red ammo.
    /// </summary>
    public int MaxRedAmmo
    {
        get
        {
            return _MaxRedAmmo;
        }
    }

    /// <summary>
    /// The maximum possible count of Purple ammo.
    /// </summary>
    public int MaxPurpleAmmo
    {
        get
        {
            return _MaxPurpleAmmo;
        }
    }

    /// <summary>
    /// The maximum possible count of Orange ammo.
    /// </summary>
    public int MaxOrangeAmmo
    {
        get
        {
            return _MaxOrangeAmmo;
        }
    }

    /// <summary>
    /// The maximum possible count of Green ammo.
    /// </summary>
    public int MaxGreenAmmo
    {
        get
        {
            return _MaxGreenAmmo;
        }
    }

    /// <summary>
    /// Whether the Red ammo count is at its maximum value.
    /// </summary>
    public bool IsMaxRedAmmo
    {
        get
        {
            return NumRedAmmo == MaxRedAmmo;
        }
    }

    /// <summary>
    /// Whether the Purple ammo count is at its maximum value.
    /// </summary>
    public bool IsMaxPurpleAmmo
    {
        get
        {
            return NumPurpleAmmo == MaxPurpleAmmo;
        }
    }

    /// <summary>
    /// Whether the Orange ammo count is at its maximum value.
    /// </summary>
    public bool IsMaxOrangeAmmo
    {
        get
        {
            return NumOrangeAmmo == MaxOrangeAmmo;
        }
    }

    /// <summary>
    /// Whether the Green ammo count is at its maximum value.
    /// </summary>
    public bool IsMaxGreenAmmo
    {
        get
        {
            return NumGreenAmmo == MaxGreenAmmo;
        }
    }

    /// <summary>
    /// Returns whether the specific ammo type is at its maximum value.
    /// </summary>
    public bool IsMaxAmmo(AmmoType ammoType)
    {
        if (ammoType == AmmoType.Green)
        {
            return IsMaxGreenAmmo;
        }
        else if (ammoType == AmmoType.Purple)
        {
            return IsMaxPurpleAmmo;
        }
        else if (ammoType == AmmoType.Red)
        {
            return IsMaxRedAmmo;
        }
        else if (ammoType == AmmoType.Orange)
        {
            return IsMaxOrangeAmmo;
        }

        // An unrecognised type, including None, reports as full.
        return true;
    }

    public void UnEquipWeapon(bool isLeftHand)
    {
        if(isLeftHand)
        {
            UnEquipWeaponLeft();
        }
        else
        {
            UnEquipWeaponRight();
        }
    }

    /// <summary>
    /// Unequip the left hand weapon, removing it from the player's inventory.
    /// </summary>
    public void UnEquipWeaponLeft()
    {
        // If the left weapon was the last equipped, that role passes to the right hand's weapon,
        // which may be null. The fields are cleared directly. The weapon is neither stored nor
        // destroyed here.
        if (_LastEquippedWeapon == EquippedWeaponLeft)
        {
            _LastEquippedWeapon = EquippedWeaponRight;
        }
        _EquippedWeaponLeft = null;
        _EquippedWeaponControllerLeft = null;
    }

    /// <summary>
    /// Unequip the right hand weapon, removing it from the player's inventory.
    /// </summary>
    public void UnEquipWeaponRight()
    {
        // This mirrors UnEquipWeaponLeft: the last-equipped role passes to the left hand's weapon,
        // which may be null.
        if (_LastEquippedWeapon == EquippedWeaponRight)
        {
            _LastEquippedWeapon = EquippedWeaponLeft;
        }
        _EquippedWeaponRight = null;
        _EquippedWeaponControllerRight = null;
    }

    /// <summary>
    /// Test if there is enough ammo of the correct type in the player's inventory
    /// to load into the weapon currently equipped in the specific hand.
    /// </summary>
    /// <param name="isLeftHand">
    /// Whether the weapon should be in the left hand.
    /// </param>
    /// <returns>
    /// Whether there is enough ammo in the player's inventory to load again.
    /// </returns>
    public bool HasAmmoForEquippedWeapon(bool isLeftHand)
    {
        if(isLeftHand)
        {
            return HasAmmoForEquippedWeaponLeft;
        }
        else
        {
            return HasAmmoForEquippedWeaponRight;
        }
    }

    /// <summary>
    /// Test if there is enough ammo of the correct type in the player's inventory
    /// to load into the weapon currently equipped in the left hand.
    /// </summary>
    /// <returns>
    /// Whether there is enough ammo in the player's inventory to load again.
    /// </returns>
    public bool HasAmmoForEquippedWeaponLeft
    {
        get
        {
            if(!HasWeaponEquippedLeft)
            {
                return false;
            }
            // An active free-reload powerup allows a reload whatever the counts are. The hand
            // check comes first, so an empty hand is still false.
            return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.activeSelf
                || HasAmmoFor(_EquippedWeaponControllerLeft);
        }
    }

    /// <summary>
    /// Test if there is enough ammo of the correct type in the player's inventory
    /// to load into the weapon currently equipped in the right hand.
    /// </summary>
    /// <returns>
    /// Whether there is enough ammo in the player's inventory to load again.
    /// </returns>
    public bool HasAmmoForEquippedWeaponRight
    {
        get
        {
            if(!HasWeaponEquippedRight)
            {
                return false;
            }
            return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.activeSelf
                || HasAmmoFor(_EquippedWeaponControllerRight);
        }
    }

    /// <summary>
    /// Checks if there is enough ammo in the player's inventory to fully load the 
    /// specified weapon.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to test ammo counts for.
    /// </param>
    /// <returns>
    /// Whether the player has enough ammo to fully load the specified weapon.
    /// </returns>
    public bool HasAmmoFor(GunController weapon)
    {
        // A null weapon logs an error and gives false. A weapon without a MagazinePrefab gives
        // false even while free reload is active, because that check comes first.
        if(weapon == null)
        {
            Debug.LogError("Attempting to get ammo info for null weapon");
            return false;
        }
        else if(weapon.MagazinePrefab == null)
        {
            return false;
        }
        else if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance
            .FreeReloadPowerupEffect.activeSelf)
        {
            return true;
        }

        Loadable magazine = weapon.MagazinePrefab.GetComponent<Loadable>();
        if(magazine == null)
        {
            Debug.LogError("Magazine has no Loadable component");
            return false;
        }

        return HasAmmoFor(magazine);
    }

    /// <summary>
    /// Checks if there is enough ammo in the player's inventory to fully load the 
    /// specified loadable.
    /// </summary>
    /// <param name="loadable">
    /// The loadable to test ammo counts for.
    /// </param>
    /// <returns>
    /// Whether the player has enough ammo to fully load the specified loadable.
    /// </returns>
    public bool HasAmmoFor(Loadable loadable)
    {
        if (loadable == null)
        {
            Debug.LogError("Attempting to get ammo info for null loadable");
            return false;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance
            .FreeReloadPowerupEffect.activeSelf)
        {
            return true;
        }

        // None draws on no pool, so it is always loadable. Otherwise the pool must hold at least
        // one full load. For example, 3 green with AmmoPerLoad 3 is true, and 2 green is false.
        if (loadable.UsedAmmoType == AmmoType.None)
        {
            return true;
        }
        else if (loadable.UsedAmmoType == AmmoType.Green 
            && NumGreenAmmo >= loadable.AmmoPerLoad)
        {
            return true;
        }
        else if (loadable.UsedAmmoType == AmmoType.Orange
            && NumOrangeAmmo >= loadable.AmmoPerLoad)
        {
            return true;
        }
        else if (loadable.UsedAmmoType == AmmoType.Purple
            && NumPurpleAmmo >= loadable.AmmoPerLoad)
        {
            return true;
        }
        else if (loadable.UsedAmmoType == AmmoType.Red
            && NumRedAmmo >= loadable.AmmoPerLoad)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the ammo from the specified weapon to the player's inventory.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to return ammo from.
    /// </param>
    public void ReturnAmmoToInventory(GunController weapon)
    {
        Loadable magazine = weapon.MagazinePrefab.GetComponent<Loadable>();
        if (magazine == null)
        {
            Debug.LogError("Magazine has no Loadable component");
        }

        ReturnAmmoToInventory(magazine);
    }

    /// <summary>
    /// Returns the ammo from the specified loadable to the player's inventory.
    /// </summary>
    /// <param name="loadable">
    /// The loadable to return ammo from.
    /// </param>
    public void ReturnAmmoToInventory(Loadable loadable)
    {
        // Adds back one full load, AmmoPerLoad, of the loadable's type. A None type adds nothing.
        if (loadable.UsedAmmoType == AmmoType.Green)
        {
            _NumGreenAmmo += loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Orange)
        {
            _NumOrangeAmmo += loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Purple)
        {
            _NumPurpleAmmo += loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Red)
        {
            _NumRedAmmo += loadable.AmmoPerLoad;
        }
    }

    /// <summary>
    /// Makes the player use the ammo to fully load a weapon.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to use ammo for.
    /// </param>
    public void TakeAmmoFromInventory(GunController weapon)
    {
        Loadable magazine = weapon.MagazinePrefab.GetComponent<Loadable>();
        if (magazine == null)
        {
            Debug.LogError("Magazine has no Loadable component");
        }

        TakeAmmoFromInventory(magazine);
    }

    /// <summary>
    /// Makes the player use the ammo to fully load a loadable.
    /// </summary>
    /// <param name="loadable">
    /// The loadable to use ammo for.
    /// </param>
    public void TakeAmmoFromInventory(Loadable loadable)
    {
        // While free reload is active nothing is deducted, and the achievement check is skipped
        // too.
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance
            .FreeReloadPowerupEffect.activeSelf)
        {
            return;
        }

        if (!HasAmmoFor(loadable))
        {
            Debug.LogError("Taking ammo when it isn't available");
        }

        if (loadable.UsedAmmoType == AmmoType.Green)
        {
            _NumGreenAmmo -= loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Orange)
        {
            _NumOrangeAmmo -= loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Purple)
        {
            _NumPurpleAmmo -= loadable.AmmoPerLoad;
        }
        if (loadable.UsedAmmoType == AmmoType.Red)
        {
            _NumRedAmmo -= loadable.AmmoPerLoad;
        }

        // The achievement is checked only in a loaded map other than practice_area. It runs after
        // the deduction, so it sees the new counts.
        if(Singleton<GlobalGameInfo>.Instance.Map == null
            || Singleton<GlobalGameInfo>.Instance.CurrentMapName == "practice_area")
        {
            return;
        }

        // The achievement needs all four pools to be exactly zero at once.
        if (_NumGreenAmmo == 0 && _NumOrangeAmmo == 0 && _NumPurpleAmmo == 0 && _NumRedAmmo == 0)
        {
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.Overzealous);
        }

    }

    /// <summary>
    /// Remove the weapon stored in the player's inventory.
    /// </summary>
    /// <returns>
    /// The weapon that was in the player's inventory.
    /// </returns>
    public GameObject TakeStoredWeaponFromInventory()
    {
        // There must be at least one stored weapon. On an empty list, indexing [0] throws
        // ArgumentOutOfRangeException. The first stored weapon is the one taken.
        GunController weapon = _StoredWeaponControllers[0];
        _StoredWeaponControllers.Remove(weapon);
        return weapon.gameObject;
    }

    public void RemoveWeaponFromInventory(GameObject weapon)
    {
        if(weapon == null)
        {
            return;
        }
        // Returning right after Remove means the foreach never advances over the changed list,
        // which would otherwise throw InvalidOperationException. Only the first stored entry whose
        // GameObject matches is removed.
        foreach(GunController controller in _StoredWeaponControllers)
        {
            if(controller != null && controller.gameObject == weapon)
            {
                _StoredWeaponControllers.Remove(controller);
                return;
            }
        }
    }

    /// <summary>
    /// Move the specified weapon to the player's inventory.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to move to the player's inventory.
    /// </param>
    public void MoveToInventory(GameObject weapon)
    {
        // Passing null empties the whole stored list rather than storing nothing.
        if(weapon == null)
        {
            _StoredWeaponControllers.Clear();
            return;
        }

        // In a loaded map other than practice_area, a second weapon of a type already stored is
        // destroyed instead of kept. In the practice area, or with no map, duplicates of a type
        // can pile up in the list.
        if(HasWeaponInInventory(weapon) &&
            Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area" &&
            Singleton<GlobalGameInfo>.Instance.Map != null)
        {
            Destroy(weapon);
            return;
        }
        // The controller is added before the weapon is released from the hand.
        GunController weaponController = weapon.GetComponent<GunController>();
        _StoredWeaponControllers.Add(weaponController);

        Grabbable grabbable = weapon.GetComponent<Grabbable>();
        if (grabbable != null && grabbable.Release != null)
        {
            grabbable.Release();
        }
        // The weapon must have a Rigidbody. It is made kinematic and parked at local y 1000 under
        // the VR space object while stored.
        weapon.GetComponent<Rigidbody>().isKinematic = true;
        weapon.transform.parent = Singleton<GlobalGameInfo>.Instance.VRSpaceObject.transform;
        weapon.transform.localPosition = new Vector3(0f, 1000, 0f);
    }

    /// <summary>
    /// Checks if the player has a weapon of the same type as the specified weapon equipped.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether a weapon of the specified type is equipped.
    /// </returns>
    public bool HasWeaponEquipped(GameObject weapon)
    {
        if(weapon == null)
        {
            return false;
        }
        // GetComponentInChildren lets the controller sit on the object or on a child. Held weapons
        // are compared by exact runtime type, not by instance.
        GunController weaponController = weapon.GetComponentInChildren<GunController>();

        if(HasEquippedWeaponLeft && EquippedWeaponControllerLeft.GetType() == weaponController.GetType())
        {
            return true;
        }
        if(HasEquippedWeaponRight && EquippedWeaponControllerRight.GetType() == weaponController.GetType())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks if the player has the specified weapon equipped.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether the specified weapon is equipped.
    /// </returns>
    public bool HasExactWeaponEquipped(GameObject weapon)
    {
        if(weapon == null)
        {
            return false;
        }
        // Compares instances, not types, unlike HasWeaponEquipped.
        if (HasEquippedWeaponLeft && EquippedWeaponControllerLeft.gameObject == weapon)
        {
            return true;
        }
        if (HasEquippedWeaponRight && EquippedWeaponControllerRight.gameObject == weapon)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks if the player has a weapon of the same type as the specified weapon,
    /// either stored or equipped.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether a weapon of the specified type is stored or equipped.
    /// </returns>
    public bool HasWeapon(GameObject weapon)
    {
        return HasWeaponInInventory(weapon) || HasWeaponEquipped(weapon);
    }

    /// <summary>
    /// Checks if the player has the specified weapon, either stored or equipped.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether the specified weapon is stored or equipped.
    /// </returns>
    public bool HasExactWeapon(GameObject weapon)
    {
        return HasExactWeaponInInventory(weapon) || HasExactWeaponEquipped(weapon);
    }

    /// <summary>
    /// Checks if the player's inventory contains a weapon of the same type as the
    /// specified weapon.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether a weapon of the specified type is in the player's inventory.
    /// </returns>
    public bool HasWeaponInInventory(GameObject weapon)
    {
        if(weapon == null)
        {
            return false;
        }
        // Stored weapons are compared by exact runtime type, so any stored weapon of the same
        // class counts as a match.
        GunController weaponController = weapon.GetComponentInChildren<GunController>();
        foreach(GunController controller in _StoredWeaponControllers)
        {
            if(controller.GetType() == weaponController.GetType())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks if the player's inventory contains the specified weapon.
    /// </summary>
    /// <param name="weapon">
    /// The weapon to search for.
    /// </param>
    /// <returns>
    /// Whether the specified weapon is in the player's inventory.
    /// </returns>
    public bool HasExactWeaponInInventory(GameObject weapon)
    {
        if(weapon == null)
        {
            return false;
        }
        foreach(GunController controller in _StoredWeaponControllers)
        {
            // Compares instances, and entries that are null are skipped.
            if(controller != null && controller.gameObject == weapon)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Add the ammo from the specified loadable to the player's inventory.
    /// </summary>
    /// <param name="ammo">
    /// The loadable containing the ammo to add to the player's inventory.
    /// </param>
    /// <param name="loadedIntoGun">
    /// Whether the ammo was loaded into the player's gun. Only returns the extra
    /// ammo, as the main blip will be loaded into the player's weapon.
    /// </param>
    public void MoveToInventory(Loadable ammo, bool loadedIntoGun = false)
    {
        // A new pickup carries AmmoPerNewPickup, and any other loadable carries AmmoPerLoad. When
        // it was also loaded into the gun, one load is already in the weapon, so only the
        // remainder goes to the pool. For example, AmmoPerNewPickup 10 and AmmoPerLoad 4 adds 6. A
        // loadable that was loaded and is not a new pickup adds nothing.
        int ammoCount = ammo.NewPickup ? ammo.AmmoPerNewPickup : ammo.AmmoPerLoad;
        if (loadedIntoGun && ammo.NewPickup)
        {
            ammoCount = ammo.AmmoPerNewPickup - ammo.AmmoPerLoad;
        }
        else if (loadedIntoGun)
        {
            return;
        }
        if (ammo.UsedAmmoType == AmmoType.Green)
        {
            _NumGreenAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Orange)
        {
            _NumOrangeAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Purple)
        {
            _NumPurpleAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Red)
        {
            _NumRedAmmo += ammoCount;
        }

        ClampMaxAmmo();
    }

    /// <summary>
    /// Add any extra ammo from loading the specified loadable to the player's weapon.
    /// </summary>
    /// <param name="ammo">
    /// The loadable containing the ammo to add to the player's inventory.
    /// </param>
    public void LoadedIntoWeapon(Loadable ammo)
    {
        // This matches MoveToInventory(ammo, true). Only new pickups give extra ammo, namely
        // AmmoPerNewPickup minus AmmoPerLoad, and ClampMaxAmmo then caps the result.
        if (!ammo.NewPickup)
        {
            return;
        }

        int ammoCount = ammo.AmmoPerNewPickup - ammo.AmmoPerLoad;

        if (ammo.UsedAmmoType == AmmoType.Green)
        {
            _NumGreenAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Orange)
        {
            _NumOrangeAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Purple)
        {
            _NumPurpleAmmo += ammoCount;
        }
        if (ammo.UsedAmmoType == AmmoType.Red)
        {
            _NumRedAmmo += ammoCount;
        }

        ClampMaxAmmo();
    }

    /// <summary>
    /// Applies only the upper bound. Each pool is clamped on its own, so the call order does not
    /// matter.
    /// </summary>
    private void ClampMaxAmmo()
    {
        ClampMaxRedAmmo();
        ClampMaxOrangeAmmo();
        ClampMaxGreenAmmo();
        ClampMaxPurpleAmmo();
    }

    private void ClampMaxRedAmmo()
    {
        // For example, 33 becomes 30, and 12 is left unchanged.
        _NumRedAmmo = NumRedAmmo > MaxRedAmmo ? MaxRedAmmo : NumRedAmmo;
    }

    private void ClampMaxOrangeAmmo()
    {
        _NumOrangeAmmo = NumOrangeAmmo > MaxOrangeAmmo ? MaxOrangeAmmo : NumOrangeAmmo;
    }

    private void ClampMaxGreenAmmo()
    {
        _NumGreenAmmo = NumGreenAmmo > MaxGreenAmmo ? MaxGreenAmmo : NumGreenAmmo;
    }

    private void ClampMaxPurpleAmmo()
    {
        _NumPurpleAmmo = NumPurpleAmmo > MaxPurpleAmmo ? MaxPurpleAmmo : NumPurpleAmmo;
    }
}
