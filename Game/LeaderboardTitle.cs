/*
 * Redraws the title captured at Start with the current difficulty in brackets, placed on its own
 * line by the " # " break.
 */
using UnityEngine;

public class LeaderboardTitle : LeaderboardTextGenerator {
	string OriginalTitle;

    protected new void Start() 
    {
        base.Start();
		OriginalTitle = DisplayText.DisplayText;
	}
    
    protected override void UpdateText()
    {
        DisplayText.DisplayText = OriginalTitle + " # ( " + currentDisplayDifficulty.ToString() + " )";
        DisplayText.UpdateDisplay();
    }
}
