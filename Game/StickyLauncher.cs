using System.Collections.Generic;
using UnityEngine;

// This class exists because we need to track how many bullets are fired but still in the air at any time
public class StickyLauncher : GunController
{
    public GameObject SpentGrenadeCartridgePrefab;
    public GameObject GrenadeCartridge;

    // The game object to spawn in place of the bullet in-flight when explosion comes a-callin'
    public GameObject GrenadeExplosionPrefab;

    public Grabbable SecondaryGrip;
    public ReverseIfLeftHanded Reversible;
    public ReverseIfLeftHanded AmmoCounterReversible;

    public HUDNumber AmmoCount;
    // How many bullets are until the grenade is opened
    const int MaxBullets = 3;
    int NumRemainingBullets = MaxBullets;
    int NumSpentBullets = 0;

    bool IsFullyClosed = true;
    bool IsFullyOpen = false;
    bool ReadyForAmmo = false;

    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public AudioClip DetonateSound;

    bool WantsToBeOpen = false;

    // For holding the button down
    bool IsCountingButtonDown = false;
    float TimeButtonDown = 0;

    // Grenades that have been launched and not yet detonated
    List<GameObject> LaunchedGrenades;

    TrackedObjectPhysicsCalculator PhysicsCalculator;
    protected override bool PlayReloadTutorialAnim()
    {
        // The reload hint shows only when the gun is open and the cartridge is empty.
        return TutorialAnimIsValid() && IsFullyOpen && NumRemainingBullets == 0;
    }

    protected override bool PlayPressButtonAnim()
    {
        // The button hint shows when a full cartridge is waiting to be closed, or when the gun is
        // closed and empty and needs opening.
        return PressButtonAnimIsValid() && 
            (
            (IsFullyOpen && NumRemainingBullets == MaxBullets)
            || 
            (IsFullyClosed && NumRemainingBullets == 0)
            );
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return NumRemainingBullets;
    }

    public override int GetMagazineCapacity()
    {
        return MaxBullets;
    }

    void Start()
    {
        PhysicsCalculator = GetComponent<TrackedObjectPhysicsCalculator>();
        AmmoCount.SetToValue(NumRemainingBullets);
        LaunchedGrenades = new List<GameObject>();
    }

    protected override void Fire()
    {
        base.Fire();
        NumSpentBullets++;
        NumRemainingBullets--;
        AnimatorComponent.SetTrigger("Fire");
        AmmoCount.SetToValue(NumRemainingBullets);
    }

    protected override void OnDisable()
    {
        // Prevent interference in the inventory
        Reversible.UpdateScale(false);
        AmmoCounterReversible.UpdateScale(false);
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        if (AnimatorComponent != null)
        {
            // Returns the animator to the open pose on re-enable if the gun was open or still
            // opening. The half-closed case counts too, because WantsToBeOpen is false once
            // closing has started.
            if (IsFullyOpen || (!IsFullyClosed && !IsFullyOpen && !WantsToBeOpen))
            {
                AnimatorComponent.SetTrigger("InstantOpen");
            }
        }

        // There is no wait anim, just set to true
        if (AnimatorComponent != null && WantsToBeOpen)
        {
            AnimatorComponent.SetBool("Open", true);
        }

        base.OnEnable();

        // Reversible scale is forced to one while enabled; Update then sets the handedness-based
        // scale every frame.
        Reversible.OverrideScale(Vector3.one);

        if (ReloadAnimObject != null)
        {
            ReloadAnimObject.transform.parent.localScale = new Vector3(1, 1, 1);
        }
    }

