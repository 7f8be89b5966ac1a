/*
 * Ranks this trophy by the save file's total drone kills, stepping at 50, 100 and 200, and keeps
 * it locked until the first kill.
 */
using UnityEngine;

public class DroneTrophy : RankedTrophy
{
	protected override void Start()
	{
		int totalDroneKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalDroneKills;
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		// The count replaces the '!'-delimited span before base.Start(), so the base start-up sees
		// the finished text.
		string newValue = totalDroneKills.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalDroneKills == 0;
	}

	public override int GetRank()
	{
		int totalDroneKills = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.TotalDroneKills;
		// 120 kills passes 100 but not 200, giving rank 2.
		if (totalDroneKills >= 200)
		{
			return 3;
		}
		if (totalDroneKills >= 100)
		{
			return 2;
		}
		if (totalDroneKills >= 50)
		{
			return 1;
		}
		return 0;
	}
}
