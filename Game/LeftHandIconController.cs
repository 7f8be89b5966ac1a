/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets the
 * dominant hand to Left.
 */
using UnityEngine;

public class LeftHandIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.DominantHand = Settings.Handedness.Left;
    }
}
