/*
 * Deals one point of damage to Damageables inside this trigger once StartDelay seconds have passed
 * since the area appeared. Update counts the elapsed time. OnTriggerStay finds the target, skips
 * poison-immune ones and throttles only the player. DoDamage applies the hit and records a kill
 * source when the player dies in the area named "PoisonDamageAreaHazmat".
 */
using UnityEngine;

public class PoisonDamageArea : MonoBehaviour
{
    public float StartDelay = 0.0f;

    private float TimeSinceSpawn;

    /// <summary>
    /// Static, so the four-second player cooldown is shared by every poison area; starting at
    /// negative infinity lets the first hit through.
    /// </summary>
    private static float timeAtLastdamage = -float.PositiveInfinity;

    void Update()
    {
        this.TimeSinceSpawn += Time.deltaTime;
    }

    void OnTriggerStay(Collider other)
    {
        if (this.TimeSinceSpawn < this.StartDelay)
        {
            return;
        }

        // Searches upward from the collider first, then downward.
        Damageable DamageableObject = other.gameObject.GetComponentInParent<Damageable>();
        if (DamageableObject == null)
        {
            DamageableObject = other.gameObject.GetComponentInChildren<Damageable>();
        }

        if (DamageableObject == null)
        {
            return;
        }

        if (DamageableObject.ImmuneToPoison)
        {
            return;
        }

        if (DamageableObject == Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.gameObject.GetComponent<Damageable>())
        {
            // limit how quickly the player takes damage from poison
            if (Time.realtimeSinceStartup < PoisonDamageArea.timeAtLastdamage + 4.0f)
            {
                return;
            }

            // Real time since startup is used, so changing the time scale doesn't change the
            // cooldown.
            PoisonDamageArea.timeAtLastdamage = Time.realtimeSinceStartup;
            this.DoDamage(DamageableObject);
        }
        else
        {
            // Non-player targets have no cooldown and take a hit on every trigger-stay callback.
            this.DoDamage(DamageableObject);
        }
    }

    void DoDamage(Damageable damageable)
    {
        // True when the target was still alive before this hit, so the kill is credited only to
        // the hit that caused the death.
        bool WasDeadBeforeDamage = !damageable.IsDead();

        damageable.TakeDamage(1, null);

        if (WasDeadBeforeDamage && damageable.IsDead() && damageable == Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent)
        {
            if (this.gameObject.name == "PoisonDamageAreaHazmat")
            {
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.KilledBy(SaveFile.EnemyIDCode.Hazmat);
            }
        }
    }
}
