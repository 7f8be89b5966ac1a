/*
 * Shows the run timer on an ASCIIText label when the ShowSpeedrunTimer setting is on, and hides
 * the renderer when it is off. While the timer is shown, a positive RunTime is written every
 * frame. A RunTime of zero blanks the label once. GetTimeAsString is static and can be used
 * elsewhere to format the controller's current RunTime.
 */
using UnityEngine;

public class TimeDisplay : MonoBehaviour {
    Renderer textRenderer;
    ASCIIText TimeText;

    void Start ()
    {
        TimeText = GetComponent<ASCIIText>();
    }

    void Update ()
    {
        // The renderer is fetched on first use in Update, not in Start.
        if (textRenderer == null)
        {
            textRenderer = GetComponent<Renderer>();
        }
        if (!GlobalGameInfo.Instance.GameSettings.ShowSpeedrunTimer)
        {
            textRenderer.enabled = false;
            return;
        }
        else
        {
            textRenderer.enabled = true;
            // The non-empty check means the label is cleared and redrawn only once after a reset,
            // not on every frame. A negative RunTime matches neither branch and leaves the text as
            // it was.
            if(GlobalGameInfo.Instance.GameControllerInstance.RunTime == 0.0f && TimeText.DisplayText != "")
            {
                TimeText.DisplayText = "";
                TimeText.UpdateDisplay();
                return;
            }
            else if(GlobalGameInfo.Instance.GameControllerInstance.RunTime > 0.0f)
            {
                TimeText.DisplayText = "Time: " + GetTimeAsString();
                TimeText.UpdateDisplay();
            }
        }
    }
    
    public static string GetTimeAsString()
    {
        float runTime = GlobalGameInfo.Instance.GameControllerInstance.RunTime;
        int seconds = Mathf.FloorToInt(runTime);
        float milliseconds = runTime - seconds;
        // Formats as hours:minutes:seconds:hundredths. For example, 3725.678 gives 3725 whole
        // seconds, which is 62 minutes and 5 seconds, then 1 hour and 2 minutes, with 67
        // hundredths, so the result is 01:02:05:67. D2 pads each field to two digits but does not
        // cut off larger values.
        int minutes = (seconds - (seconds % 60)) / 60;
        seconds %= 60;
        int hours = (minutes - (minutes % 60)) / 60;
        minutes %= 60;
        return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", hours, minutes, seconds, Mathf.FloorToInt(milliseconds * 100));
    }
}
