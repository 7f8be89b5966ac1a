/*
 * A boss enemy built on the soldier controller: Start hooks its own death (shield break, cigar
 * release, achievement) and the player's damage event, which triggers taunt lines. Update stops
 * everything once the player or the boss is dead. Otherwise it follows crouch animations with the
 * collider, then picks one of three behaviours: reload, strafe sideways when the player is close,
 * or chase and shoot. Timers, the last known player position and the previous-frame flags are
 * carried between frames. The flags are refreshed at the end of Update, so each decision compares
 * this frame with the last.
 */
using UnityEngine;

public class AccountantBoss : SoldierControllerReworked
{
    public GameObject Shield;
    public GameObject Cigar;
    public AudioClip[] InflictSounds;
    public AudioClip[] ShockSounds;
    public Transform RightEye;

    /// <summary>
    /// PlayAgroSound sets this, so the agro line plays at most once for this boss.
    /// </summary>
    bool HasPlayedAgroSound = false;

    /// <summary>
    /// Starts at 8 seconds; MakeAwareOfPlayer replaces it with infinity.
    /// </summary>
    float TimeUntilBeginHunt = 8;
    float TimeAtLastInflictSound;

    /// <summary>
    /// Picks which of the first two inflict clips plays next; it flips after every play.
    /// </summary>
    bool InflictReverseOrder;
    int InflictPlayCount;

    /// <summary>
    /// Pause before the boss picks a new strafe point while the player is close; reset to 0.25
    /// seconds.
    /// </summary>
    float TimeUntilLocationShift;

    /// <summary>
    /// Previous frame's tooClose, used to detect the frame the player first comes close.
    /// </summary>
    bool WasTooClose = false;

    protected override void Start()
    {
        base.Start();
        DamageableComponent.OnDeathHandler += DestroyShield;
		DamageableComponent.OnDeathHandler += OnAccountantDeath;
        // The boss listens to the player's damage event; DestroyShield removes this handler on
        // death so taunts stop.
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.OnDamageHandler += PlayInflictSound;
        // Random starting clip, so about half of the fights open with the second inflict line.
        InflictReverseOrder = 0.5f < UnityEngine.Random.value;
    }

	void OnAccountantDeath(){
		AchievementWrapper.SubmitAchievementAsComplete (AchievementWrapper.AchievementName.AccountedFor);
	}

    public void DestroyShield()
    {
        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.OnDamageHandler -= PlayInflictSound;
                Damageable d = Shield.GetComponentInChildren<Damageable>();
                // The shield's Damageable is only flagged to die on the next frame, and only if it
                // is still alive.
                if(d != null && !d.IsDead())
                {
                    d.DieNextFrame = true;
                }
        Cigar.transform.parent = null;
    }

    protected override void PlayAgroSound(){
        if(HasPlayedAgroSound){
            return;
        }

        HasPlayedAgroSound = true;
        base.PlayAgroSound ();
    }

    public void ShieldBreakShock(){
        if(ShockSounds.Length == 0){
            return;
        }

        // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
        // picked; Stop cuts the current line so the shock is heard at once.
        AudioClip clip = ShockSounds[Random.Range(0, ShockSounds.Length)];
        VoiceAudio.Stop();
        VoiceAudio.PlayOneShot(clip);
    }

    void PlayInflictSound(){
        // A taunt needs a 5-second gap since the last one, a silent voice source, fewer than two
        // plays so far, and the player in sight.
        if(InflictSounds.Length == 0 || TimeAtLastInflictSound > (Time.realtimeSinceStartup - 5f) || VoiceAudio.isPlaying || InflictPlayCount >= 2 || !PlayerIsCurrentlyVisible){
            return;
        }

        AudioClip clip = InflictReverseOrder ? InflictSounds[1] : InflictSounds[0];
        InflictReverseOrder = !InflictReverseOrder;
        VoiceAudio.PlayOneShot(clip);
        TimeAtLastInflictSound = Time.realtimeSinceStartup;
        InflictPlayCount++;
    }

    public override void MakeAwareOfPlayer(){
        base.MakeAwareOfPlayer ();
        TimeUntilBeginHunt = Mathf.Infinity;
    }

