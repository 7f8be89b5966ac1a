// The start: the headquarters ("map00_headquaters") and the practice area ("practice_area") with what
// the HQ jobs (J9-J15) need, with blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
    static partial void Headquarters()
    {
        HQ.PlayerParts();
        GameObject root = GameObject.Find("Headquarters");
        HQ.Map(root, "Headquarters");
        HQ.Difficulty(root);
        HQ.TrophyRoom(root);
    }

    static partial void PracticeArea()
    {
    }
}

public static class HQ
{
    // The player's body capsule and mouth, and the map-title banners' text, where the base scene has none yet.
    public static void PlayerParts()
    {
        GameController controller = BaseScene.Controller;
        if (controller.NewMaptext.GetComponentInChildren<ASCIIText>(true) == null)
        {
            controller.NewMaptext = Engine.CreatePrefab("NewMaptext");
            BaseScene.Text(controller.NewMaptext, "Text");
            controller.Looptext = Engine.CreatePrefab("Looptext");
            BaseScene.Text(controller.Looptext, "Text");
        }
        GameObject body = controller.player.gameObject;
        if (body.GetComponent<VRPlayerCapsule>() == null)
        {
            body.AddComponent<Rigidbody>().isKinematic = true;
            VRPlayerCapsule capsule = body.AddComponent<VRPlayerCapsule>();
            capsule.HeadLocation = controller.MainCamera.transform;
            capsule.VRCameraRig = controller.MainCamera.transform.parent.gameObject;
        }
        GameObject mouth = controller.player.MouthTransform.gameObject;
        if (mouth.GetComponent<Mouth>() == null)
        {
            mouth.AddComponent<SphereCollider>().isTrigger = true;
            mouth.GetComponent<SphereCollider>().radius = 0.1f;
            mouth.AddComponent<Rigidbody>().isKinematic = true;
            mouth.AddComponent<Mouth>().MouthOwner = body.GetComponent<Damageable>();
        }
    }

    public static MapStatic Map(GameObject root, string title)
    {
        root.SetActive(false);
        MapStatic map = root.AddComponent<MapStatic>();
        map.MapName = title;
        map.AddToTime = false;
        map.ManuallyCreatedDropContainer = BaseScene.Child(root, "DropContainer");
        map.MapScanOrigin = root.transform;
        root.SetActive(true);
        return map;
    }

