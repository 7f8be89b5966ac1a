/*
 * Moves the player capsule each frame from stick input when the movement style is anything but
 * teleport. GetLocomotionVector reads both hands and maps each stick onto a horizontal frame,
 * taken either from each controller's own facing or from the headset's facing. It then sums the
 * hands and either normalises the result or limits it to length one. Update turns that direction
 * into Velocity, either scaled straight by the speed or through
 * CalculateVelocityWithPlayerMomentum, which keeps Velocity between frames. It then translates the
 * capsule in world space. Start must run first because it creates the three reference objects that
 * the direction code rotates.
 */
using UnityEngine;

// Moves the VR player in response to input,
// VR: Left trackpad // Right trackpad
public class ArtificialLocomotor : MonoBehaviour
{
    public float MaxSpeed;
    public float Acceleration;
    public VRPlayerCapsule PlayerObject;
    public GameObject LeftHand;
    public GameObject RightHand;
    public GameObject Head;
    private SteamVRWrapper LeftHandWrapper;
    private SteamVRWrapper RightHandWrapper;
    public Grabber LeftHandGrabber;
    public Grabber RightHandGrabber;
    private Vector3 MoveDirection;
    private Vector3 Velocity;
    private GameObject ReferenceTransformLeft;
    private GameObject ReferenceTransformRight;
    private GameObject ReferenceTransformHead;
    /// <summary>
    /// Multiplies both speed and acceleration while the OldSchooler mutator is active; e.g. a
    /// MaxSpeed of 4 becomes 6.
    /// </summary>
    private const float OldSchoolerSpeedModifier = 1.5f;


    // Use this for initialization
    private void Start()
    {
        if (PlayerObject == null)
        {
            Debug.LogError("VRPlayerCapsule not assigned");
        }
        // Each reference object is a child of its tracked object. Only its forward is set later,
        // to the flattened facing, so that its right and forward give a horizontal frame for stick
        // input.
        ReferenceTransformLeft = new GameObject("ReferenceTransform");
        ReferenceTransformLeft.transform.parent = LeftHand.transform;
        ReferenceTransformLeft.transform.localPosition = Vector3.zero;
        ReferenceTransformLeft.transform.localEulerAngles = Vector3.zero;

        ReferenceTransformRight = new GameObject("ReferenceTransform");
        ReferenceTransformRight.transform.parent = RightHand.transform;
        ReferenceTransformRight.transform.localPosition = Vector3.zero;
        ReferenceTransformRight.transform.localEulerAngles = Vector3.zero;

        ReferenceTransformHead = new GameObject("ReferenceTransform");
        ReferenceTransformHead.transform.parent = Head.transform;
        ReferenceTransformHead.transform.localPosition = Vector3.zero;
        ReferenceTransformHead.transform.localEulerAngles = Vector3.zero;
    }



    // Update is called once per frame
    private void Update()
    {
        float actualSpeed = (MaxSpeed * ((Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler) ? OldSchoolerSpeedModifier : 1f));
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle == Settings.MovementStyle.Teleport)
        {
            return;
        }

