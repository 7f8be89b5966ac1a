/*
 * Keeps a physics capsule under the VR player's head. Each frame it copies the head's horizontal
 * movement onto the capsule, then shifts the camera rig by the offset between capsule and head
 * plus any vertical change of the capsule, such as from falling. While either arc teleporter is
 * dashing, the rig correction is skipped. Physics can still move the capsule unless comfort
 * teleport mode makes the body kinematic.
 */
using UnityEngine;

public class VRPlayerCapsule : MonoBehaviour
{
    public Transform HeadLocation;
    public GameObject VRCameraRig;

    private float PreviousY;
    /// <summary>
    /// Puts the capsule under the head at the rig's height plus the offset captured in `Start`, and
    /// rebases the tracking of head and height.
    /// </summary>
    public void Reset()
    {
        PreviousY = VRCameraRig.transform.position.y + InitalCapsuleOffset.y;
        transform.position = new Vector3(HeadLocation.position.x, VRCameraRig.transform.position.y + InitalCapsuleOffset.y, HeadLocation.position.z);
        PreviousHeadPosition = HeadLocation.position;
    }

    private Vector3 PreviousHeadPosition;
    private Vector3 InitalCapsuleOffset;

    Rigidbody rb;
    Collider col;
    void Start()
    {
        // The offset from the rig to the capsule as placed in the scene, later reused by `Reset`
        // to restore the capsule's height.
        InitalCapsuleOffset = transform.position - VRCameraRig.transform.position;
        PreviousY = transform.position.y;
        transform.position = new Vector3(HeadLocation.position.x, transform.position.y, HeadLocation.position.z);
        PreviousHeadPosition = HeadLocation.position;
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }

    public ArcTeleporter LeftTeleporter;
    public ArcTeleporter RightTeleporter;
    void Update()
    {
        // The body is kinematic only in comfort mode with teleport movement, so physics cannot
        // move the capsule there.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ComfortMode && Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle == Settings.MovementStyle.Teleport)
        {
            rb.isKinematic = true;
        }
        else
        {
            rb.isKinematic = false;
        }

        // Only horizontal head motion moves the capsule; its height is left to physics.
        Vector3 deltaMovement = HeadLocation.position - PreviousHeadPosition;
        deltaMovement.y = 0;
        transform.Translate(deltaMovement, Space.World);
        PreviousHeadPosition = HeadLocation.position;

        if (LeftTeleporter == null)
            LeftTeleporter = Singleton<GlobalGameInfo>.Instance.LeftController.GetComponentInChildren<ArcTeleporter>();
        if (RightTeleporter == null)
            RightTeleporter = Singleton<GlobalGameInfo>.Instance.RightController.GetComponentInChildren<ArcTeleporter>();

        // Returning here also leaves `PreviousY` unchanged, so vertical movement during a dash is
        // applied to the rig on the next frame that is not dashing.
        if (LeftTeleporter != null && LeftTeleporter.IsDashing)
            return;
        if (RightTeleporter != null && RightTeleporter.IsDashing)
            return;

        // The horizontal part is the offset from the head to the capsule; the vertical part
        // becomes the capsule's height change since the last frame.
        Vector3 newPos = transform.position - HeadLocation.position;
        newPos.y = 0;
        newPos.y = transform.position.y - PreviousY;
        VRCameraRig.transform.Translate(newPos, Space.World);
        newPos.y = 0;
        // Only the horizontal part is reversed onto the capsule; its vertical movement stays.
        transform.Translate(-newPos, Space.World);
        PreviousY = transform.position.y;
    }
}
