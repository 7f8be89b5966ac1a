/*
 * Drives a boss helicopter that patrols linked waypoints, alternates bombing runs with gunfire at
 * the player, and has to be downed three times. Each frame, Update picks the next waypoint once
 * the helicopter is close to the current one and has waited long enough. It then steers and eases
 * the body toward that waypoint and adds procedural hover, pitch, roll and tilt to the
 * HoverSection child. Deaths reported by the Damageable component go to OnHeliDeath, which sends
 * the craft along run and hide waypoint chains to drop off backup soldiers; it is revived once
 * every map enemy is dead. The third death opens the exit and lets the helicopter spin down until
 * it touches solid map geometry, where it is replaced by a physics-driven wreck.
 */
using System.Linq;
using System;

using UnityEngine;
using Random = UnityEngine.Random;

public class Helicopter : MonoBehaviour
{
    public AudioSource HeliEngineSource;
    public AudioSource PilotVoiceSource;
    public GameObject[] SmokeObjects;
    public GameObject[] FireObjects;

    public GameObject[] BackupEnemies;
    public Transform[] BackupSpawnLocations;

    public GameObject ExitClosed;
    public GameObject ExitOpen;

    public enum LookTarget { Player, Neutral }

    public AudioClip[] StartClips;
    public AudioClip[] GiveDamageClips;
    public AudioClip[] TakeDamageClips;
    public AudioClip[] DeathClips;
    public AudioClip[] TauntClips;
    public AudioClip[] SendGuardsClips;
    public AudioClip[] DeadGuardsClips;
    /// <summary>
    /// Index of the clip last played from each set; PlayVoiceClipLowPriority uses it so the same
    /// clip is not picked twice in a row.
    /// </summary>
    private int PreviousGiveDamageClip;
    private int PreviousTakeDamageClip;
    private int PreviousTauntClip;
    private int PreviousSendGuardsClip;
    private int PreviousDeadGuardsClip;
    /// <summary>
    /// Stays false until an opening or dead-guards line plays on arrival at a patrol waypoint;
    /// damage and taunt lines are suppressed until then.
    /// </summary>
    private bool PlayedFirstVoiceLine = false;

    /// <summary>
    /// Cooldown timestamps in realtime seconds; negative infinity lets the first clip of each kind
    /// pass the 8 second gate at once.
    /// </summary>
    private float LastTimeOfTakeDamageSound = float.NegativeInfinity;
    private float LastTimeOfGiveDamageSound = float.NegativeInfinity;
    private float LastTimeOfTaunt = float.NegativeInfinity;
    /// <summary>
    /// Set back to true on each revive, so the next arrival at a patrol waypoint plays an
    /// opening-style line again.
    /// </summary>
    private bool FlagStartClipToPlay = true;

    public RandomSpeedModulator HoverSpeedModulator;
    public RandomSpeedModulator HoverAmountModulator;

    public RandomSpeedModulator RollSpeedModulator;
    public RandomSpeedModulator RollAmountModulator;

    public RandomSpeedModulator PitchSpeedModulator;
    public RandomSpeedModulator PitchAmountModulator;

    public Transform HoverSection;

    public HeliWaypoint[] HeliWaypoints;
    public HeliWaypoint[] RunAwaypoints;
    public HeliWaypoint[] HideAwaypoints;

    public HeliWaypoint MapCenterWaypoint;
    public HeliWaypoint HeliLandWaypoint;
    public HeliWaypoint StrafeWaypoint;

    public GameObject BombPrefab;

    public Transform BombLocation;

    public Transform BulletExitPoint;

    public Transform EyePosition;
    public GameObject ShotAnimation;
    public GameObject BulletObject;

    public float BulletSpeed;

    public GameObject ExplodedHelicopter;

    /// <summary>
    /// Half-width of the uniform random offset added to each axis of the unit aim direction in
    /// TakeShot.
    /// </summary>
    public float MissFactor = 0.01f;
    /// <summary>
    /// DeathCount goes up on every Damageable death; the third death is final and is not followed
    /// by a revive.
    /// </summary>
    public bool IsTruelyDead { get { return DeathCount >= 3; } }

    /// <summary>
    /// Update returns immediately until this has been called, either from outside or by the
    /// helicopter taking damage.
    /// </summary>
    public void TriggerStart() { StartTriggered = true; }

