/*
 * Drives an enemy that, once aware of the player, walks toward them, aims its body and both guns
 * at them, and fires alternately from the left and right exit points. Start hooks the Damageable's
 * damage and death events and keeps the ragdoll off. Update handles idle sounds, visibility,
 * reaction delay, shooting and navigation each frame. Damage alerts nearby allies, makes the enemy
 * aware, and turns on heavier effects as health falls. Death switches off the animator, enables
 * the ragdoll, spawns drops and stops the rotators.
 */
using UnityEngine;

public class Stalker : EnemyController
{
    public Transform BulletExitPointLeft;

    public Transform BulletExitPointRight;

    public RotateTowards MainBodyRotator;

    public RotateTowards LeftGunRotator;

    public RotateTowards RightGunRotator;

    public GameObject Smoke;

    public GameObject Sparks;

    public GameObject Electricity;

    public MaterialChanger BustedMaterialChanger;

    protected Animator AnimatorComponent;

    /// <summary>
    /// Seconds until the next voice clip. Update counts it down and refills it with 10–20 s when
    /// aware or 10–30 s otherwise.
    /// </summary>
    protected float TimeUntilNextIdleSound = 2f;

    protected Vector3 PreviousPosition;

    // Use this for initialization
    protected override void Start()
    {
        GenerateUniqueID();

        // Shots start from the left exit point; TakeShot alternates from here.
        BulletExitPoint = BulletExitPointLeft;
        // While alive, the limbs are kinematic without gravity and their Grabbables are disabled,
        // while the root body uses gravity.
        SetRagdollEnableState(false);

        // Finds the player by the Player tag; that object or one of its parents must hold a
        // PlayerController.
        GameObject p = GameObject.FindGameObjectWithTag("Player");
        Player = p.GetComponentInParent<PlayerController>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        DamageableComponent = GetComponent<Damageable>();
        // Two handlers run on death: OnDeath for effects and the ragdoll, and UpdateDeathStats.
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += OnDeath;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;

        AnimatorComponent = GetComponent<Animator>();

        // Rotators stay off until Update first sees the player.
        MainBodyRotator.enabled = false;
        if (LeftGunRotator != null)
        {
            LeftGunRotator.enabled = false;
        }
        RightGunRotator.enabled = false;

        // Staggers enemies: the first idle sound comes within 30 s and the idle animation starts
        // at a random point, so a group is not in sync.
        TimeUntilNextIdleSound = 30 * Random.value;
        AnimatorComponent = GetComponent<Animator>();
        AnimatorComponent.Play("Idle", 0, Random.value);
    }

    /// <summary>
    /// Swaps exit points only when the base TakeShot reports that a shot was fired, so the next
    /// shot comes from the other gun.
    /// </summary>
    void TakeShot()
    {
        if (base.TakeShot())
        {
            if (BulletExitPoint == BulletExitPointLeft)
            {
                BulletExitPoint = BulletExitPointRight;
            }
            else
            {
                BulletExitPoint = BulletExitPointLeft;
            }
        }
    }

    void OnDamage()
    {
        AlertAllWithinRange(10.0f * 0.75f);
        AlertAllWithinVisibleRange();

        // Effects build up as health falls: smoke below 80%, sparks below 60%, electricity below
        // 40% and the busted material below 20%. Example: 30 of 100 health gives 0.3, which turns
        // on smoke, sparks and electricity.
        if ((float)DamageableComponent.GetCurrentHealth() / (float)DamageableComponent.MaxHealth < 0.8f)
        {
            Smoke.SetActive(true);
        }

        if ((float)DamageableComponent.GetCurrentHealth() / (float)DamageableComponent.MaxHealth < 0.6f)
        {
            Sparks.SetActive(true);
        }

        if ((float)DamageableComponent.GetCurrentHealth() / (float)DamageableComponent.MaxHealth < 0.4f)
        {
            Electricity.SetActive(true);
        }

        if ((float)DamageableComponent.GetCurrentHealth() / (float)DamageableComponent.MaxHealth < 0.2f)
        {
            BustedMaterialChanger.ChangeMaterial();
        }

        // The aggro clip plays only on the hit that first makes the enemy aware.
        if (IsAwareOfPlayer == false)
        {
            AudioClip agroSound = AgroSounds[UnityEngine.Random.Range(0, AgroSounds.Length)];
            VoiceAudio.PlayOneShot(agroSound);
        }
        // Each hit jolts the body with RotateBy(8) or RotateBy(-8), with equal chance.
        if (UnityEngine.Random.value > 0.5)
        {
            MainBodyRotator.RotateBy(8.0f);
        }
        else
        {
            MainBodyRotator.RotateBy(-8.0f);
        }

        IsAwareOfPlayer = true;
    }

    void OnDeath()
    {
        AlertAllWithinRange(10.0f * 0.75f);
        AlertAllWithinVisibleRange();

        // The animator is switched off before the ragdoll is enabled, so it stops driving the bone
        // transforms.
        AnimatorComponent.enabled = false;
        SetRagdollEnableState(true);

        // The capsule collider is switched off once the ragdoll takes over.
        GetComponent<CapsuleCollider>().enabled = false;

        SetIDAsSeed();
        GlobalGameInfo.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);

        MainBodyRotator.enabled = false;
        if (LeftGunRotator != null)
        {
            LeftGunRotator.enabled = false;
        }
        RightGunRotator.enabled = false;

