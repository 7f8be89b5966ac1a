/*
 * Flings each direct child outward from this object's position once on start. Each child's
 * Rigidbody gets a random push speed and a separate random spin on each axis.
 */
using UnityEngine;

public class ExplodeChildren : MonoBehaviour
{
    public float PushSpeedMin = 0.0f;

    public float PushSpeedMax = 10.0f;

    public float SpinSpeedRadiansMin = 0.0f;

    public float SpinSpeedRadiansMax = Mathf.PI * 2.0f;

    // Use this for initialization
    void Start()
    {
        foreach (Transform t in transform)
        {
            Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();

            // A child placed exactly at the parent's position gets a zero direction, so only its
            // spin changes.
            Vector3 dir = (t.position - transform.position).normalized;

            rb.velocity = dir * (Random.Range(PushSpeedMin, PushSpeedMax));
            rb.angularVelocity = new Vector3(Random.Range(SpinSpeedRadiansMin, SpinSpeedRadiansMax), Random.Range(SpinSpeedRadiansMin, SpinSpeedRadiansMax), Random.Range(SpinSpeedRadiansMin, SpinSpeedRadiansMax));
        }
    }
}
