// The start: the headquarters ("map00_headquaters") and the practice area ("practice_area") with what
// the HQ jobs need, with blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the HQ scene onto the object named "Headquarters", and the order of the calls
    /// matters. Map runs first so the root carries its map, floor and music before anything else is
    /// added. TrophyRoom creates the inactive "ChallengePanel" that RunOptions later looks up by
    /// name. Difficulty creates "DifficultySetter", which HQ.Props looks up to place the food
    /// marker.
    /// </summary>
    static partial void Headquarters()
    {
        // Runs before any room is built so the camera's mutator effect exists for the visit. The
        // existence check inside makes a repeat call from the practice area harmless.
        HQ.PlayerParts();
        GameObject root = GameObject.Find("Headquarters");
        HQ.Map(root, "Headquarters");
        HQ.Difficulty(root);
        HQ.TrophyRoom(root);
        // Mutators returns its disabler zone. RunOptions hands that zone to the run options panel,
        // which is why the two calls are chained through this local.
        GameObject disabler = HQ.Mutators(root);
        // Must come after TrophyRoom: it calls root.transform.Find("ChallengePanel") and
        // dereferences the result, so the panel has to exist by then.
        HQ.RunOptions(root, disabler);
        HQ.SavedRun(root);
        HQ.PracticeDoor(root);
        HQ.TutorialRoom(root);
        // Must come after Difficulty, since it reads the "DifficultySetter" child through Find and
        // uses its gameObject.
        HQ.Props(root);
        BaseScene.Props(root);
    }

    /// <summary>
    /// The practice scene needs only the camera's mutator effect and the arena under
    /// "PracticeArea". Practice builds its own map, exit, range and props.
    /// </summary>
    static partial void PracticeArea()
    {
        HQ.PlayerParts();
        HQ.Practice(GameObject.Find("PracticeArea"));
    }
}

/// <summary>
/// Static builders that create child objects, add components and fill in their fields for the HQ
/// and practice scenes. Several objects are built inactive and switched on only after their fields
/// are set.
/// </summary>
public static class HQ
{
    // The mutator effect before the eye, where the base scene has none yet.
    public static void PlayerParts()
    {
        GameController controller = BaseScene.Controller;
        // The lookup on the main camera keeps this idempotent. HQ and the practice area both call
        // it, and a second effect is only added when none is found.
        if (controller.MainCamera.transform.Find("MutatorEffect") == null)
        {
            // The effect starts inactive (the third argument of Child), so its particle system and
            // text are only prepared here, not shown.
            GameObject effect = Child(controller.MainCamera.gameObject, "MutatorEffect", false);
            effect.AddComponent<ParticleSystem>();
            effect.AddComponent<ParticleSystemRenderer>();
            Mutatortext grow = BaseScene.Text(effect, "MutatorText").gameObject.AddComponent<Mutatortext>();
            // The three phase times are 0.3, 3 and 0.5, as the field names read.
            grow.GrowTime = 0.3f;
            grow.StayTime = 3f;
            grow.ShrinkTime = 0.5f;
        }
    }

    /// <summary>
    /// Gives a scene root what every map here needs: a MapStatic with the given title, a drop
    /// container, looping music, a teleportable floor and a player location reset. It returns the
    /// MapStatic so callers like Practice can set more fields.
    /// </summary>
    public static MapStatic Map(GameObject root, string title)
    {
        // The root is switched off while components are added and on again at the end. That way
        // the music source and the other new components wake with their fields already filled in,
        // the same reason Props gives for the radio.
        root.SetActive(false);
        MapStatic map = root.AddComponent<MapStatic>();
        map.MapName = title;
        // HQ and the practice area both pass through here, and neither adds to the run's time.
        map.AddToTime = false;
        map.ManuallyCreatedDropContainer = Child(root, "DropContainer");
        // The map scan starts at the root's own transform.
        map.MapScanOrigin = root.transform;
        AudioSource music = root.AddComponent<AudioSource>();
        // The clip is named after the title plus "Music", e.g. "HeadquartersMusic", with length
        // 120. It loops through the next line.
        music.clip = new AudioClip(title + "Music", 120f);
        music.loop = true;
        GameObject floor = Child(root, "Floor");
        // With the centre at y -0.5 and a box 1 high, the floor's top face lies at y 0. At 40 by
        // 40 it spans -20 to 20 in x and z around the root.
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
        // The layer and the tag together mark the floor as a surface the player can teleport onto.
        floor.layer = LayerMask.NameToLayer("TeleportSurface");
        floor.tag = "TeleportPlane";
        root.AddComponent<ResetPlayerLocation>();
        root.SetActive(true);
        return map;
    }

    // The difficulty table: a sign and a food per difficulty (the spicy ones hidden until unlocked).
    public static void Difficulty(GameObject root)
    {
        // The table sits at (1, 1, 1). Its Pivot child holds the signs, and the foods hang off the
        // table itself.
        GameObject table = Child(root, "DifficultySetter");
        table.transform.position = new Vector3(1f, 1f, 1f);
        DifficultySetter setter = table.AddComponent<DifficultySetter>();
        setter.Pivot = Child(table, "Pivot").transform;
        setter.TeleportEffectPrefab = Engine.CreatePrefab("FoodTeleportEffect");
        // The two name tables and both arrays all have four entries, matching the loop bound of 4.
        string[] signs = { "EasySign", "MediumSign", "HardSign", "SpicySign" };
        string[] foods = { "Cheese", "Steak", "Chili", "HotSauce" };
        setter.Signs = new GameObject[4];
        setter.Food = new GameObject[4];
        // Index i ties together sign i, food i and the Difficulty value cast from i. Changing the
        // order of one table without the other pairs the wrong sign with a food.
        for (int i = 0; i < 4; i++)
        {
            GameObject sign = Child(setter.Pivot.gameObject, signs[i]);
            // Signs are spaced 0.3 apart along the pivot's x (0, 0.3, 0.6, 0.9) and raised 0.3
            // above it.
            sign.transform.localPosition = new Vector3(i * 0.3f, 0.3f, 0f);
            sign.AddComponent<MeshRenderer>();
            sign.AddComponent<DifficultySignController>().SignDifficulty = (GlobalGameInfo.Difficulty)i;
            sign.AddComponent<Grabbable>();
            // The sign is held kinematic so grabbing it moves it without the physics simulation
            // pulling it around.
            sign.AddComponent<Rigidbody>().isKinematic = true;
            setter.Signs[i] = sign;

            // Every food starts inactive. Which ones appear is left to the components that read
            // setter.Food.
            GameObject food = Child(table, foods[i], false);
            // Each food lies under its sign's x, at the table's own height.
            food.transform.localPosition = new Vector3(i * 0.3f, 0f, 0f);
            food.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
            food.AddComponent<Rigidbody>().isKinematic = true;
            food.AddComponent<Grabbable>();
            food.AddComponent<DifficultyFood>().NewGameDifficulty = (GlobalGameInfo.Difficulty)i;
            setter.Food[i] = food;
        }
    }

