/*
 * Checks which room a boot opens: the setup room on a first run, headquarters once setup is saved
 * as complete, with the quit writing config_2.cfg and _2.sav to the run's game folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootLoadsTheSetupRoomFirstAndHeadquartersOnceSetupIsSaved()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Assert.NotNull(GameObject.Find("StartArea"));
            Assert.Null(GameObject.Find("Headquarters"));

            run.Game.GameSettings.SetupComplete = true;
            Engine.Quit();
            Assert.True(File.Exists(run.GameFile("config_2.cfg")));
            Assert.True(File.Exists(run.GameFile("_2.sav")));

            run.Boot();
            Assert.NotNull(GameObject.Find("Headquarters"));
            Assert.Null(GameObject.Find("StartArea"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
