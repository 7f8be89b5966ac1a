/*
 * A shell that loads into one of the two chambers of a ShotgunController held in the other hand.
 * It tries the left chamber first, then the right. Unlike the base class, it skips the mutator and
 * auto-reload checks, so OtherHandVRWrapper must already be set.
 */
using UnityEngine;

public class ShotgunShell : Loadable
{
	private void Update()
	{
		// The exact type must match, so subclasses of ShotgunController are rejected.
		if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand) == null || Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand).GetType() != typeof(ShotgunController))
		{
			return;
		}
		ShotgunController shotgunController = (ShotgunController)Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand);
		if (shotgunController == null)
		{
			return;
		}
		if (shotgunController.MagazinePrefab == null || this.CleanName != shotgunController.MagazinePrefab.name)
		{
			return;
		}
		// If both chambers are ready and in range, the left one wins.
		Transform loadLocation = shotgunController.LeftShellLoadLocation;
		if (this.IsCloseEnoughTo(loadLocation) && shotgunController.IsReadyToRecieveAmmoLeft)
		{
			shotgunController.Load(base.gameObject, true);
			// Destroy takes effect later, so the return is what prevents this same shell from also
			// loading the right chamber this frame.
			UnityEngine.Object.Destroy(this);
			return;
		}
		loadLocation = shotgunController.RightShellLoadLocation;
		if (this.IsCloseEnoughTo(loadLocation) && shotgunController.IsReadyToRecieveAmmoRight)
		{
			shotgunController.Load(base.gameObject, false);
			UnityEngine.Object.Destroy(this);
		}
	}
}
