using UnityEngine;

/// <summary>
/// One straight piece of the teleport arc.
/// </summary>
public class TeleportArcSegment
{
    public Vector3 previousPosition;
    public Vector3 nextPosition;
    public Vector3 direction;
    public float length;
}
