/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets HMD to
 * Rift.
 */
using UnityEngine;

public class RiftIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.Rift;
    }
}
