/*
 * Recenters the VR play space so the camera eye stands over the world origin. This happens at
 * start, whenever the player falls below MaxFallDistance, and in SuperStrict mode whenever the
 * player is more than five units from the origin. The player capsule is reset after each
 * recentering.
 */
using UnityEngine;

public class ResetPlayerLocation : MonoBehaviour
{
    public float MaxFallDistance = -10;
    public bool SuperStrict = false;
    public bool KeepVRSpaceOffset = false;

    // Use this for initialization
    void Start()
    {
        this.ResetPosition();
    }

    void ResetPosition()
    {
        GameObject VRSpace = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.VRSpace;

        // Zeroing the space and its first child first makes the eye's world position equal to its
        // offset inside the tracked space.
        VRSpace.transform.position = Vector3.zero;
        VRSpace.transform.GetChild(0).localPosition = Vector3.zero;

        Vector3 LocalOffset = new Vector3(Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.x,
                                          0.0f,
                                          Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position.z);

        if (this.KeepVRSpaceOffset)
        {
            VRSpace.transform.position = Vector3.zero;
        }
        else
        {
            // Shifting the space by the negated horizontal eye offset puts the eye at x = 0, z =
            // 0: an eye at (1, 1.7, 2) moves the space to (-1, 0, -2).
            VRSpace.transform.position = Vector3.zero - LocalOffset;
        }

        // Found by name, so an object named "PlayerCapsule" with a VRPlayerCapsule component has
        // to exist in the scene.
        GameObject PlayerCapsuleObject = GameObject.Find("PlayerCapsule");
        PlayerCapsuleObject.GetComponent<VRPlayerCapsule>().Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (this.SuperStrict)
        {
            if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.magnitude > 5.0f)
            {
                this.ResetPosition();
            }
        }

        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.y < this.MaxFallDistance)
        {
            this.ResetPosition();
        }
    }
}
