/*
 * On every physics step, zeroes the selected Euler components of this object's rotation and keeps
 * the others as read back from the current rotation. LocalOnly chooses between the local and world
 * rotation.
 */
using UnityEngine;

public class RotationFreeze : MonoBehaviour {
	public bool FreezeX = true;
	public bool FreezeY = true;
	public bool FreezeZ = true;
	public bool LocalOnly = false;

	void FixedUpdate () {
	
		// Local mode leaves the parent's rotation free to tilt the object in world space.
		if(LocalOnly) {
			float RotationX = (FreezeX ? 0.0f : transform.localRotation.eulerAngles.x);
			float RotationY = (FreezeY ? 0.0f : transform.localRotation.eulerAngles.y);
			float RotationZ = (FreezeZ ? 0.0f : transform.localRotation.eulerAngles.z);
			transform.localRotation = Quaternion.Euler(RotationX, RotationY, RotationZ);
		} else {
			float RotationX = (FreezeX ? 0.0f : transform.rotation.eulerAngles.x);
			float RotationY = (FreezeY ? 0.0f : transform.rotation.eulerAngles.y);
			float RotationZ = (FreezeZ ? 0.0f : transform.rotation.eulerAngles.z);
			transform.rotation = Quaternion.Euler(RotationX, RotationY, RotationZ);
		}
	}
}
