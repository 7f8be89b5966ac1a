/*
 * Menu entry that cycles ValveCameraMaxRenderTarget through 1, 2 and 3 and applies each change
 * through UpdateAdaptiveRenderer.
 */
using UnityEngine;
using Valve.VR;

public class MenuOptionAdaptiveQualityLevel : MenuOption {

    // Start is called before the first frame update
    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate() {
        if (Options.Length == 0) {
            int numberOfOptions = 3;

            Options = new string[numberOfOptions];
            for (int i = 0; i < numberOfOptions; i += 1) {
                Options[i] = (i+1).ToString();
                // Picks the option whose text equals the stored value's text. If none matches, the
                // index stays 0 and DisplayText is left as it was.
                if (Options[i] == Singleton<GlobalGameInfo>.Instance.GameSettings.ValveCameraMaxRenderTarget.ToString()) {
                    CurrentOptionindex = i;
                    DisplayText = Options[i];
                }
            }
            UpdateDisplay();
        }
    }

    

    public override void Select() {
        base.Select();
        // After base.Select, DisplayText is the new option; for example, a stored 3 wraps to "1",
        // which is parsed and stored.
        int QualityLevel = int.Parse(DisplayText);
        Singleton<GlobalGameInfo>.Instance.GameSettings.ValveCameraMaxRenderTarget = QualityLevel;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.UpdateAdaptiveRenderer();
    }
}
