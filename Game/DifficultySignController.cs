/*
 * Shows the sign's renderer only while the current difficulty equals SignDifficulty, rechecked
 * every frame; the renderer is cached in Start.
 */
using UnityEngine;

public class DifficultySignController : MonoBehaviour
{
	public GlobalGameInfo.Difficulty SignDifficulty = GlobalGameInfo.Difficulty.Medium;

	private Renderer SignRenderer;

	private void Start()
	{
		SignRenderer = GetComponent<Renderer>();
	}

	private void Update()
	{
		if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == SignDifficulty)
		{
			SignRenderer.enabled = true;
		}
		else
		{
			SignRenderer.enabled = false;
		}
	}
}
