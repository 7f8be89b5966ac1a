using System.Linq;
using UnityEngine;
using Xunit;

public class HeadquartersTests
{
    // Boots once to write the settings with the setup done, then boots into the headquarters.
    static GameController BootHQ(GameRun run)
    {
        run.Boot();
        run.Game.GameSettings.SetupComplete = true;
        Engine.Quit();
        run.Boot();
        Assert.NotNull(GameObject.Find("Headquarters"));
        return run.Game;
    }

    static GameObject Copy(string name)
    {
        return GameObject.Find(name + "(Clone)");
    }

    [Fact]
    public void EatingADifficultyFoodSetsDifficultyAndMaxHealth()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = BootHQ(run);
            Damageable player = game.player.GetComponent<Damageable>();
            Assert.Null(GameObject.Find("SpicySign"));
            Assert.Null(Copy("HotSauce"));

            Copy("Cheese").transform.position = game.player.MouthTransform.position;
            Engine.Frames(3);
            Assert.Equal(GlobalGameInfo.Difficulty.Easy, GlobalGameInfo.Instance.GetDifficulty());
            Assert.Equal(GlobalGameInfo.Difficulty.Easy, game.GameSettings.PreferredDifficulty);
            Assert.Equal(5, player.MaxHealth);
            Assert.Equal(5, player.GetCurrentHealth());
            Assert.True(GameObject.Find("EasySign").GetComponent<Renderer>().enabled);
            Assert.False(GameObject.Find("HardSign").GetComponent<Renderer>().enabled);

            game.GameSettings.ActiveMutator = Mutator.OldSchooler;
            Copy("Chili").transform.position = game.player.MouthTransform.position;
            Engine.Frames(3);
            Assert.Equal(GlobalGameInfo.Difficulty.Hard, game.GameSettings.PreferredDifficulty);
            Assert.Equal(4, player.MaxHealth);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
