/*
 * Describes an object a VR hand can hold. It offers callback slots for grab, release and trigger
 * events, a snap pose, left-hand mirroring flags, and links to a parent or secondary grip for
 * two-handed holds. When enabled, it wires grab and release to showing and hiding an optional hand
 * model, and binds trigger events to a child TriggerFinger. Start records the local rest position
 * and, when a parent grip is set, a signed offset from this object's forward axis to that grip.
 */
using UnityEngine;

public class Grabbable : MonoBehaviour
{
	public delegate void GrabHandler();
	public GrabHandler OnGrab;
	public GrabHandler OnRelease;
	public GrabHandler OnTriggerDown;
	public GrabHandler OnTriggerUp;

	public GrabHandler Release;
	public GrabHandler LoadIntoGun;

	public Vector3 SnapPosition;
	public Vector3 SnapRotation;

	public bool MakePhysicalAfterGrab;
	public bool Disabled;
	public bool LeftHandReverseX;
	public bool LeftHandReverseY;
	public bool LeftHandReverseZ;
	public bool LeftHandReverseXPos;
	public bool LeftHandReverseYPos;
	public bool LeftHandReverseZPos;
	public bool IsPhysicsBased = true;

	public Grabbable ParentGripLocation;
	public Grabbable SecondaryGripLocation;
	public bool ReverseSecondaryGripDirection;
	/// <summary>
	/// Resolves to the parent grip's object when this is a secondary grip, otherwise to this object
	/// itself.
	/// </summary>
	public GameObject MasterObject
	{
		get
		{
			if (ParentGripLocation != null)
			{
				return ParentGripLocation.gameObject;
			}
			else
			{
				return gameObject;
			}
		}
	}
	public float SecondaryGripLocationTolerance = 0.1f;
	public float SecondaryGripOffset = 0.1f;

	public GameObject GrabHandObject;
	public bool FlipGrabHandWhenLeft = true;

	[HideInInspector]
	public bool IsGrabbed;

	[HideInInspector]
	public Vector3 OriginalLocation;

	public bool AlwaysFullControl;

	public bool Heavy;

	bool IsLeftHand;
	/// <summary>
	/// DisplayGrabHand reads this flag when mirroring, so it has to be set before OnGrab is
	/// invoked.
	/// </summary>
	public void SetLeftHand(bool isLeftHand)
	{
		IsLeftHand = isLeftHand;
	}

	// Are there any grips that are holding this Grabbable (e.g. a second hand gripping a rifle) that are not the one currently interacting with the object?
	public bool IsSecondaryGripGrabbed
	{
		get
		{
			return SecondaryGripLocation != null && SecondaryGripLocation.IsGrabbed;
		}
	}
	public bool IsParentGripGrabbed
	{
		get
		{
			return ParentGripLocation != null && ParentGripLocation.IsGrabbed;
		}
	}

	/// <summary>
	/// True when the linked grip in either direction, parent or secondary, is currently held.
	/// </summary>
	public bool IsOtherGripGrabbed
	{
		get
		{
			return IsSecondaryGripGrabbed || IsParentGripGrabbed;
		}
	}
	public bool HasOtherGrip
	{
		get
		{
			return ParentGripLocation != null || SecondaryGripLocation != null;
		}
	}

	void OnEnable()
	{
		// Grab and release handlers are added to the delegates, whereas the trigger handlers below
		// are assigned outright, replacing whatever was there.
		OnGrab += DisplayGrabHand;
		OnRelease += HideGrabHand;
		// Objects whose name contains "Syringe" keep whatever trigger handlers they already have.
		if (!name.Contains ("Syringe"))
		{
			// Passing true also searches inactive children, so a disabled TriggerFinger is still
			// found.
			TriggerFinger forefinger = gameObject.GetComponentInChildren<TriggerFinger> (true);
			if (forefinger != null)
			{
				OnTriggerUp = forefinger.SetTriggerUp;
				OnTriggerDown = forefinger.SetTriggerDown;
			}
		}
	}

	void Start()
	{
		// Recorded once, in local space, relative to the parent transform at Start.
		OriginalLocation = transform.localPosition;
		if (ParentGripLocation != null)
		{
			Vector3 diff = ParentGripLocation.transform.position - transform.position;
			// Subtracts the component of the vector to the parent grip that lies along this
			// object's forward axis, leaving only the perpendicular part, whose length becomes the
			// offset.
			Vector3 rejectedDiff = diff - Vector3.Dot (diff, transform.forward) * transform.forward;
			Vector3 projectedPoint = transform.position + rejectedDiff;
			SecondaryGripOffset = Vector3.Distance (transform.position, projectedPoint);
			// The sign follows the local up axis: for example, a parent grip 0.3 ahead and 0.05
			// below gives an offset of -0.05.
			if (Vector3.Dot (rejectedDiff, transform.up) < 0)
			{
				SecondaryGripOffset = -SecondaryGripOffset;
			}
		}
	}

	public void DisplayGrabHand()
	{
		if (GrabHandObject != null)
		{
			// The X scale is set explicitly for both hands, so a model mirrored for the left hand
			// returns to normal when grabbed by the right.
			if (FlipGrabHandWhenLeft)
			{
				if (IsLeftHand)
				{
					GrabHandObject.transform.localScale = new Vector3 (-1, 1, 1);
				}
				else
				{
					GrabHandObject.transform.localScale = new Vector3 (1, 1, 1);
				}
			}

			GrabHandObject.SetActive (true);
		}
	}

	/// <summary>
	/// Subscribed to OnRelease in OnEnable; it only deactivates the optional hand model and leaves
	/// its scale as it was.
	/// </summary>
	public void HideGrabHand()
	{
		if (GrabHandObject != null)
		{
			GrabHandObject.SetActive (false);
		}
	}

}
