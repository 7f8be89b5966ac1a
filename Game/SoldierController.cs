/*
 * Runs one soldier enemy each frame. It watches for the player, turns toward the last known
 * position, picks a standing or crouched aim through Animator bools, and fires once the aim
 * animation has settled and the shot timer has run out. Start wires the Damageable's damage and
 * death events and leaves the body in animated, non-ragdoll mode. Death switches the body to
 * ragdoll physics and spawns drops. A random wish to crouch is rerolled every 5 to 15 seconds, and
 * the capsule collider shifts while the crouch aim animations play.
 */
using UnityEngine;

public class SoldierController : EnemyController
{
    /// <summary>
    /// Real-time stamp of the last frame the player was seen. The start value of -10 lies more than
    /// 4 seconds before any realtimeSinceStartup, so the first sighting always counts as fresh.
    /// </summary>
    private float TimeAtLastAgro = -10f;
    /// <summary>
    /// Crouched aiming is used only when this and the random WantsToCrouch are both true.
    /// </summary>
    public bool WillCrouch;
    /// <summary>
    /// Destroyed when the ragdoll is switched on.
    /// </summary>
    public GameObject Weapon;
    /// <summary>
    /// Shown on death only when gore is off in the game settings.
    /// </summary>
    public GameObject SleepAnimation;

    private Animator AnimatorComponent;
    private bool WantsToCrouch;
    /// <summary>
    /// Seconds left before WantsToCrouch is rerolled; Update counts it down.
    /// </summary>
    private float TimeUntilCrouchChange;

    protected override void Start()
    {
        GenerateUniqueID();
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        Player = playerObj.GetComponentInParent<PlayerController>();
        DamageableComponent = GetComponent<Damageable>();
        // Handlers run in subscription order, so OnDeath runs before UpdateDeathStats.
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += OnDeath;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        AnimatorComponent = GetComponent<Animator>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        // Starts with the limb bodies kinematic, so the Animator rather than physics moves the
        // skeleton.
        SetRagdollEnableState(false);
        WantsToCrouch = CrouchChance();
        TimeUntilCrouchChange = CrouchTime();
    }

    private bool CrouchChance()
    {
        // Gives about a 30% chance to crouch, since any value below 0.7 means no crouch.
        if (Random.value < 0.7f)
        {
            return false;
        }

        return true;
    }

    private float CrouchTime()
    {
        // Random.value lies in 0..1, so the result is 5 to 15 seconds; for example, 0.4 gives 9.
        return Random.value * 10 + 5;
    }

