/*
 * Draws a laser as a parent object filled with a row of stretched segment objects. ProjectBeam
 * raycasts forward up to 1000 units against five named layers and, on a hit, passes both endpoints
 * to CreateBeamGraphic. CreateBeamGraphic destroys any earlier beam and builds a new one. On a
 * miss the previous beam is left in place.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
	public GameObject LaserObject;

	public GameObject LaserSegment;

	public bool MakeChild;

	public float SegmentLength = 1f;

	private GameObject BeamObject;

	public void ProjectBeam()
	{
		int collisionMask = this.GetCollisionMask();
		RaycastHit hit;
		if (!Physics.Raycast(base.transform.position, base.transform.forward, out hit, 1000f, collisionMask))
		{
			return;
		}
		this.CreateBeamGraphic(base.transform.position, hit.point);
	}

	public void CreateBeamGraphic(Vector3 p1, Vector3 p2)
	{
		if (this.BeamObject != null)
		{
			UnityEngine.Object.DestroyImmediate(this.BeamObject);
		}
		Vector3 delta = p2 - p1;
		Vector3 direction = delta.normalized;
		float length = delta.magnitude;
		// The drawn length is capped at 40, even when the hit point is farther away.
		if (length > 40f)
		{
			length = 40f;
		}
		// Example: with length 10 and SegmentLength 1 there are 11 segments with spacing 10/11 ≈
		// 0.909, placed at z = 0 through 9.09. A zero length gives one segment of zero depth.
		int segmentCount = Mathf.RoundToInt(length / this.SegmentLength) + 1;
		float segmentSpacing = length / (float)segmentCount;
		this.BeamObject = UnityEngine.Object.Instantiate<GameObject>(this.LaserObject);
		this.BeamObject.transform.position = p1;
		this.BeamObject.transform.forward = direction;
		if (this.MakeChild)
		{
			this.BeamObject.transform.parent = base.transform;
		}
		for (int i = 0; i < segmentCount; i++)
		{
			GameObject segment = UnityEngine.Object.Instantiate<GameObject>(this.LaserSegment);
			segment.transform.parent = this.BeamObject.transform;
			segment.transform.localEulerAngles = Vector3.zero;
			// Each segment sits along the parent's local z axis, which was pointed at the target
			// above.
			segment.transform.localPosition = new Vector3(0f, 0f, segmentSpacing * (float)i);
			segment.transform.localScale = new Vector3(1f, 1f, segmentSpacing);
		}
	}

	private int GetCollisionMask()
	{
		// Each named layer becomes one bit, and the bits are ORed into a single mask.
		return 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("MapPathSolid") | 1 << LayerMask.NameToLayer("MapPathInvisible") | 1 << LayerMask.NameToLayer("EnemyCollider") | 1 << LayerMask.NameToLayer("EnemyDamageCollider");
	}
}
