/*
 * Runs a three-shot pistol that recharges by opening and closing its action rather than by taking
 * magazines. Firing stamps Charge with the current time and steps the LEDs down. Pressing the
 * weapon action while closed with shots used, or running out in ReadyToFire, sets the animator's
 * IsOpen flag and starts the smoke. The public FullyOpen, FullyClosed and ReadyToFire callbacks
 * advance the cycle; Update clears IsFullyOpen one second after Charge, and FullyClosed restores
 * three shots.
 */
using UnityEngine;

public class BlastPistol : GunController
{
    // Constants
    private const int MaxShots = 3;

    // Audio clips
    public AudioClip OpenSound;
    public AudioClip CloseSound;

    // Visual indicator refs
    public GameObject NoShotLED;
    public GameObject OneShotLED;
    public GameObject TwoShotLED;
    public GameObject ThreeShotLED;
    public ParticleSystem Smoke;

    // Internal members
    private bool IsReadyToFire = true;
    private int ShotsRemaining = MaxShots;
    private bool IsFullyClosed = true;
    private bool IsFullyOpen = false;
    /// <summary>
    /// Realtime timestamp of the last shot or opening; comparisons against ChargeTime make the open
    /// phase last one second.
    /// </summary>
    private float Charge = 0.0f;
    private const float ChargeTime = 1.0f;
    void Update()
    {
        base.Update();

        // True once a full second has passed since Charge: opened at t=10.0, the action starts
        // closing at t=11.0.
        if (IsFullyOpen && (Charge <= (Time.realtimeSinceStartup - ChargeTime)))
        {
            IsFullyOpen = false;
            AnimatorComponent.SetBool("IsOpen", IsFullyOpen);
        }

        // Manual recharge is only offered when fully closed and at least one of the three shots is
        // used.
        if(IsFullyClosed && ShotsRemaining < MaxShots && JustWeaponActionPressedGunMagnetOverride)
        {
            IsFullyOpen = false;
            IsFullyClosed = false;
            Charge = Time.realtimeSinceStartup;
            // IsFullyOpen was just cleared, so this sets IsOpen to true and starts the opening
            // animation.
            AnimatorComponent.SetBool("IsOpen", !IsFullyOpen);
            Smoke.Play();
            PlayActionSound(OpenSound);
        }
    }

    protected override void OnEnable()
    {
        // A closed pistol with shots left keeps its state; otherwise one opened less than a second
        // ago is restored to fully open.
        if(IsFullyClosed && ShotsRemaining > 0)
        {
            // fully closed dominates everything so nothing else changes
        }
        else if ((Charge > (Time.realtimeSinceStartup - ChargeTime)))
        {
            IsFullyOpen = true;
            IsFullyClosed = false;
            AnimatorComponent.SetBool("IsOpen", true);
        }
        base.OnEnable();

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched = true;
    }

    protected override void FireSilent()
    {
        base.FireSilent();

        --ShotsRemaining;
        Charge = Time.realtimeSinceStartup;
        IsReadyToFire = false;
        AnimatorComponent.SetTrigger("Fire");

        // Each branch lights the new count's LED and turns off the previous one, for example going
        // from 3 to 2 lights TwoShotLED and clears ThreeShotLED.
        if (ShotsRemaining == 0)
        {
            NoShotLED.SetActive(true);
            OneShotLED.SetActive(false);
        }
        else if (ShotsRemaining == 1)
        {
            OneShotLED.SetActive(true);
            TwoShotLED.SetActive(false);
        }
        else if (ShotsRemaining == 2)
        {
            TwoShotLED.SetActive(true);
            ThreeShotLED.SetActive(false);
        }
    }

    public void FullyOpen()
    {
        IsFullyOpen = true;
    }

    public void FullyClosed()
    {
        IsReadyToFire = true;
        IsFullyClosed = true;
        // Closing is what refills the pistol to three shots and resets all LEDs to the three-shot
        // display.
        ShotsRemaining = MaxShots;

        NoShotLED.SetActive(false);
        OneShotLED.SetActive(false);
        TwoShotLED.SetActive(false);
        ThreeShotLED.SetActive(true);
        PlayActionSound(CloseSound);
        Smoke.Stop();
    }

    public void ReadyToFire()
    {
        IsReadyToFire = true;
        // Once the last shot is used, the pistol opens itself through the same steps as the manual
        // open in Update.
        if (ShotsRemaining < 1)
        {
            IsFullyOpen = false;
            IsFullyClosed = false;
            AnimatorComponent.SetBool("IsOpen", true);
            Smoke.Play();
            PlayActionSound(OpenSound);
        }
    }

    protected override bool CanFire
    {
        get { return (IsFullyClosed && ShotsRemaining > 0); }
    }
}
