using UnityEngine;

public class TeleportIconController : StartIconController
{
    /// <summary>
    /// Shooting this icon selects teleport movement after moving the selection marker.
    /// </summary>
    protected override void SwitchOption()
    {
        base.SwitchOption();
        GlobalGameInfo.Instance.GameSettings.PreferredMovementStyle = Settings.MovementStyle.Teleport;
    }
}
