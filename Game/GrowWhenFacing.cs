/*
 * Grows the object toward its starting scale while WhatToLookAt lies within a cone around its up
 * axis, or while OverrideBig is set, and shrinks it toward zero otherwise. In the map named
 * StartArea it only shrinks. IsFullSize reports whether the last Update clamped it at the starting
 * scale.
 */
using UnityEngine;

public class GrowWhenFacing : MonoBehaviour {

	public Transform WhatToLookAt;
	public float GrowRate = 1.0f;
	public float LookAtFactor = 0.5f;

	float StartScaleX;
	float StartScaleY;
	float StartScaleZ;
	bool IsMaxSize;

	bool OverrideBig;

	public void SetOverrideBig(bool overrideBig)
	{
		OverrideBig = overrideBig;
	}

	void Start() {
		StartScaleX = transform.localScale.x;
		StartScaleY = transform.localScale.y;
		StartScaleZ = transform.localScale.z;

		IsMaxSize = false;
	}

	public bool IsFullSize()
	{
		return IsMaxSize;
	}

	void Update () {
		if (WhatToLookAt == null && !OverrideBig) {
			return;
		}

		// The dot product of this unit direction with up must exceed LookAtFactor; a factor of 0.5
		// means within 60 degrees.
		Vector3 DirectionToThing = OverrideBig ? Vector3.zero : (WhatToLookAt.position - transform.position).normalized;

		if ((GlobalGameInfo.Instance.CurrentMapName != "StartArea") && (OverrideBig || Vector3.Dot(DirectionToThing, transform.up) > LookAtFactor)) {
			// Each axis changes by StartScale × LookAtFactor × GrowRate per second: a start scale
			// of 2, a factor of 0.5 and a rate of 1 grow 1 unit per second.
			transform.localScale = new Vector3(transform.localScale.x + StartScaleX * LookAtFactor * GrowRate * Time.deltaTime, transform.localScale.y + StartScaleY * LookAtFactor * GrowRate * Time.deltaTime, transform.localScale.z + StartScaleZ * LookAtFactor * GrowRate * Time.deltaTime);
		} else {
			transform.localScale = new Vector3(transform.localScale.x - StartScaleX * LookAtFactor * GrowRate * Time.deltaTime, transform.localScale.y - StartScaleY * LookAtFactor * GrowRate * Time.deltaTime, transform.localScale.z - StartScaleZ * LookAtFactor * GrowRate * Time.deltaTime);
		}

		IsMaxSize = false;

		// The signs allow negative starting scales. Only x is checked, and IsMaxSize is true only
		// on frames clamped at full size.
		if (transform.localScale.x * Mathf.Sign(StartScaleX) < 0) {
			transform.localScale = Vector3.zero;
		} else if (transform.localScale.x * Mathf.Sign(StartScaleX) > StartScaleX * Mathf.Sign(StartScaleX)) {
			transform.localScale = new Vector3(StartScaleX, StartScaleY, StartScaleZ);
			IsMaxSize = true;
		}
	}
}
