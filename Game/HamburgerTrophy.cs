/*
 * Ranks this trophy by the save file's burger count, stepping at 25, 50 and 100, and locks it
 * until one burger is eaten. The count goes into the description first.
 */
using UnityEngine;

public class HamburgerTrophy : RankedTrophy
{
	protected override void Start()
	{
		int numberBurgersEaten = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.NumberBurgersEaten;
		int spanStart = DescriptionText.IndexOf('!');
		int spanEnd = DescriptionText.LastIndexOf('!');
		string span = DescriptionText.Substring(spanStart, spanEnd - spanStart + 1);
		string newValue = numberBurgersEaten.ToString().PadRight(span.Length, 'Ö');
		DescriptionText = DescriptionText.Replace(span, newValue);
		// Runs after the text is rewritten, so the base start-up works with the filled-in
		// description.
		base.Start();
	}

	public override bool Islocked()
	{
		return Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.NumberBurgersEaten == 0;
	}

	public override int GetRank()
	{
		int numberBurgersEaten = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.NumberBurgersEaten;
		// 60 burgers passes 50 but not 100, so rank 2.
		if (numberBurgersEaten >= 100)
		{
			return 3;
		}
		if (numberBurgersEaten >= 50)
		{
			return 2;
		}
		if (numberBurgersEaten >= 25)
		{
			return 1;
		}
		return 0;
	}
}
