/*
 * Menu entry that lists every Settings.ArrowGuideModes value by its name converted from camel
 * case, starting at the stored ArrowGuideSettings.
 */
using UnityEngine;

public class MenuOptionBowAimGuide : MenuOption {

    // Start is called before the first frame update
    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate() {
        if (Options.Length == 0) {
            // Built on the first FixedUpdate, because Options is empty until then.
            Options = new string[Settings.ArrowGuideModes.Length];
            int i = 0;
            foreach (Settings.ArrowGuideMode guideMode in Settings.ArrowGuideModes) {
                Options[i] = CamelbackConverter.ConvertFromCamelback("" + guideMode);
                if (guideMode == Singleton<GlobalGameInfo>.Instance.GameSettings.ArrowGuideSettings) {
                    CurrentOptionindex = i;
                    DisplayText = Options[i];
                }

                i += 1 ;
            }
            UpdateDisplay();
        }
    }

    public override void Select() {
        base.Select();
        // Converts the shown text back to camel case and stores the mode whose name equals it. If
        // none matches, the setting is unchanged.
        foreach (Settings.ArrowGuideMode guidemode in Settings.ArrowGuideModes) {
            if (CamelbackConverter.ConvertToCamelback("" + DisplayText) == guidemode.ToString()) {
                Singleton<GlobalGameInfo>.Instance.GameSettings.ArrowGuideSettings = guidemode;
            } 
        }
    }

}
