/*
 * Lets the player choose the tracking solution from Settings.TrackingSettings, shown by each
 * value's ToString() name. FixedUpdate builds the list once and marks the value equal to the
 * stored TrackingSolution; Select finds the value whose name equals DisplayText and stores it.
 */
using UnityEngine;

public class MenuOptionTracking : MenuOption
{
    protected override void Start()
    {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate()
    {

        if (Options.Length == 0)
        {
            Options = new string[Settings.TrackingSettings.Length];

            int i = 0;

            foreach (var track in Settings.TrackingSettings)
            {
                Options[i] = track.ToString();

                // An unlisted stored value leaves CurrentOptionindex and DisplayText as they were.
                if (track == Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution)
                {
                    CurrentOptionindex = i;
                    DisplayText = Options[i];
                }

                i++;
            }


            UpdateDisplay();
        }
    }

    public override void Select()
    {
        base.Select();

        foreach (var track in Settings.TrackingSettings)
        {
            // With no matching name, the stored tracking solution is not changed.
            if (DisplayText == track.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.TrackingSolution = track;

            }
        }

    }
}
