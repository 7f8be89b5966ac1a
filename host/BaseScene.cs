// The start: builds the base scene the engine would load (blank placeholder art), with what
// GameController's and GlobalGameInfo's fields and lookups need. Tests reuse it.
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

public static partial class BaseScene
{
    public static GameController Controller;

    /// <summary>
    /// Initializes the stand-ins, registers the scenes and builds the base scene; the game starts
    /// on the next frame.
    /// </summary>
    public static GameController Build()
    {
        Engine.Reset();
        SteamVR_Input.Initialize();
        Scenes.Register();

        new GameObject("GlobalGameInfo").AddComponent<GlobalGameInfo>();
        new GameObject("SteamManager").AddComponent<SteamManager>();
        new GameObject("AchievementWrapper").AddComponent<AchievementWrapper>();
        new GameObject("LeaderBoardWrapper").AddComponent<LeaderBoardWrapper>();
        new GameObject("DropContainer");

        GameObject gameObject = new GameObject("GameController");
        gameObject.SetActive(false);
        GameController controller = gameObject.AddComponent<GameController>();
        gameObject.AddComponent<SceneChanger>();
        gameObject.AddComponent<NextLevelTrigger>();
        gameObject.AddComponent<AstarPath>();

        GameObject vrSpace = new GameObject("VRSpace");
        GameObject rig = Child(vrSpace, "[CameraRig]");
        GameObject eye = Child(rig, "Camera (eye)");
        controller.MainCamera = eye.AddComponent<Camera>();
        eye.AddComponent<ValveCamera>();
        Child(eye, "HUD");
        controller.VRSpace = vrSpace;
        controller.LeftController = Hand(rig, "LeftController", SteamVR_Input_Sources.LeftHand);
        controller.RightController = Hand(rig, "RightController", SteamVR_Input_Sources.RightHand);
        Hand left = controller.LeftController.GetComponent<Hand>();
        Hand right = controller.RightController.GetComponent<Hand>();
        left.otherHand = right;
        right.otherHand = left;
        controller.LeftController.GetComponentInChildren<Grabber>().OtherGrabber = controller.RightController.GetComponentInChildren<Grabber>();
        controller.RightController.GetComponentInChildren<Grabber>().OtherGrabber = controller.LeftController.GetComponentInChildren<Grabber>();

        controller.movecap = Child(vrSpace, "PlayerCapsule").AddComponent<CapsuleCollider>();
        GameObject player = Child(eye, "PlayerHeadSphere");
        player.tag = "Player";
        player.AddComponent<Damageable>();
        player.AddComponent<InventoryManager>();
        controller.player = player.AddComponent<PlayerController>();
        controller.player.DeathScreen = Child(eye, "DeathScreen");
        controller.player.PainPlane = Child(eye, "PainPlane");
        controller.player.MouthTransform = Child(eye, "Mouth").transform;

        GameObject fader = Child(eye, "MapFader");
        fader.AddComponent<MeshRenderer>().material = new Material("Fader");
        controller.MapFaderController = fader.AddComponent<MapFader>();
        controller.MessageSystem = MessageDisplay(eye);
        controller.GameObjectPooler = gameObject.AddComponent<ObjectPooler>();

        controller.WinScreen = Child(eye, "WinScreen", false);
        controller.PressToContinue = Child(eye, "PressToContinue", false);
        controller.LowHpIndicator = Child(eye, "LowHpIndicator", false);
        controller.NewMaptext = Child(eye, "NewMaptext", false);
        controller.ChallengeBanner = Child(eye, "ChallengeBanner", false);
        controller.Looptext = Child(eye, "Looptext", false);
        controller.HuntedIcon = Child(eye, "HuntedIcon", false);
        controller.RedDropBack = DropBack("RedDropBack");
        controller.GreenDropBack = DropBack("GreenDropBack");
        controller.OrangeDropBack = DropBack("OrangeDropBack");
        controller.PurpleDropBack = DropBack("PurpleDropBack");
        controller.FreeReloadPowerupEffect = Child(eye, "FreeReloadPowerupEffect", false);
        controller.ShieldPowerupEffect = Child(eye, "ShieldPowerupEffect", false);
        controller.BrokenHelmetEffect = Child(eye, "BrokenHelmetEffect", false);

        BuildWristMenu(controller.LeftController, controller.RightController);
        BuildWeapons(controller);
        BuildEnemies(controller);
        BuildLevels(controller);
        BuildServices(controller);
        BuildPlayer(controller);

        Controller = controller;
        gameObject.SetActive(true);
        return controller;
    }

