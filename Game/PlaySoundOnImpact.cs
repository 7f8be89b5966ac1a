/*
 * Plays a sound when this body collides hard enough, scaling the AudioSource volume by the
 * collision impulse and optionally randomizing pitch first. Start caches the sibling components
 * and the force range. Each collision is then filtered by impulse, sets the volume, and plays
 * either a random clip or the source's own clip.
 */
using UnityEngine;

public class PlaySoundOnImpact : MonoBehaviour
{
    public float MaxPlayForce = 1.0f;
    public float MinPlayForce = 0.1f;

    private float ForceDelta;
    private AudioSource AudioEffect;
    private RandomClipPlayer AudioPlayer;

    private PitchRandomizer AudioPitchModifier;

    // Use this for initialization
    void Start()
    {
        ForceDelta = MaxPlayForce - MinPlayForce;

        AudioEffect = GetComponent<AudioSource>();
        AudioPlayer = GetComponent<RandomClipPlayer>();

        AudioPitchModifier = GetComponent<PitchRandomizer>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.impulse.magnitude < MinPlayForce)
        {
            // Impulse is not high enough, ignore this collision ...
            return;
        }

        if (AudioPlayer == null && AudioEffect == null)
        {
            return;
        }

        if (AudioEffect != null)
        {
            // Maps the impulse linearly onto the force range: with the defaults 0.1 and 1.0, an
            // impulse of 0.55 gives (0.55 - 0.1) / 0.9 = 0.5.
            AudioEffect.volume = (collision.impulse.magnitude - MinPlayForce) / ForceDelta;

            // An impulse of 0.15 would give about 0.06, so quiet hits are raised to 0.2.
            if (AudioEffect.volume < 0.2f)
            {
                AudioEffect.volume = 0.2f;
            }
        }

        if (AudioPitchModifier != null)
        {
            AudioPitchModifier.RandomizePitch();
        }

        if (AudioPlayer != null)
        {
            AudioPlayer.PlayRandomClip();
        }
        else if (AudioEffect != null)
        {
            AudioEffect.Play();
        }
    }
}
