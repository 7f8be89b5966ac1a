/*
 * Selection icon for the right hand. Start and a hit both write DominantHand = Right, so Right is
 * set from scene start until the left-hand icon is hit.
 */
using UnityEngine;

public class RightHandIconController : StartIconController
{
    protected override void Start()
    {
        base.Start();
        GlobalGameInfo.Instance.GameSettings.DominantHand = Settings.Handedness.Right;
    }

    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.DominantHand = Settings.Handedness.Right;
    }
}
