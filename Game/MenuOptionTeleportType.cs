/*
 * Chooses between Dash and Instant teleporting, kept in the DashMode flag of the game settings.
 * FixedUpdate builds both labels once and picks the one matching the flag; Select stores true for
 * index 0 (Dash) and false otherwise.
 */
using UnityEngine;

public class MenuOptionTeleportType : MenuOption
{
    protected override void Start()
    {
        // Assigned before base.Start() so it is in place during that call.
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate()
    {
        if (Options.Length == 0)
        {
            Options = new string[2];
            Options[0] = "Dash";
            Options[1] = "Instant";

            if (Singleton<GlobalGameInfo>.Instance.GameSettings.DashMode)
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
            Singleton<GlobalGameInfo>.Instance.GameSettings.DashMode = true;
        }
        else
        {
            Singleton<GlobalGameInfo>.Instance.GameSettings.DashMode = false;
        }
    }

}
