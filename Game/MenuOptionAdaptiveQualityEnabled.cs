/*
 * Menu entry that toggles the ValveAdaptiveQualityEnabled setting between On and Off. Its options
 * are built on the first FixedUpdate from the stored setting, because they are empty at Start.
 * Select advances the choice, writes it back, and has the game controller apply it through
 * UpdateAdaptiveRenderer.
 */
using UnityEngine;
using Valve.VR;

public class MenuOptionAdaptiveQualityEnabled : MenuOption {

    // Start is called before the first frame update
    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate() {
        if (Options.Length == 0) {
            Options = new string[]{"On", "Off"};
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ValveAdaptiveQualityEnabled) {
                CurrentOptionindex = 0;
                DisplayText = Options[0];
            }
            else {
                CurrentOptionindex = 1;
                DisplayText = Options[1];
            }
            UpdateDisplay();
        }
    }

    

    public override void Select() {
        base.Select();
        // Index 0 is On.
        if (CurrentOptionindex == 0) {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ValveAdaptiveQualityEnabled = true;
        }
        else {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ValveAdaptiveQualityEnabled = false;
        }
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.UpdateAdaptiveRenderer();
    }
}
