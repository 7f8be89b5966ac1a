/*
 * Drives a charge-up laser weapon whose battery drains with each shot and whose breech must be
 * opened and closed to swap batteries. Update builds charge while the trigger is held on a closed
 * gun with battery left. It shows that charge on a HUD digit and a rising hum, then runs the base
 * update. After that it handles opening and closing, either from player input or automatically
 * under the ExtraArms mutator. IsFullyOpen and IsFullyClosed are both cleared while the breech
 * moves and are set by FinishOpening and FinishClosing, and the fire, reload and hint checks all
 * depend on them.
 */
using UnityEngine;

public class LaserRifle : GunController
{
    /// <summary>
    /// At 0.75 per second the trigger must be held about 1.33 s before Charge reaches 1 and CanFire
    /// allows a shot.
    /// </summary>
    public float ChargePerSecond = 0.75f;
    public HUDNumber Chargeinfo;
    public HUDNumber Batteryinfo;

    public float BatteryUsedPerShot = 0.02f;
    public AudioClip ShotSound;
    public AudioClip ShotRepeatSound;
    public AudioClip OpenSound;
    public AudioClip CloseSound;

    public AudioSource ChargeAudio;
    /// <summary>
    /// Level from 0 to 1 for the charge hum: pitch runs from 0.5 to 3.0, and volume reaches full at
    /// 0.5.
    /// </summary>
    private float ChargeAudioModifier;

    private bool IsFullyOpen;
    private bool IsFullyClosed = true;

    /// <summary>
    /// Grows while the trigger is held under the charging conditions in Update and drops back to 0
    /// as soon as they fail.
    /// </summary>
    private float Charge;
    /// <summary>
    /// Fraction of a battery from 0 to 1; at the default 0.02 per shot a full battery gives 50
    /// shots.
    /// </summary>
    private float BatteryCapacity = 1f;

    /// <summary>
    /// Compared with WasFiringLastFrame to find the frames where a firing burst starts or stops,
    /// which switch the looping shot sound.
    /// </summary>
    private bool IsFiringThisFrame;
    private bool WasFiringLastFrame;

