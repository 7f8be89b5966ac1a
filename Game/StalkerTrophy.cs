/*
 * Ranks this trophy by the save file's total stalker kills, stepping at 25, 50 and 100, and locks
 * it until one stalker kill is recorded. The count goes into the description.
 */
using UnityEngine;

public class StalkerTrophy : RankedTrophy
{
	protected override void Start()
	{
		int totalStalkerKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalStalkerKills;
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		string newValue = totalStalkerKills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		// The text is rewritten first so that the base start-up sees the finished description.
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalStalkerKills == 0;
	}

	public override int GetRank()
	{
		int totalStalkerKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalStalkerKills;
		// 30 kills passes 25 only, so rank 1 and bronze.
		if (totalStalkerKills >= 100)
		{
			return 3;
		}
		if (totalStalkerKills >= 50)
		{
			return 2;
		}
		if (totalStalkerKills >= 25)
		{
			return 1;
		}
		return 0;
	}
}
