using UnityEngine;

/// <summary>
/// Break-open double barrel: each barrel moves Loaded -&gt; Spent on firing, Spent -&gt; Empty when
/// opened (the shell is ejected), and Empty -&gt; Loaded when a shell is inserted while fully open.
/// </summary>
public class ShotgunController : GunController
{
    // Public
    public ParticleSystem[] RightFireParticleEffects;
    public Transform LeftBulletSpawnPoint;
    public Transform RightBulletSpawnPoint;

    public Transform LeftShellLoadLocation;
    public Transform RightShellLoadLocation;
    public GameObject LeftShell;
    public GameObject RightShell;

    public HUDNumber LeftShellIndicator;
    public HUDNumber RightShellIndicator;

    // The prefab for a shell that has been spent
    public GameObject ShellPrefabSpent;

    // Sound that should be played when opening the shotgun
    public AudioClip OpenSound;

    // Sound that should be played when closing the shotgun
    public AudioClip CloseSound;

    // Private
    bool IsFullyOpen = false;
    /// <summary>
    /// Both flags are false while the open/close animation is playing, so firing and loading are
    /// blocked mid-motion.
    /// </summary>
    bool IsFullyClosed = true;

    public override int GetCurrentlyLoadedAmmoCount()
    {
        // Counts only Loaded barrels, so the result is always 0, 1 or 2; Spent and Empty both
        // count as zero.
        return 0 + 
            (_LeftBarrelState == BarrelState.Loaded ? 1 : 0) +
            (_RightBarrelState == BarrelState.Loaded ? 1 : 0);
    }

    // Used to detect the flick that opens or closes the barrels
    TrackedObjectPhysicsCalculator PhysicsCalculator;

    BarrelState _LeftBarrelState = BarrelState.Loaded;
    BarrelState _RightBarrelState = BarrelState.Loaded;

    public BarrelState LeftBarrelState
    {
        get { return _LeftBarrelState; }
    }
    public BarrelState RightBarrelState
    {
        get { return _RightBarrelState; }
    }

    void StartOpening()
    {
        IsFullyOpen = false;
        IsFullyClosed = false;
        // Play opening sound
        PlayActionSound(OpenSound);
    }

    void StartClosing()
    {
        IsFullyOpen = false;
        IsFullyClosed = false;
        // Play closing sound
        PlayActionSound(CloseSound);
    }

