// Stand-in for the SteamManager script that Steamworks.NET ships for projects to copy (no Steam
// client here): Steam counts as ready while one has woken, and its Update runs the callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;

    static SteamManager()
    {
        Engine.Resetting += () => s_instance = null;
    }

    public static bool Initialized
    {
        get { return s_instance != null; }
    }

    void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    void Update()
    {
        if (s_instance == this)
        {
            SteamAPI.RunCallbacks();
        }
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
