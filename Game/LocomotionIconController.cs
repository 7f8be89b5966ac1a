/*
 * Selection icon for Locomotion. Start and a hit both write PreferredMovementStyle = Locomotion,
 * so that style is set from scene start until another movement icon overrides it.
 */
using UnityEngine;

public class LocomotionIconController : StartIconController
{
    protected override void Start()
    {
        base.Start();
        GlobalGameInfo.Instance.GameSettings.PreferredMovementStyle = Settings.MovementStyle.Locomotion;
    }

    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.PreferredMovementStyle = Settings.MovementStyle.Locomotion;
    }
}
