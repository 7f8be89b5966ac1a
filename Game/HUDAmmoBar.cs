/*
 * Each physics step fills the bar from the player's ammo of AmmunitionType out of that type's
 * maximum.
 */
using UnityEngine;

public class HUDAmmoBar : HUDBar {

	public AmmoType AmmunitionType;

    void FixedUpdate()
    {
        SetBar(GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.GetNumAmmo(AmmunitionType),
            GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.MaxAmmo(AmmunitionType));
    }
}