    private void Start()
    {
        // Seeding a random previous index means the first low-priority clip from each set avoids
        // one randomly chosen entry.
        PreviousGiveDamageClip = Random.Range(0, GiveDamageClips.Length);
        PreviousTakeDamageClip = Random.Range(0, TakeDamageClips.Length);
        PreviousTauntClip = Random.Range(0, TauntClips.Length);
        PreviousSendGuardsClip = Random.Range(0, SendGuardsClips.Length);
        PreviousDeadGuardsClip = Random.Range(0, DeadGuardsClips.Length);

        // Each modulator is initialized here before Update starts calling Tick on it.
        HoverSpeedModulator.Initialize();
        HoverAmountModulator.Initialize();
        RollSpeedModulator.Initialize();
        RollAmountModulator.Initialize();
        PitchSpeedModulator.Initialize();
        PitchAmountModulator.Initialize();

        PhysicsInfo = GetComponent<TrackedObjectPhysicsCalculator>();

        BombDropper = BombLocation.GetComponent<AudioSource>();

        // The first leg runs from the landing waypoint to the map center while the helicopter
        // looks 1000 units straight ahead.
        PreviousTargetWayPoint = HeliLandWaypoint;
        TargetWayPoint = MapCenterWaypoint;
        LookPosition = PreviousLookPosition = transform.position + transform.forward * 1000.0f;
        // The first waypoint decision happens after half a second spent near the map center.
        NextChange = 0.5f;
        CurrentLookTarget = PreviousLookTarget = LookTarget.Neutral;

        BombHatchAnimator = GetComponent<Animator>();

        damageComponent = GetComponent<Damageable>();
        damageComponent.OnDeathHandler += new Damageable.DamageEventHandler(OnHeliDeath);
        damageComponent.OnDamageHandler += new Damageable.DamageEventHandler(OnHeliDamage);

        // Both damage and death of the player count as hits dealt by the helicopter; both handlers
        // are removed again on the final death.
        Damageable playerDamage = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetComponent<Damageable>();
        playerDamage.OnDamageHandler += new Damageable.DamageEventHandler(OnPlayerDamage);
        playerDamage.OnDeathHandler += new Damageable.DamageEventHandler(OnPlayerDamage);

        // Taunts are attempted by method name every 25 seconds, starting 25 seconds after Start.
        InvokeRepeating("AttemptTaunt", 25.0f, 25.0f);
    }

    public enum LeftRight { Left, Right }

    /// <summary>
    /// Walks LeftPoint links from the waypoint until StaticMapArea accepts one, counting the steps.
    /// It then walks RightPoint links from the same start for at most that many steps and returns
    /// Right if it finds an accepted point, so ties go to Right. Example: left needs 3 steps and
    /// right needs 2, so the result is Right.
    /// </summary>
    private LeftRight AvailableWaypointDirection(HeliWaypoint waypoint)
    {
        LeftRight ret = LeftRight.Left;

        HeliWaypoint leftWaypoint = waypoint;
        int lc = 0;
        do
        {
            lc++;
            if (StaticMapArea.IsOK(leftWaypoint))
            {
                ret = LeftRight.Left;
                break;
            }
            leftWaypoint = leftWaypoint.LeftPoint;
        } while (true);

        int lc2 = 0;
        do
        {
            lc2++;
            if (lc2 > lc)
            {
                break;
            }
            if (StaticMapArea.IsOK(waypoint))
            {
                ret = LeftRight.Right;
                break;
            }
            waypoint = waypoint.RightPoint;
        } while (true);

        return ret;
    }

    /// <summary>
    /// Chooses the waypoint after the given one. Points on the run and hide chains move one way
    /// while dead (RightPoint) and the other way while alive (LeftPoint). Any other point picks a
    /// neighbor that StaticMapArea accepts, using a coin flip when both are accepted.
    /// </summary>
    private HeliWaypoint GetNextWaypointFrom(HeliWaypoint waypoint)
    {
        if (RunAwaypoints.Contains(waypoint) || HideAwaypoints.Contains(waypoint))
        {
            if (damageComponent.IsDead())
            {
                return waypoint.RightPoint;
            }
            else
            {
                return waypoint.LeftPoint;
            }
        }

        bool left = StaticMapArea.IsOK(waypoint.LeftPoint);
        bool right = StaticMapArea.IsOK(waypoint.RightPoint);
        // NextWaypointValid only becomes false when neither direct neighbor is accepted; Update
        // reads it to skip the pause at the next waypoint.
        NextWaypointValid = true;

        if (left && right)
        {
            if (Random.value > 0.5f)
            {
                return waypoint.LeftPoint;
            }
            else
            {
                return waypoint.RightPoint;
            }
        }
        else if (left)
        {
            return waypoint.LeftPoint;
        }
        else if (right)
        {
            return waypoint.RightPoint;
        }
        
        // With no accepted neighbor, the direction is chosen by searching further along both
        // chains, and the neighbor on that side is returned even though it was rejected.
        NextWaypointValid = false;

        if (AvailableWaypointDirection(waypoint) == LeftRight.Left)
        {
            return waypoint.LeftPoint;
        }
        else
        {
            return waypoint.RightPoint;
        }
    }

    private Vector3 PositionOf(HeliWaypoint waypoint)
    {
        return waypoint.transform.position;
    }

    private Vector3 PlayerPos()
    {
        // With no player present, the landing waypoint is used as the target. Both cases aim 3
        // units above the base position.
        bool isPlayerMissing = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance == null;
        if (isPlayerMissing)
        {
            return HeliLandWaypoint.transform.position + new Vector3(0.0f, 3.0f, 0.0f);
        }
        return Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position + new Vector3(0.0f, 3.0f, 0.0f);
    }

    /// <summary>
    /// Midpoint between the waypoint and the player, raised to the player's aim height, so the
    /// helicopter looks partly toward where it is heading.
    /// </summary>
    private Vector3 HalfPlayerPos(HeliWaypoint waypoint)
    {
        Vector3 ret = (PositionOf(waypoint) + PlayerPos()) * 0.5f;
        ret.y = PlayerPos().y;
        return ret;
    }

    private Vector3 NeutralLookPosition()
    {
        Vector3 forward = transform.forward;
        forward.y = 0.0f;
        return transform.position + forward * 100.0f;
    }

    /// <summary>
    /// Point 1000 units out along the flat direction of the current leg, used so the helicopter
    /// faces its direction of travel during a bombing run.
    /// </summary>
    private Vector3 PastNextTarget()
    {
        Vector3 direction = TargetWayPoint.transform.position - PreviousTargetWayPoint.transform.position;
        direction.y = 0.0f;
        return PreviousTargetWayPoint.transform.position + direction.normalized * 1000.0f;
    }

