/*
 * Moves an object along a TracedPath at a fixed speed, starting from a chosen node. Each frame it
 * advances the stored path location by Speed times frame time and eases its facing toward the path
 * direction.
 */
using UnityEngine;

public class PathFollower : MonoBehaviour
{
    public int StartNode;
    public TracedPath PathToFollow;
    public float Speed;
    public float TurnSpeed;

    TracedPath.PathLocationInfo FollowerLocation;

    // Start is called before the first frame update
    void Start()
    {
        FollowerLocation.DistancePastNode = 0.0f;
        FollowerLocation.Forward = Vector3.forward;
        FollowerLocation.NodeIndex = StartNode;
        // StartNode must be a valid index into PathNodes.
        FollowerLocation.PointOnPath = PathToFollow.PathNodes[StartNode];
    }

    // Update is called once per frame
    void Update()
    {
        FollowerLocation = PathToFollow.MoveAlongPath(FollowerLocation, Speed * Time.deltaTime, true);
        this.transform.position = FollowerLocation.PointOnPath;
        // Turns at most deltaTime × TurnSpeed radians per frame; for example, TurnSpeed 3 at 60
        // fps gives 0.05 rad.
        this.transform.forward = Vector3.RotateTowards(this.transform.forward, FollowerLocation.Forward, Time.deltaTime * TurnSpeed, 1.0f);
    }
}
