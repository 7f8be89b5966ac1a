/*
 * Runs a four-round railgun loaded by a stripper clip and shows the round count on a HUD number.
 * Load fills the count and shows a clip on top. The clip is stripped in by a weapon-action press,
 * or after a timer under the ExtraArms mutator. Each shot hides the next round model, parks a
 * spent casing on the bolt and clears ReadyToFire, which SetReadyToFire restores; EjectCasing
 * later throws the casing off. A press with a partly used load drops the remaining rounds as
 * physics objects and empties the gun, and IsReadyForClip, set by ReadyForClip, gates the next
 * load.
 */
using System;
using UnityEngine;
using Valve.VR;

public class RailgunController : GunController
{
    /// <summary>
    /// The reload prompt shows while the gun waits for a clip. The press-button prompt below shows
    /// while a loaded clip still sits on top waiting to be stripped.
    /// </summary>
    protected override bool PlayReloadTutorialAnim()
    {
        return this.TutorialAnimIsValid() && this.IsReadyForClip;
    }

    protected override bool PlayPressButtonAnim()
    {
        return this.PressButtonAnimIsValid() && this.IsClipOnTop;
    }

    public override int GetCurrentlyLoadedAmmoCount()
    {
        return this.BulletsRemaining;
    }

    public override int GetMagazineCapacity()
    {
        return 4;
    }

    protected override bool CanReleaseMagazine
    {
        get
        {
            // Release is allowed only for a partly used load: with 4 rounds there is nothing to
            // release, and with 0 there is nothing to drop.
            return this.ReadyToFire && this.BulletsRemaining > 0 && this.BulletsRemaining < 4;
        }
    }

    public override bool IsReadyToRecieveAmmo
    {
        get
        {
            return this.IsReadyForClip;
        }
    }

    protected override bool CanFire
    {
        get
        {
            return this.BulletsRemaining != 0 && this.ReadyToFire;
        }
    }

    public override bool IsEmpty
    {
        get
        {
            return this.BulletsRemaining == 0;
        }
    }

    private void Start()
    {
        this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
    }

    public override void Load(GameObject loadedAmmo)
    {
        // After the base load, whatever CurrentMagazine holds is destroyed and a full clip is
        // shown on top. IsReadyForClip goes false so no second clip is accepted, and the indicator
        // keeps its old value until the clip is stripped.
        base.Load(loadedAmmo);

        Destroy(this.CurrentMagazine);
        this.CurrentMagazine = null;

        this.BulletsRemaining = 4;
        this.StripperClip.SetActive(true);
        foreach (GameObject bullet in this.Bullets)
        {
            bullet.SetActive(true);
        }

        this.IsReadyForClip = false;
        this.IsClipOnTop = true;
    }

