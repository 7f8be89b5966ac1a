/*
 * Drives a security-bot enemy that shields itself at range, shoots when it has a clear shot, and
 * leaps onto the player up close. Start wires damage and death handlers and builds the ground and
 * player layer masks that Update uses for landing and hit tests. Update runs the per-frame state:
 * animator layer fade, shield spring animation, shooting, head tracking and the walk, turn, leap
 * and land cycle. Leap and JumpReady are public entry points that start the jump's physics and
 * sounds, and OnDeath hands the body over to SetRagdollEnableState.
 */
using System;
using UnityEngine;

public class LobbySecurityBot : EnemyController
{
	
    public Transform GunExitPoint;

    /// <summary>
    /// Target uniform scale of the raised shield; while lowering, the shield shrinks toward 70% of
    /// this and is hidden once below it.
    /// </summary>
    public float ShieldSize = 1.1f;

    public RotateTowards SwivelRotator;

    public RotateTowards TiltRotator;

    public Transform LeftEye;

   
    public Transform RightEye;

    public GameObject SmokeEffect;

   
    public GameObject ElectricityEffect;

  
    public AudioClip[] JumpReadySounds;

    public AudioClip[] JumpScreams;

    public AudioClip ShieldUp;

    public AudioClip ShieldDown;

 
    public AvatarMask TopHalfAnimationMask;

    public GameObject Shield;

    /// <summary>
    /// Layer 1's weight fades toward 0 while this is true and toward 1 while false, at 5 per
    /// second, so a full fade takes 0.2 s.
    /// </summary>
    private Animator AnimatorComponent;

    private bool MaskActive;

    /// <summary>
    /// Set when the Leap trigger fires or Leap runs, and cleared only on landing; blocks shooting
    /// and forces the shield down.
    /// </summary>
    private bool Leaping;

    /// <summary>
    /// True from Leap until the ground box check in Update succeeds or the player dies.
    /// </summary>
    private bool InAir;

    /// <summary>
    /// Counts up only while InAir; the landing check waits until this exceeds 0.25 s so the ground
    /// under the launch point is not detected immediately.
    /// </summary>
    private float TimeInAir;

    private Rigidbody MasterRigidBody;

    private int OnGroundColliderMask;

    private int PlayerColliderMask;

    /// <summary>
    /// Limits a leap to one hit on the player; cleared on landing.
    /// </summary>
    private bool HasDeltDamageThisLeap;

    /// <summary>
    /// Starts at negative infinity so the two-second tracking grace in Update cannot apply before
    /// the first sighting.
    /// </summary>
    private float TimePlayerLastSeen = float.NegativeInfinity;

    /// <summary>
    /// Starts at 10 so the 0.75 s landing cooldowns on shooting and leaping are already met at
    /// spawn.
    /// </summary>
    private float TimeSinceLanding = 10f;

    /// <summary>
    /// Holds last frame's ShieldActive so Update can detect the frame the shield is switched on or
    /// off.
    /// </summary>
    private bool ShieldActivePrevious = true;

    private bool ShieldActive = true;

    /// <summary>
    /// Acts as the shield's scale velocity in a damped spring: it decays at 5 per second and is
    /// pulled toward the target scale with a stiffness of 300.
    /// </summary>
    private float ShieldGrowthRate;

    /// <summary>
    /// Only silences the ShieldUp and ShieldDown sounds; the shield's show, hide and scaling still
    /// run.
    /// </summary>
    private bool ShieldSmashed;

    /// <summary>
    /// Counts how long the shield object has been active; shots wait until it passes 0.5 s.
    /// </summary>
    private float TimeSinceShieldUp;

    public void SmashShield()
    {
        ShieldSmashed = true;
    }

   
    /// <summary>
    /// Runs each time TiltRotator finishes a rotation, as subscribed in Start, so shots leave from
    /// the gun's current pose.
    /// </summary>
    public void AssignExitPoint()
    {
        BulletExitPoint.position = GunExitPoint.position;
        BulletExitPoint.rotation = GunExitPoint.rotation;
    }

    private void SetAnimMask(bool active)
    {
        MaskActive = active;
    }

