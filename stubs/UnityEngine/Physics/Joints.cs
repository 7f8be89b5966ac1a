// Stand-in for the engine's UnityEngine.Joint, FixedJoint, HingeJoint and JointLimits (the engine is not rebuilt
// here): no solver; each physics step a joint's own (non-kinematic) body keeps the pose relative to its connected
// body that it had when the connection was made (a hinge keeps only the position and leaves its rotation free).
namespace UnityEngine
{
    public struct JointLimits
    {
        public float min { get; set; }

        public float max { get; set; }
    }

    public class Joint : Component
    {
        Rigidbody body;
        bool held;
        Vector3 heldPosition;
        Quaternion heldRotation;

        public Rigidbody connectedBody
        {
            get { return body; }
            set
            {
                body = value;
                held = false;
                Hold();
            }
        }

        internal virtual bool HoldsRotation
        {
            get { return true; }
        }

        // The rotation of this object relative to the connected body, taken against the held one.
        internal Quaternion RelativeTurn
        {
            get { return held && body != null ? Quaternion.Inverse(heldRotation) * (Quaternion.Inverse(body.transform.rotation) * transform.rotation) : Quaternion.identity; }
        }

        void Hold()
        {
            if (body == null || held)
            {
                return;
            }
            heldPosition = body.transform.InverseTransformPoint(transform.position);
            heldRotation = Quaternion.Inverse(body.transform.rotation) * transform.rotation;
            held = true;
        }

        internal void Follow()
        {
            if (body == null)
            {
                return;
            }
            Hold();
            Rigidbody own = GetComponent<Rigidbody>();
            if (own != null && own.isKinematic)
            {
                return;
            }
            transform.position = body.transform.TransformPoint(heldPosition);
            if (HoldsRotation)
            {
                transform.rotation = body.transform.rotation * heldRotation;
            }
            if (own != null)
            {
                own.velocity = body.velocity;
            }
        }
    }

    public class FixedJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }

        public bool useMotor { get; set; }

        // Degrees turned about the hinge axis (the object's X axis) since the connection was made.
        public float angle
        {
            get
            {
                Vector3 turned = Vector3.ProjectOnPlane(RelativeTurn * Vector3.up, Vector3.right);
                return Vector3.SignedAngle(Vector3.up, turned, Vector3.right);
            }
        }

        internal override bool HoldsRotation
        {
            get { return false; }
        }
    }
}