    // J9: the difficulty table: a sign and a food per difficulty (the spicy ones hidden until unlocked).
    public static void Difficulty(GameObject root)
    {
        GameObject table = BaseScene.Child(root, "DifficultySetter");
        table.transform.position = new Vector3(1f, 1f, 1f);
        DifficultySetter setter = table.AddComponent<DifficultySetter>();
        setter.Pivot = BaseScene.Child(table, "Pivot").transform;
        setter.TeleportEffectPrefab = Engine.CreatePrefab("FoodTeleportEffect");
        string[] signs = { "EasySign", "MediumSign", "HardSign", "SpicySign" };
        string[] foods = { "Cheese", "Steak", "Chili", "HotSauce" };
        setter.Signs = new GameObject[4];
        setter.Food = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject sign = BaseScene.Child(setter.Pivot.gameObject, signs[i]);
            sign.transform.localPosition = new Vector3(i * 0.3f, 0.3f, 0f);
            sign.AddComponent<MeshRenderer>();
            sign.AddComponent<DifficultySignController>().SignDifficulty = (GlobalGameInfo.Difficulty)i;
            sign.AddComponent<Grabbable>();
            sign.AddComponent<Rigidbody>().isKinematic = true;
            setter.Signs[i] = sign;

            GameObject food = BaseScene.Child(table, foods[i], false);
            food.transform.localPosition = new Vector3(i * 0.3f, 0f, 0f);
            food.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
            food.AddComponent<Rigidbody>().isKinematic = true;
            food.AddComponent<Grabbable>();
            food.AddComponent<DifficultyFood>().NewGameDifficulty = (GlobalGameInfo.Difficulty)i;
            setter.Food[i] = food;
        }
    }

    static GameObject Item(GameObject parent, string name, Vector3 position)
    {
        GameObject item = BaseScene.Child(parent, name);
        item.transform.localPosition = position;
        item.AddComponent<MeshRenderer>();
        return item;
    }

    // A trophy: grabbable, with its description text shown while held.
    static T Trophy<T>(GameObject shelf, string name, float x, GameObject missing, string text) where T : Trophy
    {
        GameObject item = Item(shelf, name, new Vector3(x, 0f, 0f));
        item.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);
        item.AddComponent<Rigidbody>().isKinematic = true;
        item.AddComponent<Grabbable>();
        BaseScene.Text(item, "Description").gameObject.SetActive(false);
        T trophy = item.AddComponent<T>();
        trophy.DescriptionText = text;
        trophy.HintText = "LOCKED: " + name;
        trophy.MissingTrophyPrefab = missing;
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
        GameObject icon = Item(icons, typeof(T).Name, new Vector3(i * 0.3f, 0f, 0f));
        icon.GetComponent<MeshRenderer>().material = new Material("UnlockIcon");
        icon.layer = LayerMask.NameToLayer("Menu");
        icon.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
        AnimatedTexture frames = icon.AddComponent<AnimatedTexture>();
        frames.Columns = 2;
        frames.PlayeOnAwake = false;
        icon.AddComponent<ToolTipText>().Text = "LOCKED";
        icon.AddComponent<T>();
    }

    // J10: trophies, unlock icons, the completion pie, the minigun cabinet and the challenge panel.
    public static void TrophyRoom(GameObject root)
    {
        GameObject shelf = BaseScene.Child(root, "TrophyShelf");
        shelf.transform.position = new Vector3(-3f, 1f, 2f);
        GameObject missing = Engine.CreatePrefab("MissingTrophy");
        missing.AddComponent<MeshRenderer>();
        BaseScene.Text(missing, "Description").gameObject.SetActive(false);
        missing.AddComponent<Grabbable>();
        missing.AddComponent<StaticTrophy>();
        WeaponTrophy revolver = Trophy<WeaponTrophy>(shelf, "RevolverTrophy", 0f, missing, "REVOLVER KILLS: !!!!");
        revolver.WeaponID = SaveFile.WeaponUnlockFlags.Revolver;
        DroneTrophy drone = Trophy<DroneTrophy>(shelf, "DroneTrophy", 0.5f, missing, "DRONES DOWN: !!!!");
        SpicyTrophy spicy = Trophy<SpicyTrophy>(shelf, "SpicyTrophy", 1f, missing, "SPICY!");

        GameObject icons = BaseScene.Child(root, "UnlockIcons");
        Icon<BlastPistolUnlockIcon>(icons, 0);
        Icon<DartGunUnlockIcon>(icons, 1);
        Icon<LaserPistolUnlockIcon>(icons, 2);
        Icon<RevolverUnlockIcon>(icons, 3);
        Icon<SPGUnlockIcon>(icons, 4);
        Icon<StickyLauncherUnlockIcon>(icons, 5);

        GameObject pieObject = Item(root, "ProgressPie", new Vector3(-3f, 2f, 2f));
        pieObject.GetComponent<MeshRenderer>().material = new Material("Pie");
        AnimatedTexture pieFrames = pieObject.AddComponent<AnimatedTexture>();
        pieFrames.Columns = 4;
        pieFrames.Rows = 5;
        pieFrames.PlayeOnAwake = false;
        ProgressPie pie = pieObject.AddComponent<ProgressPie>();
        pie.PieTexture = pieFrames;
        pie.PieText = BaseScene.Text(pieObject, "PieText");
        pie.Trophies = new StaticTrophy[] { revolver, drone, spicy };

        GameObject cabinet = BaseScene.Child(root, "MinigunCabinet", false);
        MinigunCabinet minigunCabinet = cabinet.AddComponent<MinigunCabinet>();
        minigunCabinet.GlassCase = Item(cabinet, "GlassCase", Vector3.zero);
        minigunCabinet.MinigunGrabbable = Item(cabinet, "Minigun", Vector3.zero).AddComponent<Grabbable>();
        minigunCabinet.MinigunGrabbable2 = Item(cabinet, "Minigun2", Vector3.right).AddComponent<Grabbable>();
        minigunCabinet.TrophyProgressPie = pie;
        cabinet.SetActive(true);

        GameObject panels = BaseScene.Child(root, "PanelUnlockController", false);
        PanelUnlockController unlock = panels.AddComponent<PanelUnlockController>();
        unlock.ChallengePanel = BaseScene.Child(root, "ChallengePanel", false);
        unlock.BlueGunWallSegment = Item(root, "BlueGunWallSegment", new Vector3(0f, 1f, 4f));
        panels.SetActive(true);
    }
}
