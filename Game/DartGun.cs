/*
 * Drives a dart gun whose rounds are a row of dart objects under DartPos, indexed front to back.
 * Load and Reload rebuild the row, and Load also restores the front and back safety clips.
 * Flinging the clips off sets Pinged, which firing requires. Each shot destroys the frontmost dart
 * and throws copies of Links, and Update slides the row forward to close the gap. Button presses
 * ping and unload, or under the ExtraArms mutator AutoreloadTimer does.
 */
using System;
using UnityEngine;

public class DartGun : GunController
{
	protected override bool PlayReloadTutorialAnim()
	{
		return TutorialAnimIsValid() && CurrentAmmo == 0;
	}

	protected override bool PlayPressButtonAnim()
	{
		// Hints at the button only while the gun is full and its safety clips are still on.
		return PressButtonAnimIsValid() && CurrentAmmo == MaxAmmo && !Pinged;
	}

	public override int GetCurrentlyLoadedAmmoCount()
	{
		return CurrentAmmo;
	}

	public override int GetMagazineCapacity()
	{
		return MaxAmmo;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		AnimatorComponent = AnimatorOverride;
		AnimatorComponent.speed = 1f;
		SecondaryGrip.Disabled = false;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		SecondaryGrip.Disabled = true;
	}

	private void Start()
	{
		SoundPitchRandomizer = BulletSpawnPoint.gameObject.GetComponent<PitchRandomizer>();
		AnimatorComponent = AnimatorOverride;
		AnimatorComponent.speed = 1.0f;
	}

	/// <summary>
	/// Rebuilds a full row: dart i sits at 4 + 4i along DartPos's local x, so with MaxAmmo 8 the
	/// darts span 4 to 32, which matches the targets Update uses before pinging.
	/// </summary>
	public void Reload()
	{
		CurrentAmmo = MaxAmmo;
		Darts = new GameObject[MaxAmmo];
		
		for (int i = 0; i < MaxAmmo; i++)
		{
			Darts[i] = Instantiate(FullBulletPrefab);
			Darts[i].gameObject.transform.parent = DartPos;
			Darts[i].gameObject.transform.localEulerAngles = Vector3.zero;
			Darts[i].gameObject.transform.localPosition = Vector3.right * (4 + 4 * i);
		}
	}

