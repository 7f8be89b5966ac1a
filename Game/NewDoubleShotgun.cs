/*
 * Models a break-action shotgun with two barrels, each tracked as Loaded, Spent or Empty. A shot
 * takes the left barrel first, then the right: it aims BulletSpawnPoint at that barrel, fires, and
 * swaps the live shell for a spent prefab. SpitShells throws out spent shells and marks those
 * barrels Empty so Load can accept new ones. The breech position lives in IsFullyOpen,
 * IsFullyClosed and IsClosing, set by StartOpening, StartClosing, Open and Close. Update asks the
 * animator to move through the OpenClose trigger, automatically under ExtraArms or from the action
 * button or a flick otherwise.
 */
using UnityEngine;

public class NewDoubleShotgun : GunController
{
    public Transform LeftBulletSpawnPoint;
    public Transform RightBulletSpawnPoint;
    public Transform LeftShellLoadLocation;
    public Transform RightShellLoadLocation;

    public Transform LeftShellAutoLoadLocation;
    public Transform RightShellAutoLoadLocation;

    public GameObject LeftShell;
    public GameObject RightShell;

    public GameObject LeftShellIndicatorLoaded;
    public GameObject RightShellIndicatorLoaded;
    public GameObject LeftShellIndicatorSpent;
    public GameObject RightShellIndicatorSpent;

    public ParticleSystem[] FireParticleEffects2;

    public AudioClip OpenSound;
    public AudioClip CloseSound;
    private bool IsFullyOpen;
    private bool IsFullyClosed = true;
    private bool IsClosing;

    /// <summary>
    /// Time since the breech last came to rest; used to debounce the action button.
    /// </summary>
    private float TimeFullyOpenOrClosed;

    public GameObject ShellPrefabSpent;

    private TrackedObjectPhysicsCalculator PhysicsCalculator;

