/*
 * A walking tank enemy with two alternating weapons: a cannon that charges for 1.5 s and fires
 * once, and a gun that fires a burst of ten. Each successful shot from TakeShot drives the mode
 * switch. Swivel and tilt rotators aim at the player, and when the tilt finishes a rotation the
 * bullet exit point moves to the active barrel. On death the animator, navigator and rotators are
 * shut off and the body turns into a ragdoll.
 */
using UnityEngine;

public class SpiderTank : EnemyController
{
    #region Setup
    // The exit points and rotators
    public Transform CanonExitPoint;
    public Transform GunExitPoint;
    public RotateTowards SwivelRotator;
    public RotateTowards TiltRotator;
    public GameObject FloorSmoke;


    // Visual Effects
    public ParticleSystem ChargeEffect;
    public AudioSource ChargeSound;
    public GameObject SmokeEffect;
    public GameObject ElectricityEffect;

    // The animations
    public GameObject CanonShotAnimation;
    public GameObject GunShotAnimation;

    // The bullet object
    public GameObject CanonBulletObject;
    public GameObject GunBulletObject;
    private Animator AnimatorComponent;

    // Used to track whether the mode should be changed
    private int GunBulletsShot = 0;
    private bool IsCanonMode = true;

    // Used to track whether the player was just seen
    private float TimePlayerLastSeen = float.NegativeInfinity;

    // Used to track charge
    public float Charge = Mathf.NegativeInfinity;
    public void AssignCanonExitPoint()
    {
        BulletExitPoint.position = CanonExitPoint.position;
        BulletExitPoint.rotation = CanonExitPoint.rotation;
    }

    public void AssignGunExitPoint()
    {
        BulletExitPoint.position = GunExitPoint.position;
        BulletExitPoint.rotation = GunExitPoint.rotation;
    }

    /// <summary>
    /// Subscribed to TiltRotator.OnCompleteRotation, so shots leave from the barrel that matches
    /// the current mode.
    /// </summary>
    public void AssignExitPoint()
    {
        if (IsCanonMode)
        {
            AssignCanonExitPoint();
        }
        else
        {
            AssignGunExitPoint();
        }
    }

    protected override void Start()
    {
        // Does its own setup in place of base.Start, assigning the player, damage handlers,
        // animator and navigator itself.
        GenerateUniqueID();
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Player = player.GetComponentInParent<PlayerController>();
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponentInChildren<Animator>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        
        // The tank starts as one rigid body driven by the main rigidbody. The child limb bodies
        // stay kinematic until death.
        SetRagdollEnableState(false);
        TiltRotator.OnCompleteRotation += AssignExitPoint;

        // Picks the first weapon at random, with each mode about equally likely.
        if (UnityEngine.Random.value > 0.5f)
        {
            SetGunMode();
        }
        else
        {
            SetCanonMode();
        }
    }

    // Enables or disables the ragdoll.
    private void SetRagdollEnableState(bool isEnabled)
    {
        // Limbs can only be grabbed while the ragdoll is on.
        foreach (var item in gameObject.GetComponentsInChildren<Grabbable>())
        {
            item.Disabled = !isEnabled;
        }

        var maincollider = GetComponent<Rigidbody>();
        // Set all the rotators and rigidbodies to match
        if (isEnabled)
        {
            foreach (var item in gameObject.GetComponentsInChildren<Transform>())
            {
                item.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }
        // GetComponentsInChildren includes the root's own rigidbody, which is handled apart as
        // maincollider. Rigidbodies named Antenna are left as they are.
        foreach (var rigidbody in GetComponentsInChildren<Rigidbody>())
        {
            if (rigidbody.gameObject.name.StartsWith("Antenna"))
            { 
                continue;
            }
            if (rigidbody == maincollider)
            {
                var sphereCollider = rigidbody.gameObject.GetComponent<SphereCollider>();
                if (isEnabled)
                {
                    // Once ragdolled, the root sphere collider is switched off and the root made
                    // kinematic and gravity-free, so the child bodies carry the physics.
                    sphereCollider.enabled = false;
                    rigidbody.constraints = RigidbodyConstraints.None;
                }
                else
                {
                    sphereCollider.enabled = true;
                    rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                }
                rigidbody.useGravity = !isEnabled; 
                rigidbody.isKinematic = isEnabled;
            }
            else
            {
                rigidbody.useGravity = isEnabled;
                rigidbody.isKinematic = !isEnabled;
            }
        }
    }

    private void OnDamage()
    {
        // Damage effects build up: below 60% health sparks, below 30% smoke as well. With
        // MaxHealth 100 and 50 health, only sparks show.
        if (DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth * 0.6f)
        {
            ElectricityEffect.SetActive(true);
        }
        if (DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth * 0.3f)
        {
            SmokeEffect.SetActive(true);
        }

        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MakeAwareOfPlayer();
    }

    private void OnDeath()
    {
        ChargeSound.Stop();
        ChargeEffect.Stop();
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MapNavigatorComponent.enabled = false;
        AnimatorComponent.enabled = false;
        SwivelRotator.enabled = false;
        TiltRotator.enabled = false;
        SetRagdollEnableState(true);
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);

    }

