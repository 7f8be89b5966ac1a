/*
 * Moves a door once, in a straight line, toward SlideTarget. Start records the direction from the
 * door to the target, and Open starts the motion only on its first call. Update then moves the
 * door along that fixed direction at SlideSpeed units per second until it reaches or passes the
 * target. If an AudioSource is present, it plays OpenSound when the door starts moving, then stops
 * that sound and plays CloseSound when the door stops.
 */
using UnityEngine;

public class SlidingDoor : MonoBehaviour {

    public float SlideSpeed = 3.0f;
    public Transform SlideTarget;
    public AudioClip OpenSound, CloseSound;

    private bool HasStartedSliding = false, IsSliding = false;
    private Vector3 VectorToTarget;
    private AudioSource SoundSource;

    // Use this for initialization
    void Start () {
        // The direction is captured once, so the door keeps heading the same way even if
        // SlideTarget moves later.
        VectorToTarget = SlideTarget.position - this.transform.position;
        SoundSource = GetComponent<AudioSource>();
    }

    public void Open()
    {
        if (HasStartedSliding) return;
        HasStartedSliding = true;
        IsSliding = true;
        if (SoundSource != null)
            SoundSource.PlayOneShot(OpenSound);
    }

    // Update is called once per frame
    void Update () {
        // A door that has started and then stopped never moves again, so the door can only open
        // once.
        if (HasStartedSliding && !IsSliding) return;
        if (IsSliding)
        {
            Vector3 VectorMotion = VectorToTarget.normalized;
            this.transform.Translate(VectorMotion * SlideSpeed * Time.deltaTime, Space.World);
            // A negative dot product means the door has passed the target along its original
            // direction. For example, with the door at x=0, the target at x=3 and SlideSpeed 3,
            // this happens on the first frame after about one second. The door stops wherever that
            // frame left it.
            if (Vector3.Dot(SlideTarget.position - this.transform.position, VectorToTarget) < 0)
            {
                IsSliding = false;
                if (SoundSource != null)
                {
                    SoundSource.Stop();
                    SoundSource.PlayOneShot(CloseSound);
                }
            }
        }

    }
}
