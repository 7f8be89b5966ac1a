/*
 * At start, moves each child rigidbody's center of mass to the center of its only collider.
 */
using UnityEngine;

public class RagdollAdjuster : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Rigidbody[] ChildrenRBs = this.gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody RB in ChildrenRBs)
        {
            // Bodies with more than one collider, or none, keep their existing center of mass.
            if (RB.gameObject.GetComponents<Collider>().Length == 1)
            {
                this.RectifyCenterOfMass(RB);
            }
        }
    }

    void RectifyCenterOfMass(Rigidbody rb)
    {
        // Box, sphere and capsule colliders are tried in that order, and any other collider type
        // leaves the body unchanged; the collider's center is in the same local space as
        // centerOfMass because both belong to the same object.
        BoxCollider box = rb.gameObject.GetComponent<BoxCollider>();
        if (box != null)
        {
            rb.centerOfMass = box.center;
            return;
        }

        SphereCollider sphere = rb.gameObject.GetComponent<SphereCollider>();
        if (sphere != null)
        {
            rb.centerOfMass = sphere.center;
            return;
        }

        CapsuleCollider cap = rb.gameObject.GetComponent<CapsuleCollider>();
        if (cap != null)
        {
            rb.centerOfMass = cap.center;
            return;
        }
    }
}
