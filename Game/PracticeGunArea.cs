/*
 * Keeps the practice area's guns and pickups restocked. Start registers every GunController below
 * this object, moves it under the map's DropContainer, records its home pose and hides guns the
 * save file has not unlocked. It also turns each Loadable under AmmoContainer and each Food below
 * this object into an inactive template with a live copy. Each frame, Update eases a gun back home
 * once it has been away from the player for 4.5 s. It destroys any loose copy that has drifted
 * from its template and rebuilds it after 5 s.
 */
using UnityEngine;

public class PracticeGunArea : MonoBehaviour {
	
	/// <summary>
	/// Original is the inactive template, Copy is the live instance or null, TimeGone counts
	/// seconds since Copy became null, and index is this entry's own slot so Respawn can be called
	/// from a foreach.
	/// </summary>
	private class RespawningItem{
		public GameObject Original;
		public GameObject Copy;
		public float TimeGone;
		public int index;
	}

	/// <summary>
	/// TimeSinceRelease of negative infinity means the gun is resting at home; AnimPosition equal
	/// to Vector3.zero means the return animation has not yet captured its starting pose.
	/// </summary>
	private class GunInfo  {
		public GunController Gun;
		public GameObject GunObject;
		public Grabbable GunGrabbable;
		public Vector3 OriginalPosition;
		public Vector3 OriginalRotation;
		public Vector3 AnimPosition;
		public Vector3 AnimRotation;
		public float TimeSinceRelease;
	}

	public Transform AmmoContainer;
	private GunInfo[] Guns;
	private RespawningItem[] RespawningItems;