    // A part placed at its parent's origin (BaseScene.Child keeps the new object's world pose).
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject child = BaseScene.Child(parent, name, active);
        // Because the new object keeps its world pose, it would otherwise stay wherever it was
        // created. Zeroing the local position puts it on the parent. Callers that then set
        // transform.position override this in world space, while those setting localPosition place
        // it relative to the parent.
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    /// <summary>
    /// A visible part: a child at a local position with a MeshRenderer added. Most props, buttons
    /// and signs below start from this.
    /// </summary>
    static GameObject Item(GameObject parent, string name, Vector3 position)
    {
        GameObject item = Child(parent, name);
        item.transform.localPosition = position;
        item.AddComponent<MeshRenderer>();
        return item;
    }

    // A trophy: grabbable, with its description text shown while held, in the shelf's next place (rows of 8).
    static T Trophy<T>(GameObject shelf, string name, GameObject missing, string text) where T : Trophy
    {
        // childCount is read before the new item is added, so it is the new trophy's index on the
        // shelf. Only trophies are made directly under the shelf, so the count equals the number
        // of trophies so far.
        int place = shelf.transform.childCount;
        // x = place % 8 * 0.5 and y = place / 8 * 0.4, using integer division. For example, place
        // 9 gives x 0.5 and y 0.4, the second slot of the second row. The 26 trophies TrophyRoom
        // adds fill places 0 to 25, which is rows 0 to 3.
        GameObject item = Item(shelf, name, new Vector3(place % 8 * 0.5f, place / 8 * 0.4f, 0f));
        item.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
        item.AddComponent<Rigidbody>().isKinematic = true;
        item.AddComponent<Grabbable>();
        BaseScene.Text(item, "Description").gameObject.SetActive(false);
        T trophy = item.AddComponent<T>();
        trophy.DescriptionText = text;
        // The hint is the object name after "LOCKED: ", e.g. "LOCKED: DroneTrophy".
        trophy.HintText = "LOCKED: " + name;
        trophy.MissingTrophyPrefab = missing;
        // Only trophies whose type derives from RankedTrophy get the four material sets. Other
        // trophy types skip this block.
        if (trophy is RankedTrophy ranked)
        {
            ranked.GreyMaterials = new[] { new Material("Grey") };
            ranked.BronzeMaterials = new[] { new Material("Bronze") };
            ranked.SilverMaterials = new[] { new Material("Silver") };
            ranked.GoldMaterials = new[] { new Material("Gold") };
        }
        return trophy;
    }

    // An unlock icon: a two-frame picture (locked, unlocked) with a tooltip on the Menu layer.
    static void Icon<T>(GameObject icons, int i) where T : MonoBehaviour
    {
        // The icon object is named after its component type, e.g. "RevolverUnlockIcon", and is
        // spaced 0.3 per index along x.
        GameObject icon = Item(icons, typeof(T).Name, new Vector3(i * 0.3f, 0f, 0f));
        icon.GetComponent<MeshRenderer>().material = new Material("UnlockIcon");
        icon.layer = LayerMask.NameToLayer("Menu");
        icon.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
        AnimatedTexture frames = icon.AddComponent<AnimatedTexture>();
        // Two columns give the two frames. PlayeOnAwake is off, so the texture does not start
        // animating by itself; the added icon component is left to pick the frame.
        frames.Columns = 2;
        frames.PlayeOnAwake = false;
        // The tooltip starts as "LOCKED" for every icon.
        icon.AddComponent<ToolTipText>().Text = "LOCKED";
        icon.AddComponent<T>();
    }

    // Trophies (one per trophy class, one per mutator), unlock icons, the completion pie, the minigun
    // cabinet and the challenge panel.
    public static void TrophyRoom(GameObject root)
    {
        GameObject shelf = Child(root, "TrophyShelf");
        shelf.transform.position = new Vector3(-3f, 1f, 2f);
        // One shared prefab is passed to every trophy as MissingTrophyPrefab. It gets a hidden
        // description text, a Grabbable and a StaticTrophy, like the shelf trophies.
        GameObject missing = Engine.CreatePrefab("MissingTrophy");
        missing.AddComponent<MeshRenderer>();
        BaseScene.Text(missing, "Description").gameObject.SetActive(false);
        missing.AddComponent<Grabbable>();
        missing.AddComponent<StaticTrophy>();
        // The revolver trophy is the only one here given a WeaponID, the revolver's unlock flag.
        Trophy<WeaponTrophy>(shelf, "RevolverTrophy", missing, "REVOLVER KILLS: !!!!").WeaponID = SaveFile.WeaponUnlockFlags.Revolver;
        Trophy<DroneTrophy>(shelf, "DroneTrophy", missing, "DRONES DOWN: !!!!");
        Trophy<GuardTrophy>(shelf, "GuardTrophy", missing, "GUARDS DOWN: !!!!");
        Trophy<EliteTrophy>(shelf, "EliteTrophy", missing, "ELITES DOWN: !!!!");
        Trophy<StalkerTrophy>(shelf, "StalkerTrophy", missing, "STALKERS DOWN: !!!!");
        Trophy<SecurityBotTrophy>(shelf, "SecurityBotTrophy", missing, "SECURITY BOTS DOWN: !!!!");
        Trophy<RatTrophy>(shelf, "RatTrophy", missing, "RATS DOWN: !!!!");
        Trophy<KANiTrophy>(shelf, "KANiTrophy", missing, "KANI DOWN: !!!!");
        Trophy<BoosterBruceTrophy>(shelf, "BoosterBruceTrophy", missing, "BOOSTER BRUCE DOWN: !!!!");
        Trophy<AccountantTrophy>(shelf, "AccountantTrophy", missing, "ACCOUNTANT DOWN: !!!!");
        Trophy<SpiderTankTrophy>(shelf, "SpiderTankTrophy", missing, "SPIDER TANKS DOWN: !!!!");
        Trophy<HazmatTrophy>(shelf, "HazmatTrophy", missing, "HAZMAT DOWN: !!!!");
        Trophy<GoldLeaderTrophy>(shelf, "GoldLeaderTrophy", missing, "GOLD LEADER DOWN: !!!!");
        Trophy<HelicopterTrophy>(shelf, "HelicopterTrophy", missing, "HELICOPTERS DOWN: !!!!");
        Trophy<HamburgerTrophy>(shelf, "HamburgerTrophy", missing, "BURGERS EATEN: !!!!");
        Trophy<AchievementTrophy>(shelf, "AchievementTrophy", missing, "ACHIEVEMENTS: !!");
        Trophy<TheEndTrophy>(shelf, "TheEndTrophy", missing, "THE END");
        Trophy<SpicyTrophy>(shelf, "SpicyTrophy", missing, "SPICY!");
        Trophy<RunPanelTrophy>(shelf, "RunPanelTrophy", missing, "RUN OPTIONS UNLOCKED");
        // Seven mutators each get their own trophy after the nineteen named ones.
        Mutator[] mutators = { Mutator.GunMagnet, Mutator.DamageAmplifier, Mutator.PeoplePopulator, Mutator.OldSchooler,
            Mutator.ChaosCompound, Mutator.CompoundBow, Mutator.ExtraArms };
        foreach (Mutator mutator in mutators)
        {
            // Enum-to-string naming gives, e.g., "GunMagnetTrophy" with the text "MUTATOR:
            // GunMagnet". SaveFile.MutatorFlagFromMutator turns the enum into the save file's
            // flag.
            Trophy<MutatorTrophy>(shelf, mutator + "Trophy", missing, "MUTATOR: " + mutator).MutatorType = SaveFile.MutatorFlagFromMutator(mutator);
        }

        GameObject icons = Child(root, "UnlockIcons");
        // The six icons sit 0.6 above the shelf's height at x offsets 0 to 1.5.
        icons.transform.position = new Vector3(-3f, 1.6f, 2.5f);
        Icon<BlastPistolUnlockIcon>(icons, 0);
        Icon<DartGunUnlockIcon>(icons, 1);
        Icon<LaserPistolUnlockIcon>(icons, 2);
        Icon<RevolverUnlockIcon>(icons, 3);
        Icon<SPGUnlockIcon>(icons, 4);
        Icon<StickyLauncherUnlockIcon>(icons, 5);

        GameObject pieObject = Item(root, "ProgressPie", new Vector3(-3f, 2.8f, 2f));
        pieObject.GetComponent<MeshRenderer>().material = new Material("Pie");
        AnimatedTexture pieFrames = pieObject.AddComponent<AnimatedTexture>();
        // A 4 by 5 grid, giving the pie 20 frames. Like the icons, it does not play on awake.
        pieFrames.Columns = 4;
        pieFrames.Rows = 5;
        pieFrames.PlayeOnAwake = false;
        ProgressPie pie = pieObject.AddComponent<ProgressPie>();
        pie.PieTexture = pieFrames;
        pie.PieText = BaseScene.Text(pieObject, "PieText");
        // Only the StaticTrophy components under the shelf at this point are collected. A trophy
        // added to the shelf later would not be counted by the pie.
        pie.Trophies = shelf.GetComponentsInChildren<StaticTrophy>();

        // The cabinet holds the base scene's minigun (GameController.MinigunPrefab) on a stand; that gun has one grip,
        // which both of the cabinet's grabbables name.
        GameObject cabinet = Child(root, "MinigunCabinet", false);
        cabinet.transform.position = new Vector3(-5f, 0f, 1f);
        MinigunCabinet minigunCabinet = cabinet.AddComponent<MinigunCabinet>();
        // The glass case floats one unit above the cabinet's origin.
        minigunCabinet.GlassCase = Item(cabinet, "GlassCase", Vector3.up);
        GameObject stand = Child(cabinet, "MinigunStand");
        // A stand 0.96 high centred at 0.48 has its top at 0.96 above the cabinet. The cabinet
        // stands at world y 0, so that matches the y 0.96 passed to RackGun, and the gun lands on
        // the stand.
        stand.transform.localPosition = new Vector3(0f, 0.48f, 0f);
        stand.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.96f, 0.5f);
        // RackGun names the copy "Minigun", as the drop key has no part to replace. It is parented
        // to the cabinet.
        minigunCabinet.MinigunGrabbable = RackGun(cabinet, "Minigun", new Vector3(-5f, 0.96f, 1f)).GetComponent<Grabbable>();
        minigunCabinet.MinigunGrabbable2 = minigunCabinet.MinigunGrabbable;
        minigunCabinet.TrophyProgressPie = pie;
        cabinet.SetActive(true);

