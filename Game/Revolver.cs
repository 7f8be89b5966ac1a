/*
 * Runs a six-shot revolver whose cylinder opens and closes through the animator bools Open and
 * Empty. The public StartOpen, StartClose, SetFullyOpen and SetFullyClosed methods report the
 * motion through IsFullyOpen and IsFullyClosed. Firing needs a shut cylinder and turns live
 * chamber models into spent ones in order. Opening fully throws out every live and spent round as
 * a physics object and allows one speed-loader Load, which refills six rounds and drops an empty
 * loader. Without a mutator the player opens with a press and closes with a press or a flick;
 * under ExtraArms opening, reloading and closing are automatic.
 */
using System;
using UnityEngine;
using Valve.VR;

public class Revolver : GunController
{
    protected override bool PlayReloadTutorialAnim()
    {
        return this.TutorialAnimIsValid() && this.IsFullyOpen && this.RemainingBullets == 0;
    }

    protected override bool PlayPressButtonAnim()
    {
        // Prompts a press when the cylinder is open and freshly filled, so it can be closed, or
        // when it is shut with no rounds, so it can be opened.
        return this.PressButtonAnimIsValid() && (this.IsFullyOpen && this.NumSpentBullets == 0 && this.RemainingBullets == 6 || this.IsFullyClosed && this.RemainingBullets == 0);
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return this.RemainingBullets;
    }

    public override int GetMagazineCapacity()
    {
        return 6;
    }

    private void Start()
    {
        this.PhysicsCalculator = base.GetComponent<TrackedObjectPhysicsCalculator>();
        this.AmmoCount.SetToValue(this.RemainingBullets);
    }

    protected override bool AttemptToFire()
    {
        if (this.IsFullyClosed)
        {
            this.AnimatorComponent.SetTrigger("Fire");
        }
        // The Fire trigger is set before the base attempt, so a shut cylinder animates even when
        // the base refuses to fire, for example with 0 rounds.
        return base.AttemptToFire();
    }

    protected override void Fire()
    {
        base.Fire();
        // Chambers are used in order: the first shot hides Bullets[0] and shows SpentBullets[0];
        // after two shots NumSpentBullets is 2 and 4 rounds remain.
        this.Bullets[this.NumSpentBullets].SetActive(false);
        this.SpentBullets[this.NumSpentBullets].SetActive(true);
        this.NumSpentBullets++;
        this.RemainingBullets--;
        this.AmmoCount.SetToValue(this.RemainingBullets);
    }

    protected override void OnDisable()
    {
        this.Reversible.UpdateScale(false);
        this.AmmoCounterReversible.UpdateScale(false);
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        if (this.AnimatorComponent != null)
        {
            // The animator bools are restored before base.OnEnable. Empty is set only when no live
            // or spent rounds remain, and Open when the cylinder was left not fully shut and not
            // full.
            this.AnimatorComponent.SetBool("Empty", this.RemainingBullets == 0 && this.NumSpentBullets == 0);

            if (!this.IsFullyClosed && this.RemainingBullets != 6)
                this.AnimatorComponent.SetBool("Open", true);
        }
        base.OnEnable();

        // Fixed scales are forced while enabled; Update then applies left-handed mirroring every
        // frame, and OnDisable turns the mirroring off.
        this.Reversible.OverrideScale(Vector3.one);
        this.AmmoCounterReversible.OverrideScale(new Vector3(0.01f, 0.01f, 0.01f));
    }

