/*
 * Wobbles the first child after enabling: each frame it restores the child's starting rotation,
 * then turns it about a random axis by a cosine of time times an amplitude that starts at 2 to 4
 * and drops 6 per second, and removes this component below 0.01.
 */
using UnityEngine;

public class ArrowWobbler : MonoBehaviour
{
    float WobbleFactor;
    float WobbleTime;
    Vector3 WobbleAxis;
    Vector3 OriginalRotation;

    void OnEnable()
    {
        WobbleFactor = 2.0f + Random.value * 2.0f;
        WobbleTime = 0.0f;

        // The axis lies in the local XZ plane because y stays zero.
        WobbleAxis.x = Random.value * 2.0f - 1.0f;
        WobbleAxis.z = Random.value * 2.0f - 1.0f;
        WobbleAxis.Normalize();

        OriginalRotation = transform.GetChild(0).localEulerAngles;
    }

    void Update()
    {
        WobbleTime += Time.deltaTime * 100.0f;
        WobbleFactor = Mathf.Clamp(WobbleFactor - Time.deltaTime * 6.0f, 0.0f, WobbleFactor);

        if (WobbleFactor < 0.01f)
        {
            Destroy(this);
        }

        transform.GetChild(0).localEulerAngles = OriginalRotation;
        transform.GetChild(0).Rotate(WobbleAxis, Mathf.Cos(WobbleTime) * WobbleFactor, Space.Self);
    }
}
