/*
 * Damages any Damageable whose object, or one of its parents, is hit by this object's particles,
 * unless that Damageable is immune to poison. With OnlyDamageOnce set, each Damageable is hurt at
 * most once for the life of this component. If the hit kills the player, the enemy is recorded in
 * the save file, chosen by the name of this GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlimeDamage : MonoBehaviour {
    public int Damage = 1;
    public bool OnlyDamageOnce = false;
    /// <summary>
    /// Holds every Damageable already hurt while OnlyDamageOnce is set. It is never cleared, so a
    /// target that is hurt once stays exempt from then on.
    /// </summary>
    private List<Damageable> PreviouslyHurt = new List<Damageable>();

    private void OnParticleCollision(GameObject other)
    {
        Damageable damageable = other.GetComponentInParent<Damageable>();
        if (damageable != null && !damageable.ImmuneToPoison)
        {
            if (OnlyDamageOnce)
            {
                // Particle collisions can fire many times per frame, so this check stops repeat
                // damage in once-only mode.
                if (!PreviouslyHurt.Contains(damageable))
                {
                    PreviouslyHurt.Add(damageable);
                    DoDamage(damageable);
                }
            }
            else
            {
                DoDamage(damageable);
            }
        }
    }

    private void DoDamage(Damageable damageable)
    {
        // Checking life before and after the hit means a death is credited only to the hit that
        // causes it, and not to hits on a target that is already dead.
        bool WasAlive = !damageable.IsDead();
        damageable.TakeDamage(Damage, null, null, false);
        if (WasAlive && damageable.IsDead() && damageable == GlobalGameInfo.Instance.PlayerControllerInstance.DamageableComponent)
        {
            // Only the two GameObject names HazmatSlime and RatSlime map to an enemy code. A slime
            // with any other name kills the player without recording who did it.
            if (this.gameObject.name == "HazmatSlime")
            {
                GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.Hazmat);
                return;
            }
            if (this.gameObject.name == "RatSlime")
            {
                GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.Rat);
            }
        }
    }
}
