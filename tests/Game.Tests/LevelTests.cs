using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static GlobalGameInfo Info
    {
        get { return GlobalGameInfo.Instance; }
    }

    // Walks the player into an exit trigger to the given map, as the headquarters' elevator does, and runs
    // frames until the map has loaded.
    static MapBase Enter(string map)
    {
        GameObject exit = new GameObject("Exit to " + map);
        exit.transform.position = Info.PlayerControllerInstance.transform.position;
        exit.AddComponent<BoxCollider>().isTrigger = true;
        exit.AddComponent<Rigidbody>().isKinematic = true;
        exit.AddComponent<NextLevelTrigger>().NextMapName = map;
        for (int i = 0; i < 300 && Info.Map != null; i++)
        {
            Engine.Frame();
        }
        for (int i = 0; i < 300 && !(Info.Map != null && Info.Map.FinishedLoading && Info.CurrentMapName == map); i++)
        {
            Engine.Frame();
        }
        Object.Destroy(exit);
        Engine.Frame();
        return Info.Map;
    }

    static string Layout(MapInfo info)
    {
        StringBuilder text = new StringBuilder();
        foreach (MapTile tile in info.MapTiles)
        {
            text.Append(tile.IsElevator ? 'E' : tile.HasDoor ? 'D' : tile.IsConnector ? 'C' : tile.IsSolid ? '#' : '.');
        }
        return text.ToString();
    }

    static int Count(MapBase map, string name)
    {
        return map.GetComponentsInChildren<Transform>(true).Count(t => t.name == name);
    }

    [Fact]
    public void GeneratedMapBuildsRoomsEnemiesAndPlayerFromTheSeed()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            if (run.Game.BaseWeapons.Length == 0)
            {
                GameObject drop = Engine.CreatePrefab("PistolWeaponDrop");
                drop.AddComponent<WeaponPickup>();
                BaseScene.Child(drop, "Stand");
                BaseScene.Child(drop, "Pistol");
                run.Game.BaseWeapons = new[] { drop };
            }
            run.Game.RandomSeedEnabled = true;
            run.Game.RandomSeed = TextToNumber.ConvertToSeedNumber("ABCD");
            MapGenerator map = (MapGenerator)Enter("map01_sewers");
            Assert.NotNull(map);
            MapInfo info = run.Game.CurrentMapInfo;
            Assert.True(info.Rooms.Count >= 4);
            Assert.True(info.SpawnRoom.RoomConnectors.Count >= 2);
            Assert.True(Count(map, "ConnectorDoor(Clone)") > 0);
            Assert.True(Count(map, "Floor(Clone)") > 0);
            Assert.True(Count(map, "Elevator(Clone)") == 1);
            Assert.NotEmpty(map.Enemies);
            Assert.True(map.IsInsideSpawnRoom(Info.VRCameraEye.transform.position));
            Assert.Contains(map.Enemies, e => !map.IsInsideSpawnRoom(e.transform.position));
            Transform weapon = map.DropContainer.transform.GetChild(0);
            Assert.EndsWith("WeaponDrop(Clone)", weapon.name);
            Assert.False(map.IsInsideSpawnRoom(weapon.position));
            string layout = Layout(info);

            Enter("map01_sewers");
            Assert.Equal(layout, Layout(run.Game.CurrentMapInfo));

            run.Game.RandomSeed = TextToNumber.ConvertToSeedNumber("WXYZ");
            Enter("map01_sewers");
            Assert.NotEqual(layout, Layout(run.Game.CurrentMapInfo));

            MapBase boss = Enter("map08_bossbattle");
            Assert.IsType<MapStatic>(boss);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
