/*
 * Makes an object pulse in size around its starting scale. The scale follows a sine wave between
 * 90% and 110% of the original.
 */
using UnityEngine;

public class Throbbing : MonoBehaviour
{
    public bool RandomizeStart = true;
    private float Throb;
    private Vector3 OriginalScale;
    void Start()
    {
        if (RandomizeStart)
        {
            // A random phase from 0 to 100 radians keeps several throbbing objects from pulsing in
            // step. Without it, each starts at phase 0.
            Throb = Random.value * 100;
        }
        OriginalScale = this.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        Throb += Time.deltaTime * 4;
        // The phase rises by 4 radians per second, so one pulse lasts about 2π/4 ≈ 1.57 seconds.
        float dw = 1.0f + Mathf.Sin(Throb) * 0.1f;
        this.transform.localScale = new Vector3(OriginalScale.x * dw, OriginalScale.y * dw, OriginalScale.z * dw);
    }
}
