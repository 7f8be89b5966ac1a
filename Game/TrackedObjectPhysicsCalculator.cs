/*
 * Estimates a transform's linear and angular velocity every frame from how far it moved since the
 * previous frame. It keeps the last three estimates in a small shift buffer and averages them for
 * callers. `Start` must run before any getter, because it allocates the buffer and seeds the
 * previous pose.
 */
using UnityEngine;

public class TrackedObjectPhysicsCalculator : MonoBehaviour
{
    private struct PhysicsFrameData
    {
        public Vector3 LinearVelocity;
        public Vector3 AngularVelocity;
    }

    /// <summary>
    /// Slot 0 holds the newest estimate; slots 1 and 2 hold the two before it.
    /// </summary>
    private PhysicsFrameData[] FramePhysicsData;

    /// <summary>
    /// The mean of three frames. Right after `Start`, the unfilled slots are zero, so after the
    /// first `Update` the result is a third of that frame's velocity.
    /// </summary>
    public Vector3 GetSmoothedLinearVelocity()
    {
        return (FramePhysicsData[2].LinearVelocity + FramePhysicsData[1].LinearVelocity + FramePhysicsData[0].LinearVelocity) / 3f;
    }

    public Vector3 GetSmoothedAngularVelocity()
    {
        return (FramePhysicsData[2].AngularVelocity + FramePhysicsData[1].AngularVelocity + FramePhysicsData[0].AngularVelocity) / 3f;
    }

    void Start()
    {
        FramePhysicsData = new PhysicsFrameData[3];
        PreviousPosition = CurrentPosition = transform.position;
        PreviousRotation = CurrentRotation = transform.rotation;
        // Seeds the divisor for the first `CalculateVelocity`, which divides by the previous
        // frame's delta.
        PreviousTimeDelta = Time.deltaTime;
    }

    void Update()
    {
        CalculateVelocity();
    }

    private Vector3 CurrentPosition;
    private Vector3 PreviousPosition;
    private Quaternion CurrentRotation;
    private Quaternion PreviousRotation;
    private float PreviousTimeDelta;
    private void CalculateVelocity()
    {
        PreviousPosition = CurrentPosition;
        PreviousRotation = CurrentRotation;
        
        CurrentPosition = transform.position;
        CurrentRotation = transform.rotation;

        // Shifts the older estimates back before slot 0 is overwritten; the oldest is dropped.
        FramePhysicsData[2].LinearVelocity = FramePhysicsData[1].LinearVelocity;
        FramePhysicsData[2].AngularVelocity = FramePhysicsData[1].AngularVelocity;
        FramePhysicsData[1].LinearVelocity = FramePhysicsData[0].LinearVelocity;
        FramePhysicsData[1].AngularVelocity = FramePhysicsData[0].AngularVelocity;

        //My implementation of angular velocity calculation is sketchy
        //But the community consensus is that it works.
        Quaternion q2 = CurrentRotation * Quaternion.Inverse(PreviousRotation);
        // `DeltaAngle(0, a)` maps the 0..360 Euler output into -180..180 (so 350 becomes -10)
        // before converting to radians, so small backward rotations do not read as nearly full
        // turns.
        Vector3 eulerRotation = new Vector3(Mathf.DeltaAngle(0, q2.eulerAngles.x), Mathf.DeltaAngle(0, q2.eulerAngles.y), Mathf.DeltaAngle(0, q2.eulerAngles.z)) * Mathf.Deg2Rad;
        
        FramePhysicsData[0].LinearVelocity = (CurrentPosition - PreviousPosition) / PreviousTimeDelta;
        FramePhysicsData[0].AngularVelocity = eulerRotation / PreviousTimeDelta;
        
        // Stored for the next call's divisions.
        PreviousTimeDelta = Time.deltaTime;
    }
}
