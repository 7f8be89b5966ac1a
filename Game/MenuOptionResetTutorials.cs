/*
 * Select shows a confirmation message, then resets the tutorial progress in the save file.
 */
using UnityEngine;

public class MenuOptionResetTutorials : MenuOption
{
    public override void Select()
    {
        DisplayText = "Tutorials Reset!";
        UpdateDisplay();

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ResetTutorials();
    }

}
