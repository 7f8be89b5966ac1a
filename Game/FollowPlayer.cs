using UnityEngine;

/// <summary>
/// Keeps the starting local offset as a world-space offset from the player, each physics step.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    Vector3 RelativeStartPosition;

    // Use this for initialization
    void Start()
    {
        RelativeStartPosition = transform.localPosition;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Skips while no player exists.
        if (GlobalGameInfo.Instance.PlayerControllerInstance == null) { return; }

        transform.position = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position + RelativeStartPosition;
    }
}
