using UnityEngine;

/// <summary>
/// Option that replaces the current menu with another submenu.
/// </summary>
public class MenuOptionChangeMenu : MenuOption
{
    public MenuButton.Submenu MenuToSwitchTo;
    // Start is called before the first frame update
    protected override void Start()
    {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public override void Select()
    {
        base.Select();
        // Needs a MenuButton above it in the hierarchy; this object is destroyed by the switch.
        gameObject.GetComponentInParent<MenuButton>().SwitchMenu(MenuToSwitchTo);
    }
}
