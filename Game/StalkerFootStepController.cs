/*
 * Plays a random footstep clip at a randomized pitch when FootStep is called. It plays nothing
 * while the EnemyController on the same object has no valid path.
 */
using UnityEngine;

public class StalkerFootStepController : MonoBehaviour
{
    public AudioClip[] FootstepSounds;

    public AudioSource FootstepSoundSource;

    public PitchRandomizer FootStepPitchRandomizer;

    EnemyController AI;

    // Use this for initialization
    void Start()
    {
        AI = GetComponent<EnemyController>();
    }

    void FootStep()
    {
        if (AI.HasValidPath == false)
        {
            return;
        }
        
        FootStepPitchRandomizer.RandomizePitch();
        AudioClip footstepSound = FootstepSounds[Random.Range(0, FootstepSounds.Length)];
        FootstepSoundSource.PlayOneShot(footstepSound);
    }
}
