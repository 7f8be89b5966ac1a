/*
 * On start, if the save file has the Sticky Launcher unlocked, switches this icon to frame 1 and
 * sets its tooltip to say so. Otherwise it keeps its scene setup.
 */
using UnityEngine;

public class StickyLauncherUnlockIcon : MonoBehaviour {
    void Start () {
        if (GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.StickyLauncher))
        {
            this.gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
            this.gameObject.GetComponent<ToolTipText>().Text = "Sticky Launcher: UNLOCKED";
        }
	}
}
