/*
 * Plays a random clip from the list through the sibling AudioSource, optionally once at start.
 */
using UnityEngine;

public class RandomClipPlayer : MonoBehaviour {

    public AudioClip[] clips;
    public bool PlayOnStart = false;

    private AudioSource AudioEffect;

    public void PlayRandomClip()
    {
        // Does nothing before Start has cached the source or when the list is empty; the integer
        // Random.Range excludes its upper bound, so every index can be picked.
        if (this.AudioEffect == null || this.clips.Length == 0)
        {
            return;
        }

        this.AudioEffect.clip = this.clips[Random.Range(0, this.clips.Length)];

        this.AudioEffect.Play();
    }

    void Start () {
        this.AudioEffect = this.GetComponent<AudioSource>();

        if (PlayOnStart)
        {
            this.PlayRandomClip();
        }
    }
}
