/*
 * Rotates the object once at start, in world space, by a random whole number of steps on each
 * axis.
 */
using UnityEngine;

public class RandomStartRotation : MonoBehaviour
{
    public float XAxisRotationStepAmount;
    public int XAxisRotationStepRange;

    public float YAxisRotationStepAmount;
    public int YAxisRotationStepRange;

    public float ZAxisRotationStepAmount;
    public int ZAxisRotationStepRange;

    void Start()
    {
        // The integer Random.Range excludes its upper bound: an amount of 90 with a range of 4
        // yields 0, 90, 180 or 270 degrees, and a range of 0 gives no rotation.
        this.transform.Rotate(this.XAxisRotationStepAmount * Random.Range(0, this.XAxisRotationStepRange),
                                this.YAxisRotationStepAmount * Random.Range(0, this.YAxisRotationStepRange),
                                this.ZAxisRotationStepAmount * Random.Range(0, this.ZAxisRotationStepRange),
                                Space.World);
    }
}
