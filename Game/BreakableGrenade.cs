/*
 * When its Damageable dies, the grenade stops the parent's particle effect and shortens the
 * parent's disappear countdown to at most 2 seconds.
 */
using UnityEngine;

public class BreakableGrenade : MonoBehaviour {
    Damageable DamageableComponent;
    DisappearWithTime DWT;
    ParticleSystem PS;
    // Use this for initialization
    void Start () {
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDeathHandler += OnDeath;

        PS = transform.parent.gameObject.GetComponent<ParticleSystem>();
        DWT = transform.parent.gameObject.GetComponentInChildren<DisappearWithTime>();
    }

    void OnDeath()
    {
        PS.Stop();
        // Longer remaining times are cut to 2 seconds; shorter ones are left alone.
        if(DWT.GetRemainingTime() > 2f)
        {
            DWT.SetRemaingTime(2f);
        }
    }
}
