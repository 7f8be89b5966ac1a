// Stand-in for the engine's UnityEngine.Physics queries, RaycastHit, QueryTriggerInteraction and LayerMask (the
// engine is not rebuilt here): queries over enabled colliders of active objects, honouring layer masks and triggers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public float distance { get; internal set; }

        public Vector3 normal { get; internal set; }

        public Vector3 point { get; set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        static Dictionary<string, int> layers;

        // The game's layer table ships beside the program as Layers.txt: "<number> <name>" per line, # comments.
        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                Dictionary<string, int> table = new Dictionary<string, int>();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Layers.txt")))
                {
                    string text = line.Trim();
                    int space = text.IndexOf(' ');
                    if (text.Length == 0 || text[0] == '#' || space < 0)
                    {
                        continue;
                    }
                    table[text.Substring(space + 1).Trim()] = int.Parse(text.Substring(0, space));
                }
                layers = table;
            }
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }

    public static class Physics
    {
        const int AllLayers = ~0;
        const int DefaultRaycastLayers = ~(1 << 2);

        // Live colliders in the mask with their world shapes; the engine's default is that queries hit triggers.
        static IEnumerable<(Collider, Shape)> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            foreach (Collider c in Engine.FindAll<Collider>())
            {
                // A UseGlobal query is treated here like Collide, so triggers are always hit
                // unless the caller passes Ignore; in the engine, UseGlobal follows the
                // Physics.queriesHitTriggers setting, which only defaults to hitting triggers.
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore))
                {
                    yield return (c, c.WorldShape());
                }
            }
        }

        // The same, taken once for many overlap tests against an unchanging world (a graph scan).
        internal static List<(Collider, Shape)> Snapshot(int layerMask, QueryTriggerInteraction triggers)
        {
            return new List<(Collider, Shape)>(Candidates(layerMask, triggers));
        }

        static List<RaycastHit> RayHits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach ((Collider c, Shape s) in Candidates(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                if (Geometry.Raycast(s, origin, dir, maxDistance, out float t, out Vector3 normal) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = normal, point = origin + dir * t });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Sweep hits; a collider that the shape overlaps at the start is hit at distance 0 with point zero,
        // as the engine reports it.
        static RaycastHit[] Cast(Shape moving, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits.ToArray();
            }
            Vector3 dir = direction.normalized;
            Shape end = moving.Moved(dir * (float.IsInfinity(maxDistance) ? 1e6f : maxDistance));
            Vector3 min = Vector3.Min(moving.Min, end.Min);
            Vector3 max = Vector3.Max(moving.Max, end.Max);
            foreach ((Collider c, Shape s) in Candidates(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                if (!Geometry.AabbOverlap(min, max, s.Min, s.Max)
                    || !Geometry.Sweep(moving, dir, maxDistance, s, out float t, out Vector3 point, out Vector3 normal, out bool startOverlap))
                {
                    continue;
                }
                hits.Add(startOverlap
                    ? new RaycastHit { collider = c, distance = 0f, normal = -dir, point = Vector3.zero }
                    : new RaycastHit { collider = c, distance = t, normal = normal, point = point });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static Collider[] Overlapping(Shape shape, int layerMask, QueryTriggerInteraction triggers)
        {
            List<Collider> found = new List<Collider>();
            foreach ((Collider c, Shape s) in Candidates(layerMask, triggers))
            {
                if (Geometry.Overlap(shape, s))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = RayHits(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            // The hits come sorted nearest first, because RayHits sorts them, whereas the engine's
            // RaycastAll returns its hits in no guaranteed order.
            return RayHits(origin, direction, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(Shape.Capsule(origin, origin, radius), direction, maxDistance, layerMask);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(Shape.Capsule(point1, point2, radius), direction, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Overlapping(Shape.Capsule(position, position, radius), layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            return Overlapping(Shape.Capsule(point0, point1, radius), layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(Shape.Capsule(start, end, radius), layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(Shape.Cube(center, orientation, halfExtents), layerMask, QueryTriggerInteraction.UseGlobal).Length > 0;
        }
    }
}
