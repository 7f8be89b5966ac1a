/*
 * Fires on heat from the player's weapon battery instead of ammo. Each shot adds heat, and the
 * battery's overheat and recover events open and close a venting slide. The battery is fetched
 * from the global game info when first needed and checked before each use, and a call does nothing
 * while it is missing. While the slide is open, firing is refused and the battery cools at the
 * higher rate. Update also drives the heat indicator lights, the Randomness value and the barrel
 * and slide heights toward their rest or vented positions.
 */
using UnityEngine;
using Valve.VR;

public class PistolController : GunController
{
    /// <summary>
    /// Rate 2 is used while the slide is open and 1 while it is shut; Update picks one of the two
    /// every frame.
    /// </summary>
    private void SetPlayerBatteryCoolDownRateHigh()
    {
        SetPlayerBatteryCoolDownRate(2f);
    }

    private void SetPlayerBatteryCoolDownRateLow()
    {
        SetPlayerBatteryCoolDownRate(1f);
    }

    private void SetPlayerBatteryCoolDownRate(float rate)
    {
        this.AttemptToGetPlayerBattery();

        if (this.IsNoPlayerBattery)
        {
            return;
        }

        this.PlayerBattery.CooldownRate = rate;
    }

    /// <summary>
    /// Caches the player controller's battery on the first successful lookup and retries on later
    /// calls while it is still null, so code running before the player exists just sees
    /// IsNoPlayerBattery.
    /// </summary>
    private void AttemptToGetPlayerBattery()
    {
        if (this.PlayerBattery == null)
        {
            this.PlayerBattery = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Battery;
        }
    }

