/*
 * Each frame rolls the object about its forward axis so its up vector points as close to world up
 * as it can.
 */
using UnityEngine;

public class BowSight : MonoBehaviour
{
    void Update()
    {
        Vector3 upProjection = Vector3.ProjectOnPlane(Vector3.up, transform.forward);
        float angleFromUp = Vector3.SignedAngle(transform.up, upProjection, transform.forward);

        transform.Rotate(Vector3.forward, angleFromUp, Space.Self);
    }
}
