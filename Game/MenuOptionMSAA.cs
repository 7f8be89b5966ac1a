/*
 * Toggles MSAA as an On/Off option backed by ValveMSAAEnabled in the game settings. FixedUpdate
 * builds the labels once and mirrors the stored flag; Select stores the flag from the index and
 * then asks the game controller to refresh its adaptive renderer.
 */
using UnityEngine;

public class MenuOptionMSAA : MenuOption
{
    protected override void Start()
    {
        // Set before base.Start() so it is already in place for that call.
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

            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ValveMSAAEnabled)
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
            Singleton<GlobalGameInfo>.Instance.GameSettings.ValveMSAAEnabled = true;
        }
        else
        {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ValveMSAAEnabled = false;
        }
        // Runs after the flag is stored, on both branches, so the renderer refresh sees the new
        // value.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.UpdateAdaptiveRenderer();

    }

}
