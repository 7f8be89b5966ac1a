/*
 * Once game settings exist, keeps the object only if debug mode is on and RemoveOnDebugMode is
 * off, or the reverse.
 */
using UnityEngine;

public class DebugModeItem : MonoBehaviour
{
	public bool RemoveOnDebugMode;

	private void Update()
	{
		if (!(Singleton<GlobalGameInfo>.Instance.GameSettings == null))
		{
			if (!Singleton<GlobalGameInfo>.Instance.GameSettings.DebugMode && !RemoveOnDebugMode)
			{
				Object.Destroy(base.gameObject);
			}
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.DebugMode && RemoveOnDebugMode)
			{
				Object.Destroy(base.gameObject);
			}
			// Removing this component makes the check run a single time once settings are
			// available.
			Object.Destroy(this);
		}
	}
}
