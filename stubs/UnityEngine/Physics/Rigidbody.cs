// Stand-in for the engine's UnityEngine.Rigidbody, Collision and ContactPoint (the engine is not rebuilt here):
// body state and forces; the physics step (PhysicsStep.cs) moves the bodies.
namespace UnityEngine
{
    /// <summary>
    /// Unity also has FreezePositionX to Z and FreezeAll, which this stub lacks.
    /// </summary>
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    /// <summary>
    /// Only ContinuousSpeculative is defined, unlike Unity, which also names Discrete (0, the
    /// default), Continuous and ContinuousDynamic.
    /// </summary>
    public enum CollisionDetectionMode
    {
        ContinuousSpeculative = 3
    }

    public class Rigidbody : Component
    {
        internal Vector3 force;
        internal Vector3 torque;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public RigidbodyConstraints constraints { get; set; }

        public Vector3 centerOfMass { get; set; }

        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(Vector3 force)
        {
            this.force += force;
        }

        public void AddRelativeForce(Vector3 force)
        {
            this.force += transform.TransformDirection(force);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            this.force += force;
            torque += Vector3.Cross(position - transform.TransformPoint(centerOfMass), force);
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            this.torque += transform.TransformDirection(torque);
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }

        public Vector3 normal { get; }
    }

    public class Collision
    {
        internal Collision(ContactPoint[] contacts, Vector3 impulse)
        {
            this.contacts = contacts;
            this.impulse = impulse;
        }

        public ContactPoint[] contacts { get; }

        public Vector3 impulse { get; }
    }
}
