/*
 * Mirrors the object's local scale on the selected axes for the left hand, and restores the stored
 * scale for the right hand.
 */
using UnityEngine;

public class ReverseIfLeftHanded : MonoBehaviour
{
    public bool ReverseX = false;
    public bool ReverseY = false;
    public bool ReverseZ = false;

    public bool StartFlipped = false;

    private Vector3 StartScale;

    void Start()
    {
        this.StartScale = this.transform.localScale;

        if (this.StartFlipped)
        {
            this.UpdateScale(true);
        }
    }

    /// <summary>
    /// Only replaces the stored base scale; the transform changes on the next UpdateScale call.
    /// </summary>
    public void OverrideScale(Vector3 scale)
    {
        this.StartScale = scale;
    }

    public void UpdateScale(bool isLeftHand)
    {
        if (isLeftHand)
        {
            // Always starts from the stored scale, so repeated left-hand calls don't flip it back:
            // (1, 2, 1) with ReverseX gives (-1, 2, 1) every time.
            Vector3 ScaleToSet = this.StartScale;

            if (this.ReverseX)
            {
                ScaleToSet.x = -ScaleToSet.x;
            }
            if (this.ReverseY)
            {
                ScaleToSet.y = -ScaleToSet.y;
            }
            if (this.ReverseZ)
            {
                ScaleToSet.z = -ScaleToSet.z;
            }

            this.transform.localScale = ScaleToSet;
        }
        else
        {
            this.transform.localScale = this.StartScale;
        }
    }
}
