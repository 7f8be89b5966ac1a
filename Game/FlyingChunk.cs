/*
 * On start, gives this object's Rigidbody a random velocity and angular velocity. Each axis is
 * drawn separately between the matching components of the Min and Max vectors.
 */
using UnityEngine;

public class FlyingChunk : MonoBehaviour
{
    public Vector3 MinVelocity;

    public Vector3 MaxVelocity;

    public Vector3 MinAngular;

    public Vector3 MaxAngular;

    // Use this for initialization
    void Start()
    {
        Rigidbody rb = gameObject.GetComponent<Rigidbody>();
        rb.velocity = new Vector3(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y), Random.Range(MinVelocity.z, MaxVelocity.z));
        rb.angularVelocity = new Vector3(Random.Range(MinAngular.x, MaxAngular.x), Random.Range(MinAngular.y, MaxAngular.y), Random.Range(MinAngular.z, MaxAngular.z));
        
    }
}
