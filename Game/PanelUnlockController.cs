/*
 * Once at start, shows the challenge panel and hides the blue gun wall segment if the save file
 * has challenge mode unlocked, and does the reverse otherwise.
 */
using UnityEngine;

public class PanelUnlockController : MonoBehaviour
{
    public GameObject ChallengePanel;
    public GameObject BlueGunWallSegment;

    // Start is called before the first frame update
    void Start()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ChallengeModeUnlocked)
        {
            ChallengePanel.SetActive(true);
            BlueGunWallSegment.SetActive(false);
        }
        else
        {
            ChallengePanel.SetActive(false);
            BlueGunWallSegment.SetActive(true);
        }
    }
}
