/*
 * Runs a pistol whose clip holds a row of battery objects. Every second successful shot pings the
 * next battery off the gun, and the gun can fire until every battery in Batteries has been
 * ejected. The action button either dumps the remaining batteries of a partly used clip or strips
 * the clip's clamps and plates. Stripping re-shows the batteries, resets both counters and clears
 * CurrentMagazine so a new clip can go in. Under the ExtraArms mutator an empty gun without a clip
 * starts an automatic reload, and a clip that can no longer fire is stripped once AutoreloadTimer
 * runs out.
 */
using UnityEngine;

public class MachinePistol : GunController
{
    public GameObject[] Batteries;
    public GameObject FrontClamp;
    public GameObject BackClamp;
    public GameObject LeftPlate;
    public GameObject RightPlate;

    public Grabbable SecondaryGrip;

    /// <summary>
    /// Shots since the last strip; the reported ammo is 28 minus this, so after 5 shots it reads
    /// 23.
    /// </summary>
    private int ShotsFired;
    /// <summary>
    /// Index of the next battery to eject; it equals Batteries.Length when the clip is spent.
    /// </summary>
    private int BatteriesEjected;
    
    private PitchRandomizer PitchRandomizerComponent;

    protected override bool PlayReloadTutorialAnim()
    {
        return TutorialAnimIsValid() && IsEmpty && CurrentMagazine == null;
    }

    protected override bool PlayPressButtonAnim()
    {
        return PressButtonAnimIsValid() && IsEmpty && CurrentMagazine != null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The second grip is only grabbable while the pistol is enabled.
        SecondaryGrip.Disabled = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SecondaryGrip.Disabled = true;
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return 28 - ShotsFired;
    }

    public override int GetMagazineCapacity()
    {
        return 28;
    }

    private void Start()
    {
        PitchRandomizerComponent = GunAudioSource.gameObject.GetComponent<PitchRandomizer>();
    }

    protected override bool AttemptToFire()
    {
        // The base class decides whether a shot happens; nothing below runs for a refused shot.
        if (!base.AttemptToFire())
        {
            return false;
        }

        PitchRandomizerComponent.RandomizePitch();

        ShotsFired++;
        // Shots 2, 4 and 6 eject batteries 0, 1 and 2.
        if (ShotsFired % 2 == 0)
        {
            Eject(BatteriesEjected);
            BatteriesEjected++;
        }
        return true;
    }

    void Update()
    {
        base.Update();
        // All batteries are gone and no clip or helper animation is present, so a fresh clip is
        // requested.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms &&
            BatteriesEjected == Batteries.Length && !IsAnimObjectActive() && CurrentMagazine == null)
        {
            // spawn a clip on the hand
            StartAutoReload();

        }
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms &&
            !CanFire && CurrentMagazine != null)
        {
            // A loaded clip that cannot fire waits for the shared timer, then falls apart on its
            // own.
            AutoreloadTimer -= Time.deltaTime;
            if (AutoreloadTimer < 0f)
            {
                PingOffClipParts();
            }
        }

        if (JustWeaponActionPressed)
        {
            // A partly fired clip gives up its remaining batteries, which leaves the gun empty and
            // ready for stripping.
            if (CanFire && BatteriesEjected != 0)
            {
                if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
                {
                    StartAutoReload();
                }
                EjectRemainingBatteries();
            }
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.ExtraArms && CurrentMagazine != null)
            {
                // A full or spent clip is stripped by hand outside ExtraArms.
                PingOffClipParts();
            }
            else
            {
                PlayActionSound(CantUnloadSound);
            }
        }
    }

    private void EjectRemainingBatteries()
    {
        // Starts at the next unejected battery, so batteries already thrown are not cloned again.
        for (int i = BatteriesEjected; i < Batteries.Length; i++)
        {
            Eject(i);
        }
        BatteriesEjected = Batteries.Length;
        PlayActionSound(CantUnloadSound);
    }

    private void PingOffClipParts()
    {
        // Clamps are thrown upward with a random sideways drift of -1 to 1; the plates fly left
        // and right.
        Eject(FrontClamp, new Vector3(2f * UnityEngine.Random.value - 1f, 2.5f, 0f), new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5)));
        Eject(BackClamp, new Vector3(2f * UnityEngine.Random.value - 1f, 2.5f, 0f), new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5)));
        Eject(LeftPlate, new Vector3(-2f * UnityEngine.Random.value, 1f, 0f), new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5)));
        Eject(RightPlate, new Vector3(2f * UnityEngine.Random.value, 1f, 0f), new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5)));

        for (int i = 0; i < Batteries.Length; i++)
        {
            // Batteries are shown again so the next clip appears full.
            Batteries[i].SetActive(true);
        }
        ShotsFired = 0;
        BatteriesEjected = 0;

        PlayActionSound(UnloadAmmoSound);
    }

    private void Eject(GameObject part, Vector3 linearPush, Vector3 angularPush)
    {
        // The part is activated before cloning so the copy is active, then hidden on the gun.
        part.SetActive(true);
        GameObject pingedOffPart = Instantiate(part);
        pingedOffPart.transform.position = part.transform.position;
        pingedOffPart.transform.rotation = part.transform.rotation;
        PingOff(pingedOffPart, linearPush, angularPush, false);
        part.SetActive(false);
        // The clip object is removed with its parts, leaving CurrentMagazine null, which
        // IsReadyToRecieveAmmo requires.
        DestroyImmediate(CurrentMagazine);
        CurrentMagazine = null;
    }

    private void Eject(int batteryIndex)
    {
        // Out-of-range indices are ignored, so calls past the last battery do nothing.
        if (batteryIndex < 0 || batteryIndex >= Batteries.Length)
        {
            return;
        }

        GameObject pingedOffBattery = Instantiate(Batteries[batteryIndex]);
        pingedOffBattery.transform.position = Batteries[batteryIndex].transform.position;
        pingedOffBattery.transform.rotation = Batteries[batteryIndex].transform.rotation;
        PingOff(pingedOffBattery, new Vector3(1f + UnityEngine.Random.value * 0.5f, 2.5f + UnityEngine.Random.value * 0.5f, 0f),
            new Vector3(UnityEngine.Random.value * 10f - 5f, UnityEngine.Random.value * 10f - 5f, UnityEngine.Random.value * 10f - 5f), false);
        Batteries[batteryIndex].SetActive(false);
    }

    private void PingOff(GameObject gameObjectToPing, float xVelocity, float yVelocity)
    {
        gameObjectToPing.transform.parent = null;
        Rigidbody rb = gameObjectToPing.AddComponent<Rigidbody>();
        gameObjectToPing.AddComponent<DisappearWithTime>();
        rb.mass = 0.1f;
        // The push is applied along the gun's own right and up axes, so it follows the gun's
        // orientation.
        rb.velocity = transform.right * xVelocity + transform.up * yVelocity;
    }

    public override bool IsReadyToRecieveAmmo
    {
        // A new clip is accepted only once every battery is gone and the old clip has been
        // removed.
        get { return CurrentMagazine == null && BatteriesEjected == Batteries.Length; }
    }

    protected override bool CanFire
    {
        get { return BatteriesEjected < Batteries.Length; }
    }

    public override bool IsEmpty
    {
        get { return BatteriesEjected == Batteries.Length; }
    }
}
