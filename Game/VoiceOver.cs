/*
 * Plays one of three voice lines chosen by the game's difficulty: Start copies the first three
 * clips of the easy, medium or hard array into a working array, and PlayLine plays one of them by
 * index.
 */
using UnityEngine;

public class VoiceOver : MonoBehaviour
{
    public AudioClip[] EasyClips;
    public AudioClip[] MediumClips;
    public AudioClip[] HardClips;

    AudioSource VOSource;
    AudioClip[] VOClips;

    void Start()
    {
        VOSource = GetComponent<AudioSource>();
        VOClips = new AudioClip[3];
        // Each difficulty array needs at least three clips, or this copy throws.
        for (int i = 0; i < 3; i++)
        {
            if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy)
            {
                VOClips[i] = EasyClips[i];
            }
            else if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium)
            {
                VOClips[i] = MediumClips[i];
            }
            else
            {
                VOClips[i] = HardClips[i];
            }
        }
    }

    public void PlayLine(int index)
    {
        if (index < 0)
        {
            return;
        }
        // Indices above 2 only stop whatever line is playing.
        if (index > 2)
        {
            VOSource.Stop();
            return;
        }

        // Stopping first cuts off the previous line, and the new clip starts 0.65 seconds later.
        VOSource.Stop();
        VOSource.clip = VOClips[index];
        VOSource.PlayDelayed(0.65f);
    }
}
