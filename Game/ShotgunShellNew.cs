/*
 * Gives the same two-chamber loading as ShotgunShell, but targets NewDoubleShotgun. It keeps the
 * base class's mutator and auto-reload checks and removes itself immediately after a load.
 */
using UnityEngine;

public class ShotgunShellNew : Loadable
{
	private void Update()
	{
		// New pickups stay inert under the ExtraArms mutator, as in the base class.
		if (this.NewPickup && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
		{
			return;
		}
		// An auto-reload shell takes the wrapper it is parented under as the other hand's wrapper.
		if (this.IsAutoReloadMag)
		{
			SteamVRWrapper wrapper = base.GetComponentInParent<SteamVRWrapper>();
			if (wrapper == null)
			{
				return;
			}
			this.OtherHandVRWrapper = wrapper;
		}
		// The exact type must match, so subclasses of NewDoubleShotgun don't qualify.
		if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand) == null || Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand).GetType() != typeof(NewDoubleShotgun))
		{
			return;
		}
		NewDoubleShotgun newDoubleShotgun = (NewDoubleShotgun)Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand);
		if (newDoubleShotgun == null)
		{
			return;
		}
		if (newDoubleShotgun.MagazinePrefab == null || this.CleanName != newDoubleShotgun.MagazinePrefab.name)
		{
			return;
		}
		// The left chamber is tried first, and the return after loading allows only one load per
		// frame.
		Transform loadLocation = newDoubleShotgun.LeftShellLoadLocation;
		if (this.IsCloseEnoughTo(loadLocation) && newDoubleShotgun.IsReadyToRecieveAmmoLeft)
		{
			newDoubleShotgun.Load(base.gameObject, true);
			// Immediate removal ends this component before the right-chamber check could run.
			UnityEngine.Object.DestroyImmediate(this);
			return;
		}
		loadLocation = newDoubleShotgun.RightShellLoadLocation;
		if (this.IsCloseEnoughTo(loadLocation) && newDoubleShotgun.IsReadyToRecieveAmmoRight)
		{
			newDoubleShotgun.Load(base.gameObject, false);
			UnityEngine.Object.DestroyImmediate(this);
		}
	}
}
