/*
 * Runs one soldier enemy that has a magazine, varied idles and a range limit. Each Update checks
 * for death, shifts the crouch collider, rerolls crouching, and refreshes visibility and range. It
 * then takes one of three paths: reloading when the shot count runs out, aiming and firing while
 * the player is visible, or suppressing fire at the last known position after losing sight. The
 * soldier walks toward the player while searching, or when aware but out of range, and stops
 * otherwise. Death swaps the animated body for a ragdoll.
 */
using UnityEngine;

public class SoldierControllerReworked : EnemyController
{
    /// <summary>
    /// Shots per magazine. A value of 0 or less turns reloading off, because NeedsToReload then
    /// stays false.
    /// </summary>
    public int ReloadAfterShots;
    /// <summary>
    /// Counts down on each fired shot; Start and FinishReloading refill it.
    /// </summary>
    int ShotsRemainingUntilReload;
    public AudioClip ReloadSound;

    protected float TimeAtLastAgro = -10f;
    /// <summary>
    /// Saved in Start so that FinishReloading can restore the field of view after a reload narrows
    /// it to 1.
    /// </summary>
    float OriginalFov;
    /// <summary>
    /// Compared against squared distance, so the default 10000 means 100 units.
    /// </summary>
    public float MaxSquareDistanceToPlayer = 10000;

    /// <summary>
    /// Starts at 10, above any index Random.Range(1, 5) can return, so the first idle pick is never
    /// shifted.
    /// </summary>
    protected int PreviousIdleIndex = 1 + 9;

    public bool WillCrouch;
    public GameObject Weapon;
    public GameObject SleepAnimation;

    protected Animator AnimatorComponent;
    private bool WantsToCrouch;
    private float TimeUntilCrouchChange;

    /// <summary>
    /// While true, IsReadyToShoot returns false; only SetInPain changes it.
    /// </summary>
    protected bool IsInPain;

    /// <summary>
    /// Last frame's range result, used for the range margin in Update.
    /// </summary>
    protected bool WasCloseEnoughToShootLastFrame;

    protected bool IgnoresFriends;

    public void PlayReloadSound()
    {
        // Does nothing when either the clip or the voice source is missing.
        if (ReloadSound == null || VoiceAudio == null)
        {
            return;
        }

        VoiceAudio.PlayOneShot(ReloadSound);
    }

    public void SetInPain(int pain)
    {
        // Any nonzero value, including a negative one, means in pain.
        if (pain == 0)
        {
            IsInPain = false;
        }
        else
        {
            IsInPain = true;
        }
    }

    protected bool NeedsToReload
    {
        get
        {
            // Example: with ReloadAfterShots at 6, the soldier has 6 shots after Start. After the
            // sixth fired TakeShot the count is 0, and this stays true until FinishReloading
            // refills it.
            return ReloadAfterShots > 0 && (ShotsRemainingUntilReload <= 0);
        }
    }

    protected override void Start()
    {
        GenerateUniqueID();
        OriginalFov = field_of_view;
        ShotsRemainingUntilReload = ReloadAfterShots;
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        Player = playerObj.GetComponentInParent<PlayerController>();
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDamageHandler += OnDamage;
        // UpdateDeathStats is subscribed first, so it runs before OnDeath.
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponent<Animator>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        SetRagdollEnableState(false);
        WantsToCrouch = CrouchChance();
        TimeUntilCrouchChange = CrouchTime();
        PlayRandomIdleAnim();
    }

    /// <summary>
    /// Picks among Idle1 to Idle5 without repeating the last one. Random.Range(1, 5) yields 1 to 4,
    /// and any pick at or above the previous index shifts up by one. With a previous index of 2,
    /// the picks 1, 2, 3, 4 become 1, 3, 4, 5.
    /// </summary>
    public void PlayRandomIdleAnim()
    {
        int idleIndex = Random.Range(1, 5);
        if (idleIndex >= PreviousIdleIndex)
        {
            idleIndex++;
        }

        AnimatorComponent.SetTrigger("Idle" + idleIndex);
        PreviousIdleIndex = idleIndex;
    }

    private bool CrouchChance()
    {
        // Gives about a 30% chance to crouch.
        if (Random.value < 0.7f)
        {
            return false;
        }

        return true;
    }

    private float CrouchTime()
    {
        // Returns 5 to 15 seconds.
        return Random.value * 10 + 5;
    }

    public override void MakeAwareOfPlayer()
    {
        base.MakeAwareOfPlayer();
        // Fetches the Animator here so the call works even before Start has cached it.
        if (AnimatorComponent == null)
        {
            AnimatorComponent = GetComponent<Animator>();
        }
        AnimatorComponent.SetBool("IsAwareOfPlayer", true);
    }

