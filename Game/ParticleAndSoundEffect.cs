/*
 * Plays a sibling ParticleSystem and AudioSource together, skipping either one if absent. The
 * references are cached at Start, so UpdateEffects must be called again if those components are
 * added later.
 */
using UnityEngine;

public class ParticleAndSoundEffect : MonoBehaviour
{
    private ParticleSystem ParticleEffect;
    private AudioSource SoundEffect;

    public void PlayEffects()
    {
        if (ParticleEffect != null)
        {
            ParticleEffect.Play();
        }
        if (SoundEffect != null)
        {
            SoundEffect.Play();
        }
    }

    public void UpdateEffects()
    {
        ParticleEffect = this.GetComponent<ParticleSystem>();
        SoundEffect = this.GetComponent<AudioSource>();
    }

    void Start()
    {
        UpdateEffects();
    }
}
