using UnityEngine;

public class AccountantTrophy : RankedTrophy
{
	protected override void Start()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant);
		// Replaces the span from the first to the last '!' with the count, padded to the span's
		// width with 'Ö'. The description needs at least one '!' or Substring throws.
		int num = DescriptionText.IndexOf('!');
		int num2 = DescriptionText.LastIndexOf('!');
		string text = DescriptionText.Substring(num, unchecked(num2 - num + 1));
		int length = text.Length;
		string newValue = kills.ToString().PadRight(length, 'Ö');
		DescriptionText = DescriptionText.Replace(text, newValue);
		// The description must be rewritten before base.Start, which is called afterwards.
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant) == 0;
	}

	/// <summary>
	/// Tiers: 5 kills bronze, 10 silver, 20 gold.
	/// </summary>
	public override int GetRank()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant);
		if (kills >= 20)
		{
			return 3;
		}
		if (kills >= 10)
		{
			return 2;
		}
		if (kills >= 5)
		{
			return 1;
		}
		return 0;
	}
}
