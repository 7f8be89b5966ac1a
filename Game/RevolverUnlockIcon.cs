/*
 * Switches the icon to frame 1 and sets the unlocked tooltip when the save marks the revolver as
 * unlocked; otherwise the object keeps its existing look.
 */
using UnityEngine;

public class RevolverUnlockIcon : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.Revolver))
        {
            this.gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
            this.gameObject.GetComponent<ToolTipText>().Text = "Revolver: UNLOCKED";
        }
    }
}
