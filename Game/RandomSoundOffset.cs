/*
 * Starts the sibling AudioSource's playback at a random point within the first second of its clip;
 * without a source nothing happens.
 */
using UnityEngine;

public class RandomSoundOffset : MonoBehaviour {
    private AudioSource source;

    void Start()
    {
        this.source = this.GetComponent<AudioSource>();

        if (this.source == null)
        {
            return;
        }

        this.source.time = Random.value;
    }
}
