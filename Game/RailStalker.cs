/*
 * Drives a rail-mounted enemy that, once aware of the player, paints them with a blinking
 * targeting laser and fires only after the laser has stayed on them long enough. Each frame Update
 * builds up the lock-on time in TimeLaserOnTarget. It uses that time to pick a beep phase, which
 * blinks both the laser and the targeting sound, and it calls TakeShot once the time passes
 * FinishBeepTime. All three phase thresholds scale ReactTime by a difficulty factor read from the
 * GlobalGameInfo singleton, so harder settings shorten every phase. AimLaser places the spawned
 * laser object, which this class destroys whenever the lock breaks and in OnDestroy.
 */
using UnityEngine;

public class RailStalker : Stalker
{
    public Transform TargetLaserOrigin;
    public GameObject TargetLaserPrefab;
    public AudioSource TargetAudioSource;      // VERY loud, VERY annoying targeting noise.
    /// <summary>
    /// Instance spawned from TargetLaserPrefab while the laser shows; it is set to null when the
    /// laser turns off, so the null check in Update spawns it again on the next on-pulse.
    /// </summary>
    private GameObject TargetLaser;
    private float TimeLaserOnTarget;             // How long the player has had a laser on them
    public float ReactTime = 3.0f;

    /// <summary>
    /// The laser is instantiated with no parent, so it has to be destroyed here explicitly when
    /// this enemy goes away.
    /// </summary>
    void OnDestroy()
    {
        if (TargetLaser != null) {
            Destroy(TargetLaser);
        }
        TargetLaser = null;
    }

    /// <summary>
    /// Multiplier on every beep threshold: 1.0 on Easy, 0.9 on Medium, 0.8 on Hard and 0.7 for any
    /// other difficulty. With ReactTime 3 on Hard the phases start at about 0.8, 1.6 and 2.4
    /// seconds.
    /// </summary>
    private float TimeModifier
    {
        get
        {
            var difficulty = Singleton<GlobalGameInfo>.Instance.GetDifficulty();
            if( difficulty == GlobalGameInfo.Difficulty.Easy ) {
                return 1.0f;
            }
            if( difficulty == GlobalGameInfo.Difficulty.Medium ) {
                return 0.9f;
            }
            if( difficulty == GlobalGameInfo.Difficulty.Hard ) {
                return 0.8f;
            }
            return 0.7f;
        }
    }


    /// <summary>
    /// Lock-on time after which Update stops refreshing LastKnownPlayerPosition, which freezes the
    /// aim point shortly before the shot. It is FinishBeepTime minus a margin set by difficulty;
    /// with ReactTime 3 on Easy that is 3.0 - 0.1 = 2.9 seconds. Any other difficulty uses
    /// FinishBeepTime with no margin.
    /// </summary>
    private float TargetDelay
    {
        get
        {
            var difficulty = Singleton<GlobalGameInfo>.Instance.GetDifficulty();
            if( difficulty == GlobalGameInfo.Difficulty.Easy ) {
                return FinishBeepTime - 0.1f;
            }
            if( difficulty == GlobalGameInfo.Difficulty.Medium ) {
                return FinishBeepTime - 0.75f;
            }
            if( difficulty == GlobalGameInfo.Difficulty.Hard ) {
                return FinishBeepTime - 0.05f;
            }
            return FinishBeepTime;
        }
    }

    /// <summary>
    /// Lock-on times at which the slow beep starts, the fast beep starts and firing is allowed: one
    /// third, two thirds and all of the scaled ReactTime.
    /// </summary>
    private float SlowBeepTime { get { return ReactTime * 0.3333f * TimeModifier; } }
    private float FastBeepTime { get { return ReactTime * 0.6666f * TimeModifier; } }
    private float FinishBeepTime { get { return ReactTime * TimeModifier; } }
    