    /// <summary>
    /// Moves StrafeWaypoint 30 units past the player on the line from the helicopter, at map-center
    /// height, so the run passes over the player. It then links the new point to patrol waypoints
    /// near it so the route can continue afterwards.
    /// </summary>
    private void UpdateStrafeWaypoint()
    {
        Vector3 towards_player = (PlayerPos() - transform.position).normalized;
        StrafeWaypoint.transform.position = PlayerPos() + towards_player * 30.0f;
        StrafeWaypoint.transform.position = new Vector3(StrafeWaypoint.transform.position.x, MapCenterWaypoint.transform.position.y, StrafeWaypoint.transform.position.z);

        HeliWaypoint first = null;
        HeliWaypoint second = null;
        HeliWaypoint third = null;

        // Single-pass insertion keeps the three patrol waypoints nearest to the strafe point in
        // order. Example: distances 12, 5, 20, 8 give first = 5, second = 8, third = 12.
        foreach (HeliWaypoint x in HeliWaypoints)
        {
            float firstDist = (first == null) ? float.PositiveInfinity : Vector3.Distance(first.transform.position, StrafeWaypoint.transform.position);
            float secondDist = (second == null) ? float.PositiveInfinity : Vector3.Distance(second.transform.position, StrafeWaypoint.transform.position);
            float thirdDist = (third == null) ? float.PositiveInfinity : Vector3.Distance(third.transform.position, StrafeWaypoint.transform.position);
            float newDist = Vector3.Distance(x.transform.position, StrafeWaypoint.transform.position);

            if (newDist < firstDist)
            {
                third = second;
                second = first;
                first = x;
            }
            else if (newDist < secondDist)
            {
                third = second;
                second = x;
            }
            else if (newDist < thirdDist)
            {
                third = x;
            }
        }

        // The nearest waypoint is not used; the second and third nearest become the neighbors that
        // GetNextWaypointFrom chooses from after the run.
        StrafeWaypoint.LeftPoint = second;
        StrafeWaypoint.RightPoint = third;
    }

    private bool NextWaypointValid = true;

    private void OnHeliDamage()
    {
        // Taking damage also starts the fight, so an unprovoked attack wakes the helicopter.
        TriggerStart();

        if (PlayedFirstVoiceLine)
        {
            PlayVoiceClipLowPriority(TakeDamageClips, ref PreviousTakeDamageClip, ref LastTimeOfTakeDamageSound);
        }
    }

    /// <summary>
    /// Plays a taunt only during the patrol phase. Both the previous and the current target must be
    /// patrol waypoints or the strafe point, the first voice line must have played, and the start
    /// must have been triggered.
    /// </summary>
    private void AttemptTaunt()
    {
        if (!PlayedFirstVoiceLine) { return; }
        bool wasAtRestTurn = false;
        if (HeliWaypoints.Contains(PreviousTargetWayPoint) || PreviousTargetWayPoint == StrafeWaypoint)
        {
            wasAtRestTurn = true;
        }
        bool isAtRestTurn = false;
        if (HeliWaypoints.Contains(TargetWayPoint) || TargetWayPoint == StrafeWaypoint)
        {
            isAtRestTurn = true;
        }
        if (!wasAtRestTurn || !isAtRestTurn)
        {
            return;
        }

        if (!StartTriggered)
        {
            return;
        }

        if (LastTimeOfGiveDamageSound > Time.realtimeSinceStartup + 5.0f)
        {
            return;
        }

        if (LastTimeOfTakeDamageSound > Time.realtimeSinceStartup + 5.0f)
        {
            return;
        }

        PlayVoiceClipLowPriority(TauntClips, ref PreviousTauntClip, ref LastTimeOfTaunt);
    }

