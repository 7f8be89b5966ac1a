/*
 * Animates a weapon pickup until the player grabs its Grabbable child, then puts it back after
 * release. While unheld, an OldWeapon bobs and sways the child, while other pickups spin the root
 * at a fixed tilt and, without CustomLocation, sit at local height 1.2. While held, the root
 * follows the child; on release the child is parented under this object again, given its starting
 * local pose and made kinematic.
 */
using UnityEngine;

public class WeaponPickup : MonoBehaviour
{
    public bool CustomLocation;
    public bool OldWeapon;

    Grabbable grabbable;

    float rotation;
    bool WasGrabbed;

    private Vector3 StartLocalPosition;
    private Vector3 StartLocalEuler;

    private float HoverFactor;

    void Start()
    {
        grabbable = GetComponentInChildren<Grabbable>();
        if (grabbable != null)
        {
            StartLocalPosition = grabbable.transform.localPosition;
            StartLocalEuler = grabbable.transform.localEulerAngles;
        }
    }

    void Update()
    {
        // Once only one child is left, the whole pickup is removed at once.
        if (transform.childCount == 1)
        {
            DestroyImmediate(gameObject);
            return;
        }

        if (grabbable != null && !grabbable.IsGrabbed)
        {
            rotation += Time.deltaTime * 180.0f;
        // If this is an old weapon, oscillate and wobble it
            if (OldWeapon && grabbable != null)
            {
                // The bob has an amplitude of 0.05 and its phase advances 4 per second; the 10
                // degree yaw sway runs at half that rate.
                grabbable.transform.localPosition = new Vector3(StartLocalPosition.x, StartLocalPosition.y + Mathf.Sin(HoverFactor) * 0.05f, StartLocalPosition.z);
                HoverFactor += Time.deltaTime * 4.0f;

                grabbable.transform.localEulerAngles = new Vector3(StartLocalEuler.x, StartLocalEuler.y + Mathf.Sin(HoverFactor * 0.5f) * 10.0f, StartLocalEuler.z);
            } 
            else // Otherwise, spin it
            {
                var euler = transform.rotation.eulerAngles;
                // LerpAngle with t of 1 returns the target, so the root is set straight to a -28
                // degree tilt and the yaw that grows 180 degrees per second.
                transform.rotation = Quaternion.Euler(new Vector3(Mathf.LerpAngle(euler.x, -28.0f, 1.0f), Mathf.LerpAngle(euler.y, rotation, 1.0f), Mathf.LerpAngle(euler.z, 0.0f, 1.0f)));
            }

            if (!CustomLocation)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(
                    transform.localPosition.y, 1.2f, 1.0f), transform.localPosition.z);
            }
        }

        if (grabbable != null && grabbable.IsGrabbed)
        {
            WasGrabbed = true;
            transform.position = grabbable.transform.position;
        }

        // WasGrabbed makes this reset run once, on the first frame after release.
        if (WasGrabbed && grabbable != null && !grabbable.IsGrabbed)
        {
            transform.rotation = Quaternion.Euler(Vector3.zero);
            grabbable.transform.parent = transform;
            grabbable.transform.localPosition = StartLocalPosition;
            grabbable.transform.localEulerAngles = StartLocalEuler;
            WasGrabbed = false;
            grabbable.GetComponent<Rigidbody>().isKinematic = true;
        }
    }
}
