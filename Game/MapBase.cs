/*
 * Tracks a map's enemy list and derives progress from it: whether all enemies are dead, the live
 * and dead counts, and the dead fraction. Virtual members default to false or null so subclasses
 * can override them. Each frame it adds elapsed time to the game's run time while no fade is
 * running, the player is alive, a map is set and AddToTime is true.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class MapBase : MonoBehaviour
{
	public bool IncreaseDifficultyOnExit;

	[HideInInspector]
	public bool FinishedLoading;

	public string MapName = "Untitled Map";

	public string NextMapName = "Untitled Map";

	public bool AddToTime = true;

	public int MapScale = 15;

	public List<Damageable> Enemies = new List<Damageable>();

	public List<Damageable> BonusEnemies = new List<Damageable>();

	public virtual GameObject DropContainer
	{
		get
		{
			return null;
		}
	}

	public virtual bool AllEnemiesDead()
	{
		foreach (Damageable item in Enemies)
		{
			if (item != null && !item.IsDead())
			{
				return false;
			}
		}
		return true;
	}

	public float CompletionRatio
	{
		get
		{
			// Guards the division below, so an empty enemy list reports 0 rather than NaN.
			if (InitialEnemyCount == 0)
			{
				return 0f;
			}
			float deadEnemyCount = DeadEnemyCount;
			float initialEnemyCount = InitialEnemyCount;
			return deadEnemyCount / initialEnemyCount;
		}
	}

	public int InitialEnemyCount
	{
		get
		{
			return Enemies.Count;
		}
	}

	public int LiveEnemyCount
	{
		get
		{
			int liveCount = 0;
			foreach (Damageable item in Enemies)
			{
				if (item != null && !item.IsDead())
				{
					liveCount++;
				}
			}
			return liveCount;
		}
	}

	public int DeadEnemyCount
	{
		get
		{
			// Example: 10 entries with 3 alive and 2 destroyed (null) gives 10 - 3 = 7 dead, so
			// null entries count as dead.
			return InitialEnemyCount - LiveEnemyCount;
		}
	}

	public virtual bool IsInsideSpawnRoom(Vector3 position)
	{
		return false;
	}

	public virtual bool IsInFrontOfElevator(Vector3 position)
	{
		return false;
	}

	public virtual bool AllEnemiesDeadIncludingHeli()
	{
		foreach (Damageable item in Enemies)
		{
			// The boss is found by its object name and keeps this false until its Helicopter
			// reports truly dead; the regular dead check then decides.
			if (item != null && item.gameObject.name == "HelicopterBoss" && !item.gameObject.GetComponent<Helicopter>().IsTruelyDead)
			{
				return false;
			}
		}
		return AllEnemiesDead();
	}

	public bool NoAlertEnemies()
	{
		foreach (Damageable item in Enemies)
		{
			if ((bool)item)
			{
				EnemyController enemyController = item.GetComponent<EnemyController>();
				if (!item.IsDead() && enemyController != null && enemyController.IsAlert && enemyController.HasValidPath)
				{
					return false;
				}
			}
		}
		return true;
	}

	private void Update()
	{
		if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MapFaderController.IsFading && !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.IsDead() && Singleton<GlobalGameInfo>.Instance.Map != null && AddToTime)
		{
			Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RunTime += Time.deltaTime;
		}
	}
}
