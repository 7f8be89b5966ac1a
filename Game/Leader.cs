using UnityEngine;

public class Leader : EnemyController
{
    public Transform LeftEye; 
    public Transform RightEye; 
    public Transform FarRightEye; 
    public Transform GroinEye; 
    public float CloseShotTime = 0.85f; 
    public float FarShotTime = 1.25f; 
    public GameObject CloseProjectile; 
    public GameObject FarProjectile; 
    public GameObject CloseMuzzleAnim; 
    public GameObject FarMuzzleAnim; 
    public GameObject LaserPrefab; 
    public GameObject GunObject; 
    public BubbleAnimation ShieldBubbleAnimator; 
    public Renderer LeaderBodyRenderer; 
    public Material LeaderPainMaterial; 
    public AudioClip[] PainSounds;

    private GameObject TargetLaser; 
    private float TimeLaserOnTarget; 
    public AudioSource LaserWarning;

    /// <summary>
    /// Counts down from 0.7 to zero while the laser stays on target; goes negative once the laser
    /// has been held longer than maxLaserTime.
    /// </summary>
    private float TimeUntilRailReady { get { return maxLaserTime - TimeLaserOnTarget; } }

    private Animator AnimatorComponent;
    private CharacterFacePlayer CFP;
    private int PainAnimPlays = 0;
    private bool IsGunReady = false;
    private bool IsCloseToPlayer = false;
    private float TimeUntilNextIdleSound;

    /// <summary>
    /// Shooting needs line of sight both from the general check and from the right eye, which sits
    /// near the gun.
    /// </summary>
    private bool PlayerIsVisibleForShooting { get { return PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye; } }
    /// <summary>
    /// The longest of the shot, reaction and rail timers; RailAimPos keeps tracking the player only
    /// while this exceeds the threshold in Update.
    /// </summary>
    private float CollectiveCooldownTime { get { return Mathf.Max(Mathf.Max(TimeUntilNextShot, TimeUntilReaction), TimeUntilRailReady); } }
    /// <summary>
    /// Check if shot cool downs are over
    /// </summary>
    /// <returns></returns>
    private bool ShotCooldownsOver()
    {
        // If still recovering from previous shot.
        if (TimeUntilNextShot > 0)
        {
            return false;
        }
        // If the target is visible and the reaction time is still counting down.
        if (PlayerIsVisibleForShooting && TimeUntilReaction > 0)
        {
            return false;
        }
        // If we're far from the player, and the cover laser isn't ready yet.
        if (!IsCloseToPlayer && TimeUntilRailReady > 0)
        {
            return false;
        }
        // If the player is aware, but hasn't been seen in a while, and the suppressive fire still needs to cool down.
        if (IsAwareOfPlayer && !PlayerIsCurrentlyVisible && SuppressingFireCoolDown > 0)
        {
            return false;
        }

        return true;
    }

