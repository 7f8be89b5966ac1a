/*
 * Menu option with no option list; Select only defers to the base class.
 */
using UnityEngine;

public class MenuOptionMovementMode : MenuOption
{
    protected override void Start()
    {
        ASCIITextObject = ASCIITextNormal;
        base.Start();
    }

    public void FixedUpdate()
    {

    }

    public override void Select()
    {
        base.Select();


    }
}
