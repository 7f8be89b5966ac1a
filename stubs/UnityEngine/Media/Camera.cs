// Stand-in for the engine's UnityEngine.Camera and GeometryUtility (the engine is not rebuilt here): nothing is drawn,
// but each frame's render step sends OnPreRender/OnPostRender, and frustum tests use the camera's real pose.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool allowMSAA = true;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        // Stand-in-only: the view the engine takes from the headset.
        public float fieldOfView = 90f;
        public float nearClipPlane = 0.01f;
        public float farClipPlane = 1000f;
        public float aspect = 1f;
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far, with normals pointing into the view, as in the engine.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 position = t.position;
            Vector3 forward = t.forward;
            Vector3 up = t.up;
            Vector3 right = t.right;
            float vertical = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float horizontal = System.MathF.Atan(System.MathF.Tan(vertical) * camera.aspect);
            float cosH = System.MathF.Cos(horizontal);
            float sinH = System.MathF.Sin(horizontal);
            float cosV = System.MathF.Cos(vertical);
            float sinV = System.MathF.Sin(vertical);
            return new[]
            {
                new Plane(right * cosH + forward * sinH, position),
                new Plane(right * -cosH + forward * sinH, position),
                new Plane(up * cosV + forward * sinV, position),
                new Plane(up * -cosV + forward * sinV, position),
                new Plane(forward, position + forward * camera.nearClipPlane),
                new Plane(-forward, position + forward * camera.farClipPlane)
            };
        }

        // False only when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = System.MathF.Abs(n.x) * e.x + System.MathF.Abs(n.y) * e.y + System.MathF.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(c) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static partial class Engine
    {
        static partial void RenderStep()
        {
            foreach (Camera camera in FindAll<Camera>().ToList())
            {
                if (camera != null && camera.isActiveAndEnabled)
                {
                    camera.gameObject.Send("OnPreRender");
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        camera.gameObject.Send("OnPostRender");
                    }
                }
            }
        }
    }
}
