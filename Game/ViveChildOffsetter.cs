/*
 * Places every child at its scene-authored local position plus the controller offset from the game
 * settings. The original positions are stored once in `Start`, so each call to `UpdatePosition`
 * recomputes from them instead of stacking offsets.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class ViveChildOffsetter : MonoBehaviour
{
    private Vector3[] OriginalPositions;

    void Start()
    {
        OriginalPositions = new Vector3[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            OriginalPositions[i] = transform.GetChild(i).localPosition;
        }
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        // Resetting to the originals first means repeated calls, for example after the offset
        // setting changes, apply the offset only once. The array is indexed by child, so the child
        // count must match what it was at `Start`.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = OriginalPositions[i];
        }
        foreach (Transform t in transform)
        {
            t.localPosition += Singleton<GlobalGameInfo>.Instance.GameSettings.ControllerOffset;
        }
    }
}