    /// <summary>
    /// Shared gate for interruptible lines. A line plays only after the start trigger, while alive,
    /// while the pilot is silent, and at least 8 seconds after the last line from the same
    /// category.
    /// </summary>
    private void PlayVoiceClipLowPriority(AudioClip[] clipSet, ref int previousIndex, ref float previousPlayTime)
    {
        if (!StartTriggered)
        {
            return;
        }

        if (damageComponent.IsDead())
        {
            return;
        }

        if (PilotVoiceSource.isPlaying)
        {
            return;
        }

        if (Time.realtimeSinceStartup < previousPlayTime + 8.0f)
        {
            return;
        }

        // Draws from one fewer index and shifts values at or above the previous index up by one.
        // Example: 4 clips with previous index 2 give 0 to 2, where 2 becomes 3, so the result is
        // 0, 1 or 3.
        int newIndex = Random.Range(0, clipSet.Length - 1);
        if (newIndex >= previousIndex)
        {
            newIndex++;
        }

        previousIndex = newIndex;
        PilotVoiceSource.PlayOneShot(clipSet[newIndex]);
        previousPlayTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Cuts off whatever the pilot is saying and plays any clip from the set, possibly repeating
    /// the last one, with no cooldown.
    /// </summary>
    private void PlayVoiceClipHighPriority(AudioClip[] clipSet)
    {
        PilotVoiceSource.Stop();

        int newIndex = Random.Range(0, clipSet.Length);
        PilotVoiceSource.PlayOneShot(clipSet[newIndex]);
    }

    private void OnPlayerDamage()
    {
        if (PlayedFirstVoiceLine)
        {
            PlayVoiceClipLowPriority(GiveDamageClips, ref PreviousGiveDamageClip, ref LastTimeOfGiveDamageSound);
        }
    }

    /// <summary>
    /// Called on each Damageable death. Smoke shows after every death and fire from the second
    /// death on. The first two deaths send the craft fleeing along a run chain with guards to drop
    /// off; the third is final.
    /// </summary>
    private void OnHeliDeath()
    {
        DeathCount++;
        ReadyToRevive = false;

        foreach (GameObject x in SmokeObjects)
        {
            x.SetActive(true);
        }

        if (DeathCount > 1)
        {
            foreach (GameObject x in FireObjects)
            {
                x.SetActive(true);
            }
        }

        if (DeathCount < 3)
        {
            // The integer overload of Random.Range excludes its maximum, so only the first two run
            // waypoints are picked.
            TargetWayPoint = RunAwaypoints[Random.Range(0, 2)];

            // Backup guard count by difficulty: 3 on Easy, 4 on Medium, 5 on Hard, and 6 for any
            // other setting.
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
            {
                EnemiesToSpawn = 3;
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
            {
                EnemiesToSpawn = 4;
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
            {
                EnemiesToSpawn = 5;
            }
            else
            {
                EnemiesToSpawn = 6;
            }

            if (DeathCount == 2)
            {
                damageComponent.AddToWeaponKillCount = true;
            }
        }
        else
        {
            // Final death: awards the score bonus, swaps the closed exit for the open one, and
            // starts the crash.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ScoreBonus += 50000.0f;

            ExitClosed.SetActive(false);
            ExitOpen.SetActive(true);

            Damageable playerDamage = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetComponent<Damageable>();
            // Removing with a new delegate instance works because C# delegate removal matches on
            // target and method.
            playerDamage.OnDamageHandler -= new Damageable.DamageEventHandler(OnPlayerDamage);
            playerDamage.OnDeathHandler -= new Damageable.DamageEventHandler(OnPlayerDamage);

            PreviousTargetWayPoint = TargetWayPoint;
            TargetWayPoint = HeliLandWaypoint;

            // Aims the crash at the landing point, moved by up to 15 units on each horizontal axis
            // and placed at height -2.
            TargetWayPoint.transform.position = new Vector3(TargetWayPoint.transform.position.x + Random.value * 30.0f - 15.0f, -2.0f, TargetWayPoint.transform.position.z + Random.value * 30.0f - 15.0f);

            // Slows the final descent; Update raises MaxSpeed again by 0.3 per second.
            MaxSpeed = 0.3f;

            // Only the sign matters here: it sets the direction in which Update builds up the
            // spin.
            if (Random.value > 0.5f)
            {
                DeathSpinSpeed += Time.deltaTime;
            }
            else
            {
                DeathSpinSpeed -= Time.deltaTime;
            }

            PlayVoiceClipHighPriority(DeathClips);

            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopKills += 1;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.EnemyIDCode.Helicopter);
            if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ChallengeModeUnlocked)
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ChallengeModeUnlocked = true;
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MessageSystem.AddMessage("Challenge Mode Unlocked");
            }
        }
    }

