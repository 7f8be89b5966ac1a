/*
 * Applies one-shot explosion damage and knockback when the object starts. Start gathers colliders
 * inside a sphere of Range, or only the OnlyEffectThese list. Colliders that belong to the same
 * Damageable become one candidate, kept at its closest collider. Colliders with no Damageable go
 * straight to PushableColliders. Each candidate takes damage scaled by distance; a kill of the
 * player or a kill credited to a weapon is recorded in the save file, and dead or impact-taking
 * candidates join the push list. AddPushForce runs after a short delay and adds velocity and spin
 * to those colliders' rigidbodies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    /// <summary>
    /// Per-Damageable record, so a target hit through several colliders is damaged only once.
    /// </summary>
    class DamageCandidate
    {
        public Damageable DamageableComponent;

        /// <summary>
        /// Fraction of Range left at the collider's position: 1 at the centre, 0 at or beyond the
        /// edge.
        /// </summary>
        public float RangeModifier;

        public Collider CandidateCollider;
    }

    List<DamageCandidate> DamageCandidates;
    public SaveFile.WeaponUnlockFlags FromWeapon = SaveFile.WeaponUnlockFlags.NoWeapon;

    public float Range;

    public float Damage;

    public float Force = 10.0f;

    public List<Collider> PushableColliders;

    public bool DamageBlockedByWalls = true;

    /// <summary>
    /// Mask of the MapPathSolid and MapPathInvisible layers, built in Start; CheckIfVisible treats
    /// these layers as walls.
    /// </summary>
    private int ColliderMask = 0;

    public List<Collider> OnlyEffectThese;

    /// <summary>
    /// Linear search that returns null when this Damageable has no candidate yet.
    /// </summary>
    DamageCandidate GetDamageCandidate(Damageable damageableComponent)
    {
        foreach (DamageCandidate dc in DamageCandidates)
        {
            if (dc.DamageableComponent == damageableComponent)
            {
                return dc;
            }
        }
        return null;
    }

    void Start()
    {
        DamageCandidates = new List<DamageCandidate>();

        // Replaces any list assigned in the inspector, so pushables come only from this Start.
        PushableColliders = new List<Collider>();

        Collider[] hitColliders;

        // An empty list means every collider overlapping the sphere. Otherwise only the listed
        // colliders are considered, even ones outside Range.
        if (OnlyEffectThese.Count == 0)
        {
            hitColliders = Physics.OverlapSphere(transform.position, Range);
        }
        else
        {
            hitColliders = OnlyEffectThese.ToArray();
        }
        
        ColliderMask = (1 << LayerMask.NameToLayer("MapPathSolid")) | (1 << LayerMask.NameToLayer("MapPathInvisible"));

        foreach (var hitCollider in hitColliders)
        {
            // Example: with Range 5, a collider 2 away gives (5-2)/5 = 0.6. At 7 away it gives
            // -0.4, which is clamped to 0. The distance is measured to the collider's transform
            // position, not its surface.
            float rangeModifier = (Range - (hitCollider.transform.position - transform.position).magnitude) / Range;
            if (rangeModifier < 0) { rangeModifier = 0.0f; }

            Damageable d;

            d = hitCollider.gameObject.GetComponent<Damageable>();

            // A collider on a child object is credited to the Damageable on one of its parents.
            if (d == null)
            {
                d = hitCollider.gameObject.GetComponentInParent<Damageable>();
            }

            if (d == null)
            {
                PushableColliders.Add(hitCollider);
            }
            else
            {
                // Shields, targets on a wall layer, and all targets when DamageBlockedByWalls is
                // off skip the line-of-sight test. Every other target needs CheckIfVisible to find
                // no wall in between.
                if (d.gameObject.layer == LayerMask.NameToLayer("EnemyShield") || DamageBlockedByWalls == false || (1 << d.gameObject.layer & ColliderMask) != 0 || CheckIfVisible(hitCollider.transform.position, Range))
                {
                    DamageCandidate candidate = GetDamageCandidate(d);
                    if (candidate == null)
                    {
                        candidate = new DamageCandidate();
                        candidate.DamageableComponent = d;
                        candidate.RangeModifier = rangeModifier;
                        candidate.CandidateCollider = hitCollider;

                        DamageCandidates.Add(candidate);
                    }
                    else
                    {
                        // Keeps the highest modifier, so a multi-collider target is damaged and
                        // pushed by its nearest collider.
                        if (candidate.RangeModifier < rangeModifier)
                        {
                            candidate.RangeModifier = rangeModifier;
                            candidate.CandidateCollider = hitCollider;
                        }
                    }
                }
            }
        }

        foreach (DamageCandidate dc in DamageCandidates)
        {
            bool wasAlive = !dc.DamageableComponent.IsDead();

            // Adding 0.49 before rounding favours rounding up. Example: Damage 10 at modifier 0.51
            // gives 5.1 + 0.49 = 5.59, which rounds to 6. A zero modifier gives 0.49, which rounds
            // to 0.
            dc.DamageableComponent.TakeDamage(Mathf.RoundToInt(dc.RangeModifier * Damage + 0.49f), null, gameObject, false);

            // Only a hit that turns a living target dead counts, so targets that were already dead
            // are not credited again.
            if (wasAlive && dc.DamageableComponent.IsDead())
            {
                if (dc.DamageableComponent == GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent)
                {
                    // The player's cause of death is chosen by this explosion object's name; any
                    // other name records nothing.
                    if (gameObject.name == "GreenDroneExplosion")
                    {
                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.GreenDrone);
                    }
                    else if (gameObject.name == "SpiderTankExplosion")
                    {
                        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.SpiderTank);
                    }
                }

                if (dc.DamageableComponent.AddToWeaponKillCount && FromWeapon != SaveFile.WeaponUnlockFlags.NoWeapon)
                {
                    GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddKill(FromWeapon);
                }
            }

            // Dead targets, and those flagged to take impact while alive, get knocked back through
            // the collider that was hit and also through the Damageable's own collider when it
            // differs.
            if (dc.DamageableComponent.IsDead() || dc.DamageableComponent.TakesImpactWhileAlive)
            {
                PushableColliders.Add(dc.CandidateCollider);
                

                // Adds null when the Damageable's object has no Collider; AddPushForce skips null
                // entries.
                Collider c = dc.DamageableComponent.GetComponent<Collider>();
                if (c != dc.CandidateCollider)
                {
                    PushableColliders.Add(c);
                }
            }
        }

        // Knockback runs 0.03 s later through Invoke, after all damage in this Start has been
        // applied.
        Invoke("AddPushForce", 0.03f);
    }

    void AddPushForce()
    {
        foreach (Collider pushable in PushableColliders)
        {
            // Skips entries that are null or whose object has been destroyed since Start.
            if (pushable == null) { continue; }

            float rangeModifier = (Range - (pushable.transform.position - transform.position).magnitude) / Range;
            if (rangeModifier < 0) { rangeModifier = 0.0f; }

            Rigidbody rb;

            rb = pushable.gameObject.GetComponent<Rigidbody>();

            // Falls back to the direct parent's Rigidbody only, not to further ancestors.
            if (rb == null && pushable.gameObject.transform.parent != null)
            {
                rb = pushable.gameObject.transform.parent.gameObject.GetComponent<Rigidbody>();
            }

            if (rb != null) {
                
                // The push grows toward the centre. Example: Force 10 at modifier 0.6 adds 6 units
                // of velocity pointing away from the blast.
                Vector3 push = (pushable.transform.position - transform.position).normalized * Force * rangeModifier;       
                // Outside debug mode, the player's world collider gets no vertical push and only
                // 65% of the horizontal push.
                if (pushable.gameObject.layer == LayerMask.NameToLayer("PlayerWorldCollider") && GlobalGameInfo.Instance.GameSettings.DebugMode == false)
                {
                    push.x *= 0.65f;
                    push.y *= 0.0f;
                    push.z *= 0.65f;
                }

                rb.velocity += push;
                // Adds a random spin of up to 30 × modifier × Force on each axis, in either
                // direction.
                rb.angularVelocity += new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f) * 30.0f, UnityEngine.Random.Range(-1.0f, 1.0f) * 30.0f, UnityEngine.Random.Range(-1.0f, 1.0f) * 30.0f) * rangeModifier * Force;
               
            }
        }
    }

    /// <summary>
    /// Returns false only when a ray toward the point hits a wall or shield collider more than 0.05
    /// short of the point. A hit at or near the point, or no hit within range, counts as visible.
    /// </summary>
    bool CheckIfVisible(Vector3 checkPosition, float range)
    {
        Vector3 dir = checkPosition - transform.position;
        float checkPositionDist = dir.magnitude;
        dir.Normalize();

        RaycastHit hitInfo;

        if (Physics.Raycast(new Ray(transform.position, dir), out hitInfo, range, ColliderMask | (1 << LayerMask.NameToLayer("EnemyShield"))))
        {
            if (hitInfo.distance < checkPositionDist - 0.05f)
            {
                return false;
            }
        }

        return true;
    }
}
