/*
 * Tests the setup room and the wrist menu by acting as the player. Player shoots real bullets at
 * setup icons, points the right controller at menu entries, and pulls the trigger.
 * BootInHeadquarters boots twice, setting SetupComplete between the two boots, so that the second
 * start lands in headquarters with the wrist raised and the fade done. The open menu is always the
 * first child of MenuAnchor, and entries are found by name under it. The tests check the settings
 * objects, the live effects such as volume and hand roles, and the lines written to config_2.cfg
 * after a quit.
 */
using System.IO;
using UnityEngine;
using Valve.VR;
using Xunit;

public class MenuTests
{
    // The player's side: a bullet fired as GunController fires one, and the hands moved by tracking.
    static class Player
    {
        public static void Shoot(string target)
        {
            GameObject icon = GameObject.Find(target);
            GameObject prefab = Engine.CreatePrefab("Bullet");
            // Gravity is off so the bullet flies straight along +z into the icon. BulletController
            // handles the hit.
            prefab.AddComponent<Rigidbody>().useGravity = false;
            prefab.AddComponent<BulletController>();
            GameObject bullet = Object.Instantiate(prefab);
            // Starts 1 unit in front of the icon, moving at 50 units per second. Six frames cross
            // that gap as long as each frame lasts at least 1/300 of a second.
            bullet.transform.position = icon.transform.position - Vector3.forward;
            bullet.transform.forward = Vector3.forward;
            bullet.GetComponent<Rigidbody>().velocity = Vector3.forward * 50f;
            Engine.Frames(6);
        }

        // Boots into headquarters (setup done), raises the left wrist in front of the eyes and lets the map
        // fade in (a restart pressed while a fade runs is ignored).
        public static void BootInHeadquarters(GameRun run)
        {
            run.Boot();
            // Set in the first run, then the engine quits and boots again, so the second start
            // sees setup as complete and opens in headquarters.
            run.Game.GameSettings.SetupComplete = true;
            Engine.Quit();
            run.Boot();
            // This position brings the left wrist before the eyes, which is where the ready button
            // becomes pressable.
            run.Game.LeftController.transform.position = new Vector3(0f, -0.4f, 0.3f);
            Engine.Frames(10);
            // Waits up to 300 frames for the map fade to end.
            for (int i = 0; i < 300 && run.Game.MapFaderController.IsFading; i++)
            {
                Engine.Frame();
            }
        }

        public static GameObject Menu
        {
            get
            {
                Transform anchor = GameObject.Find("MenuAnchor").transform;
                // Null when nothing is attached to the anchor, which is how the tests detect a
                // closed menu.
                return anchor.childCount > 0 ? anchor.GetChild(0).gameObject : null;
            }
        }

        // Moves the right index finger to the object (a menu entry: one letter into its text).
        public static void Point(GameObject target)
        {
            GlobalGameInfo.Instance.GameControllerInstance.RightController.transform.position = target.transform.position + target.transform.right * 0.01f;
            // One frame lets the hand's pointing and hover state update before any assert or
            // press.
            Engine.Frame();
        }

        public static void PressOn(GameObject target)
        {
            Point(target);
            // The trigger is held for one frame and then released. The three frames after the
            // release let the chosen entry act, for example by swapping submenus.
            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, true);
            Engine.Frame();
            SteamVR_Actions.default_Fire.SetState(SteamVR_Input_Sources.RightHand, false);
            Engine.Frames(3);
        }

