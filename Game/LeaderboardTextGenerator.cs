/*
 * Each frame compares the global difficulty with the last one shown. When they differ, it stores
 * the new one and calls UpdateText, which subclasses override to redraw the ASCIIText found at
 * Start.
 */
using UnityEngine;

public class LeaderboardTextGenerator : MonoBehaviour
{
    protected ASCIIText DisplayText;
    protected GlobalGameInfo.Difficulty currentDisplayDifficulty = (GlobalGameInfo.Difficulty)666;

    protected void Start()
    {
        DisplayText = GetComponent<ASCIIText>();
    }

    void Update()
    {
        GlobalGameInfo.Difficulty diff = GlobalGameInfo.Instance.GetDifficulty();

        if (currentDisplayDifficulty != diff)
        {
            currentDisplayDifficulty = diff;
            UpdateText();
        }
    }

    protected virtual void UpdateText()
    {

    }
 }
