/*
 * Ranks this trophy by the count AchievementWrapper reports and locks it while that count is zero.
 * Before the base start-up runs, it writes the count into the description.
 */
using UnityEngine;

public class AchievementTrophy : RankedTrophy
{
	protected override void Start()
	{
		int achievementCount = AchievementWrapper.GetAchievementCount();
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		string newValue = achievementCount.ToString().PadRight(span.Length, 'Ö');
		// Replace swaps every copy of the span in the text, not only the first.
		DescriptionText = DescriptionText.Replace(span, newValue);
		base.Start();
	}

	public override bool Islocked()
	{
		return AchievementWrapper.GetAchievementCount() == 0;
	}

	public override int GetRank()
	{
		int achievementCount = AchievementWrapper.GetAchievementCount();
		// Gold needs exactly 21; a count of 20, or any other count of 14 or more, gets silver.
		if (achievementCount == 21)
		{
			return 3;
		}
		if (achievementCount >= 14)
		{
			return 2;
		}
		if (achievementCount >= 7)
		{
			return 1;
		}
		return 0;
	}
}
