/*
 * Shows toggle sprint as On/Off, backed by ToggleSprintMode in the game settings. The labels are
 * built lazily on the first FixedUpdate that finds Options empty, and Select writes true for index
 * 0 and false for every other index.
 */
using UnityEngine;

public class MenuOptionToggleRun : MenuOption
{
    protected override void Start()
    {
        // Set before base.Start() so that call uses the normal text object.
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate()
    {
        if (Options.Length == 0)
        {
            Options = new string[2];
            Options[0] = "On";
            Options[1] = "Off";

            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ToggleSprintMode)
            {
                CurrentOptionindex = 0;
                DisplayText = Options[0];
            }
            else
            {
                CurrentOptionindex = 1;
                DisplayText = Options[1];
            }

            UpdateDisplay();
        }
    }

    public override void Select()
    {
        base.Select();

        if (CurrentOptionindex == 0)
        {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ToggleSprintMode = true;
        }
        else
        {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ToggleSprintMode = false;
        }
    }

}
