/*
 * Keeps a heat total for a weapon. AddHeat is ignored while the weapon is overheated. Reaching
 * HeatLimit latches the overheated flag and fires OnOverHeat. Update cools the heat at a rate
 * scaled by difficulty and clamps it at zero. The flag clears and OnHeatRecover fires only once
 * the heat reaches zero, so an overheated weapon stays locked until it has fully cooled.
 */
using UnityEngine;

public class WeaponBattery : MonoBehaviour
{
	public WeaponBattery.WeaponBatteryEventHandler OnOverHeat;

	public WeaponBattery.WeaponBatteryEventHandler OnHeatRecover;

	private bool _IsOverHeated;

	private float _Heat;

	public float HeatLimit = 5f;

	public float CooldownRate = 1f;

	public void AddHeat(float newHeat)
	{
		if (this.IsOverHeated)
		{
			return;
		}
		this._Heat += newHeat;
		// Heat can overshoot the limit; for example 4.5 + 1 = 5.5 gives a MaxHeatRatio of 1.1.
		if (this.Heat >= this.HeatLimit)
		{
			this.OverHeat();
		}
	}

	public float Heat
	{
		get
		{
			return this._Heat;
		}
	}

	public float MaxHeatRatio
	{
		get
		{
			return this.Heat / this.HeatLimit;
		}
	}

	public bool IsOverHeated
	{
		get
		{
			return this._IsOverHeated;
		}
	}

	public bool IsNotOverHeated
	{
		get
		{
			return !this.IsOverHeated;
		}
	}

	private void Update()
	{
		// Example: with CooldownRate 1 on Medium the weapon cools 2.25 per second, so going from 5
		// to 0 takes about 2.2 seconds.
		this._Heat -= this.ModifiedCooldownRate * Time.deltaTime;
		if (this.Heat <= 0f)
		{
			this._Heat = 0f;
			if (this.IsOverHeated)
			{
				this.RecoverFromOverHeat();
			}
		}
	}

	private void OverHeat()
	{
		this._IsOverHeated = true;
		this.TryToCallOnOverHeat();
	}

	private void RecoverFromOverHeat()
	{
		this._IsOverHeated = false;
		this.TryToCallOnHeatRecover();
	}

	private float ModifiedCooldownRate
	{
		get
		{
			GlobalGameInfo.Difficulty difficulty = Singleton<GlobalGameInfo>.Instance.GetDifficulty();
			if (difficulty == GlobalGameInfo.Difficulty.Easy)
			{
				return this.CooldownRate * 3f;
			}
			if (difficulty == GlobalGameInfo.Difficulty.Medium)
			{
				return this.CooldownRate * 2.25f;
			}
			if (difficulty == GlobalGameInfo.Difficulty.Hard)
			{
				return this.CooldownRate * 2f;
			}
			// Any difficulty other than the three above uses 1.75.
			return this.CooldownRate * 1.75f;
		}
	}

	private void TryToCallOnHeatRecover()
	{
		// The null check covers the case where nothing has subscribed.
		if (this.OnHeatRecover != null)
		{
			this.OnHeatRecover();
		}
	}

	private void TryToCallOnOverHeat()
	{
		if (this.OnOverHeat != null)
		{
			this.OnOverHeat();
		}
	}

	public delegate void WeaponBatteryEventHandler();
}
