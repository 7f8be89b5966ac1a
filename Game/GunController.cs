/*
 * Drives a held VR gun: it reads trigger and weapon-action input from up to two hand wrappers,
 * fires bullets with spread, recoil, muzzle flash and particles, and loads or ejects magazines.
 * Update polls input each frame and routes shots through AttemptToFire, CanFire, Fire and
 * FireSilent, which subclasses override to add ammo rules. OnEnable caches components and the rest
 * pose, and OnDisable destroys any auto-reload magazines and refunds their ammo. Reload and button
 * tutorials show only while the saved reload count for WeaponID is below six or no map is loaded.
 */
using UnityEngine;

public class GunController : MonoBehaviour
{
	public SaveFile.WeaponUnlockFlags WeaponID;
	public Transform BulletSpawnPoint;
	public Transform MagazineSnapLocation; // should be within the receiver of the gun, not on the barrel

	public bool AnimateTriggerManually;
	public GameObject BulletPrefab;
	public GameObject MagazinePrefab;
	public GameObject CurrentMagazine;

	public GameObject TutorialReloadAnim;
	public GameObject PressButtonAnim;
	public GameObject ReloadAnimObject;
	public Transform AutoReloadSpawnPos;
	protected float AutoreloadTimer = 0f;

	public float Randomness;
	public float BulletSpeed = 50f;
	public int ShotsPerPull = 1;
	public bool IsRepeating;
	public float MinRepeatFireTime;

	public float GunReturnSpeed = 1f;
	protected Vector3 OriginalPosition;
	protected Quaternion OriginalRotation;
	public float KnockBack = 0.15f;
	public float RockBack = 7f;

	public ObjectPooler.PooledObjectID MuzzleFlashPoolID;
	public GameObject MuzzleFlash;
	public ParticleSystem[] FireParticleEffects;
	protected Vector3 LastShotPosition;
	protected Vector3 LastShotForward;
	protected float LastShotTime;

	public AudioSource GunAudioSource;
	public AudioSource ActionSoundSource;
	public AudioClip SwitchSound;
	public AudioClip EmptySound;
	public AudioClip SetAmmoSound;
	public AudioClip UnloadAmmoSound;
	public AudioClip CantUnloadSound;

	public enum BarrelState { Empty, Loaded, Spent };

	public bool NeverFloat;

	[HideInInspector] public float TimeLastEquipped = -1;
	protected float TimeSinceLastFire;

	protected bool TriggerStillDownFromGrab;

	/// <summary>
	/// The primary wrapper alone drives the trigger, while the weapon-action button,
	/// left-handedness and haptics also consult the secondary wrapper.
	/// </summary>
	protected SteamVRWrapper VRWrapper;
	protected SteamVRWrapper SecondaryVRWrapper;

	/// <summary>
	/// Compared against the saved per-weapon reload count, which Load increments; from the sixth
	/// reload on, tutorials stop showing whenever a map is loaded.
	/// </summary>
	const int NumberOfReloadsWithTutorial = 6;

	Loadable LoadableClassInstance;
	protected Animator AnimatorComponent;
	protected AnimationStateManager ASM;
	Loadable LoadableInfo;

	protected virtual bool PlayReloadTutorialAnim()
	{
		return false;
	}

	protected virtual bool PlayPressButtonAnim()
	{
		return false;
	}

	/// <summary>
	/// True under ExtraArms at any time, or under GunMagnet only while a map is loaded.
	/// </summary>
	bool TutorialPreventedByMutator {
		get {
			return Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms
				|| (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet);
		}
	}

	/// <summary>
	/// Requires a tutorial object, no blocking mutator, and spare ammo either in the inventory or
	/// held as the magazine prefab's Loadable. It also requires fewer than six recorded reloads for
	/// this weapon, unless no map is loaded, in which case the count is ignored.
	/// </summary>
	protected virtual bool TutorialAnimIsValid()
	{
		return TutorialReloadAnim != null
			&& !TutorialPreventedByMutator
			&& (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasAmmoFor(this)
				|| Singleton<GlobalGameInfo>.Instance.GameControllerInstance.IsHoldingAmmoType(LoadableClassInstance))
			&& (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetReloads(WeaponID) < NumberOfReloadsWithTutorial
			|| Singleton<GlobalGameInfo>.Instance.Map == null);
	}

