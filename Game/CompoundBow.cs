/*
 * Runs a bow drawn by grabbing a string handle: GrabMimicTransform follows the handle, or eases
 * back when released, and its local z beyond rest sets DrawOffset (0 to 0.75). DrawOffset in turn
 * drives the Draw animation, the arrow spawn point, the string sound and the trajectory guides.
 * The handle's OnRelease event shoots when the draw is deep enough, with speed and damage scaled
 * by DrawOffset. TimeSinceArrowSpawn acts as a reload timer: it goes negative after a shot or an
 * ammo switch, and the arrow reappears on the bow once it passes zero. Explosive arrows use green
 * ammo and revert to standard when it runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompoundBow : GunController
{
    public GameObject ArrowGuideMarker;
    public Grabbable GrabComponent;
    public Grabbable ArrowGrabLocation;
    float prog = 0f;
    private Vector3 OriginalArrowGrabLocation;

    public Transform GrabMimicTransform;
    public Transform ArrowSpawnLocation;
    public AudioSource StringStretchSound;

    public ReverseIfLeftHanded Reversible;

    // so that regular and explosive arrows can have different damage values
    public GameObject StandardArrowPrefab;
    public GameObject ExplosiveStandardArrowPrefab;

    public SphereCollider GrabHelperCollider;

    public GameObject ArrowOnBow;
    public GameObject ExplosiveArrowOnBow;
    public AnimatedTexture Arrowtexture;
    public AnimatedTexture ExplosveArrowtexture;

    private void Start()
    {
        ASM = GetComponent<AnimationStateManager>();
        ArrowGrabLocation.OnRelease += OnStringRelease;
        OriginalArrowGrabLocation = ArrowGrabLocation.transform.localPosition;
        BulletPrefab = StandardArrowPrefab;
    }

    private bool ArrowHeldLastFrame = false;

    /// <summary>
    /// Negative values count up toward the moment the next arrow appears; -0.3 after a shot means a
    /// 0.3 second wait.
    /// </summary>
    private float TimeSinceArrowSpawn = 0;
    private float PrevStringStretch = 0f;

    /// <summary>
    /// Draw depth: (mimic local z minus rest z) / 80, clamped to 0–0.75, so full draw is reached 60
    /// units back.
    /// </summary>
    private float DrawOffset = 0f;

    bool ExplosiveArrowSet = false;

    private Grabber OtherHandGrabber;

    private void OnEnable()
    {
        base.OnEnable();

        if (TimeSinceArrowSpawn > 0)
        {
            TimeSinceArrowSpawn = 0;
        }
        Reversible.UpdateScale(IsLeftHandedGun);
        GrabHelperCollider.enabled = true;
        OtherHandGrabber = VRWrapper.OtherHandVRWrapper.GetComponentInChildren<Grabber>();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched = true;
    }

    bool IsTryingToSwitchArrowTypes()
    {
        // A switch comes from this hand's action or store button, or from the other hand's while
        // it is holding the string.
        if(VRWrapper.JustWeaponActionPressedNoMoveEnable() || VRWrapper.JustPressedWeaponStoreButton())
        {
            return true;
        }

        if (ArrowGrabLocation.IsGrabbed)
        {
            if(VRWrapper.OtherHandVRWrapper.JustWeaponActionPressed() || VRWrapper.OtherHandVRWrapper.JustPressedWeaponStoreButton())
            {
                return true;
            }
        }

        return false;
    }

    private void OnDisable()
    {
        ASM.SetAnimationState("Draw", 0.0f);
        base.OnDisable();
        ArrowOnBow.SetActive(false);
        ExplosiveArrowOnBow.SetActive(false);
        // Passing true restores the unreversed scale while the bow is put away, and the guide
        // markers are destroyed so none linger.
        Reversible.UpdateScale(true);
        GrabHelperCollider.enabled = false;
        ClearGuides();
    }

    private void Update()
    {
        if(IsTryingToSwitchArrowTypes())
        {
            // Switching to explosive needs at least one green ammo; any switch caps the timer at
            // -0.1 so the new arrow appears after 0.1 s, while a longer post-shot wait is kept.
            if(!ExplosiveArrowSet && Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.NumGreenAmmo > 0)
            {
                TimeSinceArrowSpawn = TimeSinceArrowSpawn > -0.1f ? -0.1f : TimeSinceArrowSpawn;
                ExplosiveArrowSet = true;
                ExplosiveArrowOnBow.SetActive(false);
                ArrowOnBow.SetActive(false);
                ExplosiveArrowOnBow.SetActive(false);
                BulletPrefab = ExplosiveStandardArrowPrefab;
            }
            else if(ExplosiveArrowSet)
            {
                TimeSinceArrowSpawn = TimeSinceArrowSpawn > -0.1f ? -0.1f : TimeSinceArrowSpawn;
                ExplosiveArrowSet = false;
                ExplosiveArrowOnBow.SetActive(false);
                ArrowOnBow.SetActive(false);
                ExplosiveArrowOnBow.SetActive(false);
                BulletPrefab = StandardArrowPrefab;
            }

        }
        if(PreviousHand != IsLeftHandedGun)
        {
            Reversible.UpdateScale(IsLeftHandedGun);
        }
        TimeSinceArrowSpawn += Time.deltaTime;
        // Once the timer passes zero the chosen arrow is shown, with the set sound played only on
        // the frame it first appears.
        if (TimeSinceArrowSpawn > 0)
        {
            if(!ArrowOnBow.activeSelf && !ExplosiveArrowSet)
            {
                PlayActionSound(SetAmmoSound);
            }

            if(!ExplosiveArrowOnBow.activeSelf && ExplosiveArrowSet)
            {
                PlayActionSound(SetAmmoSound);
            }

            if(ExplosiveArrowSet)
            {
                ExplosiveArrowOnBow.SetActive(true);
            }
            else
            {
                ArrowOnBow.SetActive(true);
            }
        }

        // The arrow texture animates in over 0.175 s: timer × 40 clamped to frames 0–7, so it
        // stays on frame 0 while negative.
        int frame = (int)Mathf.Clamp(TimeSinceArrowSpawn * 10 * 4, 0.0f, 7.0f);
        Arrowtexture.SetFrame(frame);
        ExplosveArrowtexture.SetFrame(frame);

        if (ArrowGrabLocation.IsGrabbed)
        {
            GrabMimicTransform.position = ArrowGrabLocation.transform.position;
        }
        else
        {
            // A released handle snaps back to rest, and the mimic follows at 10 units per second,
            // easing the draw out instead of jumping.
            ArrowGrabLocation.transform.localPosition = OriginalArrowGrabLocation;
            GrabMimicTransform.position = Vector3.MoveTowards(GrabMimicTransform.position, ArrowGrabLocation.transform.position, Time.deltaTime * 10);
        }
        DrawOffset = Mathf.Clamp((this.GrabMimicTransform.localPosition.z - OriginalArrowGrabLocation.z)*(1 / 80f), 0.0f, .75f);
        ASM.SetAnimationState("Draw", DrawOffset);
        ArrowSpawnLocation.localPosition = OriginalArrowGrabLocation;
        // The arrow spawn point moves back with the draw, up to the same 60-unit limit that gives
        // DrawOffset 0.75.
        ArrowSpawnLocation.localPosition += Vector3.forward *  Mathf.Clamp((this.GrabMimicTransform.localPosition.z - OriginalArrowGrabLocation.z), 0.0f, 60);
        if (ArrowGrabLocation.IsGrabbed)
        {
            // The stretch sound only plays after a change larger than 0.01 plus 20% of the draw,
            // and only while pulling further. At DrawOffset 0.5 it plays at volume 0.3 and pitch
            // 0.925.
            if(Mathf.Abs(DrawOffset - PrevStringStretch) > (0.01 + (DrawOffset * 0.2f)))
            {
                if(DrawOffset > PrevStringStretch)
                {
                    StringStretchSound.volume = (Mathf.Clamp01(0.2f + (1.1f * DrawOffset)) * 0.4f);
                    StringStretchSound.pitch = Mathf.Clamp01(0.5f + (0.85f * DrawOffset));
                    StringStretchSound.Play();
                    VRWrapper.OtherHandVRWrapper.SendShortHapticPulse();
                }
                PrevStringStretch = DrawOffset;
            }
        }
        else
        {
            PrevStringStretch = 0f;
        }

        ArrowHeldLastFrame = ArrowGrabLocation.IsGrabbed;
        // Storing the hand lets Update rescale only when handedness changes; the guides are
        // rebuilt from scratch each frame.
        PreviousHand = IsLeftHandedGun;
        ClearGuides();
        CreateGuides();
    }

    List<GameObject> Guides = new List<GameObject>();
    bool PreviousHand = true;

    void ClearGuides()
    {
        foreach (GameObject i in Guides)
        {
            Destroy(i);
        }
        Guides.Clear();
    }

    private bool ShouldShowGuide()
    {
        // AlwaysOff and AlwaysOn win; any other mode shows guides only with no map loaded or on
        // Easy difficulty.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ArrowGuideSettings == Settings.ArrowGuideMode.AlwaysOff)
        {
            return false;
        }

        if(Singleton<GlobalGameInfo>.Instance.GameSettings.ArrowGuideSettings == Settings.ArrowGuideMode.AlwaysOn)
        {
            return true;
        }

        if (Singleton<GlobalGameInfo>.Instance.Map == null || Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
        {
            return true;
        }

        return false;
    }

    private void CreateGuides()
    {
        if (!ShouldShowGuide())
        {
            return;
        }

        // Same threshold and speed as OnStringRelease, so guides appear only for a draw that would
        // actually shoot and match its flight.
        float offset = DrawOffset * 1.33334f;
        if (offset > 0.5f)
        {
            float timeStep = 0.015f;
            float speed = 65.0f * offset;
            speed = (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator) ? (speed * 2) : speed;
            Vector3 bulletForward = BulletSpawnPoint.transform.forward * speed;
            Vector3 position = BulletSpawnPoint.transform.position;
            // 49 markers 0.015 s apart trace about 0.74 s of flight, with 9.81 gravity taken off
            // the vertical speed each step; PeoplePopulator doubles speed here as it does when
            // firing.
            for (int i = 1; i < 50; ++i)
            {
                GameObject guide = GameObject.Instantiate<GameObject>(ArrowGuideMarker);
                Vector3 nextPosition = position + (bulletForward * timeStep);
                guide.transform.position = nextPosition;
                guide.transform.forward = nextPosition - position;
                position = nextPosition;
                bulletForward = new Vector3(bulletForward.x, bulletForward.y - (9.81f) * timeStep, bulletForward.z);
                Guides.Add(guide);
            }
        }
    }

    private void OnStringRelease()
    {
        // A string released while the bow itself is not held shoots nothing.
        if (!GrabComponent.IsGrabbed)
        {
            // misfire count us
            return;
        }

        float offset = DrawOffset * 1.33334f;
        // offset is about DrawOffset / 0.75, so a shot needs more than half draw (DrawOffset above
        // 0.375, about 30 units back) and leaves at up to 65 units/s.
        if (offset > 0.5f)
        {
            TimeSinceArrowSpawn = -0.3f; // whole bunch of resets for the grace period
            ArrowOnBow.SetActive(false);
            ExplosiveArrowOnBow.SetActive(false);
            BulletSpeed = 65.0f * offset;
            Fire();
            AnimatorComponent.SetTrigger("Fire");
        }
    }

    protected override void FireSilent()
    {
        TimeSinceLastFire = 0.0f;
        if (BulletPrefab != null)
        {
            for (int shot = 0; shot < ShotsPerPull; ++shot)
            {
                GameObject bullet = GameObject.Instantiate<GameObject>(BulletPrefab);
                bullet.transform.position = BulletSpawnPoint.position;
                bullet.transform.rotation = BulletSpawnPoint.rotation;
                Rigidbody rigidbody = bullet.GetComponent<Rigidbody>();
                if (!ExplosiveArrowSet)
                {
                    BulletController controller = bullet.GetComponent<BulletController>();
                    // Standard arrow damage scales with the square of draw fraction, rounded up:
                    // at DrawOffset 0.5 the factor is 0.444, so a base of 90 becomes 40.
                    controller.BaseDamage =  Mathf.CeilToInt(controller.BaseDamage * (DrawOffset / 0.75f) * (DrawOffset / 0.75f));
                }
                float speed = Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator ? BulletSpeed * 2 : BulletSpeed;
                bullet.transform.forward = BulletSpawnPoint.forward;
                Vector3 forwardVelocity = BulletSpawnPoint.forward;
                rigidbody.velocity = forwardVelocity * speed;
            }
        }
        SendHapticPulse();
        if (ExplosiveArrowSet)
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.DecreaseAmmo(AmmoType.Green);
        }
        // Recoil pushes the bow back by KnockBack along the shot and tilts it by RockBack about
        // the spawn point's right axis.
        base.transform.position -= BulletSpawnPoint.forward * KnockBack;
        base.transform.Rotate(BulletSpawnPoint.right, -RockBack, Space.World);
        AutoreloadTimer = 0.3f; // it's reused for the forced rewind when you fire mechanism
        // Using the last green ammo switches back to standard arrows with the same 0.1 s cap as a
        // manual switch.
        if (ExplosiveArrowSet && Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.NumGreenAmmo < 1)
        {
            TimeSinceArrowSpawn = TimeSinceArrowSpawn > -0.1f ? -0.1f : TimeSinceArrowSpawn;
            ExplosiveArrowSet = false;
            ExplosiveArrowOnBow.SetActive(false);
            ArrowOnBow.SetActive(false);
            ExplosiveArrowOnBow.SetActive(false);
            BulletPrefab = StandardArrowPrefab;
        }
    }
}
