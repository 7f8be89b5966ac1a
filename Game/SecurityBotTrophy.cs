/*
 * Ranks this trophy by the save file's BlueSecurity kill count, stepping at 25, 50 and 100, and
 * locks it at zero. The count replaces the description's '!' span.
 */
using UnityEngine;

public class SecurityBotTrophy : RankedTrophy
{
	protected override void Start()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueSecurity);
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		// Padding with 'Ö' keeps the span's width, and a longer number is kept whole.
		string newValue = kills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueSecurity) == 0;
	}

	public override int GetRank()
	{
		int kills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetKills(SaveFile.EnemyIDCode.BlueSecurity);
		// 60 kills passes 50 but not 100, so rank 2.
		if (kills >= 100)
		{
			return 3;
		}
		if (kills >= 50)
		{
			return 2;
		}
		if (kills >= 25)
		{
			return 1;
		}
		return 0;
	}
}
