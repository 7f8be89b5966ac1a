/*
 * Runs a breakable display case that holds a sidearm. Start chooses the gun: the pre-placed child
 * when TimeToRespawn is negative, otherwise a random pick among the unlocked prefabs. It then
 * records the gun's spawn pose. FixedUpdate breaks the glass when a hand near it moves fast
 * enough, starts the Breakable the first time the gun is displaced, and, when respawning is
 * enabled, spawns a fresh kinematic copy once the gun has stayed away long enough. Firearm is
 * replaced by each new copy, so later distance checks track the newest gun.
 */
using UnityEngine;

public class EmergencyFirearm : MonoBehaviour
{
	public GameObject FirearmPrefab;

	public GameObject BlastPistolPrefab;

	public GameObject LaserPistolPrefab;

	public Transform CaseTransform;

	public GameObject CaseInsides1;

	public GameObject CaseInsides2;

	public float TimeToRespawn = 15f;

	private GameObject Firearm;

	private Vector3 SpawnPosition;

	private Quaternion SpawnRotation;

	private float CountdownTime;

	private bool Moved;

	private Damageable CaseGlass;

	private TrackedObjectPhysicsCalculator LeftHand;

	private TrackedObjectPhysicsCalculator RightHand;

	private void Start()
	{
		// Under the CompoundBow mutator the whole case is removed on every map except the named
		// headquarters map, and the early return keeps the rest of Start from running.
		if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map00_headquaters")
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		this.CaseGlass = base.GetComponentInChildren<Damageable>();
		// A negative TimeToRespawn means the gun is already a child of the case and is never
		// respawned, because FixedUpdate returns before the countdown.
		if (this.TimeToRespawn < 0f)
		{
			this.Firearm = base.GetComponentInChildren<GunController>().gameObject;
			GameObject caseInsides = UnityEngine.Object.Instantiate<GameObject>(this.CaseInsides1);
			caseInsides.transform.parent = this.CaseTransform;
			caseInsides.transform.localPosition = Vector3.zero;
			caseInsides.transform.localScale = Vector3.one;
			caseInsides.transform.localEulerAngles = Vector3.zero;
		}
		else
		{
			// These conditions must match the ones below exactly, so that every slot of the array
			// gets filled. For example, on the boss map with both pistols unlocked, the blast
			// pistol is excluded and the array holds 2 entries.
			int weaponCount = 1;
			if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol) && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map08_bossbattle")
			{
				weaponCount++;
			}
			if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol))
			{
				weaponCount++;
			}
			int index = 0;
			GameObject[] choices = new GameObject[weaponCount];
			choices[index] = this.FirearmPrefab;
			index++;
			if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol) && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map08_bossbattle")
			{
				choices[index] = this.BlastPistolPrefab;
				index++;
			}
			if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol))
			{
				choices[index] = this.LaserPistolPrefab;
			}
			GameObject randomElement = ArraySelector.GetRandomElement<GameObject>(choices);
			if (randomElement == this.FirearmPrefab)
			{
				this.Firearm = UnityEngine.Object.Instantiate<GameObject>(this.FirearmPrefab);
				this.Firearm.transform.parent = base.transform;
				this.Firearm.transform.localPosition = new Vector3(0.083f, 0.01f, -0.037f);
				this.Firearm.transform.localEulerAngles = new Vector3(-90f, 0f, -90f);
				GameObject caseInsides = UnityEngine.Object.Instantiate<GameObject>(this.CaseInsides1);
				caseInsides.transform.parent = this.CaseTransform;
				caseInsides.transform.localPosition = Vector3.zero;
				caseInsides.transform.localScale = Vector3.one;
				caseInsides.transform.localEulerAngles = Vector3.zero;
			}
			else if (this.BlastPistolPrefab != null && randomElement == this.BlastPistolPrefab)
			{
				this.Firearm = UnityEngine.Object.Instantiate<GameObject>(this.BlastPistolPrefab);
				this.Firearm.transform.parent = base.transform;
				this.Firearm.transform.localPosition = new Vector3(0.042f, 0.0173f, -0.04262829f);
				this.Firearm.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
				// FirearmPrefab is overwritten so that respawns create the chosen pistol rather
				// than the default firearm.
				this.FirearmPrefab = this.BlastPistolPrefab;
				GameObject caseInsides = UnityEngine.Object.Instantiate<GameObject>(this.CaseInsides1);
				caseInsides.transform.parent = this.CaseTransform;
				caseInsides.transform.localPosition = Vector3.zero;
				caseInsides.transform.localScale = Vector3.one;
				caseInsides.transform.localEulerAngles = Vector3.zero;
			}
			else if (this.LaserPistolPrefab != null && randomElement == this.LaserPistolPrefab)
			{
				this.Firearm = UnityEngine.Object.Instantiate<GameObject>(this.LaserPistolPrefab);
				this.Firearm.transform.parent = base.transform;
				this.Firearm.transform.localPosition = new Vector3(0.058f, 0.0013f, -0.04262829f);
				this.Firearm.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
				this.FirearmPrefab = this.LaserPistolPrefab;
				// The laser pistol uses the second case interior, while the other two guns use the
				// first.
				GameObject caseInsides = UnityEngine.Object.Instantiate<GameObject>(this.CaseInsides2);
				caseInsides.transform.parent = this.CaseTransform;
				caseInsides.transform.localPosition = Vector3.zero;
				caseInsides.transform.localScale = Vector3.one;
				caseInsides.transform.localEulerAngles = Vector3.zero;
			}
		}
		// If no branch matched, for example because the chosen prefab was null, Firearm stays null
		// and FixedUpdate does nothing from then on.
		if (this.Firearm == null)
		{
			return;
		}
		this.SpawnPosition = this.Firearm.transform.position;
		this.SpawnRotation = this.Firearm.transform.rotation;
	}

	private void FixedUpdate()
	{
		if (this.Firearm == null || this.FirearmPrefab == null)
		{
			return;
		}
		// The hands are looked up again on every tick until they are found.
		if (this.LeftHand == null)
		{
			this.LeftHand = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LeftController.GetComponentInChildren<TrackedObjectPhysicsCalculator>();
		}
		if (this.RightHand == null)
		{
			this.RightHand = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RightController.GetComponentInChildren<TrackedObjectPhysicsCalculator>();
		}
		if (this.CaseGlass != null && this.LeftHand != null)
		{
			// A hit counts when the hand is within 0.15 m (0.0225 is 0.15 squared) and its
			// velocity along the glass's forward axis exceeds 1 in either direction. Setting
			// CaseGlass to null afterwards makes the break happen once.
			if ((this.CaseGlass.transform.position - this.LeftHand.transform.position).sqrMagnitude < 0.0225f && (this.CaseGlass.transform.forward * Vector3.Dot(this.LeftHand.GetSmoothedLinearVelocity(), this.CaseGlass.transform.forward)).sqrMagnitude > 1f)
			{
				this.CaseGlass.TakeDamage(100, null, null, false);
				this.CaseGlass = null;
			}
		}
		if (this.CaseGlass != null && this.RightHand != null)
		{
			if ((this.CaseGlass.transform.position - this.RightHand.transform.position).sqrMagnitude < 0.0225f && (this.CaseGlass.transform.forward * Vector3.Dot(this.RightHand.GetSmoothedLinearVelocity(), this.CaseGlass.transform.forward)).sqrMagnitude > 1f)
			{
				this.CaseGlass.TakeDamage(100, null, null, false);
				this.CaseGlass = null;
			}
		}
		// A squared threshold of 0.001 corresponds to roughly 3 cm of movement.
		float sqrMagnitude = (this.Firearm.transform.position - this.SpawnPosition).sqrMagnitude;
		// The Moved latch means StartBreak is called only on the first displacement.
		if (sqrMagnitude > 0.001f && !this.Moved)
		{
			this.Moved = true;
			Breakable breakable = base.GetComponentInChildren<Breakable>();
			if (breakable != null)
			{
				breakable.StartBreak();
			}
		}
		if (this.TimeToRespawn < 0f)
		{
			return;
		}
		// While the gun is within about 0.71 m of its spawn point (the square root of 0.5), the
		// countdown is reset. This means the gun must stay away without interruption for the full
		// TimeToRespawn.
		if (sqrMagnitude < 0.5f)
		{
			this.CountdownTime = this.TimeToRespawn;
			return;
		}
		this.CountdownTime -= Time.fixedDeltaTime;
		if (this.CountdownTime > 0f)
		{
			return;
		}
		// The copy is parented to the case's parent rather than the case itself and becomes the
		// tracked Firearm. Its distance is then near zero, so the countdown resets on the next
		// tick. The previous gun is left where it is.
		GameObject newFirearm = UnityEngine.Object.Instantiate<GameObject>(this.FirearmPrefab);
		newFirearm.transform.position = this.SpawnPosition;
		newFirearm.transform.rotation = this.SpawnRotation;
		newFirearm.transform.parent = base.transform.parent;
		newFirearm.GetComponent<Rigidbody>().isKinematic = true;
		this.Firearm = newFirearm;
	}
}
