/*
 * Spins an object at spinSpeed each frame. If it has a Rigidbody, the speed is set as the body's
 * angular velocity; otherwise the transform is rotated directly.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {
    public Vector3 spinSpeed;
    public bool IsLocal = false;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // The Rigidbody is looked up every frame, so adding or removing one while the game runs
        // changes which path is taken.
        Rigidbody rb = this.GetComponent<Rigidbody>();
        if (IsLocal)
        {
            // Transform.Rotate takes degrees, scaled here by frame time, while
            // Rigidbody.angularVelocity is in radians per second. The same spinSpeed therefore
            // gives different rates on the two paths.
            if (rb == null)
                this.transform.Rotate(spinSpeed * Time.deltaTime, Space.Self);
            else
                rb.angularVelocity = spinSpeed;

        }
        else
        {
            if (rb == null)
                this.transform.Rotate(spinSpeed * Time.deltaTime);
            else
                rb.angularVelocity = spinSpeed;
        }
    }
}
