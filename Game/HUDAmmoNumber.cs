/*
 * Each physics step shows the player's ammo count for AmmunitionType.
 */
using UnityEngine;

public class HUDAmmoNumber : HUDNumber {

	public AmmoType AmmunitionType;

    void FixedUpdate()
    {
        SetToValue(GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.GetNumAmmo(AmmunitionType));
    }
}