	private void Update()
	{
		FrontHalf.UpdateScale(IsLeftHandedGun);
		base.Update();
		// Under ExtraArms the gun runs itself: an empty gun reloads and unpinged clips fly off
		// once AutoreloadTimer runs out, and a press on a loaded, pinged gun unloads it.
		if (GlobalGameInfo.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
		{
			if (CurrentAmmo != 0 && Pinged && JustWeaponActionPressed)
			{
				AttemptToUnloadMagazine();
			}

			if (CurrentAmmo == 0)
			{
				AutoreloadTimer -= Time.deltaTime;
				if (AutoreloadTimer < 0 && !IsAnimObjectActive())
				{
					StartAutoReload();
				}
			}

			if (!Pinged)
			{
				AutoreloadTimer -= Time.deltaTime;
				if (AutoreloadTimer < 0 && !IsAnimObjectActive())
				{
					PingOffSafteys();
				}
			}
		}
		else
		{
			// Manually, the first press flings off the safety clips and each later press tries to
			// unload.
			if (JustWeaponActionPressed)
			{
				if (!Pinged)
				{
					PingOffSafteys();
				}
				else
				{
					AttemptToUnloadMagazine();
				}
			}
		}

		// Dart i eases toward x = offset + 4 * (i - fired), where fired = MaxAmmo - CurrentAmmo
		// and offset is 4 before pinging and 0 after. With MaxAmmo 8, two darts fired and the
		// clips pinged, dart 2 heads to 0 and dart 3 to 4. The speed covers one 4-unit gap in 0.75
		// of MinRepeatFireTime. Destroyed darts compare equal to null and are skipped.
		for (int i = 0; i < MaxAmmo; i++)
		{
			if (Darts[i] != null)
			{
				float WeaponActionOffsetVal = Pinged ? 0 : 4;
				Darts[i].gameObject.transform.localPosition = Vector3.MoveTowards(Darts[i].gameObject.transform.localPosition, Vector3.right * (WeaponActionOffsetVal + 4 *(i - (MaxAmmo - CurrentAmmo))), Time.deltaTime * 4.0f * (1.0f / (MinRepeatFireTime * 0.75f)));
			}
		}
	}

	/// <summary>
	/// Each clip is cloned at its world pose, given a Rigidbody of mass 0.1 and thrown outward,
	/// mirrored for left hands, with random spin. The original clips stay hidden until Load.
	/// </summary>
	private void PingOffSafteys()
	{
		var dir = IsLeftHandedGun ? -1 : 1;
		GameObject droppedFrontClip = Instantiate(FrontClip);
		droppedFrontClip.transform.position = FrontClip.transform.position;
		droppedFrontClip.transform.rotation = FrontClip.transform.rotation;
		Rigidbody rigidbody = droppedFrontClip.AddComponent<Rigidbody>();
		rigidbody.mass = .1f;
		PingOff(droppedFrontClip, dir * MagazineSnapLocation.right * UnityEngine.Random.Range(1.5f, 2.0f) + MagazineSnapLocation.forward * UnityEngine.Random.Range(2f, 3f) + MagazineSnapLocation.up * UnityEngine.Random.Range(1f, 2f),
			new Vector3(UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000)), true);
		// The clone has no parent, so copying the world scale keeps its visible size.
		droppedFrontClip.transform.localScale = FrontClip.transform.lossyScale;

		GameObject droppedBackClip = Instantiate(BackClip);
		droppedBackClip.transform.position = BackClip.transform.position;
		droppedBackClip.transform.rotation = BackClip.transform.rotation;
		Rigidbody innerRigidbody = droppedBackClip.AddComponent<Rigidbody>();
		innerRigidbody.mass = .1f;
		PingOff(droppedBackClip, dir * MagazineSnapLocation.right * UnityEngine.Random.Range(1.5f, 2.0f) + MagazineSnapLocation.forward * UnityEngine.Random.Range(2f, 3f) + MagazineSnapLocation.up * UnityEngine.Random.Range(1f, 2f),
			new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100)), true);
		droppedBackClip.transform.localScale = BackClip.transform.lossyScale;

		FrontClip.SetActive(false);
		BackClip.SetActive(false);
		Pinged = true;
		PlayActionSound(PingSound);

	}

	protected override void UnloadMagazine()
	{
		CurrentAmmo = 0;
		var dir = IsLeftHandedGun ? -1 : 1;
		// Remaining darts are thrown sideways and their slots cleared, so Update stops moving
		// them.
		for (int i = 0; i < MaxAmmo; i++)
		{
			if (Darts[i] != null)
			{
				PingOff(Darts[i], dir * MagazineSnapLocation.right * UnityEngine.Random.Range(1.5f, 3f) + MagazineSnapLocation.up * UnityEngine.Random.Range(0f, .5f),
					new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100)), true);
				Darts[i] = null;
			}
		}
		PlayActionSound(UnloadAmmoSound);
	}

	public override void Load(GameObject loadedAmmo)
	{
		CurrentAmmo = MaxAmmo;
		Grabbable g = loadedAmmo.GetComponent<Grabbable>();
		if(g != null && g.LoadIntoGun != null)
		{
			g.LoadIntoGun.Invoke();
		}
		Destroy(loadedAmmo);
		PlayActionSound(SetAmmoSound);
		Reload();
		// Loading restores the clips, so the gun can't fire until they are pinged off again.
		Pinged = false;
		FrontClip.SetActive(true);
		BackClip.SetActive(true);
		GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddReload(WeaponID);
	}

	protected override bool AttemptToFire()
	{
		if (!base.AttemptToFire())
		{
			return false;
		}
		// MaxAmmo - CurrentAmmo indexes the frontmost remaining dart: with 8 of 8 loaded it
		// destroys dart 0, then dart 1 on the next shot.
		Destroy(Darts[MaxAmmo - CurrentAmmo]);
		CurrentAmmo -= 1;
		SoundPitchRandomizer.RandomizePitch();
		var dir = IsLeftHandedGun ? -1 : 1;
		// Links are thrown to the side opposite the one unloaded darts go to.
		foreach(GameObject link in Links)
		{
			GameObject obj = Instantiate(link);
			obj.SetActive(true);
			obj.transform.position = link.transform.position;
			obj.transform.rotation = link.transform.rotation;
			obj.transform.localScale = link.transform.lossyScale;
			Rigidbody rigidbody = obj.AddComponent<Rigidbody>();
			rigidbody.mass = .1f;
			PingOff(obj, dir * -MagazineSnapLocation.right * UnityEngine.Random.Range(1.5f, 3f) + MagazineSnapLocation.up * UnityEngine.Random.Range(0f, .5f),
				new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100)), true);
		}
		return true;
	}

	public override bool IsReadyToRecieveAmmo
	{
		get
		{
			return CurrentAmmo == 0;
		}
	}

	protected override bool CanReleaseMagazine
	{
		get
		{
			return CurrentAmmo < MaxAmmo;
		}
	}

	protected override bool CanFire
	{
		get
		{
			// Firing needs both a dart and clips already flung off.
			return CurrentAmmo > 0 && Pinged;
		}
	}

	public override bool IsEmpty
	{
		get
		{
			return CurrentAmmo == 0;
		}
	}

	public int MaxAmmo = 8;
	public GameObject FullBulletPrefab;
	public GameObject FrontClip;
	public GameObject BackClip;
	public AudioClip PingSound;
	public GameObject[] Links;
	public ReverseIfLeftHanded FrontHalf;
	private GameObject[] Darts;
	public Transform DartPos;
	private int CurrentAmmo;
	private bool Animating;
	/// <summary>
	/// Pinged starts true, so a gun filled only by Reload can fire without first flinging clips.
	/// </summary>
	private bool Pinged = true;
	private PitchRandomizer SoundPitchRandomizer;
	public Animator AnimatorOverride;
	public Grabbable SecondaryGrip;
}
