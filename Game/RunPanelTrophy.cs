/*
 * Keeps this trophy locked until the save file reports challenge mode unlocked.
 */
using UnityEngine;

public class RunPanelTrophy : Trophy
{
	public override bool Islocked()
	{
		return !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.ChallengeModeUnlocked;
	}
}