    protected override bool IsReadyToShoot()
    {
        // The 2 is a limit on CFP.DistanceToTarget, not on distance to the player; IsGunReady is
        // set only by SetGunReady and is cleared by any strafe or duck change.
        if (CFP.IsInFacingRange && CFP.DistanceToTarget < 2f && IsGunReady)
        {
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        // The laser is a separate scene object, so it would outlive this enemy unless destroyed
        // here.
        if (TargetLaser != null) Destroy(TargetLaser);
        TargetLaser = null;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Limbs start kinematic and the root rigidbody upright until death enables the ragdoll.
        SetRagdollEnableState(false);
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponent<Animator>();
        CFP = GetComponent<CharacterFacePlayer>();
        CFP.SetTrackingEnabled(true);
        TimeUntilNextIdleSound = GetNewIdleSoundTime();
        StrafeTime = Random.Range(3f, 5f);
    }

    private float GetNewIdleSoundTime()
    {
        return Random.Range(7f, 15f);
    }

    protected override bool TakeShot()
    {
        if (base.TakeShot())
        {
            AnimatorComponent.SetTrigger("TakeShot");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the flag that IsReadyToShoot requires; every strafe or duck transition in Update clears
    /// it again.
    /// </summary>
    public void SetGunReady()
    {
        IsGunReady = true;
    }

    private void AimLaser()
    {
        // Aims at RailAimPos rather than the live player position, so the beam shows where the
        // rail shot will actually land.
        var point = RailAimPos;
        var direction = point - BulletExitPoint.position;
        TargetLaser.transform.position = BulletExitPoint.position;
        TargetLaser.transform.forward = direction.normalized;
        TargetLaser.GetComponent<LaserBeam>().ProjectBeam();
    }

    private void PlayVoiceClipLowPriority(AudioClip[] clipSet)
    {
        if (DamageableComponent.IsDead())
        {
            return;
        }

        if (VoiceAudio.isPlaying)
        {
            return;
        }

        // Assumes clipSet is not empty; Random.Range(0, 0) returns 0 and indexing then throws.
        int index = Random.Range(0, clipSet.Length);
        VoiceAudio.PlayOneShot(clipSet[index]);
    }

    private void PlayVoiceClipHighPriority(AudioClip[] clipSet)
    {
        if (DamageableComponent.IsDead())
        {
            return;
        }

        // Cuts off any line already playing, unlike the low priority path which yields to it.
        VoiceAudio.Stop();
        int index = Random.Range(0, clipSet.Length);
        VoiceAudio.PlayOneShot(clipSet[index]);
    }

    private bool IsReactingToVisiblePlayer()
    {
        // Uses a strict less-than, so the clamp in Update to -0.01 is what lets this turn true.
        return PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye && TimeUntilReaction < 0;
    }

    private bool IsSuppressing()
    {
        return !PlayerIsCurrentlyVisible && IsAwareOfPlayer && SuppressingFireCoolDown > 0;
    }

    private void PlayVoiceLines()
    {
        PlayAgroIfSeen();
        TryPlayIdle();
    }

    private void PlayAgroIfSeen()
    {
        // Plays only on the frame the player becomes visible, and at most once per AgroResetTime
        // in real time.
        if (!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible && AgroSounds.Length > 0 && TimeAtLastAgroSound < Time.realtimeSinceStartup - AgroResetTime)
        {
            PlayVoiceClipHighPriority(AgroSounds);
        }
    }

    private void TryPlayIdle()
    {
        // Counts down even while aware, so an idle line may play right after awareness is lost.
        TimeUntilNextIdleSound -= Time.deltaTime;
        if (!IsAwareOfPlayer && TimeUntilNextIdleSound < 0)
        {
            PlayVoiceClipLowPriority(IdleSounds);
            TimeUntilNextIdleSound = GetNewIdleSoundTime();
        }
    }

    /// <summary>
    /// Check multiple points on the character for player visibility
    /// </summary>
    private void CheckVisualPositions()
    {
        UpdatePlayerVisibility(field_of_view);

        PlayerVisibleFromRightEye = CheckIfPlayerIsVisibleFrom(RightEye.position);
        PlayerVisibleFromLeftEye = CheckIfPlayerIsVisibleFrom(LeftEye.position);
        PlayerVisibleFromFarRightEye = CheckIfPlayerIsVisibleFrom(FarRightEye.position);
        PlayerVisibleFromGroinEye = CheckIfPlayerIsVisibleFrom(GroinEye.position);
    }

    private bool IsLeftClear;
    private bool IsRightClear;
    private float StrafeTime;
    private int StrafeDirection;
    private bool PlayerVisibleFromLeftEye;
    private bool PlayerVisibleFromRightEye;
    private bool PlayerVisibleFromFarRightEye;
    private bool PlayerVisibleFromGroinEye;

    private Vector3 RailAimPos;
    private int Railshots;
    private const float maxLaserTime = 0.7f;
    // Update is called once per frame
    protected override void Update ()
    {
        // Fades the pain layer from full weight to zero over half a second after OnDamage sets it
        // to 1.
        AnimatorComponent.SetLayerWeight(1, Mathf.Max(0, AnimatorComponent.GetLayerWeight(1) - Time.deltaTime * 2));
        //End early if player is dead, stop bot.
        if (Player.IsDead() || DamageableComponent.IsDead())
        {
            AnimatorComponent.SetInteger("StrafeSpeed", 0);
            AnimatorComponent.SetInteger("RunSpeed", 0);
            if (Player.IsDead())
            {
                MapNavigatorComponent.StopMovement();
            }
            return;
        }

        // Warning reaches full volume after 0.2 s of laser lock; for example 0.1 s on target gives
        // volume 0.5.
        LaserWarning.volume = Mathf.Clamp01(TimeLaserOnTarget * 5f);

        //Update strafing time
        if (PlayerIsCurrentlyVisible)
        {
            StrafeTime -= Time.deltaTime;
        }
        else
        {
            // While unseen the timer never drops below 0.5 s, so a strafe cannot start the instant
            // the player reappears.
            StrafeTime = Mathf.Max(StrafeTime - Time.deltaTime, 0.5f);
            StrafeDirection = 0;
        }

        if (!IsAwareOfPlayer)
        {
            StrafeDirection = 0;
            StrafeTime = 1f; // When not aware, we just pick one and stick with it.
        }

        //If finished a strafe type, start counting down until the next
        if (StrafeTime < 0)
        {
            if (StrafeDirection == 0)
            {
                //Pick a random strafe state
                StrafeDirection = Random.Range(1,4);
                if (StrafeDirection == 3)
                {
                    StrafeTime = Random.Range(2f, 3f); // Ducking for longer than other states, because we need to animate getting up
                }
                else
                {
                    StrafeTime = Random.Range(.75f, 1.5f);
                }
            }
            else
            {
                //Otherwise set to no strafe, and wait awhile
                StrafeDirection = 0;
                StrafeTime = Random.Range(.85f, 1.5f);
            }
        }

        //How close is the player?
        var differenceBetweenPlayerPosition = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position - transform.position;
        // Compared as squared distance to avoid a square root: under 10 m counts as close range.
        if (differenceBetweenPlayerPosition.sqrMagnitude < 100/*10x10 m*/)
        {
            IsCloseToPlayer = true;
        } else
        {
            IsCloseToPlayer = false;
        }

        //Check views positionally:
        CheckVisualPositions();

        //Make sure there's no wall in the way for strafing state, too
        int Mask = (1 << LayerMask.NameToLayer("MapPathSolid")) | (1 << LayerMask.NameToLayer("MapPathInvisible")) | (1 << LayerMask.NameToLayer("NavigationCollider"));
        // Capsules 0.75 m to each side, 1.5 m tall and 0.35 m in radius; a side is clear only if
        // nothing blocks it and the matching eye still sees the player.
        IsLeftClear = !Physics.CheckCapsule(transform.position - transform.right * 0.75f + new Vector3(0, -0.75f, 0), transform.position - transform.right * 0.75f + new Vector3(0, 0.75f, 0), 0.35f, Mask) && PlayerVisibleFromLeftEye;
        IsRightClear = !Physics.CheckCapsule(transform.position + transform.right * 0.75f + new Vector3(0, -0.75f, 0), transform.position + transform.right * 0.75f + new Vector3(0, 0.75f, 0), 0.35f, Mask) && PlayerVisibleFromFarRightEye;

        //Update position of eyes to find visible player:
        CFP.SetTrackingPosition(LastKnownPlayerPosition);

        PlayVoiceLines();

        if (IsCloseToPlayer)
        {
            ProjectilesPerShot = 10;
            MissFactor = 0.095f;
            LeadTarget = true;
            BulletObject = CloseProjectile;
            ShotAnimation = CloseMuzzleAnim;
            // Close range fires at a fixed interval; a pending far cooldown is cut down to it so
            // switching in is never slower.
            MinShotTime = MaxShotTime = CloseShotTime;
            if (TimeUntilNextShot > MinShotTime)
            {
                TimeUntilNextShot = MinShotTime;
            }
        }
        else
        {
            ProjectilesPerShot = 1;
            MissFactor = 0.0075f;
            LeadTarget = false;
            BulletObject = FarProjectile;
            ShotAnimation = FarMuzzleAnim;
            if (MinShotTime == CloseShotTime/*If cycling weapons*/)
            {
                // On switching from close to far, the extra far delay is added, capped at
                // FarShotTime; for example 0.3 s left becomes 0.3 + 0.4 = 0.7 s.
                TimeUntilNextShot = Mathf.Min(TimeUntilNextShot + (FarShotTime - MinShotTime), FarShotTime);
            }
            MinShotTime = MaxShotTime = FarShotTime;
        }

        //Take care of awareness
        if (PlayerIsCurrentlyVisible)
        {
            MakeAwareOfPlayer();

            LastKnownPlayerPosition = Player.transform.position;

            // Check to see how long before we're ready
            if (CollectiveCooldownTime > 0.08f - Railshots * .01f /**if we've taken a rail shot before, then recharge faster*/)
            {
                RailAimPos = LastKnownPlayerPosition;
                // Aims 0.5 m below the player's position, and never below a height of 0.5.
                RailAimPos.y = Mathf.Max(.5f, RailAimPos.y - .5f); // Clamps to only aim lowish
            }
        }
        
        //Check for firing / suppressing fire conditions
        if (PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye)
        {
            TimeUntilReaction -= Time.deltaTime; //Start countdown to shoot if we can see the player
            // Suppressing fire continues for 1.5 shot intervals after the player is lost.
            SuppressingFireCoolDown = MinShotTime * 1.5f;
        }
        else
        {
            SuppressingFireCoolDown -= Time.deltaTime; //Start reducing suppressing fire countdown
            if (IsAwareOfPlayer && !PlayerIsCurrentlyVisible)
            {
                // Reaction time recovers at 0.3 of real time while the player hides, so a brief
                // break in sight does not reset it fully.
                TimeUntilReaction = Mathf.Min(ReactionTime, TimeUntilReaction + Time.deltaTime * .3f); //Make sure that if the player disappears we wait until we can at least react
            }
            else
            {
                TimeUntilReaction = InitialReactionTime; //Otherwise reset the timer
            }
        }
        // Keeps the reaction timer just below zero so it stays ready without running ever more
        // negative.
        if (TimeUntilReaction < -.01f) TimeUntilReaction = -0.01f; //Ping that we're start reacting when the player pops out. It's important to add a headstart given how far ahead the player often is.
        
        //Take acton based on awareness states
        if (IsReactingToVisiblePlayer()  || IsSuppressing())
        {
            //Start moving back into position if needed, and do it in the right direction!
            if (PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye && IsLeftClear && StrafeDirection == 1)
            {
                AnimatorComponent.SetInteger("StrafeSpeed", StrafeDirection);
                AnimatorComponent.SetBool("DuckClose", false);
                AnimatorComponent.SetBool("DuckFar", false);
                // Strafes at 2 m/s, moving the transform directly instead of using the navigator.
                transform.Translate(-transform.right * Time.deltaTime * 2, Space.World);
                IsGunReady = false;
            }
            else if (PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye && IsRightClear && StrafeDirection == 2)
            {
                AnimatorComponent.SetInteger("StrafeSpeed", StrafeDirection);
                AnimatorComponent.SetBool("DuckClose", false);
                AnimatorComponent.SetBool("DuckFar", false);
                transform.Translate(transform.right * Time.deltaTime * 2, Space.World);
                IsGunReady = false;
            }
            else if (PlayerIsCurrentlyVisible && PlayerVisibleFromRightEye && PlayerVisibleFromGroinEye && StrafeDirection == 3)
            {
                AnimatorComponent.SetInteger("StrafeSpeed", 0);
                // Ducking close keeps the gun state, while ducking at range blocks the shot until
                // the animation re-arms it.
                if(!IsCloseToPlayer)IsGunReady = false;

                // Initiate duck animation
                if(!AnimatorComponent.GetBool("DuckClose") && !AnimatorComponent.GetBool("DuckFar"))
                {
                    if (IsCloseToPlayer)
                    {
                        AnimatorComponent.SetBool("DuckClose", true);
                        AnimatorComponent.SetBool("DuckFar", false);
                        IsGunReady = false;
                    }
                    else
                    {
                        AnimatorComponent.SetBool("DuckClose", false);
                        AnimatorComponent.SetBool("DuckFar", true);
                        IsGunReady = false;
                    }
                }
                else if(AnimatorComponent.GetBool("DuckFar") && IsCloseToPlayer)
                {
                    AnimatorComponent.SetBool("DuckClose", false);
                    AnimatorComponent.SetBool("DuckFar", false);
                    IsGunReady = false;
                    StrafeDirection = 0;
                    StrafeTime = 1f; // Pick a new and hopefully better strafe state. (I've noticed the model appears to slip when you change strafe state while ducking.)
                }
                // Cancel duck animation
                else if(AnimatorComponent.GetBool("DuckClose") && !IsCloseToPlayer)
                {
                    AnimatorComponent.SetBool("DuckClose", false);
                    AnimatorComponent.SetBool("DuckFar", false);
                    IsGunReady = false;
                    StrafeDirection = 0;
                    StrafeTime = 1f; // Pick a new and hopefully better strafe state. (I've noticed the model appears to slip when you change strafe state while ducking.)
                }

            }
            else
            {
                if  (AnimatorComponent.GetBool("DuckClose") || AnimatorComponent.GetBool("DuckFar")) IsGunReady = false;
                AnimatorComponent.SetBool("DuckClose", false);
                AnimatorComponent.SetBool("DuckFar", false);
                AnimatorComponent.SetInteger("StrafeSpeed", 0);
            }

            if (IsCloseToPlayer)//Close laser logic
            {
                // Close range uses the spread shot, so there is no laser lock and the shield is
                // lowered.
                if (TargetLaser != null) Destroy(TargetLaser);
                TargetLaser = null;
                ShieldBubbleAnimator.IsOn = false;
                TimeLaserOnTarget = 0;
            }
            else //Far laser logic
            {
                if (IsReadyToShoot())
                {
                    if (TargetLaser == null)
                    {
                        TargetLaser = Instantiate(LaserPrefab);
                    }
                    AimLaser();
                    TimeLaserOnTarget += Time.deltaTime;
                }
                else
                {
                    // Losing aim drops the lock entirely, and the 0.7 s lock must start over.
                    if (TargetLaser != null) Destroy(TargetLaser);
                    TargetLaser = null;
                    TimeLaserOnTarget = 0;
                }
                ShieldBubbleAnimator.IsOn = true;
            }

            AnimatorComponent.SetBool("IsAiming", true);
            AnimatorComponent.SetInteger("RunSpeed", 0);
            CFP.SetTrackingEnabled(true);
            //slowly face towards player if needed
            if (!CFP.IsInFacingRange || AnimatorComponent.GetInteger("StrafeSpeed") != 0/*(are no longer in a position to shoot)*/)
            {
                Vector3 TargetFacing = LastKnownPlayerPosition - transform.position;
                TargetFacing.y = 0;
                transform.forward = Vector3.RotateTowards(transform.forward, TargetFacing, RotateSpeed * Time.deltaTime, 0.0f);
            }
            MapNavigatorComponent.StopMovement();
        }
        else
        {
            TimeLaserOnTarget = 0;
            if (TargetLaser != null) Destroy(TargetLaser);
            TargetLaser = null;
            ShieldBubbleAnimator.IsOn = false;
            IsGunReady = false;
            AnimatorComponent.SetBool("DuckClose", false);
            AnimatorComponent.SetBool("DuckFar", false);
            if (IsAwareOfPlayer)
            {
                //Find the player without visuals now that you have been alerted:
                MapNavigatorComponent.SetDestination(Player.transform.position);
                AnimatorComponent.SetBool("IsAiming", true);
                // Squared distance under 64 means within 8 m: approach at a walk, otherwise run at
                // 6.
                if (differenceBetweenPlayerPosition.sqrMagnitude < 64/*8x8m*/)
                {
                    MapNavigatorComponent.TravelSpeed = 2.025f;
                    AnimatorComponent.SetInteger("RunSpeed", 1);
                }
                else
                {
                    MapNavigatorComponent.TravelSpeed = 6f;
                    AnimatorComponent.SetInteger("RunSpeed", 2);
                }
            }
            else
            {
                //Stop moving otherwise.
                MapNavigatorComponent.StopMovement();
                AnimatorComponent.SetBool("IsAiming", false);
                AnimatorComponent.SetInteger("RunSpeed", 0);
            }

            CFP.SetTrackingEnabled(false);
        }

        //Take shot check:
        if (ShotCooldownsOver() && IsReadyToShoot())
        {
            if (!IsCloseToPlayer)
            {
                // TakeShot aims at LastKnownPlayerPosition, so it is swapped for the laser aim
                // point for this shot and restored afterwards.
                var ActualTargetPosition = LastKnownPlayerPosition;
                LastKnownPlayerPosition = RailAimPos;
                if(TakeShot())
                {
                    TimeLaserOnTarget = 0;
                    Railshots++;
                }
                LastKnownPlayerPosition = ActualTargetPosition;
            } 
            else if (TakeShot())
            {
                TimeLaserOnTarget = 0;
            }
        }

        // Runs after the shot check, so TakeShot sees the timer from before this frame's
        // decrement.
        TimeUntilNextShot -= Time.deltaTime;
    }

    public void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();

        IsAwareOfPlayer = true;

        // Each pain reaction plays at most once, at thresholds of 75, 50 and 25 percent health in
        // that order; one large hit crosses only one threshold per damage event.
        if (PainAnimPlays == 0 && DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth * 0.75f || PainAnimPlays == 1 && DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth * 0.5f || PainAnimPlays == 2 && DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth * 0.25f)
        {
            PlayVoiceClipHighPriority(PainSounds);
            AnimatorComponent.SetTrigger("TakePain");
            PainAnimPlays++;
            AnimatorComponent.SetLayerWeight(1, 1);
            // The pain material is swapped in only after the third pain reaction, and only with
            // gore enabled.
            if (PainAnimPlays == 3 && GlobalGameInfo.Instance.GameSettings.GoreEnabled)
            {
                LeaderBodyRenderer.material = LeaderPainMaterial;
            }
        }
    }

    public void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();

        MapNavigatorComponent.StopMovement();
        Destroy(MapNavigatorComponent);
        // Removed at once so facing does not act on the body during this frame's ragdoll switch.
        DestroyImmediate(CFP);
        DestroyImmediate(ShieldBubbleAnimator.gameObject);
        AnimatorComponent.enabled = false;

        SetRagdollEnableState(true);

        //Reset all objects back to initial spawnpoints
        TransformResetter[] Resetters = gameObject.GetComponentsInChildren<TransformResetter>(true);
        foreach (TransformResetter r in Resetters)
        {
            r.ResetTransform();
        }

        //Disable collisions with the player
        GetComponent<CapsuleCollider>().enabled = false;

        SetIDAsSeed();

        // Drop items
        GlobalGameInfo.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);

        //Destroy Laser object to make this a frame perfect death
        if (TargetLaser != null) Destroy(TargetLaser);        

        GunObject.SetActive(false);

        AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.GoodAsGold);

