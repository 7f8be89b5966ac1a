/*
 * Arrow that, when it sticks into a target, also enables its wobble effect and stops its
 * particles.
 */
using UnityEngine;

public class CompoundBowArrow : BulletController
{
    public ArrowWobbler Wobbler;

    protected override void StickToTarget(RaycastHit hitResults)
    {
        base.StickToTarget(hitResults);
        Wobbler.enabled = true;

        this.GetComponent<ParticleSystem>().Stop();
    }
}
