using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
    // Every public field of Settings; ActiveMutator is not in the file, CurrentLocomotionMode has one value.
    static void AssertSameSettings(Settings expected, Settings actual)
    {
        foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Assert.True(Equals(field.GetValue(expected), field.GetValue(actual)), field.Name + ": " + field.GetValue(actual));
        }
    }

    [Fact]
    public void SettingsComeBackAfterQuitAndOlderOrMissingFilesGiveDefaults()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            AssertSameSettings(new Settings(), run.Game.GameSettings);
            Assert.Null(run.GameFile("config_2.cfg"));

            Settings changed = run.Game.GameSettings;
            changed.DominantHand = Settings.Handedness.Left;
            changed.SetupComplete = true;
            changed.HMD = Settings.HeadMountedDisplay.Vive;
            changed.PreferredMovementStyle = Settings.MovementStyle.Teleport;
            changed.TrackingSolution = Settings.Tracking.Frontfacing;
            changed.ComfortMode = false;
            changed.SwapThumbpads = true;
            changed.MovementSmoothing = false;
            changed.FixedMovementSpeed = false;
            changed.DashMode = true;
            changed.CurrentSnapTurningMode = Settings.SnapTurningMode.TurningDisabled;
            changed.FrontFacingRotationMode = Settings.RotationType.HoldToRotate;
            changed.ArrowGuideSettings = Settings.ArrowGuideMode.AlwaysOff;
            changed.DoubleTapDrop = true;
            changed.ToggleSprintMode = true;
            changed.GoreEnabled = false;
            changed.FrontFacingArrowEnabled = true;
            changed.SnapTurnAmount = 22.5f;
            changed.MasterVolume = 40;
            changed.MusicVolume = 30;
            changed.MovementBasedOn = Settings.MovementBase.HeadsetBased;
            changed.DoubleTapSensitivity = Settings.SpeedSetting.Medium;
            changed.ValveAdaptiveQualityEnabled = false;
            changed.ValveCameraMaxRenderTarget = 2;
            changed.ValveMSAAEnabled = false;
            changed.TargetFramerate = 90;
            changed.NoNeedles = true;
            changed.ScreenshotMode = true;
            changed.GunsFloat = false;
            changed.ForceAllowSecondaryGrip = true;
            changed.ShowSpeedrunTimer = true;
            changed.IMMORTAN = true;
            changed.ForceMinigunUnlocked = true;
            changed.DisableForceFeedback = true;
            changed.DeadZoneMin = 0.25f;
            changed.DeadZoneMax = 0.75f;
            changed.WeaponActionDebounceTime = 0.2f;
            changed.ControllerOffset = new Vector3(0.01f, -0.02f, 0.03f);
            changed.PreferredDifficulty = GlobalGameInfo.Difficulty.Spicy;
            changed.DebugMode = true;
            changed.PreferredRandomSeed = TextToNumber.ConvertToSeedNumber("QZ7B");
            Assert.Empty(Engine.Exceptions);
            Engine.Quit();
            Assert.NotNull(run.GameFile("config_2.cfg"));

            run.Boot();
            AssertSameSettings(changed, run.Game.GameSettings);
            Assert.Empty(Engine.Exceptions);
            Engine.Quit();

            string file = run.GameFile("config_2.cfg");
            File.WriteAllText(file, File.ReadAllText(file).Replace("format_version 6", "format_version 5"));
            run.Boot();
            AssertSameSettings(new Settings(), run.Game.GameSettings);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
