/*
 * Gives a moving average of this object's position over the last SmoothFrameCount frames. Update
 * adds a sample each frame and drops the oldest. If FrameOfReference is set, samples are stored in
 * that transform's local space and converted back to world space on read, so the average follows
 * the frame of reference as it moves. OnEnable seeds one sample, and OnDisable clears the queue so
 * stale positions do not carry over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmoothLocationTracker : MonoBehaviour {
    public Transform FrameOfReference;
    public int SmoothFrameCount = 5;
    public Vector3 SmoothedLocation
    {
        get
        {
            Vector3 Total = Vector3.zero;
            foreach (Vector3 p in Positions)
                Total += p;
            // With an empty queue, Total stays zero. The result is then the world origin, or the
            // origin of FrameOfReference if one is set.
            if (Positions.Count > 0)
                Total /= Positions.Count;
            if (FrameOfReference == null)
                return Total;
            else
                return FrameOfReference.TransformPoint(Total);
        }
    }
    Queue<Vector3> Positions = new Queue<Vector3>();

    // Update is called once per frame
    void Update () {
		Vector3 Position = this.transform.position;
        if (FrameOfReference != null)
            Position = FrameOfReference.InverseTransformPoint(Position);
        Positions.Enqueue(Position);
        // With SmoothFrameCount 5, the queue holds at most 5 samples after each Update, so the
        // average covers about the last 5 frames.
        if (Positions.Count > SmoothFrameCount)
            Positions.Dequeue();
	}

    private void OnEnable()
    {
        // Seeding one sample gives SmoothedLocation a value before the first Update runs.
        Positions.Enqueue(this.transform.position);
    }

    private void OnDisable()
    {
        Positions.Clear();
    }
}
