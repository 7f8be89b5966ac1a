/*
 * At startup, if the save file marks the laser pistol unlocked, switches this icon to frame 1 and
 * rewrites its tooltip; it is not checked again later.
 */
using UnityEngine;

public class LaserPistolUnlockIcon : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.LaserPistol))
        {
            gameObject.GetComponent<AnimatedTexture>().SetFrame(1);
            gameObject.GetComponent<ToolTipText>().Text = "Laser Pistol: UNLOCKED";
        }
    }
}
