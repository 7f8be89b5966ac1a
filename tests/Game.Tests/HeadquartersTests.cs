/*
 * Plays the headquarters and its side rooms through simulated VR input and checks what the scene,
 * the save file and the settings show. Each test opens a GameRun, boots into headquarters with
 * BootHQ, changes the save file or settings, then quits and boots again so the game reloads what
 * it wrote, and finally asserts that Engine.Exceptions is empty. Input goes through the right
 * controller's transform and the SteamVR boolean actions, with Engine frames run between each
 * change so the game sees a press and its release in separate frames. Step, Stand and Walk move
 * the player by moving the camera eye, and Walk waits for map changes. Scene objects are looked up
 * by name, so a renamed object makes the lookup return null and the test fail.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using Valve.VR;
using Xunit;

/// <summary>
/// The helpers are static and act on the right controller and on action states that outlive a test,
/// so every test resets those states through BootHQ before it gives input.
/// </summary>
public class HeadquartersTests
{
    // Boots once to write the settings with the setup done, then boots into the headquarters.
    static GameController BootHQ(GameRun run)
    {
        // The first boot has the setup still open, so it serves only to get a GameSettings to
        // change.
        run.Boot();
        run.Game.GameSettings.SetupComplete = true;
        // Quitting writes the settings to the run's folder; the second Boot reads them back and so
        // starts in headquarters.
        Engine.Quit();
        run.Boot();
        // The device's buttons start released (the actions keep their state from earlier runs).
        foreach (SteamVR_Action_Boolean action in new[] { SteamVR_Actions.default_Grab, SteamVR_Actions.default_Fire, SteamVR_Actions.default_ReleaseWeapon })
        {
            // Both hands are released; the left hand is named directly because Right only covers
            // the right.
            action.SetState(SteamVR_Input_Sources.LeftHand, false);
            action.SetState(Right, false);
        }
        // One frame lets the game read the released states before the headquarters check and
        // before any test input.
        Engine.Frame();
        Assert.NotNull(GameObject.Find("Headquarters"));
        return run.Game;
    }

    /// <summary>
    /// Every helper input goes to the right hand; the tests that grab with the left hand set its
    /// state themselves.
    /// </summary>
    const SteamVR_Input_Sources Right = SteamVR_Input_Sources.RightHand;

    static Transform Hand
    {
        // Moving this transform is how the tests move the pointing hand.
        get { return GlobalGameInfo.Instance.RightController.transform; }
    }

    /// <summary>
    /// The state change and one frame go together, so two calls in a row give the game a press
    /// frame and then a release frame.
    /// </summary>
    static void Hold(SteamVR_Action_Boolean action, bool down)
    {
        action.SetState(Right, down);
        Engine.Frame();
    }

    // The pointing hand touches the button and pulls the trigger.
    static void Press(string button)
    {
        // The hand is put on the button and given two frames to register the touch before the
        // trigger is pulled.
        Hand.position = GameObject.Find(button).transform.position;
        Engine.Frames(2);
        Hold(SteamVR_Actions.default_Fire, true);
        Hold(SteamVR_Actions.default_Fire, false);
        // Moving the hand to (0, 1, 0) takes it off the button, so a second Press on the same
        // button is a fresh touch.
        Hand.position = new Vector3(0f, 1f, 0f);
        // Thirty frames let the press finish its effect (display change, vending or lever-driven
        // state) before the caller asserts.
        Engine.Frames(30);
    }

    // Grabs the lever's handle and swings it about the lever's x axis, towards its panel's back to engage it, back up to release it.
    static void PullLever(string lever, bool engage)
    {
        Transform pivot = GameObject.Find(lever).transform;
        Hand.position = GameObject.Find(lever + "Handle").transform.position;
        Engine.Frames(2);
        // The handle is grabbed at its own position, which at step 0 is 0.3 above the pivot along
        // the parent's up.
        Hold(SteamVR_Actions.default_Grab, true);
        for (int step = 0; step <= 8; step++)
        {
            // Engaging runs the angle 0°, -10° ... -80°; releasing runs -80° ... 0°, so the two
            // calls are mirror paths. At -80° the hand sits at 0.3 × (0.17 up − 0.98 forward),
            // almost straight towards the panel's back.
            float angle = (engage ? -step : step - 8) * 10f * Mathf.Deg2Rad;
            // The offset uses the parent's axes rather than the lever's own, which turn as the
            // lever swings, so the path is a fixed arc of radius 0.3.
            Hand.position = pivot.position + 0.3f * (pivot.parent.up * Mathf.Cos(angle) + pivot.parent.forward * Mathf.Sin(angle));
            // Two frames per step give the lever physics time to follow the hand along the nine
            // positions.
            Engine.Frames(2);
        }
        Hold(SteamVR_Actions.default_Grab, false);
        Hand.position = new Vector3(0f, 1f, 0f);
        Engine.Frames(2);
    }

    static GameObject Copy(string name)
    {
        // Spawned copies carry Unity's "(Clone)" suffix; null means no copy is in the scene, which
        // the tests use to check that a food is absent.
        return GameObject.Find(name + "(Clone)");
    }

    [Fact]
    public void EatingADifficultyFoodSetsDifficultyAndMaxHealth()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = BootHQ(run);
            Damageable player = game.player.GetComponent<Damageable>();
            // Before the spicy unlock neither the spicy sign nor the hot sauce copy exists.
            Assert.Null(GameObject.Find("SpicySign"));
            Assert.Null(Copy("HotSauce"));

            // Putting the food at the mouth is how it is eaten; three frames let the eat and its
            // effects land.
            Copy("Cheese").transform.position = game.player.MouthTransform.position;
            Engine.Frames(3);
            // Eating sets both the current difficulty and the preferred one kept in the settings.
            Assert.Equal(GlobalGameInfo.Difficulty.Easy, GlobalGameInfo.Instance.GetDifficulty());
            Assert.Equal(GlobalGameInfo.Difficulty.Easy, game.GameSettings.PreferredDifficulty);
            Assert.Equal(5, player.MaxHealth);
            Assert.Equal(5, player.GetCurrentHealth());
            Assert.True(GameObject.Find("EasySign").GetComponent<Renderer>().enabled);
            Assert.False(GameObject.Find("HardSign").GetComponent<Renderer>().enabled);

            // The mutator is set before the chili, so the hard maximum of 4 is read with Old
            // Schooler active; the vending test shows Old Schooler adding one to the maximum.
            game.GameSettings.ActiveMutator = Mutator.OldSchooler;
            Copy("Chili").transform.position = game.player.MouthTransform.position;
            Engine.Frames(3);
            Assert.Equal(GlobalGameInfo.Difficulty.Hard, game.GameSettings.PreferredDifficulty);
            Assert.Equal(4, player.MaxHealth);

            // Once unlocked, the spicy sign and food are out; the preferred difficulty comes back on the next start.
            game.GameSaveFile.SetSpicyUnlocked();
            // The mutator is cleared before quitting, so the spicy maximum of 3 is read without
            // it.
            game.GameSettings.ActiveMutator = Mutator.None;
            Engine.Quit();
            game = run.Boot();
            // After the reboot the difficulty comes from the preferred one saved by the chili, not
            // the default.
            Assert.Equal(GlobalGameInfo.Difficulty.Hard, GlobalGameInfo.Instance.GetDifficulty());
            Assert.True(GameObject.Find("HardSign").GetComponent<Renderer>().enabled);
            Assert.NotNull(GameObject.Find("SpicySign"));
            Copy("HotSauce").transform.position = game.player.MouthTransform.position;
            Engine.Frames(3);
            Assert.Equal(GlobalGameInfo.Difficulty.Spicy, GlobalGameInfo.Instance.GetDifficulty());
            // The player is fetched again because the reboot made a new player; the earlier
            // reference belongs to the old scene.
            Assert.Equal(3, game.player.GetComponent<Damageable>().MaxHealth);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static string Description(string trophy)
    {
        // The text is searched among inactive children too, since the description may be hidden
        // until shown.
        return GameObject.Find(trophy).GetComponentInChildren<ASCIIText>(true).DisplayText;
    }

    static string MaterialOf(string name)
    {
        // The material name is how the rank is read: Grey, Silver or Gold in these tests.
        return GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.name;
    }

    // Every trophy class stands on the shelf (a trophy per mutator), shows its rank from the progress file and
    // counts in the pie: 24 ranked trophies weigh 4 each, the 2 plain ones 1.
    [Fact]
    public void TrophyRoomShowsTheProgressFileAndOpensTheMinigunCabinetAtFullCompletion()
    {
        using (GameRun run = new GameRun())
        {
            SaveFile save = BootHQ(run).GameSaveFile;
            // The revolver must be unlocked for its trophy and icon to show anything but locked.
            save.SetUnlocked(SaveFile.WeaponUnlockFlags.Revolver);
            // 150 kills each for the revolver and the blue guard put both trophies at Silver after
            // the reboot.
            for (int i = 0; i < 150; i++)
            {
                save.AddKill(SaveFile.WeaponUnlockFlags.Revolver);
                save.AddKill(SaveFile.EnemyIDCode.BlueGuard);
            }
            Engine.Quit();
            save = run.Boot().GameSaveFile;
            Assert.Equal("REVOLVER KILLS: 150Ö", Description("RevolverTrophy"));
            Assert.Equal("GUARDS DOWN: 150Ö", Description("GuardTrophy"));
            Assert.Equal("Silver", MaterialOf("RevolverTrophy"));
            Assert.Equal("Silver", MaterialOf("GuardTrophy"));
            // A trophy class with nothing counted yet is not placed as an object; it is still
            // listed among the StaticTrophy descriptions as locked.
            Assert.Null(GameObject.Find("DroneTrophy"));
            Assert.Equal("Grey", MaterialOf("OldSchoolerTrophy"));
            Assert.Contains("LOCKED: DroneTrophy", Object.FindObjectsOfType<StaticTrophy>().Select(t => t.DescriptionText));
            Assert.Equal("Revolver: UNLOCKED", GameObject.Find("RevolverUnlockIcon").GetComponent<ToolTipText>().Text);
            Assert.Equal("LOCKED", GameObject.Find("DartGunUnlockIcon").GetComponent<ToolTipText>().Text);
            // Revolver and guards 3 each, the three mutators open from the start 1 each: 9 of 98.
            Assert.Equal("9% # COMPLETION", GameObject.Find("PieText").GetComponent<ASCIIText>().DisplayText);
            Assert.NotNull(GameObject.Find("GlassCase"));
            // At this point the minigun is behind glass and can't be grabbed.
            Assert.True(GameObject.Find("Minigun").GetComponent<Grabbable>().Disabled);

            // 300 more rounds bring the revolver to 450 kills and give every enemy kind 300 (the
            // blue guard 450), which the later Gold check needs.
            for (int i = 0; i < 300; i++)
            {
                save.AddKill(SaveFile.WeaponUnlockFlags.Revolver);
                foreach (SaveFile.EnemyIDCode enemy in System.Enum.GetValues(typeof(SaveFile.EnemyIDCode)))
                {
                    save.AddKill(enemy);
                }
            }
            save.SetBurgersEaten(100);
            foreach (SaveFile.EndingFlags ending in System.Enum.GetValues(typeof(SaveFile.EndingFlags)))
            {
                save.SetEndingSeen(ending);
            }
            // The loop steps through the Mutator enum from GunMagnet to ExtraArms, so it relies on
            // those values being in order; each is unlocked and given progress 3.
            for (Mutator mutator = Mutator.GunMagnet; mutator <= Mutator.ExtraArms; mutator++)
            {
                save.SetUnlocked(SaveFile.MutatorFlagFromMutator(mutator));
                save.SetMutatorProgress(SaveFile.MutatorFlagFromMutator(mutator), 3);
            }
            save.SetSpicyUnlocked();
            save.ChallengeModeUnlocked = true;
            Engine.Quit();
            run.Boot();
            // Achievements go through the wrapper after the boot, so the shelf only counts them
            // once headquarters is rebuilt.
            foreach (AchievementWrapper.AchievementName achievement in System.Enum.GetValues(typeof(AchievementWrapper.AchievementName)))
            {
                AchievementWrapper.SubmitAchievementAsComplete(achievement);
            }
            // Going to the practice area and back loads headquarters again, so the shelf and pie
            // are built from the updated progress.
            Walk("PracticeDoor", "PracticeArea");
            Walk("PracticeExit", "Headquarters");
            StaticTrophy[] trophies = GameObject.Find("TrophyShelf").GetComponentsInChildren<StaticTrophy>();
            // 26 is the 24 ranked trophies plus the 2 plain ones.
            Assert.Equal(26, trophies.Length);
            Assert.All(trophies.OfType<RankedTrophy>(), t => Assert.Equal("Gold", t.GetComponent<Renderer>().sharedMaterial.name));
            Assert.Equal("ACHIEVEMENTS: 21", Description("AchievementTrophy"));
            Assert.Equal("100% # COMPLETION", GameObject.Find("PieText").GetComponent<ASCIIText>().DisplayText);
            // Full completion removes the glass case; the grab below checks that the minigun can
            // now be taken.
            Assert.Null(GameObject.Find("GlassCase"));

            // The hand takes the minigun out and fires it. Touching it keeps the run off the boards until headquarters
            // resets the run's stats.
            GameController game = run.Game;
            GameObject minigun = GameObject.Find("Minigun");
            Hand.position = minigun.transform.position;
            // One frame with the hand on the gun registers the touch before the grab is pressed.
            Engine.Frame();
            Hold(SteamVR_Actions.default_Grab, true);
            Assert.Same(minigun, game.player.Inventory.EquippedWeaponRight);
            Hold(SteamVR_Actions.default_Fire, true);
            // The trigger stays held for ten frames so at least one bullet is fired.
            Engine.Frames(10);
            Hold(SteamVR_Actions.default_Fire, false);
            // Shots are told apart by the weapon they came from, so any minigun bullet in the
            // scene proves the gun fired.
            Assert.Contains(Object.FindObjectsOfType<BulletController>(), b => b.FromWeapon == SaveFile.WeaponUnlockFlags.Minigun);
            Hold(SteamVR_Actions.default_Grab, false);
            Hold(SteamVR_Actions.default_ReleaseWeapon, true);
            // Releasing the weapon action empties the hand so it is free for the rest of the test.
            Hold(SteamVR_Actions.default_ReleaseWeapon, false);
            // Two maps and 100 seconds give the run a score to post.
            game.MapsCleared = 2;
            game.RunTime = 100f;
            Assert.True(game.MinigunTouched);
            game.player.UpdateLeaderboardsWithScore();
            // While MinigunTouched is set the score is kept off the leaderboard, so the board
            // stays empty.
            Assert.Empty(LevelTests.Board());
            // The return to headquarters clears MinigunTouched; the same score then reaches the
            // board.
            Walk("PracticeDoor", "PracticeArea");
            Walk("PracticeExit", "Headquarters");
            Assert.False(game.MinigunTouched);
            game.player.UpdateLeaderboardsWithScore();
            Assert.NotEmpty(LevelTests.Board());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ChallengeLeverAndSeedPanelSetTheRunOptionsAndTheSeedIsKept()
    {
        using (GameRun run = new GameRun())
        {
            // The challenge unlock only takes effect after the reboot, which is when the panel
            // appears.
            BootHQ(run).GameSaveFile.ChallengeModeUnlocked = true;
            Engine.Quit();
            GameController game = run.Boot();
            Assert.NotNull(GameObject.Find("ChallengePanel"));
            Assert.Null(GameObject.Find("BlueGunWallSegment"));

            // Engaging the challenge lever switches on the monthly challenge and brings up the
            // mutator disabler and its sign; releasing turns both back off.
            PullLever("ChallengeLever", true);
            Assert.True(game.MonthlyChallengeMode);
            Assert.NotNull(GameObject.Find("MutatorDisabler"));
            Assert.NotNull(GameObject.Find("DisabledSign"));
            PullLever("ChallengeLever", false);
            Assert.False(game.MonthlyChallengeMode);
            Assert.Null(GameObject.Find("MutatorDisabler"));

            // The seed buttons only exist once the seed lever is engaged.
            Assert.Null(GameObject.Find("Up1"));
            PullLever("SeedLever", true);
            Assert.True(game.RandomSeedEnabled);
            // Up1 is pressed twice and Down3 once. The assertions show Digit1 at C and Digit3 at
            // @, the character before A, with the untouched digits at A, giving ACA@.
            Press("Up1");
            Press("Up1");
            Press("Down3");
            Assert.Equal("C", GameObject.Find("Digit1").GetComponent<ASCIIText>().DisplayText);
            Assert.Equal("@", GameObject.Find("Digit3").GetComponent<ASCIIText>().DisplayText);
            Assert.Equal(TextToNumber.ConvertToSeedNumber("ACA@"), game.GameSettings.PreferredRandomSeed);
            // The chosen seed is both stored as the preferred seed and made the run's seed at
            // once.
            Assert.Equal(game.GameSettings.PreferredRandomSeed, game.RandomSeed);

            // The elevator takes the run, with the seed, to the first generated level.
            Step(new Vector3(0f, 0f, 8f));
            // The loop stops as soon as the first generated level is current, with at most 300
            // frames allowed; the assertion below reports a timeout.
            for (int i = 0; i < 300 && GlobalGameInfo.Instance.CurrentMapName != "map01_sewers"; i++)
            {
                Engine.Frame();
            }
            Engine.Frames(3);
            Assert.Equal("map01_sewers", GlobalGameInfo.Instance.CurrentMapName);
            Assert.True(game.RandomSeedEnabled);
            Assert.Equal(TextToNumber.ConvertToSeedNumber("ACA@"), game.RandomSeed);

            Engine.Quit();
            // Quitting writes the chosen seed in readable form to config_2.cfg, which GameFile
            // finds anywhere under the run's folder.
            Assert.Contains("random_seed ACA@", File.ReadAllText(run.GameFile("config_2.cfg")));
            game = run.Boot();
            // After a restart the seed option is off again, but the digits still show the stored
            // seed.
            Assert.False(game.RandomSeedEnabled);
            Assert.Equal("C", GameObject.Find("Digit1").GetComponent<ASCIIText>().DisplayText);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static string Effect()
    {
        // The mutator message is a child of the camera eye, so it follows the player's view.
        return GlobalGameInfo.Instance.VRCameraEye.transform.Find("MutatorEffect").GetComponentInChildren<ASCIIText>().DisplayText;
    }

    // The product the coil dropped: the display copies beside it have no Grabbable.
    static GameObject Vended(string name)
    {
        // Only direct children of the vending machine are searched.
        foreach (Transform item in GameObject.Find("VendingMachine").transform)
        {
            // Both checks are needed: the display copies share the clone name but have no
            // Grabbable.
            if (item.name == name + "(Clone)" && item.GetComponent<Grabbable>() != null)
            {
                // The first match wins; null is returned when the coil dropped nothing of that
                // name.
                return item.gameObject;
            }
        }
        return null;
    }

    // Takes the product from the tray and pulls the trigger: injects the syringe, or pops the popper.
    static void Use(GameObject product)
    {
        Hand.position = product.transform.position;
        Engine.Frames(2);
        Hold(SteamVR_Actions.default_Grab, true);
        // The trigger is pulled while the product is held; grab is released only after the
        // trigger, since the order is what uses the product.
        Hold(SteamVR_Actions.default_Fire, true);
        Hold(SteamVR_Actions.default_Fire, false);
        Hold(SteamVR_Actions.default_Grab, false);
    }

    [Fact]
    public void VendedMutatorSetsTheMutatorAndTheShowerRemovesIt()
    {
        using (GameRun run = new GameRun())
        {
            // The Old Schooler button appears only after this unlock and the reboot.
            BootHQ(run).GameSaveFile.SetUnlocked(SaveFile.MutatorUnlockFlags.OldSchooler);
            Engine.Quit();
            GameController game = run.Boot();
            Damageable player = game.player.GetComponent<Damageable>();
            int health = player.MaxHealth;
            Assert.Null(GameObject.Find("ButtonChaosCompound"));

            Press("ButtonOldSchooler");
            // Sixty frames let the coil drop the product into the tray.
            Engine.Frames(60);
            GameObject syringe = Vended("SyringeOldSchooler");
            Assert.NotNull(syringe);
            // The animator flag marks that the dropped product is a syringe.
            Assert.True(GameObject.Find("VendingMachine").GetComponent<Animator>().GetBool("HasSyringe"));
            Use(syringe);
            Assert.Equal(Mutator.OldSchooler, game.GameSettings.ActiveMutator);
            Assert.Equal("Mutation: # Old Schooler", Effect());
            // Old Schooler raises the maximum health by one over the value read before the
            // injection.
            Assert.Equal(health + 1, player.MaxHealth);

            Press("ShowerButton");
            // Standing at one unit below the disabler puts the eye 0.6 above it, since Step adds
            // 1.6.
            Stand(GameObject.Find("MutatorDisabler").transform.position - Vector3.up);
            Assert.Equal(Mutator.None, game.GameSettings.ActiveMutator);
            Assert.Equal("Mutations Removed", Effect());
            // Removing the mutator takes the extra point of health away again.
            Assert.Equal(health, player.MaxHealth);

            // With NoNeedles set the machine drops a popper instead of a syringe, and it sets the
            // same mutator.
            game.GameSettings.NoNeedles = true;
            Engine.Quit();
            game = run.Boot();
            Press("ButtonOldSchooler");
            Engine.Frames(60);
            // The syringe is gone, so the popper is the only Old Schooler product that can be
            // used.
            Assert.Null(Vended("SyringeOldSchooler"));
            Use(Vended("PopperOldSchooler"));
            Assert.Equal(Mutator.OldSchooler, game.GameSettings.ActiveMutator);
            Assert.Equal(health + 1, game.player.GetComponent<Damageable>().MaxHealth);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The player steps onto the floor spot: the head (the eye) goes above it and the body follows under the head.
    static void Step(Vector3 at)
    {
        // Only the eye moves; the floor spot's height is ignored beyond the 1.6 added here.
        GlobalGameInfo.Instance.VRCameraEye.transform.position = at + new Vector3(0f, 1.6f, 0f);
    }

    // The player steps to the spot and stays for a few physics steps.
    static void Stand(Vector3 at)
    {
        Step(at);
        // Fifteen frames let the body follow the head and any trigger volume react.
        Engine.Frames(15);
    }

    // The player walks into the volume and waits there until the next map is in.
    static void Walk(string volume, string map)
    {
        // Only the volume's x and z are used, so the player stands on the floor below it.
        Vector3 at = GameObject.Find(volume).transform.position;
        Step(new Vector3(at.x, 0f, at.z));
        // Map is null while a map is loading, so it is checked before its name; at most 600 frames
        // are waited.
        for (int i = 0; i < 600 && (GlobalGameInfo.Instance.Map == null || GlobalGameInfo.Instance.Map.name != map); i++)
        {
            Engine.Frame();
        }
        Assert.Equal(map, GlobalGameInfo.Instance.Map.name);
        // Three more frames let the new map finish its start before the caller asserts.
        Engine.Frames(3);
    }

    // Clears the generated level the way the player does (its enemies die), so its save corner shows.
    static void ClearLevel()
    {
        // All the map's enemies are killed at once; three frames let the level register that it is
        // cleared.
        LevelTests.KillAll(GlobalGameInfo.Instance.Map);
        Engine.Frames(3);
    }

    [Fact]
    public void SaveLeverStoresTheRunTheNextRunContinuesItAndTheDeleteLeverClearsIt()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = BootHQ(run);
            // With no saved run neither the saved-run sign nor the delete lever exists.
            Assert.Null(GameObject.Find("SavedRunSign"));
            Assert.Null(GameObject.Find("DeleteSaveLever"));

            // The door before the lift stays open while the player is at it.
            HQDoor door = Object.FindObjectsOfType<HQDoor>()[0];
            Stand(new Vector3(0f, 0f, 6f));
            Engine.Frames(60);
            // Standing at z = 6 for 15 + 60 frames opens the door and plays its open clip once.
            Assert.Equal(Animator.StringToHash("Open"), door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.Contains(door.OpenClip, door.DoorAudioSource.OneShots);
            Stand(Vector3.zero);
            Engine.Frames(120);
            // Moving back to the origin for 15 + 120 frames lets the door close.
            Assert.Equal(Animator.StringToHash("Closed"), door.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            Walk("HQElevator", "map01_sewers");
            // The save lever is not there until the level is cleared.
            Assert.Null(GameObject.Find("SaveLever"));

            Damageable player = game.player.GetComponent<Damageable>();
            // Health one below full, seven red rounds and loop 1 are values a fresh run would not
            // have, so the restore checks can tell them apart.
            player.ChangeHealth(-1);
            int health = player.GetCurrentHealth();
            game.player.Inventory.SetAmmo(AmmoType.Red, 7);
            game.Loop = 1;
            GameObject smg = Object.Instantiate(game.GetWeaponObject(SaveFile.WeaponUnlockFlags.SMG));
            // The SMG is put at the left controller, then the controller is put on the gun, so it
            // is in reach for the left-hand grab.
            smg.transform.position = game.LeftController.transform.position;
            Engine.Frame();
            game.LeftController.transform.position = smg.transform.position;
            Engine.Frames(2);
            SteamVR_Actions.default_Grab.SetState(SteamVR_Input_Sources.LeftHand, true);
            Engine.Frames(2);
            SteamVR_Actions.default_Grab.SetState(SteamVR_Input_Sources.LeftHand, false);
            // The SMG stays in the left hand after the grab is released, which is how it ends up
            // in the saved run.
            Assert.Same(smg, game.player.Inventory.EquippedWeaponLeft);
            ClearLevel();
            // Before the lever is pulled the lever's text shows that nothing will be saved.
            Assert.Equal("NO SAVE", Shown("SaveLeverText"));
            PullLever("SaveLever", true);
            // The lever only arms the save; it is written on the next map change.
            Assert.True(game.TriggerSaveOnNextMapChange);
            Stand(GameObject.Find("SaveSensor").transform.position - Vector3.up);
            // Standing under the save sensor raises the save sign above 1.3.
            Assert.True(GameObject.Find("SaveSign").transform.position.y > 1.3f);
            // Ninety frames let run time build up so the restored time can be compared.
            Engine.Frames(90);
            float runTime = game.RunTime;
            Assert.True(runTime > 0f);
            // Leaving the level to headquarters is the map change that writes the save; the
            // mutator is off once back.
            Walk("ExitTrigger", "Headquarters");
            Assert.True(game.GameSaveFile.IsSaveDataAvailable);
            Assert.Equal(Mutator.None, game.GameSettings.ActiveMutator);

            Engine.Quit();
            game = run.Boot();
            // On the next start the saved run shows the sign and the delete lever.
            Assert.NotNull(GameObject.Find("SavedRunSign"));
            Assert.NotNull(GameObject.Find("DeleteSaveLever"));
            Assert.Equal("DELETE RUN", Shown("DeleteSaveLeverText"));
            // With a save present the elevator goes to map01_sewers_b instead of map01_sewers,
            // continuing the saved run.
            Walk("HQElevator", "map01_sewers_b");
            Assert.Equal(health, game.player.GetComponent<Damageable>().GetCurrentHealth());
            Assert.Equal(7, game.player.Inventory.NumRedAmmo);
            Assert.Equal(1, game.Loop);
            // The run's time goes on from what was saved.
            Assert.True(game.RunTime >= runTime);
            // The saved SMG comes back as a drop in the map's drop container rather than in the
            // hand.
            Assert.NotNull(GlobalGameInfo.Instance.Map.DropContainer.transform.Find("SMGWeaponDrop(Clone)"));
            // Continuing the run uses up the save.
            Assert.False(game.GameSaveFile.IsSaveDataAvailable);

            ClearLevel();
            PullLever("SaveLever", true);
            Walk("ExitTrigger", "Headquarters");
            Assert.NotNull(GameObject.Find("SavedRunSign"));
            // Engaging the delete lever keeps the save; it is only removed when the lever is
            // released again.
            PullLever("DeleteSaveLever", true);
            Assert.True(game.GameSaveFile.IsSaveDataAvailable);
            PullLever("DeleteSaveLever", false);
            Assert.False(game.GameSaveFile.IsSaveDataAvailable);
            Assert.Null(GameObject.Find("SavedRunSign"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    static string Shown(string text)
    {
        return GameObject.Find(text).GetComponent<ASCIIText>().DisplayText;
    }

    [Fact]
    public void PracticeScreenSpawnsKnownEnemies()
    {
        using (GameRun run = new GameRun())
        {
            // One drone kill makes the drone known to the practice screen.
            BootHQ(run).GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueDrone);
            Engine.Quit();
            GameController game = run.Boot();
            Walk("PracticeDoor", "PracticeArea");
            Assert.Equal("DRONE # Practice target", Shown("PracticeInfo"));
            Assert.Equal("1 Kill / 0 Deaths", Shown("PracticeKills"));
            // The practice count starts at 3.
            Assert.Equal("3x", Shown("PracticeCount"));

            Press("PracticeNext");
            Assert.StartsWith("SOLDIER  # # Defeat", Shown("PracticeInfo"));
            // The soldier is not known yet, so the screen shows a locked material and its start
            // spawns no enemies.
            Assert.StartsWith("Locked", GameObject.Find("PracticeScreen").GetComponent<Renderer>().sharedMaterial.name);
            Press("PracticeStart");
            Engine.Frames(400);
            Assert.Equal(0, GameObject.Find("EnemyContainer").transform.childCount);

            // The known drones come (four spawn points at most), see the player and shoot it; their
            // deaths here count toward no statistics.
            Press("PracticePrev");
            Press("PracticeMore");
            Press("PracticeMore");
            Assert.Equal("5x", Shown("PracticeCount"));
            Damageable player = game.player.DamageableComponent;
            Press("PracticeStart");
            // The loop waits, at most 900 frames, for the first damage to the player.
            for (int i = 0; i < 900 && player.IsAtMaxHealth(); i++)
            {
                Engine.Frame();
            }
            Assert.False(player.IsAtMaxHealth(), "the drones hurt the player");
            // Five were asked for but four drones spawn.
            Assert.Equal(4, GameObject.Find("EnemyContainer").transform.childCount);
            Assert.Equal(4, GlobalGameInfo.Instance.Map.Enemies.Count);
            Assert.All(GlobalGameInfo.Instance.Map.Enemies, drone => Assert.True(drone.GetComponent<Drone>().IsAlert));
            Assert.NotNull(GameObject.Find("FightLights"));
            Assert.Null(GameObject.Find("CalmLights"));
            LevelTests.KillAll(GlobalGameInfo.Instance.Map);
            Engine.Frames(2);
            // The four practice kills leave the saved drone kills at 1.
            Assert.Equal(1, game.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueDrone));
            Assert.NotNull(GameObject.Find("CalmLights"));
            // The player is revived after the fight so it is not left hurt.
            player.Revive();
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The gun range racks every base-scene gun but the minigun (HQ's cabinet hands it out) and the locked ones;
    // each fires and, let go, comes back to its place.
    [Fact]
    public void GunRangeRacksTheUnlockedGunsButTheMinigunWhichFireAndReturn()
    {
        using (GameRun run = new GameRun())
        {
            SaveFile save = BootHQ(run).GameSaveFile;
            // Every weapon except the dart gun is unlocked before the reboot.
            foreach (SaveFile.WeaponUnlockFlags weapon in System.Enum.GetValues(typeof(SaveFile.WeaponUnlockFlags)))
            {
                if (weapon != SaveFile.WeaponUnlockFlags.DartGun)
                {
                    save.SetUnlocked(weapon);
                }
            }
            Engine.Quit();
            GameController game = run.Boot();
            Walk("PracticeDoor", "PracticeArea");
            GunController[] guns = GlobalGameInfo.Instance.Map.DropContainer.GetComponentsInChildren<GunController>();
            // The rack holds three fewer guns than the base scene's weapons: the dart gun, the
            // compound bow and the minigun are not there.
            Assert.Equal(BaseScene.Weapons.Count - 3, guns.Length);
            Assert.DoesNotContain(guns, g => g.name == "DartGun" || g.name == "CompoundBow");
            Assert.Empty(GlobalGameInfo.Instance.Map.GetComponentsInChildren<Minigun>(true));
            // The rack positions are stored before any gun is touched, in the same order as guns,
            // for the check at the end.
            Vector3[] racks = guns.Select(g => g.transform.position).ToArray();
            foreach (GunController gun in guns)
            {
                Hand.position = gun.transform.position;
                Engine.Frame();
                Hold(SteamVR_Actions.default_Grab, true);
                Assert.Same(gun.gameObject, game.player.Inventory.EquippedWeaponRight);
                // The hand is moved off the rack so the shot leaves the rack area.
                Hand.position = new Vector3(-1f, 1.2f, 0f);
                // A new haptic pulse on the right hand is the sign that the held gun fired,
                // measured against this count.
                int pulses = SteamVR_Actions.default_Haptic.Pulses(Right).Count;
                // Held until it fires (the laser rifle charges first).
                SteamVR_Actions.default_Fire.SetState(Right, true);
                // The trigger stays held until a pulse arrives, at most 150 frames.
                for (int i = 0; i < 150 && SteamVR_Actions.default_Haptic.Pulses(Right).Count == pulses; i++)
                {
                    Engine.Frame();
                }
                Hold(SteamVR_Actions.default_Fire, false);
                Assert.True(SteamVR_Actions.default_Haptic.Pulses(Right).Count > pulses, gun.name + " did not fire");
                Hold(SteamVR_Actions.default_Grab, false);
                Hold(SteamVR_Actions.default_ReleaseWeapon, true);
                Hold(SteamVR_Actions.default_ReleaseWeapon, false);
                // The release action empties the right hand before the next gun is grabbed.
                Assert.Null(game.player.Inventory.EquippedWeaponRight);
            }
            // Six hundred frames give each dropped gun time to go back to its rack, within 0.05.
            Engine.Frames(600);
            for (int i = 0; i < guns.Length; i++)
            {
                Assert.True(Vector3.Distance(racks[i], guns[i].transform.position) < 0.05f, guns[i].name + " is not back");
            }
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TutorialRoomPagesThroughTheHeldGunsTextAndTopsUpAmmoInside()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = BootHQ(run);
            InventoryManager inventory = game.player.Inventory;
            // The red ammo before entering is kept to check that it comes back after leaving.
            int red = inventory.NumRedAmmo;
            Assert.StartsWith("WEAPON TUTORIAL # Pick up a gun", Shown("TutorialText"));
            Assert.Equal("GettingStarted", GameObject.Find("TutorialScreen").GetComponent<Renderer>().sharedMaterial.name);

            // Standing inside the tutorial room tops the red ammo up to one below the maximum.
            Stand(new Vector3(6f, 0f, -6f));
            Assert.Equal(inventory.MaxRedAmmo - 1, inventory.NumRedAmmo);
            GameObject gun = GameObject.Find("PlasmaPistol");
            Vector3 rack = gun.transform.position;
            Transform left = game.LeftController.transform;
            left.position = gun.transform.position;
            Engine.Frames(2);
            SteamVR_Actions.default_Grab.SetState(SteamVR_Input_Sources.LeftHand, true);
            Engine.Frames(2);
            // The gun is held in the left hand, and the tutorial text and screen switch to that
            // gun's first page.
            Assert.Same(gun, inventory.EquippedWeaponLeft);
            Assert.Equal("PLASMA PISTOL # Pull the trigger to fire.", Shown("TutorialText"));
            Assert.Equal("PlasmaPistolFire", GameObject.Find("TutorialScreen").GetComponent<Renderer>().sharedMaterial.name);

            // Next moves through the held gun's pages; after two more Next presses, Prev goes back
            // one page.
            Press("TutorialNext");
            Assert.StartsWith("RELOAD # Take ammo with ", Shown("TutorialText"));
            Assert.Equal("PlasmaPistolReload", GameObject.Find("TutorialScreen").GetComponent<Renderer>().sharedMaterial.name);
            Press("TutorialNext");
            Press("TutorialNext");
            Assert.StartsWith("STORE # Press ", Shown("TutorialText"));
            Press("TutorialPrev");
            Assert.StartsWith("RELOAD # ", Shown("TutorialText"));

            Stand(Vector3.zero);
            // Walking out of the room takes the gun from the hand, puts it back on its rack and
            // sets the red ammo back to what it was before entering.
            Assert.Null(inventory.EquippedWeaponLeft);
            Assert.True(Vector3.Distance(rack, gun.transform.position) < 0.05f);
            Assert.Equal(red, inventory.NumRedAmmo);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
