/*
 * Holds scene-wide references (the VR rig, player, map, game controller, HUD and hand controllers)
 * and the settings in one singleton. It maps handedness to dominant and non-dominant controllers
 * and applies difficulty. ChangeDifficulty stores the level, sets the player's maximum health,
 * adds one for two mutators, and then resets the Damageable. DifficultySuffix instead reads the
 * preferred difficulty from the settings.
 */
using UnityEngine;

public class GlobalGameInfo : Singleton<GlobalGameInfo>
{

	public GameObject VRSpaceObject;

	public GameObject VRCameraRig;

	public GameObject VRCameraEye;

	public PlayerController PlayerControllerInstance;

	public MapBase Map;

	public GameController GameControllerInstance;

	public GameObject HUD;

	public GameObject LeftController;

	public GameObject RightController;

	/// <summary>
	/// With left-handed mode on, the left controller is dominant; otherwise the right one is, and
	/// NonDominantController returns the opposite one.
	/// </summary>
	public GameObject DominantController
	{
		get
		{
			if (LeftHandedModeOn)
			{
				return LeftController;
			}
			else
			{
				return RightController;
			}
		}
	}

	public GameObject NonDominantController
	{
		get
		{
			if (LeftHandedModeOn)
			{
				return RightController;
			}
			else
			{
				return LeftController;
			}
		}
	}

	public Settings GameSettings;

	public bool LeftHandedModeOn;

	public string CurrentMapName = "map00_headquaters";

	public enum Difficulty
	{
		Easy,
		Medium,
		Hard,
		Spicy
	}

	Difficulty GameDifficulty;

	public void ChangeDifficulty(Difficulty newDifficulty)
	{
		GameDifficulty = newDifficulty;
		// PlayerControllerInstance must be assigned and carry a Damageable, or the health
		// assignments below throw.
		Damageable damageablePlayer = PlayerControllerInstance.GetComponent <Damageable> ();
		// Worked example: Hard gives 3 health, and with the ChaosCompound or OldSchooler mutator
		// active it becomes 4; Spicy shares Hard's base value.
		switch (GameDifficulty)
		{
		case Difficulty.Easy:
			damageablePlayer.MaxHealth = 5;
			break;
		case Difficulty.Medium:
			damageablePlayer.MaxHealth = 4;
			break;
		case Difficulty.Hard:
			damageablePlayer.MaxHealth = 3;
			break;
		case Difficulty.Spicy:
			damageablePlayer.MaxHealth = 3;
			break;
		}

		if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ChaosCompound ||
			Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler)
		{
			damageablePlayer.MaxHealth++;
		}
		// Reset runs only after MaxHealth has its final value, including any mutator bonus.
		damageablePlayer.Reset ();
	}

	public Difficulty GetDifficulty()
	{
		return GameDifficulty;
	}

	/// <summary>
	/// Static, and keyed on GameSettings.PreferredDifficulty rather than the value ChangeDifficulty
	/// stored, so the two can differ; an enum value that matches no branch yields "_error".
	/// </summary>
	public static string DifficultySuffix()
	{
		Difficulty diff = Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredDifficulty;
		if (diff == Difficulty.Easy)
		{
			return "_easy";
		}
		if (diff == Difficulty.Medium)
		{
			return "_medium";
		}
		if (diff == Difficulty.Hard)
		{
			return "_hard";
		}
		if (diff == Difficulty.Spicy)
		{
			return "_spicy";
		}
		return "_error";
	}
}
