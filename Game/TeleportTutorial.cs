/*
 * Shows this tutorial renderer and forces MapMan2000 big only when a map is loaded with all
 * enemies dead and this hand is the chosen one. A hand is chosen when it is the only one holding
 * something, or when both hands hold or both are empty and this hand's parent name starts with
 * "Left". Otherwise the tutorial is hidden.
 */
using UnityEngine;

public class TeleportTutorial : MonoBehaviour
{
    public Grabber ThisGrabber;
    public Grabber OtherGrabber;

    public GrowWhenFacing MapMan2000;

    Renderer TutorialRenderer;

    // Start is called before the first frame update
    void Start()
    {
        TutorialRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead())
        {
            // Because && binds tighter than ||, each line is a separate case. When only the other
            // hand holds something, no case matches here and the other hand's instance shows the
            // tutorial.
            if(
                OtherGrabber.GrabbedObject == null && ThisGrabber.GrabbedObject != null //One grabbed
                ||
                (OtherGrabber.GrabbedObject != null && ThisGrabber.GrabbedObject != null) && ThisGrabber.transform.parent.name.StartsWith("Left") //Both grabbed, left
                ||
                (OtherGrabber.GrabbedObject == null && ThisGrabber.GrabbedObject == null) && ThisGrabber.transform.parent.name.StartsWith("Left") //Both are hovering, left
                )
            {
                ShowTutorial(true);
                return;
            }
        }
        ShowTutorial(false);
    }

    void ShowTutorial(bool show)
    {
        MapMan2000.SetOverrideBig(show);
        TutorialRenderer.enabled = show;
    }
}
