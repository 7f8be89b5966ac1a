/*
 * Ranks this trophy by the save file's total elite kills, stepping at 50, 100 and 200, and locks
 * it at zero. The count goes into the description first.
 */
using UnityEngine;

public class EliteTrophy : RankedTrophy
{
	protected override void Start()
	{
		int totalEliteKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalEliteKills;
		// IndexOf gives -1 when no '!' exists, so the description must contain one.
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		string newValue = totalEliteKills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalEliteKills == 0;
	}

	public override int GetRank()
	{
		int totalEliteKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalEliteKills;
		// 150 kills passes 100 but not 200, so rank 2 and the silver materials.
		if (totalEliteKills >= 200)
		{
			return 3;
		}
		if (totalEliteKills >= 100)
		{
			return 2;
		}
		if (totalEliteKills >= 50)
		{
			return 1;
		}
		return 0;
	}
}
