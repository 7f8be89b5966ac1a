using UnityEngine;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

/// <summary>
/// Base enemy brain: polls line of sight to the player every few frames, tracks the last known
/// position, turns and paths toward the player, and fires once both the reaction delay and the shot
/// cooldown have run out.
/// </summary>
public class EnemyController : MonoBehaviour
{
    public SaveFile.EnemyIDCode IDCode;

    // Unique enemy stats
    public float RotateSpeed = 2.5f; // Rotation speed when searching for the player
    protected float MinSuppressingFireCoolDown = 1f;
    protected float MaxSuppressingFireCoolDown = 2f;
    public float AgroResetTime = 5f; // last time before it plays a new agro sound. set to infinity so agro sounds aren't spamed

    public float DropChanceModifier = 1f; // Added to the base 0.35 drop chance
    public int NumberOfDrops = 1;
    public Transform BulletExitPoint; // Position to spawn the bullets from
    public GameObject ShotAnimation; // Animation for shooting
    public GameObject BulletObject;
    public float BulletSpeed;
    public bool LeadTarget = true;
    public bool AvoidsShootingFriends = true;
    public float MinShotTime = 0.5f; // Min (and max) time in-between shots
    public int ProjectilesPerShot = 1; // Number of projectiles per shot
    public float MaxShotTime = 1f;
    public float InitialReactionTime = 2f; // Time it takes to react to seeing a player
    public float ReactionTime = 1f; // Time it takes to react between shots
    public float MissFactor = 0.01f; // Lower values lead to more accurate enemies
    public Transform EyePosition;
    public bool PlayAgroSoundOnlyOnce;

    public float field_of_view; // Angle (as a dot product) that the enemies can see the player
    protected virtual bool IsReadyToShoot() { return true; }
    // Unique stats used for pathfinding system and state machine
    protected float TimeUntilNextShot = 1f;

    public float BonusPointsOnDeath;
    protected float TimeUntilReaction;
    protected Vector3 LastKnownPlayerPosition = Vector3.positiveInfinity;
    
    // Audio
    public AudioSource VoiceAudio;
    public AudioClip[] AgroSounds;
    public AudioClip[] IdleSounds;
    public AudioClip[] AngryIdleSounds;
    protected float TimeAtLastAgroSound;

    protected PlayerController Player;
    protected Damageable DamageableComponent;
    protected MapNavigator MapNavigatorComponent;

    protected float SuppressingFireCoolDown; // How long to stay aggroed when we can't see the player but know their position?

    protected bool IsAwareOfPlayer; // Set to true when the player is visible and gets updated through the update visibility function
    protected bool PlayerIsCurrentlyVisible;
    protected bool PlayerWasVisiblePreviousFrame;
    
    int framesUntilNextCheck = 0;

    protected int ID;
    public int UniqueID { get { return ID; } }

    public void SetIDAsSeed()
    {
        Random.InitState(ID);
    }

    public bool IsAlert { get { return IsAwareOfPlayer; } }
    public bool HasValidPath { get { return MapNavigatorComponent.IsPathValid; } }

