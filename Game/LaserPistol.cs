/*
 * Gives every laser pistol one shared charge of up to three shots, held in static fields, which
 * refills over time and drops by one per shot. Each frame, Update advances the charge at most
 * once, plays a sound when a level is gained, and sets the animator's trigger flag. LateUpdate
 * then shows only the display objects for the current level.
 */
using UnityEngine;

public class LaserPistol : GunController
{
	private static float TimeToChargeOneShot = 0.6f;

	private static ushort Charge = 3;
	private static float TimeAtFirstFire = -Mathf.Infinity;

	public GameObject[] Charge0Objects;
	public GameObject[] Charge1Objects;
	public GameObject[] Charge2Objects;
	public GameObject[] Charge3Objects;

	public AudioClip Charge1Clip;
	public AudioClip Charge2Clip;
	public AudioClip Charge3Clip;

	private static int LastFrame = -1;

	bool EnabledThisFrame;

	/// <summary>
	/// Returns the highest level reached during this call, or zero if none was reached or the call
	/// was skipped. A refill step takes 2.75 s from zero, 1.5 s from one and 0.5 s from two, and
	/// the step chosen here applies to every pass of the loop below. For example, Charge 0 with 3.0
	/// s elapsed gains one level and keeps 0.25 s toward the next.
	/// </summary>
	private static int UpdateCharge()
	{
		// The frame guard lets only one call per frame advance the shared charge, however many
		// pistols are updating.
		if (LastFrame == Time.renderedFrameCount) {
			return 0;
		}

		if (Charge == 0) {
			TimeToChargeOneShot = 2.75f;
		} else if (Charge == 1) {
			TimeToChargeOneShot = 1.5f;
		} else if (Charge == 2) {
			TimeToChargeOneShot = 0.5f;
		} 

		float timeSinceFirstFire = Time.time - TimeAtFirstFire;

		int chargedUp = 0;

		while (timeSinceFirstFire > TimeToChargeOneShot && Charge < 3) {
			if (Charge == 0) {
				chargedUp = 1;
			} else if (Charge == 1) {
				chargedUp = 2;
			} else if (Charge == 2) {
				chargedUp = 3;
			}

			Charge = (ushort)Mathf.Clamp(Charge + 1, 0, 3);
			// Moving the start time forward by one step keeps any leftover time toward the next
			// level.
			TimeAtFirstFire += TimeToChargeOneShot;
			timeSinceFirstFire = Time.time - TimeAtFirstFire;
		}

		LastFrame = Time.frameCount;

		return chargedUp;
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		AnimatorComponent.enabled = false;

		UpdateChargeDisplay();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		AnimatorComponent.enabled = true;

		EnabledThisFrame = true;

		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BlueWeaponTouched = true;
	}

	private void UpdateChargeDisplay()
	{
		// Showing and hiding is done by scaling each object to one or zero, not by deactivating
		// it.
		foreach (GameObject go in Charge0Objects) {
			if (Charge == 0) {
				go.transform.localScale = Vector3.one;
			} else {
				go.transform.localScale = Vector3.zero;
			}
		}

		foreach (GameObject go in Charge1Objects) {
			if (Charge == 1) {
				go.transform.localScale = Vector3.one;
			} else {
				go.transform.localScale = Vector3.zero;
			}
		}

		foreach (GameObject go in Charge2Objects) {
			if (Charge == 2) {
				go.transform.localScale = Vector3.one;
			} else {
				go.transform.localScale = Vector3.zero;
			}
		}

		foreach (GameObject go in Charge3Objects) {
			if (Charge == 3) {
				go.transform.localScale = Vector3.one;
			} else {
				go.transform.localScale = Vector3.zero;
			}
		}
	}

	protected override void Update()
	{
		int chargeAmount = UpdateCharge();

		// No charge sound plays on the frame the pistol is enabled, even when charge built up
		// while it was away.
		if (!EnabledThisFrame) {
			if (chargeAmount == 1) {
				PlayActionSound(Charge1Clip);
			} else if (chargeAmount == 2) {
				PlayActionSound(Charge2Clip);
			} else if (chargeAmount == 3) {
				PlayActionSound(Charge3Clip);
			}
		}
		
		base.Update ();

		if (IsTriggerDown && AnimatorComponent != null) {
			AnimatorComponent.SetBool("IsTriggerDown", true);
		}
		else {
			AnimatorComponent.SetBool("IsTriggerDown", false);
		}

		EnabledThisFrame = false;
	}

	void LateUpdate()
	{
		UpdateChargeDisplay();
	}

	protected override void FireSilent ()
	{
		base.FireSilent ();

		if (AnimatorComponent != null) {
			AnimatorComponent.SetTrigger ("Fire");
		}

		// Firing from a full charge restarts the refill timer, while shots taken below full leave
		// the running timer alone.
		if (Charge >= 3) {
			TimeAtFirstFire = Time.time;
		}



		Charge--;
	}

	/// <summary>
	/// Makes AttemptToFire refuse a shot, with the empty click, once the shared charge reaches
	/// zero.
	/// </summary>
	protected override bool CanFire {
		get {
			return Charge > 0;
		}
	}
}
