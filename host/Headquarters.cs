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
}
