/*
 * Lets the player pick a movement style from Settings.MovementStyles, listed by ToString() name.
 * FixedUpdate builds the list once and marks the entry equal to PreferredMovementStyle; Select
 * maps DisplayText back to the value with the same name and stores it in the game settings.
 */
using UnityEngine;

public class MenuOptionMovementStyle : MenuOption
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
            Options = new string[Settings.MovementStyles.Length];

            int i = 0;

            foreach (var movement in Settings.MovementStyles)
            {
                Options[i] = movement.ToString();

                // If no style matches the stored preference, the index and text keep their
                // previous values.
                if (movement == Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle)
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

        foreach (var movement in Settings.MovementStyles)
        {
            // A DisplayText that matches no style name leaves the stored style unchanged.
            if (DisplayText == movement.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle = movement;
            }
        }

    }
}