    /// <summary>
    /// Both barrels start Loaded, matching Start, which shows both loaded indicators.
    /// </summary>
    private BarrelState _LeftBarrelState = BarrelState.Loaded;
    private BarrelState _RightBarrelState = BarrelState.Loaded;

    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && IsFullyOpen && (LeftBarrelState == BarrelState.Empty || RightBarrelState == BarrelState.Empty);
    }

    protected override bool PlayPressButtonAnim()
    {
        // Hints the button when closed with both barrels spent, to open, or open with both loaded,
        // to close.
        return PressButtonAnimIsValid() && (IsFullyClosed && LeftBarrelState == BarrelState.Spent && RightBarrelState == BarrelState.Spent ||
            IsFullyOpen && LeftBarrelState == BarrelState.Loaded && RightBarrelState == BarrelState.Loaded);
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return 0 + (LeftBarrelState == BarrelState.Loaded ? 1 : 0) + (RightBarrelState == BarrelState.Loaded ? 1 : 0);
    }

    public BarrelState LeftBarrelState
    {
        get
        {
            return _LeftBarrelState;
        }
    }

    public BarrelState RightBarrelState
    {
        get
        {
            return _RightBarrelState;
        }
    }

    protected virtual void OnEnable()
    {
        base.OnEnable();
        AnimatorComponent.enabled = true;
        // A gun re-enabled mid-motion snaps to the end of the move it was making.
        if (!IsFullyOpen && !IsFullyClosed)
        {
            if (IsClosing)
            {
                AnimatorComponent.SetTrigger("InstantClose");
            }
            else
            {
                AnimatorComponent.SetTrigger("InstantOpen");
            }
        }
    }

    protected virtual void OnDisable()
    {
        base.OnDisable();
        AnimatorComponent.enabled = false;
    }

    protected override void StartAutoReload()
    {
        // At least two red rounds are needed, one shell per barrel; with fewer, no automatic
        // reload starts.
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.NumRedAmmo < 2)
        {
            return;
        }
        SpawnMagOnExtraHand(LeftShellAutoLoadLocation);
        SpawnMagOnExtraHand(RightShellAutoLoadLocation);
        EnableAnimObject();
        AutoreloadTimer = 0.5f;
    }

    private void StartOpening()
    {
        IsFullyOpen = false;
        IsFullyClosed = false;
        IsClosing = false;
        PlayActionSound(OpenSound);
    }

    private void StartClosing()
    {
        IsFullyOpen = false;
        IsFullyClosed = false;
        IsClosing = true;
        PlayActionSound(CloseSound);
    }
    private void Open()
    {
        IsFullyOpen = true;
        IsFullyClosed = false;
        IsClosing = false;
    }

    private void SpitShells()
    {
        if (LeftBarrelState == BarrelState.Spent)
        {
            // CurrentMagazine is borrowed as a slot so UnloadMagazine throws this shell; left
            // shells are thrown with -0.5 y, right shells with +0.5.
            CurrentMagazine = LeftShell;
            UnloadMagazine(new Vector3(0f, -0.5f, -3f) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)),
                new Vector3(Random.Range(-300, 300), Random.Range(-300, 300), Random.Range(-300, 300)));
            _LeftBarrelState = BarrelState.Empty;
            LeftShell = null;
            // Only spent shells are thrown; loaded ones stay in their barrels.
            AnimatorComponent.SetTrigger("EjectLeft");
        }
        if (RightBarrelState == BarrelState.Spent)
        {
            CurrentMagazine = RightShell;
            UnloadMagazine(new Vector3(0f, 0.5f, -3f) + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f)),
                new Vector3(Random.Range(-300, 300), Random.Range(-300, 300), Random.Range(-300, 300)));
            _RightBarrelState = BarrelState.Empty;
            RightShell = null;
            AnimatorComponent.SetTrigger("EjectRight");
        }
    }

    private void Close()
    {
        IsFullyOpen = false;
        IsFullyClosed = true;
        IsClosing = false;
    }

    private void SetLeftIndicator(bool state)
    {
        // true shows the loaded marker, false shows the spent one.
        LeftShellIndicatorLoaded.SetActive(state);
        LeftShellIndicatorSpent.SetActive(!state);
    }

    private void SetRightIndicator(bool state)
    {
        RightShellIndicatorLoaded.SetActive(state);
        RightShellIndicatorSpent.SetActive(!state);
    }

    private void Start()
    {
        SetLeftIndicator(true);
        SetRightIndicator(true);
        PhysicsCalculator = GetComponent<TrackedObjectPhysicsCalculator>();
    }

    private void Update()
    {
        base.Update();
        AnimatorComponent.SetBool("TriggerDown", IsTriggerDown);
        if (IsFullyOpen || IsFullyClosed)
        {
            // Accumulates only while at rest; any movement resets it to zero.
            TimeFullyOpenOrClosed += Time.deltaTime;
        }
        else
        {
            TimeFullyOpenOrClosed = 0f;
        }


        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // we got some autoloads to do
            if (IsFullyClosed && _RightBarrelState == BarrelState.Spent && _LeftBarrelState == BarrelState.Spent)
            {
                // Both barrels spent on a closed gun, so it opens by itself.
                IsFullyOpen = false;
                AnimatorComponent.SetTrigger("OpenClose");
            }
            else if (IsFullyOpen && _RightBarrelState == BarrelState.Empty && GetAutoloadMags().Length == 0)
            {
                // Reload only begins when no autoload shells exist yet, so repeated frames do not
                // spawn duplicates.
                StartAutoReload();
            }
            else if (IsFullyOpen && _RightBarrelState == BarrelState.Loaded && _LeftBarrelState == BarrelState.Loaded)
            {
                // Once both barrels are loaded, the shared timer delays the automatic close.
                AutoreloadTimer -= Time.deltaTime;
                if (AutoreloadTimer < 0f)
                {
                    IsFullyOpen = false;
                    AnimatorComponent.SetTrigger("OpenClose");
                }
            }
        }
        else
        {
            float normalizedTraverseSpeed = Vector3.Dot(transform.right, PhysicsCalculator.GetSmoothedAngularVelocity());
            // A gun with a live shell closes at a gentler flick (12) than one with none (20).
            float threshold = _LeftBarrelState == BarrelState.Loaded || _RightBarrelState == BarrelState.Loaded ? 12 : 20;

            if (IsFullyOpen || IsFullyClosed)
            {
                if (JustWeaponActionPressed)
                {
                    // A press arriving too soon after the breech settled is ignored.
                    if (TimeFullyOpenOrClosed > Singleton<GlobalGameInfo>.Instance.GameSettings.WeaponActionDebounceTime)
                    {
                        IsFullyOpen = false;
                        AnimatorComponent.SetTrigger("OpenClose");
                    }
                }
                else if (IsFullyOpen && Mathf.Abs(normalizedTraverseSpeed) > threshold)
                {
                    // A hard enough flick closes an open gun.
                    IsFullyOpen = false;
                    AnimatorComponent.SetTrigger("OpenClose");
                }
            }
        }
    }

    protected override void ActivateFireEffects()
    {
        // Runs inside Fire before the barrel state changes, so a left shot still sees Loaded and
        // uses the base effects while the right barrel uses FireParticleEffects2.
        if (LeftBarrelState == BarrelState.Loaded)
        {
            base.ActivateFireEffects();
        }
        else
        {
            foreach (ParticleSystem effect in FireParticleEffects2)
            {
                effect.Play();
            }
        }
    }

    protected override void FireSilent()
    {
        base.FireSilent();
        AnimatorComponent.SetTrigger("Fire");
    }

    protected override bool AttemptToFire()
    {
        if (CanFire && LeftBarrelState == BarrelState.Loaded)
        {
            // The muzzle is switched before Fire so the shot leaves the chosen barrel.
            BulletSpawnPoint = LeftBulletSpawnPoint;
            Fire();
            SetLeftIndicator(false);
            ReplaceShellWithEmpty(true);
            _LeftBarrelState = BarrelState.Spent;
        }
        else if (CanFire && RightBarrelState == BarrelState.Loaded)
        {
            BulletSpawnPoint = RightBulletSpawnPoint;
            Fire();
            SetRightIndicator(false);
            ReplaceShellWithEmpty(false);
            _RightBarrelState = BarrelState.Spent;
        }
        else
        {
            PlayEmptySound();
        }
        // Returns true even when only the empty sound played.
        return true;
    }

    private void ReplaceShellWithEmpty(bool isLeft)
    {
        // The spent shell is parented at the barrel's load point with zeroed local position and
        // rotation, replacing the live one.
        GameObject emptyShell = Instantiate(ShellPrefabSpent);
        if (isLeft)
        {
            Destroy(LeftShell);
            LeftShell = emptyShell;
            emptyShell.transform.parent = LeftShellLoadLocation;
        }
        else
        {
            Destroy(RightShell);
            RightShell = emptyShell;
            emptyShell.transform.parent = RightShellLoadLocation;
        }
        emptyShell.transform.localPosition = Vector3.zero;
        emptyShell.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public void Load(GameObject loadedAmmo, bool isLeft)
    {
        if (isLeft)
        {
            // The barrel's load point becomes MagazineSnapLocation and the barrel is marked
            // Loaded.
            MagazineSnapLocation = LeftShellLoadLocation;
            LeftShell = loadedAmmo;
            _LeftBarrelState = BarrelState.Loaded;
            SetLeftIndicator(true);
            AnimatorComponent.SetTrigger("LoadLeftShell");
        }
        else
        {
            MagazineSnapLocation = RightShellLoadLocation;
            RightShell = loadedAmmo;
            _RightBarrelState = BarrelState.Loaded;
            SetRightIndicator(true);
            AnimatorComponent.SetTrigger("LoadRightShell");
        }
        if (IsFullyOpen)
        {
            // An open gun also gets the general Load trigger on top of the per-barrel one.
            AnimatorComponent.SetTrigger("Load");
        }
        base.Load(loadedAmmo);
    }

    public bool IsReadyToRecieveAmmoLeft
    {
        get { return IsFullyOpen && LeftBarrelState == BarrelState.Empty; }
    }

    public bool IsReadyToRecieveAmmoRight
    {
        get { return IsFullyOpen && RightBarrelState == BarrelState.Empty; }
    }

    protected override bool CanFire
    {
        // Only requires a closed breech; AttemptToFire checks which barrel holds a live shell.
        get { return IsFullyClosed; }
    }

    public override bool IsEmpty
    {
        // Spent and Empty both count as having nothing left to fire.
        get { return LeftBarrelState != BarrelState.Loaded && RightBarrelState != BarrelState.Loaded; }
    }
}