    override protected void Update()
    {
        Vector3 Velocity = transform.position - PreviousPosition;
        float MoveSpeed = Velocity.magnitude;
        float dot = Vector3.Dot(Velocity.normalized, transform.forward);
        // PreviousPosition is stored before any early return, so the next frame's displacement
        // spans exactly one frame.
        PreviousPosition = transform.position;

        // Until the player is noticed, the reaction countdown is held at its full value, so it
        // starts fresh on first sight.
        if( IsAwareOfPlayer == false ) {
            TimeUntilReaction = ReactionTime * reactionModifier;
        }

        // Idle voice lines repeat every 10 to 20 seconds when aware and every 10 to 30 when not.
        // The timer is only decremented below the death check, so it stalls while either side is
        // dead.
        if( TimeUntilNextIdleSound < 0 ) {
            if( IsAwareOfPlayer ) {
                TimeUntilNextIdleSound = 10.0f + Random.value * 10.0f;
                var clip = AngryIdleSounds[Random.Range(0, AngryIdleSounds.Length)];
                VoiceAudio.PlayOneShot(clip);
            }
            else {
                TimeUntilNextIdleSound = 10.0f + Random.value * 20.0f;
                var clip = IdleSounds[Random.Range(0, IdleSounds.Length)];
                VoiceAudio.PlayOneShot(clip);
            }
        }

        // When the player or this enemy is dead, the robot stops walking, the targeting sound is
        // silenced, the laser is removed and all targeting below is skipped.
        if( Player.IsDead() || DamageableComponent.IsDead() ) {
            AnimatorComponent.SetBool("IsWalking", false);
            MapNavigatorComponent.StopMovement();
            TargetAudioSource.volume = 0.00f;
            if(TargetLaser != null) {
                Destroy(TargetLaser);
            }
            return;
        }

        TimeUntilNextIdleSound -= Time.deltaTime;
        TimeUntilNextShot -= Time.deltaTime;

        // Unit vector from the muzzle to the player, used in the 0.95 alignment checks, which
        // allow about 18 degrees of misalignment.
        Vector3 direction = (Player.transform.position - BulletExitPoint.transform.position);
        float distance = direction.magnitude;
        direction /= distance;

        UpdatePlayerVisibility(field_of_view);

        // Refrigerator horror method of the radar pingiess
        var PlayerIsActuallyVisible = PlayerIsCurrentlyVisible;
        {
            // Inside a beep phase, PlayerIsActuallyVisible stops following real visibility and
            // becomes a square wave on the lock-on time. It toggles every 0.1 s in the slow phase
            // and every 0.05 s in the fast phase. With ReactTime 3 on Easy, 1.25 s falls in the
            // slow phase, and 1.25 / 0.1 = 12 is even, so the pulse is on. Before SlowBeepTime it
            // simply copies PlayerIsCurrentlyVisible.
            if (TimeLaserOnTarget > SlowBeepTime && TimeLaserOnTarget <= FastBeepTime) {
                PlayerIsActuallyVisible = ((int)(TimeLaserOnTarget / 0.1f) % 2 == 0);
            }
            else if( TimeLaserOnTarget > FastBeepTime ) {
                PlayerIsActuallyVisible = ((int)(TimeLaserOnTarget / 0.05f) % 2 == 0);
            }
        }
        // The targeting sound plays only on on-pulses: quieter at normal pitch in the slow phase,
        // louder and higher-pitched in the fast phase, and muted otherwise.
        if( (TimeLaserOnTarget > SlowBeepTime && TimeLaserOnTarget <= FastBeepTime) && PlayerIsActuallyVisible) {
            TargetAudioSource.volume = 0.75f;
            TargetAudioSource.pitch = 1.0f;
        }
        else if( (TimeLaserOnTarget > FastBeepTime) && PlayerIsActuallyVisible ) {
            TargetAudioSource.volume = 2.0f;
            TargetAudioSource.pitch = 1.5f;
        }
        else {
            TargetAudioSource.volume = 0.00f;
        }
        
        // Lock-on time grows only while the player is visible, the muzzle is inside the 0.95 cone
        // and the shot cooldown has run out. If any of these fails, the time resets to zero and
        // the beep sequence starts over.
        if( PlayerIsCurrentlyVisible &&
            Vector3.Dot(BulletExitPoint.transform.forward, direction) > 0.95f &&
            TimeUntilNextShot < 0 )
        {
            TimeLaserOnTarget += Time.deltaTime;
            // Flash on for each pulse
            if( PlayerIsActuallyVisible ) {
                if(TargetLaser == null) {
                    TargetLaser = (GameObject)Instantiate(TargetLaserPrefab);
                }
                AimLaser();
            }
            else {
                // Off-pulses destroy the laser so that it blinks in step with the beep.
                if( TargetLaser != null ) {
                    Destroy(TargetLaser);
                }
                TargetLaser = null;
            }
        }
        else {
            if( TargetLaser != null ) {
                Destroy(TargetLaser);
            }
            TargetLaser = null;
            TimeLaserOnTarget = 0;
        }

        // The first sighting alerts nearby allies and sets the aim point 0.35 units below the
        // player's transform position.
        if( IsAwareOfPlayer == false && PlayerIsCurrentlyVisible )
        {
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
            IsAwareOfPlayer = true;
            LastKnownPlayerPosition = Player.transform.position - new Vector3(0, 0.35f, 0);
        }


        if( IsAwareOfPlayer && PlayerIsCurrentlyVisible)
        {
            TimeUntilNextIdleSound = 2.0f + Random.value * 2.0f;
            field_of_view = 1.0f;           // Grim, resolute focus

            // The aim point follows the player only until TargetDelay, so late in the lock the
            // laser and the rotators hold a fixed spot.
            if( TimeLaserOnTarget < TargetDelay ) {
                LastKnownPlayerPosition = Player.transform.position - new Vector3(0, 0.35f, 0);
            }

            TimeUntilReaction -= Time.deltaTime;
            // A shot needs all of these together: the lock held past FinishBeepTime, the cooldown
            // and the reaction delay both run out, and the muzzle still aligned.
            if ( TimeLaserOnTarget > FinishBeepTime && (TimeUntilNextShot < 0 && TimeUntilReaction < 0) && Vector3.Dot(BulletExitPoint.transform.forward, direction) > 0.95f) {
                TakeShot();
            }

            // The body and both guns turn toward the stored aim point, not toward the live player
            // position.
            MainBodyRotator.enabled = true;
            RightGunRotator.enabled = true;
            LeftGunRotator.enabled = true;
            MainBodyRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            RightGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            LeftGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            MainBodyRotator.AssignTarget(LastKnownPlayerPosition);
            RightGunRotator.AssignTarget(LastKnownPlayerPosition);
            LeftGunRotator.AssignTarget(LastKnownPlayerPosition);
        }
        else
        {
            // While the player is out of sight, every rotator turns back toward its original
            // facing.
            MainBodyRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
            RightGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
            LeftGunRotator.CurrentRotationMode = RotateTowards.RotatorMode.RotateTowardsOrignalFacing;
        }

        if (IsAwareOfPlayer)
        {
            AnimatorComponent.SetBool("IsWalking", true);
            // Horizontal vector from the player to the robot; it uses the player's height, so
            // vertical separation does not count toward the distance.
            Vector3 directionRobotToPlayer = new Vector3(transform.position.x, Player.transform.position.y, transform.position.z) - Player.transform.position;
            float distanceToPlayer = directionRobotToPlayer.magnitude;
            // Within 4 units the robot heads for a point 3 units from the player on its own side,
            // so it holds its distance instead of closing in. At 2 units away it backs out to 3.
            if (distanceToPlayer < 4.0f) 
            {
                directionRobotToPlayer = directionRobotToPlayer / distanceToPlayer;
                Vector3 CircleAroundTargetPoint = Player.transform.position + (directionRobotToPlayer * 3);
                MapNavigatorComponent.SetDestination(CircleAroundTargetPoint);
            }
            else
            {
                MapNavigatorComponent.SetDestination(Player.transform.position);
            }
            return;
        }
        else
        {
            AnimatorComponent.SetBool("IsWalking", false);
        }
    }

    /// <summary>
    /// Places the laser at TargetLaserOrigin pointing at LastKnownPlayerPosition. The length check
    /// skips reorienting when the aim point sits exactly at the origin, where normalized gives a
    /// zero vector. TargetLaser must be non-null and carry a LaserBeam component.
    /// </summary>
    private void AimLaser()
    {
        Vector3 destination = LastKnownPlayerPosition - TargetLaserOrigin.position;
        TargetLaser.transform.position = TargetLaserOrigin.position;
    
        Vector3 direction = destination.normalized;
        if( direction.sqrMagnitude > 0.01f) {
            TargetLaser.transform.forward = direction;
        }
        TargetLaser.GetComponent<LaserBeam>().ProjectBeam();
    }
}
