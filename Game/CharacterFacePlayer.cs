/*
 * Turns FacingTransform toward a tracked point by yaw only. Each LateUpdate measures the signed
 * horizontal angle to the point, limits it to LowMax..HighMax, and eases toward it at RotateSpeed
 * degrees per second. Callers switch tracking on and set the point, then read IsInFacingRange and
 * DistanceToTarget.
 */
using UnityEngine;

public class CharacterFacePlayer : MonoBehaviour
{
    public Transform FacingTransform;
    public float LowMax = -30;
    public float HighMax = 30;
    public float CutOff = 90;
    public float RotateSpeed = 180;
    private Vector3 TrackingPosition = Vector3.zero;
    private float PrevToIdealAngle = 0f;
    private float PrevAngle = 0f;
    private bool _IsTracking = false;
    private bool _IsInFacingRange = false;

    public void SetTrackingEnabled(bool isTracking)
    {
        _IsTracking = isTracking;
    }

    public void SetTrackingPosition(Vector3 position)
    { TrackingPosition = position; }

    public bool IsInFacingRange
    {
        get { return _IsInFacingRange; }
    }

    public bool IsTracking
    {
        get { return _IsTracking; }
    }

    public float DistanceToTarget {
        // The absolute change in target angle between the previous applied angle and this frame's
        // raw angle, not a distance in units.
        get { return PrevToIdealAngle; }
    }

    private void LateUpdate()
    {
        float angle = 0;
        if (_IsTracking)
        {
            // Both vectors are flattened to the XZ plane, so only yaw counts, and the sign follows
            // Vector3.up (positive is clockwise seen from above).
            Vector3 mag = TrackingPosition - transform.position;
            mag.y = 0;
            Vector3 forward = transform.forward;
            forward.y = 0;
            angle = Vector3.SignedAngle(forward, mag, Vector3.up);

            PrevToIdealAngle = Mathf.Abs(PrevAngle - angle);

            // Range is judged on the raw angle, before the cutoff and clamp below change it.
            _IsInFacingRange = angle >= LowMax && angle <= HighMax;
            // A target far behind gives a neutral pose, not an end stop: with CutOff 90, an angle
            // of 120 becomes 0, while 45 is clamped to 30.
            if (Mathf.Abs(angle) > CutOff)
                angle = 0;
            angle = Mathf.Clamp(angle, LowMax, HighMax);

        }
        else
        {
            _IsInFacingRange = false;
        }

        
        // Caps the change per frame: at 180 deg/s and 0.016 s, at most 2.88 degrees. When tracking
        // is off, angle is 0, so the head eases back to neutral.
        angle = Mathf.MoveTowards(PrevAngle, angle, RotateSpeed * Time.deltaTime);
        FacingTransform.Rotate(0, angle, 0);


        PrevAngle = angle;
    }
}
