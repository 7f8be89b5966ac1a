/*
 * Offers master volume in steps of 20 from 0 to 100 and applies the selection both to the game
 * controller and to the stored settings. The current step is found by comparing strings.
 */
using UnityEngine;

public class MenuOptionMasterVolume : MenuOption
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
            Options = new string[6];
            for (int i = 0; i < 6; i++)
            {
                // i = 3 gives "60"; a stored volume of 50 matches no entry, leaving the index and
                // text unchanged.
                Options[i] = (i * 20).ToString();
                if (Options[i] == Singleton<GlobalGameInfo>.Instance.GameSettings.MasterVolume.ToString())
                {
                    CurrentOptionindex = i;
                    DisplayText = Options[i];
                }
            }

            UpdateDisplay();
        }
    }



    public override void Select()
    {
        base.Select();

        // The displayed label is the volume value itself, so "80" becomes 80.
        var index = int.Parse(DisplayText);

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ChangeMasterVolume(index);
        Singleton<GlobalGameInfo>.Instance.GameSettings.MasterVolume = index;

    }

}
