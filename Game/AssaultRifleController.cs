/*
 * Runs a magazine-fed rifle whose state is a round count (ShotsLoaded, up to 30) plus an open-bolt
 * flag, and keeps the animator's HasAmmoRemaining flag, the HUD counters and the magazine mesh in
 * step with them. Load gives a full magazine but leaves the bolt open, so a weapon-action press
 * (or, under the ExtraArms mutator, AutoreloadTimer) must close the bolt before CanFire allows a
 * shot. Each successful AttemptToFire spends one round, adds heat to Randomness and marks the
 * magazine spent at zero. UnloadMagazine zeroes the count and reopens the bolt for the next
 * magazine.
 */
using UnityEngine;

public class AssaultRifleController : GunController
{
    // Audio clips
    public AudioClip SlideSound;
    // Positioning and transform refs
    public Transform CaseExitPoint;
    public GameObject SpentCase;
    public Mesh SpentMagMesh;
    // Misc members that shouldn't be serialized
    private PitchRandomizer PitchRandomizerComponent;
    /// <summary>
    /// Rounds in the inserted magazine, 0 to MaxAmmo: Start and Load set it to 30, UnloadMagazine
    /// sets 0, and each successful AttemptToFire subtracts one.
    /// </summary>
    private int ShotsLoaded;
    /// <summary>
    /// While true, CanFire is false even with rounds loaded, and the animator is told there is no
    /// ammo; Load and UnloadMagazine set it, and only the weapon action or the ExtraArms timer
    /// clears it.
    /// </summary>
    private bool BoltOpen = false;
    public HUDNumber[] AmmoCounters;
    // Constants
    private const int MaxAmmo = 30;

    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && IsEmpty && CurrentMagazine == null;
    }

    protected override bool PlayPressButtonAnim()
    {
        // Two prompts share this check: a spent magazine still inserted (press to eject it), or a
        // loaded magazine whose bolt is still open (press to close it).
        return PressButtonAnimIsValid() && ((IsEmpty && CurrentMagazine != null) ||(!IsEmpty && BoltOpen));
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return ShotsLoaded;
    }

    public override int GetMagazineCapacity()
    {
        return MaxAmmo;
    }

    protected override void OnEnable()
    {
        if(AnimatorComponent != null)
        {
            // The animator is re-synced on enable because the state may have changed while
            // disabled; an open bolt counts as no ammo here even with 30 rounds loaded.
            if (ShotsLoaded == 0 || BoltOpen)
            {
                AnimatorComponent.SetBool("HasAmmoRemaining", false);
            }
            else
            {
                AnimatorComponent.SetBool("HasAmmoRemaining", true);
            }
        }
        base.OnEnable();
    }

    private void Start()
    {
        ShotsLoaded = MaxAmmo;
        // The randomizer is looked up on the audio source's object; AttemptToFire calls it on
        // every shot, so it must exist there.
        PitchRandomizerComponent = GunAudioSource.gameObject.GetComponent<PitchRandomizer>();
        // this is because we currently start with the magazine already loaded
        AnimatorComponent.SetBool("HasAmmoRemaining", true);
        UpdateAmmoDisplay();
    }

    protected override void UnloadMagazine()
    {
        base.UnloadMagazine();
        AnimatorComponent.SetBool("HasAmmoRemaining", false);
        // a new full magazine should be loaded with the bolt open, simulate this even though we take out the magazine before loading
        BoltOpen = true;
        ShotsLoaded = 0;
        UpdateAmmoDisplay();
    }

    // AssaultRifleController specifically implements heat-up to every gun for now
    public float HeatPerShot = 0.002f;
    public float CoolDownSpeed = 0.03f;
    public float MaxHeat = .012f;
    void Update()
    {
        base.Update();
        if (!IsTriggerDown)
        {
            // Cooling only happens with the trigger released, clamped so the spread never goes
            // negative.
            Randomness -= CoolDownSpeed * Time.deltaTime;
            if (Randomness < 0)
            {
                Randomness = 0;
            }
        }
        // Under ExtraArms the reload steps run on AutoreloadTimer instead of waiting for button
        // presses.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // A spent magazine can always be released (0 is below MaxAmmo); it is ejected once the
            // timer runs below zero, and the early return skips the rest of the frame after the
            // state change.
            if ((ShotsLoaded == 0) && CanReleaseMagazine)
            {
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0)
                {
                    UnloadMagazine();
                    return;
                }
            }
            else
            {
                if (JustWeaponActionPressed && CanReleaseMagazine)
                {
                    UnloadMagazine();
                    return;
                }
                // only start automatically releasing the bolt if simple animations aren't playing
                if (CurrentMagazine == null && BoltOpen && !IsAnimObjectActive())
                {
                    StartAutoReload();
                }
                else if (CurrentMagazine != null && BoltOpen)
                {
                    AutoreloadTimer -= Time.deltaTime;
                    if (AutoreloadTimer < 0)
                    {
                        BoltOpen = false;
                        AnimatorComponent.SetBool("HasAmmoRemaining", true);
                        if (ActionSoundSource != null && SlideSound != null)
                        {
                            ActionSoundSource.PlayOneShot(SlideSound);
                        }
                    }
                }
            }
        }
        else
        {
            // One press does one thing: eject if releasable, otherwise close an open bolt. After
            // Load (30 rounds, bolt open) the first press closes the bolt; after one shot (29
            // rounds) the next press ejects.
            if (JustWeaponActionPressed)
            {
                if (CanReleaseMagazine)
                {
                    UnloadMagazine();
                    return;
                }
                else if(CurrentMagazine != null && BoltOpen)
                {
                    BoltOpen = false;
                    AnimatorComponent.SetBool("HasAmmoRemaining", true);
                    if (ActionSoundSource != null && SlideSound != null)
                    {
                        ActionSoundSource.PlayOneShot(SlideSound);
                    }
                }
            }
            
        }
    }

    protected override bool AttemptToFire()
    {
        if(!base.AttemptToFire())
        {
            return false;
        }

        AnimatorComponent.SetTrigger("ShotFired");
        PitchRandomizerComponent.RandomizePitch();
        // Heat is only added for shots that base.AttemptToFire accepted.
        Randomness += HeatPerShot;
        if (Randomness > MaxHeat)
        {
            Randomness = MaxHeat;
        }

        --ShotsLoaded;
        // Reaching zero tells the animator the gun is empty before the display refresh.
        if (ShotsLoaded == 0)
        {
            AnimatorComponent.SetBool("HasAmmoRemaining", false);
        }

        UpdateAmmoDisplay();

        if (ShotsLoaded == 0)
        {
            // The mesh swap dereferences CurrentMagazine, so a magazine must be inserted whenever
            // the last round is fired.
            CurrentMagazine.GetComponent<MeshFilter>().mesh = SpentMagMesh;
        }

        return true;
    }

    public override void Load(GameObject loadedAmmo)
    {
        base.Load(loadedAmmo);
        // a new full magazine should be loaded with the bolt open, simulate this even though we take out the magazine before loading
        BoltOpen = true;
        // A full count but with the bolt open, so the new magazine cannot fire until the bolt is
        // closed in Update.
        ShotsLoaded = MaxAmmo;

        UpdateAmmoDisplay();
    }

    private void UpdateAmmoDisplay()
    {
        // Every counter gets the same round count and is switched on; AmmoCounters must be
        // assigned, as it is iterated without a null check.
        foreach(HUDNumber i in AmmoCounters)
        {
            i.SetToValue(ShotsLoaded);
            i.gameObject.SetActive(true);
        }
    }

    protected override void Fire()
    {
        base.Fire();

        // After the base shot, a spent case spawns at CaseExitPoint and is flung with velocity x
        // in 1.5–3, y in 0.5–1.5, z 0, and spin between -5 and 5 on each axis.
        GameObject eject = GameObject.Instantiate<GameObject>(SpentCase);
        eject.transform.position = CaseExitPoint.position;
        eject.transform.rotation = CaseExitPoint.rotation;
        PingOff(eject, new Vector3(1.5f + (UnityEngine.Random.value*1.5f), .5f + (UnityEngine.Random.value*1.0f), 0),
        new Vector3(UnityEngine.Random.value * 10.0f - 5.0f, UnityEngine.Random.value * 10.0f - 5.0f, UnityEngine.Random.value * 10.0f - 5.0f), false);
    }

    // overrides
    protected override bool CanReleaseMagazine
    {
        // Any magazine with at least one round spent can be released; a full one (30) cannot,
        // which is why the first press after Load closes the bolt instead.
        get { return CurrentMagazine != null && ShotsLoaded < MaxAmmo; }
    }
    protected override bool CanFire
    {
        get { return CurrentMagazine != null && ShotsLoaded > 0 && !BoltOpen; }
    }

    public override bool IsReadyToRecieveAmmo
    {
        get
        {
            // Only an empty magazine well accepts ammo, so the old magazine must be ejected first.
            return CurrentMagazine == null;
        }
    }

    public override bool IsEmpty
    {
        get { return ShotsLoaded == 0;  }
    }
}
