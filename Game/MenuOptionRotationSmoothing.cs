/*
 * Lets the player choose the front-facing rotation mode from Settings.RotationTypes. Enum names
 * are turned into readable labels with CamelbackConverter.ConvertFromCamelback; Select converts
 * DisplayText back with ConvertToCamelback, stores the matching value and tells every
 * FrontFacingRotator under the camera rig to refresh its settings.
 */
using UnityEngine;

public class MenuOptionRotationSmoothing : MenuOption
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
            Options = new string[Settings.RotationTypes.Length];

            int i = 0;

            foreach (var rType in Settings.RotationTypes)
            {
                Options[i] = CamelbackConverter.ConvertFromCamelback(rType.ToString());

                // The comparison uses the enum value, so the label format does not affect which
                // entry starts selected.
                if (rType == Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode)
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

        foreach (var rType in Settings.RotationTypes)
        {
            // The round trip must reproduce the exact enum name; if it does not, nothing is stored
            // and no rotator is refreshed.
            if (CamelbackConverter.ConvertToCamelback(DisplayText) == rType.ToString())
            {
                Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode = rType;
                // The true argument includes inactive rotators, so disabled ones also pick up the
                // new mode.
                foreach (var rotator in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<FrontFacingRotator>(true))
                {
                    rotator.UpdateSettings();
                }

            }
        }
    }

}
