/*
 * Each physics step, shows all children when the current difficulty appears in modifiers and hides
 * them otherwise. The first child's active state stands for all of them, so children are only
 * toggled when it differs. With no children nothing is switched.
 */
using UnityEngine;

public class DifficultyModifier : MonoBehaviour
{
	public GlobalGameInfo.Difficulty[] modifiers;

	private void FixedUpdate()
	{
		bool activeStatusOfFirstChild = GetActiveStatusOfFirstChild();
		foreach (GlobalGameInfo.Difficulty difficulty in modifiers)
		{
			if (difficulty == Singleton<GlobalGameInfo>.Instance.GetDifficulty())
			{
				if (!activeStatusOfFirstChild)
				{
					SetActiveStatusOfChildren(activeStatus: true);
				}
				return;
			}
		}
		if (activeStatusOfFirstChild)
		{
			SetActiveStatusOfChildren(activeStatus: false);
		}
	}

	private bool GetActiveStatusOfFirstChild()
	{
		if (base.transform.childCount > 0)
		{
			return base.transform.GetChild(0).gameObject.activeSelf;
		}
		return false;
	}

	private void SetActiveStatusOfChildren(bool activeStatus)
	{
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(activeStatus);
		}
	}
}
