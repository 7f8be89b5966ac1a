/*
 * Boots the game, changes its settings or progress, quits so they are written out, and boots again
 * to check what comes back from the files in the game's folder. GameRun holds the run: each Boot
 * starts the game afresh, Engine.Quit writes the files, and GameFile gives a file's path, or null
 * while the file does not exist. Between boots the tests edit or cut the files to check that a bad
 * value, an older format or a short file keeps what was read before the damage and falls back to
 * defaults for the rest. Other tests earn unlocks in play or from a scene object and check the
 * messages, weapon lists and achievements that follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
    // Every public field of Settings; ActiveMutator is not in the file, CurrentLocomotionMode has one value.
    static void AssertSameSettings(Settings expected, Settings actual)
    {
        // Only fields are read; properties are not compared. object.Equals works on the boxed
        // values, so enums, numbers and Vector3 are compared by value, and a failure names the
        // field and its loaded value.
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
            // With no file yet, the first boot gives settings equal to a new Settings.
            AssertSameSettings(new Settings(), run.Game.GameSettings);
            Assert.Null(run.GameFile("config_2.cfg"));

            // changed is the live settings object, so the edits below are what Quit writes. After
            // the next boot it keeps the expected values, while the game holds a freshly loaded
            // object.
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
            // The file exists only after the first quit.
            Assert.NotNull(run.GameFile("config_2.cfg"));

            run.Boot();
            AssertSameSettings(changed, run.Game.GameSettings);
            Assert.Empty(Engine.Exceptions);
            Engine.Quit();

            // A bad number ends the load there: the keys before it are kept, the rest are defaults,
            // and the next quit writes the file again.
            string file = run.GameFile("config_2.cfg");
            File.WriteAllText(file, File.ReadAllText(file).Replace("MasterVolume 40", "MasterVolume loud"));
            run.Boot();
            // ControllerOffset survives, so it comes before MasterVolume in the file.
            // MasterVolume, and MusicVolume and TargetFramerate after it, come back as their
            // defaults: 100, 100 and 0.
            Assert.Equal(new Vector3(0.01f, -0.02f, 0.03f), run.Game.GameSettings.ControllerOffset);
            Assert.Equal((100, 100, 0), (run.Game.GameSettings.MasterVolume, run.Game.GameSettings.MusicVolume, run.Game.GameSettings.TargetFramerate));
            // Setting a value and quitting writes the whole file again, so the next boot reads 40
            // and no bad entry is left.
            run.Game.GameSettings.MasterVolume = 40;
            Engine.Quit();
            run.Boot();
            Assert.Equal(40, run.Game.GameSettings.MasterVolume);
            Engine.Quit();

            // Version 5 makes the loader skip the whole file: every field comes back at its
            // default, with no exception.
            File.WriteAllText(file, File.ReadAllText(file).Replace("format_version 6", "format_version 5"));
            run.Boot();
            AssertSameSettings(new Settings(), run.Game.GameSettings);
            Assert.Empty(Engine.Exceptions);
        }
    }
    [Fact]
    public void ProgressFileKeepsWhatPlayAddsAndADamagedFileKeepsWhatWasReadBeforeTheDamage()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            SaveFile save = run.Game.GameSaveFile;
            Assert.False(save.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun));
            // Each kind of progress is set once through the save file's own methods: unlocks,
            // kills by enemy and by weapon, deaths by enemy, reloads and run stats. Every kind is
            // read back after the reboot.
            save.SetUnlocked(SaveFile.WeaponUnlockFlags.DartGun);
            save.SetUnlocked(SaveFile.MutatorUnlockFlags.CompoundBow);
            save.AddKill(SaveFile.EnemyIDCode.BlueGuard);
            save.AddKill(SaveFile.EnemyIDCode.BlueGuard);
            save.AddKill(SaveFile.WeaponUnlockFlags.SMG);
            save.KilledBy(SaveFile.EnemyIDCode.Rat);
            save.AddReload(SaveFile.WeaponUnlockFlags.Revolver);
            save.SetBurgersEaten(7);
            save.AddToCompletionCount();
            save.SetMutatorProgress(SaveFile.MutatorUnlockFlags.ExtraArms, 2);
            save.SetSpicyUnlocked();
            save.ChallengeModeUnlocked = true;
            save.SetRunTime(321.5f);
            save.SetMapsCleared(3);
            save.SetSeed(4242);
            save.SaveBonusPoints = 12f;
            save.SetMapList(new[] { "map02_lobby", "map05_chemical" });
            // One saved run's state, including an extra stored gun list whose count field is set
            // to match its single entry.
            save.SetSaveData(new SaveFile.GameSaveData
            {
                PlayerHP = 4, PurpleAmmo = 5, RedAmmo = 6, OrangeAmmo = 7, GreenAmmo = 8,
                LeftHandGun = (ushort)SaveFile.WeaponUnlockFlags.SMG, RightHandGun = (ushort)SaveFile.WeaponUnlockFlags.Railgun,
                StoredGun = (ushort)SaveFile.WeaponUnlockFlags.PlasmaPistol, SavedDifficulty = GlobalGameInfo.Difficulty.Hard,
                Kills = 31, HitsTaken = 2, Loop = 1, NextMapName = "map03_distribution", SavedMutator = Mutator.ExtraArms,
                ExtraStoredGunCount = 1, ExtraStoredGuns = new ushort[] { (ushort)SaveFile.WeaponUnlockFlags.GrenadePistol },
                BlueWeaponTouched = 1, MinigunTouched = 1
            });
            // This single death is what the cut file later loses.
            save.AddToDeathCount();
            Engine.Quit();

            run.Boot(6);
            save = run.Game.GameSaveFile;
            Assert.True(save.IsUnlocked(SaveFile.WeaponUnlockFlags.DartGun));
            Assert.True(save.IsUnlocked(SaveFile.MutatorUnlockFlags.CompoundBow));
            // Two AddKill calls for the same enemy give 2, so kills add up rather than being set.
            Assert.Equal(2, save.GetKills(SaveFile.EnemyIDCode.BlueGuard));
            Assert.Equal(1, save.GetKills(SaveFile.WeaponUnlockFlags.SMG));
            Assert.Equal(1, save.GetKilledBy(SaveFile.EnemyIDCode.Rat));
            Assert.Equal(1, save.GetReloads(SaveFile.WeaponUnlockFlags.Revolver));
            Assert.Equal(7, save.NumberBurgersEaten);
            Assert.Equal(1, save.TimesCompleted());
            Assert.Equal(2, save.GetMutatorProgress(SaveFile.MutatorUnlockFlags.ExtraArms));
            Assert.True(save.SpicyUnlocked && save.ChallengeModeUnlocked);
            Assert.Equal(321.5f, save.RunTimeInSeconds);
            Assert.Equal(3, save.MapsFullyCleared);
            Assert.Equal(4242, save.MapGeneratorSeed);
            Assert.Equal(12f, save.SaveBonusPoints);
            Assert.Equal(new[] { "map02_lobby", "map05_chemical" }, save.GetMapList());
            Assert.True(save.IsSaveDataAvailable);
            SaveFile.GameSaveData run1 = save.GetSaveData();
            Assert.Equal((4, 5, 6, 7, 8), (run1.PlayerHP, run1.PurpleAmmo, run1.RedAmmo, run1.OrangeAmmo, run1.GreenAmmo));
            Assert.Equal(((ushort)SaveFile.WeaponUnlockFlags.SMG, (ushort)SaveFile.WeaponUnlockFlags.Railgun, (ushort)SaveFile.WeaponUnlockFlags.PlasmaPistol),
                (run1.LeftHandGun, run1.RightHandGun, run1.StoredGun));
            Assert.Equal((GlobalGameInfo.Difficulty.Hard, 31, 2, 1, "map03_distribution", Mutator.ExtraArms),
                (run1.SavedDifficulty, (int)run1.Kills, (int)run1.HitsTaken, (int)run1.Loop, run1.NextMapName, run1.SavedMutator));
            Assert.Equal(new ushort[] { (ushort)SaveFile.WeaponUnlockFlags.GrenadePistol }, run1.ExtraStoredGuns);
            Assert.Equal((1, 1), (run1.BlueWeaponTouched, run1.MinigunTouched));
            Assert.Equal(1, save.TimesDied());
            // Load submits what was earned again: one completion gives the sewer map's achievement.
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_SEWERS", out bool sewers) && sewers);
            Assert.Empty(Engine.Exceptions);
            Engine.Quit();

            // The death count is the last chunk: cut into it, the file keeps what came before.
            string file = run.GameFile("_2.sav");
            byte[] bytes = File.ReadAllBytes(file);
            // bytes[..^1] is every byte but the last, so the file ends one byte short, inside the
            // death count.
            File.WriteAllBytes(file, bytes[..^1]);
            run.Boot();
            save = run.Game.GameSaveFile;
            // The game still reaches its start area with the short file.
            Assert.NotNull(GameObject.Find("StartArea"));
            Assert.Equal(2, save.GetKills(SaveFile.EnemyIDCode.BlueGuard));
            // The cut chunk reads as no deaths, while the kills read before it stay at 2.
            Assert.Equal(0, save.TimesDied());
            // Two new deaths and a quit write a whole file again; the next boot reads them back
            // with the kills unchanged.
            save.AddToDeathCount();
            save.AddToDeathCount();
            Assert.Empty(Engine.Exceptions);
            Engine.Quit();

            run.Boot();
            Assert.Equal(2, run.Game.GameSaveFile.TimesDied());
            Assert.Equal(2, run.Game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueGuard));
            Assert.Empty(Engine.Exceptions);
        }
    }
    static GameObject WeaponDrop(GameController game, string name)
    {
        // The drop is looked up by name among the unlockable weapons first, so repeated calls
        // return the same object. Only a missing drop is made from its prefab and put at the end
        // of a new array.
        GameObject drop = Array.Find(game.UnlockableWeapons, w => w.name == name);
        if (drop == null)
        {
            drop = Engine.CreatePrefab(name);
            game.UnlockableWeapons = game.UnlockableWeapons.Append(drop).ToArray();
        }
        return drop;
    }

    [Fact]
    public void AKillInPlayCountsAndItsUnlockShowsRebuildsTheWeaponListAndQueuesTheAchievement()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // Everything but NoWeapon, AssaultRifle and Minigun is unlocked, which leaves the
            // rifle's unlock to be earned in play.
            foreach (SaveFile.WeaponUnlockFlags weapon in Enum.GetValues<SaveFile.WeaponUnlockFlags>())
            {
                if (weapon != SaveFile.WeaponUnlockFlags.NoWeapon && weapon != SaveFile.WeaponUnlockFlags.AssaultRifle && weapon != SaveFile.WeaponUnlockFlags.Minigun)
                {
                    run.Game.GameSaveFile.SetUnlocked(weapon);
                }
            }
            // Forty-nine guard kills leave the count one short of 50.
            for (int i = 0; i < 49; i++)
            {
                run.Game.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueGuard);
            }
            Engine.Quit();

            // A fresh game controller is built in the base scene. After 3 frames its base weapons
            // hold the unlocked bouncer once and not the still locked rifle.
            GameController game = BaseScene.Build();
            GameObject rifle = WeaponDrop(game, "AssaultRifleWeaponDrop");
            GameObject bouncer = WeaponDrop(game, "BouncerWeaponDrop");
            Engine.Frames(3);
            Assert.DoesNotContain(rifle, game.BaseWeapons);
            Assert.Single(game.BaseWeapons, bouncer);

            // A guard of a generated level (the others wait out of play), shot dead by the player's plasma pistol
            // from before it.
            MapBase map = EnemyTests.Level(game, "map01_sewers");
            Damageable health = map.Enemies.First(e => e.name == "Soldier(Clone)" && EnemyTests.Turn(e.gameObject, 3f) > 2f);
            health.gameObject.SetActive(true);
            // The player is placed 2 units in front of the guard, on the side it faces.
            EnemyTests.GoTo(game, health.transform.position + health.transform.forward * 2f);
            Kit.Fire(health, 1f);

            List<string> shown = new List<string>();
            // Over 600 frames, each distinct message ending in Unlocked is collected in the order
            // it first shows. A message stays up for many frames, so the Contains check keeps it
            // only once.
            for (int frame = 0; frame < 600; frame++)
            {
                Engine.Frame();
                string text = game.MessageSystem.MainText.DisplayText;
                if (game.MessageSystem.gameObject.activeSelf && text.EndsWith("Unlocked") && !shown.Contains(text))
                {
                    shown.Add(text);
                }
            }
            Assert.True(health.IsDead());
            // The one kill makes 49 + 1 = 50 guard kills, which brings both unlocks shown, the
            // mutator first, and gives the pistol its first kill.
            Assert.Equal(50, game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueGuard));
            Assert.Equal(1, game.GameSaveFile.GetKills(SaveFile.WeaponUnlockFlags.PlasmaPistol));
            Assert.True(game.GameSaveFile.IsUnlocked(SaveFile.WeaponUnlockFlags.AssaultRifle));
            Assert.Equal(new[] { "Gun Magnet Mutator Unlocked", "Assault Rifle Unlocked" }, shown);
            // The rebuilt list now holds the rifle once and still holds the bouncer only once.
            Assert.Single(game.BaseWeapons, rifle);
            Assert.Single(game.BaseWeapons, bouncer);
            // The all guns achievement is queued even though this test never set Minigun unlocked.
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_ALLGUNS", out bool allGuns) && allGuns);
            Assert.Empty(Engine.Exceptions);
            // The kill by the pistol is in the progress file when the game starts again.
            Engine.Quit();
            // Boot returns the game controller, so the new run's progress can be read at once.
            Assert.Equal(1, run.Boot().GameSaveFile.GetKills(SaveFile.WeaponUnlockFlags.PlasmaPistol));
        }
    }
    [Fact]
    public void SaveDataCreatorInASceneFillsTheProgressFileWithItsSampleProgress()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // The creator only has to exist in a scene; two frames let it fill in the progress
            // that the quit then writes.
            new GameObject("SaveDataCreator").AddComponent<SaveDataCreator>();
            Engine.Frames(2);
            Engine.Quit();

            run.Boot();
            SaveFile save = run.Game.GameSaveFile;
            foreach (SaveFile.WeaponUnlockFlags weapon in Enum.GetValues<SaveFile.WeaponUnlockFlags>())
            {
                // The sample weapons are all but NoWeapon and Minigun. Each has 99 kills and is
                // unlocked, except DartGun, which has kills but stays locked.
                bool sample = weapon != SaveFile.WeaponUnlockFlags.NoWeapon && weapon != SaveFile.WeaponUnlockFlags.Minigun;
                Assert.True(save.IsUnlocked(weapon) == (sample && weapon != SaveFile.WeaponUnlockFlags.DartGun), weapon.ToString());
                Assert.Equal(sample ? 99 : 0, save.GetKills(weapon));
            }
            foreach (Mutator mutator in Enum.GetValues<Mutator>())
            {
                // Every mutator but None is unlocked at progress 3, and every enemy has 99 kills.
                if (mutator != Mutator.None)
                {
                    Assert.True(save.IsUnlocked(SaveFile.MutatorFlagFromMutator(mutator)), mutator.ToString());
                    Assert.Equal(3, save.GetMutatorProgress(SaveFile.MutatorFlagFromMutator(mutator)));
                }
            }
            foreach (SaveFile.EnemyIDCode enemy in Enum.GetValues<SaveFile.EnemyIDCode>())
            {
                Assert.Equal(99, save.GetKills(enemy));
            }
            // One completion, ten deaths and 99 burgers eaten.
            Assert.Equal((1, 10, 99), ((int)save.TimesCompleted(), (int)save.TimesDied(), (int)save.NumberBurgersEaten));
            Assert.True(save.SpicyUnlocked && save.ChallengeModeUnlocked);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
