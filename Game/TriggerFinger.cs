/*
 * Animates a three-bone finger, and optionally a trigger part, between a saved relaxed pose and a
 * saved pulled pose. SaveRelaxedState and SavePulledState capture the current local transforms.
 * SetTriggerDown and SetTriggerUp snapshot the live pose as the blend start, reset the timer and
 * choose the target, and Update blends from that snapshot toward the target each frame. Because
 * the snapshot is the live pose, reversing mid-blend continues from wherever the finger is.
 */
using UnityEngine;

public class TriggerFinger : MonoBehaviour
{
	/// <summary>
	/// Seconds a blend takes to reach its target.
	/// </summary>
	public float TransitionTime = 0.06f;

	public Quaternion Index0RotationRelaxed;

	public Quaternion Index1RotationRelaxed;

	public Quaternion Index2RotationRelaxed;

	public Quaternion Index0RotationPulled;

	public Quaternion Index1RotationPulled;

	public Quaternion Index2RotationPulled;

	/// <summary>
	/// The transition fields hold the pose captured at the last snapshot, which is where the
	/// current blend starts.
	/// </summary>
	public Quaternion Index0RotationTransition;

	public Quaternion Index1RotationTransition;

	public Quaternion Index2RotationTransition;

	public Transform Index0Transform;

	public Transform Index1Transform;

	public Transform Index2Transform;

	public Transform TriggerTransform;

	public Quaternion TriggerRotationRelaxed;

	public Vector3 TriggerPositionRelaxed;

	public Quaternion TriggerRotationPulled;

	public Vector3 TriggerPositionPulled;

	public Quaternion TriggerRotationTransition;

	public Vector3 TriggerPositionTransition;

	/// <summary>
	/// The Load methods do nothing until the matching pose has been saved.
	/// </summary>
	public bool RelaxedPoseSaved;

	public bool PulledPoseSaved;

	public bool Initiated;

	private bool IsTriggerDown;

	/// <summary>
	/// Normalised blend progress: 0 at the snapshot and 1 once TransitionTime has passed.
	/// </summary>
	private float TimeSinceStartOfTransition;

	public void SetTriggerDown()
	{
		SaveTransitionState();
		IsTriggerDown = true;
	}

	public void SetTriggerUp()
	{
		SaveTransitionState();
		IsTriggerDown = false;
	}

	private void Start()
	{
		// Start snapshots the current pose and then snaps to the relaxed one. With the trigger up,
		// Update still blends from that snapshot to relaxed over TransitionTime.
		Initiate();
		SaveTransitionState();
		LoadRelaxedState();
	}

	private void Initiate()
	{
		// Runs once. The bone chain is this transform, its first child and that child's first
		// child, so each of the first two must have a child. The Save and Load methods call it
		// too, so they work before Start.
		if (!Initiated)
		{
			Index0Transform = base.transform;
			Index1Transform = Index0Transform.GetChild(0);
			Index2Transform = Index1Transform.GetChild(0);
			Initiated = true;
		}
	}

	private void SaveTransitionState()
	{
		Index0RotationTransition = Index0Transform.localRotation;
		Index1RotationTransition = Index1Transform.localRotation;
		Index2RotationTransition = Index2Transform.localRotation;
		TimeSinceStartOfTransition = 0f;
		// TriggerTransform is optional; without it only the finger bones move.
		if (TriggerTransform != null)
		{
			TriggerRotationTransition = TriggerTransform.localRotation;
			TriggerPositionTransition = TriggerTransform.localPosition;
		}
	}

	public void SaveRelaxedState()
	{
		Initiate();
		Index0RotationRelaxed = Index0Transform.localRotation;
		Index1RotationRelaxed = Index1Transform.localRotation;
		Index2RotationRelaxed = Index2Transform.localRotation;
		if (TriggerTransform != null)
		{
			TriggerRotationRelaxed = TriggerTransform.localRotation;
			TriggerPositionRelaxed = TriggerTransform.localPosition;
		}
		RelaxedPoseSaved = true;
	}

	public void SavePulledState()
	{
		Initiate();
		Index0RotationPulled = Index0Transform.localRotation;
		Index1RotationPulled = Index1Transform.localRotation;
		Index2RotationPulled = Index2Transform.localRotation;
		if (TriggerTransform != null)
		{
			TriggerRotationPulled = TriggerTransform.localRotation;
			TriggerPositionPulled = TriggerTransform.localPosition;
		}
		PulledPoseSaved = true;
	}

	public void LoadRelaxedState()
	{
		if (RelaxedPoseSaved)
		{
			Initiate();
			Index0Transform.localRotation = Index0RotationRelaxed;
			Index1Transform.localRotation = Index1RotationRelaxed;
			Index2Transform.localRotation = Index2RotationRelaxed;
			if (TriggerTransform != null)
			{
				TriggerTransform.localRotation = TriggerRotationRelaxed;
				TriggerTransform.localPosition = TriggerPositionRelaxed;
			}
		}
	}

	public void LoadPulledState()
	{
		if (PulledPoseSaved)
		{
			Initiate();
			Index0Transform.localRotation = Index0RotationPulled;
			Index1Transform.localRotation = Index1RotationPulled;
			Index2Transform.localRotation = Index2RotationPulled;
			if (TriggerTransform != null)
			{
				TriggerTransform.localRotation = TriggerRotationPulled;
				TriggerTransform.localPosition = TriggerPositionPulled;
			}
		}
	}

	private void Update()
	{
		// Dividing by TransitionTime normalises progress: with Δt of 0.02 and 0.06 seconds, each
		// frame adds a third, so the blend ends in three frames. Lerp clamps values above 1, so
		// afterward the pose holds at the target.
		TimeSinceStartOfTransition += Time.deltaTime / TransitionTime;
		if (IsTriggerDown)
		{
			Index0Transform.localRotation = Quaternion.Lerp(Index0RotationTransition, Index0RotationPulled, TimeSinceStartOfTransition);
			Index1Transform.localRotation = Quaternion.Lerp(Index1RotationTransition, Index1RotationPulled, TimeSinceStartOfTransition);
			Index2Transform.localRotation = Quaternion.Lerp(Index2RotationTransition, Index2RotationPulled, TimeSinceStartOfTransition);
			if (TriggerTransform != null)
			{
				TriggerTransform.localRotation = Quaternion.Lerp(TriggerRotationTransition, TriggerRotationPulled, TimeSinceStartOfTransition);
				TriggerTransform.localPosition = Vector3.Lerp(TriggerPositionTransition, TriggerPositionPulled, TimeSinceStartOfTransition);
			}
		}
		else
		{
			Index0Transform.localRotation = Quaternion.Lerp(Index0RotationTransition, Index0RotationRelaxed, TimeSinceStartOfTransition);
			Index1Transform.localRotation = Quaternion.Lerp(Index1RotationTransition, Index1RotationRelaxed, TimeSinceStartOfTransition);
			Index2Transform.localRotation = Quaternion.Lerp(Index2RotationTransition, Index2RotationRelaxed, TimeSinceStartOfTransition);
			if (TriggerTransform != null)
			{
				TriggerTransform.localRotation = Quaternion.Lerp(TriggerRotationTransition, TriggerRotationRelaxed, TimeSinceStartOfTransition);
				TriggerTransform.localPosition = Vector3.Lerp(TriggerPositionTransition, TriggerPositionRelaxed, TimeSinceStartOfTransition);
			}
		}
	}
}
