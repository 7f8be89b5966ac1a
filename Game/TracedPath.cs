/*
 * Stores a polyline of world-space nodes and finds the point on it nearest a position by
 * projecting onto each segment. It can also walk a point forward a set distance, optionally
 * wrapping from the last node to the first. Results come back as PathLocationInfo, which holds the
 * segment's start node, the point and the segment direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TracedPath : MonoBehaviour
{
	/// <summary>
	/// NodeIndex names the node that starts the segment holding PointOnPath; DistancePastNode is
	/// the straight distance from that node to the point.
	/// </summary>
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
		// Negative infinity marks that no node came before, so the first node draws no line.
		Vector3 previousNode = Vector3.negativeInfinity;
		for (int i = 0; i < PathNodes.Count; i++)
		{
			if (previousNode != Vector3.negativeInfinity)
			{
				Gizmos.DrawLine(previousNode, PathNodes[i]);
			}
			previousNode = PathNodes[i];
		}
	}

	public PathLocationInfo MoveAlongPath(PathLocationInfo pathLocationInfo, float distanceDown, bool loop = false)
	{
		while (true)
		{
			// Without looping, reaching the last node pins the point there and drops any remaining
			// distance.
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1 && !loop)
			{
				pathLocationInfo.NodeIndex = PathNodes.Count - 1;
				pathLocationInfo.PointOnPath = PathNodes[pathLocationInfo.NodeIndex];
				break;
			}
			int nextNodeIndex;
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1)
			{
				nextNodeIndex = 0;
			}
			else
			{
				nextNodeIndex = pathLocationInfo.NodeIndex + 1;
			}
			Vector3 nextNode = PathNodes[nextNodeIndex];
			Vector3 toNextNode = nextNode - pathLocationInfo.PointOnPath;
			float magnitude = toNextNode.magnitude;
			// Worked case: nodes (0,0,0), (10,0,0) and (10,0,10), starting at (4,0,0) on node 0,
			// distance 8. The first segment has 6 left, so 2 remain at node 1. The next segment is
			// 10 long, more than 2, so the point ends at (10,0,2).
			if (magnitude > distanceDown)
			{
				pathLocationInfo.PointOnPath += toNextNode / magnitude * distanceDown;
				break;
			}
			distanceDown -= magnitude;
			pathLocationInfo.PointOnPath = nextNode;
			if (pathLocationInfo.NodeIndex >= PathNodes.Count - 1)
			{
				pathLocationInfo.NodeIndex = 0;
			}
			else
			{
				pathLocationInfo.NodeIndex = pathLocationInfo.NodeIndex + 1;
			}
		}
		pathLocationInfo.DistancePastNode = (pathLocationInfo.PointOnPath - PathNodes[pathLocationInfo.NodeIndex]).magnitude;
		pathLocationInfo.Forward = CalculateForward(pathLocationInfo.NodeIndex);
		return pathLocationInfo;
	}

	public PathLocationInfo FindClosestPointDownPath(Vector3 point, float distanceDown)
	{
		PathLocationInfo result = FindClosestPointOnPath(point);
		// No loop argument is passed, so the point stops at the last node.
		result = MoveAlongPath(result, distanceDown);
		return result;
	}

	private Vector3 CalculateForward(int nodeIndex)
	{
		// Forward is the direction of the segment leaving the node; the last node uses the segment
		// arriving at it, so the path needs at least two nodes.
		return (nodeIndex + 1 < PathNodes.Count) ? (PathNodes[nodeIndex + 1] - PathNodes[nodeIndex]).normalized : (PathNodes[nodeIndex] - PathNodes[nodeIndex - 1]).normalized;
	}

	public PathLocationInfo FindClosestPointOnPath(Vector3 point)
	{
		PathLocationInfo result = default(PathLocationInfo);
		result.PointOnPath = point;
		result.NodeIndex = 0;
		float nearestSqrMagnitude = float.PositiveInfinity;
		for (int i = 0; i < PathNodes.Count - 1; i++)
		{
			Vector3 pointOnLine = FindNearestPointOnLine(PathNodes[i], PathNodes[i + 1], point);
			float sqrMagnitude = (point - pointOnLine).sqrMagnitude;
			// Squared distances skip a square root; the strict test keeps the earlier segment on
			// ties.
			if (sqrMagnitude < nearestSqrMagnitude)
			{
				nearestSqrMagnitude = sqrMagnitude;
				result.PointOnPath = pointOnLine;
				result.NodeIndex = i;
			}
		}
		result.Forward = CalculateForward(result.NodeIndex);
		result.DistancePastNode = (result.PointOnPath - PathNodes[result.NodeIndex]).magnitude;
		return result;
	}

	private Vector3 FindNearestPointOnLine(Vector3 origin, Vector3 end, Vector3 point)
	{
		Vector3 direction = end - origin;
		float magnitude = direction.magnitude;
		direction.Normalize();
		float distanceAlong = Vector3.Dot(point - origin, direction);
		// Clamping keeps the result on the segment: from (0,0,0) to (10,0,0), the point (15,3,0)
		// projects 15 along and clamps to (10,0,0). A zero-length segment normalises to zero and
		// returns the origin.
		distanceAlong = Mathf.Clamp(distanceAlong, 0f, magnitude);
		return origin + direction * distanceAlong;
	}
}
