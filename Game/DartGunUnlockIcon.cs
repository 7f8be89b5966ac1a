/*
 * When the save file has the dart gun unlocked, switches the icon to frame 1 and sets its tooltip
 * text, once at Start.
 */
using UnityEngine;

public class DartGunUnlockIcon : MonoBehaviour
{
	private void Start()
	{
		if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun))
		{
			base.gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
			base.gameObject.GetComponent<ToolTipText>().Text = "Dart Gun: UNLOCKED";
		}
	}
}