        // The controller object stays inactive until both its targets are assigned.
        GameObject panels = Child(root, "PanelUnlockController", false);
        PanelUnlockController unlock = panels.AddComponent<PanelUnlockController>();
        // The challenge panel is created inactive here and is not switched on in this file.
        // RunOptions later finds it by name to build its contents.
        unlock.ChallengePanel = Child(root, "ChallengePanel", false);
        // The wall segment is visible and sits at (0, 1, 4) under the root.
        unlock.BlueGunWallSegment = Item(root, "BlueGunWallSegment", new Vector3(0f, 1f, 4f));
        panels.SetActive(true);
    }

    // A lever that turns about the x axis: pulling its handle towards -z past 60 degrees engages it.
    public static T Lever<T>(GameObject parent, string name, Vector3 position) where T : BasicLever
    {
        // Built inactive. The rotator and the lever component are added and filled in, and the
        // lever is switched on only at the end.
        GameObject lever = Child(parent, name, false);
        lever.transform.position = position;
        lever.AddComponent<AudioSource>();
        RotateTowards rotator = lever.AddComponent<RotateTowards>();
        rotator.AxisDirection = Child(lever, "Axis").transform;
        // The axis marker at local +x and the facing marker at local +y give the rotator its x
        // axis and its upright direction.
        rotator.AxisDirection.localPosition = Vector3.right;
        rotator.FacingDirection = Child(lever, "Facing").transform;
        rotator.FacingDirection.localPosition = Vector3.up;
        rotator.AutoUpdate = true;
        rotator.RotationSpeed = 2000f;
        // Rotation is capped at 90, and the speed of 2000 makes the lever follow the hand almost
        // at once.
        rotator.MaxRotation = 90f;
        T basic = lever.AddComponent<T>();
        basic.LeverTransform = Child(lever, "HandlePoint").transform;
        // The handle point sits 0.3 up the lever arm.
        basic.LeverTransform.localPosition = new Vector3(0f, 0.3f, 0f);
        // The handle is a sibling of the lever under the same parent, not its child. It starts at
        // the handle point's world position, and the lever reads it as its TargetObject.
        GameObject handle = Child(parent, name + "Handle");
        handle.transform.position = basic.LeverTransform.position;
        handle.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);
        handle.AddComponent<Rigidbody>().isKinematic = true;
        basic.TargetObject = handle.AddComponent<Grabbable>();
        // Physics-based grabbing is turned off on the handle, and its Rigidbody is kinematic.
        basic.TargetObject.IsPhysicsBased = false;
        basic.OnSound = new AudioClip("LeverOn", 0.2f);
        basic.OffSound = new AudioClip("LeverOff", 0.2f);
        lever.SetActive(true);
        return basic;
    }

    // A button pressed by the pointing hand (Menu layer).
    public static Pressable Button(GameObject parent, string name, Vector3 position, bool active = true)
    {
        // The button is an Item, so it gets a MeshRenderer at the local position.
        GameObject button = Item(parent, name, position);
        button.layer = LayerMask.NameToLayer("Menu");
        button.AddComponent<BoxCollider>().size = new Vector3(0.04f, 0.04f, 0.02f);
        // With active false the Pressable is added to an inactive object. The seed panel's buttons
        // are built this way and start hidden.
        button.SetActive(active);
        return button.AddComponent<Pressable>();
    }

    // The challenge panel (its lever turns the monthly challenge on) and the seed panel (lever, 4 tumblers).
    public static void RunOptions(GameObject root, GameObject disabler)
    {
        // Find returns the inactive panel TrophyRoom created. Its .gameObject is dereferenced at
        // once, so the panel must already exist. This method adds the panel's parts but does not
        // activate it.
        GameObject challenge = root.transform.Find("ChallengePanel").gameObject;
        challenge.transform.position = new Vector3(3f, 1f, 3f);
        challenge.AddComponent<AudioSource>();
        // The panel animator has three states, changing on the LeaderBoardModeOn parameter. Spin
        // lasts 1 and fires PlaySpinSound at 0.1. Spin always moves on to Flipped, with no
        // condition.
        challenge.AddComponent<Animator>().controller = new AnimatorController()
            .State("Still", 0f).State("Spin", 1f).State("Flipped", 0f)
            .Event("Spin", 0.1f, "PlaySpinSound")
            .Transition("Still", "Spin", "LeaderBoardModeOn", true)
            .Transition("Spin", "Flipped", null)
            .Transition("Flipped", "Spin", "LeaderBoardModeOn", false);
        RunOptionsPanel panel = challenge.AddComponent<RunOptionsPanel>();
        GameObject sign = Item(challenge, "ChallengeSign", Vector3.up);
        panel.FlipSignAnimator = sign.AddComponent<Animator>();
        // The sign flips between Front and Back on the IsFlipped parameter.
        panel.FlipSignAnimator.controller = new AnimatorController().State("Front", 0f).State("Back", 0f)
            .Transition("Front", "Back", "IsFlipped", true).Transition("Back", "Front", "IsFlipped", false);
        // The disabler zone from Mutators is shared with the shower and the drips as
        // MutatorDisabler.
        panel.SmokeEffects = new[] { Child(challenge, "Smoke").AddComponent<ParticleSystem>() };
        panel.MutatorDisabler = disabler;
        // The lever is placed half a unit along +x from the panel's world position.
        Lever<BasicLever>(challenge, "ChallengeLever", challenge.transform.position + new Vector3(0.5f, 0f, 0f));
        // The two boards differ only in their names, titles, the monthly flag and x offsets of
        // -0.5 and 0. Both sit 0.05 along z from the panel and 0.5 up.
        Board(challenge, "PersonalBest", "PERSONAL BEST", false, new Vector3(-0.5f, 0.5f, 0.05f));
        Board(challenge, "Monthly", "MONTHLY CHALLENGE", true, new Vector3(0f, 0.5f, 0.05f));

        // The seed panel is built inactive at (3, 1, 4) and switched on after all four digit rows
        // are wired.
        GameObject seedPanel = Child(root, "SeedPanel", false);
        seedPanel.transform.position = new Vector3(3f, 1f, 4f);
        // Its lever stands one unit along +x from the panel.
        Lever<BasicLever>(seedPanel, "SeedLever", seedPanel.transform.position + new Vector3(1f, 0f, 0f));
        SeedPanel seeds = seedPanel.AddComponent<SeedPanel>();
        // Four rows, one per tumbler index 0 to 3, spaced 0.2 apart along x.
        seeds.SeedDigitRows = new SeedDigitRow[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject rowObject = Child(seedPanel, "SeedDigit" + i);
            rowObject.transform.localPosition = new Vector3(i * 0.2f, 0f, 0f);
            SeedDigitRow row = rowObject.AddComponent<SeedDigitRow>();
            // Each row has disabled-look parts and buttons at the same spots, 0.1 above and below.
            // The buttons start inactive, so only the disabled parts show until something switches
            // the buttons on.
            row.ButtonUpDisabled = Item(rowObject, "UpDisabled", new Vector3(0f, 0.1f, 0f));
            row.ButtonDownDisabled = Item(rowObject, "DownDisabled", new Vector3(0f, -0.1f, 0f));
            row.ButtonUp = Button(rowObject, "Up" + i, new Vector3(0f, 0.1f, 0f), false);
            row.ButtonDown = Button(rowObject, "Down" + i, new Vector3(0f, -0.1f, 0f), false);
            GameObject drum = Child(rowObject, "Tumbler");
            // Parameters named RollUp and RollDown send the drum from any state into a roll
            // lasting 0.2. At 0.2 the roll fires SwitchNumberUp or SwitchNumberDown and then
            // returns to Idle.
            drum.AddComponent<Animator>().controller = new AnimatorController()
                .State("Idle", 0f).State("RollUp", 0.2f).State("RollDown", 0.2f)
                .Event("RollUp", 0.2f, "SwitchNumberUp").Event("RollDown", 0.2f, "SwitchNumberDown")
                .Transition("Any", "RollUp", "RollUp").Transition("Any", "RollDown", "RollDown")
                .Transition("RollUp", "Idle", null).Transition("RollDown", "Idle", null);
            Child(drum, "Drum").AddComponent<SkinnedMeshRenderer>();
            SeedTumbler tumbler = drum.AddComponent<SeedTumbler>();
            // SeedIndex ties the tumbler to digit i. Its middle text is named "Digit" plus the
            // index, with the upper and lower texts above and below it.
            tumbler.SeedIndex = i;
            tumbler.InactiveTumberMesh = new Mesh();
            tumbler.ActiveTumberMesh = new Mesh();
            tumbler.UpperText = BaseScene.Text(drum, "Upper");
            tumbler.MidText = BaseScene.Text(drum, "Digit" + i);
            tumbler.LowerText = BaseScene.Text(drum, "Lower");
            // Only the row is stored in the panel's array. The tumbler is reached through the
            // row's child objects.
            seeds.SeedDigitRows[i] = row;
        }
        seedPanel.SetActive(true);
    }

    // A score board on the run options panel's back (shown as it spins round): its title with the difficulty and
    // the difficulty's scores (personal best, or the month's).
    static void Board(GameObject panel, string name, string title, bool monthly, Vector3 position)
    {
        // Each board is an Item on the panel named after the board, e.g. "MonthlyBoard". Its title
        // and scores texts are its children.
        GameObject board = Item(panel, name + "Board", position);
        ASCIIText heading = BaseScene.Text(board, name + "Title");
        heading.DisplayText = title;
        heading.gameObject.AddComponent<LeaderboardTitle>();
        ASCIIText scores = BaseScene.Text(board, name + "Scores");
        // The scores text sits 0.1 below the title.
        scores.transform.localPosition = new Vector3(0f, -0.1f, 0f);
        // The monthly flag is the only difference between the personal-best and monthly score
        // texts.
        scores.gameObject.AddComponent<LeaderboardScoresText>().Monthly = monthly;
    }

    // The vending machine (a coil per mutator, syringe or popper), its tray sensor, the shower and its disabler zone.
    public static GameObject Mutators(GameObject root)
    {
        // The zone is created inactive and is not switched on in this method. It is returned so
        // Headquarters can pass it on, and it is set as MutatorDisabler on the shower and the
        // drips.
        GameObject zone = Child(root, "MutatorDisabler", false);
        zone.transform.position = new Vector3(-4f, 1f, -3f);
        BoxCollider area = zone.AddComponent<BoxCollider>();
        // A trigger box 1.5 by 3 by 1.5 around (-4, 1, -3), beside the shower at (-4, 1, -2).
        area.size = new Vector3(1.5f, 3f, 1.5f);
        area.isTrigger = true;
        zone.AddComponent<MutatorDisabler>();

        GameObject showerObject = Child(root, "Shower", false);
        showerObject.transform.position = new Vector3(-4f, 1f, -2f);
        Shower shower = showerObject.AddComponent<Shower>();
        shower.ShowerParticles = new[] { Child(showerObject, "Water").AddComponent<ParticleSystem>() };
        shower.MutatorDisabler = zone;
        // The shower button sits half a unit along +x from the shower and is active.
        shower.ShowerButton = Button(showerObject, "ShowerButton", new Vector3(0.5f, 0f, 0f));
        shower.ShowerSound = showerObject.AddComponent<AudioSource>();
        showerObject.SetActive(true);
        // A dripping pipe beside it (a root of the scene, so its drops reach HQ's floor), heard while the shower is off.
        GameObject drips = new GameObject("Drips");
        drips.SetActive(false);
        drips.transform.position = new Vector3(-5f, 2.5f, -2f);
        // The drips object faces straight down from y 2.5.
        drips.transform.forward = Vector3.down;
        ParticleSystem drops = drips.AddComponent<ParticleSystem>();
        drops.loop = true;
        drops.sendCollisionMessages = true;
        drops.startLifetime = 1f;
        // Each drop has a lifetime of 1 and a speed of 3, so it can travel 3 units, more than the
        // 2.5 down to the floor top at y 0. Collision messages are sent when drops hit.
        drops.startSpeed = 3f;
        drips.AddComponent<AudioSource>();
        DropletSounds droplets = drips.AddComponent<DropletSounds>();
        droplets.DropletPitchRandomizer = drips.AddComponent<PitchRandomizer>();
        droplets.DropletRandomClipPlayer = drips.AddComponent<RandomClipPlayer>();
        // Two droplet clips are picked at random, with the pitch randomizer varying each.
        droplets.DropletRandomClipPlayer.clips = new[] { new AudioClip("Droplet1", 0.3f), new AudioClip("Droplet2", 0.3f) };
        // The drips also get the disabler zone, which the shower comment above ties to whether the
        // shower is running.
        droplets.MutatorDisabler = zone;
        drips.SetActive(true);

        // Built inactive and switched on once the coils, tray and sensor are in place.
        GameObject machine = Child(root, "VendingMachine", false);
        machine.transform.position = new Vector3(-2f, 1f, -3f);
        // The door opens and closes on the HasSyringe parameter. The tray sensor below is given
        // this same Animator.
        machine.AddComponent<Animator>().controller = new AnimatorController().State("Closed", 0f).State("Open", 0f)
            .Transition("Closed", "Open", "HasSyringe", true).Transition("Open", "Closed", "HasSyringe", false);
        machine.AddComponent<VendingMachine>().DisabledSign = Item(machine, "DisabledSign", Vector3.up);
        // Only three mutators are sold here: coils at x 0, 0.4 and 0.8, with their buttons 0.5
        // lower and 0.3 towards -z.
        Mutator[] mutators = { Mutator.OldSchooler, Mutator.ChaosCompound, Mutator.DamageAmplifier };
        for (int i = 0; i < mutators.Length; i++)
        {
            GameObject coilObject = Child(machine, "Coil" + mutators[i]);
            coilObject.transform.localPosition = new Vector3(i * 0.4f, 0.5f, 0f);
            VendingCoil coil = coilObject.AddComponent<VendingCoil>();
            coil.Mutator = SaveFile.MutatorFlagFromMutator(mutators[i]);
            // The coil's button is a child of the machine, not of the coil, so it sits at the
            // machine-relative spot given.
            coil.ActivateButton = Button(machine, "Button" + mutators[i], new Vector3(i * 0.4f, 0f, -0.3f));
            // Each coil gets its own syringe prefab as the product and a popper as the
            // alternative, both named after the mutator.
            coil.ProductPrefab = Syringe(mutators[i]);
            coil.AltPrefab = Popper(mutators[i]);
            coil.Pos1 = Child(coilObject, "Pos1").transform;
            coil.Pos2 = Child(coilObject, "Pos2").transform;
            // The three product positions run 0, 0.1 and 0.2 along the coil's z.
            coil.Pos2.localPosition = new Vector3(0f, 0f, 0.1f);
            coil.Pos3 = Child(coilObject, "Pos3").transform;
            coil.Pos3.localPosition = new Vector3(0f, 0f, 0.2f);
            coil.MotorAudio = coilObject.AddComponent<AudioSource>();
            coil.StartMotor = new AudioClip("MotorStart", 0.2f);
            coil.StopMotor = new AudioClip("MotorStop", 0.2f);
        }
        GameObject tray = Child(machine, "Tray");
        // The tray is centred at x 0.4 and 1.4 wide, so it spans -0.3 to 1.1 under all three
        // coils.
        tray.transform.localPosition = new Vector3(0.4f, 0.2f, 0f);
        tray.AddComponent<BoxCollider>().size = new Vector3(1.4f, 0.05f, 0.4f);
        GameObject sensorObject = Child(machine, "TraySensor");
        // The sensor's trigger covers 0.2 above the tray, where a dropped product comes to rest.
        sensorObject.transform.localPosition = new Vector3(0.4f, 0.3f, 0f);
        BoxCollider sensorArea = sensorObject.AddComponent<BoxCollider>();
        sensorArea.size = new Vector3(1.4f, 0.2f, 0.4f);
        sensorArea.isTrigger = true;
        SyringerSensor sensor = sensorObject.AddComponent<SyringerSensor>();
        sensor.VendorAnimator = machine.GetComponent<Animator>();
        sensor.DropSoundSource = sensorObject.AddComponent<AudioSource>();
        machine.SetActive(true);
        // Returns the disabler zone for RunOptions.
        return zone;
    }

    /// <summary>
    /// The common body of the machine's products. Unlike trophies and shelf items, its Rigidbody is
    /// left non-kinematic. Physics-based grabbing is turned off.
    /// </summary>
    static GameObject Product(string name)
    {
        GameObject product = Engine.CreatePrefab(name);
        product.AddComponent<MeshRenderer>();
        product.AddComponent<BoxCollider>().size = new Vector3(0.04f, 0.04f, 0.15f);
        product.AddComponent<Rigidbody>();
        product.AddComponent<Grabbable>().IsPhysicsBased = false;
        product.AddComponent<AudioSource>();
        return product;
    }

    static GameObject Syringe(Mutator mutator)
    {
        GameObject syringe = Product("Syringe" + mutator);
        // The syringe moves from Full into Injected, lasting 0.5, from any state when the Inject
        // parameter is set.
        syringe.AddComponent<Animator>().controller = new AnimatorController().State("Full", 0f).State("Injected", 0.5f)
            .Transition("Any", "Injected", "Inject");
        GameObject thumb = Child(syringe, "Thumb");
        // A thumb chain of Thumb, Thumb1 and Thumb2, with TriggerFinger on the top part.
        Child(Child(thumb, "Thumb1"), "Thumb2");
        thumb.AddComponent<TriggerFinger>();
        SyringeController controller = syringe.AddComponent<SyringeController>();
        controller.Mutation = mutator;
        controller.SquirtAnim = Child(syringe, "Squirt").AddComponent<ParticleSystem>();
        // The splat material is named after the mutator, e.g. "SplatOldSchooler".
        controller.SplatMaterial = new Material("Splat" + mutator);
        controller.ActivateClip = new AudioClip("Inject", 0.5f);
        controller.SquirtClip = new AudioClip("Squirt", 0.5f);
        return syringe;
    }

    static GameObject Popper(Mutator mutator)
    {
        GameObject popper = Product("Popper" + mutator);
        PopperController controller = popper.AddComponent<PopperController>();
        controller.Mutation = mutator;
        // The pop effect starts inactive, and the cap is the removable part.
        controller.PopAnim = Child(popper, "Pop", false);
        controller.RemovableParts = Child(popper, "Cap");
        controller.SplatMaterial = new Material("Splat" + mutator);
        controller.ActivateClip = new AudioClip("Pop", 0.3f);
        return popper;
    }

    /// <summary>
    /// Lever must derive from BasicLever, as the call to Lever&lt;T&gt; below requires. The screen
    /// is made one unit above the lever's position.
    /// </summary>
    static T TextLever<T>(GameObject parent, string name, Vector3 position, string engaged, string disengaged) where T : Lever
    {
        GameObject screen = Item(parent, name + "Screen", position + Vector3.up);
        T lever = Lever<T>(parent, name, position);
        lever.ScreenText = BaseScene.Text(screen, name + "Text");
        // Enable and disable text both point at the same text object, which shows either the
        // engaged or the disengaged string.
        lever.EnableText = lever.ScreenText.ASCIITextObject;
        lever.DisableText = lever.ScreenText.ASCIITextObject;
        lever.EngageText = engaged;
        lever.DisengageText = disengaged;
        // The screen starts with the disengaged string, e.g. "DELETE RUN" or "NO SAVE".
        lever.ScreenText.DisplayText = disengaged;
        return lever;
    }

    // A trigger volume the player walks into.
    static GameObject Volume(GameObject parent, string name, Vector3 position, Vector3 size)
    {
        // Built inactive. Every caller here adds its component and then calls SetActive(true), so
        // the component wakes with its fields set.
        GameObject volume = Child(parent, name, false);
        // The position is set in world space, not relative to the parent.
        volume.transform.position = position;
        BoxCollider box = volume.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return volume;
    }

    // In HQ: the elevator that starts (or continues) a run, with the door before it that stays open while
    // someone is at it, the saved-run sign and the lever that deletes the run.
    public static void SavedRun(GameObject root)
    {
        // The door stands at z 6 in front of the elevator volume at z 8.
        Enemies.HQDoor(root, new Vector3(0f, 0f, 6f));
        GameObject elevator = Volume(root, "HQElevator", new Vector3(0f, 1f, 8f), new Vector3(2f, 2f, 2f));
        NextLevelTrigger start = elevator.AddComponent<NextLevelTrigger>();
        // The elevator always leads to "map01_sewers". It resets ammo and weapons and refills
        // health, without counting a completed map.
        start.NextMapName = "map01_sewers";
        start.IncreaseCompletedMapCount = false;
        start.ResetPlayerAmmo = true;
        start.ResetPlayerWeapons = true;
        start.ReplenishPlayerHealth = true;
        elevator.SetActive(true);

        // The sensor shares the door's position, (0, 1, 6). Its sign hangs between door and
        // elevator at (0, 1.2, 7).
        GameObject sensor = Volume(root, "SavedRunSensor", new Vector3(0f, 1f, 6f), new Vector3(2f, 2f, 2f));
        SaveGameContinueSensor continueSensor = sensor.AddComponent<SaveGameContinueSensor>();
        // IsHQSign is set only here; the save corner's sensor leaves it at its default.
        continueSensor.IsHQSign = true;
        continueSensor.SaveSign = Item(root, "SavedRunSign", new Vector3(0f, 1.2f, 7f));
        sensor.SetActive(true);

        GameObject group = Child(root, "DeleteSaveGroup");
        SaveDataDeleteLever delete = TextLever<SaveDataDeleteLever>(group, "DeleteSaveLever", new Vector3(1.5f, 1f, 6f), "DELETED", "DELETE RUN");
        // The lever gets its whole group as TopLevelObject.
        delete.TopLevelObject = group;
    }

    // In a generated level, beside the lift (whose exit then saves the run), shown once the map is clear:
    // the save lever and its sign, which rises while the player stands by it.
    public static void SaveCorner(GameObject parent, Vector3 position)
    {
        // Built inactive, with SaveLeverHider on the corner, and switched on last.
        GameObject corner = Child(parent, "SaveCorner", false);
        corner.AddComponent<SaveLeverHider>();
        TextLever<SaveLever>(corner, "SaveLever", position, "SAVE ON EXIT", "NO SAVE");
        GameObject sensor = Volume(corner, "SaveSensor", new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 2f));
        SaveGameContinueSensor sign = sensor.AddComponent<SaveGameContinueSensor>();
        // The sign mirrors the lever across x. For example, a lever at (1.5, 1, 3) gives a sign at
        // (-1.5, 1.2, 3) in the corner's local space.
        sign.SaveSign = Item(corner, "SaveSign", new Vector3(-position.x, 1.2f, position.z));
        sensor.SetActive(true);
        // In a monthly challenge, a mark over the lever while a save is due (a saved run leaves the challenge).
        Item(corner, "ChallengeInvalidator", position + Vector3.up * 0.6f).AddComponent<ChallengeInvalidator>();
        corner.SetActive(true);
    }

    // In HQ: the door to the practice area, and its entrance (stairs for players who died more than once).
    public static void PracticeDoor(GameObject root)
    {
        // The door is a 2 by 2 by 2 trigger at (-6, 1, 6) leading to "practice_area", without
        // counting a completed map.
        GameObject door = Volume(root, "PracticeDoor", new Vector3(-6f, 1f, 6f), new Vector3(2f, 2f, 2f));
        NextLevelTrigger trigger = door.AddComponent<NextLevelTrigger>();
        trigger.NextMapName = "practice_area";
        trigger.IncreaseCompletedMapCount = false;
        door.SetActive(true);
        GameObject entrance = Item(root, "PracticeEntrance", new Vector3(-6f, 0f, 4f));
        // The stairs floor is placed one unit along +z from the entrance.
        entrance.AddComponent<PracticeAreaEntrance>().StairsFloor = Item(root, "StairsFloor", new Vector3(-6f, 0f, 5f));
    }

    static PracticeArea.EnemyData Entry(GameObject prefab, int count)
    {
        // The photo and info are derived from the prefab's name. A prefab named "Drone" would give
        // the material "DronePhoto" and the info "DRONE # Practice target".
        return new PracticeArea.EnemyData { EnemyPrefab = prefab, SpawnCount = count, EnemyPhoto = new Material(prefab.name + "Photo"),
            EnemyInfo = prefab.name.ToUpper() + " # Practice target" };
    }

    // A copy of a base-scene gun (by drop name) lying on a rack's top (its lowest solid collider 5 mm above the
    // point), named as the range's and tutorial's unlock checks read it.
    static GameObject RackGun(GameObject range, string drop, Vector3 top)
    {
        // BaseScene.Weapons is indexed by the drop name, and the copy is made from that entry.
        GameObject gun = Object.Instantiate(BaseScene.Weapons[drop]);
        // Replacements run in order on substrings. "PlasmaPistolWeaponDrop" becomes
        // "PlasmaPistol", and "DartWeaponDrop" becomes "Dart" and then "DartGun".
        gun.name = drop.Replace("WeaponDrop", "").Replace("Bouncer", "BouncerShotgun").Replace("Dart", "DartGun").Replace("SPG", "SonicPulseGenerator");
        gun.transform.parent = range.transform;
        // The gun is moved to the top point first, because collider bounds are in world space and
        // must be read at the final spot.
        gun.transform.position = top;
        float bottom = float.PositiveInfinity;
        foreach (Collider collider in gun.GetComponentsInChildren<Collider>(true))
        {
            // Only enabled, non-trigger colliders on objects that are themselves active count
            // towards the bottom. At least one such collider is needed, or bottom stays at
            // positive infinity.
            if (collider.enabled && !collider.isTrigger && collider.gameObject.activeSelf)
            {
                bottom = Mathf.Min(bottom, collider.bounds.center.y - collider.bounds.extents.y);
            }
        }
        // The shift lifts the lowest solid point to 5 mm above the top. For example, with the top
        // at 0.96 and bottom at 0.9 the gun rises by 0.065, so its bottom ends at 0.965.
        gun.transform.position += Vector3.up * (top.y + 0.005f - bottom);
        return gun;
    }

    // The practice arena (screen, buttons, spawn points, lights, music, props) and the gun range.
    public static void Practice(GameObject root)
    {
        // Map reuses the HQ floor, music and reset setup under the title "Practice Area".
        // NextMapName returns to "map00_headquaters".
        MapStatic map = Map(root, "Practice Area");
        map.NextMapName = "map00_headquaters";
        // The exit trigger at (0, 1, -6) also leads back, without counting a completed map.
        GameObject exit = Volume(root, "PracticeExit", new Vector3(0f, 1f, -6f), new Vector3(2f, 2f, 2f));
        exit.AddComponent<NextLevelTrigger>().NextMapName = "map00_headquaters";
        exit.GetComponent<NextLevelTrigger>().IncreaseCompletedMapCount = false;
        exit.SetActive(true);

        // The control stays inactive until every PracticeArea field below is set.
        GameObject control = Child(root, "PracticeControl", false);
        control.transform.position = new Vector3(2f, 1f, 1f);
        PracticeArea practice = control.AddComponent<PracticeArea>();
        practice.EnemyContainer = Child(root, "EnemyContainer").transform;
        GameObject music = Child(control, "Music");
        practice.MusicController = music.AddComponent<PracticeAreaMusicController>();
        practice.MusicController.BaseMusic = music.AddComponent<AudioSource>();
        practice.MusicController.HighIntensityOverlay = music.AddComponent<AudioSource>();
        practice.Alarms = new[] { control.AddComponent<AudioSource>() };
        practice.BeepSource = control.AddComponent<AudioSource>();
        practice.ReadyBeep = new AudioClip("ReadyBeep", 0.3f);
        practice.CancelBeep = new AudioClip("CancelBeep", 0.3f);
        practice.EnemySpawnLocations = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            practice.EnemySpawnLocations[i] = Child(root, "EnemySpawn" + i).transform;
            // Spawn x = i * 3 - 4.5 gives -4.5, -1.5, 1.5 and 4.5 at z 12, centred on x 0.
            practice.EnemySpawnLocations[i].position = new Vector3(i * 3f - 4.5f, 0f, 12f);
        }
        GameObject screen = Item(control, "PracticeScreen", Vector3.up);
        screen.GetComponent<MeshRenderer>().material = new Material("Screen");
        practice.ScreenRenderer = screen.GetComponent<MeshRenderer>();
        practice.Screen = screen.AddComponent<GlitchScreen>();
        practice.InfoText = BaseScene.Text(screen, "PracticeInfo");
        practice.CountText = BaseScene.Text(screen, "PracticeCount");
        practice.KillText = BaseScene.Text(screen, "PracticeKills");
        practice.CountDownText = BaseScene.Text(screen, "PracticeCountDown");
        // Every kind the levels hold (one screen each), built once for this visit: the regular kinds come
        // three at a time, the named ones alone.
        practice.EnemyDatabase = new[] { Entry(Enemies.Drone(), 3), Entry(Enemies.Soldier(), 3), Entry(Enemies.SecurityRobot(), 3),
            Entry(Enemies.Stalker(), 3), Entry(Enemies.PistolSoldier(), 3), Entry(Enemies.GreenDrone(), 3), Entry(Enemies.RailStalker(), 3),
            Entry(Enemies.SewerRat(), 1), Entry(Enemies.LobbySecurityBot(), 1), Entry(Enemies.SpiderTank(), 1), Entry(Enemies.Accountant(), 1),
            Entry(Enemies.HazmatGuy(), 1), Entry(Enemies.JetPacker(), 1), Entry(Enemies.Leader(), 1) };
        practice.LockImage = new Material("Locked");
        practice.ButtonGreen = new Material("ButtonGreen");
        practice.ButtonYellow = new Material("ButtonYellow");
        practice.ButtonGrey = new Material("ButtonGrey");
        practice.ButtonRed = new Material("ButtonRed");
        // Prev and Next sit 0.2 either side, Less and More 0.4 either side, and Start 0.2 below.
        practice.PrevButton = Button(control, "PracticePrev", new Vector3(-0.2f, 0f, 0f));
        practice.NextButton = Button(control, "PracticeNext", new Vector3(0.2f, 0f, 0f));
        practice.StartButton = Button(control, "PracticeStart", new Vector3(0f, -0.2f, 0f));
        practice.MoreButton = Button(control, "PracticeMore", new Vector3(0.4f, 0f, 0f));
        practice.LessButton = Button(control, "PracticeLess", new Vector3(-0.4f, 0f, 0f));
        // Start is the long button, and Prev and Next share the next-button renderers.
        practice.LongButtonRenderer = practice.StartButton.GetComponent<MeshRenderer>();
        practice.NextButtonRenderers = new Renderer[] { practice.PrevButton.GetComponent<MeshRenderer>(), practice.NextButton.GetComponent<MeshRenderer>() };
        // Both light groups are created active. Switching between them is left to PracticeArea.
        practice.OnLights = new[] { Child(root, "FightLights") };
        practice.OffLights = new[] { Child(root, "CalmLights") };
        control.SetActive(true);

        GameObject props = Child(root, "Props", false);
        PracticePropsGenerator generator = props.AddComponent<PracticePropsGenerator>();
        generator.PillarTransforms = new[] { Child(props, "Pillar").transform };
        generator.PillarPropPrefabs = new[] { Engine.CreatePrefab("PillarCrate") };
        GameObject crate = Engine.CreatePrefab("Crate");
        crate.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
        generator.PropPrefabs = new[] { crate };
        // Up to 20 placement attempts for at most 5 props.
        generator.PlacementAttemps = 20;
        generator.PropLimit = 5;
        props.SetActive(true);

        GameObject range = Child(root, "GunRange", false);
        range.AddComponent<PracticeGunArea>().AmmoContainer = Child(range, "AmmoContainer").transform;
        GameObject rack = Child(range, "GunRack");
        // The rack's centre at y 0.48 and height 0.96 put its top at 0.96, the height handed to
        // RackGun. Its 8.5 length spans z -4.25 to 4.25.
        rack.transform.position = new Vector3(-3f, 0.48f, 0f);
        rack.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.96f, 8.5f);
        int place = 0;
        // Guns go in the dictionary's key order. The place counter only advances for guns actually
        // racked.
        foreach (string drop in BaseScene.Weapons.Keys)
        {
            // Not the minigun: HQ's cabinet hands it out.
            if (drop != "Minigun")
            {
                // z = place * 0.45 - 4 runs -4, -3.55 and onwards. Place 18 gives 4.1, still on
                // the rack, while place 19 gives 4.55, past its end.
                RackGun(range, drop, new Vector3(-3f, 0.96f, place++ * 0.45f - 4f));
            }
        }
        range.SetActive(true);
    }

    // The weapon tutorial room: a trigger volume with the page screen, its arrows and a gun on a rack. The
    // pages are read from ./Tutorial beside the program, as the engine runs the game from its folder.
    public static void TutorialRoom(GameObject root)
    {
        // This changes the working directory for the whole process, so every later relative path
        // resolves against the program's folder too.
        System.IO.Directory.SetCurrentDirectory(System.AppContext.BaseDirectory);
        GameObject room = Child(root, "TutorialRoom");
        room.transform.position = new Vector3(6f, 0f, -6f);
        // The volume is set in world space to (6, 1, -6), the room's own x and z, and is 4 by 2 by
        // 4.
        GameObject area = Volume(room, "TutorialArea", new Vector3(6f, 1f, -6f), new Vector3(4f, 2f, 4f));
        TutorialArea tutorial = area.AddComponent<TutorialArea>();
        GameObject screen = Item(room, "TutorialScreen", new Vector3(0f, 1.5f, 1.5f));
        screen.GetComponent<MeshRenderer>().material = new Material("BlankScreen");
        tutorial.ImageScreen = screen.GetComponent<MeshRenderer>();
        tutorial.TutorialText = BaseScene.Text(screen, "TutorialText");
        // Three page images, stepped through by the Prev and Next buttons.
        tutorial.TutorialImages = new[] { new Material("GettingStarted"), new Material("PlasmaPistolFire"), new Material("PlasmaPistolReload") };
        tutorial.PrevButton = Button(room, "TutorialPrev", new Vector3(-0.5f, 1f, 1.5f));
        tutorial.NextButton = Button(room, "TutorialNext", new Vector3(0.5f, 1f, 1.5f));
        GameObject rack = Child(room, "TutorialRack");
        // As with the range rack, the top at 0.96 matches the point handed to RackGun at the same
        // x and z.
        rack.transform.position = new Vector3(7f, 0.48f, -7f);
        rack.AddComponent<BoxCollider>().size = new Vector3(1f, 0.96f, 0.5f);
        // The copy is named "PlasmaPistol" and is parented to the room.
        RackGun(room, "PlasmaPistolWeaponDrop", new Vector3(7f, 0.96f, -7f));
        area.SetActive(true);
    }

    // HQ's props and run state: the stats reset for the next run, the radio, a cupboard, a bottle, and the marker on
    // the difficulty food nearest the free hand.
    public static void Props(GameObject root)
    {
        // StatsResetter sits on the HQ root itself.
        root.AddComponent<StatsResetter>();
        // Built inactive, as the map's music is, so that its source plays on waking with the clip set.
        GameObject radio = Item(root, "GhettoBlaster", new Vector3(5f, 1f, 3f));
        radio.SetActive(false);
        AudioSource music = radio.AddComponent<AudioSource>();
        music.clip = new AudioClip("RadioMusic", 120f);
        music.loop = true;
        radio.AddComponent<GhettoBlaster>();
        // The speaker is a child of the radio, 0.2 along its x, and vibrates by 0.002.
        Item(radio, "Speaker", new Vector3(0.2f, 0f, 0f)).AddComponent<Vibrator>().VibrationAmountLocal = 0.002f;
        radio.SetActive(true);

        // The cupboard door reuses the lever builder, so it swings about its x axis by up to 90,
        // and its AudioSource becomes the trigger audio below.
        BasicLever door = Lever<BasicLever>(root, "CupboardDoor", new Vector3(5f, 1f, 1f));
        KitchenOpenable cupboard = door.gameObject.AddComponent<KitchenOpenable>();
        door.gameObject.AddComponent<MeshRenderer>().material = new Material("CupboardDoor");
        cupboard.DoorTexture = door.gameObject.AddComponent<AnimatedTexture>();
        cupboard.DoorTexture.Columns = 2;
        cupboard.DoorTexture.PlayeOnAwake = false;
        // The door texture changes frame once the angle is less than -30.
        cupboard.TextureChangeCondition = KitchenOpenable.ConditionType.LessThan;
        cupboard.TextureChangeAngle = -30f;
        cupboard.OpenAudio = Child(door.gameObject, "Inside").AddComponent<AudioSource>();
        cupboard.QuietValue = 0f;
        // The open sound runs between a quiet value of 0 and a loud value of -60.
        cupboard.LoudValue = -60f;
        cupboard.TriggerAudio = door.GetComponent<AudioSource>();
        // A single trigger plays the bang in the -90 to -60 range, the far end of the lever's 90
        // of travel, with a buffer of 5.
        cupboard.Triggers = new[] { new KitchenOpenable.AudioTrigger { RangeMin = -90f, RangeMax = -60f, bufferSize = 5f, TriggerClip = new AudioClip("CupboardBang", 0.3f) } };

        GameObject bottle = Item(root, "LiquidBottle", new Vector3(5f, 1.1f, 2f));
        bottle.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.08f, 0.25f);
        // The bottle is kinematic and grabbable, like the trophies.
        bottle.AddComponent<Rigidbody>().isKinematic = true;
        bottle.AddComponent<Grabbable>();
        bottle.GetComponent<MeshRenderer>().material = new Material("Liquid");
        bottle.AddComponent<LiquidBottle>();

        // This reads the table built by Difficulty, which must already exist under the root.
        GameObject table = root.transform.Find("DifficultySetter").gameObject;
        FoodEatIndicator indicator = Child(table, "FoodEatIndicator").AddComponent<FoodEatIndicator>();
        // Passing true includes inactive objects. Every difficulty food is inactive when built, so
        // without it the list would miss them.
        indicator.Foods = table.GetComponentsInChildren<Food>(true);
        indicator.EatThisObjectPrefab = Engine.CreatePrefab("EatThis");
        // The marker prefab gets a MeshRenderer so it can be seen when placed.
        indicator.EatThisObjectPrefab.AddComponent<MeshRenderer>();
    }
}
