/*
 * Menu entry that cycles DoubleTapSensitivity through Slow, Medium and Fast, whose option indexes
 * 0 to 2 map one to one to the Settings.SpeedSetting values. The options are created on the first
 * FixedUpdate with the stored speed selected.
 */
using UnityEngine;

public class MenuOptionDoubleTapSensitivity : MenuOption {

    // Start is called before the first frame update
    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate() {
        if (Options.Length == 0) {
            Options = new string[] { "Slow", "Medium", "Fast" };
            // If the stored value is none of the three, the index stays 0 but DisplayText is not
            // set.
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity == Settings.SpeedSetting.Fast) {
                CurrentOptionindex = 2;
                DisplayText = Options[2];
            }
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity == Settings.SpeedSetting.Medium) {
                CurrentOptionindex = 1;
                DisplayText = Options[1];
            }
            else if (Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity == Settings.SpeedSetting.Slow) {
                CurrentOptionindex = 0;
                DisplayText = Options[0];
            }
            UpdateDisplay();
        }
    }

    

    public override void Select() {
        base.Select();
        // Uses the index after base.Select has advanced it with wrap-around; for example, Medium
        // (1) becomes Fast (2) and Fast (2) becomes Slow (0).
        if (CurrentOptionindex == 0) {
            Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity = Settings.SpeedSetting.Slow;
        }
        else if (CurrentOptionindex == 1) {
            Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity = Settings.SpeedSetting.Medium;
        }
        else if (CurrentOptionindex == 2) {
            Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity = Settings.SpeedSetting.Fast;
        }
    }
}
