/*
 * Menu entry that flips the active state of each listed object on Select instead of cycling
 * options.
 */
using UnityEngine;

public class MenuOptionAreYouSure : MenuOption {
    public GameObject[] ObjectsToHideAndShow;
    // Start is called before the first frame update
    protected override void Start() {
        // base.Start is skipped, so Options are never shown.
        ASCIITextObject = ASCIITextNormal;

        UpdateDisplay();
    }

    public override void Select() {
        if (ObjectsToHideAndShow == null) {
            return;
        }
        foreach (GameObject obj in ObjectsToHideAndShow) {
            obj.SetActive(!obj.activeSelf);
        }
    }

}
