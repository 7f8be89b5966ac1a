/*
 * Keeps a particle emitter at its starting local position, shifted up or down in world space by
 * VerticalOffset. Start gives each emitter a random start time and lifetime, so copies of the same
 * effect do not run in step.
 */
using UnityEngine;

public class SmokeController : MonoBehaviour {
    public float VerticalOffset = 0.0f;
    private Vector3 ParentOffset;
    // Use this for initialization
    void Start () {
        ParentOffset = this.transform.localPosition;
        var particles = this.GetComponent<ParticleSystem>();
        // Random.value is in the range 0 to 1. That gives a start time of 0 to 1 second and a
        // lifetime of 0.8 to 1.1 seconds.
        particles.time = UnityEngine.Random.value;
        particles.startLifetime = UnityEngine.Random.value * 0.3f + 0.8f;
    }

    // Update is called once per frame
    void Update () {
        this.transform.localPosition = ParentOffset;
        // The offset is applied fresh each frame after resetting the local position. It is always
        // straight up or down in world space, whatever the parent's rotation.
        this.transform.Translate(new Vector3(0f, VerticalOffset, 0f), Space.World);
    }
}