    protected override void Start()
    {
        GenerateUniqueID();
        GameObject gameObject = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.gameObject;
        Player = gameObject.GetComponentInParent<PlayerController>();
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponentInChildren<Animator>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        MasterRigidBody = GetComponent<Rigidbody>();
        SetRagdollEnableState(false);
        TiltRotator.OnCompleteRotation += AssignExitPoint;
        AnimatorComponent.SetTrigger("UnFold");
        // Landing hits count against the MapPathSolid, MapPathInvisible and Default layers; the
        // leap hit tests only PlayerDamageCollider.
        OnGroundColliderMask = 1 << LayerMask.NameToLayer("MapPathSolid") | 1 << LayerMask.NameToLayer("MapPathInvisible") | 1 << LayerMask.NameToLayer("Default");
        PlayerColliderMask = 1 << LayerMask.NameToLayer("PlayerDamageCollider");
    }

    /// <summary>
    /// Disabled (alive): the root body stays dynamic with gravity, its sphere collider on and
    /// rotation frozen, while child bodies are kinematic without gravity. Enabled (ragdoll): every
    /// transform moves to the EnemyCollider layer, the FixedJoint links to the root body, the root
    /// drops its collider, gravity and constraints, and child bodies become dynamic with gravity.
    /// Grabbable parts can be grabbed only in ragdoll mode.
    /// </summary>
    private void SetRagdollEnableState(bool isEnabled)
    {
        foreach (Grabbable grabbable in gameObject.GetComponentsInChildren<Grabbable>())
        {
            grabbable.Disabled = !isEnabled;
        }
        if (isEnabled)
        {
            foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>())
            {
                transform.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }
        FixedJoint componentInChildren = GetComponentInChildren<FixedJoint>();
        if (isEnabled)
        {
            componentInChildren.connectedBody = MasterRigidBody;
        }
        foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>())
        {
            if (rigidbody == MasterRigidBody)
            {
                SphereCollider sphereCollider = rigidbody.gameObject.GetComponent<SphereCollider>();
                if (isEnabled)
                {
                    sphereCollider.enabled = false;
                    rigidbody.constraints = RigidbodyConstraints.None;
                }
                else
                {
                    sphereCollider.enabled = true;
                    rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                }
                rigidbody.useGravity = !isEnabled;
                rigidbody.isKinematic = false;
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
        // Damage effects only switch on: with MaxHealth 10, health 5 shows electricity, and health
        // 2 shows electricity and smoke.
        if (DamageableComponent.GetCurrentHealth() < (float)DamageableComponent.MaxHealth * 0.6f)
        {
            ElectricityEffect.SetActive(true);
        }
        if (DamageableComponent.GetCurrentHealth() < (float)DamageableComponent.MaxHealth * 0.3f)
        {
            SmokeEffect.SetActive(true);
        }
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MakeAwareOfPlayer();
    }

    private void OnDeath()
    {
        // Destroys a shield that is still alive by dealing it 999 damage, so it cannot outlive the
        // bot.
        Damageable componentInChildren = Shield.GetComponentInChildren<Damageable>();
        if (componentInChildren != null)
        {
            componentInChildren.TakeDamage(999);
        }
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

   
    public void JumpReady()
    {
        if (JumpReadySounds.Length != 0)
        {
            AudioClip clip = JumpReadySounds[UnityEngine.Random.Range(0, JumpReadySounds.Length)];
            VoiceAudio.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Launches toward the player's flattened direction at 5 horizontally and 5 upward; with the
    /// player 3 along x and 4 along z away, the direction is (0.6, 0, 0.8), giving a velocity of
    /// (3, 5, 4). The navigator is first released to physics so it does not override the velocity.
    /// </summary>
    public void Leap()
    {
        MapNavigatorComponent.SetPhysicsFree();
        Leaping = true;
        InAir = true;
        Vector3 toPlayer = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - transform.position;
        toPlayer.y = 0f;
        toPlayer.Normalize();
        MasterRigidBody.velocity = toPlayer * 5f + Vector3.up * 5f;
        if (JumpScreams.Length != 0)
        {
            AudioClip clip = JumpScreams[UnityEngine.Random.Range(0, JumpScreams.Length)];
            VoiceAudio.PlayOneShot(clip);
        }
    }

    protected override void Update()
    {
        if (MaskActive)
        {
            AnimatorComponent.SetLayerWeight(1, Mathf.Clamp01(AnimatorComponent.GetLayerWeight(1) - Time.deltaTime * 5f));
        }
        else
        {
            AnimatorComponent.SetLayerWeight(1, Mathf.Clamp01(AnimatorComponent.GetLayerWeight(1) + Time.deltaTime * 5f));
        }
        // The mask fade above still runs after death; everything below does not.
        if (DamageableComponent.IsDead())
        {
            return;
        }
        // With the player dead the bot stops, and a bot caught mid-air is told to land so its
        // animation does not stay in the jump pose.
        if (Player.IsDead())
        {
            MapNavigatorComponent.StopMovement();
            AnimatorComponent.SetBool("IsWalking", false);
            if (InAir)
            {
                AnimatorComponent.SetTrigger("Land");
                InAir = false;
            }
            return;
        }
        TimeUntilNextShot -= Time.deltaTime;
        if (InAir)
        {
            TimeInAir += Time.deltaTime;
        }
        else
        {
            TimeInAir = 0f;
        }
        // Both eyes are tested only when the player is visible, and leaping requires both to see
        // the player.
        bool leftEyeSeesPlayer = false;
        bool rightEyeSeesPlayer = false;
        UpdatePlayerVisibility(field_of_view);
        Vector3 toPlayer = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - transform.position;
        Vector3 flatToPlayer = toPlayer;
        flatToPlayer.y = 0f;
        flatToPlayer.Normalize();
        if (PlayerIsCurrentlyVisible)
        {
            leftEyeSeesPlayer = CheckIfPlayerIsVisibleFrom(LeftEye.position);
            rightEyeSeesPlayer = CheckIfPlayerIsVisibleFrom(RightEye.position);
        }
        float magnitude = toPlayer.magnitude;
        // The landing cooldown restarts whenever the bot is leaping or airborne and counts up only
        // while grounded.
        if (!Leaping && !InAir)
        {
            TimeSinceLanding += Time.deltaTime;
        }
        else
        {
            TimeSinceLanding = 0f;
        }
        ShieldActivePrevious = ShieldActive;
        // The shield is wanted only beyond 4.5 units and when not leaping. Close range, where
        // leaps start, always drops it.
        if (magnitude > 4.5f && !Leaping)
        {
            ShieldActive = true;
        }
        else
        {
            ShieldActive = false;
        }
        // On the frame the shield is raised, the spring starts from rest. On the frame it is
        // lowered, the spring gets a kick of 20, making the shield swell briefly before it
        // shrinks.
        if (!ShieldActivePrevious && ShieldActive)
        {
            ShieldGrowthRate = 0f;
        }
        else if (ShieldActivePrevious && !ShieldActive)
        {
            ShieldGrowthRate = 20f;
        }
        if (Shield.activeSelf)
        {
            TimeSinceShieldUp += Time.deltaTime;
        }
        else
        {
            TimeSinceShieldUp = 0f;
        }
        if (ShieldActive)
        {
            if (!Shield.activeSelf)
            {
                Shield.SetActive(true);
                if (!ShieldSmashed)
                {
                    VoiceAudio.PlayOneShot(ShieldUp);
                }
            }
            Vector3 localScale = Shield.transform.localScale;
            // Example with ShieldSize 1.1, scale 0.77, rate 0 and a 0.02 s frame: rate becomes
            // (1.1 - 0.77) * 0.02 * 300 = 1.98, and scale grows by 1.98 * 0.02 to about 0.81.
            ShieldGrowthRate = ShieldGrowthRate - ShieldGrowthRate * Time.deltaTime * 5f + (ShieldSize - localScale.x) * Time.deltaTime * 300f;
            Shield.transform.localScale = new Vector3(localScale.x + ShieldGrowthRate * Time.deltaTime, localScale.x + ShieldGrowthRate * Time.deltaTime, localScale.x + ShieldGrowthRate * Time.deltaTime);
        }
        else if (Shield.activeSelf)
        {
            Vector3 localScale2 = Shield.transform.localScale;
            ShieldGrowthRate = ShieldGrowthRate - ShieldGrowthRate * Time.deltaTime * 5f + (ShieldSize * 0.7f - localScale2.x) * Time.deltaTime * 300f;
            Shield.transform.localScale = new Vector3(localScale2.x + ShieldGrowthRate * Time.deltaTime, localScale2.x + ShieldGrowthRate * Time.deltaTime, localScale2.x + ShieldGrowthRate * Time.deltaTime);
            // This tests the scale read before this frame's step. Once it is under 70% of
            // ShieldSize, the shield is snapped to exactly that size and hidden, so the next raise
            // starts there.
            if (localScale2.x < ShieldSize * 0.7f && Shield.activeSelf)
            {
                Shield.transform.localScale = new Vector3(ShieldSize * 0.7f, ShieldSize * 0.7f, ShieldSize * 0.7f);
                Shield.SetActive(false);
                if (!ShieldSmashed)
                {
                    VoiceAudio.PlayOneShot(ShieldDown);
                }
            }
        }
        if (PlayerIsCurrentlyVisible)
        {
            // Uses real time since startup, which the two-second tracking grace below compares
            // against.
            TimePlayerLastSeen = Time.realtimeSinceStartup;
            MakeAwareOfPlayer();
            LastKnownPlayerPosition = Player.transform.position;
            TimeUntilReaction -= Time.deltaTime;
            // A shot needs every gate at once: reaction delay used up, shot timer elapsed, more
            // than 5.5 units away, not leaping, landed over 0.75 s ago and shield up over 0.5 s.
            if (TimeUntilReaction < 0f && TimeUntilNextShot < 0f && magnitude > 5.5f && !Leaping && TimeSinceLanding > 0.75f && TimeSinceShieldUp > 0.5f)
            {
                TakeShot();
            }
        }
        else
        {
            // Losing sight restarts the full reaction delay, so each new sighting waits the whole
            // ReactionTime again.
            TimeUntilReaction = ReactionTime;
        }
        if (IsAwareOfPlayer)
        {
            // The head keeps aiming at the last known position for 2 s after the player leaves
            // view, then the rotators relax.
            if (PlayerIsCurrentlyVisible || TimePlayerLastSeen > Time.realtimeSinceStartup - 2f)
            {
                SetAnimMask(true);
                SwivelRotator.AssignTarget(LastKnownPlayerPosition);
                TiltRotator.AssignTarget(LastKnownPlayerPosition);
                SwivelRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
                TiltRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            }
            else
            {
                SetAnimMask(false);
                SwivelRotator.CurrentRotationMode = RotateTowards.RotatorMode.Relax;
                TiltRotator.CurrentRotationMode = RotateTowards.RotatorMode.Relax;
            }
            if (!Leaping)
            {
                // Close engagement: turn toward the player at 3.14 radians per second. The walk
                // animation plays until facing within a dot of 0.95, about 18 degrees. Only then,
                // and 0.75 s after the last landing, does the Leap trigger fire.
                if (PlayerIsCurrentlyVisible && leftEyeSeesPlayer && rightEyeSeesPlayer && magnitude < 4.5f)
                {
                    transform.forward = Vector3.RotateTowards(transform.forward, flatToPlayer, 3.14f * Time.deltaTime, 0f);
                    if (Vector3.Dot(transform.forward, flatToPlayer) < 0.95f)
                    {
                        AnimatorComponent.SetBool("IsWalking", true);
                        MapNavigatorComponent.StopMovement();
                    }
                    else
                    {
                        AnimatorComponent.SetBool("IsWalking", false);
                        MapNavigatorComponent.StopMovement();
                        if (TimeSinceLanding > 0.75f)
                        {
                            AnimatorComponent.SetTrigger("Leap");
                            Leaping = true;
                            TimeSinceLanding = 0f;
                        }
                    }
                    return;
                }
                // Otherwise the navigator chases the player's actual position, not
                // LastKnownPlayerPosition.
                MapNavigatorComponent.SetDestination(Player.transform.position);
                AnimatorComponent.SetBool("IsWalking", true);
                return;
            }
            // While leaping but before Leap has launched the body, the bot holds still and keeps
            // turning toward the player.
            if (!InAir)
            {
                transform.forward = Vector3.RotateTowards(transform.forward, flatToPlayer, 3.14f * Time.deltaTime, 0f);
                MapNavigatorComponent.StopMovement();
            }
            else if (!HasDeltDamageThisLeap && Physics.CheckSphere(transform.position + transform.forward * 0.1f, 0.3f, PlayerColliderMask))
            {
                HasDeltDamageThisLeap = true;
                Damageable playerHealth = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.gameObject.GetComponent<Damageable>();
                bool wasAlive = !playerHealth.IsDead();
                playerHealth.TakeDamage(1);
                if (wasAlive && playerHealth.IsDead())
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.KANi);
                }
            }
            // A thin box just under the body, against the ground layers, ends the leap and clears
            // all leap state for the next one.
            if (TimeInAir > 0.25f && Physics.CheckBox(transform.position + new Vector3(0f, -0.11f, 0f), new Vector3(0.11f, 0.12f, 0.11f), Quaternion.identity, OnGroundColliderMask))
            {
                AnimatorComponent.SetTrigger("Land");
                InAir = false;
                Leaping = false;
                HasDeltDamageThisLeap = false;
                MapNavigatorComponent.StopMovement();
            }
        }
        else
        {
            MapNavigatorComponent.StopMovement();
        }
    }
}
