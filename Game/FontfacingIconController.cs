/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets the
 * tracking solution to Frontfacing.
 */
using UnityEngine;

public class FontfacingIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.TrackingSolution = Settings.Tracking.Frontfacing;
    }
}
