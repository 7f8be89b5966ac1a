/*
 * Destroys the capsule once exactly one child remains under it, checked each physics step.
 */
using UnityEngine;

public class DropCapsule : MonoBehaviour
{
	private void FixedUpdate()
	{
		if (base.transform.childCount == 1)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
