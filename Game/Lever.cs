/*
 * Extends BasicLever so a screen shows one text object and string when the lever is engaged and
 * another when it is disengaged.
 */
using UnityEngine;

public class Lever : BasicLever
{
    public ASCIIText ScreenText;
    public GameObject DisableText;
    public GameObject EnableText;
    public string EngageText;
    public string DisengageText;

    protected override void Start()
    {
        base.Start();
        // Each handler swaps the ASCII object and the text, then calls UpdateDisplay so the change
        // appears.
        OnEngage += EngageTextFunc;
        OnDisengage += DisengageTextFunc;
    }

    void EngageTextFunc()
    {
        ScreenText.ASCIITextObject = EnableText;
        ScreenText.DisplayText = EngageText;
        ScreenText.UpdateDisplay();
    }

    void DisengageTextFunc()
    {
        ScreenText.ASCIITextObject = DisableText;
        ScreenText.DisplayText = DisengageText;
        ScreenText.UpdateDisplay();
    }
}
