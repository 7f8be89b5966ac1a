/*
 * Selection icon for Index. Start and a hit both write HMD = Index, so that value is set as soon
 * as the scene starts, before any icon is hit.
 */
using UnityEngine;

public class IndexIconController : StartIconController
{
    protected override void Start()
    {
        base.Start();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.Index;
    }

    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.HMD = Settings.HeadMountedDisplay.Index;
    }
}
