using UnityEngine;

// Front facing indicator only shown when enabled in the settings
// Only renders, but does not modify game state
public class FrontFacingIndicator : MonoBehaviour
{
    private Settings.Tracking TrackingSolution;
    private Renderer IndicatorRenderer;

    // Use this for initialization
    private void Start()
    {
        IndicatorRenderer = GetComponent<Renderer>();
        UpdateVisiblity();
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateVisiblity();
    }

    private void UpdateVisiblity()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.FrontFacingArrowEnabled)
        {
            IndicatorRenderer.enabled = true;
        }
        else
        {
            IndicatorRenderer.enabled = false;
        }
    }
}
