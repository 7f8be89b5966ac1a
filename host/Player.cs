// The start: the player's parts of the base scene that the grab, inventory and locomotion jobs need.
using UnityEngine;

public static partial class BaseScene
{
    static partial void BuildPlayer(GameController controller);

    static partial void BuildPlayer(GameController controller)
    {
        foreach (GameObject hand in new[] { controller.LeftController, controller.RightController })
        {
            // The smoothed hand point that two-handed aiming reads (Grabber.TwoHandGrabModeUpdate).
            Child(hand, "SmoothLocation").AddComponent<SmoothLocationTracker>();
        }
    }
}
