/*
 * Each physics step shows the player's current health, clamped to 0 through 9.
 */
using UnityEngine;

public class HUDCurrentHP : HUDNumber {

    void FixedUpdate()
    {
        int currentHP = Mathf.Clamp(GlobalGameInfo.Instance.PlayerControllerInstance.GetComponent<Damageable>().GetCurrentHealth(), 0, 9);
        SetToValue(currentHP);
    }
}
