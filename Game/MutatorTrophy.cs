/*
 * Locks this trophy until the save file reports the mutator chosen in MutatorType as unlocked, and
 * takes its rank from that mutator's progress.
 */
using UnityEngine;

public class MutatorTrophy : RankedTrophy
{
	public SaveFile.MutatorUnlockFlags MutatorType;

	public override bool Islocked()
	{
		return !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(MutatorType);
	}

	public override int GetRank()
	{
		// Progress is cast to int and clamped, so 5 shows gold (3) and a negative value grey (0).
		return Mathf.Clamp((int)Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.GetMutatorProgress(MutatorType), 0, 3);
	}
}
