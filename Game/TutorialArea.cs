/*
 * Runs a tutorial zone with a paged text panel, an image screen and a rack of display guns. Start
 * collects the GunControllers under the parent, hides guns whose weapon is locked (matched by
 * name), records each gun's home pose and keeps them ungrabbable. Each frame, Update advances
 * per-gun release timers, eases guns that were let go back home, and swaps the panel to the text
 * for the inventory's last equipped weapon when that changes. Entering the trigger enables
 * grabbing, staying tops up ammo, and leaving returns every gun, removes it from the inventory and
 * resets ammo.
 */
using UnityEngine;

public class TutorialArea : MonoBehaviour
{
	public ASCIIText TutorialText;
	public Pressable PrevButton;
	public Pressable NextButton;

	public Renderer ImageScreen;
	public Material[] TutorialImages;
	private Material OriginalMaterial;

	/// <summary>
	/// Parallel arrays: index i refers to the same gun in every per-weapon array, including guns
	/// hidden in Start.
	/// </summary>
	private GunController[] GunControllers;
	private GameObject[] TutorialWeapons;
	private Grabbable[] WeaponGrabbables;
	/// <summary>
	/// Home pose captured once in Start; guns are eased and then snapped back to these values.
	/// </summary>
	private Vector3[] TutorialWeaponPositions;
	private Vector3[] TutorialWeaponEulers;

	/// <summary>
	/// Pose a gun had when its return started; a zero position marks that no return is under way.
	/// </summary>
	private Vector3[] TutorialWeaponAnimPositions;
	private Vector3[] TutorialWeaponAnimEulers;
	/// <summary>
	/// Seconds since each gun was last held or in the inventory. Negative infinity means the gun is
	/// idle at home: adding frame time leaves it unchanged, and it stays below the 4.5 second
	/// threshold.
	/// </summary>
	private float[] TutorialWeaponsTimeReleased;
	private float[] TutorialWeaponsReleasedDistances;

	private int PageIndex;

	/// <summary>
	/// Last seen value of the inventory's LastEquippedWeapon; Update reloads the panel only when
	/// this reference changes.
	/// </summary>
	private GameObject CurrentlyEquippedWeapon;

	private LoadedText BasicTutorialText;
	private LoadedText[] WeaponTexts;

	private LoadedText CurrentLoadedText;

	private bool IsPlayerInSpace;

