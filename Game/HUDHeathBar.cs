/*
 * Each physics step fills the bar from the player's current health out of MaxHealth.
 */
using UnityEngine;

public class HUDHeathBar : HUDBar {

    void FixedUpdate()
    {
        Damageable health = GlobalGameInfo.Instance.PlayerControllerInstance.GetComponent<Damageable>();
        SetBar(health.GetCurrentHealth(), health.MaxHealth);
    }
}