    // Filled by the parts of the game that the base scene holds, each in its own file.
    static partial void BuildWristMenu(GameObject leftHand, GameObject rightHand);

    static partial void BuildWeapons(GameController controller);

    static partial void BuildEnemies(GameController controller);

    static partial void BuildLevels(GameController controller);

    static partial void BuildServices(GameController controller);

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }

    static GameObject Glyphs;

    /// <summary>
    /// An ASCIIText with the glyph sheet template it builds its mesh from.
    /// </summary>
    public static ASCIIText Text(GameObject parent, string name)
    {
        if (Glyphs == null)
        {
            Glyphs = Engine.CreatePrefab("ASCIITextObject");
            Glyphs.AddComponent<MeshRenderer>().material = new Material("Glyphs");
        }
        GameObject text = Child(parent, name, false);
        ASCIIText ascii = text.AddComponent<ASCIIText>();
        ascii.ASCIITextObject = Glyphs;
        text.SetActive(true);
        return ascii;
    }

    // A controller (named from its side, as the hints read it) with the device parts and the menu pointer; the Grabber
    // on a child, which finds the wrapper above it and which the pointer hides (with what it holds) while pointing.
    static GameObject Hand(GameObject rig, string name, SteamVR_Input_Sources source)
    {
        GameObject hand = Child(rig, name);
        hand.AddComponent<Hand>().handType = source;
        hand.AddComponent<SteamVR_Behaviour_Skeleton>().fallbackPoser = hand.AddComponent<SteamVR_Skeleton_Poser>();
        hand.AddComponent<SteamVRWrapper>();
        GameObject grip = Child(hand, "Grabber");
        Grabber grabber = grip.AddComponent<Grabber>();
        grabber.TriggerTutorial = Child(hand, "TriggerTutorial", false);
        // The hand model sits at the controller offset of the settings (moved again on each level change).
        GameObject offset = Child(hand, "ControllerOffset");
        offset.AddComponent<ViveChildOffsetter>();
        grabber.HandModel = Child(offset, "HandModel");
        Text(hand, "ToolTip");
        hand.AddComponent<MenuSelector>().ThisHandGrabber = grabber;
        return hand;
    }

    // The coloured back a drop shows (GameController.MakeIntoDrop; VisiblePickup grows it as the drop's last child):
    // a card turned to the player with a glow that throbs, every drop's in step.
    static GameObject DropBack(string name)
    {
        GameObject back = Engine.CreatePrefab(name);
        back.AddComponent<AlwaysFacePlayer>();
        GameObject glow = Child(back, "Glow");
        glow.AddComponent<MeshRenderer>().material = new Material(name);
        glow.AddComponent<Throbbing>().RandomizeStart = false;
        return back;
    }

    static MessageDisplay MessageDisplay(GameObject eye)
    {
        GameObject messages = Child(eye, "MessageDisplay", false);
        messages.AddComponent<Animator>().controller = new AnimatorController()
            .State("Idle", 0f, true)
            .State("Play", 2f)
            .Event("Play", 2f, "OnEndAnimation")
            .Transition("Any", "Play", "Play")
            .Transition("Play", "Idle", null);
        MessageDisplay display = messages.AddComponent<MessageDisplay>();
        display.MainText = Text(messages, "MainText");
        display.ShadowText = Text(messages, "ShadowText");
        return display;
    }
}
