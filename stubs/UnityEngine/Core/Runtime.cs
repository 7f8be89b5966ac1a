// Stand-in for the engine's UnityEngine.Time, Application, Debug and Gizmos (the engine is not rebuilt here):
// the frame clock, fixed application facts, logging to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static bool inFixed;
        static float frameDelta = 1f / 90f;
        // Real time goes by with the frames the host runs (unscaled), as on a machine that shows each frame.
        static double real;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime
        {
            get { return inFixed ? fixedDeltaTime : frameDelta; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static int frameCount { get; internal set; }

        public static int renderedFrameCount
        {
            get { return frameCount; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)real; }
        }

        public static float timeScale { get; set; } = 1f;

        public static int captureFramerate { get; set; }

        internal static void BeginFrame()
        {
            frameDelta = (captureFramerate > 0 ? 1f / captureFramerate : Engine.FrameTime) * timeScale;
            now += frameDelta;
            real += captureFramerate > 0 ? 1f / captureFramerate : Engine.FrameTime;
        }

        internal static void Reset()
        {
            now = 0;
            inFixed = false;
            frameCount = 0;
            timeScale = 1f;
            captureFramerate = 0;
            frameDelta = Engine.FrameTime;
            real = 0;
        }
    }

    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return Engine.scenes.ContainsKey(levelName);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
