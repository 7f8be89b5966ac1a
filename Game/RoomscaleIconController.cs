/*
 * Selection icon for Roomscale. Start and a hit both write TrackingSolution = Roomscale, so it
 * holds from scene start until the Frontfacing icon is hit.
 */
using UnityEngine;

public class RoomscaleIconController : StartIconController
{
    protected override void Start()
    {
        base.Start();
        GlobalGameInfo.Instance.GameSettings.TrackingSolution = Settings.Tracking.Roomscale;
    }

    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.TrackingSolution = Settings.Tracking.Roomscale;
    }
}
