/*
 * This menu option lists every Settings.MovementBase as text, starting on the one currently in
 * GameSettings, and writes the chosen base back to GameSettings when selected. The option list is
 * built lazily on the first FixedUpdate that finds it empty.
 */
using UnityEngine;
using static Settings;

public class MenuoptionMovementBase : MenuOption
{
    protected override void Start()
    {
        // The normal text object is assigned before base.Start runs.
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    new public void FixedUpdate()
    {
        // Options are built only while empty, so this runs once. The entry matching the current
        // setting sets the starting index and the display text.
        if(Options.Length == 0)
        {
            Options = new string[Settings.MovementBases.Length];
            int Counter = 0;
            foreach(Settings.MovementBase MovementBase in Settings.MovementBases)
            {
                Options[Counter] = Singleton<GlobalGameInfo>.Instance.GameSettings.MovementBaseToString(MovementBase);
                    if(MovementBase == Singleton<GlobalGameInfo>.Instance.GameSettings.MovementBasedOn)
                    {
                        CurrentOptionindex = Counter;
                        DisplayText = Options[Counter];
                    }
                Counter++;
            }
            UpdateDisplay();
        }
    }

    public override void Select()
    {
        base.Select();

        // The display text is mapped back to a base by comparing against every base, and text that
        // matches none leaves the setting unchanged.
        foreach(Settings.MovementBase MovementBase in Settings.MovementBases)
        {
            if(Singleton<GlobalGameInfo>.Instance.GameSettings.StringToMovementBase(DisplayText) == MovementBase)
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.MovementBasedOn = MovementBase;
            }
        }
    }
}
