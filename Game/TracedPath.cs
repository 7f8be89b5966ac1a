using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A polyline of world-space nodes; segment i runs from PathNodes[i] to PathNodes[i+1].
/// </summary>
public class TracedPath : MonoBehaviour
{
	public struct PathLocationInfo
	{
		public Vector3 PointOnPath;

		public Vector3 Forward;

		public int NodeIndex;

		public float DistancePastNode;
	}

	public List<Vector3> PathNodes = new List<Vector3>();

	protected virtual void OnDrawGizmos()
	{
		// Negative infinity marks "no previous node yet" so the first node draws no line.
		Vector3 zero = Vector3.negativeInfinity;
		for (int i = 0; i < PathNodes.Count; i = unchecked(i + 1))
		{
			if (zero != Vector3.negativeInfinity)
			{
				Gizmos.DrawLine(zero, PathNodes[i]);
			}
			zero = PathNodes[i];
		}
	}

	/// <summary>
	/// Walks distanceDown along the path from the given point, node by node. Without loop it stops
	/// at the last node; with loop it wraps from the last node back to node 0.
	/// </summary>
	public PathLocationInfo MoveAlongPath(PathLocationInfo pathLocationInfo, float distanceDown, bool loop = false)
	{
		while (true)
		{
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1 && !loop)
			{
				pathLocationInfo.NodeIndex = PathNodes.Count - 1;
				pathLocationInfo.PointOnPath = PathNodes[pathLocationInfo.NodeIndex];
				break;
			}
			int num;
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1)
			{
				num = 0;
			}
			else
			{
				num = unchecked(pathLocationInfo.NodeIndex) + 1;
			}
			Vector3 vector = PathNodes[num];
			Vector3 vector2 = vector - pathLocationInfo.PointOnPath;
			float magnitude = vector2.magnitude;
			// The target is within this segment, so step part way and stop; otherwise consume the
			// whole segment and advance.
			if (magnitude > distanceDown)
			{
				pathLocationInfo.PointOnPath += vector2 / magnitude * distanceDown;
				break;
			}
			distanceDown -= magnitude;
			pathLocationInfo.PointOnPath = vector;
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1)
			{
				pathLocationInfo.NodeIndex = 0;
			}
			else
			{
				pathLocationInfo.NodeIndex = unchecked(pathLocationInfo.NodeIndex) + 1;
			}
		}
		// Distance and forward are recomputed from the final node so callers get values matching
		// the new position.
		pathLocationInfo.DistancePastNode = (pathLocationInfo.PointOnPath - PathNodes[pathLocationInfo.NodeIndex]).magnitude;
		pathLocationInfo.Forward = CalculateForward(pathLocationInfo.NodeIndex);
		return pathLocationInfo;
	}

	/// <summary>
	/// Projects the point onto the path, then walks forward without looping, so the result never
	/// passes the last node.
	/// </summary>
	public PathLocationInfo FindClosestPointDownPath(Vector3 point, float distanceDown)
	{
		PathLocationInfo result = FindClosestPointOnPath(point);
		result = MoveAlongPath(result, distanceDown);
		return result;
	}

	/// <summary>
	/// Uses the segment leaving nodeIndex; at the last node it uses the incoming segment instead,
	/// which needs at least two nodes.
	/// </summary>
	private Vector3 CalculateForward(int nodeIndex)
	{
		Vector3 result = ((nodeIndex + 1 < PathNodes.Count) ? (PathNodes[nodeIndex + 1] - PathNodes[nodeIndex]).normalized : (PathNodes[nodeIndex] - PathNodes[nodeIndex - 1]).normalized);
		return result;
	}

	/// <summary>
	/// Checks every segment and keeps the nearest projection. With fewer than two nodes no segment
	/// is tested and the input point is returned at node 0.
	/// </summary>
	public PathLocationInfo FindClosestPointOnPath(Vector3 point)
	{
		PathLocationInfo result = default(PathLocationInfo);
		result.PointOnPath = point;
		result.NodeIndex = 0;
		float num = float.PositiveInfinity;
		for (int i = 0; i < PathNodes.Count - 1; i = unchecked(i + 1))
		{
			Vector3 point2 = FindNearestPointOnLine(PathNodes[i], PathNodes[unchecked(i + 1)], point);
			float sqrMagnitude = (point - point2).sqrMagnitude;
			// Strict less-than means on a tie the earlier segment wins.
			if (sqrMagnitude < num)
			{
				num = sqrMagnitude;
				result.PointOnPath = point2;
				result.NodeIndex = i;
			}
		}
		result.Forward = CalculateForward(result.NodeIndex);
		result.DistancePastNode = (result.PointOnPath - PathNodes[result.NodeIndex]).magnitude;
		return result;
	}

	private Vector3 FindNearestPointOnLine(Vector3 origin, Vector3 end, Vector3 point)
	{
		Vector3 vector = end - origin;
		float magnitude = vector.magnitude;
		vector.Normalize();
		float num = Vector3.Dot(point - origin, vector);
		// Clamping to the segment length keeps the result between origin and end, e.g. a
		// projection 7 along a 5-long segment yields end.
		num = Mathf.Clamp(num, 0f, magnitude);
		return origin + vector * num;
	}
}
