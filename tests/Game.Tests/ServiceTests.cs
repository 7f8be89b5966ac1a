/*
 * Drives the booted game through controller input, Steam stats and leaderboards, files and audio,
 * and checks what reaches each part. Every test wraps one GameRun in a using block, boots it,
 * advances the engine with Engine.Frame or Engine.Frames, and ends by asserting that
 * Engine.Exceptions is empty, so an error raised in any frame fails it. Several tests change a
 * setting, call Engine.Quit and boot again, so the next start reads the saved value. The helpers
 * Achieved, Shown and Wav keep the assertions short.
 */
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Valve.VR;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void ControllerInputReachesEachHandsWrapperAndHapticsFollowTheSetting()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            SteamVRWrapper right = run.Game.RightController.GetComponent<SteamVRWrapper>();
            SteamVRWrapper left = run.Game.LeftController.GetComponent<SteamVRWrapper>();
            // The right hand's wrapper is linked to the left one at boot; only that direction is
            // checked.
            Assert.Same(left, right.OtherHandVRWrapper);
            Assert.True(SteamVRWrapper.FireButtonAssigned);

            // Input set on a source reaches the wrapper on the next frame, which then reports both
            // a fresh pull and a held trigger, while the left hand stays untouched.
            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, true);
            Engine.Frame();
            Assert.True(right.JustTriggerPulled() && right.IsTriggerDown());
            Assert.False(left.IsTriggerDown());
            // A second frame with the state unchanged clears the just-pulled edge but keeps the
            // trigger down; the release gives the matching released edge.
            Engine.Frame();
            Assert.False(right.JustTriggerPulled());
            Assert.True(right.IsTriggerDown());
            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, false);
            Engine.Frame();
            Assert.True(right.JustTriggerReleased() && !right.IsTriggerDown());

            // With a dead zone of 0.2 to 0.9, x = 0.55 is expected to come out as (0.55 - 0.2) /
            // (0.9 - 0.2) = 0.5, and y, whose size 0.1 is under the floor, as 0.
            run.Game.GameSettings.DeadZoneMin = 0.2f;
            run.Game.GameSettings.DeadZoneMax = 0.9f;
            SteamVR_Actions.default_Locomotion.SetAxis(SteamVR_Input_Sources.RightHand, new Vector2(0.55f, -0.1f));
            Engine.Frame();
            Vector2 move = right.GetLocomotionDirectionRawModifiedMinMax();
            Assert.Equal(0.5f, move.x, 3);
            Assert.Equal(0f, move.y);
            Assert.Equal(Vector2.zero, left.GetLocomotionDirectionRaw());

            // Thirty frames give the poser time to blend fully from relax to fist.
            right.SetHandPoseFist();
            Engine.Frames(30);
            SteamVR_Skeleton_Poser poser = run.Game.RightController.GetComponent<SteamVR_Skeleton_Poser>();
            Assert.Equal(1f, poser.GetBlendingBehaviour("Fist").influence);
            Assert.Equal(0f, poser.GetBlendingBehaviour("Relax").influence);

            // Pulses are counted against the list's current length, not from zero; once
            // DisableForceFeedback is set, a second pulse leaves the count unchanged.
            int pulses = SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count;
            right.SendShortHapticPulse();
            Assert.Equal(pulses + 1, SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count);
            run.Game.GameSettings.DisableForceFeedback = true;
            right.SendShortHapticPulse();
            Assert.Equal(pulses + 1, SteamVR_Actions.default_Haptic.Pulses(SteamVR_Input_Sources.RightHand).Count);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>
    /// True only when the lookup succeeds and the flag is set, so an unknown or unset achievement
    /// reads as false.
    /// </summary>
    static bool Achieved(string id)
    {
        bool done;
        return SteamUserStats.GetAchievement(id, out done) && done;
    }

    [Fact]
    public void AchievementsWaitForStatsAndEarnedOnesAreSubmittedAgainOnLoad()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // The burger count is saved on quit so the fresh process finds it in the save file.
            run.Game.GameSaveFile.SetBurgersEaten(120);
            Engine.Quit();

            // NewProcess plus BaseScene.Build starts the game again without Boot, so NoU is
            // submitted before stats have arrived.
            GameRun.NewProcess();
            BaseScene.Build();
            AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.NoU);
            Engine.Frame();
            Assert.False(Achieved("ACH_BURGER") || Achieved("ACH_REFLECTTANK"));
            // One frame grants nothing; the next stores both the early submission and the one
            // earned from the saved count, and the total of exactly 2 shows ACH_KEBAB stays
            // locked.
            Engine.Frame();
            Assert.True(Achieved("ACH_BURGER") && Achieved("ACH_REFLECTTANK"));
            Assert.False(Achieved("ACH_KEBAB"));
            Assert.Equal(2, AchievementWrapper.GetAchievementCount());
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>
    /// If no object has that name, Find returns null and the call throws, failing the test.
    /// </summary>
    static string Shown(string text)
    {
        return GameObject.Find(text).GetComponent<ASCIIText>().DisplayText;
    }

    // The boards on headquarters' run options panel (out once it is unlocked) show the difficulty's scores,
    // fetched again when the difficulty changes.
    [Fact]
    public void RunScoresReachTheDifficultysBoardsKeepingTheBestAndShowRanked()
    {
        using (GameRun run = new GameRun())
        {
            // Setup completion and the challenge unlock are saved by the quit, so the second boot
            // opens headquarters with the run options panel out.
            run.Boot().GameSettings.SetupComplete = true;
            run.Game.GameSaveFile.ChallengeModeUnlocked = true;
            Engine.Quit();
            GameController game = run.Boot();
            Assert.Equal("PERSONAL BEST # ( Easy )", Shown("PersonalBestTitle"));
            game.GameSettings.PreferredDifficulty = GlobalGameInfo.Difficulty.Medium;
            // Two rival entries on the medium board; the player's 3000 is expected to rank between
            // them.
            SteamUserStats.AddEntry("personal_best_medium", "Alice", 5000);
            SteamUserStats.AddEntry("personal_best_medium", "Bob", 1000);
            game.MonthlyChallengeMode = true;
            game.MapsCleared = 2;
            game.LoopHitsTaken = 4;
            game.RunTime = 100f;
            // With these run values, taking 100 damage ends the run and submits its score; five
            // frames let the submission finish.
            game.player.GetComponent<Damageable>().TakeDamage(100);
            Engine.Frames(5);

            // A second submission with a longer run time; the board later still shows the player
            // once at 3000, so only the best is kept.
            game.RunTime = 400f;
            game.player.UpdateLeaderboardsWithScore();
            Engine.Frames(5);

            // Changing the difficulty fetches the boards again; each entry reads rank, name and
            // points followed by "# #", and the monthly board holds only the player's run.
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Medium);
            Engine.Frames(8);
            Assert.Equal("MONTHLY CHALLENGE # ( Medium )", Shown("MonthlyTitle"));
            Assert.Equal("1.Alice - 5000 pts # # 2.Player - 3000 pts # # 3.Bob - 1000 pts # #", Shown("PersonalBestScores"));
            Assert.Equal("1.Player - 3000 pts # #", Shown("MonthlyScores"));

            game.GameSettings.PreferredDifficulty = GlobalGameInfo.Difficulty.Hard;
            GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Difficulty.Hard);
            game.RunTime = 600f;
            game.player.UpdateLeaderboardsWithScore();
            Engine.Frames(8);
            Assert.Equal("", Shown("PersonalBestScores"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ScreenshotModeWritesA4kPngWhenTheTriggerIsPulledWithWeaponActionHeld()
    {
        using (GameRun run = new GameRun())
        {
            // HOME is pointed at the run folder so MyDocuments resolves inside it, which the
            // StartsWith check confirms; finally restores the old value for later tests.
            string home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", run.Folder);
            Directory.CreateDirectory(Path.Combine(run.Folder, "Documents"));
            try
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                Assert.StartsWith(run.Folder, documents);
                run.Boot();
                Assert.Null(GameObject.Find("ScreenshotCamera"));
                // The screenshot camera is absent on a normal boot; ScreenshotMode is saved on
                // quit and the camera appears on the next boot.
                run.Game.GameSettings.ScreenshotMode = true;
                Engine.Quit();

                run.Boot();
                Assert.NotNull(GameObject.Find("ScreenshotCamera"));
                // WeaponAction is held on the left hand for a frame before Fire is pulled; three
                // frames let the capture be written.
                SteamVR_Actions.default_WeaponAction.SetState(SteamVR_Input_Sources.LeftHand, true);
                Engine.Frame();
                SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.LeftHand, true);
                Engine.Frames(3);

                // The screenshots folder the code names is the one folder it makes in Documents.
                string folder = Assert.Single(Directory.GetDirectories(documents));
                string[] shots = Directory.GetFiles(folder, "ScreenShot_*.png");
                byte[] png = File.ReadAllBytes(Assert.Single(shots));
                // Checks the PNG signature's first four bytes, then reads the IHDR width and
                // height, stored big-endian at offsets 16 and 20.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
                Assert.Equal(3840, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
                Assert.Equal(2160, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
                // The camera is switched off again after the capture.
                Assert.False(GameObject.Find("ScreenshotCamera").GetComponent<Camera>().enabled);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }
    }

    /// <summary>
    /// Writes a silent PCM WAV: one channel, 16-bit samples, 8000 samples a second, hence 16000
    /// bytes a second and 2-byte blocks.
    /// </summary>
    static void Wav(string path, float seconds)
    {
        // Whole samples times two bytes: 2.5 seconds gives 20000 samples, 40000 data bytes, and a
        // RIFF size of 36 + 40000 = 40036.
        int data = (int)(seconds * 8000) * 2;
        using (BinaryWriter wav = new BinaryWriter(File.Create(path)))
        {
            wav.Write("RIFF".ToCharArray());
            wav.Write(36 + data);
            wav.Write("WAVEfmt ".ToCharArray());
            wav.Write(16);
            wav.Write((short)1);
            wav.Write((short)1);
            wav.Write(8000);
            wav.Write(16000);
            wav.Write((short)2);
            wav.Write((short)16);
            wav.Write("data".ToCharArray());
            wav.Write(data);
            // Zero bytes make silence; only the clip's length is checked.
            wav.Write(new byte[data]);
        }
    }

    [Fact]
    public void AmbientSoundsMoveAroundTheirCentreVolumesApplyAndStreamingAssetsReplaceClips()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            run.Game.GameSettings.SetupComplete = true;
            run.Game.GameSettings.MasterVolume = 40;
            run.Game.GameSettings.MusicVolume = 50;
            Engine.Quit();
            run.Boot();
            // Headquarters fades in with the sound.
            for (int i = 0; i < 300 && run.Game.MapFaderController.IsFading; i++)
            {
                // The 300-frame bound keeps a fade that never ends from hanging the test.
                Engine.Frame();
            }
            // Master volume 40 gives a listener volume of 0.4; music volume 50 gives headquarters
            // 50 * 0.003 * 1.5 = 0.225.
            Assert.Equal(0.4f, AudioListener.volume, 3);
            Assert.Equal(50 * 0.003f * 1.5f, GameObject.Find("Headquarters").GetComponent<AudioSource>().volume, 4);
            // HQ's radio plays at the music volume and follows the setting as it changes.
            AudioSource radio = GameObject.Find("GhettoBlaster").GetComponent<AudioSource>();
            Assert.True(radio.isPlaying);
            // 50 * 0.00525 = 0.2625; after the change to 20, one frame brings it to 0.105.
            Assert.Equal(50 * 0.00525f, radio.volume, 4);
            run.Game.GameSettings.MusicVolume = 20;
            Engine.Frame();
            Assert.Equal(20 * 0.00525f, radio.volume, 4);

            // A level's drips sound around the player; a WAV of their name in StreamingAssets replaces their
            // clip in the next level, a missing one leaves it.
            LevelTests.Enter("map01_sewers");
            AudioSource drips = GameObject.Find("AmbientDrips").GetComponent<AudioSource>();
            Assert.Equal("Drip", drips.clip.name);
            // The folder may not exist in the test's run; the file is deleted in finally so no
            // later level picks it up.
            Directory.CreateDirectory(Application.streamingAssetsPath);
            string file = Path.Combine(Application.streamingAssetsPath, "drip.wav");
            Wav(file, 2.5f);
            try
            {
                LevelTests.Enter("map01_sewers_b");
                drips = GameObject.Find("AmbientDrips").GetComponent<AudioSource>();
                // Two frames let the replacement load; its 2.5 seconds match what Wav wrote.
                Engine.Frames(2);
                Assert.Equal(2.5f, drips.clip.length, 3);
            }
            finally
            {
                File.Delete(file);
            }
            Transform player = run.Game.player.transform;
            Vector3 placed = drips.transform.position;
            // Waits up to 900 frames for the drips to leave where the level placed them, so a
            // source that never moves fails rather than hangs.
            for (int i = 0; i < 900 && drips.transform.position == placed; i++)
            {
                Engine.Frame();
            }
            Assert.True(drips.isPlaying);
            Vector3 fromPlayer = drips.transform.position - player.position;
            // The moved source is expected 3 units from the player across the ground and 2 units
            // above.
            Assert.Equal(3f, new Vector2(fromPlayer.x, fromPlayer.z).magnitude, 3);
            Assert.Equal(2f, fromPlayer.y, 3);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