    protected override void Update()
    {
        base.Update();

        // Spin is the angular velocity component about the gun's forward axis. A flick needs more
        // than 12 when the cylinder is full and more than 30 otherwise, so a freshly loaded
        // cylinder closes with a lighter flick.
        float spin = Vector3.Dot(transform.forward, PhysicsCalculator.GetSmoothedAngularVelocity());
        float requiredFlickForce = this.RemainingBullets == 6 ? 12f : 30f;
        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            // In ExtraArms a press only opens. The checks below then cycle the cylinder: they open
            // it when all six rounds are spent, reload once the open cylinder is cleared, and
            // close it when it is full again.
            if (this.JustWeaponActionPressed && CanReleaseMagazine)
            {
                this.WantsToBeOpen = true;
                this.AnimatorComponent.SetBool("Empty", this.RemainingBullets == 0 && this.NumSpentBullets == 0);
                this.AnimatorComponent.SetBool("Open", this.WantsToBeOpen);
            }
            if (this.IsFullyClosed && this.RemainingBullets == 0 && this.NumSpentBullets == 6)
            {
                // Both timed steps count down the base-class AutoreloadTimer.
                this.AutoreloadTimer -= Time.deltaTime;
                if (this.AutoreloadTimer < 0.0f)
                {
                    this.WantsToBeOpen = true;
                    this.AnimatorComponent.SetBool("Empty", true);
                    this.AnimatorComponent.SetBool("Open", this.WantsToBeOpen);
                }
            }
            if (this.IsFullyOpen && this.RemainingBullets == 0 && this.NumSpentBullets == 0 && !this.IsAnimObjectActive())
            {
                this.StartAutoReload();
            }
            if (this.IsFullyOpen && this.RemainingBullets == 6 && this.NumSpentBullets == 0)
            {
                this.AutoreloadTimer -= Time.deltaTime;
                if (this.AutoreloadTimer < 0.0f)
                {
                    this.WantsToBeOpen = false;
                    this.AnimatorComponent.SetBool("Empty", false);
                    this.AnimatorComponent.SetBool("Open", this.WantsToBeOpen);
                }
            }
        }
        else
        {
            if (this.JustWeaponActionPressed)
            {
                // Without the mutator a press toggles the cylinder: an open one closes, and a shut
                // one opens only when a round has been used. While the cylinder moves, neither
                // flag is set, so a press just re-sends the current WantsToBeOpen.
                if (this.IsFullyOpen)
                {
                    this.WantsToBeOpen = false;
                }
                else if (this.IsFullyClosed && this.CanReleaseMagazine)
                {
                    this.WantsToBeOpen = true;
                }
                this.AnimatorComponent.SetBool("Empty", this.RemainingBullets == 0 && this.NumSpentBullets == 0);
                this.AnimatorComponent.SetBool("Open", this.WantsToBeOpen);
            }
            else if (Mathf.Abs(spin) > requiredFlickForce && this.IsFullyOpen)
            {
                this.WantsToBeOpen = false;
                this.AnimatorComponent.SetBool("Empty", this.RemainingBullets == 0 && this.NumSpentBullets == 0);
                this.AnimatorComponent.SetBool("Open", this.WantsToBeOpen);
            }
        }

