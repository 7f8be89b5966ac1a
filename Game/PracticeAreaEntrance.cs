/*
 * Keeps the practice-area entrance, removing the stairs floor instead, only while the save records
 * at most one death; after more deaths the entrance itself is destroyed.
 */
using UnityEngine;

public class PracticeAreaEntrance : MonoBehaviour
{
    public GameObject StairsFloor = null;

    // Use this for initialization
    private void Start()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TimesDied() > 1)
        {
            Destroy(this.gameObject);
            return;
        }

        Destroy(this.StairsFloor);
    }
}
