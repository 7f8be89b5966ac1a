// Stand-in for the engine's UnityEngine.Plane (the engine is not rebuilt here): unit normal and distance
// from the origin, so that Dot(normal, p) + distance is the signed distance of p.
namespace UnityEngine
{
    public struct Plane
    {
        internal Vector3 normal;
        internal float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        internal Plane(Vector3 inNormal, float d)
        {
            normal = inNormal.normalized;
            distance = d;
        }

        internal float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance;
        }
    }
}
