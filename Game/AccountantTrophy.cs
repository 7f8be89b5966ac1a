/*
 * Ranks this trophy by the save file's Accountant kill count and locks it while that count is
 * zero. Before the base start-up runs, it writes the count into the description.
 */
using UnityEngine;

public class AccountantTrophy : RankedTrophy
{
	protected override void Start()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant);
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		// The span runs from the first '!' to the last, inclusive, so the description needs at
		// least one '!'; a single '!' makes a one-character span.
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		string newValue = kills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant) == 0;
	}

	public override int GetRank()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Accountant);
		// Thresholds are tested from the top: 12 kills fails 20 but passes 10, so rank 2.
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
