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

    static string Description(string trophy)
    {
        return GameObject.Find(trophy).GetComponentInChildren<ASCIIText>(true).DisplayText;
    }

    [Fact]
    public void TrophyRoomShowsTheProgressFileAndOpensTheMinigunCabinetAtFullCompletion()
    {
        using (GameRun run = new GameRun())
        {
            GameController game = BootHQ(run);
            game.GameSaveFile.SetUnlocked(SaveFile.WeaponUnlockFlags.Revolver);
            for (int i = 0; i < 120; i++)
            {
                game.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.Revolver);
            }
            Engine.Quit();
            run.Boot();
            Assert.Equal("REVOLVER KILLS: 120Ö", Description("RevolverTrophy"));
            Assert.Equal("Silver", GameObject.Find("RevolverTrophy").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Null(GameObject.Find("DroneTrophy"));
            Assert.Equal("LOCKED: DroneTrophy", Description("MissingTrophy(Clone)"));
            Assert.Equal("Revolver: UNLOCKED", GameObject.Find("RevolverUnlockIcon").GetComponent<ToolTipText>().Text);
            Assert.Equal("LOCKED", GameObject.Find("DartGunUnlockIcon").GetComponent<ToolTipText>().Text);
            Assert.Equal("33% # COMPLETION", GameObject.Find("PieText").GetComponent<ASCIIText>().DisplayText);
            Assert.NotNull(GameObject.Find("GlassCase"));
            Assert.True(GameObject.Find("Minigun").GetComponent<Grabbable>().Disabled);

            for (int i = 0; i < 200; i++)
            {
                run.Game.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.Revolver);
                run.Game.GameSaveFile.AddKill(SaveFile.EnemyIDCode.BlueDrone);
            }
            run.Game.GameSaveFile.SetSpicyUnlocked();
            Engine.Quit();
            run.Boot();
            Assert.Equal("Gold", GameObject.Find("DroneTrophy").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("Blast Pistol: UNLOCKED", GameObject.Find("BlastPistolUnlockIcon").GetComponent<ToolTipText>().Text);
            Assert.Equal("100% # COMPLETION", GameObject.Find("PieText").GetComponent<ASCIIText>().DisplayText);
            Assert.Null(GameObject.Find("GlassCase"));
            Assert.False(GameObject.Find("Minigun").GetComponent<Grabbable>().Disabled);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
