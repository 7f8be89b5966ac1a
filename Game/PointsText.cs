/*
 * Keeps the inspector text as a template and redraws it with #Score replaced by the rounded total
 * score, ignoring the text passed in. It draws nothing until the game info, its controller and the
 * template exist.
 */
using UnityEngine;

public class PointsText : ASCIIText {
    string OriginalDisplayText;

    protected override void Start()
    {
        // Saved before base.Start, whose Initialise calls CreateDisplayText.
        OriginalDisplayText = DisplayText;
        base.Start();
    }

    void OnEnable()
    {
        CreateDisplayText(OriginalDisplayText);
    }

    public override void CreateDisplayText(string NewText)
    {
        if (GlobalGameInfo.Instance == null || GlobalGameInfo.Instance.GameControllerInstance == null || OriginalDisplayText == null)
        {
            return;
        }

        string displayText = OriginalDisplayText.Replace("#Score", Mathf.RoundToInt(GlobalGameInfo.Instance.GameControllerInstance.TotalScore).ToString());

        base.CreateDisplayText(displayText);
    }
}
