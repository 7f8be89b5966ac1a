/*
 * Offers the snap-turning modes from Settings.SnapTurningModes as readable labels made by
 * CamelbackConverter. FixedUpdate builds the list once and marks the stored mode; Select converts
 * the shown label back to an enum name, stores the matching mode and refreshes every
 * FrontFacingRotator under the camera rig, active or not.
 */
using UnityEngine;

public class MenuOptionSnapTurningMode : MenuOption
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
            Options = new string[Settings.SnapTurningModes.Length];

            int i = 0;

            foreach (var stm in Settings.SnapTurningModes)
            {
                Options[i] = CamelbackConverter.ConvertFromCamelback(stm.ToString());

                // When the stored mode is absent from the list, index and text keep their earlier
                // values.
                if (stm == Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode)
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

        foreach (var stm in Settings.SnapTurningModes)
        {
            // If converting the label back does not give the exact enum name, the setting and
            // rotators are left untouched.
            if (CamelbackConverter.ConvertToCamelback(DisplayText) == stm.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode = stm;
                foreach (var rotator in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>(true))
                {
                    rotator.UpdateSettings();
                }
            }
        }
    }

}
