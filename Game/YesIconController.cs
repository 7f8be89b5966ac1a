/*
 * Confirm icon for the start menu. When its Damageable fires, it fills in the derived default
 * settings, marks setup as complete and saves. It then releases and destroys each weapon in the
 * player's hands, destroys any stored weapon, resets the inventory and moves on through the
 * NextLevelTrigger on the same object. Start also names the current map StartArea.
 */
using UnityEngine;

public class YesIconController : MonoBehaviour  {
    private NextLevelTrigger NLT;

	void Start ()
    {
        var StartIconController  = GetComponent<Damageable>();
        StartIconController.OnDamageHandler += SwitchOption;
        // The NextLevelTrigger is cached here because SwitchOption needs it as its final step.
        NLT = GetComponent<NextLevelTrigger>();
        GlobalGameInfo.Instance.CurrentMapName = "StartArea";
	}

    protected virtual void SwitchOption()
    {
        // Defaults are derived from the chosen options before SetupComplete is set and Save runs,
        // so the saved settings include them.
        GlobalGameInfo.Instance.GameSettings.SetupDefaultSettingsBasedOnPreferences();
        GlobalGameInfo.Instance.GameSettings.SetupComplete = true;
        GlobalGameInfo.Instance.GameSettings.Save();
        if (GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.HasEquippedWeaponLeft)
        {
            GameObject WeaponFromLeftHand = GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.EquippedWeaponLeft;
            Grabbable GrabbableFromLeftHand = WeaponFromLeftHand.GetComponent<Grabbable>();
            // Each weapon is released from its grab and its inventory slot cleared before the
            // object is destroyed, so neither the hand nor the inventory keeps a reference to a
            // destroyed weapon.
            GrabbableFromLeftHand.Release();
            GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.EquippedWeaponLeft = null;
            Destroy(WeaponFromLeftHand);
        }
        if (GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.HasEquippedWeaponRight)
        {
            GameObject WeaponFromRightHand = GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.EquippedWeaponRight;
            Grabbable GrabbableFromRightHand = WeaponFromRightHand.GetComponent<Grabbable>();
            GrabbableFromRightHand.Release();
            GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.EquippedWeaponRight = null;
            Destroy(WeaponFromRightHand);
        }
        // The stored weapon is taken out of the inventory first and then destroyed.
        if (GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.HasWeaponStored)
        {
            GameObject StoredWeapon = GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.TakeStoredWeaponFromInventory();
            Destroy(StoredWeapon);
        }
        GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.Reset();
        // The level change comes last, after settings are saved and every carried weapon has been
        // removed.
        NLT.ChangeLevel();
    }
}
