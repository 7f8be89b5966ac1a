/*
 * Runs a battery-powered gun that holds nine shots and tracks them in RemainingShots and Loaded.
 * Each Fire call spawns a short-lived redirect cone under RedirectConeTransform, and Update
 * destroys it about half a second later. Pressing the weapon action ejects a partly used battery
 * as a flung EmptyBattery copy. Under the ExtraArms mutator, Update also ejects a drained battery
 * on a timer and then starts an automatic reload. Load refills the battery and shows the counter
 * and battery model again.
 */
using UnityEngine;

public class SonicPulseGenerator : GunController
{
    public Transform RedirectConeTransform;
    public GameObject RedirectConePrefab;
    [HideInInspector]
    public GameObject RedirectCone;
    public HUDNumber AmmoCountLower;
    public GameObject InsertedBattery;
    public GameObject EmptyBattery;

    /// <summary>
    /// MaxShots is both the refill value in Load and the full mark that CanReleaseMagazine tests
    /// against.
    /// </summary>
    const int MaxShots = 9;
    float ConeSize = 0.3f;
    int RemainingShots = MaxShots;
    bool Loaded = true;
    float RedirectConeTime = 1;

    public AudioClip LowAmmo1;
    public AudioClip LowAmmo2;
    public AudioClip LowAmmo3;


    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && !Loaded;
    }

    /// <summary>
    /// Shows the button hint only when a battery is inserted but drained, which is when pressing
    /// the action ejects it.
    /// </summary>
    protected override bool PlayPressButtonAnim()
    {
        return PressButtonAnimIsValid() && Loaded && RemainingShots == 0;
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return RemainingShots;
    }

    public override int GetMagazineCapacity()
    {
        return MaxShots;
    }

    void Start()
    {
        UpdateAmmoCounter();
    }

    void UpdateAmmoCounter()
    {
        AmmoCountLower.SetToValue(RemainingShots);
    }

    void OnDisable()
    {
        base.OnDisable();
        if (RedirectCone != null)
        {
            Destroy(RedirectCone);
        }
    }

    protected override void Fire()
    {
        base.Fire();

                // Removing the old cone at once, before spawning the new one, keeps at most one
                // cone per gun when shots come quickly.
                if (RedirectCone != null)
                {
                    DestroyImmediate(RedirectCone);
                }
        RedirectCone = Instantiate(RedirectConePrefab);
        RedirectCone.transform.parent = RedirectConeTransform;
        RedirectCone.transform.localPosition = Vector3.zero;
        RedirectCone.transform.localEulerAngles = Vector3.zero;
        RedirectCone.transform.localScale = Vector3.one;

        // The timer starts at 0.5 and the cone is destroyed once it passes 1, so each cone lasts
        // about half a second.
        RedirectConeTime = 0.5f;

        if (Random.value > 0.5f)
        {
            AnimatorComponent.SetTrigger("Fire");
        }
        else
        {
            AnimatorComponent.SetTrigger("Fire2");
        }


        RemainingShots--;
        UpdateAmmoCounter();

        // Load refills to 9 and each shot takes one away, so the count passes 3 once per battery
        // and the warning plays a single time.
        if (RemainingShots == 3)
        {
            PlayActionSound(LowAmmo3);
        }
    }

    public override void Load(GameObject loadedAmmo)
    {
        base.Load(loadedAmmo);
        AmmoCountLower.gameObject.SetActive(true);
        InsertedBattery.SetActive(true);

        RemainingShots = MaxShots;
        Loaded = true;

        UpdateAmmoCounter();
    }

    /// <summary>
    /// A full battery cannot be ejected. With 9 shots the result is false, and after one shot it is
    /// 8, so it becomes true while Loaded.
    /// </summary>
    protected override bool CanReleaseMagazine
    {
        get
        {
            return RemainingShots != MaxShots && Loaded;
        }
    }

    public override bool IsReadyToRecieveAmmo
    {
        get { return !Loaded; }
    }
    protected override bool CanFire
    {
        get { return RemainingShots > 0; }
    }
    public override bool IsEmpty
    {
        get
        {
            return RemainingShots == 0;
        }
    }

    protected override void Update()
    {
        base.Update();

        // With ExtraArms active, a drained battery counts down AutoreloadTimer before it is
        // ejected. Once Loaded is false, a reload starts whenever no reload animation object is
        // active.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // BATTERY EMPTY UNLOAD
            if (RemainingShots == 0 && Loaded && CanReleaseMagazine)
            {
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0)
                {
                    PlayActionSound(UnloadAmmoSound);
                    AmmoCountLower.gameObject.SetActive(false);
                    InsertedBattery.SetActive(false);

                    RemainingShots = 0;
                    Loaded = false;

                    GameObject BatteryCopy = Instantiate(EmptyBattery);
                    BatteryCopy.transform.position = MagazineSnapLocation.position;
                    BatteryCopy.transform.rotation = MagazineSnapLocation.rotation;
                    PingOff(BatteryCopy,
                        new Vector3(Random.value * 0.25f, 1f + Random.value * 0.5f, -1f - Random.value * 0.5f),
                        new Vector3(Random.value * 10 - 5, Random.value * 10 - 5, Random.value * 10 - 5),
                        false);
                }
            }

            // AUTO RELOAD
            if (RemainingShots == 0 && !Loaded && !IsAnimObjectActive())
            {
                StartAutoReload();
            }
        }

        // Manual eject flings the battery copy with an upward speed of 1 to 1.5 and a backward
        // speed of 1 to 1.5, plus a spin of up to 5 on each axis.
        if (JustWeaponActionPressed && CanReleaseMagazine)
        {
            PlayActionSound(UnloadAmmoSound);
            AmmoCountLower.gameObject.SetActive(false);
            InsertedBattery.SetActive(false);

            RemainingShots = 0;
            Loaded = false;

            GameObject BatteryCopy = Instantiate(EmptyBattery);
            BatteryCopy.transform.position = MagazineSnapLocation.position;
            BatteryCopy.transform.rotation = MagazineSnapLocation.rotation;
            PingOff(BatteryCopy,
                new Vector3(Random.value * 0.25f, 1f + Random.value * 0.5f, -1f - Random.value * 0.5f), 
                new Vector3(Random.value * 10 - 5, Random.value * 10 - 5, Random.value * 10 - 5),
                false);
        }

        // Without a live cone there is nothing to time, so the cone timer is left untouched.
        if(ConeSize > 1f || RedirectCone == null)
        {
            return;
        }

        RedirectConeTime += Time.deltaTime;
        if (RedirectConeTime > 1)
        {
            Destroy(RedirectCone);
        }
    }
}