    private void Explode()
    {
        // Destroy takes effect at the end of the frame, so the transform is still readable for
        // placing the wreck.
        Destroy(gameObject);

        GameObject newParty = Instantiate(ExplodedHelicopter);
        newParty.transform.position = transform.position;
        newParty.transform.rotation = transform.rotation;
        newParty.transform.parent = transform.parent;

        Rigidbody[] parts = newParty.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody part in parts)
        {
            Vector3 recieveForce = (part.gameObject.transform.position - transform.position).normalized;
            // Each wreck part keeps 125% of the hull's smoothed velocity plus an 8 unit outward
            // push from the hull center and a random spin of up to 20 per axis.
            part.velocity = PhysicsInfo.GetSmoothedLinearVelocity() * 1.25f + recieveForce * 8.0f;
            part.angularVelocity = new Vector3(Random.Range(-1.0f, 1.0f) * 20.0f, Random.Range(-1.0f, 1.0f) * 20.0f, Random.Range(-1.0f, 1.0f) * 20.0f);
        }
    }

    private bool IsSpeaking()
    {
        return PilotVoiceSource.isPlaying;
    }

    private bool IsWaiting()
    {
        // Waiting means parked on a hide waypoint while dead: guards are spawned here and the
        // helicopter holds until it can revive.
        return HideAwaypoints.Contains(TargetWayPoint) && damageComponent.IsDead();
    }

    private void Update()
    {
        if (!StartTriggered) { return; }

        // After the final death, touching MapPathSolid geometry within 2.5 units replaces the
        // helicopter with the wreck.
        if (DeathCount > 2 && Physics.CheckSphere(transform.position, 2.5f, 1 << LayerMask.NameToLayer("MapPathSolid")))
        {
            Explode();
        }

        Vector3 playerPos;

        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance == null)
        {
            playerPos = PlayerPos();
        }
        else
        {
            playerPos = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position;
        }

        // TakeShot only fires if this timer is at most 0.5, that is, if the player was seen within
        // the last half second.
        if (CheckIfPlayerIsVisible(playerPos, 0.25f))
        {
            TimeSincePlayerLastSeen = 0.0f;
        }
        else
        {
            TimeSincePlayerLastSeen += Time.deltaTime;
        }

        // MaxSpeed climbs back to 1 at 0.3 per second, so it takes about 2.3 seconds to return
        // from 0.3.
        MaxSpeed = Mathf.Clamp(MaxSpeed + Time.deltaTime * 0.3f, 0.0f, 1.0f);

        float distFromTarget = Vector3.Distance(transform.position, PositionOf(TargetWayPoint));
        float distFromPrev = Vector3.Distance(transform.position, PositionOf(PreviousTargetWayPoint));
        float distBetween = Vector3.Distance(PositionOf(TargetWayPoint), PositionOf(PreviousTargetWayPoint));

        float ratio;

        // Ratio measures progress along the current leg, from 0 at the previous waypoint to 1 at
        // the target. Example: a 40 unit leg with 10 units left gives 0.75; with 12 units covered
        // it gives 0.3.
        if (distFromTarget / distBetween < 0.5)
        {
            ratio = (distBetween - distFromTarget) / distBetween;
        }
        else
        {
            ratio = distFromPrev / distBetween;
        }
        
        Vector3 lookPos = Vector3.forward;

        Vector3 previousLookPosition = (CurrentLookTarget == LookTarget.Neutral ? PreviousLookPosition : PlayerPos());
        Vector3 finalLookPosition = (CurrentLookTarget == LookTarget.Neutral ? LookPosition : PlayerPos());

        // The look point blends from the previous look to LookPosition over the first half of the
        // leg and then on to the final look. Example: ratio 0.3 blends 60% of the way through the
        // first half.
        if (ratio < 0.5f)
        {
            lookPos = Vector3.Slerp(previousLookPosition, LookPosition, ratio * 2.0f);
        }
        else
        {
            lookPos = Vector3.Slerp(LookPosition, finalLookPosition, ratio * 2.0f - 1.0f);
        }

        Vector3 wantDir = (lookPos - transform.position).normalized;

        // Away from patrol waypoints the heading is kept level; leaving a patrol waypoint it may
        // also pitch toward the look point.
        if (!HeliWaypoints.Contains(PreviousTargetWayPoint))
        {
            wantDir.y = 0.0f;
        }

        // After the final death, the engine pitch winds down while the yaw spin grows by 200
        // degrees per second, up to 500 either way, replacing normal steering.
        if (DeathCount > 2)
        {
            HeliEngineSource.pitch -= Time.deltaTime * 0.3f;
            if (HeliEngineSource.pitch < 0.0f)
            {
                HeliEngineSource.pitch = 0.0f;
            }

            HeliEngineSource.volume += Time.deltaTime * 0.3f;
            if (HeliEngineSource.volume > 1.75f)
            {
                HeliEngineSource.volume = 1.75f;
            }

            if (DeathSpinSpeed > 0.0f)
            {
                DeathSpinSpeed += Time.deltaTime * 200.0f;
            }
            else
            {
                DeathSpinSpeed -= Time.deltaTime * 200.0f;
            }

            if (DeathSpinSpeed > 500.0f)
            {
                DeathSpinSpeed = 500.0f;
            }

            if (DeathSpinSpeed < -500.0f)
            {
                DeathSpinSpeed = -500.0f;
            }

            transform.Rotate(new Vector3(0.0f, DeathSpinSpeed * Time.deltaTime, 0.0f));
        }
        else
        {
            transform.forward = Vector3.RotateTowards(transform.forward, wantDir, 3.0f * Time.deltaTime, 1.0f);
        }

        TimeUntilNextBombDrop -= Time.deltaTime;

        // The bomb hatch stays open during a strafe run until the helicopter is within 5 units of
        // the strafe point.
        if (TargetWayPoint == StrafeWaypoint && distFromTarget > 5.0f)
        {
            BombHatchAnimator.SetBool("IsOpen", true);

            if (TimeUntilNextBombDrop < 0.0f)
            {
                DropBomb();
            }
        }
        else
        {
            BombHatchAnimator.SetBool("IsOpen", false);
        }

        // Within 8 units of a patrol waypoint, a flagged arrival plays the opening line before the
        // first death and the dead-guards line after it, and unlocks the other voice lines.
        if (distFromTarget < 8.0f)
        {
            if (HeliWaypoints.Contains(TargetWayPoint))
            {
                if (FlagStartClipToPlay)
                {
                    if (DeathCount < 1)
                    {
                        PlayVoiceClipHighPriority(StartClips);
                    }
                    else
                    {
                        PlayVoiceClipHighPriority(DeadGuardsClips);
                    }

                    FlagStartClipToPlay = false;
                    PlayedFirstVoiceLine = true;
                }
            }
        }

        // Near the target, the change timer runs only while the pilot is silent and not waiting.
        // Shots count down here; away from the target the shot timer keeps being reset.
        if (distFromTarget < 3.0f)
        {
            if (!IsSpeaking() && !IsWaiting())
            {
                NextChange -= Time.deltaTime;
            }

            TimeUntilNextShot -= Time.deltaTime;
            if (TimeUntilNextShot < 0.0f)
            {
                // If TakeShot declines, the timer stays negative, so the shot is tried again every
                // frame.
                TakeShot();
            }

            if (IsWaiting() && EnemiesToSpawn > 0)
            {
                // Each outer pass makes up to 50 random location attempts and spawns at most one
                // guard, with twice the guard count as the pass limit. Example: 4 guards allow 8
                // passes and up to 400 attempts.
                int safetyLoop = EnemiesToSpawn * 2;
                while (EnemiesToSpawn > 0 && safetyLoop>0)
                {
                    safetyLoop--;
                    for (int i=0; i<50; i++)
                    {
                        Transform spawnTransform = BackupSpawnLocations[Random.Range(0, BackupSpawnLocations.Length)];

                        if (!StaticMapArea.IsOK(spawnTransform))
                        {
                            continue;
                        }

                        // The capsule from 0.35 to 1.55 units above the spawn point, radius 0.3,
                        // must be clear of map and navigation colliders.
                        if (!Physics.CheckCapsule(spawnTransform.position + new Vector3(0.0f, 0.35f, 0.0f), spawnTransform.position + new Vector3(0.0f, 1.55f, 0.0f), 0.3f,
                            1 << LayerMask.NameToLayer("MapPathSolid") | 1 << LayerMask.NameToLayer("MapPathInvisible") | 1 << LayerMask.NameToLayer("NavigationCollider")))
                        {
                            GameObject enemy = Instantiate(BackupEnemies[Random.Range(0, BackupEnemies.Length)]);
                            enemy.transform.position = spawnTransform.position;
                            enemy.transform.forward = spawnTransform.forward;
                            enemy.transform.parent = spawnTransform.parent;

                            enemy.GetComponent<MapNavigator>().GraphIndex = 2;

                            Damageable damage = enemy.GetComponent<Damageable>();
                            // Registering the guard in Map.Enemies means AllEnemiesDead below
                            // stays false until it is killed.
                            Singleton<GlobalGameInfo>.Instance.Map.Enemies.Add(damage);

                            EnemiesToSpawn -= 1;

                            enemy.GetComponent<SoldierControllerReworked>().MakeAwareOfPlayer();
                            break;
                        }
                    }
                }

                // This runs in the same frame the spawning ends, so the send-guards line plays
                // once per stop.
                PlayVoiceClipHighPriority(SendGuardsClips);
            }
            else if (IsWaiting())
            {
                ReadyToRevive = true;
            }
        }
        else
        {
            TimeUntilNextShot = MinShotTime + Random.value * (MaxShotTime - MinShotTime);
        }
        
        if (null != Singleton<GlobalGameInfo>.Instance.Map)
        {
            // Revive requires that the guards for this stop were spawned, the helicopter parked
            // and waited, and every map enemy is dead. The flag restored here plays a fresh
            // opening line at the next patrol waypoint.
            if (Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead() && DeathCount < 3 && EnemiesToSpawn <= 0 && ReadyToRevive)
            {
                damageComponent.Revive();
                ReadyToRevive = false;
                FlagStartClipToPlay = true;
            }
        }

        // The engine fades out at 0.3 per second while heading to a hide waypoint, and fades back
        // in up to full volume otherwise.
        if (HideAwaypoints.Contains(TargetWayPoint))
        {
            HeliEngineSource.volume -= 0.3f * Time.deltaTime;
            if (HeliEngineSource.volume < 0.0f)
            {
                HeliEngineSource.volume = 0.0f;
            }
        }
        else
        {
            HeliEngineSource.volume += 0.3f * Time.deltaTime;
            if (HeliEngineSource.volume > 1.0f)
            {
                HeliEngineSource.volume = 1.0f;
            }
        }

        if (NextChange < 0 && DeathCount < 3)
        {
            PreviousTargetWayPoint = TargetWayPoint;
            if (HeliWaypoints.Contains(TargetWayPoint))
            {
                // From a patrol waypoint, the next move is a strafe run 75% of the time, but never
                // two runs in a row, so bombing runs and patrol moves alternate.
                if (Random.value < 0.75f && !LastAttackWasBomb)
                {
                    UpdateStrafeWaypoint();
                    TargetWayPoint = StrafeWaypoint;
                    LastAttackWasBomb = true;
                }
                else
                {
                    TargetWayPoint = GetNextWaypointFrom(TargetWayPoint);
                    LastAttackWasBomb = false;
                }
            }
            else
            {
                TargetWayPoint = GetNextWaypointFrom(TargetWayPoint);
            }

            PreviousLookTarget = CurrentLookTarget;
            // During a run the helicopter looks ahead along the leg. Other legs look at the player
            // unless the leg starts at the map center, where only LookPosition is aimed at the
            // player.
            if (TargetWayPoint == StrafeWaypoint)
            {
                PreviousLookPosition = LookPosition;
                Vector3 newForward = transform.forward;
                newForward.y = 0.0f;
                LookPosition = PastNextTarget();
                PreviousLookPosition = LookPosition;
                CurrentLookTarget = LookTarget.Neutral;
            }
            else if (PreviousTargetWayPoint != MapCenterWaypoint)
            {
                CurrentLookTarget = LookTarget.Player;
                LookPosition = HalfPlayerPos(TargetWayPoint);
            }
            else
            {
                LookPosition = PlayerPos();
            }

            // The helicopter pauses 2 to 4 seconds only after leaving a patrol waypoint for
            // another valid one while alive; otherwise the next decision comes on the first frame
            // near the target.
            if (HeliWaypoints.Contains(PreviousTargetWayPoint) && TargetWayPoint != StrafeWaypoint && NextWaypointValid && !damageComponent.IsDead())
            {
                NextChange = 2 + Random.value * 2;
            }
            else
            {
                NextChange = 0;
            }
        }

        // The velocity decays at a rate of 5 per second, and each frame adds a pull of 20% of the
        // offset to the target, capped at MaxSpeed. Example: 10 units away gives a pull of 2,
        // capped to at most 1.
        Velocity -= Velocity * 5.0f * Time.deltaTime;

        Vector3 wantVelocity = ((PositionOf(TargetWayPoint) - transform.position) * 0.2f);
        if (wantVelocity.magnitude > MaxSpeed) 
        {
            wantVelocity = wantVelocity.normalized * MaxSpeed;
        }

        Velocity += wantVelocity;
        
        transform.position += Velocity * Time.deltaTime;

        HoverSpeedModulator.Tick(Time.deltaTime);
        HoverAmountModulator.Tick(Time.deltaTime);
        RollSpeedModulator.Tick(Time.deltaTime);
        RollAmountModulator.Tick(Time.deltaTime);
        PitchSpeedModulator.Tick(Time.deltaTime);
        PitchAmountModulator.Tick(Time.deltaTime);

        // The phase values build up over time at modulated speeds, and their sines give a bob plus
        // pitch and roll wobble around a -90 degree base pitch.
        HoverValue += HoverSpeedModulator.CurrentSpeed * Time.deltaTime;
        HoverSection.transform.localPosition = new Vector3(0.0f, Mathf.Sin(HoverValue) * HoverAmountModulator.CurrentSpeed, 0.0f);

        PitchValue += PitchSpeedModulator.CurrentSpeed * Time.deltaTime;
        RollValue += RollSpeedModulator.CurrentSpeed * Time.deltaTime;
        HoverSection.transform.localEulerAngles = new Vector3(Mathf.Sin(PitchValue) * PitchAmountModulator.CurrentSpeed- 90.0f, Mathf.Sin(RollValue) * RollAmountModulator.CurrentSpeed, 0.0f);

        // The body tilts about the horizontal axis perpendicular to travel by -0.0225 per unit of
        // speed; since speed is never negative, only the -0.75 limit applies, from about 33 units
        // per second upward.
        Vector3 horizVelocity = PhysicsInfo.GetSmoothedLinearVelocity();
        horizVelocity.y = 0.0f;
        Vector3 moveAxis = Vector3.Cross(horizVelocity.normalized, Vector3.up);
        float tiltAngle = horizVelocity.magnitude * -0.0225f;
        if (tiltAngle > 0.75f)
        {
            tiltAngle = 0.75f;
        }
        else if (tiltAngle < -0.75f)
        {
            tiltAngle = -0.75f;
        }

        HoverSection.transform.RotateAround(moveAxis, tiltAngle);
    }

    /// <summary>
    /// Returns false when the direction from the player to the eye agrees with the eye's forward by
    /// more than the given dot value. Otherwise it casts a ray from the player toward the eye
    /// against map and navigation layers and returns true only if the first hit is this helicopter.
    /// </summary>
    private bool CheckIfPlayerIsVisible(Vector3 playerPos, float fov_as_dot)
    {
        Vector3 fromMe = EyePosition.position - playerPos;
        fromMe.Normalize();

        float dot = Vector3.Dot(fromMe, EyePosition.forward);

        if (dot > fov_as_dot)
        {
            return false;
        }

        Ray ray = new Ray(playerPos, fromMe);
        RaycastHit hitInfo;
        int layerMask = (1 << LayerMask.NameToLayer("MapPathSolid") | 1 << LayerMask.NameToLayer("MapPathInvisible") | 1 << LayerMask.NameToLayer("NavigationCollider"));
        float maxDistance = 2000.0f;

        if (Physics.Raycast(ray, out hitInfo, maxDistance, layerMask))
        {
            if (hitInfo.transform.gameObject == this.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    private void DropBomb()
    {
        if (damageComponent.IsDead()) { return; }

        BombDropper.pitch = Random.Range(1.6f, 1.8f);
        BombDropper.Play();

        GameObject newBomb = Instantiate(BombPrefab);
        newBomb.transform.position = BombLocation.position;
        newBomb.transform.eulerAngles = new Vector3(Random.value * 360.0f, Random.value * 360.0f, Random.value * 360.0f);
        newBomb.transform.parent = transform.parent;
        Rigidbody newBombBody = newBomb.GetComponent<Rigidbody>();
        // The bomb inherits 35% of the helicopter's velocity and falls at 10 units per second,
        // with up to 2.5 units of horizontal scatter and a random tumble.
        newBombBody.velocity = PhysicsInfo.GetSmoothedLinearVelocity() * 0.35f + new Vector3(Random.value * 5.0f - 2.5f, -10.0f, Random.value * 5.0f - 2.5f);
        newBombBody.angularVelocity = new Vector3(Random.value * 800.0f - 400.0f, Random.value * 800.0f - 400.0f, Random.value * 800.0f - 400.0f);

        // Bombs drop every 0.10 to 0.14 seconds while the hatch is open.
        TimeUntilNextBombDrop = 0.1f + Random.value * 0.04f;
    }

    protected float TimeUntilNextShot = 1.0f;
    public float MinShotTime = 0.5f;
    public float MaxShotTime = 1.0f;

    private bool LastAttackWasBomb = true;

    /// <summary>
    /// The strongly negative start lets the first near-target frame pick a new waypoint at once,
    /// although Start sets this timer to 0.5.
    /// </summary>
    private float NextChange = -10.0f;

    /// <summary>
    /// Fires one aimed shot and returns true. It returns false without resetting the timer when the
    /// player was not seen recently, when dead, when no bullet prefab is set, or when the player is
    /// outside the cone in front of the muzzle, where the dot product is below 0.2.
    /// </summary>
    private bool TakeShot()
    {
        if (TimeSincePlayerLastSeen > 0.5f)
        {
            return false;
        }
        
        if (damageComponent.IsDead())
        {
            return false;
        }

        if (BulletObject == null)
        {
            return false;
        }

        Vector3 playerPos;
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance == null)
        {
            playerPos = PlayerPos();
        }
        else
        {
            playerPos = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position;
        }

        Vector3 fromMeToPlayer = playerPos - BulletExitPoint.position;
        if (Vector3.Dot(fromMeToPlayer.normalized, BulletExitPoint.forward) < 0.2f)
        {
            return false;
        }

        TimeUntilNextShot = MinShotTime + Random.value * (MaxShotTime - MinShotTime);

        // Bullet speed is scaled by difficulty: 0.6 on Easy, 0.733 on Medium, 0.866 on Hard and 1
        // otherwise.
        float speedFactor = 1.0f;
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
        {
            speedFactor = 0.6f;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
        {
            speedFactor = 0.733f;
        }
        else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard)
        {
            speedFactor = 0.866f;
        }

        float distance = fromMeToPlayer.magnitude;

        bool isSeeingPlayer = CheckIfPlayerIsVisible(playerPos, 0.25f);

        // The lead is the player's smoothed velocity times the bullet's flight time, which is
        // distance divided by effective bullet speed.
        Vector3 aimExtraVelocity = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance == null ? new Vector3(0.0f,0.0f,0.0f) : Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetPlayerVelocitySmoothed() * distance / (BulletSpeed * speedFactor);
        // The lead is capped at up to 15% of the distance, scaled by how closely the lead
        // direction matches the direct direction. Example: 40 units away with nearly matching
        // directions caps the lead at about 6 units.
        float maxRightAngleDotProduct = Mathf.Clamp(Vector3.Dot(fromMeToPlayer.normalized, (playerPos + aimExtraVelocity - BulletExitPoint.position).normalized), 0.0f, 0.15f) * distance;
        if (aimExtraVelocity.sqrMagnitude > maxRightAngleDotProduct * maxRightAngleDotProduct)
        {
            aimExtraVelocity = aimExtraVelocity.normalized * maxRightAngleDotProduct;
        }
        
        Vector3 toPlayerCalculated;
        // The lead is only used while the player is visible right now; otherwise the shot aims
        // straight at the player's position.
        if (isSeeingPlayer)
        {
            toPlayerCalculated = playerPos + aimExtraVelocity - BulletExitPoint.position;
        }
        else
        {
            toPlayerCalculated = playerPos - BulletExitPoint.position;
        }

        if (ShotAnimation != null)
        {
            GameObject newBullet = Instantiate(ShotAnimation);
            newBullet.transform.position = BulletExitPoint.position;
            newBullet.transform.forward = toPlayerCalculated.normalized;
            // The muzzle effect is parented to HoverSection so it follows the bob and tilt; the
            // bullet itself goes to the helicopter's parent.
            newBullet.transform.parent = HoverSection.transform;
        }

        {
            GameObject newBullet = Instantiate(BulletObject);
            newBullet.transform.position = BulletExitPoint.position;
            newBullet.transform.forward = toPlayerCalculated.normalized;
            newBullet.transform.parent = transform.parent;
            // Random spread is added to the unit direction before scaling, so larger MissFactor
            // values also change the bullet's speed slightly.
            newBullet.GetComponent<Rigidbody>().velocity = (toPlayerCalculated.normalized + new Vector3(Random.value * MissFactor * 2.0f - MissFactor, Random.value * MissFactor * 2.0f - MissFactor, Random.value * MissFactor * 2.0f - MissFactor)) * BulletSpeed * speedFactor;
        }
        return true;
    }

    /// <summary>
    /// The current leg runs from the previous to the target waypoint; Update uses both to measure
    /// progress and blend the look direction.
    /// </summary>
    private HeliWaypoint PreviousTargetWayPoint;
    private HeliWaypoint TargetWayPoint;

    private Vector3 Velocity;
    
    private bool IsFloated = false;
    
    /// <summary>
    /// Upper limit on the per-frame pull toward the target, ranging from 0 to 1.
    /// </summary>
    private float MaxSpeed;

    private Vector3 LookPosition;
    private Vector3 PreviousLookPosition;

    private TrackedObjectPhysicsCalculator PhysicsInfo;

    public LookTarget CurrentLookTarget;
    public LookTarget PreviousLookTarget;

    private float HoverValue;
    private float RollValue;
    private float PitchValue;

    private bool IsLookingAtPlayer;

    private Animator BombHatchAnimator;

    /// <summary>
    /// Counts down every frame, but bombs only drop while the hatch is open on a strafe run.
    /// </summary>
    private float TimeUntilNextBombDrop;

    private Damageable damageComponent;

    private int DeathCount = 0;

    /// <summary>
    /// Signed yaw spin speed during the final crash, in degrees per second, limited to ±500.
    /// </summary>
    private float DeathSpinSpeed = 0.0f;

    /// <summary>
    /// Set once the helicopter has parked on a hide waypoint; cleared on each death and revive.
    /// </summary>
    private bool ReadyToRevive = false;

    private bool StartTriggered = false;

    /// <summary>
    /// Guards still to spawn at the next hide stop; revive waits until this reaches zero.
    /// </summary>
    private int EnemiesToSpawn = 0;

    /// <summary>
    /// Starts at infinity, so no shot is fired until the player has been seen.
    /// </summary>
    private float TimeSincePlayerLastSeen = float.PositiveInfinity;

    private AudioSource BombDropper;
}