    protected bool JustWeaponActionPressedOnPrimaryHandOnly
    {
        get
        {
            // Sticky Launcher cannot be operated in Gun Magnet
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && Singleton<GlobalGameInfo>.Instance.Map != null)
            {
                return false;
            }
            return VRWrapper != null ? VRWrapper.JustWeaponActionPressed() : false;
        }
    }
    protected bool JustWeaponActionReleasedOnPrimaryHandOnly
    {
        get
        {
            // Sticky Launcher cannot be operated in Gun Magnet
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && Singleton<GlobalGameInfo>.Instance.Map != null)
            {
                return false;
            }
            return VRWrapper != null ? VRWrapper.JustWeaponActionReleased() : false;
        }
    }

    void SetSecondaryGripEnabled(bool enabled)
    {
        SecondaryGrip.Disabled = !enabled;

        if (!enabled)
        {
            // Disabling the grip also forces any hand holding it to let go, since the gun is
            // opening.
            if (SecondaryGrip.Release != null)
            {
                SecondaryGrip.Release();
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // For detonating midair if needed
        if (IsWeaponActionDown && VRWrapper != null)
        {
            // A hold is only timed while closed and after at least one grenade has been fired.
            if (IsFullyClosed && NumRemainingBullets != MaxBullets)
            {
                IsCountingButtonDown = true;
            }
        }

        // Any release, opening, or loss of the primary hand stops the count, so the 0.6 s hold has
        // to be one unbroken press.
        if(!IsWeaponActionDown || !IsFullyClosed || VRWrapper == null)
        {
            IsCountingButtonDown = false;
        }

        if (IsWeaponActionDown && IsCountingButtonDown)
        {
            TimeButtonDown += Time.deltaTime;
        }
        else
        {
            TimeButtonDown = 0;
        }

        
        float AngularVelocity = Vector3.Dot(transform.forward, PhysicsCalculator.GetSmoothedAngularVelocity());
        if (SecondaryVRWrapper != null && SecondaryVRWrapper.JustWeaponActionPressed())
        {
            ExplodeLaunchedGrenades();
        }

        if (JustWeaponActionPressedGunMagnetOverride)
        {
            // A press while open and full closes the gun, except under ExtraArms, where the
            // auto-close below does it.
            if (IsFullyOpen && NumRemainingBullets == MaxBullets && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.ExtraArms)
            {
                WantsToBeOpen = false;
            }
            else
            {
                if (IsFullyClosed)
                {
                    // A closed gun opens on a press only once it is empty; otherwise the press
                    // detonates the grenades in the air.
                    if (CanReleaseMagazine)
                    {
                        WantsToBeOpen = true;
                    }
                    else
                    {
                        ExplodeLaunchedGrenades();
                    }
                }
            }
            AnimatorComponent.SetBool("Open", WantsToBeOpen);
        }
        else if (Mathf.Abs(AngularVelocity) > 18 && IsFullyOpen && NumRemainingBullets == MaxBullets)
        {
            WantsToBeOpen = false;
            AnimatorComponent.SetBool("Open", WantsToBeOpen);
        }
        else if(NumRemainingBullets != MaxBullets && TimeButtonDown > 0.6f)
        {
            WantsToBeOpen = true;
            AnimatorComponent.SetBool("Open", WantsToBeOpen);
        }

        // AUTO RELOAD
        // Only handles auto-reload, not hand reload triggering!
        if (IsFullyOpen && NumRemainingBullets == 0 && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms && !IsAnimObjectActive())
        {
            StartAutoReload();
        }

        // AUTO-CLOSE
        if (IsFullyOpen && NumRemainingBullets == MaxBullets && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // This shares AutoreloadTimer with the auto-reload, so the gun closes when that timer
            // runs out after the cartridge is refilled.
            AutoreloadTimer -= Time.deltaTime;
            if (AutoreloadTimer < 0)
            {
                WantsToBeOpen = false;
                AnimatorComponent.SetBool("Open", WantsToBeOpen);
            }
        }

        Reversible.UpdateScale(IsLeftHandedGun);
        AmmoCounterReversible.UpdateScale(IsLeftHandedGun);
    }

    protected override void FireSilent()
    {
        TimeSinceLastFire = 0;

        // Spawn and launch each grenade
        for (int i = 0; i < ShotsPerPull; i++)
        {
            GameObject BulletCopy = Instantiate(BulletPrefab);
            BulletCopy.transform.position = BulletSpawnPoint.position;
            BulletCopy.transform.rotation = BulletSpawnPoint.rotation;

            Rigidbody r = BulletCopy.GetComponent<Rigidbody>();
            // Bullets go much faster in People Populated mode
            float actualBulletSpeed = Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator ? BulletSpeed * 2 : BulletSpeed;

            // First, always set it to just be forward
            BulletCopy.transform.forward = BulletSpawnPoint.forward;
            // Next, use random and .normalized to variable direction a little
            Vector3 bulletVel = (BulletSpawnPoint.forward + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * Randomness).normalized;
            r.velocity = bulletVel * actualBulletSpeed;
            // Each grenade is added to the list so it can be detonated later; the list only
            // empties on detonation.
            LaunchedGrenades.Add(BulletCopy);
        }

        if (MuzzleFlash != null)
        {
            GameObject Flash = Instantiate(MuzzleFlash);
            Flash.transform.position = BulletSpawnPoint.position;
            Flash.transform.forward = BulletSpawnPoint.forward;
        }

        // Muzzle flash and world light fire location
        LastShotPosition = BulletSpawnPoint.position;
        LastShotForward = BulletSpawnPoint.forward;
        LastShotTime = Time.time;

        // Turn on the flash of light
        foreach (ParticleSystem particles in FireParticleEffects)
        {
            particles.Play();
        }

        SendHapticPulse();

        // Rock back the gun
        transform.position -= BulletSpawnPoint.forward * KnockBack;
        transform.Rotate(BulletSpawnPoint.right, -RockBack);
    }

    // Gets rid of the spent grenade cartridge
    public void DropUsedAmmo()
    {
        // The gun counts as neither open nor closed from here until the next SetFullyOpen or
        // SetFullyClosed event.
        IsFullyOpen = IsFullyClosed = false;
        if (NumSpentBullets > 0)
        {
            PlayActionSound(UnloadAmmoSound);
            GameObject GrenadeCartridgeSpentCopy = Instantiate(SpentGrenadeCartridgePrefab);

            GrenadeCartridgeSpentCopy.transform.position = MagazineSnapLocation.position;
            GrenadeCartridgeSpentCopy.transform.rotation = MagazineSnapLocation.rotation;

            Rigidbody grenadeRigidbody = GrenadeCartridgeSpentCopy.GetComponent<Rigidbody>();

            // Push the grenadeRigidbody down as it comes off, with a random spin
            PingOff(GrenadeCartridgeSpentCopy, new Vector3(0, -0.5f, 0),
                new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), Random.Range(-200, 200))
                , false);

            // Add current velocity of magazine to the ejected grenadeRigidbody
            grenadeRigidbody.velocity += PhysicsCalculator.GetSmoothedLinearVelocity();
            grenadeRigidbody.angularVelocity += PhysicsCalculator.GetSmoothedAngularVelocity();
        }

        // Any unfired grenades are dropped along with the cartridge; the count always resets to 0.
        NumRemainingBullets = 0;
        NumSpentBullets = 0;
        AmmoCount.SetToValue(NumRemainingBullets);
        GrenadeCartridge.SetActive(false);
    }

    public void ExplodeLaunchedGrenades()
    {
        // The list is created in Start, so it is still null if this is called before Start has
        // run.
        if (LaunchedGrenades == null || LaunchedGrenades.Count == 0)
        {
            return;
        }

        foreach (GameObject LaunchedGrenade in LaunchedGrenades)
        {
            // In case the grenade was already destroyed a different way
            if(LaunchedGrenade == null)
            {
                continue;
            }

            // Dope! We can spawn this explosion in the air
            GameObject GrenadeExplosion = Instantiate(GrenadeExplosionPrefab);
            GrenadeExplosion.transform.position = LaunchedGrenade.transform.position;
            Destroy(LaunchedGrenade);
        }

        PlayActionSound(DetonateSound);

        // Clear out
        LaunchedGrenades.Clear();
    }

    // Called from an animation event
    public void StartOpen()
    {
        PlayActionSound(OpenSound);
        // Opening detonates every grenade in the air before the cartridge can be swapped.
        ExplodeLaunchedGrenades();
        IsFullyOpen = IsFullyClosed = false;
        WantsToBeOpen = true;
        SetSecondaryGripEnabled(false);
    }

    // Called from an animation event
    public void StartClose()
    {
        PlayActionSound(CloseSound);
        IsFullyOpen = IsFullyClosed = WantsToBeOpen = false;
        SetSecondaryGripEnabled(true);
    }

    // Called from an animation event
    public void SetFullyOpen()
    {
        WantsToBeOpen = true;
        IsFullyOpen = true;
    }
    // Called from an animation event
    public void SetFullyClosed()
    {
        WantsToBeOpen = false;
        IsFullyClosed = true;
    }

    public override void Load(GameObject loadedAmmo)
    {
        // Always refills to full, whatever remained, and resets the spent count so no old
        // cartridge gets ejected.
        NumRemainingBullets = MaxBullets;
        NumSpentBullets = 0;
        GrenadeCartridge.SetActive(true);
        AmmoCount.SetToValue(NumRemainingBullets);

        Grabbable ammoGrabbable = loadedAmmo.GetComponent<Grabbable>();
        // LoadIntoGun is a delegate and may be unassigned, so it is null-checked before it is
        // called.
        if (ammoGrabbable != null && ammoGrabbable.LoadIntoGun != null)
        {
            // Let the ammoGrabbable know it is being removed
            ammoGrabbable.LoadIntoGun();
        }
        // Get rid of the ammoGrabbable we got
        Destroy(loadedAmmo);

        AnimatorComponent.SetTrigger("Load");

        PlayActionSound(SetAmmoSound);

        // Save progress
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddReload(WeaponID);
    }

    // Can fire while closed with at least one grenade remaining
    protected override bool CanFire
    {
        get { return IsFullyClosed && NumRemainingBullets > 0; }
    }

    protected override bool CanReleaseMagazine
    {
        get { return NumRemainingBullets == 0; }
    }

    public override bool IsReadyToRecieveAmmo
    {
        // Loading needs the gun to be fully open and the old cartridge to be dropped already;
        // DropUsedAmmo sets both counts to 0.
        get { return IsFullyOpen && NumSpentBullets == 0 && NumRemainingBullets == 0; }
    }

    public override bool IsEmpty
    {
        get
        {
            // The gun counts as empty only once no grenades are left to fire and none are still
            // waiting in the air.
            return NumRemainingBullets == 0 && LaunchedGrenades.Count == 0;
        }
    }
}
