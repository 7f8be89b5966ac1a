/// <summary>
/// Food that, when eaten, switches the current difficulty and also saves it as the preferred
/// difficulty in game settings.
/// </summary>
public class DifficultyFood : Food
{
	public GlobalGameInfo.Difficulty NewGameDifficulty = GlobalGameInfo.Difficulty.Medium;

	public override void OnEat()
	{
		base.OnEat();
		Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(NewGameDifficulty);
		Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredDifficulty = NewGameDifficulty;
	}
}
