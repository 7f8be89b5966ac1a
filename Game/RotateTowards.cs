/*
 * Turns this object about an axis so that a facing point swings toward a target, limited by a
 * speed and by angle bounds. The axis runs from this transform toward AxisDirection and the facing
 * line toward FacingDirection, and both are recomputed on each call. Start records the resting
 * local rotation. Update (when StabilizeOnUpdate is set) or RotateTowardsTarget resets the object
 * to that pose, and PreviousAngle is then applied as one world-space rotation, so angles never
 * build up across frames. With AutoUpdate, LateUpdate drives the turn, and UpdateChildren passes
 * it down to ChildRotators after this object has turned.
 */
using UnityEngine;

public class RotateTowards : MonoBehaviour {

	public Transform AxisDirection;
	public Transform FacingDirection;
	public bool PolarisedRotation = false;
	public float MaxRotation = float.PositiveInfinity;
	public float MinRotation = float.NegativeInfinity;

	private Vector3 AssignedTarget;
	private Vector3 TargetVector;

	public float RotationSpeed = 0.0f;

	public enum RotatorMode {
		Freeze,
		TargetAssignment,
		RotateTowardsOrignalFacing,
		Relax
	}

	public RotatorMode CurrentRotationMode = RotatorMode.Freeze;

	public bool AutoUpdate = false;
	public bool UpdateChildren = false;

	public RotateTowards[] ChildRotators;

	public bool StabilizeOnUpdate = true;

	// Internal

	private Vector3 AxisVector = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 FacingVector = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 RightVector = new Vector3(0.0f, 0.0f, 0.0f);
	private float PreviousAngle = 0.0f;
	private Vector3 StartLocalRotation = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 StartForwardInLocalSpace;

	/// <summary>
	/// Reports the last angle applied, in degrees from the start pose, signed by which side of the
	/// axis the target lies on.
	/// </summary>
	public float RotationAngle {
		get {
			return PreviousAngle;
		}
	}

	public void AssignTarget(Vector3 target) {
		AssignedTarget = target;
	}

	void Start() {
		StartLocalRotation = this.transform.localEulerAngles;
		// Stored in local space so the original facing point moves with this object's parent;
		// FacingDirection must be assigned by Start.
		StartForwardInLocalSpace = this.transform.InverseTransformPoint(FacingDirection.position);
	}

	void Update () {
		if(StabilizeOnUpdate) {
			//if any angle is negative then it's treated as very large positive angle.
			transform.localEulerAngles = StartLocalRotation;
		}
	}

	/// <summary>
	/// Turns immediately and adds to PreviousAngle; the next reset returns to the start pose, and
	/// Freeze mode then reapplies the accumulated total.
	/// </summary>
	public void RotateBy(float rotationAmount) {
		AxisVector = (AxisDirection.position - transform.position).normalized;
		transform.Rotate(AxisVector, rotationAmount, Space.World);  // Rotate by angle towards X axis around same rotation.

		PreviousAngle += rotationAmount;
	}

	private void RotateTowardsTarget() {
		if(!StabilizeOnUpdate) {
			transform.localEulerAngles = StartLocalRotation;
		}

		if(CurrentRotationMode == RotatorMode.Freeze) {
			AxisVector = (AxisDirection.position - transform.position).normalized;
			transform.Rotate(AxisVector, PreviousAngle, Space.World);  // Rotate by angle towards X axis around same rotation.
			return;
		}

		if(CurrentRotationMode == RotatorMode.Relax) {
			AxisVector = (AxisDirection.position - transform.position).normalized;
			// Clamp01 caps the angle at 1 degree and decays it by 2 degrees per second to 0. For
			// example, 30 becomes 1 on the first frame, then at 0.02 s per frame it goes 0.96,
			// 0.92 and so on; a negative angle becomes 0.
			PreviousAngle = Mathf.Clamp01(PreviousAngle - (Time.deltaTime * 2.0f));
			transform.Rotate(AxisVector, PreviousAngle, Space.World);  // Rotate by angle towards X axis around same rotation.
			return;
		}

		// Freeze and Relax return before this point, so children and OnCompleteRotation run only
		// in the two target modes.
		if(CurrentRotationMode == RotatorMode.TargetAssignment) {
			TargetVector = AssignedTarget;
		} else if (CurrentRotationMode == RotatorMode.RotateTowardsOrignalFacing) {
			TargetVector = transform.TransformPoint(StartForwardInLocalSpace);
		}

		AxisVector = (AxisDirection.position - transform.position).normalized;
		FacingVector = (FacingDirection.position - transform.position).normalized;
		RightVector = Vector3.Cross(AxisVector, FacingVector);

		//Flattened target
		Vector3 NewTargetVector = (TargetVector - transform.position).normalized;
		// Removes the part along the axis, so only the direction around the axis counts.
		NewTargetVector = (NewTargetVector - AxisVector * Vector3.Dot(NewTargetVector, AxisVector)).normalized;  // Normalize it.

		// Extract angle
		float DotProduct = Vector3.Dot(NewTargetVector, FacingVector);

		// Sometimes there are floating point erros and the dot product is outside bounds resulting in NaN errors.  This accounts for that.
		DotProduct = Mathf.Clamp(DotProduct, -1.0f, 1.0f);

		float SideOfAxis = 1.0f;
		// The sign comes from Cross(axis, facing); for example, a dot product of 0.5 on the
		// negative side gives acos(0.5) = 60, which becomes -60 degrees.
		if(Vector3.Dot(RightVector, NewTargetVector) < 0)
			SideOfAxis = -1.0f;
		
		float NewRotationAngle = Mathf.Acos(DotProduct) * SideOfAxis * Mathf.Rad2Deg;

		// Rotate towards direction

		float RotationSpeedThreshold = RotationSpeed * Time.deltaTime;

		float RotationAngle = 0.0f;

		// Steps from the last angle toward the new one by at most RotationSpeed times deltaTime;
		// speed 90 at 0.02 s moves 1.8 degrees, and the default speed of 0 never moves.
		RotationAngle = Mathf.MoveTowardsAngle(PreviousAngle, NewRotationAngle, RotationSpeedThreshold);

		// Polarised mode uses the separate MinRotation and MaxRotation; otherwise the range is
		// plus or minus MaxRotation, and the infinite defaults leave it unbounded.
		if(PolarisedRotation) {
			RotationAngle = Mathf.Clamp(RotationAngle, MinRotation, MaxRotation);
		} else {
			RotationAngle = Mathf.Clamp(RotationAngle, -MaxRotation, MaxRotation);
		}

		transform.Rotate(AxisVector, RotationAngle, Space.World);
		PreviousAngle = RotationAngle;

		// Children run after this transform has turned, so their axis and facing points reflect
		// the new pose.
		if(UpdateChildren && ChildRotators != null) {
			for ( int ChildIndex = 0; ChildIndex < ChildRotators.Length; ChildIndex++ ) {
				ChildRotators[ChildIndex].RotateTowardsTarget();
			}
		}

		if(OnCompleteRotation != null)
			OnCompleteRotation();
	}

	public delegate void RotateEventHandler();
	public RotateEventHandler OnCompleteRotation;

	void LateUpdate () {
		if(AutoUpdate) {
			RotateTowardsTarget();
		}
	}
}
