// The first-run setup room: rows of shootable icons (Damageable + StartIconController
// subclass), a marker and a text per row, the Done/Yes/No icons, the facing arrow, and the
// StartWeaponRestoreArea that marks the room as "StartArea". Icons face the player from z = 5.
using System;
using UnityEngine;

public static partial class Scenes
{
    static partial void StartArea()
    {
        GameObject room = GameObject.Find("StartArea");
        Row(room, "HMD", 2.5f, o => o.AddComponent<ViveIconController>(), o => o.AddComponent<RiftIconController>(),
            o => o.AddComponent<WMRIconController>(), o => o.AddComponent<IndexIconController>(), o => o.AddComponent<OtherHMDIconController>());
        Row(room, "Hand", 2f, o => o.AddComponent<LeftHandIconController>(), o => o.AddComponent<RightHandIconController>());
        Row(room, "Tracking", 1.5f, o => o.AddComponent<RoomscaleIconController>(), o => o.AddComponent<FontfacingIconController>());
        Row(room, "Movement", 1f, o => o.AddComponent<LocomotionIconController>(), o => o.AddComponent<TeleportIconController>());
        Row(room, "Turning", 0.5f, o => o.AddComponent<TurningIconLeft>(), o => o.AddComponent<TurningIconRight>(), o => o.AddComponent<TurningIconDisable>());

        GameObject yes = Icon(room, "YesIcon", new Vector3(-0.5f, -0.5f, 5f));
        GameObject no = Icon(room, "NoIcon", new Vector3(0.5f, -0.5f, 5f));
        NextLevelTrigger trigger = yes.AddComponent<NextLevelTrigger>();
        trigger.NextMapName = "map00_headquaters";
        trigger.IncreaseCompletedMapCount = false;
        yes.AddComponent<YesIconController>();
        NoIconController noIcon = no.AddComponent<NoIconController>();
        noIcon.YesIcon = yes;
        noIcon.NoIcon = no;
        DoneIconController done = Icon(room, "DoneIcon", new Vector3(0f, 0f, 5f)).AddComponent<DoneIconController>();
        done.YesIcon = yes;
        done.NoIcon = no;
        yes.SetActive(false);
        no.SetActive(false);

        GameObject arrow = BaseScene.Child(room, "FrontFacingArrow");
        arrow.AddComponent<MeshRenderer>().material = new Material("Arrow");
        arrow.AddComponent<FrontFacingIndicator>();

        // The pistol the player picks up here (a blank stand-in for the weapon) and the table
        // area that puts it back.
        GameObject pistol = BaseScene.Child(room, "StartPistol");
        pistol.transform.position = new Vector3(0f, 1f, 0.5f);
        pistol.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.15f, 0.2f);
        pistol.AddComponent<Rigidbody>().isKinematic = true;
        GameObject restore = BaseScene.Child(room, "StartWeaponRestoreArea");
        restore.transform.position = pistol.transform.position;
        restore.AddComponent<BoxCollider>().isTrigger = true;
        restore.AddComponent<StartWeaponRestoreArea>().StartPistol = pistol;
    }

    // One row: a marker that moves to the shot icon and a text that shows its name.
    static void Row(GameObject room, string name, float y, params Func<GameObject, StartIconController>[] icons)
    {
        GameObject marker = BaseScene.Child(room, name + "Marker");
        ASCIIText text = BaseScene.Text(room, name + "Text");
        text.DisplayText = "";
        text.transform.position = new Vector3(-2f, y, 5f);
        for (int i = 0; i < icons.Length; i++)
        {
            GameObject icon = Icon(room, name + "Icon" + i, new Vector3(i * 0.5f - 1f, y, 5f));
            StartIconController controller = icons[i](icon);
            controller.SelectedIndicator = marker;
            controller.Text = text;
            controller.SelectedText = controller.GetType().Name.Replace("IconController", "").Replace("TurningIcon", "Turning ");
            icon.name = controller.GetType().Name;
        }
    }

    // A shootable icon: a box on the Default layer whose Damageable never dies, so every hit
    // raises OnDamageHandler.
    static GameObject Icon(GameObject room, string name, Vector3 position)
    {
        GameObject icon = BaseScene.Child(room, name);
        icon.transform.position = position;
        icon.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.05f);
        icon.AddComponent<Damageable>().IsImmortal = true;
        return icon;
    }
}
