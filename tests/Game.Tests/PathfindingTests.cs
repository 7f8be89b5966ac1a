/*
 * Builds small static maps in code, places a capsule enemy with a seeker and a navigator on them,
 * and checks the paths it takes. Map first adds the player body and map title that entering a map
 * needs, then lays wall boxes under an inactive root and activates it, so the map starts with
 * every part in place. Walk runs the engine frame by frame and records the enemy's position until
 * it arrives or its time runs out. The tests read the first grid graph of the game's pathfinder to
 * see which nodes the walls and doors block, then check where the enemy ends and which points it
 * passed.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Xunit;

// Enemies walk A* paths over a small static map of blank walls (colliders on MapPathSolid); doors
// close their doorways to paths until they open.
public class PathfindingTests
{
    // A 16 x 16 static map centred on (8, 0, 8) with its music source, entered as the engine
    // enables a loaded map.
    public static MapStatic Map(params Vector3[][] walls)
    {
        BasePartsForMaps();
        GameObject root = new GameObject("TestMap");
        // The root stays inactive while its parts are added, so the MapStatic finds its scan
        // origin, drop container and walls already set when it is first enabled at the end.
        root.SetActive(false);
        root.AddComponent<AudioSource>().clip = new AudioClip("Music", 120f);
        MapStatic map = root.AddComponent<MapStatic>();
        map.MapScale = 10;
        map.MapScanOrigin = BaseScene.Child(root, "ScanOrigin").transform;
        map.MapScanOrigin.position = new Vector3(8, 0, 8);
        map.ManuallyCreatedDropContainer = BaseScene.Child(root, "Drops");
        foreach (Vector3[] wall in walls)
        {
            // Walls are solid colliders on the MapPathSolid layer, not triggers; the path graph
            // marks the nodes under them unwalkable, as the first test checks.
            Box(root, "Wall", wall[0], wall[1], "MapPathSolid", false);
        }
        root.SetActive(true);
        return map;
    }

    // What entering a static map needs of the base scene, where the base scene lacks it yet: the
    // body under the head and the map title.
    static void BasePartsForMaps()
    {
        GameController game = GlobalGameInfo.Instance.GameControllerInstance;
        GameObject player = game.movecap.gameObject;
        // The body is added only once, so calling Map again in the same run finds the existing
        // capsule and leaves it alone.
        if (player.GetComponent<VRPlayerCapsule>() == null)
        {
            player.AddComponent<Rigidbody>().useGravity = false;
            VRPlayerCapsule body = player.AddComponent<VRPlayerCapsule>();
            body.HeadLocation = game.MainCamera.transform;
            body.VRCameraRig = game.MainCamera.transform.parent.gameObject;
        }
        // The search includes inactive children, so a hidden title still counts; when none is
        // found, the title object is replaced by a prefab with a Title text added.
        if (game.NewMaptext.GetComponentInChildren<ASCIIText>(true) == null)
        {
            game.NewMaptext = Engine.CreatePrefab("NewMaptext");
            BaseScene.Text(game.NewMaptext, "Title");
        }
        // One frame passes so the parts just added have started before the map is built on them.
        Engine.Frame();
    }

    static BoxCollider Box(GameObject parent, string name, Vector3 center, Vector3 size, string layer, bool trigger)
    {
        GameObject box = BaseScene.Child(parent, name);
        box.layer = LayerMask.NameToLayer(layer);
        box.transform.position = center;
        BoxCollider collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>
    /// The centre at y 1.5 and a height of 3 make a wall stand from the floor at 0 up to 3; Wall(7,
    /// 8, 10, 0.5) spans x 2 to 12 and z 7.75 to 8.25.
    /// </summary>
    static Vector3[] Wall(float x, float z, float width, float depth)
    {
        return new[] { new Vector3(x, 1.5f, z), new Vector3(width, 3f, depth) };
    }

    static MapNavigator Enemy(Vector3 position)
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.transform.position = position;
        enemy.AddComponent<Rigidbody>().useGravity = false;
        CapsuleCollider body = enemy.AddComponent<CapsuleCollider>();
        body.radius = 0.2f;
        body.height = 1.8f;
        // A centre at 0.9 with a height of 1.8 puts the bottom of the capsule at the enemy's feet,
        // y 0.
        body.center = new Vector3(0, 0.9f, 0);
        enemy.AddComponent<Seeker>();
        MapNavigator navigator = enemy.AddComponent<MapNavigator>();
        navigator.GraphIndex = 1;
        navigator.NoGravity = true;
        return navigator;
    }

    // Walks until it arrives or the time is up; returns the points passed.
    static List<Vector3> Walk(MapNavigator enemy, float seconds)
    {
        List<Vector3> track = new List<Vector3>();
        // The loop allows 90 frames per second of walk time, so 20 seconds give up to 1800 frames.
        // It stops as soon as IsAtTarget holds, so an enemy that has already arrived gives an
        // empty track.
        for (int i = 0; i < seconds * 90 && !enemy.IsAtTarget; i++)
        {
            Engine.Frame();
            track.Add(enemy.transform.position);
        }
        return track;
    }

    [Fact]
    public void EnemyWalksAroundAWallToItsDestination()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Map(Wall(7, 8, 10, 0.5f));
            Engine.Frame();
            GridGraph graph = (GridGraph)run.Game.PathFinder.graphs[0];
            // 32 nodes across the 16 unit map make each node half a unit wide.
            Assert.Equal(32, graph.width);
            // This box spans x 2.5 to 11.5 and z 7.5 to 8.5, which lies inside the wall, so at
            // least one node in it must be unwalkable.
            Assert.Contains(graph.GetNodesInArea(new Bounds(new Vector3(7, 0, 8), new Vector3(9, 1, 1))), n => !n.Walkable);

            MapNavigator enemy = Enemy(new Vector3(6, 0, 4));
            Engine.Frame();
            enemy.SetDestination(new Vector3(6, 0, 12));
            List<Vector3> track = Walk(enemy, 20);

            Assert.True(enemy.IsAtTarget && enemy.IsPathValid);
            Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(6, 0, 12)) < 0.6f);
            // The wall ends at x 2 and x 12, so any path around it has to pass beyond one of those
            // ends.
            Assert.Contains(track, p => p.x < 2f || p.x > 12f);
            // The wall's line with a 0.3 margin cut from each end must hold no track point, so the
            // enemy never went through the wall.
            Assert.DoesNotContain(track, p => p.x > 2.3f && p.x < 11.7f && Mathf.Abs(p.z - 8) < 0.3f);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void WalledInDestinationGivesNoPathAndTheEnemyStays()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // Four walls form a closed square from x 10 to 14 and z 10 to 14 around the
            // destination (12, 0, 12).
            Map(Wall(12, 10, 4, 0.5f), Wall(12, 14, 4, 0.5f), Wall(10, 12, 0.5f, 4), Wall(14, 12, 0.5f, 4));
            MapNavigator enemy = Enemy(new Vector3(4, 0, 4));
            Engine.Frame();
            enemy.SetDestination(new Vector3(12, 0, 12));
            Walk(enemy, 3);

            Assert.False(enemy.IsPathValid || enemy.IsAtTarget);
            // Exact equality means the enemy did not move at all in the 270 frames of the walk.
            Assert.Equal(new Vector3(4, 0, 4), enemy.transform.position);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static bool Walkable(GameController game, float x)
    {
        GridGraph graph = (GridGraph)game.PathFinder.graphs[0];
        // The check covers the nodes in a 1 x 1 box around (x, 8) on the wall line. TrueForAll
        // returns true for an empty list, so an area with no nodes counts as walkable.
        return graph.GetNodesInArea(new Bounds(new Vector3(x, 0, 8), new Vector3(1, 1, 1))).TrueForAll(n => n.Walkable);
    }

    [Fact]
    public void DoorsCloseTheirDoorwaysToPathsUntilTheyOpen()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // Three walls on z = 8 leave two doorways: x 3 to 5, centred at 4, and x 11 to 13,
            // centred at 12.
            MapStatic map = Map(Wall(1.5f, 8, 3, 0.5f), Wall(8, 8, 6, 0.5f), Wall(14.5f, 8, 3, 0.5f));
            GameObject sliding = BaseScene.Child(map.gameObject, "SlidingDoor");
            sliding.transform.position = new Vector3(4, 1, 8);
            SlidingDoor door = sliding.AddComponent<SlidingDoor>();
            door.SlideTarget = BaseScene.Child(map.gameObject, "SlideTarget").transform;
            door.SlideTarget.position = new Vector3(4, 3, 8);
            // The sliding door at x 4 moves toward its target, 2 units up at (4, 3, 8). Its
            // trigger sensor is 2 units wide and covers the doorway.
            DoorSensor sensor = Box(map.gameObject, "DoorSensor", new Vector3(4, 1, 8), new Vector3(2, 2, 1), "Sensor", true).gameObject.AddComponent<DoorSensor>();
            sensor.Doors = new[] { door };
            Animator animated = BaseScene.Child(map.gameObject, "AnimatedDoor").AddComponent<Animator>();
            animated.controller = new AnimatorController().State("Closed", 0f, true).State("Open", 1f, true).Transition("Closed", "Open", "OpenDoor");
            // The animated door at x 12 has its own sensor and goes from Closed to Open on the
            // OpenDoor trigger.
            Box(map.gameObject, "AnimatedDoorSensor", new Vector3(12, 1, 8), new Vector3(2, 2, 1), "Sensor", true).gameObject.AddComponent<AnimatedDoorOpener>().DoorAnimators = new[] { animated };
            MapNavigator enemy = Enemy(new Vector3(8, 0, 4));
            // Sixty frames let both doors mark their doorways as closed before the checks.
            Engine.Frames(60);
            Assert.False(Walkable(run.Game, 4) || Walkable(run.Game, 12));

            enemy.SetDestination(new Vector3(8, 0, 12));
            Walk(enemy, 2);
            Assert.False(enemy.IsPathValid);
            Assert.Equal(new Vector3(8, 0, 4), enemy.transform.position);

            Transform player = run.Game.MainCamera.transform;
            // Moving the main camera into a sensor puts the player at that door; only the door at
            // 12 opens, and the doorway at 4 stays closed.
            player.position = new Vector3(12, 1, 8);
            Engine.Frames(5);
            Assert.True(Walkable(run.Game, 12) && !Walkable(run.Game, 4));
            Assert.Equal(Animator.StringToHash("Open"), animated.GetCurrentAnimatorStateInfo(0).shortNameHash);

            player.position = new Vector3(4, 1, 8);
            Engine.Frames(5);
            Assert.True(Walkable(run.Game, 4));
            // The player leaves before the walk, yet the sliding door stays up, above 2.9 and near
            // its target's 3, so the path through the doorway holds.
            player.position = new Vector3(1, 1, 1);
            Walk(enemy, 20);
            Assert.True(enemy.IsAtTarget);
            Assert.True(door.transform.position.y > 2.9f);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
