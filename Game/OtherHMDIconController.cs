/*
 * Selection icon that runs the shared StartIconController behaviour when hit, then sets HMD to
 * Other.
 */
using UnityEngine;

public class OtherHMDIconController : StartIconController
{
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.Other;
    }
}
