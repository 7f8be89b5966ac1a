/*
 * Offers snap-turn angles from 15 to 150 degrees in steps of 15 and stores the chosen float in
 * SnapTurnAmount. The stored angle is matched by its string form when the list is built.
 */
using UnityEngine;

public class MenuOptionTurnAngle : MenuOption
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
            Options = new string[10];
            for (int i = 0; i < 10; i++)
            {
                // i = 0 gives "15", i = 2 gives "45" and i = 9 gives "150".
                Options[i] = (15f + (i * 15f)).ToString();
                if (Options[i] == Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount.ToString())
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

        // The label is the angle itself, so "90" is stored as 90f.
        var index = float.Parse(DisplayText);

        Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount = index;

    }

}
