/*
 * Deactivates its object DeactivationTimerLength seconds after each enable; OnEnable restarts the
 * countdown, so every re-enable gets the full delay.
 */
using UnityEngine;

public class DeactivateSelf : MonoBehaviour
{
	public float DeactivationTimerLength = 3f;

	private float SecondsUntilDeactivation;

	private void OnEnable()
	{
		SecondsUntilDeactivation = DeactivationTimerLength;
	}

	private void Update()
	{
		SecondsUntilDeactivation -= Time.deltaTime;
		if (SecondsUntilDeactivation < 0f)
		{
			base.gameObject.SetActive(false);
		}
	}
}
