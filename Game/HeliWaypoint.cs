/*
 * Holds references to a left and a right neighbouring waypoint.
 */
using UnityEngine;

public class HeliWaypoint : MonoBehaviour {

    public HeliWaypoint LeftPoint;
    public HeliWaypoint RightPoint;

}