        public static GameObject Entry(string name)
        {
            // Looks only under the current menu, so the name must belong to the open submenu.
            return Menu.transform.Find(name).gameObject;
        }
    }

    [Fact]
    public void ShootingTheSetupIconsPicksTheSettingsAndYesSavesThemAndLeavesForHeadquarters()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Settings settings = run.Game.GameSettings;
            // A fresh run defaults to the Index headset and shows only that headset's controller
            // model.
            Assert.Equal(Settings.HeadMountedDisplay.Index, settings.HMD);
            Assert.NotNull(run.Game.LeftController.transform.Find("ModelIndex"));
            Assert.Null(run.Game.LeftController.transform.Find("ModelVive"));
            // The wrist menu stays closed in the setup room, even when the player looks at it.
            run.Game.LeftController.transform.position = new Vector3(0f, -0.4f, 0.3f);
            Engine.Frames(10);
            Assert.NotNull(GameObject.Find("ButtonNotReady"));
            Assert.Null(GameObject.Find("ButtonReady"));

            // Each shot icon sets one setting: Vive headset, left hand, front-facing tracking,
            // teleport movement, and left-hand snap turning.
            foreach (string icon in new[] { "ViveIconController", "LeftHandIconController", "FontfacingIconController", "TeleportIconController", "TurningIconLeft" })
            {
                Player.Shoot(icon);
            }
            Assert.Equal(Settings.HeadMountedDisplay.Vive, settings.HMD);
            Assert.Equal(Settings.Handedness.Left, settings.DominantHand);
            Assert.Equal(Settings.Tracking.Frontfacing, settings.TrackingSolution);
            Assert.Equal(Settings.MovementStyle.Teleport, settings.PreferredMovementStyle);
            Assert.Equal(Settings.SnapTurningMode.LeftHandRotates, settings.CurrentSnapTurningMode);
            // The headset marker moves to the chosen icon, placed 0.01 in front of it on z.
            Assert.Equal(GameObject.Find("ViveIconController").transform.position + new Vector3(0, 0, -0.01f), GameObject.Find("HMDMarker").transform.position);
            Assert.Equal("Vive", GameObject.Find("HMDText").GetComponent<ASCIIText>().DisplayText);
            // Left-handed and front-facing: the left hand turns, the right hand walks.
            Assert.True(run.Game.LeftController.transform.Find("Rotator").gameObject.activeSelf);
            Assert.False(run.Game.LeftController.transform.Find("Locomoter").gameObject.activeSelf);
            Assert.True(run.Game.RightController.transform.Find("Locomoter").gameObject.activeSelf);
            Assert.False(run.Game.RightController.transform.Find("Rotator").gameObject.activeSelf);

            // Done brings up No and Yes. Shooting No hides Yes again, and Done must be shot once
            // more before Yes can confirm.
            Player.Shoot("DoneIcon");
            Assert.NotNull(GameObject.Find("NoIcon"));
            Player.Shoot("NoIcon");
            Assert.Null(GameObject.Find("YesIcon"));
            Player.Shoot("DoneIcon");
            InventoryManager inventory = run.Game.player.Inventory;
            // Ammo is changed before confirming so the test can check that Yes resets it to the
            // starting amount.
            inventory.SetAmmo(AmmoType.Red, 25);
            Player.Shoot("YesIcon");
            Assert.Equal(inventory.StartAmmo(AmmoType.Red), inventory.NumRedAmmo);
            Assert.NotNull(GameObject.Find("Headquarters"));
            Assert.Null(GameObject.Find("StartArea"));
            // The settings are written to config_2.cfg and checked as lines such as "HMD Vive".
            string config = File.ReadAllText(run.GameFile("config_2.cfg"));
            Assert.Contains("setup_complete True", config);
            Assert.Contains("HMD Vive", config);
            Assert.Contains("Handedness Left", config);

            // The next start shows the chosen headset's controllers only.
            Engine.Quit();
            // After the reboot, only the Vive model is present, read from the saved setting.
            run.Boot();
            Assert.NotNull(run.Game.LeftController.transform.Find("ModelVive"));
            Assert.Null(run.Game.LeftController.transform.Find("ModelIndex"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheWristButtonOpensTheMenuAndThePointingHandSelectsEntriesAndSwitchesSubmenus()
    {
        using (GameRun run = new GameRun())
        {
            Player.BootInHeadquarters(run);
            GameObject button = GameObject.Find("ButtonReady");
            Assert.Equal(21, button.layer);
            Assert.Null(GameObject.Find("ButtonNotReady"));

            // Opening the menu is recorded in the save file. The tutorial test relies on that
            // flag.
            Player.PressOn(button);
            Assert.Equal("Menu(Clone)", Player.Menu.name);
            Assert.True(run.Game.GameSaveFile.HasOpenedMenu());

            GameObject audio = Player.Entry("Audio");
            // Pointing at an entry shows its tool tip on the right hand and switches its material
            // to the selected one. Pointing elsewhere switches it back.
            Player.Point(audio);
            ASCIIText toolTip = run.Game.RightController.transform.Find("ToolTip").GetComponent<ASCIIText>();
            Assert.Equal("Audio menu", toolTip.DisplayText);
            Assert.Equal("MenuTextSelected", audio.GetComponent<MeshRenderer>().sharedMaterial.name);
            Player.Point(Player.Entry("Game"));
            Assert.Equal("MenuTextNormal", audio.GetComponent<MeshRenderer>().sharedMaterial.name);

            Player.PressOn(Player.Entry("Game"));
            Assert.Equal("GameMenu(Clone)", Player.Menu.name);
            // A submenu replaces the main menu under the anchor, so only one menu is present at a
            // time.
            Assert.Equal(1, GameObject.Find("MenuAnchor").transform.childCount);
            Assert.False(Player.Entry("ConfirmRestart").activeSelf);
            // The first press on Restart only shows the confirm entry, and a second press hides it
            // again.
            Player.PressOn(Player.Entry("Restart"));
            Assert.True(Player.Entry("ConfirmRestart").activeSelf);
            Player.PressOn(Player.Entry("Restart"));
            Assert.False(Player.Entry("ConfirmRestart").activeSelf);

            Player.PressOn(Player.Entry("Back"));
            Assert.Equal("Menu(Clone)", Player.Menu.name);
            // Pressing the wrist button while the menu is open closes it.
            Player.PressOn(button);
            Assert.Null(Player.Menu);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void EachOptionEntryCyclesItsSettingAppliesItAndTheConfigFileKeepsIt()
    {
        using (GameRun run = new GameRun())
        {
            Player.BootInHeadquarters(run);
            MapBase sewers = LevelTests.Enter("map01_sewers");
            // The map's enemies are put down first (while one is alert the wrist menu stays shut).
            LevelTests.KillAll(sewers);
            AudioSource music = sewers.GetComponent<AudioSource>();
            // Compares to three decimals. Music starts at 0.3 here, and the Audio entries below
            // take it to 0.
            Assert.Equal(0.3f, music.volume, 3);
            Player.PressOn(GameObject.Find("ButtonReady"));
            // Each row starts with a submenu name, followed by its entries. An entry is written
            // either as "Name value" or as "Name:config line". The part before the first space or
            // colon is the entry's name, and the text after the colon, or the whole string when
            // there is none, is the expected config line.
            string[][] menus = {
                new[] { "Game", "HMD WMR", "Handedness Left", "Tracking Frontfacing", "Gore False", "HoveringGuns:GunsFloat False",
                    "DisableNeedles:NoNeedles True", "BowAimGuide:ArrowGuideSettings AlwaysOff", "DoubleTapDrop True", "DoubleTapSensitivity Slow" },
                new[] { "Movement", "MovementStyle:Movement Teleport", "MovementBase HeadsetBased", "MovementSmoothing False",
                    "ComfortMode False", "FixedSpeed:FixedMovementSpeed False", "ToggleRun:ToggleSprintMode True", "TeleportType:DashMode True",
                    "SwapThumbsticks:SwapThumbpads True", "FrontArrow:FrontFacingArrowEnabled True" },
                new[] { "Turning", "SnapTurningMode LeftHandRotates", "TurnAngle:SnapTurnAmount 60", "RotationSmoothing:FrontFacingRotationMode SteppedSmooth" },
                new[] { "Audio", "MasterVolume 0", "MusicVolume 0" },
                new[] { "Performance", "TargetFramerate 80", "AdaptiveQualityEnabled:ValveAdaptiveQualityEnabled False",
                    "AdaptiveQualityLevel:ValveCameraMaxRenderTarget 1", "MSAA:ValveMSAAEnabled False" } };
            foreach (string[] menu in menus)
            {
                Player.PressOn(Player.Entry(menu[0]));
                for (int i = 1; i < menu.Length; i++)
                {
                    // For "HoveringGuns:GunsFloat False" this yields "HoveringGuns", and for "HMD
                    // WMR" it yields "HMD".
                    string entry = menu[i].Split(' ', ':')[0];
                    string before = Player.Entry(entry).GetComponent<MenuOption>().DisplayText;
                    Player.PressOn(Player.Entry(entry));
                    // A single press must change the shown value. The expected config values are
                    // therefore what one press produces from each default.
                    Assert.NotEqual(before, Player.Entry(entry).GetComponent<MenuOption>().DisplayText);
                }
                Player.PressOn(Player.Entry("Back"));
            }

            // Applied at once: listener volume, the map's music, frame rate, the headset camera's quality.
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0f, music.volume);
            // The TargetFramerate entry shows up in Time.captureFramerate.
            Assert.Equal(80, Time.captureFramerate);
            ValveCamera camera = run.Game.MainCamera.GetComponent<ValveCamera>();
            Assert.False(camera.m_adaptiveQualityEnabled);
            Assert.Equal(1, camera.m_maxRenderTargetScale);
            Assert.Equal(0, camera.m_MSAALevel);
            // Left-handed, front-facing, thumbsticks swapped: the left hand walks, the right hand turns.
            Assert.True(run.Game.LeftController.transform.Find("Locomoter").gameObject.activeSelf);
            Assert.False(run.Game.LeftController.transform.Find("Rotator").gameObject.activeSelf);
            Assert.True(run.Game.RightController.transform.Find("Rotator").gameObject.activeSelf);
            Assert.False(run.Game.RightController.transform.Find("Locomoter").gameObject.activeSelf);

            // Quitting writes the config. Each expected line must then appear as a whole line in
            // the file.
            Engine.Quit();
            string[] config = File.ReadAllLines(run.GameFile("config_2.cfg"));
            foreach (string[] menu in menus)
            {
                for (int i = 1; i < menu.Length; i++)
                {
                    // The expected line is the text after the first colon. For an entry without a
                    // colon, IndexOf returns -1 and the whole string is used.
                    Assert.Contains(menu[i].Substring(menu[i].IndexOf(':') + 1), config);
                }
            }
            Assert.Empty(Engine.Exceptions);
        }
    }

    static bool Hint(string name)
    {
        // A hint counts as shown when its renderer is enabled. The object must exist; otherwise
        // Find returns null and this throws.
        return GameObject.Find(name).GetComponent<Renderer>().enabled;
    }

    // The watch hand takes the cheese from the difficulty table (and puts it back), then returns before the eyes.
    static void HoldInLeftHand(bool hold)
    {
        Transform left = GlobalGameInfo.Instance.GameControllerInstance.LeftController.transform;
        // Away from the eyes the watch's button goes, so the hand no longer points at it.
        left.position = GameObject.Find("Cheese(Clone)").transform.position;
        // Ten frames let the hand reach the cheese before the grab state changes.
        Engine.Frames(10);
        SteamVR_Actions.default_Grab.SetState(SteamVR_Input_Sources.LeftHand, hold);
        Engine.Frames(2);
        if (!hold)
        {
            left.position = new Vector3(0f, -0.4f, 0.3f);
            // After letting go, the hand returns before the eyes and waits 150 frames, so the
            // wrist button is usable again.
            Engine.Frames(150);
        }
    }

    [Fact]
    public void MenuActionsResetTutorialsRestartToHeadquartersAndResetEverything()
    {
        using (GameRun run = new GameRun())
        {
            Player.BootInHeadquarters(run);
            GameController game = run.Game;
            InventoryManager inventory = game.player.Inventory;
            // The hints: the wrist menu hint on the empty watch hand, and with both hands empty the left hand's teleport
            // hint (not the right's); holding something, the menu hint after ten teleports; once the menu was opened,
            // none; after the reset, the left hand's teleport hint again.
            Assert.True(Hint("WristMenuHint"));
            Assert.True(Hint("TeleportHint") && !Hint("HandTeleportHint"));
            for (int i = 0; i < 10; i++)
            {
                // Ten teleports are recorded so that holding something brings up the menu hint
                // instead of the teleport hint.
                game.GameSaveFile.AddToTeleportCount();
            }
            HoldInLeftHand(true);
            Assert.True(Hint("MenuHint") && !Hint("TeleportHint"));
            HoldInLeftHand(false);
            Player.PressOn(GameObject.Find("ButtonReady"));
            Player.PressOn(Player.Entry("Game"));
            Assert.True(game.GameSaveFile.HasOpenedMenu());
            Assert.Null(GameObject.Find("WristMenuHint"));

            Player.PressOn(Player.Entry("Reset tutorials"));
            // Resetting tutorials clears both the opened-menu flag and the teleport count, so
            // holding something shows the teleport hint again.
            Assert.False(game.GameSaveFile.HasOpenedMenu());
            Assert.Equal(0, game.GameSaveFile.TimesTeleported());
            Assert.Equal("Tutorials Reset!", Player.Entry("Reset tutorials").GetComponent<MenuOption>().DisplayText);
            Assert.True(Hint("TeleportHint") && !Hint("HandTeleportHint"));
            HoldInLeftHand(true);
            Assert.True(Hint("TeleportHint") && !Hint("MenuHint"));
            HoldInLeftHand(false);
            Player.PressOn(GameObject.Find("ButtonReady"));
            Player.PressOn(Player.Entry("Game"));

            // Loop and ammo are changed first so the restart can be seen resetting both.
            game.Loop = 3;
            inventory.SetAmmo(AmmoType.Red, 25);
            GameObject headquarters = GameObject.Find("Headquarters");
            Player.PressOn(Player.Entry("Restart"));
            Player.PressOn(Player.Entry("ConfirmRestart"));
            Assert.True(game.MapFaderController.IsFading);
            // The fade out, then headquarters load again and fade in.
            Engine.Frames(150);
            Assert.False(game.MapFaderController.IsFading);
            // Unity's overloaded equality reports a destroyed object as null, so this shows the
            // old headquarters object is gone.
            Assert.True(headquarters == null);
            Assert.NotNull(GameObject.Find("Headquarters"));
            Assert.Equal(0, game.Loop);
            Assert.Equal(inventory.StartAmmo(AmmoType.Red), inventory.NumRedAmmo);

            // From a generated map, with a save pending (the save lever pulled): the run's score goes to
            // the board, no run is saved, and the player is back in headquarters.
            MapBase map = LevelTests.Enter("map01_sewers");
            // The map's enemies are put down first (while one is alert the wrist menu stays shut).
            LevelTests.KillAll(map);
            Engine.Frames(90);
            int score = Mathf.RoundToInt(game.TotalScore);
            Assert.True(score > 0);
            // Marks a save as pending before the restart. The restart must discard it instead of
            // saving the run.
            game.TriggerSaveOnNextMapChange = true;
            // The confirm entry is already showing, because the earlier Restart press left it
            // open.
            Assert.True(Player.Entry("ConfirmRestart").activeSelf);
            Player.PressOn(Player.Entry("ConfirmRestart"));
            Engine.Frames(120);
            Assert.NotNull(GameObject.Find("Headquarters"));
            Assert.False(game.GameSaveFile.IsSaveDataAvailable);
            Assert.Contains("1.Player - " + score + " pts", LevelTests.Board());

            game.GameSettings.GoreEnabled = false;
            // Gore is turned off and save data is set, so the reset can be seen restoring the gore
            // default and clearing the save.
            game.GameSaveFile.SetSaveData(new SaveFile.GameSaveData { NextMapName = "map02_lobby" });
            Player.PressOn(Player.Entry("Reset everything"));
            Player.PressOn(Player.Entry("ConfirmResetEverything"));
            // Reset everything closes the menu, marks setup as not complete, and loads the setup
            // room in place of headquarters.
            Assert.Null(Player.Menu);
            Assert.True(game.GameSettings.GoreEnabled);
            Assert.False(game.GameSettings.SetupComplete);
            Assert.False(game.GameSaveFile.IsSaveDataAvailable);
            Assert.NotNull(GameObject.Find("StartArea"));
            Assert.Null(GameObject.Find("Headquarters"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
