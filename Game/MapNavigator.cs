/*
 * Moves a Rigidbody along pathfinding paths to a destination that is jittered on each path check.
 * SetDestination only stores the target and switches to Moving. Update asks the Seeker for a new
 * path every PathCheckFrequency seconds and OnPathComplete stores the result. Each frame the body
 * then turns toward the next flattened waypoint, bends around colliders ahead, and sets its
 * velocity. Arrival or StopMovement switches to Frozen, which brings horizontal velocity to zero.
 */
using System.Collections.Concurrent;
using UnityEngine;
using Pathfinding;


public class MapNavigator : MonoBehaviour {
    public bool SmoothMovementSpeed;

    public bool StopToTurn;
    public bool NoRotation;
    public bool NoGravity;

    public bool Plane2D;

    public int GraphIndex;
    //how often the AI should check for new paths
    public float PathCheckFrequency = 2.5f;
    //Stops people from more predictably walking in a straight line
    //default(in inspector) reasonably puts them in a random walk state
    public float DestinationRandomness;

    public float TravelSpeed = 2.0f;
    public float Acceleration = 1.5f;

    public float RotateSpeedRadians = 2.5f;

    /// <summary>
    /// Starts Frozen. Update steers only in Moving and damps velocity only in Frozen, and it leaves
    /// PhysicsFree alone.
    /// </summary>
    private NavigationMode CurrentNavigationMode = NavigationMode.Frozen;

    private Collider NavigationCollider;

    private Seeker SeekerComponent;
    private float TimeUntilNextPathCheck;
    private int CurrentPathWayPoint;
    private Path CurrentPath;
    private Vector3 Destination;
    /// <summary>
    /// Destination plus a horizontal offset of length DestinationRandomness; paths are requested to
    /// this point.
    /// </summary>
    private Vector3 RandomDestination;

    /// <summary>
    /// Distance to the last waypoint passed, measured at the moment it was passed. It starts at
    /// infinity and is kept across new paths.
    /// </summary>
    private float PreviousDistance = float.PositiveInfinity;

    private Rigidbody rb;

    private bool HasValidPath;
    private bool IsAtDestination = true;

    public bool IsPathValid {
        get { return HasValidPath; }
    }

    public bool IsAtTarget {
        get { return IsAtDestination; }
    }

    public bool IsStopped {
        get { return (CurrentNavigationMode == NavigationMode.Frozen); }
    }

    public void SetPhysicsFree() {
        IsAtDestination = true;
        CurrentNavigationMode = NavigationMode.PhysicsFree;
    }

    public void SetDestination(Vector3 newDestination) {
        IsAtDestination = false;
        Destination = newDestination;
        // Zeroes the previous offset, so the next check's direction test always yields 0 and runs
        // all 50 retries, keeping the last sample.
        RandomDestination = newDestination;
        CurrentNavigationMode = NavigationMode.Moving;
    }

    public void OnPathComplete(Path newPath) {
        //If the path has no errors
        if (!newPath.error) {
            //Then the path is valid, take it
            HasValidPath = true;
            CurrentPath = newPath;
            CurrentPathWayPoint = 1;
        }
        else {
            //otherwise the path is invalid, ignore it
            HasValidPath = false;
            CurrentPath = null;
        }
    }

    private void Start() {
        SeekerComponent = GetComponent<Seeker>();
        rb = GetComponent<Rigidbody>();
        if (SeekerComponent == null) {
            SeekerComponent = new Seeker();
        }
        NavigationCollider = GetComponent<Collider>();
    }

    public void StopMovement() {
        IsAtDestination = true;
        CurrentNavigationMode = NavigationMode.Frozen;

        rb.velocity = new Vector3(0, rb.velocity.y, 0);
    }

