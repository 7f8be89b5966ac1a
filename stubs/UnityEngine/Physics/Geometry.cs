// Stand-in for the engine's collision geometry (the engine is not rebuilt here): world shapes of colliders
// and the ray, overlap and sweep tests that the physics queries and the physics step use.
namespace UnityEngine
{
    // A sphere or capsule is a segment A..B (A == B for a sphere) with a radius; a box is a center A,
    // a rotation and half extents. Min/Max is the world AABB.
    internal struct Shape
    {
        public bool Box;
        public Vector3 A;
        public Vector3 B;
        public Quaternion Rot;
        public Vector3 Half;
        public float Radius;
        public Vector3 Min;
        public Vector3 Max;

        public static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            Vector3 r = new Vector3(radius, radius, radius);
            return new Shape { A = a, B = b, Rot = Quaternion.identity, Radius = radius, Min = Vector3.Min(a, b) - r, Max = Vector3.Max(a, b) + r };
        }

        public static Shape Cube(Vector3 center, Quaternion rotation, Vector3 half)
        {
            Vector3 x = rotation * Vector3.right;
            Vector3 y = rotation * Vector3.up;
            Vector3 z = rotation * Vector3.forward;
            Vector3 e = new Vector3(
                Mathf.Abs(x.x) * half.x + Mathf.Abs(y.x) * half.y + Mathf.Abs(z.x) * half.z,
                Mathf.Abs(x.y) * half.x + Mathf.Abs(y.y) * half.y + Mathf.Abs(z.y) * half.z,
                Mathf.Abs(x.z) * half.x + Mathf.Abs(y.z) * half.y + Mathf.Abs(z.z) * half.z);
            return new Shape { Box = true, A = center, B = center, Rot = rotation, Half = half, Min = center - e, Max = center + e };
        }

        public Vector3 Center
        {
            get { return (A + B) * 0.5f; }
        }

        public Shape Moved(Vector3 offset)
        {
            Shape s = this;
            s.A += offset;
            s.B += offset;
            s.Min += offset;
            s.Max += offset;
            return s;
        }

