/*
 * Wipes progress and returns the player to a fresh start. Select hides magazine menus, clears save
 * data, zeroes the loop counters, restores default settings, drops and destroys held objects,
 * closes menus, empties the inventory, changes level through the NextLevelTrigger on the same
 * object, and resets the mini maps.
 */
using UnityEngine;

public class MenuOptionResetEverything : MenuOption
{
    /// <summary>
    /// Taken from this GameObject in Start; Select relies on it being set.
    /// </summary>
    private NextLevelTrigger NLT;


    protected override void Start()
    {
        ASCIITextObject = ASCIITextNormal;
        base.Start();

        UpdateDisplay();

        NLT = GetComponent<NextLevelTrigger>();
    }

    /// <summary>
    /// base.Select() is not called here.
    /// </summary>
    public override void Select()
    {
        foreach (var magSpawner in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<MagazineSpawner>())
        {
            magSpawner.HideMenu();
        }

        // Cleared before the save data is wiped and the level changes below.
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = false;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ClearSaveData();

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop = 0;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopModifier = 0;

        Singleton<GlobalGameInfo>.Instance.GameSettings.LoadDefaultValues();

        foreach (var grabber in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<Grabber>())
        {
            // Captured before UnGrab() so the held object can still be destroyed after release.
            var o = grabber.GrabbedObject;
            grabber.UnGrab();

            if (o != null)
            {
                DestroyImmediate(o);
            }
        }

        foreach (var mButton in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<MenuButton>())
        {
            mButton.Closemenu();
        }

        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.Reset();

        // Called after the inventory and held objects are cleared.
        NLT.ChangeLevel();

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ResetPlayerMiniMaps();
    }

}
