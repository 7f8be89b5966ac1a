/*
 * Records the local position, Euler angles and scale at Start, and ResetTransform puts them back;
 * called before Start, it applies zero vectors.
 */
using UnityEngine;

public class TransformResetter : MonoBehaviour
{
	private Vector3 LocalPos;

	private Vector3 LocalEuler;

	private Vector3 LocalScale;

	private void Start()
	{
		LocalPos = base.transform.localPosition;
		LocalEuler = base.transform.localEulerAngles;
		LocalScale = base.transform.localScale;
	}

	public void ResetTransform()
	{
		base.transform.localPosition = LocalPos;
		base.transform.localEulerAngles = LocalEuler;
		base.transform.localScale = LocalScale;
	}
}
