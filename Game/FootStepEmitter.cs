/*
 * Plays a random footstep clip each time this object has moved DistancePerStep across the
 * horizontal plane. This happens only while the preferred movement style is 0, the player is alive
 * and the map is not named the_end.
 */
using UnityEngine;

public class FootStepEmitter : MonoBehaviour
{

    public AudioClip[] FootstepSounds;

    public float DistancePerStep = 0.5f;

    float DistanceTraveledSinceLastStep = 0.0f;

    AudioSource FootstepSoundSource;

    Vector3 PreviousPosition;

    // Use this for initialization
    void Start()
    {
        FootstepSoundSource = GetComponent<AudioSource>();
        PreviousPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (GlobalGameInfo.Instance.GameSettings.PreferredMovementStyle != 0)
        {
            return;
        }

        if (GlobalGameInfo.Instance.PlayerControllerInstance.IsDead() || GlobalGameInfo.Instance.Map != null && GlobalGameInfo.Instance.Map.name == "the_end") { return; }
        
        // Height is dropped so that only horizontal motion counts toward a step.
        Vector3 currentPosition = new Vector3(transform.position.x, 0.0f, transform.position.z);
        Vector3 travelled = currentPosition - PreviousPosition;
        
        PreviousPosition = currentPosition;

        DistanceTraveledSinceLastStep += travelled.magnitude;

        if (DistanceTraveledSinceLastStep >= DistancePerStep)
        {
            // Leftover distance is discarded. With 0.5 per step, a total of 0.7 plays one sound
            // and restarts from 0, not from 0.2.
            DistanceTraveledSinceLastStep = 0.0f;

            AudioClip footstepSound = FootstepSounds[Random.Range(0, FootstepSounds.Length)];
            FootstepSoundSource.PlayOneShot(footstepSound);
        }
        
    }
}
