// The start: what the base scene holds for the levels, blank art: the map-title and loop banners'
// text, the left wrist's minimap and elevator button (both grow while the wrist faces the eye), the HUD's
// health and ammo digits and bars, the death screen's points and the shield power-up's countdown; the rig's parts
// that follow the head (HUD turn and timer, low-health warning, belt, shadow); the props a map holds for show.
using UnityEngine;

public static partial class BaseScene
{
    static partial void BuildLevels(GameController controller)
    {
        // Banners are prefabs the controller instantiates in front of the eye.
        controller.NewMaptext = Banner("NewMaptext");
        controller.Looptext = Banner("Looptext");
        controller.WinScreen = Banner("WinScreen");

        GameObject wrist = Child(controller.LeftController, "Wrist");
        GrowWhenFacing grower = wrist.AddComponent<GrowWhenFacing>();
        grower.WhatToLookAt = controller.MainCamera.transform;
        grower.GrowRate = 4f;
        // The teleport hint grows the minimap, whose markers and elevator button teleport.
        controller.LeftController.GetComponentInChildren<UITutorialController>().MapMan2000 = grower;
        MiniMap(wrist, grower);
        ElevatorButton(wrist, grower);
        // Moved down the arm with its parts, out of the hand's pointing reach (the hint keeps it grown).
        wrist.transform.localPosition = new Vector3(0, -0.3f, 0);
        Hud(controller.MainCamera.transform.Find("HUD").gameObject, controller);
        Body(controller);
        GameObject points = Child(controller.player.DeathScreen, "Points", false);
        PointsText score = points.AddComponent<PointsText>();
        score.ASCIITextObject = Glyphs;
        score.DisplayText = "Score #Score";
        points.SetActive(true);
        if (controller.ShieldPowerupEffect.GetComponent<PowerupEffect>() == null)
        {
            PowerupEffect shield = controller.ShieldPowerupEffect.AddComponent<PowerupEffect>();
            shield.BaseLabel = "SHIELD";
            shield.GlowEffect = Child(controller.ShieldPowerupEffect, "Glow").AddComponent<MeshRenderer>();
            Text(controller.ShieldPowerupEffect, "Countdown");
        }
    }

    static T Digit<T>(GameObject hud, string name, int column = 0) where T : HUDNumber
    {
        GameObject digit = Child(hud, name);
        digit.AddComponent<MeshRenderer>().material = new Material("HUDDigits");
        T number = digit.AddComponent<T>();
        number.ColumnIndex = column;
        return number;
    }

    // The HUD turns half way between the head and the body; its timer shows the run's time when the settings ask.
    static void Hud(GameObject hud, GameController controller)
    {
        HalfCopyRotation turn = hud.AddComponent<HalfCopyRotation>();
        turn.TransformOne = controller.MainCamera.transform;
        turn.TransformTwo = controller.movecap.transform;
        Text(hud, "Timer").gameObject.AddComponent<TimeDisplay>();
        Digit<HUDCurrentHP>(hud, "Health");
        Digit<HUDHeathBar>(hud, "HealthBar");
        Digit<HUDCurrentLoopNumber>(hud, "Loop");
        Digit<HUDCurrentMapNumber>(hud, "Map");
        foreach (AmmoType ammo in InventoryManager.AmmoTypes)
        {
            Digit<HUDAmmoNumber>(hud, ammo + "AmmoTens", 1).AmmunitionType = ammo;
            Digit<HUDAmmoNumber>(hud, ammo + "AmmoUnits").AmmunitionType = ammo;
            Digit<HUDAmmoBar>(hud, ammo + "AmmoBar").AmmunitionType = ammo;
        }
    }

    // The rig's parts that follow the head: the low-health warning grows before the eye and shrinks down after
    // three seconds; a belt at the body's waist, turning with the head; a shadow on the floor under the head.
    static void Body(GameController controller)
    {
        controller.LowHpIndicator.AddComponent<MeshRenderer>().material = new Material("LowHp");
        controller.LowHpIndicator.AddComponent<LowHealthAnimator>();
        GameObject belt = Child(controller.movecap.gameObject, "Belt");
        belt.AddComponent<MatchYToPlayerHead>().MatchFactor = 0.6f;
        CopyRotation turn = belt.AddComponent<CopyRotation>();
        turn.Origin = controller.MainCamera.transform;
        turn.CopyY = true;
        GameObject shadow = Child(controller.VRSpace, "Shadow");
        shadow.transform.localPosition = new Vector3(0f, -1.6f, 0f);
        shadow.AddComponent<MeshRenderer>().material = new Material("Shadow");
        shadow.AddComponent<FollowPlayer>();
    }

