/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then makes the left
 * hand control snap turning.
 */
using UnityEngine;

public class TurningIconLeft : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.CurrentSnapTurningMode = Settings.SnapTurningMode.LeftHandRotates;
    }
}
