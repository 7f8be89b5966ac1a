/*
 * Restarts from the headquarters after a screen fade. Select starts a fade-out and hooks
 * GoBackToHQ onto its completion event; GoBackToHQ may send the score to the leaderboards, resets
 * loop counters, held objects and inventory, clears save data outside the headquarters and
 * practice area, then changes level and resets the mini maps.
 */
using UnityEngine;

public class MenuOptionRestart : MenuOption
{
    /// <summary>
    /// Read from this GameObject in Start and used by GoBackToHQ to change level.
    /// </summary>
    private NextLevelTrigger NLT;

    protected override void Start()
    {
        ASCIITextObject = ASCIITextNormal;
        base.Start();

        UpdateDisplay();

        NLT = GetComponent<NextLevelTrigger>();
    }

    public override void Select()
    {
        // While a fade is running, further presses do nothing, so GoBackToHQ is not hooked a
        // second time.
        if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.IsFading)
        {
            foreach (var magSpawner in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<MagazineSpawner>())
            {
                magSpawner.HideMenu();
            }

            // Subscribed before FadeOut() starts, so the completion event is already handled when
            // it fires.
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.OnFadeOutComplete += GoBackToHQ;

            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.FadeOut();
        }
    }

    private void GoBackToHQ()
    {
        // Rounds before the check: a score of 0.4 gives 0 and is not sent, 0.6 gives 1 and is;
        // RoundToInt takes 0.5 to 0.
        if (Mathf.RoundToInt(Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TotalScore) > 0)
        {
            // A score is only sent while a map is loaded and it is neither the headquarters nor the
            // practice area.
            if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map00_headquaters" && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area")
            {
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.UpdateLeaderboardsWithScore();
            }
        }

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.Loop = 0;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.LoopModifier = 0;

        foreach (var grabber in Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<Grabber>())
        {
            // Saved before UnGrab() so the released object can still be destroyed.
            var o = grabber.GrabbedObject;
            grabber.UnGrab();

            if (o != null)
            {
                DestroyImmediate(o);
            }
        }

        Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.Reset();

        // Save data is kept when restarting from the headquarters or the practice area.
        if (Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map00_headquaters" && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area")
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = false;
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ClearSaveData();
        }

        NLT.ChangeLevel();

        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ResetPlayerMiniMaps();
    }
}
