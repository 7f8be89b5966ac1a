/*
 * Plays the sibling AudioSource in bursts of MinBurstSize to MaxBurstSize sounds, separated by
 * random gaps of MinimumDelay to MaximumDelay seconds. PlaySound keeps rescheduling itself with
 * Invoke. Pitch is randomized only at the first sound of each burst.
 */
using UnityEngine;

public class RandomlyPlaySound : MonoBehaviour
{
    public float MinimumDelay = 5.0f;
    public float MaximumDelay = 10.0f;

    public int MinBurstSize = 1;
    public int MaxBurstSize = 3;

    public float BurstSeparation = 0.5f;

    private bool FirstInBurst = true;

    private PitchRandomizer Pitch_Randomizer;
    private AudioSource Audio_Source;

    private float DelayDelta;
    private int RemainingInBurst;

    void Start()
    {
        this.DelayDelta = this.MaximumDelay - this.MinimumDelay;
        this.Pitch_Randomizer = this.GetComponent<PitchRandomizer>();
        this.Audio_Source = this.GetComponent<AudioSource>();
        // The first sound may come anywhere from zero to MaximumDelay seconds after start.
        this.Invoke("PlaySound", this.MaximumDelay * Random.value);
        // One is added because the integer upper bound is exclusive, which lets a burst reach
        // MaxBurstSize.
        this.RemainingInBurst = Random.Range(this.MinBurstSize, this.MaxBurstSize + 1);
    }

    void PlaySound()
    {
        if (this.FirstInBurst && this.Pitch_Randomizer != null)
        {
            this.Pitch_Randomizer.RandomizePitch();
            this.FirstInBurst = false;
        }

        this.RemainingInBurst--;
        this.Audio_Source.Play();

        if (this.RemainingInBurst <= 0)
        {
            this.FirstInBurst = true;

            this.RemainingInBurst = Random.Range(this.MinBurstSize, this.MaxBurstSize + 1);
            this.Invoke("PlaySound", this.MinimumDelay + this.DelayDelta * Random.value);
        }
        else
        {
            // The gap scales with 2 - pitch: with a 0.5 s separation, pitch 1.2 gives 0.4 s and
            // pitch 0.8 gives 0.6 s.
            this.Invoke("PlaySound", this.BurstSeparation * (1.0f - this.Audio_Source.pitch + 1.0f));
        }
    }
}
