// Stand-in for the A* Pathfinding Project's Seeker (no registry serves the package): a small working
// replacement that searches AstarPath.active's grid graphs.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    // The package searches on a later frame and then calls back. MapNavigator only reads the path that the
    // callback hands it, so here the callback runs at once; that also serves a Seeker made with new.
    // As in the package, graphMask is a bit mask of graph indices (-1: all).
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask)
    {
        Path path = new Path();
        GridGraph graph = null;
        GridNode from = null;
        if (AstarPath.active != null)
        {
            NavGraph[] graphs = AstarPath.active.graphs;
            float best = float.PositiveInfinity;
            for (int i = 0; i < graphs.Length; i++)
            {
                GridGraph candidate = graphs[i] as GridGraph;
                if (candidate == null || ((graphMask >> i) & 1) == 0)
                {
                    continue;
                }
                GridNode node = candidate.NearestWalkable(start);
                if (node != null && (node.position - start).sqrMagnitude < best)
                {
                    best = (node.position - start).sqrMagnitude;
                    graph = candidate;
                    from = node;
                }
            }
        }

        List<Vector3> points = null;
        if (graph != null)
        {
            GridNode to = graph.NearestWalkable(end);
            if (to != null)
            {
                points = graph.FindPath(from, to);
            }
        }
        path.error = points == null;
        path.vectorPath = points ?? new List<Vector3>();
        callback(path);
        return path;
    }
}