    // Called via the animation event
    void Open()
    {
        IsFullyOpen = true;
        IsFullyClosed = false;
        // Only Spent shells are ejected; Empty barrels have nothing to throw, and Loaded shells
        // stay in place so an unfired barrel survives a reopen.
        if (LeftBarrelState == BarrelState.Spent)
        {
            // UnloadMagazine acts on CurrentMagazine, so it must be pointed at this shell before
            // the call.
            CurrentMagazine = LeftShell;
            // Push this up and back with a little random fling for an interesting animation
            UnloadMagazine(
                new Vector3(0, -0.5f, -3) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)),
                new Vector3((float)Random.Range(-300, 300), (float)Random.Range(-300, 300), (float)Random.Range(-300, 300))
                );
            _LeftBarrelState = BarrelState.Empty;
            // Clears the reference so that a later ReplaceShellWithEmpty or Load does not touch
            // the ejected object.
            LeftShell = null;
        }

        if (RightBarrelState == BarrelState.Spent)
        {
            // Same as the left barrel; the positive y in the fling below sends this shell the
            // opposite way from the left one.
            CurrentMagazine = RightShell;
            // Push this up and back with a little random fling for an interesting animation
            UnloadMagazine(
                new Vector3(0, 0.5f, -3) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)),
                new Vector3((float)Random.Range(-300, 300), (float)Random.Range(-300, 300), (float)Random.Range(-300, 300))
                );
            _RightBarrelState = BarrelState.Empty;
            RightShell = null;
        }
    }

    // Called via the animation event
    void Closed()
    {
        IsFullyOpen = false;
        IsFullyClosed = true;
    }

    void Start()
    {
        // Both indicators start at 1 to match the initial Loaded state of both barrels.
        LeftShellIndicator.SetToValue(1);
        RightShellIndicator.SetToValue(1);

        PhysicsCalculator = GetComponent<TrackedObjectPhysicsCalculator>();
    }

    void Update()
    {
        base.Update();

        // Otherwise open/close if moved quickly, but not quickly enough for an angular thrust
        float AngularVelocity = Vector3.Dot(transform.right, PhysicsCalculator.GetSmoothedAngularVelocity());
        // Different minimums because there is a feeling of more force when the opening sound effect is two shots

        const float CloseThreshold = 12;
        const float OpenThreshold = 20;
        // The threshold is 12 while either barrel is still loaded and 20 when neither is, so an
        // empty gun needs a harder flick.
        float Threshold = (LeftBarrelState == BarrelState.Loaded || RightBarrelState == BarrelState.Loaded ? CloseThreshold : OpenThreshold);

        // No condition for controllable here since we need to be able to fire
        if (JustWeaponActionPressed)
        {
            // The button toggles whether or not the barrels are fully open, so it can also
            // interrupt an opening or closing.
            AnimatorComponent.SetTrigger("OpenClose");
        }
        else if (IsFullyOpen && Mathf.Abs(AngularVelocity) > Threshold)
        {
            AnimatorComponent.SetTrigger("OpenClose");
        }
    }

    protected override bool AttemptToFire()
    {
        // The left barrel always fires first; the right fires only once the left is no longer
        // Loaded.
        if (CanFire && LeftBarrelState == BarrelState.Loaded)
        {
            BulletSpawnPoint = LeftBulletSpawnPoint;
            Fire();
            LeftShellIndicator.SetToValue(0);
            // Runs before the state change, while the barrel is still Loaded, and swaps the live
            // shell model for a spent one in the same slot.
            ReplaceShellWithEmpty(true);
            _LeftBarrelState = BarrelState.Spent;
        }
        else if (CanFire && RightBarrelState == BarrelState.Loaded)
        {
            BulletSpawnPoint = RightBulletSpawnPoint;
            Fire();
            RightShellIndicator.SetToValue(0);
            ReplaceShellWithEmpty(false);
            _RightBarrelState = BarrelState.Spent;
        }
        else
        {
            PlayEmptySound();
        }


        // Returns true even for a dry fire, after the empty sound has played.
        return true;
    }

    void ReplaceShellWithEmpty(bool isLeft)
    {
        GameObject ShellCopySpent = Instantiate(ShellPrefabSpent);

        if (isLeft)
        {
            // The live shell is destroyed rather than ejected; only the spent copy gets flung out
            // on opening.
            Destroy(LeftShell);
            LeftShell = ShellCopySpent;
            ShellCopySpent.transform.parent = LeftShellLoadLocation;
        }
        else
        {
            Destroy(RightShell);
            RightShell = ShellCopySpent;
            ShellCopySpent.transform.parent = RightShellLoadLocation;
        }

        ShellCopySpent.transform.localPosition = Vector3.zero;
        ShellCopySpent.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public void Load(GameObject loadedAmmo, bool isLeft)
    {
        if (isLeft)
        {
            // Sets the snap target to the chosen barrel before base.Load, which uses
            // MagazineSnapLocation.
            MagazineSnapLocation = LeftShellLoadLocation;
            LeftShell = loadedAmmo;
            _LeftBarrelState = BarrelState.Loaded;
            LeftShellIndicator.SetToValue(1);
        }
        else
        {
            MagazineSnapLocation = RightShellLoadLocation;
            RightShell = loadedAmmo;
            _RightBarrelState = BarrelState.Loaded;
            RightShellIndicator.SetToValue(1);
        }

        base.Load(loadedAmmo);
    }

    // Returns whether the gun is prepared to receive ammo in the left barrel
    public bool IsReadyToRecieveAmmoLeft
    {
        get { return IsFullyOpen && LeftBarrelState == BarrelState.Empty; }
    }
    // Returns whether the gun is prepared to receive ammo in the right barrel
    public bool IsReadyToRecieveAmmoRight
    {
        get { return IsFullyOpen && RightBarrelState == BarrelState.Empty; }
    }

    // Can fire whenever the barrels are fully closed
    protected override bool CanFire
    {
        // Firing is allowed only once the close animation event has run, never while moving or
        // open.
        get { return IsFullyClosed; }
    }
}
