/*
 * Debug ray for this object's forward direction. Each frame it casts up to 2000 units against five
 * named layers and moves the end of the child LineRenderer. On a hit, the end goes to the hit
 * point and turns green. On a miss, the end sits 3 units ahead and turns blue.
 */
using UnityEngine; 

public class TestLazer : MonoBehaviour
{
    private LineRenderer lr;

    void Start()
    {
        lr = GetComponentInChildren<LineRenderer>();
    }

    void Update()
    {
        Vector3 fwd = transform.forward;
        Ray ForwardRay = new Ray(transform.position, fwd);
        RaycastHit ArrowHit;
        // The mask is built by OR-ing one bit for each layer, so a hit on any of the five layers
        // stops the ray.
        int LayerCheck = (1 << LayerMask.NameToLayer("Default")) |
            (1 << LayerMask.NameToLayer("MapPathSolid")) |
            (1 << LayerMask.NameToLayer("MapPathInvisible")) |
            (1 << LayerMask.NameToLayer("SightBlocker")) |
            (1 << LayerMask.NameToLayer("NavigationCollider"));
        float TestSight = 2000.0f;
        if (Physics.Raycast(ForwardRay, out ArrowHit, TestSight, LayerCheck))
        {
            lr.endColor = Color.green;
            // The point is converted into this transform's local space before being set. Only end
            // point 1 is moved, and point 0 keeps its configured value.
            lr.SetPosition(1, transform.InverseTransformPoint(ArrowHit.point));
        }
        else
        {
            lr.endColor = Color.blue;
            // On a miss, the fixed 3-unit length keeps the line visible without drawing it across
            // the whole scene.
            lr.SetPosition(1, transform.InverseTransformPoint(transform.position + transform.forward * 3.0f));
        }
    }
}
