/*
 * Selection icon for right-hand turning. Start and a hit both write RightHandRotates, so that mode
 * is set from scene start until another turning icon is hit.
 */
using UnityEngine;

public class TurningIconRight : StartIconController
{
    protected override void Start()
    {
        base.Start();
        GlobalGameInfo.Instance.GameSettings.CurrentSnapTurningMode = Settings.SnapTurningMode.RightHandRotates;
    }

    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.CurrentSnapTurningMode = Settings.SnapTurningMode.RightHandRotates;
    }
}
