/*
 * Runs a single-shot launcher whose State switches between Loaded and Empty. A successful shot
 * destroys the loaded rocket object and empties the barrel. Load starts a loading animation, and
 * FinishLoading marks the launcher Loaded again. Two lights blink while it is loaded, and under
 * the ExtraArms mutator a missing rocket starts an automatic reload.
 */
using System;
using UnityEngine;
using Valve.VR;

public class RocketLauncher : GunController
{
    public override int GetCurrentlyLoadedAmmoCount()
    {        
        // Reports 1 only while State is Loaded; until FinishLoading runs, a load in progress still
        // counts as 0.
        if(this.State != GunController.BarrelState.Loaded)
        {
            return 0;
        }

        return 1;
    }
    
    protected override bool PlayReloadTutorialAnim()
    {
        return this.TutorialAnimIsValid() && this.CurrentMagazine == null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.ReversableSight.UpdateScale(this.IsLeftHandedGun);
        // The auto-reload spawn point is rotated 180 degrees about x for left-handed use, and it
        // is changed only when ReloadAnimObject is set.
        if (this.ReloadAnimObject != null)
        {
            if (this.IsLeftHandedGun)
            {
                this.AutoReloadSpawnPos.localEulerAngles = new Vector3(180f, 21.527f, 90f);
            }
            else
            {
                this.AutoReloadSpawnPos.localEulerAngles = new Vector3(0f, 21.527f, 90f);
            }
        }
    }

    protected override bool AttemptToFire()
    {
        bool result;
        if (base.AttemptToFire())
        {            
            // A shot consumes the rocket: the magazine object is destroyed and State goes Empty,
            // which together make IsReadyToRecieveAmmo true again.
            this.State = GunController.BarrelState.Empty;
            UnityEngine.Object.Destroy(this.CurrentMagazine);
            this.AnimatorComponent.SetTrigger("Fire");
            this.CurrentMagazine = null;
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    private void Update()
    {
        base.Update();
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
        {
            if (this.CurrentMagazine == null && !this.IsAnimObjectActive())
            {
                this.StartAutoReload();
            }
        }
        if (this.State == GunController.BarrelState.Loaded)
        {
            // LightTime advances 4 per second and wraps at 2, so each light stays on for 0.25 s at
            // a time; at 0.3 s LightTime is 1.2 and Light1 is on.
            this.LightTime += Time.deltaTime * 4f;
            if (this.LightTime > 1f)
            {
                this.Light1.SetActive(true);
                this.Light2.SetActive(false);
            }
            else
            {
                this.Light1.SetActive(false);
                this.Light2.SetActive(true);
            }
            if (this.LightTime > 2f)
            {
                this.LightTime -= 2f;
            }
        }
        else
        {
            this.LightTime = 0f;
            this.Light1.SetActive(false);
            this.Light2.SetActive(false);
        }
    }

    public override void Load(GameObject loadedAmmo)
    {
        base.Load(loadedAmmo);
        this.AnimatorComponent.SetTrigger("Load");
    }

    private void PlaySlideSound()
    {
        this.ActionSoundSource.PlayOneShot(this.SlideSound);
    }

    private void FinishLoading()
    {
        // State becomes Loaded only here, and stopping the source cuts off the slide sound before
        // the finish sound plays.
        this.State = GunController.BarrelState.Loaded;
        this.ActionSoundSource.Stop();
        this.ActionSoundSource.PlayOneShot(this.FinishSlideSound);
    }

    public override bool IsReadyToRecieveAmmo
    {
        get
        {
            return (this.CurrentMagazine == null && this.State == GunController.BarrelState.Empty);
        }
    }

    protected override bool CanFire
    {
        get
        {
            return (this.CurrentMagazine != null && this.State == GunController.BarrelState.Loaded);
        }
    }

    public override bool IsEmpty
    {
        get
        {
            return this.State != GunController.BarrelState.Loaded;
        }
    }

    public GameObject Light1;
    public GameObject Light2;
    private float LightTime;
    public AudioClip SlideSound;
    public AudioClip FinishSlideSound;
    public ReverseIfLeftHanded ReversableSight;
    private GunController.BarrelState State = GunController.BarrelState.Loaded;
}
