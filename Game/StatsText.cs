/*
 * Keeps the inspector text as a template and, on enable or any CreateDisplayText call, fills its
 * tokens with run statistics before drawing it; the text passed in is ignored. The tokens are
 * #Difficulty, #Seed, #Map, #Time, #Loop, #Score, #Kills and #HitsTaken, each replaced wherever it
 * appears. Nothing is drawn until the game info, its controller and the template exist.
 */
using UnityEngine;

public class StatsText : ASCIIText {
    string OriginalDisplayText;

	protected override void Start() {
        // Saved before base.Start, whose Initialise calls CreateDisplayText.
        OriginalDisplayText = DisplayText;
		base.Start();
	}

    void OnEnable()
    {
        // On the first enable this runs before Start, while the template is still null, so it
        // draws nothing.
        CreateDisplayText(OriginalDisplayText);
    }

    public override void CreateDisplayText(string NewText)
    {
        if (GlobalGameInfo.Instance == null || GlobalGameInfo.Instance.GameControllerInstance == null || OriginalDisplayText == null)
        {
            return;
        }

        string displayText = OriginalDisplayText.Replace("#Difficulty", GlobalGameInfo.Instance.GetDifficulty().ToString());

        // The seed is shown when seeding is enabled or a map is loaded, and N/A otherwise.
        string seedNumber = (GlobalGameInfo.Instance.GameControllerInstance.RandomSeedEnabled || GlobalGameInfo.Instance.Map != null) ?
            TextToNumber.ConvertFromSeedNumber(GlobalGameInfo.Instance.GameControllerInstance.RandomSeed) : "N/A";
        displayText = displayText.Replace("#Seed", seedNumber);

        if (GlobalGameInfo.Instance.Map != null)
        {
            // Map names may hold " # " breaks, which are flattened to spaces here to keep the name
            // on one line.
            string mapName = GlobalGameInfo.Instance.Map.MapName.Replace(" # ", " ");
            displayText = displayText.Replace("#Map", mapName);
        }
        else
        {
            displayText = displayText.Replace("#Map", "Headquaters");
        }


        displayText = displayText.Replace("#Time", TimeDisplay.GetTimeAsString());

        if (GlobalGameInfo.Instance.GameControllerInstance == null)
            displayText = displayText.Replace("#Loop", 0.ToString());
        else
            displayText = displayText.Replace("#Loop", GlobalGameInfo.Instance.GameControllerInstance.Loop.ToString());

        if (GlobalGameInfo.Instance.GameControllerInstance == null)
            displayText = displayText.Replace("#Score", 0.ToString());
        else
            displayText = displayText.Replace("#Score", 
                Mathf.RoundToInt(GlobalGameInfo.Instance.GameControllerInstance.TotalScore).ToString());

        if (GlobalGameInfo.Instance.GameControllerInstance == null)
            displayText = displayText.Replace("#Kills", 0.ToString());
        else
            displayText = displayText.Replace("#Kills", GlobalGameInfo.Instance.GameControllerInstance.LoopKills.ToString());

        if (GlobalGameInfo.Instance.GameControllerInstance == null)
            displayText = displayText.Replace("#HitsTaken", 0.ToString());
        else
        {
            // A dead player counts one more hit than LoopHitsTaken.
            int points = GlobalGameInfo.Instance.PlayerControllerInstance.IsDead() ? GlobalGameInfo.Instance.GameControllerInstance.LoopHitsTaken + 1 : GlobalGameInfo.Instance.GameControllerInstance.LoopHitsTaken;
            displayText = displayText.Replace("#HitsTaken", points.ToString());
        }

        base.CreateDisplayText(displayText);
    }
}
