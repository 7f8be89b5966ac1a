/*
 * Keeps this trophy locked until the save file's SpicyUnlocked flag is set.
 */
using UnityEngine;

public class SpicyTrophy : Trophy
{
	public override bool Islocked()
	{
		return !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.SpicyUnlocked;
	}
}
