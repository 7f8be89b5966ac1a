// Stand-in for the A* Pathfinding Project's AstarPath (no registry serves the package): a small working
// replacement that holds the scene's grid graphs and scans them.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    // The game's scene configures two grid graphs: 0 (fine) and 1 (coarse). GameController sets both up
    // before it scans them.
    public NavGraph[] graphs = { new GridGraph(), new GridGraph() };

    private void Awake()
    {
        active = this;
        Engine.Resetting -= ClearActive;
        Engine.Resetting += ClearActive;
    }

    private static void ClearActive()
    {
        active = null;
    }

    // Like the package, a scan lays out every graph again from its current settings.
    public void Scan()
    {
        foreach (NavGraph graph in graphs)
        {
            graph.ScanInternal();
        }
    }
}
