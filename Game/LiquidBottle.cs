/*
 * Each frame, eases a liquid surface normal toward world up, with each step limited to 30 degrees.
 * It passes the result to the bottle material as _UpVector.
 */
using UnityEngine;

public class LiquidBottle : MonoBehaviour
{
    private Renderer BottleRenderer;

    private Vector3 LiquidSurfaceNormal;
    private Vector3 LiquidSurfaceRotationAxis;
    private float LiquidSurfaceRotationAmount;
    private Quaternion LiquidSurfaceRotation;

    // Start is called before the first frame update
    void Start()
    {
        BottleRenderer = GetComponent<Renderer>();
        LiquidSurfaceNormal = new Vector3(0, 0, 1);
    }

    // Update is called once per frame
    void Update()
    {
        // World up expressed in the bottle's local space, the same space as LiquidSurfaceNormal.
        Vector3 upVec = transform.InverseTransformVector(Vector3.up);

        LiquidSurfaceRotationAxis = Vector3.Cross(LiquidSurfaceNormal, upVec);
        LiquidSurfaceRotationAmount = Vector3.SignedAngle(LiquidSurfaceNormal, upVec, LiquidSurfaceRotationAxis);
        // Caps the turn per frame, so a 90 degree tilt is caught up over several frames.
        LiquidSurfaceRotationAmount = Mathf.Clamp(LiquidSurfaceRotationAmount, -30, 30);

        Quaternion normalRotation = Quaternion.AngleAxis(LiquidSurfaceRotationAmount, LiquidSurfaceRotationAxis);
        normalRotation = Quaternion.Lerp(LiquidSurfaceRotation, normalRotation, Time.deltaTime * 5);

        // The rotation is applied to the stored normal, so it builds up across frames instead of
        // being set outright.
        LiquidSurfaceNormal = normalRotation * LiquidSurfaceNormal;
        BottleRenderer.material.SetVector("_UpVector", LiquidSurfaceNormal);

        LiquidSurfaceRotation = normalRotation;
    }
}