    /// <summary>
    /// Multiplier for reaction timing by difficulty: 2 on Easy, 1.5 on Medium, 1 on anything
    /// higher.
    /// </summary>
    protected float reactionModifier {
        get {
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy) {
                return 2f;
            } else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium) {
                return 1.5f;
            } else {
                return 1f;
            }
        }
    }

    protected void UpdateDeathStats() {
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(IDCode);
        ++Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopKills;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ScoreBonus += BonusPointsOnDeath;
    }

    /// <summary>
    /// True when the horizontal direction to the last known player position is within about 53
    /// degrees of the muzzle's forward, since cos(53°) is roughly 0.6. Vertical offset is dropped
    /// so height differences never block a shot.
    /// </summary>
    protected bool IsFacingShootDirection {
        get {
            Vector3 target_direction = LastKnownPlayerPosition - BulletExitPoint.position;
            target_direction.y = 0;
            target_direction.Normalize();

            float facing_dot = Vector3.Dot(target_direction, BulletExitPoint.forward);

            return facing_dot > 0.6f;
        }
    }

    /// <summary>
    /// The upper bound is exclusive for ints, so the ID falls in 0 to int.MaxValue - 1. Collisions
    /// between enemies are possible.
    /// </summary>
    protected void GenerateUniqueID() {
        ID = UnityEngine.Random.Range(0, int.MaxValue);
    }

    // Initialise
    protected virtual void Start()
    {
        // Must run before SetIDAsSeed is called, or that call reseeds with 0.
        GenerateUniqueID();

        Player = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance;
        DamageableComponent = GetComponent<Damageable>();
        MapNavigatorComponent = GetComponent<MapNavigator>();

        // Set up difficulty defaults
        if ( Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium ) {
            InitialReactionTime *= 0.7f;
            ReactionTime *= 0.75f;
        } else if ( Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard ) {
            InitialReactionTime *= 0.4f;
            ReactionTime *= 0.5f;
        }
        TimeUntilReaction = InitialReactionTime;

        // Random offset spreads the first sight raycasts of many enemies across different frames.
        framesUntilNextCheck = UnityEngine.Random.Range(0,10);

        // Subscribe to death
        DamageableComponent = GetComponent<Damageable>();
        // Subscribed once in Start. Destroying and respawning the component re-adds the handler to
        // the new instance only.
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
    }


    /// <summary>
    /// Wakes every enemy within range whether or not it is visible. This assumes every entry in
    /// Map.Enemies has an EnemyController, because a missing one throws here.
    /// </summary>
    protected void AlertAllWithinRange(float range)
    {
        if (Singleton<GlobalGameInfo>.Instance.Map == null) { return; }
        foreach(Damageable enemy in Singleton<GlobalGameInfo>.Instance.Map.Enemies)
        {
            if(enemy == null) { continue; }
            if(Vector3.Magnitude(enemy.gameObject.transform.position - transform.position) < range)
            {
                enemy.GetComponent<EnemyController>().MakeAwareOfPlayer();
            }
        }
    }

    /// <summary>
    /// Like AlertAllWithinRange, but only wakes enemies within 40 units that the ray reaches first.
    /// Anything closer on the masked layers blocks the alert.
    /// </summary>
    protected void AlertAllWithinVisibleRange()
    {
        if (Singleton<GlobalGameInfo>.Instance.Map == null) { return; }

        foreach (Damageable enemy in Singleton<GlobalGameInfo>.Instance.Map.Enemies)
        {
            if (enemy == null) { continue; }

            Vector3 direction = enemy.gameObject.transform.position - EyePosition.position;
            if (direction.magnitude > 40) {
                continue;
            }

            direction.Normalize();

            Ray ray = new Ray(EyePosition.position, direction);
            RaycastHit rayHit;
            // Hardcoded layer indices. These must stay in step with the project's layer settings.
            int raycast_ignore = (1 << 10) |
                                 (1 << 13) |
                                 (1 << 14);

            float distToPlayer = 40.0f;
            
            if (Physics.Raycast(ray, out rayHit, distToPlayer, raycast_ignore))
            {
                if (rayHit.transform.gameObject == enemy.gameObject)
                {
                    EnemyController enemyController = enemy.GetComponent<EnemyController>();

                    if (enemyController == null) { continue; }

                    enemyController.MakeAwareOfPlayer();
                }
            }
        }
    }

    public virtual void MakeAwareOfPlayer()
    {
        IsAwareOfPlayer = true;
    }

    public bool IsDead()
    {
        return DamageableComponent != null && DamageableComponent.IsDead();
    } 
    
    protected float GenerateRandomAggroTime()
    {
        // Uniform value in [Min, Max] seconds, e.g. 1 + 0.5 * (2 - 1) = 1.5s.
        return MinSuppressingFireCoolDown + Random.value * ( MaxSuppressingFireCoolDown - MinSuppressingFireCoolDown );
    }

    protected float GenerateRandomShotTime()
    {
        return Random.value * 0.3f + 0.2f;
    }

    protected bool PlayerWentOutOfSight()
    {
        return !PlayerIsCurrentlyVisible && PlayerWasVisiblePreviousFrame;
    }

    /// <summary>
    /// Aware of the player but with no suppressing fire left and the reaction delay still running.
    /// </summary>
    protected bool IsLookingForPlayer() { return IsAwareOfPlayer && SuppressingFireCoolDown <= 0f && TimeUntilReaction > 0f; }
    
    void FixedUpdate() {
        // Used to kill the enemy if they fall off the map
        if (gameObject.transform.position.y < -2f && !DamageableComponent.IsDead()) {
            // 100 damage is assumed to be lethal. An enemy with more health would take repeated
            // hits each physics step until it dies.
            DamageableComponent.TakeDamage(100, null, null, false);
        }
    }

    /// <summary>
    /// The direction points from the eye to the player, so the dot with the eye's forward is
    /// negative when the player is in front. A value above fov_as_dot counts as out of view, so a
    /// more negative field_of_view gives a narrower cone. The ray is cast from the player back
    /// toward the eye and counts as a sighting only if the first hit is this enemy's own collider.
    /// </summary>
    protected virtual bool CheckIfPlayerIsVisible(float fov_as_dot)
    {
        Vector3 dir = EyePosition.position - Player.transform.position;
        dir.Normalize();
        if (Vector3.Dot(dir, EyePosition.forward) > fov_as_dot) { return false; }
        Ray ray = new Ray(Player.transform.position, dir);
        RaycastHit rayHit;
        int raycast_ignore = (1 << LayerMask.NameToLayer("MapPathSolid")) |
                             (1 << LayerMask.NameToLayer("MapPathInvisible")) |
                             (1 << LayerMask.NameToLayer("SightBlocker")) |
                             (1 << LayerMask.NameToLayer("NavigationCollider"));

        float distToPlayer = 2000f;

        if (Physics.Raycast(ray, out rayHit, distToPlayer, raycast_ignore))
        {
            if (rayHit.transform.gameObject == this.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Casts from an arbitrary point toward the player and succeeds only if the first hit is on
    /// layer 8, a raw index that must match the player's layer.
    /// </summary>
    protected virtual bool CheckIfPlayerIsVisibleFrom(Vector3 visionPosition)
    {
        Vector3 dir = Player.transform.position - visionPosition;
        dir.Normalize();

        Ray ray = new Ray(visionPosition, dir);
        RaycastHit rayHit;
        int raycast_ignore = (1 << LayerMask.NameToLayer("PlayerDamageCollider")) |
                             (1 << LayerMask.NameToLayer("MapPathSolid")) |
                             (1 << LayerMask.NameToLayer("MapPathInvisible")) |
                             (1 << LayerMask.NameToLayer("SightBlocker"));
                            
        float distToPlayer = 2000f;

        if (Physics.Raycast(ray, out rayHit, distToPlayer, raycast_ignore))
        {
            if (rayHit.transform.gameObject.layer == 8)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual void PlayAgroSound()
    {
        // Rate limited to one clip per AgroResetTime seconds of real time. Setting the last time
        // to infinity blocks all further clips.
        if (AgroSounds.Length == 0 || TimeAtLastAgroSound > Time.realtimeSinceStartup - AgroResetTime) { return; }
        VoiceAudio.Stop();
        AudioClip clip = AgroSounds[UnityEngine.Random.Range(0, AgroSounds.Length)];

        VoiceAudio.PlayOneShot(clip);
        TimeAtLastAgroSound = Time.realtimeSinceStartup;

        if (PlayAgroSoundOnlyOnce)
        {
            TimeAtLastAgroSound = float.PositiveInfinity;
        }
    }

    /// <summary>
    /// Counts down and returns early until the counter reaches zero or below. While unaware, it
    /// rechecks every 10 calls. Once aware, the counter is never reset, so the check runs every
    /// frame after that.
    /// </summary>
    protected void UpdatePlayerVisibility(float fov_as_dot)
    {
        --framesUntilNextCheck;
        if(framesUntilNextCheck > 0) { return; }

        // The previous-frame flag is only refreshed on check frames, so PlayerWentOutOfSight can
        // stay true while checks are skipped.
        PlayerWasVisiblePreviousFrame = PlayerIsCurrentlyVisible;

        PlayerIsCurrentlyVisible = CheckIfPlayerIsVisible(fov_as_dot);
        if (!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible) {
            PlayAgroSound();
        }

        if(!IsAwareOfPlayer) {framesUntilNextCheck = 10;}
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Dead enemies and a dead player freeze all behaviour, including shot timers.
        if (Player.IsDead() || DamageableComponent.IsDead()) { return; }
        UpdatePlayerVisibility(field_of_view);
       

        if (PlayerIsCurrentlyVisible)
        {
            MakeAwareOfPlayer();
            
            LastKnownPlayerPosition = Player.transform.position;
            
            // Set the direction towards the player
            Vector3 currentDir = Player.transform.position - transform.position;
            currentDir.y = 0f;

             // Make the turret look at the player gradually (but instantly on the vertical axis)
            transform.forward = Vector3.RotateTowards(transform.forward, currentDir, RotateSpeed * Time.deltaTime, 0f);

            // The reaction timer only counts down while the player is in view. Losing sight while
            // aware resets it to ReactionTime below.
            TimeUntilReaction -= Time.deltaTime;
        }
        else
        {
            // Turret continues to look around a bit after LOS has been broken
            SuppressingFireCoolDown -= Time.deltaTime;

            if (SuppressingFireCoolDown > 0f && IsAwareOfPlayer)
            {
                Vector3 lastKnownPosition = LastKnownPlayerPosition;
                lastKnownPosition.y = transform.position.y;

                // Keep looking at position last seen in FoV for a few seconds
                Vector3 dirTowards = (lastKnownPosition - transform.position).normalized;
                // Turn rate in degrees per second: 0.5 when the target is straight ahead (dot 1),
                // 500.5 at the side, 1000.5 straight behind. It turns fast when far off and slows
                // as it lines up.
                float turnDirection = 500.5f - 500f * Vector3.Dot(transform.forward, dirTowards); // Inverted dot product gives 0 if the target is in front, 1 if it is behind.

                // Choose turn direction
                if (Vector3.Dot(transform.right, dirTowards) < Vector3.Dot(-transform.right, dirTowards))
                {
                    turnDirection = -turnDirection;
                }

                transform.Rotate( new Vector3(0, turnDirection * Time.deltaTime, 0 ) );
            }

            if (IsAwareOfPlayer)
            {
                TimeUntilReaction = ReactionTime;
            }
        }
        // Each time sight is lost, a new random window of suppressing fire starts.
        if (PlayerWentOutOfSight())
        {
            SuppressingFireCoolDown = GenerateRandomAggroTime();
        }
        // Set navMesh agent destination
        if (IsAwareOfPlayer)
        {
            MapNavigatorComponent.SetDestination(Player.transform.position);
        }
        // Count down the TimeUntilNextShot timer
        TimeUntilNextShot -= Time.deltaTime;

        // Check what to do if agro state is activated
        if((PlayerIsCurrentlyVisible && TimeUntilNextShot < 0f && TimeUntilReaction < 0f && IsReadyToShoot() && IsFacingShootDirection) || (IsAwareOfPlayer && TimeUntilNextShot < 0f && SuppressingFireCoolDown > 0f && TimeUntilReaction < 0f && IsReadyToShoot() && IsFacingShootDirection)) // If the player is visible and its time to shoot the bullet is true
        {
            TakeShot();
        }
    }

    /// <summary>
    /// Difficulty multiplier on BulletSpeed: 0.6 Easy, 0.733 Medium, 0.866 Hard, and 1 above that.
    /// </summary>
    protected virtual float GetDifficultyBulletSpeedModifier() {
        // Set up difficulty defaults
        if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy) {
            return 0.6f;
        } else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium) {
            return 0.733f;
        } else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Hard) {
            return 0.866f;
        } else { return 1.0f; }
    }

    protected virtual bool TakeShot()
    {
        // A failed shot returns false. The cooldown is only reset further down, so callers may
        // retry next frame.
        if(BulletObject == null || BulletExitPoint == null){ return false; }

        // Update the time until the next shot
        TimeUntilNextShot = MinShotTime + (Random.value * (MaxShotTime - MinShotTime));

        // Get the target direction
        float bulletSpeed = GetDifficultyBulletSpeedModifier();

        if ( Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler ) {
            bulletSpeed *= 1.4f; // Faster bullets in Old Schooler mode
        }

        float distToTarget;
        Vector3 targetDirection;

        if (PlayerIsCurrentlyVisible)
        {
            // Calc player displacement while bullet is in the air and assume bullet will travel in straight line
            Vector3 deltaPos = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.GetPlayerVelocitySmoothed();
            distToTarget = (LastKnownPlayerPosition - BulletExitPoint.position).magnitude;
            // Scales the player's smoothed velocity by the bullet's flight time. For example, 10
            // units at an effective speed of 20 is 0.5s, so a 4 u/s velocity becomes a 2 unit
            // lead.
            deltaPos *= distToTarget / (BulletSpeed * bulletSpeed);

            // Maximum delta position modification
            Vector3 currentTargetDirection = (LastKnownPlayerPosition - BulletExitPoint.position).normalized;
            // Caps the lead at up to 15% of the distance. The factor is the clamped cosine between
            // the aim with and without lead. At 10 units a lead under about 8.5 degrees may shift
            // the aim up to 1.5 units.
            float maxBulletOffsetDistance = Mathf.Clamp(Vector3.Dot(currentTargetDirection, (LastKnownPlayerPosition + deltaPos - BulletExitPoint.position).normalized), 0f, 0.15f) * distToTarget;
            if (deltaPos.sqrMagnitude > (maxBulletOffsetDistance * maxBulletOffsetDistance))
            {
                deltaPos = deltaPos.normalized * maxBulletOffsetDistance;
            }

            // Leading applies only under the Locomotion movement style. Otherwise the enemy
            // aims straight at the last known position.
            if ( LeadTarget && Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle == Settings.MovementStyle.Locomotion)
            {
                targetDirection = LastKnownPlayerPosition + deltaPos - BulletExitPoint.position;
            }
            else
            {
                targetDirection = LastKnownPlayerPosition - BulletExitPoint.position;
            }
        }
        else
        {
            targetDirection = LastKnownPlayerPosition - BulletExitPoint.position;
        }

        // Check if shooting would hit allies, and don't shoot in that case...
        if(AvoidsShootingFriends && Singleton<GlobalGameInfo>.Instance.Map != null) {
            foreach(Damageable enemy in Singleton<GlobalGameInfo>.Instance.Map.Enemies) {
                if(enemy == null || enemy.IsDead()) { continue; }
                // Set up this scenario, but in the xz plane (up/down doesn't matter). This means that the bullet will actually hit at shootingroot[1] instead
                // |   ^   ^
                // | x   F   !
                //(|------------------------------------>|)
                // |
                // |    O
                // |
                // A friendly is m[i]ssing: x
                // You are firing: F
                // Will they hit their friend? If the distance they would travel in the direction of the player is larger than the friends distance to the player:
                Vector3 toEnemy = new Vector3(enemy.transform.position.x, 0, enemy.transform.position.z);
                Vector3 shootingroot = new Vector3(BulletExitPoint.position.x,0,BulletExitPoint.position.z);
                Vector3 source2Enemy = toEnemy - shootingroot;

                Vector3 toPlayer = new Vector3(LastKnownPlayerPosition.x, 0, LastKnownPlayerPosition.z);
                
                // Bullet will travel a total distance sqrt( (player.x-root.x)² + (player.y-root.y)² ) 
                Vector3 direction = new Vector3(targetDirection.x,0,targetDirection.z);
                Vector3 dirNorm = direction.normalized;
                float dist2Proj = Vector3.Dot(toEnemy-shootingroot, dirNorm);
                // Foot of the perpendicular from the ally onto the shot line. If the ally is more
                // than 0.6 away from the line, the point is pulled back to 0.6 from the ally.
                Vector3 shootingRoot = shootingroot + dirNorm*dist2Proj;

                if((shootingRoot-toEnemy).sqrMagnitude > 0.36f) {
                    shootingRoot = toEnemy+(shootingRoot-toEnemy).normalized*0.6f;
                }
                
                Vector3 shootingRoot2Enemy = shootingRoot - shootingroot;

                Debug.DrawLine(toEnemy + new Vector3(0, 4, 0), toEnemy + new Vector3(0, -4, 0), new Color(1, 0, 1), 0.0f);
                Debug.DrawLine(shootingRoot + new Vector3(0, 4, 0), shootingRoot + new Vector3(0, -4, 0), new Color(1, 0, 1), 0.0f);
                
                Debug.DrawLine(Vector3.zero, new Vector3(1,0,0) * 999f  , new Color(0,1,1), 1f);
                Debug.DrawLine(Vector3.zero, new Vector3(1,1,1) * 999f  , new Color(0,1,1), 1f);
                
                Vector3 closestTolerableDirectionVector = new Vector3(1,0,0);
                Vector3 minTolerableNormalised = new Vector3(1 - MissFactor,MissFactor,MissFactor);
                // Cosine of the cone around the ally that MissFactor's spread could reach. For
                // 0.01 it is about 0.9999, so the cone is very narrow.
                float cosAngleToProjectile = Vector3.Dot(closestTolerableDirectionVector, minTolerableNormalised.normalized);

                if((direction.magnitude > dist2Proj || (shootingRoot2Enemy.sqrMagnitude < 0.36f)) &&  Vector3.Dot(dirNorm, shootingRoot2Enemy.normalized) > cosAngleToProjectile )
                {
                    Debug.Log(enemy.gameObject + " is in the way of the shot");
                    return false; // Do not fire
                }
            }
        }
        
        // Animation/particle effect
        if (ShotAnimation != null)
        {
            GameObject shotAnim = Object.Instantiate(ShotAnimation);
            shotAnim.transform.position = BulletExitPoint.position;
            shotAnim.transform.rotation = BulletExitPoint.rotation;
        }

        // Create the new bullets
        for (int i = 0; i < ProjectilesPerShot; i++)
        {
            GameObject newBullet = Instantiate(BulletObject);
            newBullet.transform.position = BulletExitPoint.position;

            // Point new bullet into the target direction
            newBullet.transform.forward = targetDirection.normalized;

            // Get the rigidbody and set its velocity
            Rigidbody newBulletRigidbody = newBullet.GetComponent<Rigidbody>();
            BulletController newBulletController = newBullet.GetComponent<BulletController>();

            newBulletController.Owner = DamageableComponent;

            // Each axis gets an independent random offset in ±MissFactor before scaling. The
            // offset is added to a unit vector, so actual speed varies slightly around BulletSpeed
            // times the difficulty multiplier.
            newBulletRigidbody.velocity = (targetDirection.normalized + new Vector3(Random.value * MissFactor * 2 - MissFactor, Random.value * MissFactor * 2 - MissFactor, Random.value * MissFactor * 2 - MissFactor)) * BulletSpeed * bulletSpeed;
        }
        return true;
    }
}
