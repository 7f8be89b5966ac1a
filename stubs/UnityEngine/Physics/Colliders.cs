// Stand-in for the engine's UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider (the engine is
// not rebuilt here): shapes in world space from the Transform's position, rotation and lossyScale.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                return new Bounds((s.Min + s.Max) * 0.5f, s.Max - s.Min);
            }
        }

        /// <summary>
        /// Internal here, where the engine's attachedRigidbody is public.
        /// </summary>
        internal Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        internal abstract Shape WorldShape();

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        public Vector3 extents
        {
            get { return size * 0.5f; }
        }

        internal override Shape WorldShape()
        {
            Transform t = transform;
            return Shape.Cube(t.TransformPoint(center), t.rotation, Vector3.Scale(size * 0.5f, AbsScale(t)));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Transform t = transform;
            Vector3 s = AbsScale(t);
            Vector3 c = t.TransformPoint(center);
            return Shape.Capsule(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        // 0 = X, 1 = Y, 2 = Z axis of the object.
        public int direction { get; set; } = 1;

        internal override Shape WorldShape()
        {
            Transform t = transform;
            Vector3 s = AbsScale(t);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float across = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
            float r = radius * across;
            Vector3 c = t.TransformPoint(center);
            Vector3 half = t.rotation * axis * Mathf.Max(height * along * 0.5f - r, 0f);
            return Shape.Capsule(c - half, c + half, r);
        }
    }
}
