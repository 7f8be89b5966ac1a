/*
 * Lets trigger areas mark helicopter waypoints and enemy spawn points as off limits while the
 * player is inside them. Each area adds its lists to static lists shared by all areas when the
 * player body enters, and removes them when it leaves. Other code asks through IsVetoed or its
 * inverse IsOK. The player is recognised only by the collider object name PlayerBodyCapsule.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticMapArea : MonoBehaviour {
    /// <summary>
    /// These lists can hold duplicates, and List.Remove drops one copy at a time. For example, if
    /// two areas both veto waypoint A and the player is inside both, A is listed twice. Leaving one
    /// area removes one copy, so A stays vetoed until the player leaves the second area too.
    /// </summary>
    private static List<HeliWaypoint> GlobalVetoedWaypoints = new List<HeliWaypoint>();
    private static List<Transform> GlobalVetoedEnemySpawnPoints = new List<Transform>();
    public HeliWaypoint[] VetoedWaypoints;
    public Transform[] VetoedEnemySpawnPoints;

    public static bool IsVetoed(HeliWaypoint wp)
    {
        return GlobalVetoedWaypoints.Contains(wp);
    }
    public static bool IsVetoed(Transform tr)
    {
        return GlobalVetoedEnemySpawnPoints.Contains(tr);
    }
    public static bool IsOK(HeliWaypoint wp)
    {
        return !IsVetoed(wp);
    }
    public static bool IsOK(Transform tr)
    {
        return !IsVetoed(tr);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "PlayerBodyCapsule")
        {
            // The arrays are optional, so an area may veto only waypoints, only spawn points, or
            // neither.
            if (VetoedWaypoints != null)
                foreach (var wp in VetoedWaypoints)
                    GlobalVetoedWaypoints.Add(wp);

            if (VetoedEnemySpawnPoints != null)
                foreach (var tr in VetoedEnemySpawnPoints)
                    GlobalVetoedEnemySpawnPoints.Add(tr);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "PlayerBodyCapsule")
        {
            // Exit removes the same entries that enter added, keeping the shared lists balanced
            // for each area the player passes through.
            if (VetoedWaypoints != null)
                foreach (var wp in VetoedWaypoints)
                    GlobalVetoedWaypoints.Remove(wp);

            if (VetoedEnemySpawnPoints != null)
                foreach (var tr in VetoedEnemySpawnPoints)
                    GlobalVetoedEnemySpawnPoints.Remove(tr);
        }
    }
}