    // What a map holds for show, blank art: a cable slung between two posts, a screen whose texture scrolls
    // beside a tile showing one character, a sign that turns to the player, the backdrop that moves half the
    // player's walk and the sky's colour, a fan turning through its meshes, a crate at a random quarter turn, a
    // poster of a random picture, clutter that may not be there, a hanging lamp kept upright, a supply capsule.
    public static void Props(GameObject root)
    {
        GameObject props = Child(root, "Props");
        props.AddComponent<SetCameraBackgroundColour>().BackgroundColour = new Color(0.1f, 0.1f, 0.2f, 1f);
        GameObject cable = Child(props, "Cable");
        cable.AddComponent<MeshRenderer>().material = new Material("Cable");
        Cable wire = cable.AddComponent<Cable>();
        wire.StartPosition = Child(props, "CablePostA").transform;
        wire.EndPosition = Child(props, "CablePostB").transform;
        wire.StartPosition.localPosition = new Vector3(-4f, 3f, 6f);
        wire.EndPosition.localPosition = new Vector3(4f, 3f, 6f);
        GameObject screen = Child(props, "Screen");
        screen.AddComponent<MeshRenderer>().material = new Material("Scanlines");
        screen.AddComponent<SlidingTexture>().SlideOffset = new Vector2(0f, 0.5f);
        GameObject tile = Child(screen, "Character");
        tile.AddComponent<MeshRenderer>().material = new Material("Glyphs");
        tile.AddComponent<ASCIIQuad>().StartChar = 'A';
        GameObject sign = Child(props, "Sign");
        sign.transform.localPosition = new Vector3(3f, 1.5f, 3f);
        sign.AddComponent<AlwaysFacePlayer>().VerticalBillboard = true;
        GameObject backdrop = Child(props, "Backdrop");
        backdrop.transform.localPosition = new Vector3(0f, 5f, 30f);
        backdrop.AddComponent<HalfFollowPlayer>();
        MeshAnimator fan = Child(props, "Fan").AddComponent<MeshAnimator>();
        fan.Meshes = new[] { new Mesh(), new Mesh(), new Mesh() };
        RandomStartRotation crate = Child(props, "Crate").AddComponent<RandomStartRotation>();
        crate.YAxisRotationStepAmount = 90f;
        crate.YAxisRotationStepRange = 4;
        GameObject poster = Child(props, "Poster");
        poster.AddComponent<MeshRenderer>().material = new Material("Poster");
        poster.AddComponent<RandomMaterial>().materials = new[] { new Material("PosterA"), new Material("PosterB") };
        Child(props, "Clutter").AddComponent<RandomlyRemove>();
        GameObject lamp = Child(props, "Lamp");
        lamp.transform.localRotation = Quaternion.Euler(10f, 30f, 5f);
        lamp.AddComponent<RotationFreeze>();
        // A supply capsule: its shell and a clip to take (bullets do not push it out); gone once the clip is taken.
        GameObject capsule = Child(props, "DropCapsule");
        capsule.transform.localPosition = new Vector3(-8f, 1f, -8f);
        capsule.AddComponent<DropCapsule>();
        Child(capsule, "Shell").AddComponent<MeshRenderer>().material = new Material("Capsule");
        GameObject clip = Object.Instantiate(Weapons["SMGWeaponDrop"].GetComponent<GunController>().MagazinePrefab);
        clip.transform.parent = capsule.transform;
        clip.transform.localPosition = Vector3.zero;
        clip.GetComponent<Rigidbody>().isKinematic = true;
        clip.GetComponent<Loadable>().NewPickup = true;
    }

    static GameObject Banner(string name)
    {
        GameObject banner = Engine.CreatePrefab(name);
        Text(banner, "Text").gameObject.SetActive(true);
        return banner;
    }

    static GameObject Icon(string name)
    {
        GameObject icon = Engine.CreatePrefab(name);
        icon.AddComponent<MeshRenderer>();
        return icon;
    }

    static void MiniMap(GameObject wrist, GrowWhenFacing grower)
    {
        GameObject panel = Child(wrist, "MiniMapPanel");
        panel.AddComponent<MeshRenderer>();
        GameObject tiles = Child(wrist, "MiniMap", false);
        MiniMap map = tiles.AddComponent<MiniMap>();
        map.Grower = grower;
        map.MapMapRenderer = panel.GetComponent<MeshRenderer>();
        map.SafeMaterial = new Material("MapSafe");
        map.DangerMaterial1 = new Material("MapDanger1");
        map.DangerMaterial2 = new Material("MapDanger2");
        map.NoMapText = Child(wrist, "NoMapText");
        map.MutatorScreen = Child(wrist, "MutatorScreen", false);
        map.MutatorText = Text(map.MutatorScreen, "MutatorText");
        foreach (string icon in new[] { "NoWeaponIcon", "PistolIcon", "SMGIcon", "AssaultRilfeIcon", "ShotgunIcon", "BouncerIcon",
            "RailgunIcon", "LaserIcon", "GrenadeLauncherIcon", "RocketLauncherIcon", "DartGunIcon", "RevolverIcon", "StickyIcon",
            "SPGIcon", "BlastIcon", "LaserPistolIcon", "BowIcon", "MinigunIcon", "OldSchoolIcon" })
        {
            typeof(MiniMap).GetField(icon).SetValue(map, Child(wrist, icon, false));
        }
        MiniMapTileSet set = map.TileSet;
        foreach (System.Reflection.FieldInfo field in typeof(MiniMapTileSet).GetFields())
        {
            field.SetValue(set, Icon("MiniMap" + field.Name));
        }
        set.TeleportMarker.AddComponent<Pressable>();
        set.TeleportMarker.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.01f, 0.1f);
        set.TeleportMarker.AddComponent<TeleportMarker>().TeleportEffect = TeleportFlash();
        tiles.SetActive(true);
    }

    // The flash where the player teleports from, gone after two frames.
    static GameObject TeleportFlash()
    {
        GameObject flash = Engine.CreatePrefab("TeleportEffect");
        flash.AddComponent<RemoveAfterFrames>();
        return flash;
    }

    static void ElevatorButton(GameObject wrist, GrowWhenFacing grower)
    {
        GameObject holder = Child(wrist, "ElevatorButton", false);
        ElevatorButton button = holder.AddComponent<ElevatorButton>();
        button.Grower = grower;
        button.ButtonNotReady = Child(holder, "ElevatorButtonNotReady");
        button.ButtonReady = Child(holder, "ElevatorButtonReady", false);
        button.ButtonReady.layer = LayerMask.NameToLayer("Menu");
        button.ButtonReady.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.02f, 0.05f);
        button.ButtonReady.AddComponent<Pressable>();
        button.TeleportEffect = TeleportFlash();
        holder.SetActive(true);
    }
}
