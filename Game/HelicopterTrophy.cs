/*
 * Ranks this trophy by the save file's Helicopter kill count and locks it at zero. Before the base
 * start-up runs, it writes the count into the '!'-marked span of the description.
 */
using UnityEngine;

public class HelicopterTrophy : RankedTrophy
{
	protected override void Start()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Helicopter);
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		// Right-padding keeps the span's width: 3 in a four-character span gives 3 followed by
		// three 'Ö'.
		string newValue = kills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Helicopter) == 0;
	}

	public override int GetRank()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.Helicopter);
		// 25 kills meets the first test, rank 3.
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