        // The point of the core (segment or solid box) nearest to p.
        public Vector3 Closest(Vector3 p)
        {
            if (Box)
            {
                Vector3 local = Quaternion.Inverse(Rot) * (p - A);
                local = new Vector3(Mathf.Clamp(local.x, -Half.x, Half.x), Mathf.Clamp(local.y, -Half.y, Half.y), Mathf.Clamp(local.z, -Half.z, Half.z));
                return A + Rot * local;
            }
            Vector3 ab = B - A;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? A : A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / len2);
        }
    }

    internal static class Geometry
    {
        /// <summary>
        /// Sweeps here stop once the gap falls to this value, after steps that aim for about half
        /// of it, so cast and move distances come out short of true contact by up to this much; the
        /// engine's own sweeps report the distance at which the shapes touch.
        /// </summary>
        public const float Skin = 0.001f;

        static float C(Vector3 v, int k)
        {
            return k == 0 ? v.x : k == 1 ? v.y : v.z;
        }

        static Vector3 Axis(int k)
        {
            return k == 0 ? Vector3.right : k == 1 ? Vector3.up : Vector3.forward;
        }

        public static bool AabbOverlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        // Gap between the two shapes (negative when they overlap), with the nearest core points, found by
        // alternating projection between the two convex cores.
        public static float Distance(Shape a, Shape b, out Vector3 pa, out Vector3 pb)
        {
            pa = a.Closest(b.Center);
            pb = b.Closest(pa);
            for (int i = 0; i < 32; i++)
            {
                Vector3 next = a.Closest(pb);
                if ((next - pa).sqrMagnitude < 1e-12f)
                {
                    break;
                }
                pa = next;
                pb = b.Closest(pa);
            }
            return (pa - pb).magnitude - a.Radius - b.Radius;
        }

        public static bool Overlap(Shape a, Shape b)
        {
            if (!AabbOverlap(a.Min, a.Max, b.Min, b.Max))
            {
                return false;
            }
            if (a.Box && b.Box)
            {
                return BoxesOverlap(a, b);
            }
            return Distance(a, b, out _, out _) <= 1e-4f;
        }

        // Separating axis test of two oriented boxes.
        static bool BoxesOverlap(Shape a, Shape b)
        {
            Vector3[] ax = { a.Rot * Vector3.right, a.Rot * Vector3.up, a.Rot * Vector3.forward };
            Vector3[] bx = { b.Rot * Vector3.right, b.Rot * Vector3.up, b.Rot * Vector3.forward };
            Vector3 d = b.A - a.A;
            for (int i = 0; i < 3; i++)
            {
                if (Separated(ax[i]) || Separated(bx[i]))
                {
                    return false;
                }
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(ax[i], bx[j]);
                    if (axis.sqrMagnitude > 1e-8f && Separated(axis))
                    {
                        return false;
                    }
                }
            }
            return true;

            bool Separated(Vector3 axis)
            {
                float ra = a.Half.x * Mathf.Abs(Vector3.Dot(ax[0], axis)) + a.Half.y * Mathf.Abs(Vector3.Dot(ax[1], axis)) + a.Half.z * Mathf.Abs(Vector3.Dot(ax[2], axis));
                float rb = b.Half.x * Mathf.Abs(Vector3.Dot(bx[0], axis)) + b.Half.y * Mathf.Abs(Vector3.Dot(bx[1], axis)) + b.Half.z * Mathf.Abs(Vector3.Dot(bx[2], axis));
                return Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb;
            }
        }

        // First entry of a ray (unit direction) into the shape; a ray that starts inside hits nothing.
        public static bool Raycast(Shape s, Vector3 origin, Vector3 dir, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (!RayMeetsAabb(s, origin, dir, maxDistance))
            {
                return false;
            }
            return s.Box ? RayBox(s, origin, dir, out t, out normal) : RayCapsule(s, origin, dir, out t, out normal);
        }

        static bool RayMeetsAabb(Shape s, Vector3 origin, Vector3 dir, float maxDistance)
        {
            float near = 0f;
            float far = maxDistance;
            for (int k = 0; k < 3; k++)
            {
                float ok = C(origin, k);
                float dk = C(dir, k);
                float lo = C(s.Min, k);
                float hi = C(s.Max, k);
                if (Mathf.Abs(dk) < 1e-9f)
                {
                    if (ok < lo || ok > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - ok) / dk;
                float t2 = (hi - ok) / dk;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            return true;
        }

        static bool RayBox(Shape s, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(s.Rot);
            Vector3 o = inv * (origin - s.A);
            Vector3 d = inv * dir;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            Vector3 n = Vector3.zero;
            t = 0f;
            normal = Vector3.zero;
            for (int k = 0; k < 3; k++)
            {
                float ok = C(o, k);
                float dk = C(d, k);
                float hk = C(s.Half, k);
                if (Mathf.Abs(dk) < 1e-9f)
                {
                    if (Mathf.Abs(ok) > hk)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-hk - ok) / dk;
                float t2 = (hk - ok) / dk;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near)
                {
                    near = t1;
                    n = Axis(k) * (dk > 0f ? -1f : 1f);
                }
                far = Mathf.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            if (near < 0f)
            {
                return false;
            }
            t = near;
            normal = s.Rot * n;
            return true;
        }

        static bool RayCapsule(Shape s, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            float r = s.Radius;
            if ((origin - s.Closest(origin)).sqrMagnitude <= r * r)
            {
                return false;
            }
            RaySphere(s.A, r, origin, dir, ref t, ref normal);
            RaySphere(s.B, r, origin, dir, ref t, ref normal);
            Vector3 ab = s.B - s.A;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len;
                Vector3 oc = origin - s.A;
                Vector3 dp = dir - u * Vector3.Dot(dir, u);
                Vector3 op = oc - u * Vector3.Dot(oc, u);
                float a = dp.sqrMagnitude;
                float b = 2f * Vector3.Dot(dp, op);
                float c = op.sqrMagnitude - r * r;
                float disc = b * b - 4f * a * c;
                if (a > 1e-12f && disc >= 0f)
                {
                    float hit = (-b - Mathf.Sqrt(disc)) / (2f * a);
                    float along = Vector3.Dot(oc + dir * hit, u);
                    if (hit >= 0f && hit < t && along >= 0f && along <= len)
                    {
                        t = hit;
                        normal = (origin + dir * hit - (s.A + u * along)).normalized;
                    }
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        static void RaySphere(Vector3 center, float r, Vector3 origin, Vector3 dir, ref float t, ref Vector3 normal)
        {
            Vector3 oc = origin - center;
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0f)
            {
                return;
            }
            float hit = -b - Mathf.Sqrt(disc);
            if (hit >= 0f && hit < t)
            {
                t = hit;
                normal = (origin + dir * hit - center).normalized;
            }
        }

        // Moves `moving` along the unit direction until it comes within Skin of `target` (conservative
        // advancement, stopping short of touching so that the normal stays defined). startOverlap: the shapes already overlap where the sweep starts. normal points from
        // the target to the moving shape; it is zero when the cores overlap deeply (no direction).
        public static bool Sweep(Shape moving, Vector3 dir, float maxDistance, Shape target, out float t, out Vector3 point, out Vector3 normal, out bool startOverlap)
        {
            t = 0f;
            point = Vector3.zero;
            normal = Vector3.zero;
            startOverlap = false;
            for (int i = 0; i < 64; i++)
            {
                float gap = Distance(moving.Moved(dir * t), target, out Vector3 pa, out Vector3 pb);
                if (gap <= Skin)
                {
                    startOverlap = i == 0 && gap <= 0f;
                    Vector3 between = pa - pb;
                    if (between.sqrMagnitude > 1e-12f)
                    {
                        normal = between.normalized;
                    }
                    point = pb + normal * target.Radius;
                    return true;
                }
                t += gap - Skin * 0.5f;
                if (t > maxDistance)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
