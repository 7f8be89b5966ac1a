/*
 * Links a SewerRat's vomit effects to the rat: StartVomit plays the rat's clip and every listed
 * particle system, StopVomit stops them, and ResumeHunt passes the call on to the rat. Start must
 * run first so the parent rat is found.
 */
using UnityEngine;

public class VomitController : MonoBehaviour
{
    public ParticleSystem[] VomitEffects;
    private SewerRat RatController;

    public void Start()
    {
        RatController = GetComponentInParent<SewerRat>();
    }

    public void StartVomit()
    {
        RatController.PlayVomitClip();
        foreach (var item in VomitEffects)
        {
            item.Play();
        }

    }
    public void StopVomit()
    {
        foreach (var item in VomitEffects)
        {
            item.Stop();
        }
    }
    public void ResumeHunt()
    {
        RatController.ResumeHunt();
    }

}
