/*
 * Switches this icon to its second frame and to the unlocked tooltip when the save file has the
 * Sonic Pulse Generator unlocked.
 */
using UnityEngine;

public class SPGUnlockIcon : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.SonicPulseGenerator)) {
			this.gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
			this.gameObject.GetComponent<ToolTipText>().Text = "Sonic Pulse Generator: UNLOCKED";
		}
	}
	

}
