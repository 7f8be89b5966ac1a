// The wrist menu on the left hand: MenuButton with a GrowWhenFacing watch and a Pressable
// button, and the menu prefabs whose entries are the MenuOption* classes (text glyphs one unit
// each, scaled to 1 cm, on the Menu layer). Also what follows the setup choices on the hands:
// a HandednessManager with a locomoter and a rotator per hand, and a controller model per headset.
using System;
using UnityEngine;

public static partial class BaseScene
{
    static GameObject TextNormal, TextSelected;

    static partial void BuildWristMenu(GameObject leftHand, GameObject rightHand)
    {
        GameObject rig = leftHand.transform.parent.gameObject;
        BuildSetupFollowers(rig, leftHand, rightHand);
        BuildWristMenuParts(rig, leftHand);
        BuildHints(rig, leftHand, rightHand);
    }

    // The hands' hints: the wrist menu hint while the watch hand is empty, until the menu is first opened
    // (MainMenuTutorial); on the watch hand (the left, as its controller's name tells), unless only the other hand
    // holds something, the teleport hint (the map clear) or else the menu hint, growing the wrist's minimap for the
    // teleport hint (UITutorialController; BuildLevels gives it the minimap); on the other hand, holding something
    // while the watch hand holds nothing, the teleport hint once the map is clear (TeleportTutorial). "Reset
    // tutorials" brings them back.
    static void BuildHints(GameObject rig, GameObject leftHand, GameObject rightHand)
    {
        Grabber left = leftHand.GetComponentInChildren<Grabber>();
        Grabber right = rightHand.GetComponentInChildren<Grabber>();
        GameObject menuHint = Child(leftHand, "WristMenuHint");
        menuHint.AddComponent<MeshRenderer>();
        menuHint.AddComponent<MainMenuTutorial>().HandGrabber = left;
        UITutorialController hints = Child(leftHand, "Hints").AddComponent<UITutorialController>();
        hints.ThisGrabber = left;
        hints.OtherGrabber = right;
        hints.TeleportRenderer = Child(hints.gameObject, "TeleportHint").AddComponent<MeshRenderer>();
        hints.MenuRenderer = Child(hints.gameObject, "MenuHint").AddComponent<MeshRenderer>();
        GameObject teleport = Child(rightHand, "HandTeleportHint");
        teleport.AddComponent<MeshRenderer>();
        TeleportTutorial tutorial = teleport.AddComponent<TeleportTutorial>();
        tutorial.ThisGrabber = right;
        tutorial.OtherGrabber = left;
        tutorial.MapMan2000 = teleport.AddComponent<GrowWhenFacing>();
        tutorial.MapMan2000.WhatToLookAt = rig.transform.Find("Camera (eye)");
    }

    // What follows the setup choices: locomoter and rotator per hand switched by the
    // HandednessManager, and one controller model per headset (HMDSpecificObject).
    static void BuildSetupFollowers(GameObject rig, GameObject leftHand, GameObject rightHand)
    {
        HandednessManager handedness = Child(rig, "HandednessManager").AddComponent<HandednessManager>();
        handedness.LeftLocomoter = Child(leftHand, "Locomoter");
        handedness.RightLocomoter = Child(rightHand, "Locomoter");
        handedness.LeftRotator = Rotator(leftHand);
        handedness.RightRotator = Rotator(rightHand);
        foreach (Settings.HeadMountedDisplay hmd in Settings.HeadMountedDisplays)
        {
            Child(leftHand, "Model" + hmd).AddComponent<HMDSpecificObject>().HMD = hmd;
            Child(rightHand, "Model" + hmd).AddComponent<HMDSpecificObject>().HMD = hmd;
        }
    }

