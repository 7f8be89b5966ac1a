/*
 * Base component for ammo that loads into the gun held in the other hand. Each frame, Update
 * checks that the equipped weapon's MagazinePrefab name matches this object's name with "(Clone)"
 * removed. IsCloseEnoughTo then tests orientation and position against the gun's snap transform.
 * When both pass and the gun is ready, the object is loaded and its DisappearWithTime and this
 * component are removed. Subclasses replace Update but reuse the cached CleanName and
 * IsCloseEnoughTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loadable : MonoBehaviour
{
	public AmmoType UsedAmmoType;

	public int AmmoPerNewPickup = 1;

	public int AmmoPerLoad = 1;

	public bool NewPickup = true;

	public float LinearToleranceX = 0.03f;

	public float LinearToleranceY = 0.03f;

	public float LinearToleranceZ = 0.03f;

	public float AxisToleranceX = 0.1f;

	public float AxisToleranceY = 0.1f;

	public float AxisToleranceZ = 0.1f;

	public bool AxisToleranceXReversable;

	public bool AxisToleranceYReversable;

	public bool AxisToleranceZReversable;

	public bool AxisToleranceXIgnore;

	public bool AxisToleranceYIgnore;

	public bool AxisToleranceZIgnore;

	public bool IsAutoReloadMag;

	public SteamVRWrapper OtherHandVRWrapper;

	protected string CleanName;

	private void OnEnable()
	{
		this.CleanName = this.GetCleanName();
	}

	public string GetCleanName()
	{
		// Everything from the first "(Clone)" onward is cut, so "Mag(Clone)" becomes "Mag".
		int cloneIndex = base.gameObject.name.IndexOf("(Clone)");
		if (cloneIndex >= 0)
		{
			return base.gameObject.name.Remove(cloneIndex);
		}
		return base.gameObject.name;
	}

	private void Update()
	{
		if (this.NewPickup && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
		{
			return;
		}
		// An auto-reload magazine uses the wrapper it is parented under and is skipped when it has
		// none. Otherwise OtherHandVRWrapper must already be assigned.
		if (this.IsAutoReloadMag)
		{
			SteamVRWrapper wrapper = base.GetComponentInParent<SteamVRWrapper>();
			if (wrapper == null)
			{
				return;
			}
			this.OtherHandVRWrapper = wrapper;
		}
		GunController gunController = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.EquippedWeaponController(this.OtherHandVRWrapper.IsLeftHand);
		if (gunController == null)
		{
			return;
		}
		if (gunController.MagazinePrefab == null || this.CleanName != gunController.MagazinePrefab.name)
		{
			return;
		}
		Transform magazineSnapLocation = gunController.MagazineSnapLocation;
		if (this.IsCloseEnoughTo(magazineSnapLocation) && gunController.IsReadyToRecieveAmmo)
		{
			gunController.Load(base.gameObject);
			DisappearWithTime disappear = base.gameObject.GetComponent<DisappearWithTime>();
			if (disappear != null)
			{
				UnityEngine.Object.DestroyImmediate(disappear);
			}
			// Removing this component right away stops any further load attempts by this object.
			UnityEngine.Object.DestroyImmediate(this);
		}
	}

	protected virtual bool IsCloseEnoughTo(Transform loadTransform)
	{
		if (loadTransform == null)
		{
			return false;
		}
		// A dot product of 1 means the axes match. Reversable takes the absolute value, so a
		// flipped axis passes too. A tolerance of 0.1 requires a dot of at least 0.9, which is
		// about 26 degrees.
		float alignmentX = this.AxisToleranceXReversable ? Mathf.Abs(Vector3.Dot(base.transform.right, loadTransform.right)) : Vector3.Dot(base.transform.right, loadTransform.right);
		float alignmentY = this.AxisToleranceYReversable ? Mathf.Abs(Vector3.Dot(base.transform.up, loadTransform.up)) : Vector3.Dot(base.transform.up, loadTransform.up);
		float alignmentZ = this.AxisToleranceZReversable ? Mathf.Abs(Vector3.Dot(base.transform.forward, loadTransform.forward)) : Vector3.Dot(base.transform.forward, loadTransform.forward);
		if (!this.AxisToleranceXIgnore && alignmentX < 1f - this.AxisToleranceX)
		{
			return false;
		}
		if (!this.AxisToleranceYIgnore && alignmentY < 1f - this.AxisToleranceY)
		{
			return false;
		}
		if (!this.AxisToleranceZIgnore && alignmentZ < 1f - this.AxisToleranceZ)
		{
			return false;
		}
		// The offset is taken in the snap's local space. Dividing the metre tolerances by its
		// average scale converts them to local units; for example, scale 0.5 with tolerance 0.03
		// gives 0.06.
		Vector3 localOffset = loadTransform.InverseTransformPoint(base.transform.position);
		float averageScale = (Mathf.Abs(loadTransform.lossyScale.x) + Mathf.Abs(loadTransform.lossyScale.y) + Mathf.Abs(loadTransform.lossyScale.z)) / 3f;
		if (Mathf.Abs(localOffset.x) > this.LinearToleranceX / averageScale || Mathf.Abs(localOffset.y) > this.LinearToleranceY / averageScale || Mathf.Abs(localOffset.z) > this.LinearToleranceZ / averageScale)
		{
			return false;
		}
		return true;
	}
}