    private void Update()
    {
        base.Update();

        // With the ExtraArms mutator a press only unloads, and stripping and reloading happen
        // automatically.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            if (this.JustWeaponActionPressed)
            {
                if (this.ReadyToFire && this.BulletsRemaining > 0 && this.BulletsRemaining < MaxAmmo)
                {
                    this.AnimatorComponent.SetTrigger("OpenBolt");
                    foreach (GameObject bullet in this.Bullets)
                    {
                        bullet.SetActive(false);
                    }
                    // Rounds are used from index 0 upward, so the unfired ones sit at the top
                    // indices. With 2 left, j runs 3 then 2 and drops a loose round at each of
                    // those bones.
                    for (int j = MaxAmmo - 1; j >= MaxAmmo - this.BulletsRemaining; j--)
                    {
                        GameObject droppedBullet = UnityEngine.Object.Instantiate<GameObject>(UnspentBullet);
                        droppedBullet.transform.position = this.BulletBones[j].transform.position;
                        droppedBullet.transform.rotation = base.transform.rotation;
                        Rigidbody bulletBody = droppedBullet.GetComponent<Rigidbody>();
                        bulletBody.isKinematic = false;
                        bulletBody.velocity += base.transform.up * 2.8f * UnityEngine.Random.Range(0.7f, 1f);
                        bulletBody.velocity += base.transform.right * 0.8f * UnityEngine.Random.Range(0.7f, 1f);
                        bulletBody.angularVelocity = new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20));
                    }
                    this.BulletsRemaining = 0;
                    this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
                    this.ReadyToFire = false;
                }
            }
            // Auto reload starts only when the gun is empty, no reload animation object is active,
            // no clip waits on top and the gun has signalled that it is ready for a clip.
            if (this.BulletsRemaining == 0 && !this.IsAnimObjectActive() && !this.IsClipOnTop && this.IsReadyForClip)
            {
                this.StartAutoReload();
            }

            // The waiting clip is stripped once AutoreloadTimer drops below zero; the timer is
            // counted down only while a clip sits on top.
            if(this.IsClipOnTop)
            {
                this.AutoreloadTimer -= Time.deltaTime;
                if (this.AutoreloadTimer < 0.0f)
                {
                    this.AnimatorComponent.SetTrigger("StripBullets");
                    this.PlayActionSound(this.InsertClipSound);
                    this.IsClipOnTop = false;
                    this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
                }
            }
        }
        else
        {
            if (this.JustWeaponActionPressed)
            {
                // Without the mutator a press strips a waiting clip first; only when no clip is on
                // top does it unload a partly used load.
                if (this.IsClipOnTop)
                {
                    this.AnimatorComponent.SetTrigger("StripBullets");
                    this.PlayActionSound(this.InsertClipSound);
                    this.IsClipOnTop = false;
                    this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
                }
                else
                {
                    if (this.ReadyToFire && this.BulletsRemaining > 0 && this.BulletsRemaining < MaxAmmo)
                    {
                        this.AnimatorComponent.SetTrigger("OpenBolt");
                        foreach (GameObject bullet in this.Bullets)
                        {
                            bullet.SetActive(false);
                        }
                        for (int j = MaxAmmo - 1; j >= MaxAmmo - this.BulletsRemaining; j--)
                        {
                            GameObject droppedBullet = UnityEngine.Object.Instantiate<GameObject>(UnspentBullet);
                            droppedBullet.transform.position = this.BulletBones[j].transform.position;
                            droppedBullet.transform.rotation = base.transform.rotation;
                            Rigidbody bulletBody = droppedBullet.GetComponent<Rigidbody>();
                            bulletBody.isKinematic = false;
                            bulletBody.velocity += base.transform.up * 2.8f * UnityEngine.Random.Range(0.7f, 1f);
                            bulletBody.velocity += base.transform.right * 0.8f * UnityEngine.Random.Range(0.7f, 1f);
                            bulletBody.angularVelocity = new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20));
                        }
                        this.BulletsRemaining = 0;
                        this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
                        this.ReadyToFire = false;
                    }
                }
            }
        }
    }

    protected override void Fire()
    {
        base.Fire();
        // Index MaxAmmo - BulletsRemaining is the next live round: 0 with 4 left and 3 with 1
        // left. It is read before the decrement below, so the casing spawns at the same bone as
        // the hidden round.
        this.Bullets[MaxAmmo - this.BulletsRemaining].SetActive(false);
        // The next shot waits until SetReadyToFire is called again.
        this.ReadyToFire = false;
        this.SpentBulletOnBolt = UnityEngine.Object.Instantiate<GameObject>(this.SpentBullet);
        this.SpentBulletOnBolt.transform.position = this.BulletBones[MaxAmmo - this.BulletsRemaining].transform.position;
        this.SpentBulletOnBolt.transform.rotation = base.transform.rotation;
        // The casing rides on the bolt until EjectCasing releases it.
        this.SpentBulletOnBolt.transform.parent = this.BoltTransform;
        this.BulletsRemaining--;
        this.AnimatorComponent.SetTrigger("Fire");
        this.BulletsRemainingIndicator.SetToValue(this.BulletsRemaining);
    }

    private void ReadyForClip()
    {
        this.IsReadyForClip = true;
    }

    private void SetReadyToFire()
    {
        this.ReadyToFire = true;
    }

    /// <summary>
    /// Swaps the attached clip for a loose physics copy at the same pose, flings the copy up and to
    /// the right with a random spin, and hides the attached clip.
    /// </summary>
    private void PingOffStripper()
    {
        GameObject droppedClip = UnityEngine.Object.Instantiate<GameObject>(this.SpentClip);
        droppedClip.transform.position = this.StripperClip.transform.position;
        droppedClip.transform.rotation = this.StripperClip.transform.rotation;
        Rigidbody clipBody = droppedClip.GetComponent<Rigidbody>();
        clipBody.velocity += base.transform.up * 2.8f;
        clipBody.velocity += base.transform.right * 1.8f;
        clipBody.angularVelocity = new Vector3(UnityEngine.Random.Range(-200, 300), UnityEngine.Random.Range(-200, 300), UnityEngine.Random.Range(-200, 300));
        this.StripperClip.SetActive(false);
        this.PlayActionSound(this.PingClipSound);
    }

    private void EjectCasing()
    {
        // Returns when no casing is held, so a second call, or a call before any shot, does
        // nothing.
        if (this.SpentBulletOnBolt == null)
        {
            return;
        }
        this.SpentBulletOnBolt.transform.parent = null;
        Rigidbody casingBody = this.SpentBulletOnBolt.GetComponent<Rigidbody>();
        casingBody.isKinematic = false;
        casingBody.velocity += base.transform.up * 1.8f;
        casingBody.velocity += base.transform.right * 0.8f;
        casingBody.angularVelocity += new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 300));
        // The casing is handed to DisappearWithTime and dropped from this field, so the next shot
        // can hold a new one.
        this.SpentBulletOnBolt.GetComponent<DisappearWithTime>().IsCountingDown = true;
        this.SpentBulletOnBolt = null;
    }

    private void BoltSlideOpen()
    {
        this.PlayActionSound(this.BoltSlideOpenSound);
    }

    private void BoltSlideClosed()
    {
        this.PlayActionSound(this.BoltSlideClosedSound);
    }

    /// <summary>
    /// Starts full, matching MaxAmmo and the 4 used by the capacity, release and load code.
    /// </summary>
    private int BulletsRemaining = 4;
    private GameObject SpentBulletOnBolt;
    private AudioSource GunSoundsAudioSource;
    public GameObject StripperClip;
    public GameObject[] Bullets;
    public GameObject[] BulletBones;
    public GameObject SpentClip;
    public GameObject SpentBullet;
    public GameObject UnspentBullet;
    public Transform BoltTransform;
    public AudioClip BoltSlideOpenSound;
    public AudioClip BoltSlideClosedSound;
    public AudioClip PingClipSound;
    public AudioClip InsertClipSound;
    public HUDNumber BulletsRemainingIndicator;
    private const int MaxAmmo = 4;
    private int ClosedHash;
    private int OpenHash;
    private bool ReadyToFire;
    private bool IsReadyForClip;
    private bool IsClipOnTop;
}