	/// <summary>
	/// Same as the reload-tutorial test, but with no ammo check.
	/// </summary>
	protected virtual bool PressButtonAnimIsValid()
	{
		return PressButtonAnim != null
			&& !TutorialPreventedByMutator
			&& (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetReloads(WeaponID) < NumberOfReloadsWithTutorial
			|| Singleton<GlobalGameInfo>.Instance.Map == null);
	}

	//==========================================================================

	public void SetPrimaryVRWrapper(SteamVRWrapper wrapper)
	{
		// A trigger that is already held at grab time sets TriggerStillDownFromGrab, which blocks
		// firing until Update sees the trigger released, so grabbing with the trigger squeezed
		// does not fire.
		VRWrapper = wrapper;

		// If the trigger is currently down when you pick the gun up, consider it down for the rest of this frame.
		if (VRWrapper.IsTriggerDown()) {
			TriggerStillDownFromGrab = true;
		}
	}

	public void SetSecondaryVRWrapper(SteamVRWrapper wrapper)
	{
		SecondaryVRWrapper = wrapper;
	}

	public void ClearPrimaryVRWrapper()
	{
		VRWrapper = null;
	}

	public void ClearSecondaryVRWrapper()
	{
		SecondaryVRWrapper = null;
	}

	protected bool IsTriggerDown {
		get {
			return VRWrapper != null && VRWrapper.IsTriggerDown();
		}
	}

	protected bool JustTriggerPulled {
		get {
			return VRWrapper != null && VRWrapper.JustTriggerPulled();
		}
	}

	protected bool JustTriggerReleased {
		get {
			return VRWrapper != null && VRWrapper.JustTriggerReleased();
		}
	}

	/// <summary>
	/// True when the primary hand is the left, or when a secondary hand holds the gun and is the
	/// right. For example, right primary with left secondary gives false.
	/// </summary>
	protected bool IsLeftHandedGun {
		get {
			return VRWrapper != null && VRWrapper.IsLeftHand || SecondaryVRWrapper != null && !SecondaryVRWrapper.IsLeftHand;
		}
	}

	/// <summary>
	/// Unlike IsLeftHandedGun, true when either holding hand is the left.
	/// </summary>
	protected bool HeldHand {
		get {
			return VRWrapper != null && VRWrapper.IsLeftHand || SecondaryVRWrapper != null && SecondaryVRWrapper.IsLeftHand;
		}
	}

