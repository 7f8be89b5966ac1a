// Stand-in for the engine's physics step (the engine is not rebuilt here): no solver; bodies move by velocity,
// gravity, forces and drag and stop at colliders; collision and trigger messages are sent by name.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void PhysicsStep(float dt)
        {
            PhysicsWorld.Step(dt);
        }
    }

    internal static class PhysicsWorld
    {
        /// <summary>
        /// Gravity here is a fixed pull of this size along Y, while the engine takes it from
        /// Physics.gravity, whose default has the same value.
        /// </summary>
        const float Gravity = -9.81f;

        static HashSet<Pair> triggerPairs = new HashSet<Pair>();
        static HashSet<Pair> contactPairs = new HashSet<Pair>();

        static PhysicsWorld()
        {
            Engine.Resetting += () =>
            {
                triggerPairs.Clear();
                contactPairs.Clear();
            };
        }

        // Two colliders, in either order, compared by reference (a destroyed object still counts as itself).
        readonly struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider A;
            public readonly Collider B;

            public Pair(Collider a, Collider b)
            {
                A = a;
                B = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B)) || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair other && Equals(other);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
            }
        }

        class Entry
        {
            public Collider Collider;
            public Shape Shape;
            public Rigidbody Body;
        }

        internal static void Step(float dt)
        {
            List<Entry> entries = new List<Entry>();
            foreach (Collider c in Engine.FindAll<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    entries.Add(new Entry { Collider = c, Shape = c.WorldShape(), Body = c.attachedRigidbody });
                }
            }
            HashSet<Pair> contacts = new HashSet<Pair>();
            List<(Collider, Collision)> sends = new List<(Collider, Collision)>();
            foreach (Rigidbody body in new List<Rigidbody>(Engine.FindAll<Rigidbody>()))
            {
                if (!body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    Move(body, dt, entries, contacts, sends);
                }
                body.force = Vector3.zero;
                body.torque = Vector3.zero;
            }
            contactPairs = contacts;
            foreach (Joint joint in new List<Joint>(Engine.FindAll<Joint>()))
            {
                if (joint.gameObject.activeInHierarchy)
                {
                    joint.Follow();
                }
            }
            foreach ((Collider self, Collision collision) in sends)
            {
                // Only OnCollisionEnter is ever sent here, once per new contact pair. The engine
                // also sends OnCollisionStay while contact lasts and OnCollisionExit when it ends.
                Deliver(self, "OnCollisionEnter", collision);
            }
            entries.RemoveAll(e => e.Collider == null);
            foreach (Entry e in entries)
            {
                e.Shape = e.Collider.WorldShape();
            }
            Triggers(entries);
            ParticleSystem.Collide();
        }

        // Integrates one body, then sweeps its solid colliders along the move (up to three slides), stopping at
        // solid colliders of other bodies or of no body, and removing the velocity into the contact normal.
        static void Move(Rigidbody body, float dt, List<Entry> entries, HashSet<Pair> contacts, List<(Collider, Collision)> sends)
        {
            float mass = body.mass > 0f ? body.mass : 1f;
            Vector3 v = body.velocity + body.force / mass * dt;
            if (body.useGravity)
            {
                v.y += Gravity * dt;
            }
            v *= Mathf.Clamp01(1f - body.drag * dt);
            // Torque is divided by mass here, so a body of mass 2 given a torque of 4 gains 2
            // rad/s per second about every axis. The engine divides by the body's inertia tensor
            // instead, which depends on the shape and the axis.
            Vector3 w = (body.angularVelocity + body.torque / mass * dt) * Mathf.Clamp01(1f - body.angularDrag * dt);
            RigidbodyConstraints k = body.constraints;
            // Only the FreezeRotation flags are applied here; the engine's FreezePosition flags
            // would also hold the body's position on those axes.
            w = new Vector3(
                (k & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : w.x,
                (k & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : w.y,
                (k & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : w.z);

            List<Entry> own = entries.FindAll(e => ReferenceEquals(e.Body, body) && !e.Collider.isTrigger);
            Vector3 move = v * dt;
            Vector3 skin = Vector3.one * Geometry.Skin;
            for (int pass = 0; pass < 3 && move.sqrMagnitude > 1e-12f; pass++)
            {
                float length = move.magnitude;
                Vector3 dir = move / length;
                float best = length;
                Entry hitOwn = null;
                Entry hitOther = null;
                Vector3 hitPoint = Vector3.zero;
                Vector3 hitNormal = Vector3.zero;
                foreach (Entry o in own)
                {
                    Shape end = o.Shape.Moved(move);
                    Vector3 min = Vector3.Min(o.Shape.Min, end.Min) - skin;
                    Vector3 max = Vector3.Max(o.Shape.Max, end.Max) + skin;
                    foreach (Entry e in entries)
                    {
                        if (ReferenceEquals(e.Body, body) || e.Collider.isTrigger || !Geometry.AabbOverlap(min, max, e.Shape.Min, e.Shape.Max))
                        {
                            continue;
                        }
                        if (Geometry.Sweep(o.Shape, dir, best, e.Shape, out float t, out Vector3 p, out Vector3 n, out _)
                            && t <= best && Vector3.Dot(n, dir) < -1e-4f)
                        {
                            best = t;
                            hitOwn = o;
                            hitOther = e;
                            hitPoint = p;
                            hitNormal = n;
                        }
                    }
                }
                Vector3 step = dir * best;
                body.transform.position += step;
                foreach (Entry o in own)
                {
                    o.Shape = o.Shape.Moved(step);
                }
                if (hitOther == null)
                {
                    break;
                }
                Vector3 before = v;
                float into = Vector3.Dot(v, hitNormal);
                if (into < 0f)
                {
                    // The velocity into the surface is always removed entirely here, so nothing
                    // bounces, whatever physic material the collider has; the engine applies the
                    // material's bounciness and friction.
                    v -= hitNormal * into;
                }
                move -= step;
                float rest = Vector3.Dot(move, hitNormal);
                if (rest < 0f)
                {
                    move -= hitNormal * rest;
                }
                Pair pair = new Pair(hitOwn.Collider, hitOther.Collider);
                if (contacts.Add(pair) && !contactPairs.Contains(pair))
                {
                    Vector3 impulse = (v - before) * mass;
                    sends.Add((hitOwn.Collider, new Collision(new[] { new ContactPoint(hitPoint, hitNormal) }, impulse)));
                    sends.Add((hitOther.Collider, new Collision(new[] { new ContactPoint(hitPoint, -hitNormal) }, impulse)));
                }
            }
            body.velocity = v;
            body.angularVelocity = w;
            if (w.sqrMagnitude > 1e-12f)
            {
                body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * body.transform.rotation;
            }
            foreach (Entry e in entries)
            {
                if (ReferenceEquals(e.Body, body))
                {
                    e.Shape = e.Collider.WorldShape();
                }
            }
        }

        // Pairs of overlapping colliders where at least one is a trigger and one side has a body.
        static void Triggers(List<Entry> entries)
        {
            HashSet<Pair> now = new HashSet<Pair>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                if (!a.Collider.isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (j == i || (b.Collider.isTrigger && j < i) || (a.Body is null && b.Body is null) || ReferenceEquals(a.Body, b.Body))
                    {
                        continue;
                    }
                    if (Geometry.Overlap(a.Shape, b.Shape))
                    {
                        now.Add(new Pair(a.Collider, b.Collider));
                    }
                }
            }
            HashSet<Pair> before = triggerPairs;
            triggerPairs = now;
            foreach (Pair p in before)
            {
                // A destroyed collider ends its pairs silently, as in the engine; a disabled or inactive one exits.
                if (!now.Contains(p) && p.A != null && p.B != null)
                {
                    Deliver(p.A, "OnTriggerExit", p.B);
                    Deliver(p.B, "OnTriggerExit", p.A);
                }
            }
            foreach (Pair p in now)
            {
                string message = before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                Deliver(p.A, message, p.B);
                Deliver(p.B, message, p.A);
            }
        }

        // To the collider's object; when that object has no scripts, also to the attached body's object.
        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            if (go.activeInHierarchy)
            {
                go.Send(message, arg);
            }
            if (go.GetComponent<MonoBehaviour>() == null)
            {
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
                {
                    body.gameObject.Send(message, arg);
                }
            }
        }
    }
}
