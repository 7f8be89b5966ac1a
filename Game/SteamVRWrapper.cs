/*
 * Wraps SteamVR input actions and skeleton hand posing for the `Hand` this component sits under.
 * `IsHandMissing` looks up that `Hand` on first use, and almost every per-hand query checks it
 * first, then reads the named action for that hand's input source. `Update` drives the pose
 * blending each frame and caches the wrapper on the other hand. The static `*Assigned` properties
 * report whether an action is active at all, independent of which hand asks.
 */
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

public class SteamVRWrapper : MonoBehaviour
{
	/// <summary>
	/// Pose blending runs only while a `Hand` is found, so the blend weights freeze whenever the
	/// hand is missing.
	/// </summary>
	void Update()
	{
		if (!IsHandMissing)
		{
			UpdatePoseValues();
		}

		//Cache the other hand wrapper
		if (OtherHand == null && !IsHandMissing && ParentHand.otherHand != null)
		{
			// `GetComponent` returns null if the other hand has no wrapper, which leaves
			// `OtherHand` null so this lookup runs again next frame.
			OtherHand = ParentHand.otherHand.gameObject.GetComponent<SteamVRWrapper>();
		}
	}

	/// <summary>
	/// Always false, so callers treat the locomotion direction input as unassigned.
	/// </summary>
	public static bool LocomotionDirectionButtonAssigned
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Every `*ButtonString` property in this class returns null, so callers get no label text from
	/// here.
	/// </summary>
	public static string LocomotionDirectionButtonString
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// `active` is read from the action itself with no hand source, so both hands' wrappers give
	/// the same answer.
	/// </summary>
	public static bool TeleportButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_Teleport.active;
		}
	}

	public static string TeleportButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool GrabButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_Grab.active;
		}
	}

	public static string GrabButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool AmmoSpawnButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_SpawnAmmo.active;
		}
	}

	public static string AmmoSpawnButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool WeaponStoreButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_StoreWeapon.active;

		}
	}

	public static string WeaponStoreButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool WeaponDropButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_ReleaseWeapon.active;
		}
	}

	public static string WeaponDropButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool FireButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_Fire.active;
		}
	}

	public static string FireButtonString
	{
		get
		{
			return null;
		}
	}

	public static bool WeaponActionButtonAssigned
	{
		get
		{
			return SteamVR_Actions.default_WeaponAction.active;
		}
	}

	public static string WeaponActionButtonString
	{
		get
		{
			return null;
		}
	}



	//-----------------------------------------

	private Hand ParentHand;
	/// <summary>
	/// Set only by `Update`; stays null until the other hand exists and carries a wrapper.
	/// </summary>
	private SteamVRWrapper OtherHand;

	/// <summary>
	/// Found lazily in `UpdatePoseValues`; `SetForcePoseOverride` dereferences it, so that needs at
	/// least one successful pose update first.
	/// </summary>
	private SteamVR_Behaviour_Skeleton Skeleton;

	private enum Handpose { Relaxed, Fist, Pointing };

	/// <summary>
	/// Target pose; the blend weights move toward it over several frames rather than switching at
	/// once.
	/// </summary>
	private Handpose Pose;
	/// <summary>
	/// Remembered so repeated calls with the same value do not restart a blend.
	/// </summary>
	private bool ForcePoseOverride;

	/// <summary>
	/// Blending behaviours on the skeleton's fallback poser whose `influence` weights
	/// `UpdatePoseValues` drives.
	/// </summary>
	private SteamVR_Skeleton_Poser.PoseBlendingBehaviour FistBehavior;
	private SteamVR_Skeleton_Poser.PoseBlendingBehaviour RelaxedBehavior;
	private SteamVR_Skeleton_Poser.PoseBlendingBehaviour PointingBehavior;

	/// <summary>
	/// Only sets the target; the visible change comes from `UpdatePoseValues` on later frames.
	/// </summary>
	public void SetHandPosePointing()
	{
		Pose = Handpose.Pointing;
	}

	public void SetHandPoseFist()
	{
		Pose = Handpose.Fist;
	}
	
	public void SetHandPoseOpen()
	{
		Pose = Handpose.Relaxed;
	}

	/// <summary>
	/// `true` blends the skeleton onto its fallback poser over 0.15 seconds, which lets the
	/// Fist/Relax/Point weights shape the hand; `false` blends back to the tracked skeleton over
	/// the same time.
	/// </summary>
	public void SetForcePoseOverride(bool poseOverride)
	{
		if (ForcePoseOverride == poseOverride)
		{
			return;
		}
		ForcePoseOverride = poseOverride;
		if (ForcePoseOverride)
		{
			Skeleton.BlendToPoser(Skeleton.fallbackPoser, 0.15f);
		}
		else
		{
			Skeleton.BlendToSkeleton(0.15f);
		}
	}

	/// <summary>
	/// Looks up the skeleton and behaviours lazily, retrying each frame until found, then ramps the
	/// target pose's weight up and the other two down by the same step.
	/// </summary>
	private void UpdatePoseValues()
	{
		if (ParentHand == null)
		{
			return;
		}
		if (Skeleton == null)
		{
			Skeleton = ParentHand.gameObject.GetComponent<SteamVR_Behaviour_Skeleton>();
		}
		if (Skeleton == null)
		{
			return;
		}
		if (!BehaviorsExist())
		{
			GetBehaviors();
			if (!BehaviorsExist())
			{
				return;
			}
		}

		// Rate is 6 per second, for example 0.1 per frame at 60 fps, so a weight goes from 0 to 1
		// in about a sixth of a second.
		float pushVal = 6.0f * Time.deltaTime;

		FistBehavior.influence += Pose == Handpose.Fist ? pushVal : -pushVal;
		PointingBehavior.influence += Pose == Handpose.Pointing ? pushVal : -pushVal;
		RelaxedBehavior.influence += Pose == Handpose.Relaxed ? pushVal : -pushVal;

		// Clamping keeps each weight in 0..1, so a pose held for a long time does not build up a
		// value that would take extra frames to unwind.
		FistBehavior.influence = Mathf.Clamp(FistBehavior.influence, 0.0f, 1.0f);
		PointingBehavior.influence = Mathf.Clamp(PointingBehavior.influence, 0.0f, 1.0f);
		RelaxedBehavior.influence = Mathf.Clamp(RelaxedBehavior.influence, 0.0f, 1.0f);
	}

	/// <summary>
	/// All three behaviours must be present; if any is missing, no weights are changed.
	/// </summary>
	private bool BehaviorsExist()
	{
		if (FistBehavior == null)
		{
			return false;
		}
		if (RelaxedBehavior == null)
		{
			return false;
		}
		if (PointingBehavior == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// These names must match blending behaviours defined on the fallback poser; a missing name
	/// leaves that field null and pose updates are skipped.
	/// </summary>
	private void GetBehaviors()
	{
		FistBehavior = Skeleton.fallbackPoser.GetBlendingBehaviour("Fist");
		RelaxedBehavior = Skeleton.fallbackPoser.GetBlendingBehaviour("Relax");
		PointingBehavior = Skeleton.fallbackPoser.GetBlendingBehaviour("Point");
	}

	//Player Positional Help
	public Vector3 GetLocomotionDirectionRelativeToHead()
	{
		if (IsHandMissing)
			return Vector3.zero;
		return Vector3.zero;
	}

	/// <summary>
	/// In the query methods below, `GetState` is true while the action is held, `GetStateDown` only
	/// on the frame it is pressed, and `GetStateUp` only on the frame it is released, each for this
	/// hand's input source.
	/// </summary>
	public bool IsTeleportDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Teleport.GetState(ParentHand.handType);
	}

	public bool JustTeleportPressed()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Teleport.GetStateDown(ParentHand.handType);
	}

	public bool JustTeleportReleased()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Teleport.GetStateUp(ParentHand.handType);
	}

	/// <summary>
	/// With `SpecialTriggerGrabEnabled`, the `Fire` action also counts as a grab, and the press and
	/// release variants below combine the same way.
	/// </summary>
	public bool IsGrabbing()
	{
		if (IsHandMissing)
			return false;

		if (SpecialTriggerGrabEnabled)
		{
			return SteamVR_Actions.default_Grab.GetState(ParentHand.handType) || IsTriggerDown();
		}
		else
		{
			return SteamVR_Actions.default_Grab.GetState(ParentHand.handType);
		}
	}

	public bool JustGrabbed()
	{
		if (IsHandMissing)
			return false;

		if (SpecialTriggerGrabEnabled)
		{
			return SteamVR_Actions.default_Grab.GetStateDown(ParentHand.handType) || JustTriggerPulled();
		}
		else
		{
			return SteamVR_Actions.default_Grab.GetStateDown(ParentHand.handType);
		}
	}

	public bool JustUngrabbed()
	{
		if (IsHandMissing)
			return false;

		if (SpecialTriggerGrabEnabled)
		{
			return SteamVR_Actions.default_Grab.GetStateUp(ParentHand.handType) || JustTriggerReleased();
		}
		else
		{
			return SteamVR_Actions.default_Grab.GetStateUp(ParentHand.handType);
		}
	}

	public bool IsHoldingSpawnAmmoButton()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_SpawnAmmo.GetState(ParentHand.handType);
	}

	public bool JustPressedSpawnAmmoButton()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_SpawnAmmo.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedSpawnAmmoButton()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_SpawnAmmo.GetStateUp(ParentHand.handType);
	}


	public bool IsHoldingWeaponStoreButtonDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_StoreWeapon.GetState(ParentHand.handType);
	}

	public bool JustPressedWeaponStoreButton()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_StoreWeapon.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedWeaponStoreButton()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_StoreWeapon.GetStateUp(ParentHand.handType);
	}

	public bool IsTriggerDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Fire.GetState(ParentHand.handType);
	}

	public bool JustTriggerPulled()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Fire.GetStateDown(ParentHand.handType);
	}

	public bool JustTriggerReleased()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_Fire.GetStateUp(ParentHand.handType);
	}

	public bool IsWeaponActionDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_WeaponAction.GetState(ParentHand.handType);
	}

	public bool JustWeaponActionPressed()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_WeaponAction.GetStateDown(ParentHand.handType);
	}
	/// <summary>
	/// Returns false whenever the `EnableLocoEmpty` action is active, whether or not it is pressed.
	/// </summary>
	public bool JustWeaponActionPressedNoMoveEnable()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_WeaponAction.GetStateDown(ParentHand.handType)
			&& !IsPressToEnableLocomotionEmptyBound();
	}

	public bool JustWeaponActionReleased()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_WeaponAction.GetStateUp(ParentHand.handType);
	}

	public bool IsPressToEnableLocomotionBound()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocomotion.active;
	}

	public bool IsPressToEnableLocomotionDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocomotion.GetState(ParentHand.handType);
	}

	public bool JustPressedPressToEnableLocomotion()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocomotion.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedPressToEnableLocomotion()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocomotion.GetStateUp(ParentHand.handType);
	}

	/// <summary>
	/// Unlike its neighbours, this does not check for a hand, because it only reads whether the
	/// action is active.
	/// </summary>
	public bool IsPressToEnableLocomotionEmptyBound()
	{
		return SteamVR_Actions.default_EnableLocoEmpty.active;
	}

	public bool IsPressToEnableLocomotionEmptyDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocoEmpty.GetState(ParentHand.handType);
	}

	public bool JustPressedPressToEnableLocomotionEmpty()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocoEmpty.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedPressToEnableLocomotionEmpty()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_EnableLocoEmpty.GetStateUp(ParentHand.handType);
	}

	public bool IsReleaseWeaponBound()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_ReleaseWeapon.active;
	}

	public bool IsReleaseWeaponDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_ReleaseWeapon.GetState(ParentHand.handType);
	}

	public bool JustPressedReleaseWeapon()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_ReleaseWeapon.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedReleaseWeapon()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_ReleaseWeapon.GetStateUp(ParentHand.handType);
	}

	public bool IsTurnLeftBound()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnLeft.active;
	}

	public bool IsTurnLeftDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnLeft.GetState(ParentHand.handType);
	}

	public bool JustPressedTurnLeft()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnLeft.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedTurnLeft()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnLeft.GetStateUp(ParentHand.handType);
	}

	public bool IsTurnRightBound()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnRight.active;
	}

	public bool IsTurnRightDown()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnRight.GetState(ParentHand.handType);
	}

	public bool JustPressedTurnRight()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnRight.GetStateDown(ParentHand.handType);
	}

	public bool JustReleasedTurnRight()
	{
		if (IsHandMissing)
			return false;

		return SteamVR_Actions.default_TurnRight.GetStateUp(ParentHand.handType);
	}

	//General stuff
	public void DetachHand()
	{
		// `IsHandMissing` looks the `Hand` up again on its next use, so this only clears the hand
		// while no `Hand` is found among the parents.
		ParentHand = null;
	}

	/// <summary>
	/// True when the enable-locomotion action is not bound, or when it is held. A missing hand
	/// makes the bound check false, so this then returns true.
	/// </summary>
	public bool IsLocomotionEnabled()
	{
		return (!IsPressToEnableLocomotionBound() || IsPressToEnableLocomotionDown());
	}

	public SteamVRWrapper OtherHandVRWrapper
	{
		get
		{
			return OtherHand;
		}
	}

	/// <summary>
	/// Reads the field directly without triggering the lookup, so it is false until something has
	/// accessed `IsHandMissing`.
	/// </summary>
	public bool IsLeftHand
	{
		get
		{
			return ParentHand != null && ParentHand.handType == SteamVR_Input_Sources.LeftHand;
		}
	}

	public bool IsRightHand
	{
		get
		{
			return ParentHand != null && ParentHand.handType == SteamVR_Input_Sources.RightHand;
		}
	}

	/// <summary>
	/// The pulse starts immediately (0 seconds from now) on this hand. It is skipped entirely when
	/// force feedback is disabled in the game settings.
	/// </summary>
	public void SendHapticPulse(float duration, float frequency = 320f, float amplitude = 1f)
	{
		if (!Singleton<GlobalGameInfo>.Instance.GameSettings.DisableForceFeedback)
		{
			SteamVR_Actions.default_Haptic.Execute(0f, duration, frequency, amplitude, ParentHand.handType);
		}
	}

	public void SendShortHapticPulse()
	{
		// A 0.01-second pulse at the default 320 Hz and full amplitude.
		SendHapticPulse(0.01f);
	}

	/// <summary>
	/// When set, trigger (`Fire`) input doubles as grab input in the grab queries.
	/// </summary>
	public bool SpecialTriggerGrabEnabled = false;

	/// <summary>
	/// The getter has a side effect: it caches the first `Hand` found among the parents, so the
	/// search repeats only while none is found.
	/// </summary>
	private bool IsHandMissing
	{
		get
		{
			if (ParentHand == null)
			{
				ParentHand = GetComponentInParent<Hand>();
			}
			return ParentHand == null;
		}
	}

	public Vector2 GetLocomotionDirectionRaw()
	{
		if (IsHandMissing)
			return Vector2.zero;

		return SteamVR_Actions.default_Locomotion.GetAxis(ParentHand.handType);
	}

	/// <summary>
	/// Applies both dead-zone settings: stick values at or below the minimum read as zero, and
	/// values at the maximum read as full deflection.
	/// </summary>
	public Vector2 GetLocomotionDirectionRawModifiedMinMax()
	{
		float min = Singleton<GlobalGameInfo>.Instance.GameSettings.DeadZoneMin;
		float max = Singleton<GlobalGameInfo>.Instance.GameSettings.DeadZoneMax;

		return GetLocomotionDirectionRawModifiedInternal(min, max);
	}

	/// <summary>
	/// Uses no inner dead zone, only rescaling so that the maximum setting maps to 1; for example,
	/// with max 0.8, an input of 0.4 becomes 0.5 and 0.9 becomes 1.
	/// </summary>
	public Vector2 GetLocomotionDirectionRawModifiedMaxOnly()
	{
		float max = Singleton<GlobalGameInfo>.Instance.GameSettings.DeadZoneMax;

		return GetLocomotionDirectionRawModifiedInternal(0.0f, max);
	}

	/// <summary>
	/// Each axis is handled on its own, which gives a square dead zone, and the result lies in
	/// -1..1. For example, with min 0.2 and max 0.9: x = 0.55 gives 0.35 / 0.7 = 0.5, x = -0.95 is
	/// clamped to -0.9 and gives -1, and |x| ≤ 0.2 gives 0.
	/// </summary>
	private Vector2 GetLocomotionDirectionRawModifiedInternal(float min, float max)
	{
		Vector2 raw = GetLocomotionDirectionRaw();

		// Requires `max` > `min`; equal values would divide by zero.
		float scaleFactor = 1.0f / (max - min);
		if (Mathf.Abs(raw.x) > min)
		{
			if (raw.x > 0.0f)
			{
				raw.x = Mathf.Clamp(raw.x, min, max);
				raw.x -= min;
			}
			else if (raw.x < 0.0f)
			{
				raw.x = Mathf.Clamp(raw.x, -max, -min);
				raw.x += min;
			}

			raw.x *= scaleFactor;
		}
		else
		{
			raw.x = 0.0f;
		}

		if (Mathf.Abs(raw.y) > min)
		{
			if (raw.y > 0.0f)
			{
				raw.y = Mathf.Clamp(raw.y, min, max);
				raw.y -= min;
			}
			else if (raw.y < 0.0f)
			{
				raw.y = Mathf.Clamp(raw.y, -max, -min);
				raw.y += min;
			}

			raw.y *= scaleFactor;
		}
		else
		{
			raw.y = 0.0f;
		}

		return raw;
	}

	private Vector3 GetDirectionalInputInWorldCoords(Vector2 rawInput, Transform steeringTransform)
	{
		// Stick y maps to the transform's forward and x to its right. The result is not
		// normalized, so a full diagonal input has length about 1.41.
		Vector3 direction = steeringTransform.forward * rawInput.y + steeringTransform.right * rawInput.x;
		return direction;
	}
}
