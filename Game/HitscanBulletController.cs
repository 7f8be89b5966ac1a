/*
 * Resolves a shot instantly: on its first LateUpdate it casts up to Range along transform.forward
 * from PreviousLocation, applies hits through the shared effect, damage and knockback helpers,
 * draws a trail to where the shot ended and destroys itself. Penetrating shots take every hit up
 * to the first solid map or shield surface; others stop at the first collider.
 */
using UnityEngine;

public class HitscanBulletController : BulletController
{
    public bool Penetrating;
    public float Range = 400;
    public GameObject[] TrailEffects;

    /// <summary>
    /// Same start and length rules as RayCast, but returns every hit using a freshly built mask;
    /// RaycastAll returns hits in no guaranteed order.
    /// </summary>
    protected RaycastHit[] RayCastAll(Vector3 start, Vector3 end)
    {
        int mask = GetCollisionMask();
        Vector3 velocity = end - start;
        float distance = velocity.magnitude;
        return Physics.RaycastAll(PreviousLocation, velocity.normalized, distance, mask);
    }
    /// <summary>
    /// Spawns each trail prefab at the midpoint with its right axis along the shot, stretches the
    /// emitter shape to half the length and scales the first burst by distance; e.g. a 5-particle
    /// burst over 20 units emits 100.
    /// </summary>
    protected virtual void CreateTrail(Vector3 p1, Vector3 p2)
    {
        Vector3 vector = p2 - p1;
        Vector3 velocity = vector.normalized;
        float distance = vector.magnitude;

        foreach (GameObject trailObj in TrailEffects)
        {
            GameObject effect = Instantiate(trailObj);
            effect.transform.position = p1 + vector * 0.5f;
            effect.transform.right = velocity;
            ParticleSystem effectSystem = effect.GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule shape = effectSystem.shape;
            shape.radius = distance * 0.5f;
            float burstcount = effectSystem.emission.GetBurst(0).count.constant;
            ParticleSystem.EmissionModule emission = effectSystem.emission;
            emission.SetBursts(new[] { new ParticleSystem.Burst(0, (short)(burstcount * distance), (short)(burstcount * distance)) });

        }
    }
    protected override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// Spawns effects, deals plain damage regardless of DoDartDamage and with NeverLessThanDefault
    /// false, records kills and knocks the target; returns true only for a kill that also counted
    /// toward the weapon.
    /// </summary>
    protected bool CalculateHit(RaycastHit hitResults, Vector3 hitVector)
    {
        GameObject hitObjectComponent = hitResults.collider.gameObject;
        Damageable targetDamageInfo = hitObjectComponent.GetComponentInParent<Damageable>();
        Vector3 hitObjectSpawnLocation = hitResults.point;
        SpawnImpactObjects(hitObjectComponent, targetDamageInfo, hitObjectSpawnLocation, hitResults.normal, hitResults.collider);

        bool killed = false;

        if (targetDamageInfo != null)
        {
            bool wasAlive = !targetDamageInfo.IsDead();
            targetDamageInfo.TakeDamage(BaseDamage, hitResults.collider, gameObject, false);
            if (wasAlive && targetDamageInfo.IsDead())
            {
                if (Owner != null && targetDamageInfo == GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent)
                {
                    var enemyController = (Owner as Component).gameObject.GetComponent<EnemyController>();
                    if (enemyController != null)
                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(enemyController.IDCode);
                }
                if (targetDamageInfo.AddToWeaponKillCount && FromWeapon != SaveFile.WeaponUnlockFlags.NoWeapon)
                {
                    GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddKill(FromWeapon);
                    killed = true;
                }
            }
        }
        KnockTargetObject(hitObjectComponent, targetDamageInfo, hitVector, hitObjectSpawnLocation);
        return killed;
    }
    protected override void LateUpdate()
    {
        // The inherited Update sets transform.forward from the rigidbody velocity earlier in the
        // same frame.
        Vector3 forward = transform.forward.normalized;
        Vector3 end = PreviousLocation + forward * Range;
        int hitCounter = 0;
        if (Penetrating)
        {
            RaycastHit[] results = RayCastAll(PreviousLocation, end);
            // Clip the end point so that the ray doesn't go past the first non-damageable object
            foreach (RaycastHit hit in results)
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("MapPathSolid") || hit.collider.gameObject.layer == LayerMask.NameToLayer("MapPathInvisible") || hit.collider.gameObject.layer == LayerMask.NameToLayer("EnemyShield"))
                {
                    // Keeps the nearest blocking hit, so end becomes the first solid surface along
                    // the ray.
                    if ((hit.point - PreviousLocation).sqrMagnitude < (end - PreviousLocation).sqrMagnitude)
                    {
                        end = hit.point;
                    }
                }
            }
            // Because we don't know which order the results are in, we just perform a second pass
            foreach (RaycastHit hit in results)
            {
                // The 0.01 squared-distance slack keeps the blocking hit itself, so that surface
                // still gets effects and knockback.
                if ((hit.point - PreviousLocation).sqrMagnitude <= (end - PreviousLocation).sqrMagnitude + 0.01f)
                {
                    if (CalculateHit(hit, forward))
                    {
                        ++hitCounter;
                    }
                }
            }
            // Three or more weapon-counted kills from one penetrating shot unlock ShishKebab.
            if (hitCounter >= 3)
            {
                AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.ShishKebab);
            }
        }
        else
        {
            // A single shot uses the CollisionMask cached in Start and shortens the trail to the
            // hit point.
            if (RayCast(PreviousLocation, end, out RaycastHit hitResults))
            {
                CalculateHit(hitResults, forward);
                end = hitResults.point;
            }
        }

        CreateTrail(PreviousLocation, end);
        // The bullet lives one frame and is destroyed right after firing.
        Destroy(gameObject);
    }
}