        // Death shows every damage effect, however much health was left.
        Electricity.SetActive(true);
        Sparks.SetActive(true);
        Smoke.SetActive(true);
        BustedMaterialChanger.ChangeMaterial();
    }

    /// <summary>
    /// The root Rigidbody is always set opposite to every child body. Example: true makes the root
    /// kinematic without gravity, makes the children dynamic with gravity, and enables the
    /// Grabbables.
    /// </summary>
    void SetRagdollEnableState(bool isEnabled)
    {
        var grabbables = gameObject.GetComponentsInChildren<Grabbable>();
        foreach (Grabbable g in grabbables)
        {
            g.Disabled = !isEnabled;
        }
        
        Rigidbody rootRoot = GetComponent<Rigidbody>();
        
        if (isEnabled)
        {
            // On enable, every descendant, this object included, moves to the EnemyCollider layer;
            // disabling does not restore the old layers.
            foreach (var t in GetComponentsInChildren<Transform>())
            {
                t.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }   
        }
        

        foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
        {
            if (rb == rootRoot)
            {
                rb.useGravity = !isEnabled;
                rb.isKinematic = isEnabled;
            }
            else
            {
                rb.useGravity = isEnabled;
                rb.isKinematic = !isEnabled;
            }
        }
    }

    // Update is called once per frame
	protected override void Update()
    {
        // Computed before the early return, so PreviousPosition stays current even while dead.
        Vector3 deltaTravel = transform.position - PreviousPosition;
        float travelMagnitude = deltaTravel.magnitude;
        float currentFacingDot = Vector3.Dot(deltaTravel.normalized, transform.forward);
        PreviousPosition = transform.position;
        
        // While unaware, the reaction timer is held at its full value, so it only counts down once
        // the player is noticed.
        if (IsAwareOfPlayer == false)
        {
            TimeUntilReaction = ReactionTime * reactionModifier;
        }

        if (TimeUntilNextIdleSound < 0)
        {
            if (IsAwareOfPlayer)
            {
                TimeUntilNextIdleSound = 10 + UnityEngine.Random.value * 10;
                AudioClip idleSound = AngryIdleSounds[UnityEngine.Random.Range(0, AngryIdleSounds.Length)];
                VoiceAudio.PlayOneShot(idleSound);
            }
            else
            {
                TimeUntilNextIdleSound = 10 + UnityEngine.Random.value * 20;
                AudioClip idleSound = IdleSounds[UnityEngine.Random.Range(0, IdleSounds.Length)];
                VoiceAudio.PlayOneShot(idleSound);
            }   
        }

        // When either side is dead, the enemy stops walking and returns before any timer counts
        // down.
        if (Player.IsDead() || DamageableComponent.IsDead())
        {
            AnimatorComponent.SetBool("IsWalking", false);
            MapNavigatorComponent.StopMovement();
            return;
        }

        TimeUntilNextIdleSound -= Time.deltaTime;

        TimeUntilNextShot -= Time.deltaTime;
        // Unit vector from the active gun's exit point to the player, used for the aim check
        // below.
        Vector3 p = Player.transform.position - BulletExitPoint.transform.position;
        float m = p.magnitude;
        p = p / m;

        UpdatePlayerVisibility(field_of_view);
        // First sight of the player alerts others within 7.5 units and others in view.
        if (IsAwareOfPlayer == false && PlayerIsCurrentlyVisible == true)
        {
            AlertAllWithinRange(10.0f * 0.75f);
            AlertAllWithinVisibleRange();

            IsAwareOfPlayer = true;
            LastKnownPlayerPosition = Player.transform.position;
        }


        if (IsAwareOfPlayer == true && PlayerIsCurrentlyVisible == true)
        {
            // While the player is in view, the idle timer is held at 2–4 s.
            TimeUntilNextIdleSound = 2.0f + Random.value * 2.0f;
            // Once the player is seen, the field of view is widened to 1.0 and is not narrowed
            // again here.
            field_of_view = 1.0f;

            LastKnownPlayerPosition = Player.transform.position;

            TimeUntilReaction -= Time.deltaTime;

            // Fires only when the cooldown and the reaction delay have both run out and the active
            // gun points within about 18 degrees of the player (dot above 0.95).
            if (TimeUntilNextShot < 0.0f && TimeUntilReaction < 0.0f)
            {
                if (Vector3.Dot(BulletExitPoint.transform.forward, p) > 0.95f)
                {
                    TakeShot();
                }
            }

            MainBodyRotator.enabled = true;
            LeftGunRotator.enabled = true;
            RightGunRotator.enabled = true;

            MainBodyRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            LeftGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            RightGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;

            MainBodyRotator.AssignTarget(Player.transform.position);
            LeftGunRotator.AssignTarget(Player.transform.position);
            RightGunRotator.AssignTarget(Player.transform.position);
        }
        else
        {
            // Out of sight, all rotators turn back toward their original facing.
            MainBodyRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
            LeftGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
            RightGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
        }

        // Awareness is never reset here, so an aware enemy keeps heading for the player's current
        // position even when the player is out of sight.
        if (IsAwareOfPlayer == true)
        {
            AnimatorComponent.SetBool("IsWalking", true);

            // Horizontal offset from the player to the enemy, taken at the player's height.
            Vector3 target = new Vector3(transform.position.x, Player.transform.position.y, transform.position.z) - Player.transform.position;
            
            float m2 = target.magnitude;
            // Closer than 4 units, the enemy backs off to a point 3 units from the player along
            // the same line. Example: at 2 units away it walks 1 unit further out.
            if (m2 < 4.0f)
            {
                target = target / m2;
                Vector3 retreatPoint = Player.transform.position + target * 3.0f;
                MapNavigatorComponent.SetDestination(retreatPoint);
            }
            else
            {
                MapNavigatorComponent.SetDestination(Player.transform.position);
            }
        }
        else
        {
            AnimatorComponent.SetBool("IsWalking", false);
        }

        
    }
}
