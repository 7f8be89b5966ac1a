// Stand-in for the A* Pathfinding Project's graph types (no registry serves the package): a small working
// grid graph on the XZ plane, scanned with the engine's physics, searched with A*.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public bool error;
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public abstract class NavGraph
    {
        internal abstract void ScanInternal();
    }

    public class GraphCollision
    {
        // Height above the grid plane up to which colliders block a node.
        public float fromHeight = 2f;
    }

    public abstract class GraphNode
    {
        public bool Walkable { get; set; }

        internal Vector3 position;
    }

    public abstract class GridNodeBase : GraphNode
    {
        internal GridGraph graph;
        internal int x;
        internal int z;
        // Bit d: connected to the neighbour at GridGraph.Dx[d], Dz[d]; set at scan time, as in the package.
        internal int connections;

        public void GetConnections(Action<GraphNode> action)
        {
            for (int d = 0; d < 8; d++)
            {
                if ((connections & (1 << d)) != 0)
                {
                    action(graph.NodeAt(x + GridGraph.Dx[d], z + GridGraph.Dz[d]));
                }
            }
        }
    }

    public class GridNode : GridNodeBase
    {
    }

    public class GridGraph : NavGraph
    {
        // Colliders lower than this above the grid plane (the floor under it) do not block a node.
        const float StepClearance = 0.4f;
        const float Diagonal = 1.41421356f;

        // Neighbours 0-3 straight, 4-7 diagonal; diagonal d lies between straight d - 4 and (d - 3) % 4.
        internal static readonly int[] Dx = { 0, 1, 0, -1, 1, 1, -1, -1 };
        internal static readonly int[] Dz = { 1, 0, -1, 0, 1, -1, -1, 1 };

        public Vector3 center;
        public int width;
        public int depth;
        public float nodeSize = 1f;
        public float maxClimb = 0.4f;
        public GraphCollision collision = new GraphCollision();

        internal GridNode[] nodes = new GridNode[0];
        int laidWidth;
        int laidDepth;
        float laidNodeSize = 1f;
        Vector3 corner;

        // The package derives its world size from width and depth here; this grid is laid straight from
        // width, depth and nodeSize at the next scan, so there is nothing to derive.
        public void UpdateSizeFromWidthDepth()
        {
        }

        // Nodes sit at the cell centres on the plane y = center.y (all on one level, so maxClimb never
        // separates them). A node is walkable where no collider of MapPathSolid or MapPathInvisible (triggers
        // aside) stands in a capsule of 0.9 node width from StepClearance up to fromHeight.
        internal override void ScanInternal()
        {
            laidWidth = Mathf.Max(width, 0);
            laidDepth = Mathf.Max(depth, 0);
            laidNodeSize = nodeSize;
            corner = center - new Vector3(laidWidth * nodeSize * 0.5f, 0, laidDepth * nodeSize * 0.5f);
            nodes = new GridNode[laidWidth * laidDepth];

            int mask = (1 << LayerMask.NameToLayer("MapPathSolid")) | (1 << LayerMask.NameToLayer("MapPathInvisible"));
            float radius = nodeSize * 0.45f;
            Vector3 low = Vector3.up * (StepClearance + radius);
            Vector3 high = Vector3.up * Mathf.Max(collision.fromHeight - radius, StepClearance + radius);
            List<(Collider, Shape)> solids = Physics.Snapshot(mask, QueryTriggerInteraction.Ignore);
            for (int z = 0; z < laidDepth; z++)
            {
                for (int x = 0; x < laidWidth; x++)
                {
                    GridNode node = new GridNode();
                    node.graph = this;
                    node.x = x;
                    node.z = z;
                    node.position = corner + new Vector3((x + 0.5f) * nodeSize, 0, (z + 0.5f) * nodeSize);
                    Shape probe = Shape.Capsule(node.position + low, node.position + high, radius);
                    node.Walkable = !solids.Exists(solid => Geometry.Overlap(probe, solid.Item2));
                    nodes[z * laidWidth + x] = node;
                }
            }

            // Eight neighbours; a diagonal only where both straight cells beside it are open (no corner cutting).
            foreach (GridNode node in nodes)
            {
                if (!node.Walkable)
                {
                    continue;
                }
                for (int d = 0; d < 8; d++)
                {
                    bool open = IsOpen(node.x + Dx[d], node.z + Dz[d]);
                    if (d >= 4)
                    {
                        int a = d - 4;
                        int b = (d - 3) % 4;
                        open = open && IsOpen(node.x + Dx[a], node.z + Dz[a]) && IsOpen(node.x + Dx[b], node.z + Dz[b]);
                    }
                    if (open)
                    {
                        node.connections |= 1 << d;
                    }
                }
            }
        }

        public List<GraphNode> GetNodesInArea(Bounds bounds)
        {
            List<GraphNode> found = new List<GraphNode>();
            Vector3 min = bounds.center - bounds.extents;
            Vector3 max = bounds.center + bounds.extents;
            foreach (GridNode node in nodes)
            {
                Vector3 p = node.position;
                if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z)
                {
                    found.Add(node);
                }
            }
            return found;
        }

        internal GridNode NodeAt(int x, int z)
        {
            if (x < 0 || z < 0 || x >= laidWidth || z >= laidDepth)
            {
                return null;
            }
            return nodes[z * laidWidth + x];
        }

        bool IsOpen(int x, int z)
        {
            GridNode node = NodeAt(x, z);
            return node != null && node.Walkable;
        }

        // The cell under the point (clamped into the grid) if walkable, else the closest walkable node.
        internal GridNode NearestWalkable(Vector3 point)
        {
            if (nodes.Length == 0)
            {
                return null;
            }
            int x = Mathf.Clamp(Mathf.FloorToInt((point.x - corner.x) / laidNodeSize), 0, laidWidth - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt((point.z - corner.z) / laidNodeSize), 0, laidDepth - 1);
            GridNode best = NodeAt(x, z);
            if (best.Walkable)
            {
                return best;
            }
            best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (GridNode node in nodes)
            {
                float distance = (node.position - point).sqrMagnitude;
                if (node.Walkable && distance < bestDistance)
                {
                    bestDistance = distance;
                    best = node;
                }
            }
            return best;
        }

        // A* over the connections made at scan time, through nodes that are walkable now; octile heuristic.
        // Returns the node positions from start to goal, or null where the goal cannot be reached.
        internal List<Vector3> FindPath(GridNode start, GridNode goal)
        {
            float[] cost = new float[nodes.Length];
            int[] cameFrom = new int[nodes.Length];
            bool[] closed = new bool[nodes.Length];
            Array.Fill(cost, float.PositiveInfinity);
            int startIndex = start.z * laidWidth + start.x;
            int goalIndex = goal.z * laidWidth + goal.x;
            PriorityQueue<int, float> open = new PriorityQueue<int, float>();
            cost[startIndex] = 0;
            open.Enqueue(startIndex, Heuristic(start, goal));

            while (open.TryDequeue(out int current, out float _))
            {
                if (current == goalIndex)
                {
                    List<Vector3> points = new List<Vector3>();
                    for (int i = goalIndex; i != startIndex; i = cameFrom[i])
                    {
                        points.Add(nodes[i].position);
                    }
                    points.Add(start.position);
                    points.Reverse();
                    return points;
                }
                if (closed[current])
                {
                    continue;
                }
                closed[current] = true;
                GridNode node = nodes[current];
                for (int d = 0; d < 8; d++)
                {
                    if ((node.connections & (1 << d)) == 0)
                    {
                        continue;
                    }
                    GridNode next = NodeAt(node.x + Dx[d], node.z + Dz[d]);
                    int nextIndex = next.z * laidWidth + next.x;
                    float nextCost = cost[current] + (d < 4 ? 1f : Diagonal);
                    if (next.Walkable && nextCost < cost[nextIndex])
                    {
                        cost[nextIndex] = nextCost;
                        cameFrom[nextIndex] = current;
                        open.Enqueue(nextIndex, nextCost + Heuristic(next, goal));
                    }
                }
            }
            return null;
        }

        static float Heuristic(GridNode a, GridNode b)
        {
            int dx = Math.Abs(a.x - b.x);
            int dz = Math.Abs(a.z - b.z);
            return Math.Max(dx, dz) + (Diagonal - 1f) * Math.Min(dx, dz);
        }
    }
}
