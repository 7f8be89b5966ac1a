using UnityEngine;

/// <summary>
/// Fades the map in when this object starts.
/// </summary>
public class FadeIn : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GlobalGameInfo.Instance.GameControllerInstance.MapFaderController.FadeIn();
    }
}
