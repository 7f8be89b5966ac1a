using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game from the host's base scene with its files in a temporary folder
/// (LocalApplicationData follows XDG_DATA_HOME), never the user's.
/// </summary>
public class GameRun : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameRun()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
        NewProcess();
    }

    /// <summary>
    /// Starts the Steam wrappers' statics (flags, queues) as a new game process does: an earlier run may
    /// leave a call waiting on the reset client.
    /// </summary>
    public static void NewProcess()
    {
        foreach (Type type in new[] { typeof(AchievementWrapper), typeof(LeaderBoardWrapper) })
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(bool))
                {
                    field.SetValue(null, false);
                }
                else if (field.GetValue(null) is ICollection queue)
                {
                    queue.GetType().GetMethod("Clear").Invoke(queue, null);
                }
            }
        }
    }

    public GameController Game
    {
        get { return GlobalGameInfo.Instance.GameControllerInstance; }
    }

    /// <summary>
    /// Builds the base scene and runs the frames in which the game starts and loads its first scene.
    /// </summary>
    public GameController Boot(int frames = 3)
    {
        BaseScene.Build();
        Engine.Frames(frames);
        return Game;
    }

    /// <summary>
    /// The game's files: the folder name comes from the game's own path, the file by its name.
    /// </summary>
    public string GameFile(string name)
    {
        foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
        {
            if (file.EndsWith(name))
            {
                return file;
            }
        }
        return null;
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Folder, true);
    }
}
