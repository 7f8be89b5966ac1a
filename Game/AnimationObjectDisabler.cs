/*
 * Deactivates the GameObject it sits on whenever DisableSelf is invoked.
 */
using UnityEngine;

public class AnimationObjectDisabler : MonoBehaviour
{
	public void DisableSelf() {
		gameObject.SetActive(false);
	}
}
