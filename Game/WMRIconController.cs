/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets HMD to
 * WMR.
 */
using UnityEngine;

public class WMRIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.WMR;
    }
}
