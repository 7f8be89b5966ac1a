/*
 * Whenever a particle collides with this object, it picks a new random pitch and then plays a
 * random clip, unless the MutatorDisabler object is active in the hierarchy.
 */
using UnityEngine;

public class DropletSounds : MonoBehaviour
{
    public PitchRandomizer DropletPitchRandomizer;
    public RandomClipPlayer DropletRandomClipPlayer;
    public GameObject MutatorDisabler;

    void OnParticleCollision(GameObject other)
    {
        if(MutatorDisabler.activeInHierarchy){return;}

        DropletPitchRandomizer.RandomizePitch();
        DropletRandomClipPlayer.PlayRandomClip();
    }
}
