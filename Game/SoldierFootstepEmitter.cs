/*
 * Plays a random FootstepSounds clip on the given source whenever PlaySound runs. It skips the
 * sound while the EnemyController has no valid path, and always plays it when there is no
 * EnemyController.
 */
using UnityEngine;

public class SoldierFootstepEmitter : MonoBehaviour
{
    public AudioClip[] FootstepSounds;
    public AudioSource FootstepSoundSource;
    private EnemyController AI;

    private void Start()
    {
        AI = GetComponent<EnemyController>();
    }

    private void PlaySound()
    {
        if (AI != null && !AI.HasValidPath)
        {
            return;
        }

        AudioClip footstep = FootstepSounds[Random.Range(0, FootstepSounds.Length)];
        FootstepSoundSource.PlayOneShot(footstep);
    }
}
