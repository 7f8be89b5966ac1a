/*
 * On each physics step, copies the chosen Euler axes from Origin and keeps the object's own values
 * for the other axes.
 */
using UnityEngine;

public class CopyRotation : MonoBehaviour
{
    public Transform Origin;

    public bool Local;

    public bool CopyX;

    public bool CopyY;

    public bool CopyZ;

    private void FixedUpdate()
    {
        if (Origin == null) return;
    
        // Both sources are world Euler angles, even when Local writes them into localEulerAngles.
        float x = CopyX ? Origin.eulerAngles.x : transform.eulerAngles.x, 
            y = CopyY ? Origin.eulerAngles.y : transform.eulerAngles.y,
            z = CopyZ ? Origin.eulerAngles.z : transform.eulerAngles.z;

        if (Local)
        {
            transform.localEulerAngles = new Vector3(x, y, z);
        }
        else
        {
            transform.eulerAngles = new Vector3(x, y, z);
        }
    }
}
