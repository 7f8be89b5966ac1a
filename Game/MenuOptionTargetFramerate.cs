/*
 * Offers a target framerate of Auto, 80, 90, 120 or 144 and stores it in the game settings, using
 * 0 for Auto, then asks the game controller to apply it.
 */
using UnityEngine;

public class MenuOptionTargetFramerate : MenuOption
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
            Options = new string[5];
            Options[0] = "Auto";
            Options[1] = "80";
            Options[2] = "90";
            Options[3] = "120";
            Options[4] = "144";
            // "Auto" is the fallback label; the loop starts at 1, so a stored 0 or an unlisted
            // rate such as 60 keeps "Auto" shown without assigning CurrentOptionindex.
            DisplayText = Options[0];

            for (int i = 1; i < Options.Length; i++)
            {
                if (Options[i] == Singleton<GlobalGameInfo>.Instance.GameSettings.TargetFramerate.ToString())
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

        // "Auto" is stored as 0 and any other label as its number, so "120" becomes 120.
        var index = DisplayText == "Auto" ? 0 : int.Parse(DisplayText);

        Singleton<GlobalGameInfo>.Instance.GameSettings.TargetFramerate = index;

        // Called after the new value is stored, so the controller reads the updated setting.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.UpdateTargetFramerate();

    }

}
