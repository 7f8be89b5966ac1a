/*
 * Each LateUpdate sets the rotation to a Bias blend of two transforms' rotations. Each one is
 * shifted by its offset from this object at Start, so at that moment the blend matches the
 * object's own rotation.
 */
using UnityEngine;

public class HalfCopyRotation : MonoBehaviour {

	public Transform TransformOne;
	public Transform TransformTwo;
	public float Bias = 0.5f;

	Vector3 TransformOneOffset;
	Vector3 TransformTwoOffset;
	
	void Start() {
		TransformOneOffset = gameObject.transform.eulerAngles - TransformOne.eulerAngles;
		TransformTwoOffset = gameObject.transform.eulerAngles - TransformTwo.eulerAngles;
	}
	
	void LateUpdate () {
		transform.rotation = Quaternion.Lerp(Quaternion.Euler(TransformOne.eulerAngles + TransformOneOffset), Quaternion.Euler(TransformTwo.eulerAngles + TransformTwoOffset),Bias);
	}
}
