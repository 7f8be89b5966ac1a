// The start: runs the game from its base scene for the frames given on the command line (or
// until the end of standard input when none are given), then quits as the engine does.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        BaseScene.Build();
        if (args.Length > 0)
        {
            Engine.Frames(int.Parse(args[0]));
        }
        else
        {
            while (Console.ReadLine() != null)
            {
                Engine.Frame();
            }
        }
        Engine.Quit();
        return 0;
    }
}
