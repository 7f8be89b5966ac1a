/*
 * Offers music volume from 0 to 100 in steps of 20, applying the chosen value to the game
 * controller and storing it in the settings. The stored volume is matched by its string form while
 * the list is built.
 */
using UnityEngine;

public class MenuOptionMusicVolume : MenuOption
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
                // i = 5 gives "100"; a stored 30 matches nothing, so index and text stay as
                // before.
                Options[i] = (i * 20).ToString();
                if (Options[i] == Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume.ToString())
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

        // The label is the volume itself, so "40" is applied as 40.
        var index = int.Parse(DisplayText);

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ChangeMusicVolume(index);
        Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume = index;

    }

}
