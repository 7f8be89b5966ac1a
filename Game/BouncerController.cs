/*
 * Runs a five-shell break-action weapon with a round count (BulletsLoaded) and a MagSpent flag,
 * driving Open, Close and Fire triggers, one HUD indicator per shell and the spent-magazine mesh.
 * Firing the last shell opens the action and marks the magazine spent; it must then be unloaded
 * and a new one loaded. Load only clears MagSpent, so the breech stays empty until a weapon-action
 * press, or AutoreloadTimer under the ExtraArms mutator, closes it and refills all five. Loaded
 * and spent states run through the same paths in both modes.
 */
using UnityEngine;

public class BouncerController : GunController
{
    // Audio clips
    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public Mesh SpentMagMesh;
    // Misc members that should NOT be serialized
    private bool MagSpent = false;
    /// <summary>
    /// Starts full, matching Start, which shows every shell indicator as loaded.
    /// </summary>
    private int BulletsLoaded = FullClipCount;
    public HUDNumber[] ShellIndicators;
    public GameObject SpentShell;
    public Transform SpentShellEjectionLocation;
    private const int FullClipCount = 5;

    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && CurrentMagazine == null;
    }

    protected override bool PlayPressButtonAnim()
    {
        // The prompt shows for an empty breech holding a magazine, or for a magazine just loaded
        // but not yet closed (not spent, zero shells).
        return PressButtonAnimIsValid() && ((BulletsLoaded == 0 && CurrentMagazine != null) || (!MagSpent && BulletsLoaded == 0));
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return BulletsLoaded;
    }

    public override int GetMagazineCapacity()
    {
        return FullClipCount;
    }

    private void Start()
    {
        foreach(HUDNumber i in ShellIndicators)
        {
            i.SetToValue(1);
        }
    }

    private void Update()
    {
        base.Update();

        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // Under ExtraArms a press still ejects a partially fired magazine; the spent, missing
            // and freshly loaded cases below run on timers or auto reload.
            if (JustWeaponActionPressed && !MagSpent && BulletsLoaded > 0 && CurrentMagazine != null)
            {
                AttemptToUnloadMagazine();
            }
            if (MagSpent && CurrentMagazine != null)
            {
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0)
                {
                    AttemptToUnloadMagazine();
                }
            }
            if(MagSpent && CurrentMagazine == null && !IsAnimObjectActive())
            {
                StartAutoReload();
            }
            // A magazine loaded after Load (not spent, zero shells) is closed and refilled to five
            // once the timer runs below zero.
            if(!MagSpent && BulletsLoaded == 0 && CurrentMagazine != null)
            {
                AutoreloadTimer -= Time.deltaTime;
                if(AutoreloadTimer < 0)
                {
                    BulletsLoaded = FullClipCount;
                    AnimatorComponent.SetTrigger("Close");
                    foreach (HUDNumber i in ShellIndicators)
                    {
                        i.SetToValue(1);
                    }
                    PlayActionSound(CloseSound);
                }
            }
        }
        else
        {
            if(JustWeaponActionPressed)
            {
                // The press closes a freshly loaded breech; in every other case it attempts to
                // unload.
                if(!MagSpent && BulletsLoaded == 0 && CurrentMagazine != null)
                {
                    BulletsLoaded = FullClipCount;
                    AnimatorComponent.SetTrigger("Close");
                    foreach (HUDNumber i in ShellIndicators)
                    {
                        i.SetToValue(1);
                    }
                    PlayActionSound(CloseSound);
                }
                else
                {
                    AttemptToUnloadMagazine();
                }
            }
        }
        
    }

    protected override void UnloadMagazine()
    {
        base.UnloadMagazine();

        // Open fires only when the action isn't already open, because firing the last shell
        // triggers Open itself; MagSpent then stays true until Load.
        BulletsLoaded = 0;
        if(!MagSpent)
        {
            AnimatorComponent.SetTrigger("Open");
        }
        foreach (HUDNumber i in ShellIndicators)
        {
            i.SetToValue(0);
        }
        PlayActionSound(OpenSound);
        MagSpent = true;
    }

    public override void Load(GameObject loadedAmmo)
    {
        base.Load(loadedAmmo);
        // Shells stay at zero here; they are only refilled when the breech is closed in Update.
        MagSpent = false;
    }

    protected override bool AttemptToFire()
    {
        if(!base.AttemptToFire())
        {
            return false;
        }
        GameObject eject = GameObject.Instantiate<GameObject>(SpentShell);
        eject.transform.position = SpentShellEjectionLocation.position;
        eject.transform.rotation = SpentShellEjectionLocation.rotation;
        Rigidbody rigidbody = eject.AddComponent<Rigidbody>();
        // The shell leaves to the right of the muzzle at 4 units/s plus 1 upward, jittered by up
        // to 0.2 per axis and spun up to 300 per axis.
        rigidbody.velocity = BulletSpawnPoint.right * 4.0f + BulletSpawnPoint.up;
        rigidbody.velocity += new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f));
        rigidbody.angularVelocity += new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 300));
        
        --BulletsLoaded;
        // After the decrement the count indexes the shell just fired: going from 5 to 4 clears
        // ShellIndicators[4], so the array needs FullClipCount entries.
        ShellIndicators[BulletsLoaded].SetToValue(0);
        // The last shell opens the action and marks the magazine spent, so the next action press
        // goes to unloading.
        if(BulletsLoaded == 0)
        {
            AnimatorComponent.SetTrigger("Open");
            MagSpent = true;
            PlayActionSound(OpenSound);
        }
        else
        { 
            AnimatorComponent.SetTrigger("Fire");
        }

        if (BulletsLoaded == 0)
        {
            CurrentMagazine.GetComponent<MeshFilter>().mesh = SpentMagMesh;
        }

        return true;
    }

    public override bool IsReadyToRecieveAmmo
    {
        get
        {
            return CurrentMagazine == null;
        }
    }

    protected override bool CanReleaseMagazine
    {
        // Any magazine with at least one shell used can be released; a full one cannot.
        get { return CurrentMagazine != null && BulletsLoaded < FullClipCount; }
    }

    protected override bool CanFire
    {
        get { return BulletsLoaded > 0; }
    }

    public override bool IsEmpty
    {
        get { return BulletsLoaded == 0;  }
    }
}
