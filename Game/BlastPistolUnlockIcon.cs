using UnityEngine;

public class BlastPistolUnlockIcon : MonoBehaviour {

  // Start is called before the first frame update
  void Start() {
    // Frame 1 of the icon texture is the unlocked look.
    if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.BlastPistol)) {
      gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
      gameObject.GetComponent<ToolTipText>().Text = "Blast Pistol: UNLOCKED";
    }
  }
}
