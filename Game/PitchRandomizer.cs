/*
 * Gives an AudioSource a random pitch around the pitch it had at Start, either automatically or on
 * request.
 */
using UnityEngine;

public class PitchRandomizer : MonoBehaviour
{
    public bool RandomizePitchOnStart = true;
    public float PitchVariation = 0.2f;

    private float OriginalPitch;

    AudioSource SourceToModify;

    public void RandomizePitch()
    { 
        if (SourceToModify == null)
        {
            return;
        }

        // 2 × value - 1 spans -1..1, so the result stays within OriginalPitch ± PitchVariation;
        // 1.0 with 0.2 gives 0.8..1.2. Basing it on OriginalPitch keeps repeated calls from
        // drifting.
        SourceToModify.pitch = OriginalPitch + (2 * Random.value - 1) * PitchVariation;
    }

    // Start is called before the first frame update
    void Start()
    {
        SourceToModify = GetComponent<AudioSource>();
        if (SourceToModify != null)
        { 
            OriginalPitch = SourceToModify.pitch;
        }

        if (RandomizePitchOnStart)
        {
            RandomizePitch();
        }
    }
}
