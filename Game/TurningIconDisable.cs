/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then turns snap
 * turning off.
 */
using UnityEngine;

public class TurningIconDisable : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.CurrentSnapTurningMode = Settings.SnapTurningMode.TurningDisabled;
    }
}