	void Start()
	{
		//Get weaponry
		GunControllers = transform.parent.gameObject.GetComponentsInChildren<GunController>(true);
		// The arrays are sized before locked guns are hidden, so hidden guns keep their slots.
		TutorialWeapons = new GameObject[GunControllers.Length];
		WeaponGrabbables = new Grabbable[GunControllers.Length];
		for (int i = 0; i < GunControllers.Length; i++) {
			TutorialWeapons[i] = GunControllers[i].gameObject;
			WeaponGrabbables[i] = TutorialWeapons[i].GetComponent<Grabbable>();
			// Each check hides a gun whose GameObject name contains that weapon's name while its
			// unlock flag is unset; guns matching none of the names stay active. The bow is
			// checked against a mutator flag rather than a weapon flag.
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol)
				&& GunControllers[i].name.Contains("BlastPistol")) {
				GunControllers[i].gameObject.SetActive(false);
			}

			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.AssaultRifle)
				&& GunControllers[i].name.Contains("AssaultRifle")) {
				GunControllers[i].gameObject.SetActive(false);
			}

			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.Bouncer)
				&& GunControllers[i].name.Contains("BouncerShotgun")) {
				GunControllers[i].gameObject.SetActive(false);
			}

			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserRifle)
				&& GunControllers[i].name.Contains("LaserRifle")) {
				GunControllers[i].gameObject.SetActive(false);
			}

			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.RocketLauncher)
				&& GunControllers[i].name.Contains("RocketLauncher")) {
				GunControllers[i].gameObject.SetActive(false);
			}

			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol)
				&& GunControllers[i].name.Contains("LaserPistol")) {
				GunControllers[i].gameObject.SetActive(false);
			}
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.Revolver)
				&& GunControllers[i].name.Contains("Revolver")) {
				GunControllers[i].gameObject.SetActive(false);
			}
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun)
				&& GunControllers[i].name.Contains("DartGun")) {
				GunControllers[i].gameObject.SetActive(false);
			}
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.SonicPulseGenerator)
				&& GunControllers[i].name.Contains("SonicPulseGenerator")) {
				GunControllers[i].gameObject.SetActive(false);
			}
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.StickyLauncher)
				&& GunControllers[i].name.Contains("StickyLauncher")) {
				GunControllers[i].gameObject.SetActive(false);
			}
			if (!GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.MutatorUnlockFlags.CompoundBow)
				&& GunControllers[i].name.Contains("CompoundBow")) {
				GunControllers[i].gameObject.SetActive(false);
			}
		}

		//Save weapon positions
		TutorialWeaponPositions = new Vector3[TutorialWeapons.Length];
		TutorialWeaponEulers = new Vector3[TutorialWeapons.Length];
		TutorialWeaponsTimeReleased = new float[TutorialWeapons.Length];
		TutorialWeaponsReleasedDistances = new float[TutorialWeapons.Length];
		TutorialWeaponAnimPositions = new Vector3[TutorialWeapons.Length];
		TutorialWeaponAnimEulers = new Vector3[TutorialWeapons.Length];
		for (int i = 0; i < TutorialWeapons.Length; i++) {
			TutorialWeaponPositions[i] = TutorialWeapons[i].transform.position;
			TutorialWeaponEulers[i] = TutorialWeapons[i].transform.eulerAngles;
			TutorialWeaponsTimeReleased[i] = float.NegativeInfinity;
			// Grabbing stays off until the player enters the trigger.
			WeaponGrabbables[i].Disabled = true;
		}

		//Initialize Buttons
		NextButton.OnPress += NextButtonPress;
		PrevButton.OnPress += PrevButtonPress;

		// PageIndex is still 0 here, so the panel opens on the first page of the getting-started
		// text.
		BasicTutorialText = new LoadedText("GettingStarted.txt");
		CurrentLoadedText = BasicTutorialText;
		OriginalMaterial = ImageScreen.material;

		string trimmedText = GlobalGameInfo.Instance.GameSettings.SwapOutConfigButtonText(CurrentLoadedText.GetPage(PageIndex));
		TutorialText.CreateDisplayText(trimmedText);
		ImageScreen.material = GetTutorialMaterial();

		//Load weapon texts.
		WeaponTexts = new LoadedText[16];
		WeaponTexts[0] = new LoadedText("PlasmaPistol.txt");
		WeaponTexts[1] = new LoadedText("BlastPistol.txt");
		WeaponTexts[2] = new LoadedText("LaserPistol.txt");
		WeaponTexts[3] = new LoadedText("CompoundBow.txt");
		WeaponTexts[4] = new LoadedText("SMG.txt");
		WeaponTexts[5] = new LoadedText("AssaultRifle.txt");
		WeaponTexts[6] = new LoadedText("Revolver.txt");
		WeaponTexts[7] = new LoadedText("DoubleShotgun.txt");
		WeaponTexts[8] = new LoadedText("BouncerShotgun.txt");
		WeaponTexts[9] = new LoadedText("DartGun.txt");
		WeaponTexts[10] = new LoadedText("Grenadelauncher.txt");
		WeaponTexts[11] = new LoadedText("RocketLauncher.txt");
		WeaponTexts[12] = new LoadedText("StickyLauncher.txt");
		WeaponTexts[13] = new LoadedText("Railgun.txt");
		WeaponTexts[14] = new LoadedText("LaserRifle.txt");
		WeaponTexts[15] = new LoadedText("SPG.txt");
	}

	/// <summary>
	/// Searches the materials linearly for one whose name equals the current text's ImageName.
	/// Texts with no matching image fall back to the screen's starting material.
	/// </summary>
	private Material GetTutorialMaterial() {
		foreach (Material material in TutorialImages) {
			if (material.name == CurrentLoadedText.ImageName) {
				return material;
			}
		}
		return OriginalMaterial;
	}

	/// <summary>
	/// Clamps at the last page instead of wrapping: with 3 pages, pressing Next on index 2 keeps it
	/// at 2.
	/// </summary>
	private void NextButtonPress() {
		PageIndex++;
		if (PageIndex >= CurrentLoadedText.NumberOfPages) {
			PageIndex = CurrentLoadedText.NumberOfPages - 1;
		}

		string trimmedText = GlobalGameInfo.Instance.GameSettings.SwapOutConfigButtonText(CurrentLoadedText.GetPage(PageIndex));
		TutorialText.CreateDisplayText(trimmedText);
		ImageScreen.material = GetTutorialMaterial();
	}

	/// <summary>
	/// Clamps at the first page, so pressing Prev on page 0 just redraws page 0.
	/// </summary>
	private void PrevButtonPress() {
		PageIndex--;
		if (PageIndex < 0) {
			PageIndex = 0;
		}

		string trimmedText = GlobalGameInfo.Instance.GameSettings.SwapOutConfigButtonText(CurrentLoadedText.GetPage(PageIndex));
		TutorialText.CreateDisplayText(trimmedText);
		ImageScreen.material = GetTutorialMaterial();
	}

	/// <summary>
	/// Matches exact runtime types, so a subclass of a listed controller gets null and Update falls
	/// back to the basic text.
	/// </summary>
	private LoadedText  GetTutorialTextFor(System.Type weaponType) {
		if (weaponType == typeof(PistolController)) {
			return WeaponTexts[0];
		}
		if (weaponType == typeof(BlastPistol)) {
			return WeaponTexts[1];
		}
		if (weaponType == typeof(LaserPistol)) {
			return WeaponTexts[2];
		}
		if (weaponType == typeof(CompoundBow)) {
			return WeaponTexts[3];
		}
		if (weaponType == typeof(MachinePistol)) {
			return WeaponTexts[4];
		}
		if (weaponType == typeof(AssaultRifleController)) {
			return WeaponTexts[5];
		}
		if(weaponType == typeof(Revolver)) {
			return WeaponTexts[6];
		}
		if(weaponType == typeof(NewDoubleShotgun)) {
			return WeaponTexts[7];
		}
		if(weaponType == typeof(BouncerController)) {
			return WeaponTexts[8];
		}
		if(weaponType == typeof(DartGun)) {
			return WeaponTexts[9];
		}
		if(weaponType == typeof(GrenadeLaucher)) {
			return WeaponTexts[10];
		}
		if(weaponType == typeof(RocketLauncher)) {
			return WeaponTexts[11];
		}
		if(weaponType == typeof(StickyLauncher)) {
			return WeaponTexts[12];
		}
		if(weaponType == typeof(RailgunController)) {
			return WeaponTexts[13];
		}
		if(weaponType == typeof(LaserRifle)) {
			return WeaponTexts[14];
		}
		if(weaponType == typeof(SonicPulseGenerator)) {
			return WeaponTexts[15];
		}
		return null;
	}

    void Update()
	{
		// Timers advance before movement, so the return animation uses this frame's elapsed time.
		UpdateWeaponReleaseTimes();
		MoveWeaponsToOriginalPositions();

		// The panel is left alone unless the equipped weapon reference changed since the last
		// frame.
		if (GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.LastEquippedWeapon == CurrentlyEquippedWeapon) {
			return;
		}

		CurrentlyEquippedWeapon = GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.LastEquippedWeapon;
		if (CurrentlyEquippedWeapon == null) {
			CurrentLoadedText = BasicTutorialText;
		}else {
			CurrentLoadedText = GetTutorialTextFor(CurrentlyEquippedWeapon.GetComponent<GunController>().GetType());
			if (CurrentLoadedText == null) {
				CurrentLoadedText = BasicTutorialText;
			}
		}

		// Reopens the new text at its LastReadPage rather than at page 0.
		PageIndex = CurrentLoadedText.LastReadPage;
		string trimmedText = GlobalGameInfo.Instance.GameSettings.SwapOutConfigButtonText(CurrentLoadedText.GetPage(PageIndex));
		TutorialText.CreateDisplayText(trimmedText);
		ImageScreen.material = GetTutorialMaterial();
	}

	/// <summary>
	/// The player is recognised by the GameObject name PlayerCapsule. While it stays inside, ammo
	/// is topped up on every physics step.
	/// </summary>
	void OnTriggerStay(Collider collider) {
		if (collider.gameObject.name == "PlayerCapsule") {
			//Lets the player use all their weapons
			GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.SetAlmostMaxAmmo();
		}
	}

	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.name == "PlayerCapsule") {
			//Allows the player to grab the weapons
			for (int i = 0; i < TutorialWeapons.Length; i++) {
				WeaponGrabbables[i].Disabled = false;
			}
			IsPlayerInSpace = true;
		}
	}

	void OnTriggerExit(Collider collider) {
		//Reset weapon positions, since the player can pick up the guns and AR ammo during the tutorial.
		if (collider.gameObject.name == "PlayerCapsule") {
			IsPlayerInSpace = false;
			//Release and put back the tutorial weapons
			for (int i = 0; i < TutorialWeapons.Length; i++) {
				// Invokes the secondary grip's release first, then the main release, so both hands
				// let go before the gun is disabled and snapped home.
				Grabbable grabbable = WeaponGrabbables[i];
				if(grabbable.SecondaryGripLocation != null && grabbable.SecondaryGripLocation.Release != null) {
					grabbable.SecondaryGripLocation.Release.Invoke();
				}
				if(grabbable.Release != null) {
					grabbable.Release.Invoke();
				}
				grabbable.Disabled = true;
				ReturnToOriginalPosition(i);
				GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.RemoveWeaponFromInventory(TutorialWeapons[i]);
			}
			//Delete any ammo still in hand
			Grabber leftGrabber = GlobalGameInfo.Instance.LeftController.GetComponentInChildren<Grabber>();
			// Ammo held in either hand goes through LoadIntoGun and is then destroyed, before the
			// inventory ammo is reset below.
			if (leftGrabber.HasAmmoInHand) {
				GameObject ammo = leftGrabber.GrabbedObject;
				ammo.GetComponent<Grabbable>().LoadIntoGun();
				Destroy(ammo);
			}
			Grabber rightGrabber = GlobalGameInfo.Instance.RightController.GetComponentInChildren<Grabber>();
			if (rightGrabber.HasAmmoInHand) {
				GameObject ammo = rightGrabber.GrabbedObject;
				ammo.GetComponent<Grabbable>().LoadIntoGun();
				Destroy(ammo);
			}
			//reset player ammo
			GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.ResetAmmo();
		}
	}

	void MoveWeaponsToOriginalPositions() {
		for (int i = 0; i < TutorialWeapons.Length; i++) {
			MoveWeaponToOriginalPosition(i);
		}
	}

	/// <summary>
	/// Returns a gun in two stages. Nothing happens until it has been released for 4.5 seconds. It
	/// then eases from its captured pose to home over half a second, using t = (time - 4.5) * 2, so
	/// 4.75 s gives t = 0.5. At 5 s it is snapped home and reset.
	/// </summary>
	void MoveWeaponToOriginalPosition(int weaponIndex) {
		//Wait four and a half seconds before moving anything
		if (TutorialWeaponsTimeReleased[weaponIndex] < 4.5f) {
			return;
		}

		GameObject weapon = TutorialWeapons[weaponIndex];
		// Grabbing is switched off while the gun moves; ReturnToOriginalPosition turns it back on
		// only if the player is inside.
		WeaponGrabbables[weaponIndex].enabled = false;

		//On the first frame of the return, store the current positions of the weapons
		if (TutorialWeaponAnimPositions[weaponIndex] == Vector3.zero) {
			TutorialWeaponAnimPositions[weaponIndex] = TutorialWeapons[weaponIndex].transform.position;
			TutorialWeaponAnimEulers[weaponIndex] = TutorialWeapons[weaponIndex].transform.eulerAngles;
			//SpecialCase where it puts the weapon back into the scope.
			if (weapon.name.Contains("LaserRifle")) {
				((LaserRifle)GunControllers[weaponIndex]).ForceClose();
			}
			//Remove holsters of left weapons.
			WeaponPickup weaponPickup = weapon.GetComponentInParent<WeaponPickup>();
			if (weaponPickup != null) {
				// Moving the gun up to the pickup's parent first keeps it from being destroyed
				// along with the pickup object.
				weapon.transform.parent = weaponPickup.transform.parent;
				DestroyImmediate(weaponPickup.gameObject);
			}
		}
		// Kinematic so physics does not fight the scripted movement.
		weapon.GetComponent<Rigidbody>().isKinematic = true;
		weapon.transform.position = CircularInterpolator.EaseInAndOutEuler(TutorialWeaponAnimPositions[weaponIndex],
			TutorialWeaponPositions[weaponIndex],
			(TutorialWeaponsTimeReleased[weaponIndex] - 4.5f) * 2.0f);
		weapon.transform.eulerAngles = CircularInterpolator.EaseInAndOutEuler(TutorialWeaponAnimEulers[weaponIndex],
			TutorialWeaponEulers[weaponIndex],
			(TutorialWeaponsTimeReleased[weaponIndex] - 4.5f) * 2.0f);

		if (TutorialWeaponsTimeReleased[weaponIndex] >= 5.0f) {
			ReturnToOriginalPosition(weaponIndex);
		}
	}

	/// <summary>
	/// Snaps a gun home and makes it idle: it unparents the gun, restores the home pose, sets its
	/// timer to negative infinity, clears velocities before turning physics back on, and re-arms
	/// the return animation.
	/// </summary>
	void ReturnToOriginalPosition(int weaponIndex) {
		GameObject weapon = TutorialWeapons[weaponIndex];
		if (weapon.transform.parent != null) {
			WeaponPickup weaponPickup = weapon.GetComponentInParent<WeaponPickup>();
			if (weaponPickup != null) {
				// Only the WeaponPickup component is removed here, not its GameObject.
				Destroy(weaponPickup);
			}
		}
		weapon.transform.parent = null;
		weapon.transform.position = TutorialWeaponPositions[weaponIndex];
		weapon.transform.eulerAngles = TutorialWeaponEulers[weaponIndex];
		TutorialWeaponsTimeReleased[weaponIndex] = float.NegativeInfinity;

		Rigidbody weaponRigidbody = weapon.GetComponent<Rigidbody>();
		weaponRigidbody.velocity = Vector3.zero;
		weaponRigidbody.angularVelocity = Vector3.zero;
		weaponRigidbody.isKinematic = false;
		if (IsPlayerInSpace) {
			WeaponGrabbables[weaponIndex].enabled = true;
		}
		// Clearing the start position lets the next return capture a fresh starting pose.
		TutorialWeaponAnimPositions[weaponIndex] = 
			TutorialWeaponAnimPositions[weaponIndex] = Vector3.zero;
	}

	void UpdateWeaponReleaseTimes() {
		for (int i = 0; i < TutorialWeapons.Length; i++) {
			UpdateWeaponReleaseTime(i);
		}
	}

	/// <summary>
	/// Holds a gun's timer at 0 while its controller is active and enabled or the gun is in the
	/// inventory, and adds frame time otherwise. The timer therefore counts seconds since the gun
	/// was let go, and an idle gun's negative infinity is unaffected by the addition.
	/// </summary>
	void UpdateWeaponReleaseTime(int weaponIndex) {
		GunController gun = GunControllers[weaponIndex];
		float distance = Vector3.Distance(TutorialWeapons[weaponIndex].transform.position, TutorialWeaponPositions[weaponIndex]);
		if (gun.isActiveAndEnabled || GlobalGameInfo.Instance.PlayerControllerInstance.Inventory.HasExactWeaponInInventory(TutorialWeapons[weaponIndex])) {
			TutorialWeaponsTimeReleased[weaponIndex] = 0f;
			TutorialWeaponsReleasedDistances[weaponIndex] = distance;
		} else {
			TutorialWeaponsTimeReleased[weaponIndex] += Time.deltaTime;
		}
		//This one makes sure that the time is reset when they roll away. It's set up this way due to other weirdness.
		if (TutorialWeaponsTimeReleased[weaponIndex] < 0.0f && !gun.isActiveAndEnabled && distance > 0.05f) {
			TutorialWeaponsTimeReleased[weaponIndex] = 0.0f;
			TutorialWeaponsReleasedDistances[weaponIndex] = distance;
		}
	}
}
