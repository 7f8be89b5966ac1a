/*
 * Base for the start-menu option icons. Start subscribes SwitchOption to the required Damageable's
 * OnDamageHandler. When it fires, the selection indicator moves onto this icon and the label shows
 * SelectedText. Subclasses override SwitchOption, call the base first, then write their own
 * setting into GlobalGameInfo.
 */
using UnityEngine;

[RequireComponent(typeof(Damageable))]
public class StartIconController : MonoBehaviour  {
    public GameObject SelectedIndicator;
    public ASCIIText Text;
    public string SelectedText;

    protected virtual void Start()
    {
        Damageable damagableComponent = GetComponent<Damageable>();
        damagableComponent.OnDamageHandler += SwitchOption;
    }

    protected virtual void SwitchOption()
    {
        // The indicator is placed 0.01 along negative z from this icon, so the two do not share
        // the same depth. The indicator and the text are each optional.
        if (SelectedIndicator != null)
            SelectedIndicator.transform.position = this.transform.position + new Vector3(0, 0, -0.01f);
        if (Text != null)
        {
            // Setting DisplayText alone does not redraw the label, so UpdateDisplay must follow
            // it.
            Text.DisplayText = SelectedText;
            Text.UpdateDisplay();
        }
    }
}