	// Use this for initialization
	void Start () {
		//get all gun controllers you can find in children of this thing
		GunController[] guns = GetComponentsInChildren<GunController>();
		Guns = new GunInfo[guns.Length];
		for(int i = 0; i < guns.Length; ++i){
			Guns[i] = new GunInfo();
			Guns[i].Gun = guns[i];
			Guns[i].GunObject = guns[i].gameObject;
			Guns[i].GunGrabbable = Guns[i].GunObject.GetComponent<Grabbable>();
			// Setting transform.parent keeps the world position, so the home pose recorded on the
			// next lines is unaffected by the move.
			Guns[i].GunObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
			Guns[i].OriginalPosition = guns[i].gameObject.transform.position;
			Guns[i].OriginalRotation = guns[i].gameObject.transform.eulerAngles;
			// Negative infinity stays negative infinity when Update adds deltaTime, so a resting
			// gun never starts the return timer until it is moved.
			Guns[i].TimeSinceRelease = float.NegativeInfinity;
			// Locked guns are deactivated by substring match on the object name but stay in Guns,
			// so Update still walks them; a name matching several substrings is checked against
			// each flag.
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol) && Guns[i].GunObject.name.Contains("BlastPistol")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.AssaultRifle) && Guns[i].GunObject.name.Contains("AssaultRifle")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.Bouncer) && Guns[i].GunObject.name.Contains("BouncerShotgun")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserRifle) && Guns[i].GunObject.name.Contains("LaserRifle")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.RocketLauncher) && Guns[i].GunObject.name.Contains("RocketLauncher")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol) && Guns[i].GunObject.name.Contains("LaserPistol")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.Revolver) && Guns[i].GunObject.name.Contains("Revolver")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun) && Guns[i].GunObject.name.Contains("DartGun")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.SonicPulseGenerator) && Guns[i].GunObject.name.Contains("SonicPulseGenerator")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.StickyLauncher) && Guns[i].GunObject.name.Contains("StickyLauncher")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
			if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.MutatorUnlockFlags.CompoundBow) && Guns[i].GunObject.name.Contains("CompoundBow")){
				Guns[i].GunObject.gameObject.SetActive(false);
			}
		}

		//get all things that can respawn
		Loadable[] loadables = AmmoContainer.gameObject.GetComponentsInChildren<Loadable>();
		Food[] foods = gameObject.GetComponentsInChildren<Food>();
		// Loadables fill the first slots and foods follow, e.g. 3 loadables and 2 foods give 5
		// slots with the foods at 3 and 4.
		RespawningItems = new RespawningItem[loadables.Length + foods.Length];
		for(int i = 0; i < loadables.Length; ++i){
			CopyObjectInto(loadables[i].gameObject, i);
		}
		for(int i = 0; i < foods.Length; ++i){
			CopyObjectInto(foods[i].gameObject, i + loadables.Length);
		}
	}

	/// <summary>
	/// The source itself becomes the hidden template, so every visible item is a copy that can be
	/// destroyed and re-instantiated from it.
	/// </summary>
	void CopyObjectInto(GameObject source, int respawnIndex){
		RespawningItems[respawnIndex] = new RespawningItem();
		RespawningItems[respawnIndex].index = respawnIndex;
		RespawningItems[respawnIndex].Original = source;
		RespawningItems[respawnIndex].Original.SetActive(false);
		//initial spawn 
		Respawn(respawnIndex);
	}

	void Respawn(int respawnIndex){
		//satchels (well, the loadable parts of them) can't spawn with gun magnet
		if(Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.GunMagnet && RespawningItems[respawnIndex].Original.GetComponent<Loadable>() != null){
			return;

		}
		// The copy inherits the template's inactive state, so it is placed before activation; the
		// parent setter afterwards keeps that world pose.
		RespawningItems[respawnIndex].Copy = GameObject.Instantiate(RespawningItems[respawnIndex].Original);
		RespawningItems[respawnIndex].Copy.transform.position = RespawningItems[respawnIndex].Original.transform.position;
		RespawningItems[respawnIndex].Copy.transform.rotation = RespawningItems[respawnIndex].Original.transform.rotation;
		RespawningItems[respawnIndex].Copy.transform.localScale = RespawningItems[respawnIndex].Original.transform.localScale;
		RespawningItems[respawnIndex].Copy.SetActive(true);
		RespawningItems[respawnIndex].Copy.transform.parent = RespawningItems[respawnIndex].Original.transform.parent;
		RespawningItems[respawnIndex].TimeGone = 0.0f;
	}

	void Update () {
		//update guns - move them back to the thing
		foreach(GunInfo gunInfo in Guns){
			//is held if the player is holding the gun (meaning the specific gun, not any other gun)
			bool IsHeld = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasExactWeapon(gunInfo.GunObject);
			// Holding resets the timer every frame, so the 4.5 s count only begins after the
			// player lets go.
			if(IsHeld){
				gunInfo.TimeSinceRelease = 0.0f;
			}
			//or when initially spawned
			else if(!IsHeld && gunInfo.TimeSinceRelease < 0.0f && Vector3.Distance(gunInfo.OriginalPosition, gunInfo.GunObject.transform.position) > 0.05f){
				gunInfo.TimeSinceRelease = 0.0f;
			}
			else {
				gunInfo.TimeSinceRelease += Time.deltaTime;
				// Past 4.5 s the gun is made ungrabbable and its current pose is snapshotted once
				// as the animation start.
				if(gunInfo.TimeSinceRelease > 4.5f){
					gunInfo.GunGrabbable.enabled = false;
					if(gunInfo.AnimPosition == Vector3.zero){
						gunInfo.AnimPosition = gunInfo.GunObject.transform.position;
						gunInfo.AnimRotation = gunInfo.GunObject.transform.eulerAngles;
						if(gunInfo.GunObject.name.Contains("LaserRifle")){
							//LaserRifle basically desets and loses its serialfield referemces to the laser rifle selector, we want it back however because we WANT THAT FUNCTIONALITY
							gunInfo.GunObject.GetComponent<LaserRifle>().ForceClose();
						}
						//similarly to the loading pads thing, weapon pickups tend to destroy things, so we re-find the component and unparent the parent from this and destroy that
						WeaponPickup pickup = gunInfo.GunObject.GetComponentInParent<WeaponPickup>();
						if(pickup != null){
							// The gun is lifted out of the WeaponPickup first so that destroying
							// the pickup object does not destroy the gun with it.
							gunInfo.GunObject.transform.parent = pickup.transform.parent;
							GameObject.DestroyImmediate(pickup.gameObject);
						}
					}
					// Kinematic so physics does not fight the scripted motion. The factor runs 0
					// to 1 over half a second, e.g. 4.75 s gives 0.5, halfway home.
					gunInfo.GunObject.GetComponent<Rigidbody>().isKinematic = true;
					gunInfo.GunObject.transform.position = CircularInterpolator.EaseInAndOutEuler(gunInfo.AnimPosition, gunInfo.OriginalPosition, (gunInfo.TimeSinceRelease - 4.5f) * 2);
					gunInfo.GunObject.transform.eulerAngles = CircularInterpolator.EaseInAndOutEuler(gunInfo.AnimRotation, gunInfo.OriginalRotation, (gunInfo.TimeSinceRelease - 4.5f) * 2);
				}
				
				// At 5 s the gun snaps exactly home, grabbing is restored, the snapshot sentinel
				// is cleared and velocities are zeroed before physics is re-enabled.
				if(gunInfo.TimeSinceRelease >= 5.0f){
					gunInfo.TimeSinceRelease = float.NegativeInfinity;
					gunInfo.GunObject.transform.position = gunInfo.OriginalPosition;
					gunInfo.GunObject.transform.eulerAngles = gunInfo.OriginalRotation;
					gunInfo.GunGrabbable.enabled = true;
					gunInfo.AnimPosition = gunInfo.AnimRotation = Vector3.zero;
					//make sure to seas other stuff I did last time I did this, like making sure the rigidbody doesnt flip out on being spawned
					Rigidbody rigidbody = gunInfo.GunObject.GetComponent<Rigidbody>();
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
					rigidbody.isKinematic = false;
				}
			}
		}

		//items update
		foreach(RespawningItem item in RespawningItems){
			// Only a copy that is not being grabbed and lies more than 0.5 from its template is
			// removed; a held item never counts as gone.
			Grabbable grabbable = item.Copy != null ? item.Copy.GetComponent<Grabbable>() : null;
			if(grabbable != null && !grabbable.IsGrabbed){
				//check distance (generous enough for rigidbodies)
				if(item.Copy != null && Vector3.Distance(item.Original.transform.position, item.Copy.transform.position) > 0.5f){
					// Destroy is deferred to the end of the frame, so Copy still tests non-null
					// below and TimeGone starts counting on the next frame.
					Destroy(item.Copy);
				}
			}
			if(item.Copy == null){
				item.TimeGone += Time.deltaTime;
			}
			// Respawn resets TimeGone to zero when it actually spawns a copy.
			if(item.TimeGone > 5.0f){
				Respawn(item.index);
			}
		}
	}
}
