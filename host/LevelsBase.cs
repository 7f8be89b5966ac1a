// The start: what the base scene holds for the levels (J17-J20), blank art: the map-title and loop banners'
// text, the left wrist's minimap and elevator button (both grow while the wrist faces the eye), the HUD's
// health and ammo digits and bars, the death screen's points and the shield power-up's countdown.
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
        wrist.transform.localPosition = new Vector3(0, -0.3f, 0);
        GrowWhenFacing grower = wrist.AddComponent<GrowWhenFacing>();
        grower.WhatToLookAt = controller.MainCamera.transform;
        grower.GrowRate = 4f;
        MiniMap(wrist, grower);
        ElevatorButton(wrist, grower);
        Hud(controller.MainCamera.transform.Find("HUD").gameObject);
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

    static void Hud(GameObject hud)
    {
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
        set.TeleportMarker.AddComponent<TeleportMarker>().TeleportEffect = Engine.CreatePrefab("TeleportEffect");
        tiles.SetActive(true);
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
        button.TeleportEffect = Engine.CreatePrefab("TeleportEffect");
        holder.SetActive(true);
    }
}