        LaserWarning.volume = 0;

        TimeLaserOnTarget = 0;
    }

    private void SetRagdollEnableState(bool isEnabled)
    {
        Grabbable[] grabbables = gameObject.GetComponentsInChildren<Grabbable>();
        foreach (Grabbable g in grabbables)
        {
            g.Disabled = !isEnabled;
        }
        var RootRigidbody = GetComponent<Rigidbody>();
        if (isEnabled)
        {
            //Change layer so grabbable ragdoll bodyparts don't hit the player blocked grab cache
            Transform[] Transforms = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform t in Transforms)
            {
                // Every child moves to EnemyCollider, including the gun and effects.
                t.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }

        //Disable kinematic rigidbodies 
        FixedJoint fixedJoint = GetComponentInChildren<FixedJoint>();
        // Ties the jointed body to the root so the ragdoll stays in one piece.
        if (isEnabled) fixedJoint.connectedBody = RootRigidbody; //Prevents limbs from falling off during ragdoll:
        Rigidbody[] Rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in Rigidbodies)
        {
            if (r == RootRigidbody)
            {
                CapsuleCollider collider = r.gameObject.GetComponent<CapsuleCollider>();
                if (isEnabled)
                {
                    collider.enabled = false;
                    r.constraints = RigidbodyConstraints.None;
                }
                else
                {
                    collider.enabled = true;
                    r.constraints = RigidbodyConstraints.FreezeRotation;
                }
                // Alive, the root moves under gravity with locked rotation while the limbs are
                // kinematic; dead, the limbs take gravity and the root floats free of it.
                r.useGravity = !isEnabled;
                r.isKinematic = false;
            }
            else
            {
                r.useGravity = isEnabled;
                r.isKinematic = !isEnabled;
            }
        }
    }
}
