/*
 * On the chosen hand, this shows either the teleport tutorial (with MapMan2000 forced big) or the
 * menu tutorial, and hides both otherwise. The hand is chosen by the same rule as
 * TeleportTutorial. Teleport help comes first: it needs fewer than 10 saved teleports, a loaded
 * map that is neither the boss battle nor the practice area, and all enemies dead. Menu help
 * follows until the save file records that the menu was opened. Everything is hidden in
 * "StartArea".
 */
using UnityEngine;

public class UITutorialController : MonoBehaviour
{
    public Grabber ThisGrabber;
    public Grabber OtherGrabber;

    public GrowWhenFacing MapMan2000;

    public Renderer TeleportRenderer;
    public Renderer MenuRenderer;

    void Update()
    {
        if(Singleton<GlobalGameInfo>.Instance.CurrentMapName == "StartArea")
            {
                HideTutorials();
                return;
            }
        // Because && binds tighter than ||, this picks the only hand that holds something, or the
        // left hand when both hands hold or both are empty.
        if(
            OtherGrabber.GrabbedObject == null && ThisGrabber.GrabbedObject != null //One grabbed
            ||
            (OtherGrabber.GrabbedObject != null && ThisGrabber.GrabbedObject != null) && ThisGrabber.transform.parent.name.StartsWith("Left") //Both grabbed, left
            ||
            (OtherGrabber.GrabbedObject == null && ThisGrabber.GrabbedObject == null) && ThisGrabber.transform.parent.name.StartsWith("Left") //Both are hovering, left
        )
        {
            // The null check on Map comes before AllEnemiesDead, so short-circuiting skips that
            // call when no map is loaded.
            if(
                Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TimesTeleported() < 10 //Less than 10 times teleported
                && 
                Singleton<GlobalGameInfo>.Instance.Map  != null //There's a map
                &&
                Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map08_bossbattle"
                &&
                Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area"
                &&
                Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead() //Everyone's dead
            )
            {
                ShowTeleportTutorial();
            }
            else if(!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.HasOpenedMenu())
            {
                ShowMenuTutorial();
            }
            else
            {
                HideTutorials();
            }
        }
        else
        {
            HideTutorials();
        }
    }

    void ShowTeleportTutorial()
    {
        // Each of these three methods sets all three values, so at most one tutorial renderer is
        // ever enabled.
        MapMan2000.SetOverrideBig(true);
        TeleportRenderer.enabled = true;
        MenuRenderer.enabled = false;
    }
    void ShowMenuTutorial()
    {
        MapMan2000.SetOverrideBig(false);
        TeleportRenderer.enabled = false;
        MenuRenderer.enabled = true;
    }
    void HideTutorials()
    {
        MapMan2000.SetOverrideBig(false);
        TeleportRenderer.enabled = false;
        MenuRenderer.enabled = false;
    }
}