    private bool IsNoPlayerBattery
    {
        get
        {
            return this.PlayerBattery == null;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched = true;
    }

    private void Start()
    {
        this.AttemptToGetPlayerBattery();

        if (this.IsNoPlayerBattery)
        {
            return;
        }

        // The event hooks are made once here and removed only in OnDestroy, so they stay live
        // while the pistol is disabled; this is why OpenSlide checks activeSelf.
        this.PlayerBattery.OnOverHeat += this.OverHeatAction;
        this.PlayerBattery.OnHeatRecover += this.HeatRecoverAction;
    }

    private void OnDestroy()
    {
        if (this.PlayerBattery == null)
        {
            return;
        }

        this.PlayerBattery.OnOverHeat -= this.OverHeatAction;
        this.PlayerBattery.OnHeatRecover -= this.HeatRecoverAction;
    }

    public override void Reset()
    {
        base.Reset();
        // Only the height is reset; the x and z components keep their current values, as in the
        // other barrel and slide position writes in this class.
        this.Barrel.transform.localPosition = new Vector3(this.Barrel.transform.localPosition.x, 0f, this.Barrel.transform.localPosition.z);
        this.Slide.transform.localPosition = new Vector3(this.Slide.transform.localPosition.x, 0f, this.Slide.transform.localPosition.z);
        this.EnergyParticles.Stop();
        this.SmokeParticles.Stop();
    }

    protected override bool AttemptToFire()
    {
        // Firing is refused while the slide is open, with a sound, before the battery is even
        // looked up.
        if (this.SlideIsOpening)
        {
            this.PlayActionSound(this.CantFire);
            return false;
        }

        this.AttemptToGetPlayerBattery();

        if (this.IsNoPlayerBattery)
        {
            return false;
        }

        // Once past both checks, the barrel kick to 0.01 and HeatPerShot of heat (1 by default)
        // are applied after the base attempt, and true is returned.
        base.AttemptToFire();
        this.Barrel.transform.localPosition = new Vector3(this.Barrel.transform.localPosition.x, 0.01f, this.Barrel.transform.localPosition.z);
        this.PlayerBattery.AddHeat(this.HeatPerShot);
        return true;
    }

    /// <summary>
    /// Both handlers call the same toggle: overheat opens a shut slide, and recovery closes an open
    /// one once IsOverHeated is false.
    /// </summary>
    private void OverHeatAction()
    {
        this.PlayActionSound(this.CoolOff);
        this.OpenSlide();
    }

    private void HeatRecoverAction()
    {
        this.PlayActionSound(this.OK);
        this.OpenSlide();
    }

    protected override void Update()
    {
        base.Update();

        this.AttemptToGetPlayerBattery();

        if (this.IsNoPlayerBattery)
        {
            return;
        }

        // Randomness scales with heat: a MaxHeatRatio of 0.5 gives 0.05, and a full ratio of 1
        // gives 0.1.
        this.Randomness = this.PlayerBattery.MaxHeatRatio * 0.1f;
        // The heat range is split into equal bands, one per indicator. For HeatLimit 10 and 5
        // indicators the band is 2, and heat 4.5 lights only indicator 2 (4 <= 4.5 < 6).
        float heatBand = this.PlayerBattery.HeatLimit / this.HeatIndicatorObjects.Length;

        for (int i = 0; i < this.HeatIndicatorObjects.Length; i++)
        {
            if ((this.PlayerBattery.Heat >= (i * heatBand) && this.PlayerBattery.Heat < ((i + 1) * heatBand)) ||
                (this.PlayerBattery.Heat >= this.PlayerBattery.HeatLimit && i == this.HeatIndicatorObjects.Length - 1))
            {
                this.HeatIndicatorObjects[i].SetActive(true);
            }
            else
            {
                this.HeatIndicatorObjects[i].SetActive(false);
            }
        }

        float barrelHeight = this.Barrel.transform.localPosition.y;
        float slideHeight = this.Slide.transform.localPosition.y;

        if (!this.SlideIsOpening)
        {
            this.SetPlayerBatteryCoolDownRateLow();

            // A shot leaves the barrel above 0, and it sinks back at 0.1 per second, so 0.01 takes
            // 0.1 s. A barrel left below 0 by venting rises at 0.4 per second, from -0.025 in
            // about 0.06 s. Both paths clamp at 0.
            if (barrelHeight > 0f)
            {
                barrelHeight -= 0.1f * Time.deltaTime;
                barrelHeight = ((barrelHeight >= 0f) ? barrelHeight : 0f);
                this.Barrel.transform.localPosition = new Vector3(this.Barrel.transform.localPosition.x, barrelHeight, this.Barrel.transform.localPosition.z);
            }
            else
            {
                barrelHeight += 0.4f * Time.deltaTime;
                barrelHeight = ((barrelHeight <= 0f) ? barrelHeight : 0f);
                this.Barrel.transform.localPosition = new Vector3(this.Barrel.transform.localPosition.x, barrelHeight, this.Barrel.transform.localPosition.z);
            }

            slideHeight -= 0.8f * Time.deltaTime;
            slideHeight = ((slideHeight >= 0f) ? slideHeight : 0f);
            this.Slide.transform.localPosition = new Vector3(this.Slide.transform.localPosition.x, slideHeight, this.Slide.transform.localPosition.z);
        }
        else
        {
            // While vented, the barrel sinks to -0.025 and the slide rises to 0.05, clamped so
            // they rest there until the slide closes.
            this.SetPlayerBatteryCoolDownRateHigh();

            barrelHeight -= 0.4f * Time.deltaTime;
            barrelHeight = ((barrelHeight >= -0.025f) ? barrelHeight : -0.025f);
            this.Barrel.transform.localPosition = new Vector3(this.Barrel.transform.localPosition.x, barrelHeight, this.Barrel.transform.localPosition.z);
            slideHeight += 0.8f * Time.deltaTime;
            slideHeight = ((slideHeight <= 0.05f) ? slideHeight : 0.05f);
            this.Slide.transform.localPosition = new Vector3(this.Slide.transform.localPosition.x, slideHeight, this.Slide.transform.localPosition.z);
        }
    }

    private void OpenSlide()
    {
        if (this.gameObject == null || !this.gameObject.activeSelf)
        {
            return;
        }

        this.AttemptToGetPlayerBattery();

        if (this.IsNoPlayerBattery)
        {
            return;
        }

        // The slide closes only once the battery is no longer overheated, and smoke plays only
        // when it opens because of overheating. An open slide on a still overheated battery is
        // left as it is.
        if (this.SlideIsOpening && !this.PlayerBattery.IsOverHeated)
        {
            this.SlideIsOpening = false;
            this.EnergyParticles.Stop();
            this.SmokeParticles.Stop();
            this.PlayActionSound(this.CloseSlideSound);
        }
        else if (!this.SlideIsOpening)
        {
            this.SlideIsOpening = true;
            this.EnergyParticles.Play();

            if (this.PlayerBattery.IsOverHeated)
            {
                this.SmokeParticles.Play();
            }

            this.PlayActionSound(this.OpenSlideSound);
        }
    }

    public GameObject Slide;
    public GameObject Barrel;
    public ParticleSystem EnergyParticles;
    public ParticleSystem SmokeParticles;
    public AudioClip OpenSlideSound;
    public AudioClip CloseSlideSound;
    public AudioClip CantFire;
    public AudioClip CoolOff;
    public AudioClip OK;
    public float HeatPerShot = 1f;
    public GameObject[] HeatIndicatorObjects;
    private bool SlideIsOpening;
    private WeaponBattery PlayerBattery;
}
