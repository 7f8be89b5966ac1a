/*
 * Moves a physics projectile and resolves its hits each frame. Start caches the rigidbody and
 * layer masks; Update applies homing, slowdown and facing; LateUpdate casts a ray from the
 * position recorded last frame to the current one. On a hit the bullet bounces, sticks, or spawns
 * impact effects, deals damage, records kills and knocks the target before destroying the bullet
 * or this component. When the ray misses, a first-frame overlap test catches targets at the spawn
 * point, and later an overlap with one layer redirects it into an ownerless homing shot.
 * PreviousLocation is reset at the end of every LateUpdate to link the frames.
 */
using System.Linq;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public SaveFile.WeaponUnlockFlags FromWeapon; // Which weapon unlock flag to add to if this kills something
    /// <summary>
    /// Damage passed to TakeDamage or TakeDartDamage; Start adds one for objects named
    /// RedBulletDart on Hard or above, and a redirect sets it to 15.
    /// </summary>
    public int BaseDamage = 1;
    /// <summary>
    /// Scaled by the target rigidbody's mass in KnockTargetObject.
    /// </summary>
    public float KnockForce = 400.0f;
    public bool DoDartDamage; // Whether to use TakeDartDamage instead of TakeDamage
    public bool ImpactOnDead = true; // Whether to apply knockback despite the target being dead

    public GameObject VanishObject; // Object that spawns if the bullet just stops
    /// <summary>
    /// Pooled effect that GetHitObject uses when HitObject is unset; with Nothing and no HitObject,
    /// the fallback branch of SpawnImpactObjects spawns no effect.
    /// </summary>
    public ObjectPooler.PooledObjectID HitObjectPooledID;
    public GameObject HitObject; // Object that spawns when something is hit
    public bool OverrideTargetHitObject = false; // Ignore the object that is told to spawn by a Damageable's HitObject variable

    // Bouncing
    public float BounceFactor;
    public int NumberOfBouncesMax = 99; // Maximum bounces before it despawns
    public AudioSource BounceSound;

    /// <summary>
    /// Prefers a fresh instance of HitObject; otherwise takes a reused object from the game
    /// controller's pool.
    /// </summary>
    private GameObject GetHitObject()
    {
        if (HitObject != null)
            return GameObject.Instantiate(HitObject);
        else
            return GlobalGameInfo.Instance.GameControllerInstance.GameObjectPooler.GetPooledObject(HitObjectPooledID);
    }


    protected Vector3 PreviousLocation; // Used to detect if the bullet has entered collision layers
    protected Rigidbody rb; // Rigidbody used to move
    public bool NeverSpawnAnyHitObjects;

    // Homing
    public bool IsHoming;
    /// <summary>
    /// Homing starts once NumberOfBounces reaches this; zero homes from the first frame.
    /// </summary>
    public int BouncesToActivateHoming;
    /// <summary>
    /// Counts only bounces that left enough speed; while it is zero, Update keeps growing
    /// HomingSpeed.
    /// </summary>
    private int NumberOfBounces;
    public float HomingRange;
    public float HomingSpeed;
    /// <summary>
    /// Added to HomingSpeed (degrees per second of turning) every second before the first bounce,
    /// capped at HomingSpeedMax.
    /// </summary>
    public float HomingSpeedGrowth;
    public float HomingSpeedMax;
    /// <summary>
    /// Speed lost per second; doubled under the PeoplePopulator mutator.
    /// </summary>
    public float SlowDown;

    /// <summary>
    /// Allows the spawn-point overlap test only on the first LateUpdate.
    /// </summary>
    private bool IsFirstFrame = true;

    public bool EffectsOnBounce;
    public bool ImpactOnBounce;
    public bool DamageOnBounce;
    public bool NeverLessThanDefault;

    /// <summary>
    /// Sticky bullets attach to whatever the ray hits and skip bouncing, damage and effects.
    /// </summary>
    public bool IsSticky;
    /// <summary>
    /// On impact the bullet sticks into the target and only this component is removed, leaving the
    /// object in place.
    /// </summary>
    public bool Penetrates;

    public bool NeverHitPlayer;
    /// <summary>
    /// Both masks are built in Start; CollisionMask is rebuilt after a redirect because clearing
    /// Owner changes it.
    /// </summary>
    private int CollisionMask;
    private int FastCollisionMask;

    private RandomClipPlayer randomClipPlayer;
    private PitchRandomizer pitchRandomizer;

    /// <summary>
    /// Set by the layer overlap redirect in LateUpdate, which then cannot happen again.
    /// </summary>
    private bool Redirected;
    /// <summary>
    /// Hits on the owner are ignored on impact, and a non-null owner removes EnemyShield from the
    /// collision mask and skips the first-frame overlap.
    /// </summary>
    public Damageable Owner;

    public bool HasBeenReflected
    {
        get
        {
            return Redirected;
        }
    }

    /// <summary>
    /// Owner and NeverHitPlayer must be set before Start runs, since the masks are built from them
    /// here and the spawn position becomes the first ray start.
    /// </summary>
    protected virtual void Start()
    {
        PreviousLocation = transform.position;
        rb = GetComponent<Rigidbody>();
        CollisionMask = GetCollisionMask();
        FastCollisionMask = GetFastCollisionMask();
        randomClipPlayer = GetComponent<RandomClipPlayer>();
        pitchRandomizer = GetComponent<PitchRandomizer>();

        // Only objects whose name begins with RedBulletDart get the extra point, e.g. 1 becomes 2
        // on Hard.
        if (name.StartsWith("RedBulletDart"))
        {
            if (GlobalGameInfo.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard)
                BaseDamage = BaseDamage + 1;
        }
    }

    /// <summary>
    /// Casts from PreviousLocation, not from start, along end minus start for that length, against
    /// CollisionMask; only direction and length come from the arguments.
    /// </summary>
    protected bool RayCast(Vector3 start, Vector3 end, out RaycastHit hitResults)
    {
        Vector3 velocity = end - start;
        float distance = velocity.magnitude;
        return Physics.Raycast(PreviousLocation, velocity.normalized, out hitResults, distance, CollisionMask);
    }

    /// <summary>
    /// Uses the target's own HitObject when it has one and gore settings allow it, unless
    /// OverrideTargetHitObject swaps in the bullet's effect; otherwise falls back to the bullet's
    /// effect if any. Effects face along the normal, 0.05 off the surface.
    /// </summary>
    protected void SpawnImpactObjects(GameObject targetObject, Damageable targetDamageInfo, Vector3 hitObjectSpawnLocation, Vector3 hitNormal, Collider collider)
    {
        if (NeverSpawnAnyHitObjects)
            return;

        if (targetDamageInfo != null && targetDamageInfo.HitObject != null && (GlobalGameInfo.Instance.GameSettings.GoreEnabled || !targetDamageInfo.HitObjectIsGore))
        {
            // Effects whose name ends in Exploded are pushed a further 0.5 along the normal, 0.55
            // in total.
            float hitObjDelta = HitObject != null && HitObject.name.EndsWith("Exploded") ? 0.5f : 0.0f;

            GameObject hitObjectInstance;
            if (OverrideTargetHitObject)
            {
                hitObjectInstance = GetHitObject();
            }
            else
                hitObjectInstance = GameObject.Instantiate(targetDamageInfo.HitObject);

            hitObjectInstance.transform.position = hitObjectSpawnLocation + hitNormal * 0.05f + hitNormal * hitObjDelta;
            hitObjectInstance.transform.forward = hitNormal;
        }
        else
        {
            if (HitObject != null || HitObjectPooledID != ObjectPooler.PooledObjectID.Nothing)
            {
                float hitObjDelta = HitObject != null && HitObject.name.EndsWith("Exploded") ? 0.5f : 0.0f;
                GameObject hitObjectInstance = GetHitObject();

                hitObjectInstance.transform.position = hitObjectSpawnLocation + hitNormal * 0.05f + hitNormal * hitObjDelta;
                hitObjectInstance.transform.forward = hitNormal;
            }
        }


        // Every caller spawns effects before dealing damage, so a target killed by this hit still
        // counts as alive here and gets the crit marker if its collider is a critical area.
        if (targetDamageInfo != null && !targetDamageInfo.IsDead() && targetDamageInfo.IsCriticalArea(collider))
        {
            var crit = GlobalGameInfo.Instance.GameControllerInstance.GameObjectPooler.GetPooledObject(ObjectPooler.PooledObjectID.Crit);
            crit.transform.position = hitObjectSpawnLocation + hitNormal * 0.05f;
        }
    }

    /// <summary>
    /// Finds a rigidbody on the target or its parents and, unless the target's parent has a
    /// DropCapsule, makes it dynamic and pushes it at the hit point. Live damageables need
    /// TakesImpactWhileAlive, dead ones TakesImpactWhileDead, and objects without a Damageable are
    /// always pushed. A Grabbable on the target or its parents is released afterwards.
    /// </summary>
    protected void KnockTargetObject(GameObject targetObject, Damageable targetDamageInfo, Vector3 hitVector, Vector3 hitObjectSpawnLocation)
    {
        bool inDrop = targetObject.transform.parent != null && targetObject.transform.parent.GetComponent<DropCapsule>() != null;
        // Apply knockback force
        Rigidbody hitRb = targetObject.GetComponent<Rigidbody>();
        if (hitRb == null)
            hitRb = targetObject.GetComponentInParent<Rigidbody>();
        if (hitRb != null)
        {
            if (!inDrop)
            {
                if (targetDamageInfo != null && !targetDamageInfo.IsDead() && targetDamageInfo.TakesImpactWhileAlive)
                {
                    hitRb.isKinematic = false;
                    // The factor (mass + 2) / 3 gives 1x force at mass 1 and 2x at mass 4, so
                    // heavier bodies get more force but less acceleration.
                    hitRb.AddForceAtPosition(hitVector * KnockForce * ((hitRb.mass + 2) / 3f), hitObjectSpawnLocation);
                }

                if (targetDamageInfo != null && targetDamageInfo.IsDead() && targetDamageInfo.TakesImpactWhileDead)
                {
                    hitRb.isKinematic = false;
                    hitRb.AddForceAtPosition(hitVector * KnockForce * ((hitRb.mass + 2) / 3f), hitObjectSpawnLocation);
                }

                if (targetDamageInfo == null)
                {
                    hitRb.isKinematic = false;
                    hitRb.AddForceAtPosition(hitVector * KnockForce * ((hitRb.mass + 2) / 3f), hitObjectSpawnLocation);
                }
            }
        }


        Grabbable g = targetObject.GetComponent<Grabbable>();
        if (g == null)
            g = targetObject.GetComponentInParent<Grabbable>();
        // Release is only called when it has been assigned.
        if (g != null && g.Release != null)
            g.Release();
    }

    /// <summary>
    /// Default, ShootableFood, both map path layers, EnemyCollider and EnemyDamageCollider are
    /// always included; PlayerDamageCollider only without NeverHitPlayer, EnemyShield only without
    /// an Owner.
    /// </summary>
    protected int GetCollisionMask()
    {
        if (Owner == null)
        {
            if (NeverHitPlayer)
            {
                return (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("ShootableFood")) | (1 << LayerMask.NameToLayer("MapPathSolid"))
                    | (1 << LayerMask.NameToLayer("MapPathInvisible")) | (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyShield")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
            }
            else
            {
                return (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("ShootableFood")) | (1 << LayerMask.NameToLayer("PlayerDamageCollider")) | (1 << LayerMask.NameToLayer("MapPathSolid"))
                    | (1 << LayerMask.NameToLayer("MapPathInvisible")) | (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyShield")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
            }

        }
        else
        {
            if (NeverHitPlayer)
            {
                return (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("ShootableFood")) | (1 << LayerMask.NameToLayer("MapPathSolid"))
                    | (1 << LayerMask.NameToLayer("MapPathInvisible")) | (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
            }
            else
            {
                return (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("ShootableFood")) | (1 << LayerMask.NameToLayer("PlayerDamageCollider")) | (1 << LayerMask.NameToLayer("MapPathSolid"))
                    | (1 << LayerMask.NameToLayer("MapPathInvisible")) | (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
            }
        }
    }
    /// <summary>
    /// Narrower mask for the first-frame overlap: enemy layers, plus the player's damage collider
    /// unless NeverHitPlayer.
    /// </summary>
    protected int GetFastCollisionMask()
    {
        if (NeverHitPlayer)
        {
            return (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
        }
        else
        {
            return (1 << LayerMask.NameToLayer("PlayerDamageCollider")) | (1 << LayerMask.NameToLayer("EnemyCollider")) | (1 << LayerMask.NameToLayer("EnemyDamageCollider"));
        }
    }

    /// <summary>
    /// Reflects velocity about the normal as v - 2(v·n)n, then scales it; e.g. (0,-10,0) on a floor
    /// with normal (0,1,0) and BounceFactor 0.5 becomes (0,5,0).
    /// </summary>
    protected void BounceOff(Vector3 normal)
    {
        rb.velocity -= normal * Vector3.Dot(rb.velocity, normal) * 2f;
        rb.velocity *= BounceFactor;
    }

    protected virtual void Update()
    {
        if (IsHoming && NumberOfBounces >= BouncesToActivateHoming)
            HomeInOnEnemies();
        // HomingSpeed ramps only before the first bounce and keeps its reached value afterwards.
        if (NumberOfBounces == 0)
        {
            HomingSpeed += HomingSpeedGrowth * Time.deltaTime;
            if (HomingSpeed > HomingSpeedMax)
                HomingSpeed = HomingSpeedMax;
        }

        if (SlowDown != 0.0f)
        {
            // E.g. SlowDown 10 over a 0.02 s frame removes 0.2 speed, or 0.4 under the mutator; if
            // less speed than that remains, velocity is zeroed.
            float slowdownValue = GlobalGameInfo.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator ? SlowDown * 2.0f : SlowDown;

            float mag = rb.velocity.magnitude;
            rb.velocity = mag < slowdownValue * Time.deltaTime ? Vector3.zero : rb.velocity.normalized * (mag - slowdownValue * Time.deltaTime);
            // Below speed 0.1 the bullet counts as stopped; Destroy is deferred to the end of the
            // frame, so the transform is still readable for placing VanishObject.
            if (rb.velocity.sqrMagnitude < 0.01f)
            {
                Destroy(gameObject);
                if (VanishObject != null)
                    GameObject.Instantiate(VanishObject).transform.position = transform.position;
            }
        }

        transform.forward = rb.velocity;
    }

    /// <summary>
    /// Gathers enemies and bonus enemies from the map, or the children of ShootingRangeTargets when
    /// there is no map. Among living ones with a HomingBulletPoint it picks the most nearly ahead
    /// whose line of sight is clear, and turns toward it without changing speed.
    /// </summary>
    private void HomeInOnEnemies()
    {
        float maxdot = -1.0f;
        Vector3 velocity = rb.velocity.normalized;
        Vector3 bestEnemyVector = Vector3.zero;
        Damageable[] enemies = null;
        if (GlobalGameInfo.Instance.Map != null)
        {
            var e = GlobalGameInfo.Instance.Map.Enemies.ToArray();
            var be = GlobalGameInfo.Instance.Map.BonusEnemies.ToArray();
            enemies = e.Concat(be).ToArray();
        }
        else
        {
            var shootingRange = GameObject.Find("ShootingRangeTargets");
            if (shootingRange == null)
                return;
            enemies = shootingRange.GetComponentsInChildren<Damageable>();
            if (enemies == null || enemies.Length == 0)
                return;
        }
        foreach (Damageable enemy in enemies)
        {
            if (enemy == null || enemy.IsDead() || enemy.HomingBulletPoint == null)
                continue;
            Vector3 point = enemy.HomingBulletPoint.position;
            // Get the angle between these 2 points
            Vector3 difference = point - transform.position;
            Vector3 differenceNormalized = difference.normalized;
            float dot = Vector3.Dot(differenceNormalized, velocity);
            // HomingRange is a dot-product threshold: 0.5 accepts only targets within 60 degrees
            // of the current heading.
            if (dot < this.HomingRange)
                continue;
            // Targets less aligned than the best so far are skipped, so the most aligned visible
            // enemy wins.
            if (dot < maxdot)
                continue;
            Ray ray = new Ray(transform.position, differenceNormalized);
            int defaultMask = 2 << 9;
            int shieldMask = 2 << 12;
            int damageableMask = 2 << 13;
            float rayCastDistance = 2000.0f;
            RaycastHit lookResults;
            if (Physics.Raycast(ray, out lookResults, rayCastDistance, defaultMask | shieldMask | damageableMask))
            {
                // Make sure that we didn't hit anything first
                if (lookResults.transform.gameObject == enemy.gameObject)
                {
                    maxdot = dot;
                    bestEnemyVector = differenceNormalized;
                }
            }
        }

        // maxdot stays -1 when nothing qualifies, and targets at 90 degrees or more off the
        // heading are never steered to.
        if (maxdot > 0.0f)
        {
            // The turn is limited to HomingSpeed * deltaTime degrees, e.g. 100 degrees per second
            // at 60 fps is about 1.7 degrees per frame; the old speed is then reapplied to the
            // unit direction.
            Vector3 newVelocity = Vector3.RotateTowards(velocity, bestEnemyVector, HomingSpeed * Time.deltaTime * Mathf.Deg2Rad, 99);
            rb.velocity = newVelocity * rb.velocity.magnitude;
        }

    }

    /// <summary>
    /// Places the bullet 0.03 off the surface, parents it to the hit collider's object and adds it
    /// to that object's SaveChildrenBeforeDeath list, creating the component if needed, with
    /// EnableColliders and MakeParentless set.
    /// </summary>
    protected virtual void StickToTarget(RaycastHit hitResults)
    {
        transform.position = hitResults.point + hitResults.normal * 0.03f;
        transform.parent = hitResults.collider.gameObject.transform;
        SaveChildrenBeforeDeath save = transform.parent.gameObject.GetComponent<SaveChildrenBeforeDeath>();
        if (!save)
        {
            save = transform.parent.gameObject.AddComponent<SaveChildrenBeforeDeath>();
            save.ChildrenToSave = new GameObject[1];
            save.ChildrenToSave[0] = this.gameObject;
        }
        else
        {
            // Grows the array by one, copying existing entries, so bullets stuck earlier stay
            // listed.
            GameObject[] newArray = new GameObject[save.ChildrenToSave.Length + 1];
            for (int i = 0; i < save.ChildrenToSave.Length; i++)
                newArray[i] = save.ChildrenToSave[i];
            newArray[save.ChildrenToSave.Length] = this.gameObject;
            save.ChildrenToSave = newArray;
        }
        save.EnableColliders = true;
        save.MakeParentless = true;
        gameObject.AddComponent<SavedChild>();
        // Each caller in LateUpdate also destroys this component in the same frame, since Update
        // reads rb.
        Destroy(rb);
    }

    /// <summary>
    /// Runs after movement each frame, so the ray from PreviousLocation to the current position
    /// covers the whole step taken.
    /// </summary>
    protected virtual void LateUpdate()
    {
        RaycastHit hitResults;
        Vector3 absoluteVelocity = transform.position - PreviousLocation;
        Vector3 hitVector = absoluteVelocity.normalized;

        if (RayCast(PreviousLocation, transform.position, out hitResults))
        {
            if (!IsSticky)
            {
                GameObject hitObjectComponent = hitResults.collider.gameObject;
                Damageable targetDamageInfo = hitObjectComponent.GetComponentInParent<Damageable>();

                // Enemies and helicopters never bounce the bullet, except that a dead one does
                // when ImpactOnDead is off.
                bool canBounce = true;
                if (targetDamageInfo != null)
                {
                    if (targetDamageInfo.gameObject.GetComponent<EnemyController>() != null || targetDamageInfo.gameObject.GetComponent<Helicopter>() != null)
                        canBounce = false;
                }
                // canBounce is false only when targetDamageInfo exists, so IsDead is never called
                // on null here.
                if (!canBounce && !ImpactOnDead && targetDamageInfo.IsDead())
                    canBounce = true;

                // Once NumberOfBouncesMax bounces are used, the next hit is handled as an impact.
                if (BounceFactor > 0 && NumberOfBounces < NumberOfBouncesMax && canBounce)
                {
                    // The bullet is moved just off the surface before reflecting, so the next
                    // frame's ray starts in front of it.
                    transform.position = hitResults.point + hitResults.normal * 0.001f;
                    BounceOff(hitResults.normal);
                    // Bounces leaving speed below about 0.7 (0.5 squared) play no sound, are not
                    // counted and apply no knockback, effects or damage.
                    if (rb.velocity.sqrMagnitude > 0.5f)
                    {
                        if (BounceSound != null)
                        {
                            if (pitchRandomizer != null) pitchRandomizer.RandomizePitch();
                            if (randomClipPlayer != null) randomClipPlayer.PlayRandomClip();
                            else BounceSound.Play();
                        }
                        NumberOfBounces++;
                        if (ImpactOnBounce)
                            KnockTargetObject(hitObjectComponent, targetDamageInfo, hitVector, hitResults.point);
                        if (EffectsOnBounce)
                            SpawnImpactObjects(hitObjectComponent, targetDamageInfo, hitResults.point, hitResults.normal, hitResults.collider);
                        if (DamageOnBounce && targetDamageInfo != null)
                        {
                            bool wasAlive = !targetDamageInfo.IsDead();
                            if (DoDartDamage)
                                targetDamageInfo.TakeDartDamage(BaseDamage, hitResults.collider, gameObject, NeverLessThanDefault);
                            else
                                targetDamageInfo.TakeDamage(BaseDamage, hitResults.collider, gameObject, NeverLessThanDefault);

                            // Kill bookkeeping fires only on the alive-to-dead transition, so
                            // hitting a corpse records nothing.
                            if (wasAlive && targetDamageInfo.IsDead())
                            {
                                // A player killed by an enemy-owned bullet is recorded against
                                // that enemy's IDCode.
                                if (Owner != null && targetDamageInfo == GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent)
                                {
                                    var enemyController = (Owner as Component).gameObject.GetComponent<EnemyController>();
                                    if (enemyController != null)
                                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(enemyController.IDCode);
                                }
                                if (targetDamageInfo.AddToWeaponKillCount && FromWeapon != SaveFile.WeaponUnlockFlags.NoWeapon)
                                    GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddKill(FromWeapon);
                            }
                        }
                    }
                }
                else
                {
                    // Any hit on something other than the owner makes a penetrating bullet stick;
                    // a hit on the owner does nothing and the bullet flies on.
                    if (Penetrates && (targetDamageInfo == null || targetDamageInfo != Owner))
                        StickToTarget(hitResults);

                    if (targetDamageInfo == null || targetDamageInfo != Owner)
                    {
                        SpawnImpactObjects(hitObjectComponent, targetDamageInfo, hitResults.point, hitResults.normal, hitResults.collider);
                        // Apply the damage mechanic
                        if (targetDamageInfo != null)
                        {
                            bool wasAlive = !targetDamageInfo.IsDead();
                            if (DoDartDamage)
                                targetDamageInfo.TakeDartDamage(BaseDamage, hitResults.collider, gameObject, NeverLessThanDefault);
                            else
                            {
                                targetDamageInfo.TakeDamage(BaseDamage, hitResults.collider, gameObject, NeverLessThanDefault);
                                // Achievement only for a reflected bullet named TankShell killing
                                // or hitting an object named SpiderTank.
                                if (HasBeenReflected && targetDamageInfo.name.StartsWith("SpiderTank") && name.StartsWith("TankShell"))
                                    AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.NoU);
                            }

                            if (wasAlive && targetDamageInfo.IsDead())
                            {
                                // check for transfer statistics
                                if (Owner != null && targetDamageInfo.gameObject.name == "PlayerHeadSphere")
                                {
                                    var enemyController = (Owner as Component).gameObject.GetComponent<EnemyController>();
                                    if (enemyController != null)
                                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(enemyController.IDCode);
                                }
                                if (targetDamageInfo.AddToWeaponKillCount && FromWeapon != SaveFile.WeaponUnlockFlags.NoWeapon)
                                    GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddKill(FromWeapon);
                            }
                        }
                        KnockTargetObject(hitObjectComponent, targetDamageInfo, hitVector, hitResults.point);
                        // A penetrating bullet stays stuck with only this script removed; any
                        // other bullet is destroyed.
                        if (!Penetrates)
                            Destroy(gameObject);
                        else
                            Destroy(this);
                    }
                }
            }
            else
            {
                // Sticky bullets attach to anything, the owner included, and deal no damage.
                StickToTarget(hitResults);
                Destroy(this);
            }
        }
        else if (IsFirstFrame && Owner == null && !IsSticky)
        {
            // Runs only when the ray missed: a tiny sphere at the spawn point finds targets
            // already overlapping. The player's movement capsule is ignored; any other overlap
            // destroys the bullet after damaging each Damageable found.
            Collider[] cols = Physics.OverlapSphere(transform.position, 0.01f, FastCollisionMask);
            bool dead = false;

            foreach (Collider col in cols)
            {
                if (col == GlobalGameInfo.Instance.GameControllerInstance.movecap)
                    continue;

                dead = true;
                Damageable target = col.gameObject.GetComponentInParent<Damageable>();
                if (target != null)
                {
                    bool wasAlive = !target.IsDead();
                    if (DoDartDamage)
                        target.TakeDartDamage(BaseDamage, col, gameObject, NeverLessThanDefault);
                    else
                        target.TakeDamage(BaseDamage, col, gameObject, NeverLessThanDefault);

                    if (wasAlive && target.IsDead() && target.AddToWeaponKillCount && FromWeapon != SaveFile.WeaponUnlockFlags.NoWeapon)
                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddKill(FromWeapon);
                }

            }
            if (dead)
                Destroy(gameObject);
        }
        else if (!Redirected)
        {
            // A zero-length capsule is a sphere of radius 0.08 at PreviousLocation, tested against
            // layer 26 only.
            Collider[] cols = Physics.OverlapCapsule(PreviousLocation, PreviousLocation, 0.08f, 1 << 26);

            if (cols.Length > 0)
            {
                bool hit = RayCast(cols[0].gameObject.transform.position, cols[0].gameObject.transform.position + cols[0].gameObject.transform.up * 1000.0f,
                        out hitResults);

                // New speed is 1.5 times the current one but at least 25, e.g. 10 becomes 25 and
                // 30 becomes 45.
                float velocity = rb.velocity.magnitude * 1.5f;
                velocity = velocity < 25.0f ? 25.0f : velocity;
                // With no hit along the overlapped object's up axis the bullet flies along that
                // axis; otherwise it aims at the hit point.
                if (!hit)
                    rb.velocity = cols[0].gameObject.transform.up * velocity;
                else
                    rb.velocity = (hitResults.point - transform.position).normalized * velocity;

                // The bullet becomes a fast-turning homing shot credited to SonicPulseGenerator;
                // clearing Owner and rebuilding the mask lets it hit its former owner and
                // EnemyShield.
                IsHoming = true;
                HomingRange = 0.5f;
                HomingSpeed = 15.0f;
                HomingSpeedGrowth = 150.0f;
                HomingSpeedMax = 100.0f;
                BaseDamage = 15;
                Redirected = true;
                Owner = null;
                CollisionMask = GetCollisionMask();
                FromWeapon = SaveFile.WeaponUnlockFlags.SonicPulseGenerator;
            }
        }

        IsFirstFrame = false;
        // Recorded last, so the next frame's ray starts where this one ended.
        PreviousLocation = transform.position;
    }
}