    static void BuildWristMenuParts(GameObject rig, GameObject leftHand)
    {
        TextNormal = Engine.CreatePrefab("MenuTextNormal");
        TextNormal.AddComponent<MeshRenderer>().material = new Material("MenuTextNormal");
        TextSelected = Engine.CreatePrefab("MenuTextSelected");
        TextSelected.AddComponent<MeshRenderer>().material = new Material("MenuTextSelected");

        GameObject wrist = Child(leftHand, "WristMenu");
        wrist.transform.localPosition = new Vector3(0f, 0.05f, 0f);
        MenuButton button = wrist.AddComponent<MenuButton>();
        GameObject watch = Child(wrist, "Watch");
        button.Grower = watch.AddComponent<GrowWhenFacing>();
        button.Grower.WhatToLookAt = rig.transform.Find("Camera (eye)");
        button.ButtonNotReady = Child(watch, "ButtonNotReady", false);
        button.ButtonReady = Child(watch, "ButtonReady", false);
        button.ButtonReady.AddComponent<SphereCollider>().radius = 0.02f;
        button.ButtonReady.AddComponent<Pressable>();
        button.MenuTransform = Child(wrist, "MenuAnchor").transform;
        button.MenuTransform.localPosition = new Vector3(0f, 0.1f, 0.1f);

        button.MenuPrefab = Menu("Menu",
            e => Change(e, "Game", MenuButton.Submenu.GameMenu),
            e => Change(e, "Movement", MenuButton.Submenu.MovementMenu),
            e => Change(e, "Turning", MenuButton.Submenu.TurningMenu),
            e => Change(e, "Audio", MenuButton.Submenu.AudioMenu),
            e => Change(e, "Performance", MenuButton.Submenu.PerformanceMenu));
        button.MenuPrefab.AddComponent<BaseMenu>();
        button.GameMenuPrefab = Menu("GameMenu", Back,
            e => e.AddComponent<MenuOptionHMD>(),
            e => e.AddComponent<MenuOptionHandedness>(),
            e => e.AddComponent<MenuOptionTracking>(),
            e => e.AddComponent<MenuOptionGore>(),
            e => e.AddComponent<MenuOptionHoveringGuns>(),
            e => e.AddComponent<MenuOptionDisableNeedles>(),
            e => e.AddComponent<MenuOptionBowAimGuide>(),
            e => e.AddComponent<MenuOptionDoubleTapDrop>(),
            e => e.AddComponent<MenuOptionDoubleTapSensitivity>(),
            e => Labelled(e, e.AddComponent<MenuOptionResetTutorials>(), "Reset tutorials"),
            e => AreYouSure(e, "Restart", Confirm<MenuOptionRestart>(e, "Yes, restart", "map00_headquaters")),
            e => AreYouSure(e, "Reset everything", Confirm<MenuOptionResetEverything>(e, "Yes, reset everything", "StartArea")));
        button.MovementMenuPrefab = Menu("MovementMenu", Back,
            e => e.AddComponent<MenuOptionMovementStyle>(),
            e => Labelled(e, e.AddComponent<MenuOptionMovementMode>(), "MovementMode"),
            e => e.AddComponent<MenuoptionMovementBase>(),
            e => e.AddComponent<MenuOptionMovementSmoothing>(),
            e => e.AddComponent<MenuOptionComfortMode>(),
            e => e.AddComponent<MenuOptionFixedSpeed>(),
            e => e.AddComponent<MenuOptionToggleRun>(),
            e => e.AddComponent<MenuOptionTeleportType>(),
            e => e.AddComponent<MenuOptionSwapThumbsticks>(),
            e => e.AddComponent<MenuOptionFrontArrow>());
        button.TurningMenuPrefab = Menu("TurningMenu", Back,
            e => e.AddComponent<MenuOptionSnapTurningMode>(),
            e => e.AddComponent<MenuOptionTurnAngle>(),
            e => e.AddComponent<MenuOptionRotationSmoothing>());
        button.AudioMenuPrefab = Menu("AudioMenu", Back,
            e => e.AddComponent<MenuOptionMasterVolume>(),
            e => e.AddComponent<MenuOptionMusicVolume>());
        button.PerformanceMenuPrefab = Menu("PerformanceMenu", Back,
            e => e.AddComponent<MenuOptionTargetFramerate>(),
            e => e.AddComponent<MenuOptionAdaptiveQualityEnabled>(),
            e => e.AddComponent<MenuOptionAdaptiveQualityLevel>(),
            e => e.AddComponent<MenuOptionMSAA>());
    }