    /// <summary>
    /// Alters the forward movement vector of the object to avoid collision
    /// </summary>
    /// <returns></returns>
    private Vector3 FixForwardVectorToAvoidCollision(Vector3 forward) {

        if (NavigationCollider == null) {
            return forward;
        }

        Vector3 ReturnForward = forward;

        RaycastHit NearestCollisionResult = new RaycastHit();
        bool NearestCollisionResultFlag = false;
        float ShortestDistanceToHit = float.PositiveInfinity;


        Vector3 operatingPoint;
        float operatingRadius;

        // Only a collider whose type is exactly SphereCollider, or any CapsuleCollider, is cast;
        // other shapes return forward unchanged.
        if (NavigationCollider.GetType() == typeof(SphereCollider)) {
            SphereCollider sphereCollider = (SphereCollider)NavigationCollider;
            operatingPoint = transform.TransformPoint(sphereCollider.center);
            operatingRadius = sphereCollider.radius;

            // Casts the collider's own shape 2 units along forward on layer 14 only, ignores its
            // own collider, and keeps the hit nearest the centre.
            RaycastHit[] AllCollisionResults = Physics.SphereCastAll(operatingPoint, sphereCollider.radius, forward, 2.0f, 1 << 14);
            foreach (RaycastHit Result in AllCollisionResults) {
                if (Result.collider == NavigationCollider) {
                    continue;
                }
                float DistanceToHit = (Result.point - operatingPoint).sqrMagnitude;
                if (DistanceToHit < ShortestDistanceToHit) {
                    ShortestDistanceToHit = DistanceToHit;
                    NearestCollisionResult = Result;
                    NearestCollisionResultFlag = true;
                }
            }
        }
        else if (NavigationCollider is CapsuleCollider) {
            CapsuleCollider capsuleCollider = (CapsuleCollider)NavigationCollider;
            operatingPoint = transform.TransformPoint(capsuleCollider.center);
            operatingRadius = capsuleCollider.radius;

            Vector3 capsulePoint1 = operatingPoint - Vector3.up * capsuleCollider.height * 0.5f;
            Vector3 capsulePoint2 = operatingPoint + Vector3.up * capsuleCollider.height * 0.5f;

            RaycastHit[] AllCollisionResults = Physics.CapsuleCastAll(capsulePoint1, capsulePoint2, capsuleCollider.radius, forward, 2.0f, 1 << 14);
            foreach (RaycastHit Result in AllCollisionResults) {
                if (Result.collider == NavigationCollider) {
                    continue;
                }
                float DistanceToHit = (Result.point - operatingPoint).sqrMagnitude;
                if (DistanceToHit < ShortestDistanceToHit) {
                    ShortestDistanceToHit = DistanceToHit;
                    NearestCollisionResult = Result;
                    NearestCollisionResultFlag = true;
                }
            }
        }
        else {
            return forward;
        }

        if (NearestCollisionResultFlag) {
            Vector3 vecToHit = NearestCollisionResult.point - operatingPoint;
            vecToHit.y = 0;
            Vector3 dirToHit = vecToHit.normalized;

            // Only hits within about 84 degrees of forward (dot above 0.1), measured flat, bend
            // the direction.
            if (Vector3.Dot(dirToHit, forward) > 0.1f) {
                // The 2-unit look-ahead is split into a part along the hit direction and a part
                // across it. The across part is added again plus the collider radius, and the sum
                // is shifted along the across direction by 2 minus its length. Example: forward
                // (0,0,1), a hit 45 degrees to the right, radius 0.5: across (-1,0,1), sum
                // (-1.35,0,3.35) of length 3.62, result (-0.21,0,2.21), normalized to about
                // (-0.10,0,0.99), turning about 5 degrees away. A hit straight ahead has no across
                // part and leaves forward unchanged.
                Vector3 parallelComp = dirToHit * Vector3.Dot(dirToHit, forward * 2.0f);

                Vector3 perpendicularComp = forward * 2.0f - parallelComp;

                Vector3 newVectorToHit = forward * 2.0f + perpendicularComp + perpendicularComp.normalized * operatingRadius;
                float newMagnitude = newVectorToHit.magnitude;

                Vector3 desiredVector = forward * 2.0f - parallelComp;
                ReturnForward = newVectorToHit + (2.0f - newMagnitude) * desiredVector.normalized;

                ReturnForward.Normalize();
            }

        }

        return ReturnForward;
    }


    private Vector3 GetFlattenedWaypoint(int waypointIndex) {
        return new Vector3(CurrentPath.vectorPath[waypointIndex].x, 0, CurrentPath.vectorPath[waypointIndex].z);
    }

    private void Update() {

        TimeUntilNextPathCheck -= Time.deltaTime;
        if (TimeUntilNextPathCheck <= 0 && CurrentNavigationMode == NavigationMode.Moving) {
            Vector3 PreviousRandomDestination = RandomDestination;
            int NumberOfRandomPasses = 50;

            // Random.value minus 0.5 on x and z, normalized, gives a horizontal direction. Up to
            // 50 retries look for one within about 37 degrees (dot 0.8) of the previous offset, so
            // the target drifts instead of jumping.
            RandomDestination = Destination + new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f).normalized * DestinationRandomness;

            while (Vector3.Dot((PreviousRandomDestination - Destination).normalized,(RandomDestination - Destination).normalized ) < 0.8f && NumberOfRandomPasses > 0) {
                RandomDestination = Destination + new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f).normalized * DestinationRandomness;
                NumberOfRandomPasses--;
            }

