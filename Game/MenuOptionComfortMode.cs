/*
 * Menu entry showing the ComfortMode setting as On or Off. Its options are built from the setting
 * on the first FixedUpdate, and Select cycles the choice and writes it back.
 */
using UnityEngine;

public class MenuOptionComfortMode : MenuOption {

    // Start is called before the first frame update
    protected override void Start() {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate() {
        if (Options.Length == 0) {
            Options = new string[] { "On", "Off" };
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.ComfortMode) {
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
        // Index 0 is On, so the newly shown option decides the stored value.
        if (CurrentOptionindex == 0) {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ComfortMode = true;
        }
        else {
            Singleton<GlobalGameInfo>.Instance.GameSettings.ComfortMode = false;
        }
    }
}
