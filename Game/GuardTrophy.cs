/*
 * Ranks this trophy by the save file's total guard kills, stepping at 75, 150 and 300, and locks
 * it until a guard kill is recorded. The count replaces the description's '!' span.
 */
using UnityEngine;

public class GuardTrophy : RankedTrophy
{
	protected override void Start()
	{
		int totalGuardKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalGuardKills;
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		// Padding with 'Ö' keeps the span's length unless the number has more digits.
		string newValue = totalGuardKills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalGuardKills == 0;
	}

	public override int GetRank()
	{
		int totalGuardKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalGuardKills;
		// 80 kills passes 75 only, so rank 1.
		if (totalGuardKills >= 300)
		{
			return 3;
		}
		if (totalGuardKills >= 150)
		{
			return 2;
		}
		if (totalGuardKills >= 75)
		{
			return 1;
		}
		return 0;
	}
}
