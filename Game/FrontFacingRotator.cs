/*
 * Turns the whole VR camera rig about the vertical axis through the player controller's position,
 * but only for the hand the settings assign to snap turning. In snap and stepped-smooth modes a
 * press moves a target Heading by SnapTurnAmount, and later frames rotate the rig toward it. In
 * hold mode the rig turns steadily while a turn button is held. Reset copies the rig's current yaw
 * into Heading; without it Heading starts at 0, so the first turn aims away from 0 rather than
 * from the rig's real yaw.
 */
using UnityEngine;

public class FrontFacingRotator : MonoBehaviour
{
    private bool WasCenteredLastFrame;
    private float Heading;
    private bool ChangeTriggered;
    public SteamVRWrapper VRWrapper;

    /// <summary>
    /// Syncs the target with the rig's present yaw and drops any pending turn.
    /// </summary>
    public void Reset()
    {
        WasCenteredLastFrame = false;
        Heading = Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles.y;
        ChangeTriggered = false;
    }

    /// <summary>
    /// Drops any turn in progress, so a mode change does not finish an old rotation.
    /// </summary>
    public void UpdateSettings()
    {
        ChangeTriggered = false;
        WasCenteredLastFrame = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (VRWrapper == null)
        {
            return;
        }

        // A component on a hand not assigned to snap turning does nothing; the two checks leave
        // only the assigned hand active.
        if (VRWrapper.IsRightHand && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.RightHandRotates)
        {
            return;
        }

        if (VRWrapper.IsLeftHand && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.LeftHandRotates)
        {
            return;
        }
        // Presses are handled only outside hold mode; hold mode reads buttons below instead.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode != Settings.RotationType.HoldToRotate)
        {
            if (VRWrapper.JustPressedTurnLeft())
            {
                ChangeHeadingBy(-Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount);
            }

            if (VRWrapper.JustPressedTurnRight())
            {
                ChangeHeadingBy(Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount);
            }
        }

        if (ChangeTriggered)
        {
            // DeltaAngle gives the shortest signed turn to Heading, in -180..180, so turning from
            // 350° to 10° is +20° and not -340°.
            float change = Mathf.DeltaAngle(Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles.y % 360f, Heading);
            // SteppedSmooth limits each frame's turn. Example: SnapTurnAmount 45 at 90 fps allows
            // 360*45*0.02/90 = 3.6° a frame, so a 45° snap takes about 13 frames; other modes
            // apply the whole difference at once.
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode == Settings.RotationType.SteppedSmooth
                && Mathf.Abs(change) > Time.deltaTime * 360f * Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount * 0.02f)
            {
                if (change > 0)
                {
                    change = Time.deltaTime * 360f * Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount * 0.02f;
                }
                else if (change < 0)
                {
                    change = -(Time.deltaTime * 360f * Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount * 0.02f);
                }
            }

            Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position, new Vector3(0, 1, 0), change);
            // The turn ends when Heading and the rig's yaw differ by under 0.01°, compared
            // directly, not through DeltaAngle.
            if (Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode != Settings.RotationType.HoldToRotate
                && Mathf.Abs(Heading - Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.eulerAngles.y) < .01f)
            {
                ChangeTriggered = false;
            }
        } else if (Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingRotationMode == Settings.RotationType.HoldToRotate)
        {
            if (VRWrapper.IsTurnLeftDown())
            {
                // Hold mode turns at 360*SnapTurnAmount*0.01 degrees per second; e.g. 45 gives
                // 162°/s, with both buttons cancelling each other out.
                float change = -(Time.deltaTime * 360f * Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount * 0.01f);
                Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position, new Vector3(0, 1, 0), change);
            }
            if (VRWrapper.IsTurnRightDown())
            {
                float change = Time.deltaTime * 360f * Singleton<GlobalGameInfo>.Instance.GameSettings.SnapTurnAmount * 0.01f;
                Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform.RotateAround(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position, new Vector3(0, 1, 0), change);
            }
        }
    }

    private void ChangeHeadingBy(float changeAmount)
    {
        Heading = Heading + changeAmount;
        // The C# % operator keeps the sign, so Heading can be negative; e.g. 0 - 45 gives -45, not
        // 315.
        Heading = Heading % 360;
        ChangeTriggered = true;
    }
}
