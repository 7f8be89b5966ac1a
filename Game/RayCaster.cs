using UnityEngine;

public class RayCaster : MonoBehaviour
{
    /// <summary>
    /// The default mask leaves out layer 2, the built-in ignore raycast layer.
    /// </summary>
    public static bool RayCast(Vector3 startVector, Vector3 destinationVector, out RaycastHit hitResults,
                                int collisionMask = ~(1 << 2), float maxDistance = Mathf.Infinity)
    {
        // Using all layers by default EXCEPT for the ignore raycast layer
        Vector3 dirOfProjectile = destinationVector - startVector;
        float Distance = dirOfProjectile.magnitude;

        bool HitSomething = Physics.Raycast(new Ray(startVector, dirOfProjectile), out hitResults,
                                                maxDistance, collisionMask);

        // Hits beyond the destination point are dropped, so the ray acts like a segment unless
        // maxDistance is shorter.
        if (HitSomething && hitResults.distance > Distance)
        {
            // Hit lies beyond the place we fired to, ignore it
            HitSomething = false;
        }

        return HitSomething;
    }
}
