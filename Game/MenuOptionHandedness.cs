/*
 * Lets the player choose the dominant hand from Settings.HandednessSettings, shown by each value's
 * ToString() name. FixedUpdate builds the list once and selects the entry equal to the stored
 * hand; Select finds the value whose name matches DisplayText and stores it.
 */
using UnityEngine;

public class MenuOptionHandedness : MenuOption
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
            // The array is sized to the settings list, so a two-entry list gives Options.Length 2
            // and this block runs only once.
            Options = new string[Settings.HandednessSettings.Length];

            int i = 0;

            foreach (var hand in Settings.HandednessSettings)
            {
                Options[i] = hand.ToString();

                if (hand == Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand)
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

        foreach (var hand in Settings.HandednessSettings)
        {
            // Matching is by name, so with no match the stored hand stays as it was.
            if (DisplayText == hand.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.DominantHand = hand;

            }
        }

    }
}