    private void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        IsAwareOfPlayer = true;
        AnimatorComponent.SetBool("IsAwareOfPlayer", true);
        // Picks one of two hit reactions with equal odds.
        if (Random.value < 0.5f)
        {
            AnimatorComponent.SetTrigger("TakeDamage1");
        }
        else
        {
            AnimatorComponent.SetTrigger("TakeDamage2");
        }
    }

    private void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MapNavigatorComponent.StopMovement();
        AnimatorComponent.enabled = false;
        // Inactive children are included (the true argument). Each resetter runs after the
        // Animator is off and before the ragdoll bodies go dynamic.
        TransformResetter[] resetters = gameObject.GetComponentsInChildren<TransformResetter>(true);
        foreach (TransformResetter resetter in resetters)
        {
            resetter.ResetTransform();
        }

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
    /// Grabbable parts are disabled while alive and enabled once ragdolled. When enabling, every
    /// child transform, not just each body, moves to the EnemyCollider layer. The root Rigidbody
    /// always gets the opposite gravity and kinematic settings to the limb bodies.
    /// </summary>
    private void SetRagdollEnableState(bool isEnabled)
    {
        Grabbable[] grabbables = gameObject.GetComponentsInChildren<Grabbable>();
        foreach (Grabbable grabbable in grabbables)
        {
            grabbable.Disabled = !isEnabled;
        }

        Rigidbody root = GetComponent<Rigidbody>();

        if (isEnabled)
        {
            Destroy(Weapon);
        }

        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        if (isEnabled)
        {
            foreach (Transform childTransform in transforms)
            {
                childTransform.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }

        var rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (var rigidbody in rigidbodies)
        {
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
    /// Pain returns false before any Animator check. Readiness comes from ShootReadyPistol or
    /// ShootReadyCrouch past 1.2 normalized time, FirePistol past 0.1 (so another shot can follow
    /// during the fire animation), or Reload past 0.95. A current or next TakeDamage1, TakeDamage2
    /// or WalkPistol state on any layer returns false at once.
    /// </summary>
    protected override bool IsReadyToShoot()
    {
        if (IsInPain)
        {
            return false;
        }

        bool isReady = false;
        for (int i = 0; i < AnimatorComponent.layerCount; i++)
        {
            AnimatorStateInfo currentState = AnimatorComponent.GetCurrentAnimatorStateInfo(i);
            if (currentState.shortNameHash == Animator.StringToHash("ShootReadyPistol")
                && currentState.normalizedTime > 1.2f)
            {
                isReady = true;
            }
            if (currentState.shortNameHash == Animator.StringToHash("FirePistol")
                && currentState.normalizedTime > 0.1f)
            {
                isReady = true;
            }
            if (currentState.shortNameHash == Animator.StringToHash("ShootReadyCrouch")
                && currentState.normalizedTime > 1.2f)
            {
                isReady = true;
            }
            if (currentState.shortNameHash == Animator.StringToHash("Reload")
                && currentState.normalizedTime > 0.95f)
            {
                isReady = true;
            }

            if (currentState.shortNameHash == Animator.StringToHash("TakeDamage1"))
            {
                return false;
            }
            if (currentState.shortNameHash == Animator.StringToHash("TakeDamage2"))
            {
                return false;
            }
            if (currentState.shortNameHash == Animator.StringToHash("WalkPistol"))
            {
                return false;
            }

            AnimatorStateInfo nextState = AnimatorComponent.GetNextAnimatorStateInfo(i);
            if (nextState.shortNameHash == Animator.StringToHash("TakeDamage1"))
            {
                return false;
            }
            if (nextState.shortNameHash == Animator.StringToHash("TakeDamage2"))
            {
                return false;
            }
            if (nextState.shortNameHash == Animator.StringToHash("WalkPistol"))
            {
                return false;
            }
        }

        return isReady;
    }

    protected override bool TakeShot()
    {
        // The count drops only for a shot that the base class actually fired.
        bool tookShot = base.TakeShot();
        if (tookShot)
        {
            ShotsRemainingUntilReload--;
            AnimatorComponent.SetTrigger("Fire");
        }
        return tookShot;
    }

    /// <summary>
    /// Refills the magazine, clears any pending Reload trigger so it does not fire again, and
    /// restores the field of view that was narrowed during the reload.
    /// </summary>
    public void FinishReloading()
    {
        ShotsRemainingUntilReload = ReloadAfterShots;
        AnimatorComponent.ResetTrigger("Reload");
        field_of_view = OriginalFov;
    }

    protected override void Update()
    {
        if (Player.IsDead() || DamageableComponent.IsDead())
        {
            // Besides stopping, this also halts movement and the walk animation after either
            // death.
            MapNavigatorComponent.StopMovement();
            AnimatorComponent.SetBool("IsWalking", false);
            return;
        }

        // The capsule centre's z follows crouch animation progress, clamped at 1. ShootReadyCrouch
        // moves it from 0 to -0.5, and ShootUnReadyCrouch moves it from 0.5 to 0 (halfway gives
        // 0.25).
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
                center.z = 0.5f - normalizedTime * 0.5f;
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

        // Distance is taken to the player from GlobalGameInfo and kept squared, which avoids a
        // square root.
        float sqrDistanceToPlayer = (transform.position - Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position).sqrMagnitude;
        bool isCloseEnoughToShoot = sqrDistanceToPlayer < MaxSquareDistanceToPlayer;
        // Once in range, the soldier stays in range until the squared distance passes the limit
        // plus 16. With the default of 10000 that is 10016, about 100.08 units.
        if (!isCloseEnoughToShoot && WasCloseEnoughToShootLastFrame)
        {
            // This is to fix a stuttering issue with the soldier standing still then walking back and forth
            isCloseEnoughToShoot = sqrDistanceToPlayer < (MaxSquareDistanceToPlayer + 16);
        }

        // Alert everyone if we first notice player and haven't had a recent player sighting
        if (!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible && (TimeAtLastAgro < (Time.realtimeSinceStartup - 4f) && !IsAwareOfPlayer))
        {
            // The 4-second real-time window keeps a flickering sighting from raising repeated
            // alerts.
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
        }

        // Reloading takes priority over aiming. The soldier keeps its ready pose, still tracks a
        // visible player, and triggers Reload once the animation state allows a shot.
        if (NeedsToReload)
        {
            // This narrow value is passed to UpdatePlayerVisibility on the following frames until
            // FinishReloading restores it.
            field_of_view = 1f;
            AnimatorComponent.SetBool("IsReady", true);
            if (PlayerIsCurrentlyVisible)
            {
                LastKnownPlayerPosition = Player.transform.position;
            }
            if (IsReadyToShoot())
            {
                AnimatorComponent.SetTrigger("Reload");
            }
        }
        else if (PlayerIsCurrentlyVisible)
        {
            TimeAtLastAgro = Time.realtimeSinceStartup;
            IsAwareOfPlayer = true;
            AnimatorComponent.SetBool("IsAwareOfPlayer", true);
            LastKnownPlayerPosition = Player.transform.position;

            // Aiming also needs the player in range; out of range, the walking branch below takes
            // over.
            if (TimeUntilReaction < 0 && isCloseEnoughToShoot)
            {
                Vector3 aimPoint = LastKnownPlayerPosition;
                aimPoint.y = this.transform.position.y;
                Vector3 aimDirection = (aimPoint - this.transform.position).normalized;
                // Turn rate runs from 0.5 degrees per frame when facing the target up to 10.5 when
                // facing away, turning left when the target lies more to the left.
                float rotateAmount = 5.5f - 5 * Vector3.Dot(this.transform.forward, aimDirection);
                if (Vector3.Dot(this.transform.right, aimDirection) < Vector3.Dot(-this.transform.right, aimDirection))
                {
                    rotateAmount = -rotateAmount;
                }
                this.transform.Rotate(new Vector3(0, rotateAmount, 0));
                AnimatorComponent.SetBool("IsWalking", false);
                // A soldier inclined to crouch holds IsReady false. Otherwise IsReady is true only
                // within about 25 degrees of the target (dot above 0.9).
                if (WantsToCrouch && WillCrouch)
                {
                    AnimatorComponent.SetBool("IsReady", false);
                }
                else
                {
                    AnimatorComponent.SetBool("IsReady", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                }
            }

            TimeUntilReaction -= Time.deltaTime;

            // Besides the timer, animation readiness and the reaction delay, the soldier must also
            // pass IsFacingShootDirection.
            if (TimeUntilNextShot < 0 && IsReadyToShoot() && TimeUntilReaction < 0 && IsFacingShootDirection)
            {
                TakeShot();
            }
        }
        else
        {
            // Out of sight, aiming continues at the last known position only during the
            // suppressing-fire window and only while in range.
            SuppressingFireCoolDown -= Time.deltaTime;

            if (SuppressingFireCoolDown > 0 && IsAwareOfPlayer && isCloseEnoughToShoot)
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
                    AnimatorComponent.SetBool("IsReady", false);
                }
                else
                {
                    AnimatorComponent.SetBool("IsReady", Vector3.Dot(transform.forward, aimDirection) > 0.9f);
                }
            }
            else
            {
                AnimatorComponent.SetBool("IsReady", false);
            }

            // Reset so that the reaction delay starts over at the next sighting.
            TimeUntilReaction = ReactionTime;

            // Suppressing fire skips the reaction check but still needs the facing check.
            if (TimeUntilNextShot < 0 && IsReadyToShoot() && IsFacingShootDirection)
            {
                TakeShot();
            }
        }

        if (PlayerWentOutOfSight())
        {
            // Each loss of sight opens a new suppressing-fire window.
            SuppressingFireCoolDown = GenerateRandomAggroTime();
        }

        // While walking, the shot timer is rerolled every frame and IsReady is cleared. Otherwise
        // navigation is stopped every frame.
        if (IsLookingForPlayer() || (IsAwareOfPlayer && !isCloseEnoughToShoot))
        {
            TimeUntilNextShot = GenerateRandomShotTime();
            MapNavigatorComponent.SetDestination(Player.transform.position);
            AnimatorComponent.SetBool("IsWalking", true);
            AnimatorComponent.SetBool("IsReady", false);
        }
        else
        {
            MapNavigatorComponent.StopMovement();
        }

        TimeUntilNextShot -= Time.deltaTime;
        // Stored last, so the next frame's range margin sees this frame's result.
        WasCloseEnoughToShootLastFrame = isCloseEnoughToShoot;
    }
}