    static GameObject Rotator(GameObject hand)
    {
        GameObject rotator = Child(hand, "Rotator");
        rotator.AddComponent<FrontFacingRotator>().VRWrapper = hand.GetComponent<SteamVRWrapper>();
        return rotator;
    }

    // A menu prefab: one entry a row, 5 cm apart downwards, named after its class (the tooltip too).
    static GameObject Menu(string name, params Func<GameObject, MenuOption>[] entries)
    {
        GameObject menu = Engine.CreatePrefab(name);
        for (int i = 0; i < entries.Length; i++)
        {
            GameObject entry = Child(menu, "Entry" + i, false);
            entry.layer = LayerMask.NameToLayer("Menu");
            entry.transform.localPosition = new Vector3(0f, -i * 0.05f, 0f);
            entry.transform.localScale = Vector3.one * 0.01f;
            MenuOption option = entries[i](entry);
            option.ASCIITextNormal = TextNormal;
            option.ASCIITextSelected = TextSelected;
            option.ASCIITextObject = TextNormal;
            if (entry.name == "Entry" + i)
            {
                entry.name = option.GetType().Name.Replace("MenuOption", "").Replace("Menuoption", "");
            }
            if (string.IsNullOrEmpty(option.ToolTipText))
            {
                option.ToolTipText = entry.name;
            }
            entry.SetActive(true);
        }
        return menu;
    }

    static MenuOption Back(GameObject entry)
    {
        return Change(entry, "Back", MenuButton.Submenu.BaseMenu);
    }

    static MenuOption Change(GameObject entry, string label, MenuButton.Submenu submenu)
    {
        MenuOptionChangeMenu option = entry.AddComponent<MenuOptionChangeMenu>();
        option.Options = new[] { label };
        option.MenuToSwitchTo = submenu;
        option.ToolTipText = label + " menu";
        entry.name = label;
        return option;
    }

    static MenuOption Labelled(GameObject entry, MenuOption option, string label)
    {
        option.DisplayText = label;
        entry.name = label;
        return option;
    }

    // "Are you sure?": selecting it shows (or hides again) the confirming entry beside it.
    static MenuOption AreYouSure(GameObject entry, string label, GameObject confirm)
    {
        MenuOptionAreYouSure option = entry.AddComponent<MenuOptionAreYouSure>();
        option.DisplayText = label;
        option.ToolTipText = "Are you sure?";
        option.ObjectsToHideAndShow = new[] { confirm };
        entry.name = label;
        return option;
    }

    static GameObject Confirm<T>(GameObject entry, string label, string nextMap) where T : MenuOption
    {
        GameObject confirm = Child(entry.transform.parent.gameObject, "Confirm" + typeof(T).Name.Replace("MenuOption", ""), false);
        confirm.layer = entry.layer;
        confirm.transform.localPosition = entry.transform.localPosition + new Vector3(0.3f, 0f, 0f);
        confirm.transform.localScale = entry.transform.localScale;
        NextLevelTrigger trigger = confirm.AddComponent<NextLevelTrigger>();
        trigger.NextMapName = nextMap;
        trigger.IncreaseCompletedMapCount = false;
        trigger.ClearPlayerState = true;
        trigger.ResetPlayerAmmo = true;
        trigger.ResetPlayerWeapons = true;
        trigger.ReplenishPlayerHealth = true;
        T option = confirm.AddComponent<T>();
        option.ASCIITextNormal = TextNormal;
        option.ASCIITextSelected = TextSelected;
        option.ASCIITextObject = TextNormal;
        option.DisplayText = label;
        option.ToolTipText = label;
        return confirm;
    }
}