    private TrackedObjectPhysicsCalculator PhysicsCalculator;

    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && IsFullyOpen && CurrentMagazine == null;
    }

    protected override bool PlayPressButtonAnim()
    {
        // Hints the button when the gun is open with a full battery, so it can be closed, or
        // closed with a drained one, so it can be opened.
        return PressButtonAnimIsValid() &&
            (IsFullyOpen && BatteryCapacity == 1f || IsFullyClosed && BatteryCapacity <= 0f);
    }
    public override int GetCurrentlyLoadedAmmoCount()
    {
        // Reports the battery as a count out of 100, so 0.37 becomes 37; negative capacity reports
        // 0.
        return (int)Mathf.Max(BatteryCapacity * 100f, 0f);
    }

    public override int GetMagazineCapacity()
    {
        return 100;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Uses the same pitch and volume mapping as Update, so a re-enabled gun resumes the hum at
        // the level it had.
        ChargeAudio.pitch = 0.5f + ChargeAudioModifier * 2.5f;
        ChargeAudio.volume = Mathf.Clamp(ChargeAudioModifier * 2f, 0f, 1f);
        ChargeAudio.Play();

        WasFiringLastFrame = IsFiringThisFrame = false;
    }

    private void OnDisable()
    {
        base.OnDisable();
        ChargeAudio.Stop();
        GunAudioSource.Stop();
        // Charge does not survive disabling; the trigger must be held again from zero.
        Charge = ChargeAudioModifier = 0f;
        Chargeinfo.SetToValue(0);
    }

    private void Start()
    {
        // 9 is the top of the battery display, matching the full starting capacity.
        Batteryinfo.SetToValue(9);
        PhysicsCalculator = GetComponent<TrackedObjectPhysicsCalculator>();
    }

    protected override bool AttemptToFire()
    {
        if (!CanFire)
        {
            PlayEmptySound();
            return false;
        }
        FireSilent();
        // Not clamped here; a result at or below zero counts as empty for CanFire and IsEmpty.
        BatteryCapacity -= BatteryUsedPerShot;
        // Display digit is 9 times capacity, truncated: 0.5 shows 4. Any capacity above zero shows
        // at least 1, so 0 appears only once the battery is spent.
        int wattage = (int)(9f * BatteryCapacity);
        if (wattage > 9)
        {
            wattage = 9;
        }
        if (BatteryCapacity > 0f && wattage < 1)
        {
            wattage = 1;
        }
        Batteryinfo.SetToValue(wattage);
        return true;
    }

    public override bool IsReadyToRecieveAmmo
    {
        get { return CurrentMagazine == null && IsFullyOpen; }
    }

    protected override bool CanReleaseMagazine
    {
        // Only a partly used battery is released, so opening a gun with a full battery keeps it.
        get { return CurrentMagazine != null && BatteryCapacity < 1f; }
    }

    protected override bool CanFire
    {
        // A shot does not reset Charge, so once it reaches 1 this check keeps passing for as long
        // as the trigger stays held.
        get { return Charge >= 1f && IsFullyClosed && BatteryCapacity > 0f; }
    }

    public void ForceClose()
    {
        if (AnimatorComponent == null)
        {
            return;
        }
        // Snaps the animation shut and sets the closed flags directly instead of waiting for
        // FinishClosing.
        AnimatorComponent.SetTrigger("InstaClose");
        AnimatorComponent.enabled = true;
        AnimatorComponent.speed = 1f;
        IsFullyOpen = false;
        IsFullyClosed = true;
    }

    protected override void Update()
    {
        // TriggerStillDownFromGrab keeps a trigger that was already held when the gun was picked
        // up from starting a charge.
        if (IsTriggerDown && BatteryCapacity > 0f && IsFullyClosed && !TriggerStillDownFromGrab)
        {
            Charge += ChargePerSecond * Time.deltaTime;
            if (Charge < 1f)
            {
                ChargeAudioModifier = Charge;
            }
            else
            {
                // At full charge the hum goes quiet and the looping shot sound takes over.
                ChargeAudioModifier = 0f;
            }
        }
        else
        {
            Charge = 0f;
            // On release the hum fades at the same rate it rose; the clamp below stops it at 0.
            ChargeAudioModifier -= ChargePerSecond * Time.deltaTime;
        }
        ChargeAudioModifier = Mathf.Clamp(ChargeAudioModifier, 0f, 1f);
        ChargeAudio.pitch = 0.5f + ChargeAudioModifier * 2.5f;
        ChargeAudio.volume = Mathf.Clamp(ChargeAudioModifier * 2f, 0f, 1f);
        // Charge digit is 8 times Charge, truncated: 0.5 shows 4, 1.0 shows 8. Because Charge
        // keeps rising while firing, it reaches 9 at 1.125 and is capped there.
        int number = (int)(8f * Charge);
        if (number > 9)
        {
            number = 9;
        }
        Chargeinfo.SetToValue(number);

        ASM.SaveAnimationState();
        base.Update();

        // Angular speed about the gun's right axis, so flicking the gun can snap the breech shut.
        float normalizedTraverseSpeed = Vector3.Dot(transform.right, PhysicsCalculator.GetSmoothedAngularVelocity());
        // A full battery closes at a gentler flick (12) than a partly used or empty one (25).
        float threshold = BatteryCapacity == 1 ? 12 : 25;

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // lets go for some auto reloads
            if (JustWeaponActionPressed && IsFullyClosed && !IsTriggerDown && BatteryCapacity < 0.9f)
            {
                // Manual opening in this mode is only allowed once the battery is below 90%.
                AnimatorComponent.SetTrigger("Open");
                PlayActionSound(OpenSound);
                IsFullyOpen = false;
                IsFullyClosed = false;
            }
            if (IsFullyClosed && BatteryCapacity <= 0f)
            {
                // AutoreloadTimer is a shared base-class timer; a drained, closed gun opens itself
                // once it runs out.
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0f)
                {
                    AnimatorComponent.SetTrigger("Open");
                    PlayActionSound(OpenSound);
                    IsFullyOpen = false;
                    IsFullyClosed = false;
                }
            }
            if (IsFullyOpen && CurrentMagazine == null && !IsAnimObjectActive())
            {
                // Open with no battery and no helper animation active, so an automatic reload is
                // started.
                StartAutoReload();
            }
            if (IsFullyOpen && CurrentMagazine != null && BatteryCapacity == 1f)
            {
                // After a full battery is loaded, the same timer delays the automatic close.
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0f)
                {
                    AnimatorComponent.SetTrigger("Close");
                    PlayActionSound(CloseSound);
                    IsFullyOpen = false;
                    IsFullyClosed = false;
                }
            }
        }
        else
        {
            if (JustWeaponActionPressed)
            {
                if (IsFullyOpen)
                {
                    // Outside ExtraArms the action button toggles the breech; opening is refused
                    // while the trigger is held.
                    AnimatorComponent.SetTrigger("Close");
                    PlayActionSound(CloseSound);
                    IsFullyOpen = false;
                    IsFullyClosed = false;
                }
                else if (IsFullyClosed && !IsTriggerDown)
                {
                    AnimatorComponent.SetTrigger("Open");
                    PlayActionSound(OpenSound);
                    IsFullyOpen = false;
                    IsFullyClosed = false;
                }
            }
            else if (IsFullyOpen && Mathf.Abs(normalizedTraverseSpeed) > threshold)
            {
                // Flicking an open gun faster than the threshold closes it without pressing the
                // button.
                AnimatorComponent.SetTrigger("Close");
                PlayActionSound(CloseSound);
                IsFullyOpen = false;
                IsFullyClosed = false;
            }
        }

        IsFiringThisFrame = false;
        // Set once per frame only when the gun actually meets its firing conditions, not merely
        // when the trigger is down.
        if (IsTriggerDown && CanFire && !TriggerStillDownFromGrab)
        {
            IsFiringThisFrame = true;
        }

        if (!WasFiringLastFrame && IsFiringThisFrame)
        {
            // A burst that starts this frame switches to the looping repeat clip.
            GunAudioSource.loop = true;
            GunAudioSource.clip = ShotRepeatSound;
            GunAudioSource.Play();
        }
        else if (WasFiringLastFrame && !IsFiringThisFrame || IsFiringThisFrame && BatteryCapacity <= 0f)
        {
            // A single ShotSound plays as the tail when a burst ends, or when the battery runs out
            // mid-burst.
            GunAudioSource.loop = false;
            GunAudioSource.clip = ShotSound;
            GunAudioSource.Play();
        }

        WasFiringLastFrame = IsFiringThisFrame;
    }

    public bool IsReadyToRecieveMagazine()
    {
        if (CurrentMagazine == null && IsFullyOpen)
        {
            return true;
        }
        return false;
    }

    public void StartOpening()
    {
        // Clearing both flags blocks firing, charging and loading while the breech is moving.
        IsFullyOpen = false;
        IsFullyClosed = false;
    }

    public void FinishOpening()
    {
        IsFullyOpen = true;
        IsFullyClosed = false;

        if (CanReleaseMagazine)
        {
            // The battery is thrown mostly along x and y with a little random spread, plus a
            // strong random spin.
            Vector3 linearPush = new Vector3(3f, 2f, 0f) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f));
            Vector3 angularPush = new Vector3(Random.Range(-3000, 3000), Random.Range(-3000, 3000), Random.Range(-3000, 3000));
            UnloadMagazine(linearPush, angularPush);
            // Whatever charge was left in the ejected battery is discarded.
            BatteryCapacity = 0f;
            Batteryinfo.SetToValue(0);
        }
    }

    public override void Load(GameObject loadedAmmo)
    {
        base.Load(loadedAmmo);
        // Any accepted battery refills the gun to full capacity and shows 9.
        BatteryCapacity = 1f;
        Batteryinfo.SetToValue(9);
    }

    public void StartClosing()
    {
        IsFullyOpen = false;
        IsFullyClosed = false;
    }

    public void FinishClosing()
    {
        IsFullyOpen = false;
        IsFullyClosed = true;
    }

    public override bool IsEmpty
    {
        get { return BatteryCapacity <= 0f; }
    }
}