    protected override void Update ()
    {
        if(Player.IsDead() ||  DamageableComponent.IsDead()){
            MapNavigatorComponent.StopMovement();
            AnimatorComponent.SetBool("IsWalking", false);
            return;
        }

        // Moves the capsule back along z as the crouch animations play, so the collider follows
        // the body.
        for(var i = 0; i < AnimatorComponent.layerCount; i++)
        {
            AnimatorStateInfo currState = AnimatorComponent.GetCurrentAnimatorStateInfo(i);
            if(currState.shortNameHash == Animator.StringToHash("ShootReadyCrouch"))
            {
                // normalizedTime is clamped to 1; at 0.4 the centre z is -0.2, and from the end
                // onward it stays at -0.5.
                float t = currState.normalizedTime < 1f ? currState.normalizedTime : 1f;
                CapsuleCollider cc = GetComponent<CapsuleCollider>();
                Vector3 col = cc.center;
                col.z = -t * 0.5f;
                cc.center = col;
            }else if (currState.shortNameHash == Animator.StringToHash("ShootUnReadyCrouch"))
            {
                float t = currState.normalizedTime < 1f ? currState.normalizedTime : 1f;
                CapsuleCollider cc = GetComponent<CapsuleCollider>();
                Vector3 col = cc.center;
                // The reverse curve: at 0.4 the z is 0.3, and it returns to 0 when the animation
                // ends.
                col.z = 0.5f -t * 0.5f;
                cc.center = col;
            }
        }

        UpdatePlayerVisibility(field_of_view);
        // Second line-of-sight test from the right eye; aiming and the reaction countdown need it
        // as well as normal visibility.
        bool eye_seen = CheckIfPlayerIsVisibleFrom(RightEye.position);

        Vector3 my_pos = new Vector3(transform.position.x, 0, transform.position.z);
        Vector3 p_pos = new Vector3(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.x, 0f, Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.z);

        Vector3 p_dir = p_pos - my_pos;
        // Ground-plane distance only; a squared value under 50 means closer than about 7.07 units.
        bool tooClose = (my_pos - p_pos).sqrMagnitude < 50f;

        float DistToDudeSquared = (transform.position - Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position).sqrMagnitude;
        bool closeEnoughToShoot = DistToDudeSquared < MaxSquareDistanceToPlayer;

        // Hysteresis: once in range, the boss keeps shooting until the squared distance passes the
        // limit plus 16, so it does not flicker at the edge.
        if (!closeEnoughToShoot && WasCloseEnoughToShootLastFrame)
        {
            closeEnoughToShoot = DistToDudeSquared < (MaxSquareDistanceToPlayer + 16f);
        }

        // Alerts nearby enemies only on the frame the player comes into sight, if the boss is not
        // yet aware and the last agro is over 4 seconds old.
        if (!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible && TimeAtLastAgro < Time.realtimeSinceStartup - 4f && !IsAwareOfPlayer)
        {
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
        }

        // Reloading overrides the other behaviours: the boss stands ready with a field of view of
        // 1.0 and fires the Reload trigger once it is ready.
        if (NeedsToReload)
        {
            AnimatorComponent.SetBool("IsWalking", false);
            AnimatorComponent.SetBool("IsReady", true);
            MapNavigatorComponent.StopMovement();
            field_of_view = 1.0f;

            if (PlayerIsCurrentlyVisible)
            {
                LastKnownPlayerPosition = Player.transform.position;
            }

            if(IsReadyToShoot())
            {
                AnimatorComponent.SetTrigger("Reload");
            }
        }
        else
        {
            if (PlayerIsCurrentlyVisible)
            {
                LastKnownPlayerPosition = Player.transform.position;

                if (eye_seen)
                {
                    // The reaction delay only counts down while the right eye sees the player;
                    // losing sight resets it to the full ReactionTime.
                    TimeUntilReaction -= Time.deltaTime;
                }
            }
            else
            {
                TimeUntilReaction = ReactionTime;
            }

            if (IsAwareOfPlayer && tooClose)
            {
                // On the first too-close frame the boss halts, and 0.25 seconds later it may
                // strafe.
                if(!WasTooClose){
                            MapNavigatorComponent.StopMovement();
                            AnimatorComponent.SetBool("IsWalking", false);
                            TimeUntilLocationShift = 0.25f;
                }

                if (PlayerIsCurrentlyVisible && eye_seen && TimeUntilReaction < 0f)
                {
                    Vector3 dif = new Vector3(LastKnownPlayerPosition.x, transform.position.y, LastKnownPlayerPosition.z) - transform.position;
                    Vector3 dir = dif.normalized;
                    

                    // Turns at up to 3.14 radians per second, about half a turn a second.
                    transform.forward = Vector3.RotateTowards(transform.forward, dir, 3.14f * Time.deltaTime, 1.0f);
                    MapNavigatorComponent.StopMovement();
                    AnimatorComponent.SetBool("IsWalking", false);
                    AnimatorComponent.SetBool("IsReady", true);

                    TimeUntilLocationShift = 0.25f;

                            // Fires only when facing within about 25.8 degrees of the target (dot
                            // above 0.9).
                            if (TimeUntilNextShot < 0f && IsReadyToShoot() && Vector3.Dot(transform.forward, dir) > 0.9f){
                                TakeShot();
                            }
                }
                else
                {

                    // The shift timer only runs while the boss stands at its target or is stopped,
                    // so a strafe in progress is not interrupted.
                    if (MapNavigatorComponent.IsAtTarget || MapNavigatorComponent.IsStopped){
                        TimeUntilLocationShift -= Time.deltaTime;
                    }

                    // More than one collider on layer 14 within 3 units counts as crowded and
                    // blocks new strafe points.
                    bool crowded = Physics.OverlapSphere(transform.position, 3f, 1 << 14).Length > 1;

                    if (TimeUntilLocationShift < 0f && !crowded)
                    {
                        TimeUntilLocationShift = 0.25f;
                        // The cross product gives a horizontal direction at right angles to the
                        // player; the integer ranges give a sideways step of 3 or 4 units either
                        // way.
                        Vector3 up = Vector3.Cross(p_dir.normalized, Vector3.up);
                        if (UnityEngine.Random.value > 0.5f)
                        {
                            MapNavigatorComponent.SetDestination(my_pos + up * Random.Range(3, 5));
                        }
                        else
                        {
                            MapNavigatorComponent.SetDestination(my_pos + up * Random.Range(-5, -3));
                        }
                    }

                    if (MapNavigatorComponent.IsAtTarget || crowded)
                    {
                        AnimatorComponent.SetBool("IsWalking", false);
                        AnimatorComponent.SetBool("IsReady", true);
                        Vector3 dif = new Vector3(LastKnownPlayerPosition.x, transform.position.y, LastKnownPlayerPosition.z) - transform.position;
                        Vector3 dir = dif.normalized;
                        // Skips turning when the last known position is on top of the boss and the
                        // direction is near zero.
                        if (dir.sqrMagnitude > 0.1f)
                        {
                            transform.forward = Vector3.RotateTowards(transform.forward, dir, 3.14f * Time.deltaTime, 1.0f);
                        }

                        if (crowded)
                        {
                            MapNavigatorComponent.StopMovement();
                        }
                    }
                    else
                    {
                        AnimatorComponent.SetBool("IsWalking", true);
                        AnimatorComponent.SetBool("IsReady", false);
                    }
                }
            }
            else if (IsAwareOfPlayer)
            {
                // Out of close range the boss shoots only when the player is in range and the
                // reaction delay has run out; otherwise it walks toward the player.
                if (PlayerIsCurrentlyVisible && eye_seen && TimeUntilReaction < 0f && closeEnoughToShoot)
                {
                    Vector3 dif = new Vector3(LastKnownPlayerPosition.x, transform.position.y, LastKnownPlayerPosition.z) - transform.position;
                    Vector3 dir = dif.normalized;

                    transform.forward = Vector3.RotateTowards(transform.forward, dir, 3.14f * Time.deltaTime, 1.0f);
                    MapNavigatorComponent.StopMovement();
                    AnimatorComponent.SetBool("IsWalking", false);
                    AnimatorComponent.SetBool("IsReady", true);
                    if (TimeUntilNextShot < 0f && IsReadyToShoot() && Vector3.Dot(transform.forward, dir) > 0.9f){
                        TakeShot();
                    }
                }
                else
                {
                    MapNavigatorComponent.SetDestination(Player.transform.position);
                    AnimatorComponent.SetBool("IsWalking", true);
                    AnimatorComponent.SetBool("IsReady", false);
                }
            }
        }

        // Shot cooldown and last-frame flags are updated on every living frame, whichever branch
        // ran.
        TimeUntilNextShot -= Time.deltaTime;
        WasCloseEnoughToShootLastFrame = closeEnoughToShoot;
        WasTooClose = tooClose;
    }
}