        // No movement while the player is dead or the current map is named the_end.
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.IsDead() || (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.name == "the_end"))
        {
            return;
        }

        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.SetupComplete)
        {
            return;
        }

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.MovementSmoothing)
        {
            CalculateVelocityWithPlayerMomentum();
        }
        else
        {
            // Without smoothing, the velocity follows the input at once with no momentum.
            Velocity = GetLocomotionVector() * actualSpeed;
        }
        
        // Caps the time step at 0.05 s so a frame hitch cannot launch the player. Example: a 0.2 s
        // frame at speed 4 moves 0.2 m instead of 0.8 m.
        var movementDeltaTime = Time.deltaTime < .05f ? Time.deltaTime : .05f;
        PlayerObject.transform.Translate(Velocity * movementDeltaTime, Space.World);
    }

    void CalculateVelocityWithPlayerMomentum()
    {
        // Don't accelerate when going faster than the max speed.
        MoveDirection = GetLocomotionVector();

        float actualSpeed = (MaxSpeed * ((Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler) ? OldSchoolerSpeedModifier : 1f));
        float actualAccel = (Acceleration * ((Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler) ? OldSchoolerSpeedModifier : 1f));

        // Where the player wants to go
        Vector3 deceleration = (Velocity - Velocity * Vector3.Dot(Velocity.normalized, MoveDirection.normalized)) * actualAccel * Time.deltaTime * -1;
        Vector3 acceleration = MoveDirection * actualAccel * Time.deltaTime;

        // Apply new player thruster position
        Velocity += deceleration + acceleration;

        float currentVelocityPower = Velocity.magnitude;
        float movePower = MoveDirection.magnitude;

        // Extra drag whenever speed exceeds MaxSpeed times stick deflection. Example: velocity 3,
        // no input, accel 10, dt 0.01 gives 3 → 2.7 from the braking above, then 2.43 here.
        if (currentVelocityPower > actualSpeed * ((movePower)))
        {
            Velocity -= Velocity * actualAccel * Time.deltaTime;
        }
        
        // Uses the length measured before the extra drag, so when both branches run the result
        // ends a little under actualSpeed.
        if (currentVelocityPower > actualSpeed)
        {
            Velocity = Velocity / currentVelocityPower * actualSpeed;
        }
    }

    private Vector3 GetLocomotionVectorControllerBased()
    {
        // Wrappers are fetched lazily and looked up again on any frame where they are still
        // missing.
        if (LeftHandWrapper == null && LeftHand != null)
        {
            LeftHandWrapper = LeftHand.GetComponent<SteamVRWrapper>();
        }
        Vector2 leftHand = Vector2.zero;
        if (LeftHandWrapper != null)
        {
            // A hand adds input only when locomotion is enabled for it and it is not the hand
            // assigned to snap turning.
            if (IsLocomotionEnabledLeft() && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.LeftHandRotates)
            {
                // The press-to-enable binding decides which of the wrapper's two adjusted stick
                // readings is used.
                if (LeftHandWrapper.IsPressToEnableLocomotionBound())
                {
                    leftHand += LeftHandWrapper.GetLocomotionDirectionRawModifiedMaxOnly();
                }
                else
                {
                    leftHand += LeftHandWrapper.GetLocomotionDirectionRawModifiedMinMax();
                }
            }
        }

        if (RightHandWrapper == null && RightHand != null)
        {
            RightHandWrapper = RightHand.GetComponent<SteamVRWrapper>();
        }
        Vector2 rightHand = Vector2.zero;
        if (RightHandWrapper != null)
        {
            if (IsLocomotionEnabledRight() && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.RightHandRotates)
            {
                if (RightHandWrapper.IsPressToEnableLocomotionBound())
                {
                    rightHand += RightHandWrapper.GetLocomotionDirectionRawModifiedMaxOnly();
                }
                else
                {
                    rightHand += RightHandWrapper.GetLocomotionDirectionRawModifiedMinMax();
                }
            }
        }

        
        // Each hand's facing is flattened to the horizontal plane, so tilting the controller up or
        // down does not change where the stick sends the player.
        Vector3 cameraForwardL = LeftHand.transform.forward;
        cameraForwardL.y = 0;
        cameraForwardL.Normalize();
        Vector3 cameraForwardR = RightHand.transform.forward;
        cameraForwardR.y = 0;
        cameraForwardR.Normalize();
        // Setting forward builds a rotation with world up, so the reference object's right vector
        // is also horizontal.
        ReferenceTransformLeft.transform.forward = cameraForwardL;
        ReferenceTransformRight.transform.forward = cameraForwardR;

        Vector3 vectorL = leftHand.x * ReferenceTransformLeft.transform.right + leftHand.y * ReferenceTransformLeft.transform.forward;
        Vector3 vectorR = rightHand.x * ReferenceTransformRight.transform.right + rightHand.y * ReferenceTransformRight.transform.forward;

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.FixedMovementSpeed)
        {
            // Any stick deflection gives full speed; Vector3.Normalize returns zero for a
            // near-zero vector, so there is still no drift without input.
            return Vector3.Normalize(vectorL + vectorR);
        }
        // Otherwise the two hands add but are capped together: both sticks fully forward give
        // length 2, which is scaled back to 1.
        return LimitScaleToOne(vectorL + vectorR);
    }

    private bool IsLocomotionEnabledLeft()
    {
        // True if the wrapper reports locomotion on, or if a grabber exists, holds no weapon with
        // an action, and the empty-hand press-to-enable input is down. Only called after
        // LeftHandWrapper has been checked for null.
        return LeftHandWrapper.IsLocomotionEnabled()
            || (LeftHandGrabber != null && !LeftHandGrabber.HasWeaponWithActionInHand && LeftHandWrapper.IsPressToEnableLocomotionEmptyDown());
    }

    private bool IsLocomotionEnabledRight()
    {
        return RightHandWrapper.IsLocomotionEnabled()
            || (RightHandGrabber != null && !RightHandGrabber.HasWeaponWithActionInHand && RightHandWrapper.IsPressToEnableLocomotionEmptyDown());
    }

    // Uses hmd orientation to determine movement direction.
    private Vector3 GetLocomotionVectorHMDBased()
    {
        if (LeftHandWrapper == null && LeftHand != null)
        {
            LeftHandWrapper = LeftHand.GetComponent<SteamVRWrapper>();
        }
        Vector2 leftHand = Vector2.zero;
        if (LeftHandWrapper != null)
        {
            if (IsLocomotionEnabledLeft() && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.LeftHandRotates)
            {
                if (LeftHandWrapper.IsPressToEnableLocomotionBound())
                {
                    leftHand += LeftHandWrapper.GetLocomotionDirectionRawModifiedMaxOnly();
                }
                else
                {
                    leftHand += LeftHandWrapper.GetLocomotionDirectionRawModifiedMinMax();
                }
            }
        }

        if (RightHandWrapper == null && RightHand != null)
        {
            RightHandWrapper = RightHand.GetComponent<SteamVRWrapper>();
        }
        Vector2 rightHand = Vector2.zero;
        if (RightHandWrapper != null)
        {
            if (IsLocomotionEnabledRight() && Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode != Settings.SnapTurningMode.RightHandRotates)
            {
                if (RightHandWrapper.IsPressToEnableLocomotionBound())
                {
                    rightHand += RightHandWrapper.GetLocomotionDirectionRawModifiedMaxOnly();
                }
                else
                {
                    rightHand += RightHandWrapper.GetLocomotionDirectionRawModifiedMinMax();
                }
            }
        }

        // Same stick reading as the controller version, but both hands share the headset's
        // flattened facing, so moving follows where the player looks.
        Vector3 cameraForward = Head.transform.forward;
        cameraForward.y = 0;
        cameraForward.Normalize();
        ReferenceTransformHead.transform.forward = cameraForward;

        Vector3 vectorL = leftHand.x * ReferenceTransformHead.transform.right + leftHand.y * ReferenceTransformHead.transform.forward;
        Vector3 vectorR = rightHand.x * ReferenceTransformHead.transform.right + rightHand.y * ReferenceTransformHead.transform.forward;

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.FixedMovementSpeed)
        {
            return Vector3.Normalize(vectorL + vectorR);
        }
        return LimitScaleToOne(vectorL + vectorR);
    }

    private Vector3 GetLocomotionVector()
    {
        // Any setting other than ControllerBased falls through to headset-based movement.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.MovementBasedOn == Settings.MovementBase.ControllerBased)
        {
            return GetLocomotionVectorControllerBased();
        }
        return GetLocomotionVectorHMDBased();
    }

    private Vector3 LimitScaleToOne(Vector3 newvector)
    {
        // Vectors of length one or less are returned unchanged; longer ones are scaled down to
        // length one.
        float distanceToCenter = newvector.magnitude;

        if (distanceToCenter > 1f)
        {
            newvector = newvector / distanceToCenter;
        }
        return newvector;
    }
}
