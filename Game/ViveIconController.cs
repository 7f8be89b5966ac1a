/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets HMD to
 * Vive.
 */
using UnityEngine;

public class ViveIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.Vive;
    }
}
