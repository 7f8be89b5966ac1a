// The start: the contents of the scenes the jobs load, registered with the engine stand-in
// (engine scenes are not written; each holds only what its jobs need, with blank art).
// Each part of the game builds its scenes in its own file (partial methods below).
using UnityEngine;

public static partial class Scenes
{
    public static readonly string[] Maps = {
        "map01_sewers", "map01_sewers_b", "map02_lobby", "map02_lobby_b", "map03_distribution",
        "map03_distribution_b", "map04_offices", "map04_offices_b", "map05_chemical", "map05_chemical_b",
        "map06_labs", "map06_labs_b", "map07_executive", "map07_executive_b", "map08_bossbattle", "the_end" };

    public static void Register()
    {
        Engine.RegisterScene("StartArea", () => { new GameObject("StartArea"); StartArea(); });
        Engine.RegisterScene("map00_headquaters", () => { new GameObject("Headquarters"); Headquarters(); });
        Engine.RegisterScene("practice_area", () => { new GameObject("PracticeArea"); PracticeArea(); });
        foreach (string map in Maps)
        {
            string name = map;
            Engine.RegisterScene(name, () => Map(name));
        }
    }

    static partial void StartArea();

    static partial void Headquarters();

    static partial void PracticeArea();

    static partial void Map(string name);
}
