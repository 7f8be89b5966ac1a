// The start: the contents of the scenes the jobs load, registered with the engine stand-in
// (engine scenes are not written; each holds only what its jobs need, with blank art).
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("StartArea", StartArea);
        Engine.RegisterScene("map00_headquaters", Headquarters);
    }

    static void StartArea()
    {
        new GameObject("StartArea");
    }

    static void Headquarters()
    {
        new GameObject("Headquarters");
    }
}
