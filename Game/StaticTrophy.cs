/*
 * Shows a trophy's description only while it is held. Start writes DescriptionText into the first
 * child ASCIIText, inactive ones included. Update then turns that text's GameObject on while the
 * Grabbable reports it grabbed and off otherwise. Without a text or a Grabbable, Update does
 * nothing.
 */
using UnityEngine;

public class StaticTrophy : MonoBehaviour {

    [TextArea]
    public string DescriptionText;

    private ASCIIText GrabTextMessage;

    private Grabbable TrophyGrabbable;

    // Start is called before the first frame update
    protected virtual void Start() {
        TrophyGrabbable = GetComponent<Grabbable>();
        GrabTextMessage = GetComponentInChildren<ASCIIText>(true);
        if (GrabTextMessage == null) {
            return;
        }

        GrabTextMessage.DisplayText = DescriptionText;
        GrabTextMessage.UpdateDisplay();
    }

    private void Update() {
        if (GrabTextMessage == null || TrophyGrabbable == null) {
            return;
        }

        if (TrophyGrabbable.IsGrabbed) {
            GrabTextMessage.gameObject.SetActive(true);
        } else {
            GrabTextMessage.gameObject.SetActive(false);
        }
    }
}
