/*
 * Keeps the difficulty signs and foods in place on the selection area. Start applies the preferred
 * difficulty and records each object's starting pose; food is replaced by spawned copies parented
 * here, leaving the originals as templates. Every frame, an object that has been moved, lost or
 * eaten for over three seconds without being held is put back at its pose, and eaten food is
 * respawned. The spicy sign and hot sauce are hidden and never reset until the save file has spicy
 * unlocked.
 */
using System;
using UnityEngine;

public class DifficultySetter : MonoBehaviour
{
	/// <summary>
	/// DuplicateObject is the live instance checked each frame: the original itself for signs, a
	/// spawned copy for food.
	/// </summary>
	private class TrackedObject
	{
		public GameObject OriginalObject;

		public GameObject DuplicateObject;

		public Transform TrackedTransform;

		public Vector3 OriginalPosition;

		public Quaternion OriginalRotation;

		/// <summary>
		/// PositiveInfinity marks a locked spicy entry that never passes the three-second test;
		/// NegativeInfinity lets an entry that starts disturbed be reset on the first frame.
		/// </summary>
		public float TimeAtLastOK;

		public Grabbable GrabbableComponent;

		public Food FoodComponent;

		public bool IsFood;

		public int index;
	}

	public Transform Pivot;

	public GameObject TeleportEffectPrefab;

	public GameObject[] Signs;

	public GameObject[] Food;

	private const float TimeToRelocate = 3f;

	private TrackedObject[] TrackedObjects;

	private void Start()
	{
		if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked)
		{
			Pivot.localEulerAngles = new Vector3(0f, 0f, 7f);
		}
		Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredDifficulty);
		// Signs take the first indices and foods follow at Signs.Length + j; RespawnTrackedObject
		// looks entries up by this index.
		TrackedObjects = new TrackedObject[Signs.Length + Food.Length];
		for (int i = 0; i < Signs.Length; i++)
		{
			AddTrackedObject(Signs[i], i);
		}
		for (int j = 0; j < Food.Length; j++)
		{
			AddTrackedObject(Food[j], Signs.Length + j);
		}
	}

	private void AddTrackedObject(GameObject trackedObject, int index)
	{
		TrackedObjects[index] = new TrackedObject();
		TrackedObjects[index].OriginalObject = trackedObject;
		TrackedObjects[index].OriginalPosition = trackedObject.transform.position;
		TrackedObjects[index].OriginalRotation = trackedObject.transform.rotation;
		// Locked entries keep a null DuplicateObject, so they count as missing, but their infinite
		// TimeAtLastOK makes UpdateTrackedObject return early.
		if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked && (trackedObject.name == "SpicySign" || TrackedObjects[index].OriginalObject.name == "HotSauce"))
		{
			TrackedObjects[index].TimeAtLastOK = float.PositiveInfinity;
			trackedObject.SetActive(value: false);
			return;
		}
		TrackedObjects[index].TimeAtLastOK = float.NegativeInfinity;
		TrackedObjects[index].FoodComponent = trackedObject.GetComponent<Food>();
		if (TrackedObjects[index].FoodComponent != null)
		{
			RespawnTrackedObject(index);
			TrackedObjects[index].IsFood = true;
		}
		else
		{
			TrackedObjects[index].DuplicateObject = TrackedObjects[index].OriginalObject;
			TrackedObjects[index].IsFood = false;
			TrackedObjects[index].TrackedTransform = TrackedObjects[index].OriginalObject.transform;
		}
		TrackedObjects[index].TrackedTransform = TrackedObjects[index].DuplicateObject.transform;
		TrackedObjects[index].GrabbableComponent = TrackedObjects[index].DuplicateObject.GetComponent<Grabbable>();
		TrackedObjects[index].index = index;
	}

	private void RespawnTrackedObject(int index)
	{
		if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked && TrackedObjects[index].OriginalObject.name == "HotSauce")
		{
			return;
		}
		// The copy is activated and placed under this object, and the teleport effect appears at
		// the original's position, which is the pose resets return to.
		TrackedObjects[index].DuplicateObject = UnityEngine.Object.Instantiate(TrackedObjects[index].OriginalObject);
		TrackedObjects[index].DuplicateObject.SetActive(value: true);
		TrackedObjects[index].DuplicateObject.transform.parent = base.transform;
		TrackedObjects[index].FoodComponent = TrackedObjects[index].DuplicateObject.GetComponent<Food>();
		TrackedObjects[index].TrackedTransform = TrackedObjects[index].DuplicateObject.transform;
		TrackedObjects[index].GrabbableComponent = TrackedObjects[index].DuplicateObject.GetComponent<Grabbable>();
		UnityEngine.Object.Instantiate(TeleportEffectPrefab).transform.position = TrackedObjects[index].OriginalObject.transform.position;
	}

	private void UpdateTrackedObjects()
	{
		TrackedObject[] trackedObjects = TrackedObjects;
		foreach (TrackedObject trackedObject in trackedObjects)
		{
			UpdateTrackedObject(trackedObject);
		}
	}

	private bool TrackedObjectIsDisturbed(TrackedObject trackedObject)
	{
		Vector3 offset = trackedObject.OriginalPosition - trackedObject.TrackedTransform.position;
		// Vertical offset counts at 30%, e.g. food dropped 0.5 straight down measures 0.15 and
		// stays under the 0.3 limit; signs also count as disturbed past 10 degrees of rotation.
		offset.y *= 0.3f;
		float magnitude = offset.magnitude;
		float angle = Quaternion.Angle(trackedObject.OriginalRotation, trackedObject.TrackedTransform.rotation);
		if (trackedObject.IsFood)
		{
			return magnitude > 0.3f;
		}
		return magnitude > 0.05f || angle > 10f;
	}

	private void UpdateTrackedObject(TrackedObject trackedObject)
	{
		bool isMissing = trackedObject.DuplicateObject == null;
		bool isDisturbed = isMissing || TrackedObjectIsDisturbed(trackedObject);
		// Eating is detected by the Food component reference comparing null, as a destroyed
		// component does.
		bool foodEaten = trackedObject.IsFood && trackedObject.FoodComponent == null;
		if (!foodEaten && !isMissing)
		{
			if (!isDisturbed)
			{
				trackedObject.TimeAtLastOK = Time.time;
			}
			// Holding an object keeps refreshing its timer, so it is never snapped back while
			// grabbed.
			if (trackedObject.GrabbableComponent.IsGrabbed)
			{
				trackedObject.TimeAtLastOK = Time.time;
			}
		}
		// E.g. knocked over at t=10, the object is reset on the first frame after t=13 unless it
		// was held or put back meanwhile.
		if (!(trackedObject.TimeAtLastOK < Time.time - 3f) || !(isDisturbed || foodEaten))
		{
			return;
		}
		if (foodEaten)
		{
			RespawnTrackedObject(trackedObject.index);
		}
		// After a respawn TrackedTransform points at the new copy, so the fresh food is placed at
		// the pose.
		trackedObject.TrackedTransform.position = trackedObject.OriginalPosition;
		trackedObject.TrackedTransform.rotation = trackedObject.OriginalRotation;
		// Zeroing both velocities stops the object drifting or spinning away from the restored
		// pose.
		Rigidbody rigidbody = trackedObject.DuplicateObject.GetComponent<Rigidbody>();
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		trackedObject.TimeAtLastOK = Time.time;
	}

	private void Update()
	{
		UpdateTrackedObjects();
	}
}
