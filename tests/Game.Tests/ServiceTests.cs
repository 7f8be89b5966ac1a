using System.IO;
using UnityEngine;
using Valve.VR;
using Xunit;

public class ServiceTests
{
    // J34
    [Fact]
    public void ControllerInputReachesEachHandsWrapperAndHapticsFollowTheSetting()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            SteamVRWrapper right = run.Game.RightController.GetComponent<SteamVRWrapper>();
            SteamVRWrapper left = run.Game.LeftController.GetComponent<SteamVRWrapper>();
            Assert.Same(left, right.OtherHandVRWrapper);
            Assert.True(SteamVRWrapper.FireButtonAssigned);

            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, true);
            Engine.Frame();
            Assert.True(right.JustTriggerPulled() && right.IsTriggerDown());
            Assert.False(left.IsTriggerDown());
            Engine.Frame();
            Assert.False(right.JustTriggerPulled());
            Assert.True(right.IsTriggerDown());
            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, false);
            Engine.Frame();
            Assert.True(right.JustTriggerReleased() && !right.IsTriggerDown());

            run.Game.GameSettings.DeadZoneMin = 0.2f;
            run.Game.GameSettings.DeadZoneMax = 0.9f;
            SteamVR_Actions.default_Locomotion.SetAxis(SteamVR_Input_Sources.RightHand, new Vector2(0.55f, -0.1f));
            Engine.Frame();
            Vector2 move = right.GetLocomotionDirectionRawModifiedMinMax();
            Assert.Equal(0.5f, move.x, 3);
            Assert.Equal(0f, move.y);
            Assert.Equal(Vector2.zero, left.GetLocomotionDirectionRaw());

            right.SetHandPoseFist();
            Engine.Frames(30);
            SteamVR_Skeleton_Poser poser = run.Game.RightController.GetComponent<SteamVR_Skeleton_Poser>();
            Assert.Equal(1f, poser.GetBlendingBehaviour("Fist").influence);
            Assert.Equal(0f, poser.GetBlendingBehaviour("Relax").influence);

            int pulses = SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count;
            right.SendShortHapticPulse();
            Assert.Equal(pulses + 1, SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count);
            run.Game.GameSettings.DisableForceFeedback = true;
            right.SendShortHapticPulse();
            Assert.Equal(pulses + 1, SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
