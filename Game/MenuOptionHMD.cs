/*
 * Lists every entry of Settings.HeadMountedDisplays by its ToString() name and lets the player
 * pick the head-mounted display stored in the game settings. The current choice is found by
 * comparing enum values while building, and mapped back on Select by comparing DisplayText to each
 * name.
 */
using UnityEngine;

public class MenuOptionHMD : MenuOption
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
            Options = new string[Settings.HeadMountedDisplays.Length];

            int i = 0;

            foreach (var hmd in Settings.HeadMountedDisplays)
            {
                Options[i] = hmd.ToString();

                // If the stored value is not in the list, CurrentOptionindex and DisplayText keep
                // their previous values.
                if (hmd == Singleton<GlobalGameInfo>.Instance.GameSettings.HMD)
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

        foreach (var hmd in Settings.HeadMountedDisplays)
        {
            // When no name equals DisplayText, the stored HMD is left unchanged.
            if (DisplayText == hmd.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.HMD = hmd;
            }
        }

    }
}
