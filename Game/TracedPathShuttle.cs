/*
 * Each frame, places this object 2.5 units further down whichever path lies nearest the player,
 * then turns it toward that path's direction.
 */
using System;
using UnityEngine;

public class TracedPathShuttle : MonoBehaviour
{
	public TracedPath[] Paths;

	public float TurnSpeed = (float)Math.PI;

	private Vector3 DesiredForward;

	private void Start()
	{
		DesiredForward = base.transform.forward;
	}

	private void Update()
	{
		MoveToClosestPointOnPath();
		// The step scales with the remaining angle, so each frame covers 18·Δt of it: 30% at 60
		// frames per second, easing in as it aligns.
		float turnFactor = Vector3.Angle(base.transform.forward, DesiredForward) * 0.1f;
		base.transform.forward = Vector3.RotateTowards(base.transform.forward, DesiredForward, TurnSpeed * Time.deltaTime * turnFactor, 1f);
	}

	private void MoveToClosestPointOnPath()
	{
		TracedPath tracedPath = null;
		float nearestSqrMagnitude = float.PositiveInfinity;
		PlayerController playerControllerInstance = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance;
		// Paths needs at least one entry so that a path is chosen; the nearest path is judged by
		// the squared distance to its closest point.
		foreach (TracedPath path in Paths)
		{
			float sqrMagnitude = (path.FindClosestPointOnPath(playerControllerInstance.transform.position).PointOnPath - playerControllerInstance.transform.position).sqrMagnitude;
			if (sqrMagnitude < nearestSqrMagnitude)
			{
				nearestSqrMagnitude = sqrMagnitude;
				tracedPath = path;
			}
		}
		TracedPath.PathLocationInfo pathLocationInfo = tracedPath.FindClosestPointDownPath(playerControllerInstance.transform.position, 2.5f);
		base.transform.position = pathLocationInfo.PointOnPath;
		DesiredForward = pathLocationInfo.Forward;
	}
}
