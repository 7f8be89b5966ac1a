/*
 * Scales this object from zero up to its starting scale over GrowTime, holds it for StayTime, then
 * shrinks it to zero over ShrinkTime with SmoothStep easing. Every enable restarts the animation.
 * Once the shrink ends, SmoothStep clamps so the scale stays at zero.
 */
using UnityEngine;

public class Mutatortext : MonoBehaviour
{
    public float GrowTime = 0f;
    public float StayTime = 0f;
    public float ShrinkTime = 0f;
    Vector3 StartScale;
    float TimePassed = System.Single.PositiveInfinity;


    public void RestartAnimation()
    {
        TimePassed = 0;
    }
    private void OnEnable()
    {
        RestartAnimation();
    }
    // Start is called before the first frame update
    void Start()
    {
        StartScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        TimePassed += Time.deltaTime;
        float size;


        if(TimePassed < GrowTime)
        {
            size = Mathf.SmoothStep(0, 1, TimePassed/GrowTime);
            transform.localScale = StartScale * size;
            return;
        }

        if(TimePassed >= GrowTime && TimePassed < GrowTime + StayTime)
        {
            transform.localScale = StartScale;
            return;
        }

        // For example, with Grow 0.5, Stay 1 and Shrink 0.5, at 1.75 seconds the fraction is 0.5,
        // which gives half of the starting scale.
        size = Mathf.SmoothStep(1, 0, (TimePassed-GrowTime-StayTime)/ShrinkTime);
        transform.localScale = StartScale * size;

    }
}