    private void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        // Being hit makes the soldier aware of the player even if it never saw them.
        IsAwareOfPlayer = true;
        AnimatorComponent.SetTrigger("TakeDamage1");
    }

    private void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        // The Animator is turned off first, so it stops posing the bones before physics takes
        // over.
        AnimatorComponent.enabled = false;
        SetRagdollEnableState(true);
        GetComponent<CapsuleCollider>().enabled = false;
        SetIDAsSeed();
        GameController controller = Singleton<GlobalGameInfo>.Instance.GameControllerInstance;
        controller.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position);
        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled && SleepAnimation != null)
        {
            SleepAnimation.SetActive(true);
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns this object's own Rigidbody. That body is treated as
    /// the root and always gets the opposite settings to the limbs. While alive, the root uses
    /// gravity and is not kinematic, and the limbs are kinematic. When ragdolled, the root is
    /// frozen as kinematic and the limbs fall under gravity.
    /// </summary>
    private void SetRagdollEnableState(bool isEnabled)
    {
        Rigidbody root = GetComponent<Rigidbody>();

        if (isEnabled)
        {
            Destroy(Weapon);
        }

        var rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigidbodies)
        {
            if (isEnabled)
            {
                // Layers move to EnemyCollider only when enabling; disabling leaves them as they
                // are.
                rigidbody.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }

            if (rigidbody == root)
            {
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

    /// <summary>
    /// Scans every Animator layer. A layer sitting in ShootReady or ShootReadyCrouch past 1.2
    /// normalized time (1.2 lengths of the clip played) marks the soldier ready. A current or
    /// upcoming TakeDamage1 or Walk state on any layer returns false at once, overriding readiness
    /// found on an earlier layer.
    /// </summary>
    private bool IsReadyToShoot()
    {
        bool isReady = false;
        for (int i = 0; i < AnimatorComponent.layerCount; i++)
        {
            AnimatorStateInfo currentState = AnimatorComponent.GetCurrentAnimatorStateInfo(i);
            if (currentState.shortNameHash == Animator.StringToHash("ShootReady")
                && currentState.normalizedTime > 1.2f)
            {
                isReady = true;
            }
            if (currentState.shortNameHash == Animator.StringToHash("ShootReadyCrouch")
                && currentState.normalizedTime > 1.2f)
            {
                isReady = true;
            }

            if (currentState.shortNameHash == Animator.StringToHash("TakeDamage1"))
            {
                return false;
            }
            if (currentState.shortNameHash == Animator.StringToHash("Walk"))
            {
                return false;
            }

            // The next state is checked as well, so a transition already heading into a hit or a
            // walk blocks the shot.
            AnimatorStateInfo nextState = AnimatorComponent.GetNextAnimatorStateInfo(i);
            if (nextState.shortNameHash == Animator.StringToHash("TakeDamage1"))
            {
                return false;
            }
            if (nextState.shortNameHash == Animator.StringToHash("Walk"))
            {
                return false;
            }
        }

        return isReady;
    }

    private void TakeShot()
    {
        // The trigger is set only when the base shot actually fired.
        if (base.TakeShot())
        {
            AnimatorComponent.SetTrigger("TookShot");
        }
    }

    protected override void Update()
    {
        if (Player.IsDead() || DamageableComponent.IsDead())
        {
            return;
        }

        // While a crouch aim animation plays, the capsule centre's z follows its progress, clamped
        // at 1. Entering the crouch moves it from 0 to -0.5 (halfway gives -0.25), and leaving it
        // moves it from -0.5 back to 0.
        for (int i = 0; i < AnimatorComponent.layerCount; i++)
        {
            AnimatorStateInfo currentState = AnimatorComponent.GetCurrentAnimatorStateInfo(i);
            if (currentState.shortNameHash == Animator.StringToHash("ShootReadyCrouch"))
            {
                float normalizedTime = currentState.normalizedTime < 1 ? currentState.normalizedTime : 1;
                CapsuleCollider capsule = GetComponent<CapsuleCollider>();
                Vector3 center = capsule.center;
                center.z = -normalizedTime * 0.5f;
                capsule.center = center;
            }
            else if (currentState.shortNameHash == Animator.StringToHash("ShootUnReadyCrouch"))
            {
                float normalizedTime = currentState.normalizedTime < 1 ? currentState.normalizedTime : 1;
                CapsuleCollider capsule = GetComponent<CapsuleCollider>();
                Vector3 center = capsule.center;
                center.z = -0.5f + normalizedTime * 0.5f;
                capsule.center = center;
            }
        }
        TimeUntilCrouchChange -= Time.deltaTime;
        if (TimeUntilCrouchChange < 0)
        {
            WantsToCrouch = CrouchChance();
            TimeUntilCrouchChange = CrouchTime();
        }

        UpdatePlayerVisibility(field_of_view);
        // Alert everyone if we first notice player and haven't had a recent player sighting
        if (!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible && (TimeAtLastAgro < (Time.realtimeSinceStartup - 4f) && !IsAwareOfPlayer))
        {
            // The 4-second real-time window keeps a player flickering in and out of view from
            // raising repeated alerts.
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
        }

        if (PlayerIsCurrentlyVisible)
        {
            // Each visible frame refreshes the sighting time and the position aimed at once the
            // player hides.
            TimeAtLastAgro = Time.realtimeSinceStartup;
            IsAwareOfPlayer = true;
            LastKnownPlayerPosition = Player.transform.position;

            // Aiming starts only after the player has stayed in view for ReactionTime, because
            // TimeUntilReaction is reset on every frame without sight.
            if (TimeUntilReaction < 0)
            {
                Vector3 aimPoint = LastKnownPlayerPosition;
                aimPoint.y = this.transform.position.y;
                Vector3 aimDirection = (aimPoint - this.transform.position).normalized;
                // Turn speed grows with the facing error. Facing the target (dot 1) gives 0.5
                // degrees per frame, side-on (dot 0) gives 5.5, and facing away (dot -1) gives
                // 10.5. The sign makes it a left turn when the target lies more to the left.
                float rotateAmount = 5.5f - 5 * Vector3.Dot(this.transform.forward, aimDirection);
                if (Vector3.Dot(this.transform.right, aimDirection) < Vector3.Dot(-this.transform.right, aimDirection))
                {
                    rotateAmount = -rotateAmount;
                }
                this.transform.Rotate(new Vector3(0, rotateAmount, 0));
                AnimatorComponent.SetBool("Walking", false);
                // Only one aim bool is set at a time, and it is true only within about 25 degrees
                // of the target (dot above 0.9).
                if (WantsToCrouch && WillCrouch)
                {
                    AnimatorComponent.SetBool("TakingAimCrouching", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                    AnimatorComponent.SetBool("TakingAim", false);
                }
                else
                {
                    AnimatorComponent.SetBool("TakingAim", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                    AnimatorComponent.SetBool("TakingAimCrouching", false);
                }
            }

            TimeUntilReaction -= Time.deltaTime;

            if (TimeUntilNextShot < 0 && IsReadyToShoot() && TimeUntilReaction < 0)
            {
                TakeShot();
            }
        }
        else
        {
            // Out of sight, the soldier keeps aiming at the last known position while
            // SuppressingFireCoolDown is still positive.
            SuppressingFireCoolDown -= Time.deltaTime;

            if (SuppressingFireCoolDown > 0 && IsAwareOfPlayer)
            {
                Vector3 aimPoint = LastKnownPlayerPosition;
                aimPoint.y = this.transform.position.y;
                Vector3 aimDirection = (aimPoint - this.transform.position).normalized;
                float rotateAmount = 5.5f - 5 * Vector3.Dot(this.transform.forward, aimDirection);
                if (Vector3.Dot(this.transform.right, aimDirection) < Vector3.Dot(-this.transform.right, aimDirection))
                {
                    rotateAmount = -rotateAmount;
                }
                this.transform.Rotate(new Vector3(0, rotateAmount, 0));
                if (WantsToCrouch && WillCrouch)
                {
                    AnimatorComponent.SetBool("TakingAimCrouching", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                    AnimatorComponent.SetBool("TakingAim", false);
                }
                else
                {
                    AnimatorComponent.SetBool("TakingAim", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                    AnimatorComponent.SetBool("TakingAimCrouching", false);
                }
            }
            else
            {
                AnimatorComponent.SetBool("TakingAim", false);
                AnimatorComponent.SetBool("TakingAimCrouching", false);
            }

            // Reset so that the reaction delay starts over at the next sighting.
            TimeUntilReaction = ReactionTime;

            // Suppressing fire skips the reaction check, so shots continue at the last known
            // position.
            if (TimeUntilNextShot < 0 && IsReadyToShoot())
            {
                TakeShot();
            }
        }

        if (PlayerWentOutOfSight())
        {
            SuppressingFireCoolDown = GenerateRandomAggroTime();
        }

        if (IsLookingForPlayer())
        {
            // While searching, the shot timer is rerolled every frame, so no shot can happen until
            // the search ends and a fresh interval runs out. The path target is the player's
            // current position.
            TimeUntilNextShot = GenerateRandomShotTime();
            MapNavigatorComponent.SetDestination(Player.transform.position);
            AnimatorComponent.SetBool("Walking", true);
        }

        // Counted down after any reroll above, so next frame's check already includes this frame's
        // time.
        TimeUntilNextShot -= Time.deltaTime;
    }
}