        this.Reversible.UpdateScale(this.IsLeftHandedGun);
        this.AmmoCounterReversible.UpdateScale(this.IsLeftHandedGun);
    }

    public void StartOpen()
    {
        this.PlayActionSound(this.UnlockSound);
        // Both flags stay false between a start call and its matching SetFully call.
        this.IsFullyOpen = this.IsFullyClosed = false;
    }

    public void StartClose()
    {
        this.IsFullyOpen = this.IsFullyClosed = false;
    }

    public void SetFullyOpen()
    {
        // Replaces each shown live or spent round with a loose prefab at its pose, gives it a
        // random push and spin plus the gun's smoothed linear velocity, then zeroes both counts
        // and allows one load.
        this.PlayActionSound(this.UnloadAmmoSound);
        this.IsFullyOpen = true;
        foreach (GameObject bullet in this.Bullets)
        {
            if (bullet.activeSelf)
            {
                GameObject droppedBullet = UnityEngine.Object.Instantiate<GameObject>(this.UnfiredBulletPrefab);
                droppedBullet.transform.position = bullet.transform.position;
                droppedBullet.transform.rotation = bullet.transform.rotation;
                bullet.SetActive(false);
                this.PingOff(droppedBullet, new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-1, -2)), new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50)), false);
                droppedBullet.GetComponent<Rigidbody>().velocity += this.PhysicsCalculator.GetSmoothedLinearVelocity();
            }
        }
        foreach (GameObject spentBullet in this.SpentBullets)
        {
            if (spentBullet.activeSelf)
            {
                GameObject droppedSpentBullet = UnityEngine.Object.Instantiate<GameObject>(this.SpentBulletPrefab);
                droppedSpentBullet.transform.position = spentBullet.transform.position;
                droppedSpentBullet.transform.rotation = spentBullet.transform.rotation;
                spentBullet.SetActive(false);
                this.PingOff(droppedSpentBullet, new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-1, -2)), new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50)), false);
                droppedSpentBullet.GetComponent<Rigidbody>().velocity += this.PhysicsCalculator.GetSmoothedLinearVelocity();
            }
        }
        this.RemainingBullets = 0;
        this.NumSpentBullets = 0;
        this.AmmoCount.SetToValue(this.RemainingBullets);
        this.ReadyForAmmo = true;
    }

    public void SetFullyClosed()
    {
        this.PlayActionSound(this.LockSound);
        this.IsFullyClosed = true;
    }

    public override void Load(GameObject loadedAmmo)
    {
        foreach (GameObject bullet in this.Bullets)
        {
            bullet.SetActive(true);
        }
        foreach (GameObject spentBullet in this.SpentBullets)
        {
            spentBullet.SetActive(false);
        }
        this.RemainingBullets = 6;
        this.NumSpentBullets = 0;
        this.AmmoCount.SetToValue(this.RemainingBullets);
        // The empty speed loader is dropped at MagazineSnapLocation and carries the gun's motion.
        // The ammo object's LoadIntoGun callback runs, if it has one, before the ammo object is
        // destroyed.
        GameObject emptySpeedLoader = UnityEngine.Object.Instantiate<GameObject>(this.SpeedLoaderEmpty);
        emptySpeedLoader.transform.position = this.MagazineSnapLocation.position;
        emptySpeedLoader.transform.rotation = this.MagazineSnapLocation.rotation;
        emptySpeedLoader.GetComponent<Rigidbody>().velocity += this.PhysicsCalculator.GetSmoothedLinearVelocity();
        Grabbable grabbable = loadedAmmo.GetComponent<Grabbable>();
        if (grabbable != null && grabbable.LoadIntoGun != null)
        {
            grabbable.LoadIntoGun.Invoke();
        }
        UnityEngine.Object.Destroy(loadedAmmo);

        this.AnimatorComponent.SetTrigger("InsertBullets");
        this.PlayActionSound(this.SetAmmoSound);
        // Cleared so that a second loader cannot be taken until the cylinder opens fully again.
        this.ReadyForAmmo = false;

        // Each load is recorded in the save file under WeaponID.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddReload(this.WeaponID);
    }

    protected override bool CanFire
    {
        get
        {
            return this.IsFullyClosed && this.RemainingBullets > 0;
        }
    }

    protected override bool CanReleaseMagazine
    {
        get
        {
            // Opening is allowed once any round has been used; with all 6 left, the cylinder stays
            // shut.
            return this.RemainingBullets < 6;
        }
    }

    public override bool IsReadyToRecieveAmmo
    {
        get
        {
            return this.IsFullyOpen && this.ReadyForAmmo;
        }
    }

    public override bool IsEmpty
    {
        get
        {
            return this.RemainingBullets == 0;
        }
    }


    private int RemainingBullets = 6;
    private int NumSpentBullets;
    private bool IsFullyOpen;
    private bool IsFullyClosed = true;
    private bool ReadyForAmmo;
    private bool WantsToBeOpen;

    public GameObject[] Bullets;

    public GameObject[] SpentBullets;

    public GameObject UnfiredBulletPrefab;

    public GameObject SpentBulletPrefab;

    public GameObject SpeedLoaderEmpty;

    public ReverseIfLeftHanded Reversible;

    public ReverseIfLeftHanded AmmoCounterReversible;

    public HUDNumber AmmoCount;

    private TrackedObjectPhysicsCalculator PhysicsCalculator;

    public AudioClip LockSound;

    public AudioClip UnlockSound;
}