	protected bool IsWeaponActionDown {
		get {
			// If the weapon is magnetized, we want to prevent the player from releasing the weapon.
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && Singleton<GlobalGameInfo>.Instance.Map != null) {
				return false;
			}

			return VRWrapper != null && VRWrapper.IsWeaponActionDown() || SecondaryVRWrapper != null && SecondaryVRWrapper.IsWeaponActionDown();
		}
	}

	protected bool JustWeaponActionPressed {
		get {
			// If the weapon is magnetized, we want to stop the player from being able to put down the weapon in favour of auto reloading.
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && Singleton<GlobalGameInfo>.Instance.Map != null) {
				return false;
			}

			return VRWrapper != null && VRWrapper.JustWeaponActionPressed() || SecondaryVRWrapper != null && SecondaryVRWrapper.JustWeaponActionPressed();
		}
	}

	/// <summary>
	/// Ignores the GunMagnet block and the secondary hand, reading only the primary wrapper.
	/// </summary>
	protected bool JustWeaponActionPressedGunMagnetOverride
	{
		get {
			return VRWrapper != null && VRWrapper.JustWeaponActionPressed();
		}
	}


	protected bool JustWeaponActionReleased {
		get {
			// If the weapon is magnetized, we want to prevent the player from releasing the weapon.
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && Singleton<GlobalGameInfo>.Instance.Map != null) {
				return false;
			}

			return VRWrapper != null && VRWrapper.JustWeaponActionReleased() || SecondaryVRWrapper != null && SecondaryVRWrapper.JustWeaponActionReleased();
		}
	}

	protected virtual void SendHapticPulse()
	{
		if (VRWrapper != null) {
			VRWrapper.SendShortHapticPulse();
		}
		if (SecondaryVRWrapper != null) {
			SecondaryVRWrapper.SendShortHapticPulse();
		}
	}

	//==========================================================================

	public virtual int GetCurrentlyLoadedAmmoCount()
	{
		return 0;
	}

	public virtual int GetMagazineCapacity()
	{
		return 1;
	}

	/// <summary>
	/// Without a magazine prefab carrying a Loadable, this falls back to one ammo per load and,
	/// below, to the Charge ammo type.
	/// </summary>
	public virtual int GetAmmoPerLoad()
	{
		if (LoadableInfo == null) return 1;
		return LoadableInfo.AmmoPerLoad;
	}

	public virtual AmmoType GetAmmoType()
	{
		if (LoadableInfo == null) return AmmoType.Charge;
		return LoadableInfo.UsedAmmoType;
	}

	public virtual bool IsEmpty {
		get {
			return false;
		}
	}

	//==========================================================================

	protected virtual void OnEnable()
	{
		// Both this field and LoadableInfo end up holding the same Loadable from the magazine
		// prefab, or null when there is none.
		LoadableClassInstance = MagazinePrefab == null ? null : MagazinePrefab.GetComponent<Loadable>();
		TimeLastEquipped = Time.time;
		LastShotTime = -Mathf.Infinity;
		if(MagazinePrefab != null) LoadableInfo = MagazinePrefab.GetComponent<Loadable>();

		// Without a SwitchSound the method stops here, so the animator lookup, rest pose capture
		// and reload-object mirroring below run only when one is assigned.
		if (SwitchSound == null) {
			Debug.LogError("No switch sound");
			return;
		}

		PlayActionSound(SwitchSound);
		AnimatorComponent = GetComponent<Animator>();
		ASM = GetComponent<AnimationStateManager>();
		if (AnimatorComponent != null) {
			AnimatorComponent.speed = 1f;
		}
		if (ASM != null) {
			ASM.LoadAnimationState();
		}
		// Rest pose is captured after the switch sound, before any recoil offsets it.
		OriginalPosition = transform.localPosition;
		OriginalRotation = transform.localRotation;

		if (ReloadAnimObject != null) {
			// The parent of the reload animation is mirrored on X for left-handed use, and it
			// doubles as the auto-reload spawn point when none is assigned.
			if (IsLeftHandedGun) {
				ReloadAnimObject.transform.parent.localScale = new Vector3(-1, 1, 1);
			} else {
				ReloadAnimObject.transform.parent.localScale = new Vector3(1, 1, 1);
			}
			if (AutoReloadSpawnPos == null) {
				AutoReloadSpawnPos = ReloadAnimObject.transform;
			}
		}
	}

	protected virtual void StartAutoReload()
	{
		// Check for available ammo.
		if (!Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasAmmoForEquippedWeapon(HeldHand)) {
			return;
		}

		SpawnMagOnExtraHand();
		EnableAnimObject();

		AutoreloadTimer = 0.5f;
	}

	protected virtual void SpawnMagOnExtraHand()
	{
		SpawnMagOnExtraHand(AutoReloadSpawnPos);
	}

	//Spawns a magazine on the position of locationTransform. Parenting needs to be handled from the caller!
	protected virtual void SpawnMagOnExtraHand(Transform locationTransform)
	{
		if (MagazinePrefab == null || ReloadAnimObject == null) {
			return;
		}

		Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.TakeAmmoFromInventory(this);
		GameObject newMag = GameObject.Instantiate<GameObject>(MagazinePrefab);
		newMag.transform.parent = locationTransform;
		newMag.transform.localPosition = Vector3.zero;
		newMag.transform.localEulerAngles = Vector3.zero;
		if (IsLeftHandedGun) {
			newMag.transform.localScale = new Vector3(-1, 1, 1);
		} else {
			newMag.transform.localScale = Vector3.one;
		}

		Rigidbody rb = newMag.GetComponent<Rigidbody>();
		// Kinematic with no gravity, so the magazine stays pinned under its parent instead of
		// falling.
		rb.isKinematic = true;
		rb.useGravity = false;
		Loadable loadable = newMag.GetComponent<Loadable>();
		loadable.IsAutoReloadMag = true;
		loadable.enabled = true;

		Grabbable grab = newMag.GetComponent<Grabbable>();
		// DestroyImmediate removes the Grabbable right away rather than at frame end, so the
		// magazine cannot be grabbed even within this frame.
		DestroyImmediate(grab);
	}

	protected virtual void OnDisable()
	{
		if (AnimatorComponent != null) {
			// Speed zero freezes the animator; OnEnable sets it back to one.
			AnimatorComponent.speed = 0f;
		}

		// Runs before DisableAnimObject, because GetComponentsInChildren without includeInactive
		// skips magazines on inactive objects. One ammo is refunded per destroyed magazine.
		int mags = DestroyAutoloadMags();
		for (int i = 0; i < mags; i++) {
			Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.ReturnAmmoToInventory(this);
		}

		DisableAnimObject();
		DisableTutorialAnims();
	}

	protected int DestroyAutoloadMags()
	{
		Loadable[] loadables = GetAutoloadMags();
		return DestroyAutoloadMags(loadables);
	}

	/// <summary>
	/// Returns how many magazines were queued for destruction; Destroy takes effect at frame end.
	/// Null or empty input gives zero.
	/// </summary>
	protected int DestroyAutoloadMags(Loadable[] loadables)
	{
		if (loadables == null || loadables.Length == 0) {
			return 0;
		}

		foreach (Loadable loadable in loadables) {
			GameObject.Destroy(loadable.gameObject);
		}
		return loadables.Length;
	}

	protected Loadable[] GetAutoloadMags()
	{
		if (ReloadAnimObject == null) return null;
		return ReloadAnimObject.GetComponentsInChildren<Loadable>();
	}

	protected void EnableAnimObject()
	{
		if (ReloadAnimObject != null) {
			ReloadAnimObject.SetActive(true);
		}

	}

	protected void DisableAnimObject()
	{
		if (ReloadAnimObject != null) {
			ReloadAnimObject.SetActive(false);
		}
	}

	protected bool IsAnimObjectActive()
	{
		return ReloadAnimObject != null && ReloadAnimObject.activeSelf;
	}


	protected void AnimateTrigger()
	{
		if (!AnimateTriggerManually || AnimatorComponent == null) {
			return;
		}

		if (IsTriggerDown) {
			AnimatorComponent.SetBool("TriggerDown", true);
		} else {
			AnimatorComponent.SetBool("TriggerDown", false);
		}
	}

	protected virtual void UpdateParticleEffects()
	{
		// t grows three times as fast as elapsed time, and Vector3.Lerp clamps t to one. For
		// example, 0.1 s after a shot t is 0.3, so the particles sit 30% of the way from the last
		// shot pose to the muzzle; after a third of a second they follow the muzzle exactly.
		float t = Mathf.Clamp01(Time.time - LastShotTime);
		t *= 3f;

		foreach (ParticleSystem particleEffect in FireParticleEffects) {
			particleEffect.transform.position = Vector3.Lerp(LastShotPosition, BulletSpawnPoint.position, t);
			particleEffect.transform.forward = Vector3.Lerp(LastShotForward, BulletSpawnPoint.forward, t);
		}
	}

	//==========================================================================

	protected virtual void Update()
	{
		// If you aren't pulling the trigger, make sure that the TriggerStillDownFromGrab value is properly reset and allow the gun to be fired by the player again.
		if (!IsTriggerDown) {
			TriggerStillDownFromGrab = false;
			// Clearing NoAmmoClickPlayed on release limits the empty click to once per trigger
			// hold.
			NoAmmoClickPlayed = false;
		}

		// If it's a repeating gun, and the trigger is being held, and the gun has reloaded, fire.
		if (IsRepeating && IsTriggerDown && TimeSinceLastFire >= MinRepeatFireTime && !TriggerStillDownFromGrab) {
			AttemptToFire();
		}

		// If it's a non-repeating gun, and the trigger was just pressed, we should fire
		else if (!IsRepeating && JustTriggerPulled && !TriggerStillDownFromGrab) {
			AttemptToFire();
		}

		TimeSinceLastFire += Time.deltaTime;

		AnimateTrigger();

		UpdateParticleEffects();

		if (ASM != null) {
			// Saved every frame so OnEnable's LoadAnimationState can restore the pose after the
			// gun is switched away and back.
			ASM.SaveAnimationState();
		}

		UpdateTutorialAnims();
	}

	protected void UpdateTutorialAnims()
	{
		bool isLH = VRWrapper != null ? VRWrapper.IsLeftHand : SecondaryVRWrapper.IsLeftHand;
		// The trigger tutorial on the holding hand is cleared first; the reload tutorial then
		// switches the opposite hand's trigger tutorial on or off.
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetTriggerTutorial(isLH, false);
		if (TutorialReloadAnim != null) {
			if (PlayReloadTutorialAnim()) {
				TutorialReloadAnim.SetActive(true);
				Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetTriggerTutorial(!isLH, true);
			} else {
				TutorialReloadAnim.SetActive(false);
				Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetTriggerTutorial(!isLH, false);
			}
		}

		if (PressButtonAnim != null) {
			if (PlayPressButtonAnim()) {
				PressButtonAnim.SetActive(true);
			} else {
				PressButtonAnim.SetActive(false);
			}
		}
	}

	protected void DisableTutorialAnims()
	{
		if (TutorialReloadAnim != null) {
			TutorialReloadAnim.SetActive(false);
		}
		if (PressButtonAnim != null) {
			PressButtonAnim.SetActive(false);
		}
		// Both hands' trigger tutorials are cleared.
		bool isLH = VRWrapper != null ? VRWrapper.IsLeftHand : SecondaryVRWrapper.IsLeftHand;
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetTriggerTutorial(!isLH, false);
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetTriggerTutorial(isLH, false);
	}

	//==========================================================================

	public virtual void Reset()
	{
		foreach (ParticleSystem particleEffect in FireParticleEffects) {
			particleEffect.Stop();
		}
	}

	//==========================================================================

	protected virtual void Fire()
	{
		// GunAudioSource.Play plays the source's assigned clip; FireSilent lets subclasses fire
		// without it.
		FireSilent();
		PlayGunSound();
	}

	protected virtual void ActivateFireEffects()
	{
		foreach (ParticleSystem particleEffect in FireParticleEffects) {
			particleEffect.Play();
		}
	}

	protected virtual void FireSilent()
	{
		TimeSinceLastFire = 0f;

		if (BulletPrefab != null) {
			for (int i = 0; i < ShotsPerPull; i++) {
				GameObject newBullet = GameObject.Instantiate<GameObject>(BulletPrefab);
				newBullet.transform.position = BulletSpawnPoint.position;
				newBullet.transform.rotation = BulletSpawnPoint.rotation;

				Rigidbody rb = newBullet.GetComponent<Rigidbody>();
				// The PeoplePopulator mutator doubles bullet speed.
				float bulletSpeed = Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator ? BulletSpeed * 2 : BulletSpeed;

				newBullet.transform.forward = BulletSpawnPoint.forward;
				// Spread adds a random vector from the cube of side two, scaled by Randomness, to
				// the muzzle forward before normalizing. With Randomness 0 bullets fly straight
				// ahead; with 0.1 each axis shifts by at most 0.1.
				Vector3 dir = (BulletSpawnPoint.forward + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * Randomness).normalized;
				rb.velocity = dir * bulletSpeed;
			}

			// The last-shot pose is recorded only when a bullet prefab exists;
			// UpdateParticleEffects blends from it.
			LastShotPosition = BulletSpawnPoint.position;
			LastShotForward = BulletSpawnPoint.forward;
			LastShotTime = Time.time;
		}

		// A muzzle flash prefab takes precedence over the pooled flash, which is used only when
		// its ID is not Nothing.
		if (MuzzleFlash != null) {
			GameObject newFlash = GameObject.Instantiate<GameObject>(MuzzleFlash);
			newFlash.transform.position = BulletSpawnPoint.position;
			newFlash.transform.forward = BulletSpawnPoint.forward;
		} else if (MuzzleFlashPoolID != ObjectPooler.PooledObjectID.Nothing) {
			GameObject newFlash = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameObjectPooler.GetPooledObject(MuzzleFlashPoolID);
			newFlash.transform.position = BulletSpawnPoint.position;
			newFlash.transform.forward = BulletSpawnPoint.forward;
		}

		ActivateFireEffects();
		SendHapticPulse();
		// Recoil moves the gun back by KnockBack along the muzzle in world space and tips it by
		// RockBack degrees about the muzzle's right axis.
		transform.position -= BulletSpawnPoint.forward * KnockBack;
		transform.Rotate (BulletSpawnPoint.right, -RockBack, Space.World);

		AutoreloadTimer = 0.3f;
	}

	private bool NoAmmoClickPlayed = false;
	protected virtual void PlayEmptySound()
	{
		if (!NoAmmoClickPlayed) {
			PlayActionSound(EmptySound);
			NoAmmoClickPlayed = true;
		}
	}

	/// <summary>
	/// Returns whether a shot happened; a refused shot plays the empty click at most once per
	/// trigger hold.
	/// </summary>
	protected virtual bool AttemptToFire()
	{
		if (!CanFire) {
			PlayEmptySound();
			return false;
		}

		Fire();
		return true;
	}

	//==========================================================================

	public virtual void Load(GameObject loadedAmmo)
	{
		// The magazine is snapped and parented to MagazineSnapLocation so it moves with the gun.
		loadedAmmo.transform.position = MagazineSnapLocation.position;
		loadedAmmo.transform.rotation = MagazineSnapLocation.rotation;
		loadedAmmo.transform.parent = MagazineSnapLocation;
		CurrentMagazine = loadedAmmo;

		Grabbable grabbable = loadedAmmo.GetComponent<Grabbable>();
		if (grabbable != null) {

			// Call the load into the gun event.
			if (grabbable.LoadIntoGun != null) {
				grabbable.LoadIntoGun.Invoke();
			}
			Destroy(grabbable);
		}

		// Kinematic bodies and disabled colliders let the magazine ride inside the gun without
		// physics pushing it; PingOff undoes both.
		Rigidbody[] rbs = loadedAmmo.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs) {
			rb.isKinematic = true;
		}

		Collider[] cs = loadedAmmo.GetComponentsInChildren<Collider>();
		foreach (Collider c in cs) {
			c.enabled = false;
		}

		DisappearWithTime disappear = loadedAmmo.GetComponent<DisappearWithTime>();

		if (disappear != null) {
			// Removing DisappearWithTime keeps a loaded magazine from despawning on a timer.
			Destroy(disappear);
		}

		PlayActionSound(SetAmmoSound);
		// Each load counts toward the reload total that ends the tutorials after six.
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddReload(WeaponID);
	}

	protected virtual void AttemptToUnloadMagazine()
	{
		if (CanReleaseMagazine) {
			UnloadMagazine();
		} else {
			PlayActionSound(CantUnloadSound);
		}
	}

	protected virtual void UnloadMagazine()
	{
		UnloadMagazine(Vector3.zero, Vector3.zero);
	}

	protected virtual void PingOff(GameObject pingOffObject, Vector3 linearPush, Vector3 angularPush, bool worldSpace = false)
	{
		pingOffObject.transform.parent = null;
		Rigidbody[] rbs = pingOffObject.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs) {
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.drag = 0f;
			rb.angularDrag = 0.05f;
			// linearPush is divided by the muzzle's average scale and then passed to
			// TransformVector, which rotates it into muzzle space and scales it back. For a
			// uniform scale of 2, a push of (0,1,0) becomes (0,0.5,0) and then a world push of
			// length 1 along the muzzle's up. Angular push is always applied in world space.
			float averageScale = (BulletSpawnPoint.lossyScale.x + BulletSpawnPoint.lossyScale.y + BulletSpawnPoint.lossyScale.z) / 3;
			if (!worldSpace) {
				rb.velocity += BulletSpawnPoint.TransformVector(linearPush / averageScale);
			} else {
				rb.velocity += linearPush;
			}
			rb.angularVelocity += angularPush;
		}
		Collider[] cs = pingOffObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in cs) {
			c.enabled = true;
		}

		// Ejected objects get a new DisappearWithTime and are removed after 10 s.
		DisappearWithTime disappear = pingOffObject.AddComponent<DisappearWithTime>();
		disappear.TimeUntilDisappear = 10f;
	}

	protected virtual void UnloadMagazine(Vector3 linearPush, Vector3 angularPush)
	{
		// The zero-push overload drops the magazine with only gravity acting on it.
		PingOff(CurrentMagazine, linearPush, angularPush, false);
		CurrentMagazine = null;
		PlayActionSound(UnloadAmmoSound);
	}

	protected void PlayGunSound()
	{
		if (GunAudioSource != null) {
			GunAudioSource.Play();
		}
	}

	protected void PlayGunSound(AudioClip clip)
	{
		if (GunAudioSource != null && clip != null) {
			GunAudioSource.PlayOneShot(clip);
		}
	}

	protected void PlayActionSound(AudioClip clip)
	{
		if (ActionSoundSource != null && clip != null) {
			ActionSoundSource.PlayOneShot(clip);
		}
	}

	//==========================================================================

	protected virtual bool CanReleaseMagazine {
		get {
			return false;
		}
	}

	public virtual bool IsReadyToRecieveAmmo {
		get {
			return false;
		}
	}

	protected virtual bool CanFire {
		get {
			return true;
		}
	}
}