            SeekerComponent.StartPath(transform.position, RandomDestination, OnPathComplete, GraphIndex);
            // Until OnPathComplete receives the new path, the previous path, if any, keeps being
            // followed.
            TimeUntilNextPathCheck = PathCheckFrequency;
        }

        if (CurrentNavigationMode == NavigationMode.Moving) {
            if (CurrentPath != null && CurrentPathWayPoint < CurrentPath.vectorPath.Count) {
                Vector3 CurrentWayPointPosition = GetFlattenedWaypoint(CurrentPathWayPoint);
                float DistToWayPoint = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), CurrentWayPointPosition);

                // Skips waypoints closer than 0.5, or closer than 0.75 and nearer than the last
                // one passed. Example: with PreviousDistance infinite, a waypoint 0.6 away is
                // skipped and 0.6 is recorded; a next waypoint 1.4 away is kept. Past the end, the
                // index is clamped to the last waypoint.
                while (DistToWayPoint < 0.5f || DistToWayPoint < 0.75f && DistToWayPoint < PreviousDistance) {
                    CurrentPathWayPoint++;
                    if (CurrentPathWayPoint == CurrentPath.vectorPath.Count) {
                        CurrentPathWayPoint = CurrentPath.vectorPath.Count - 1;
                        break;
                    }
                    CurrentWayPointPosition = GetFlattenedWaypoint(CurrentPathWayPoint);
                    PreviousDistance = DistToWayPoint;
                    DistToWayPoint = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), CurrentWayPointPosition);
                }

                Vector3 DirectionVector = GetFlattenedWaypoint(CurrentPathWayPoint) - transform.position;
                DirectionVector.y = 0;
                DirectionVector.Normalize();

                DirectionVector = FixForwardVectorToAvoidCollision(DirectionVector);


                //Get the flat direction vector from npc to next waypoint
                //Change velocity and rotation to achieve that
                if (!NoRotation) {
                    transform.forward = Vector3.RotateTowards(transform.forward, DirectionVector, RotateSpeedRadians * Time.deltaTime, 0.0f);
                }
                // With rotation on, velocity is set only once the body faces within about 26
                // degrees (dot above 0.9). While it is still turning, it keeps its previous
                // velocity.
                if (NoRotation || !NoRotation && Vector3.Dot(transform.forward, DirectionVector) > .9) {
                    float PreviousVelocityY = rb.velocity.y;
                    if (SmoothMovementSpeed) {

                        // Velocity is split into its part along the direction and the rest,
                        // vertical speed included. The first moves toward TravelSpeed and the rest
                        // toward zero, each by up to Acceleration per second.
                        Vector3 in_plane = DirectionVector * Vector3.Dot(rb.velocity, DirectionVector);
                        Vector3 out_plane = rb.velocity - in_plane;

                        in_plane = Vector3.MoveTowards(in_plane, DirectionVector * TravelSpeed, Acceleration * Time.deltaTime);
                        out_plane = Vector3.MoveTowards(out_plane, Vector3.zero, Acceleration * Time.deltaTime);

                        rb.velocity = in_plane + out_plane;
                    }
                    else {
                         rb.velocity = DirectionVector * TravelSpeed;
                    }
                    if (!NoGravity) {
                        // Restores the vertical speed saved above. With NoGravity, vertical speed
                        // is instead damped or, without smoothing, zeroed.
                        rb.velocity = new Vector3(rb.velocity.x, PreviousVelocityY, rb.velocity.z);
                    }
                }

                // Arrival means within 0.5 horizontally of the path's last waypoint, and that path
                // was requested to RandomDestination, not Destination.
                if (CurrentPath != null && CurrentPathWayPoint == CurrentPath.vectorPath.Count-1 && DistToWayPoint < 0.5f) {
                    CurrentNavigationMode = NavigationMode.Frozen;
                    IsAtDestination = true;
                }
            }
        }

        // Also runs in the frame the path ends. MoveTowards targets the current vertical speed, so
        // only horizontal speed drops.
        if (CurrentNavigationMode == NavigationMode.Frozen) {

            if (SmoothMovementSpeed) {
                rb.velocity = Vector3.MoveTowards(rb.velocity, new Vector3(0, rb.velocity.y, 0), Acceleration * Time.deltaTime);
            }
            else {
                rb.velocity = new Vector3(0, rb.velocity.y, 0);
            }
        }
    }
}
