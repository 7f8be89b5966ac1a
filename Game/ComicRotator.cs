/*
 * Keeps an object at the camera's horizontal position with its world height at zero, and turns it
 * lazily toward the camera's flattened facing.
 */
using UnityEngine;

public class ComicRotator : MonoBehaviour
{
    private void Update()
    {
        Vector3 camDirection = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MainCamera.transform.forward;
        camDirection.y = 0.0f;
        
        float angleToOrigAngle = Vector3.Angle(transform.forward, camDirection);
        // Within 20 degrees it does not turn. Past that, the rate in degrees per second is the
        // excess raised to 1.25; at 50 degrees off, 30^1.25 gives about 70 degrees per second.
        angleToOrigAngle = Mathf.Max(angleToOrigAngle - 20.0f, 0.0f);
        angleToOrigAngle = Mathf.Pow(angleToOrigAngle, 1.25f);
        
        // A magnitude delta of zero keeps forward at unit length while it rotates.
        transform.forward = Vector3.RotateTowards(transform.forward, camDirection, angleToOrigAngle * Mathf.Deg2Rad * Time.deltaTime, 0.0f);

        Vector3 posDelta = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MainCamera.transform.position;
        posDelta.y = 0.0f;

        transform.position = posDelta;
    }
}
