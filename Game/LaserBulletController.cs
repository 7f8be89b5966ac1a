/*
 * Draws the hitscan trail as a laser: a LaserObject root at the start, facing the shot, holding
 * evenly spaced LaserSegment children.
 */
using UnityEngine;

public class LaserBulletController : HitscanBulletController
{
    public GameObject LaserObject;
    public GameObject LaserSegment;

    public float SegmentLength = 1.0f;
    protected override void CreateTrail(Vector3 p1, Vector3 p2)
    {
        Vector3 vector = p2 - p1;
        Vector3 direction = vector.normalized;
        float distance = vector.magnitude;

        if (distance > 40)
            distance = 40;

        // The drawn length is capped at 40; e.g. 10 units with SegmentLength 1 gives 11 segments
        // about 0.91 long each, placed at z 0, 0.91, 1.82 and so on and stretched on z to that
        // length.
        int segmentCount = Mathf.RoundToInt(distance / SegmentLength) + 1;
        float segmentlength = distance / segmentCount;

        GameObject samplePart = GameObject.Instantiate(LaserObject);
        samplePart.transform.position = p1;
        samplePart.transform.forward = direction;
        for (int i = 0; i < segmentCount; ++i)
        {
            GameObject segment = GameObject.Instantiate(LaserSegment);
            segment.transform.parent = samplePart.transform;
            segment.transform.localEulerAngles = Vector3.zero;
            segment.transform.localPosition = new Vector3(0, 0, segmentlength * i);
            segment.transform.localScale = new Vector3(1, 1, segmentlength);
        }
    }
}