    #endregion

    #region Tank States
    private void SetCanonMode()
    {
        // Resets Charge so a new charge can start; Update starts one when the reaction and shot
        // timers have run out.
        Charge = float.NegativeInfinity;
        GunBulletsShot = 0;
        IsCanonMode = true;
        MinShotTime = MaxShotTime = 0.3f;
        TimeUntilNextShot = MinShotTime;
        ShotAnimation = CanonShotAnimation;
        BulletObject = CanonBulletObject;
        BulletSpeed = 18f;
    }

    private void SetGunMode()
    {
        // Don't switch to gun mode on easy difficulty
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
        {
            SetCanonMode();
            return;
        }
        // Charge 0 starts the gun burst's wind-up. Update only fires the gun once Charge passes
        // 0.75 s.
        Charge = 0;
        IsCanonMode = false;
        MinShotTime = MaxShotTime = 0.075f;
        TimeUntilNextShot = MinShotTime;
        ShotAnimation = GunShotAnimation;
        BulletObject = GunBulletObject;
        BulletSpeed = 15f;
    }

    #endregion

    // Switch between gun and canon
    protected override bool TakeShot()
    {
        // Mode changes happen only when the base call reports that a shot was actually fired.
        bool ret = base.TakeShot();
        if (ret && IsCanonMode)
        {
            // Floor smoke
            var colorChangeObject = Instantiate(FloorSmoke);
            // Smoke is placed at world height 0 below the exit point.
            colorChangeObject.transform.position = new Vector3(BulletExitPoint.position.x, 0, BulletExitPoint.position.z);

            SetGunMode();
        }
        else if (ret && !IsCanonMode)
        {
            GunBulletsShot++;
            // After ten gun shots the tank returns to cannon mode.
            if (GunBulletsShot >= 10)
            {
                SetCanonMode();
                
            }
        }
        return ret;
    }

    protected override void Update()
    {
        if (DamageableComponent.IsDead())
        {
            return;
        }
        if (Player.IsDead())
        {
            ChargeEffect.Stop();
            ChargeSound.Stop();
            MapNavigatorComponent.StopMovement();
            AnimatorComponent.SetBool("IsWalking", false);
            return;
        }

        TimeUntilNextShot -= Time.deltaTime;
        UpdatePlayerVisibility(field_of_view);

        Charge += Time.deltaTime;
        // Once charged past 1.5 s, the cannon fires even if the player is no longer visible. If
        // the base call refuses the shot, it is tried again each frame until one goes off and the
        // mode switches.
        if (Charge > 1.5f && IsCanonMode)
        {
            ChargeEffect.Stop();
            ChargeSound.Stop();
            TakeShot();
        }


        if (PlayerIsCurrentlyVisible)
        {
            TimePlayerLastSeen = Time.realtimeSinceStartup;
            MakeAwareOfPlayer();
            LastKnownPlayerPosition = Player.transform.position;

            TimeUntilReaction -= Time.deltaTime;

            // Charge up the canon shot
            if (TimeUntilReaction < 0 && TimeUntilNextShot < 0 && Charge < 0 && IsCanonMode)
            {
                ChargeSound.Play();
                ChargeEffect.Play();
                Charge = 0;
            }
            else if (TimeUntilReaction < 0 && TimeUntilNextShot < 0 && !IsCanonMode && Charge > 0.75f)
            { 
                TakeShot();
            }
        }
        else
        {
            // Losing sight restarts the reaction delay, so the player must stay in view for
            // ReactionTime before the tank fires again.
            TimeUntilReaction = ReactionTime;
        }


        if (PlayerWentOutOfSight())
        {
            SuppressingFireCoolDown = GenerateRandomAggroTime();
        }

        if (IsAwareOfPlayer)
        {
            // Keeps aiming at the last known position for two seconds after losing sight, then
            // turns the turret straight ahead.
            if (PlayerIsCurrentlyVisible || TimePlayerLastSeen > Time.realtimeSinceStartup - 2)
            {
                SwivelRotator.AssignTarget(LastKnownPlayerPosition);
                TiltRotator.AssignTarget(LastKnownPlayerPosition);
                SwivelRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
                TiltRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            }
            else
            {
                Vector3 newPos = transform.position + transform.forward * 5;
                SwivelRotator.AssignTarget(newPos);
                TiltRotator.AssignTarget(newPos);
                SwivelRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
                TiltRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            }

            // stand still if you are close and inn attack range
            var distance_to_player = (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - transform.position).magnitude;
            // Stops within five units only while the player is visible. The return also skips the
            // chase below.
            if (PlayerIsCurrentlyVisible && distance_to_player < 5)
            {
                MapNavigatorComponent.StopMovement();
                AnimatorComponent.SetBool("IsWalking", false);
                return;
            }

            MapNavigatorComponent.SetDestination(Player.transform.position);
            AnimatorComponent.SetBool("IsWalking", true);
        }
        else
        {
            MapNavigatorComponent.StopMovement();
        }
    }

}
