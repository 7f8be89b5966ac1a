/*
 * Tracks an object's hit points and turns incoming hits into health loss, sounds and callbacks.
 * TakeDamage is the main path: it handles the player's god-mode setting and shield, caps the hit,
 * and ignores it on cooldown. It then scales the hit by the struck collider area, difficulty,
 * mutator and weapon type, subtracts it, and fires the death or damage handler. Start sets
 * CurrentHealth from a possibly scaled MaxHealth, so until it runs health is zero and TakeDamage
 * ignores every hit; Reset reruns it. Update applies hits deferred through flags, and
 * TakeDartDamage raises damage with each dart taken.
 */
using System;
using UnityEngine;

public class Damageable : MonoBehaviour
{
	[Serializable]
	public class DamageModifiedArea
	{
		/// <summary>
		/// Matched by reference against the collider that was hit; the first area in
		/// DamageModifiedAreas that lists it wins.
		/// </summary>
		public Collider[] CollisionAreas;

		public bool IsCritArea;

		/// <summary>
		/// Replaces DefaultDamageModifier when a hit lands on one of CollisionAreas, and is not
		/// combined with it.
		/// </summary>
		public float DamageModifier = 1f;
	}

	public delegate void DamageEventHandler();

	/// <summary>
	/// Cap on DartsTaken, so the extra damage from repeated darts stops growing at this value.
	/// </summary>
	public int MaxDartDamage = 99;

	public int MaxHealth = 3;

	public float DefaultDamageModifier = 1f;

	public float LaserDamageModifier = 1f;

	public float RailDamageModifier = 1f;

	public float ExplosionDamageModifier = 1f;

	public float RevolverDamageModifier = 1f;

	public float ReflectedDamageModifier = 1f;

	public float ArrowDamageModifier = 1f;

	/// <summary>
	/// Number of darts already taken; added to each new dart's damage before TakeDamage sees it.
	/// </summary>
	private int DartsTaken;

	public bool AddToWeaponKillCount;

	/// <summary>
	/// When true, Start leaves MaxHealth unchanged by the mutator and boss difficulty scaling.
	/// </summary>
	public bool MaxHealthImmutable;

	public bool IsBoss;

	public bool ImmuneToPoison;

	public bool TakeDamageNextFrame;

	public bool DieNextFrame;

	public bool BossScaleHealth;

	public bool IsImmortal;

	public bool TakesImpactWhileAlive;

	public bool TakesImpactWhileDead;

	/// <summary>
	/// Seconds after a counted hit during which TakeDamage ignores new hits; measured against
	/// realtimeSinceStartup, so time scale does not stretch it.
	/// </summary>
	public float InvincibilityCoolDown;

	public Transform HomingBulletPoint;

	public bool EnableMaxDamagePerHit;

	public int MaxDamagePerHit;

	public DamageModifiedArea[] DamageModifiedAreas;

	public GameObject HitObject;

	public bool HitObjectIsGore;

	public AudioClip[] DamageSounds;

	public AudioClip[] DeathSounds;

	public DamageEventHandler OnDamageHandler;

	public DamageEventHandler OnDeathHandler;

	private int CurrentHealth;

	public AudioSource Audio;

	/// <summary>
	/// Set by each counted hit and by a broken shield; OnDamageCoolDown compares the current real
	/// time against it.
	/// </summary>
	public float TimeAtLastDamage;

	/// <summary>
	/// With PreviousDamage, remembers the last dealer and the largest damage it has done, so a
	/// repeat hit from the same dealer only applies the excess.
	/// </summary>
	public GameObject PreviousDamageDealer;

	public int PreviousDamage;

	public void Update()
	{
		if (DieNextFrame)
		{
			// Goes through the full TakeDamage path, so cooldown, the per-hit cap and all
			// modifiers still apply; both flags are cleared whether or not the hit counted.
			TakeDamage(MaxHealth * 2);
			DieNextFrame = false;
		}
		if (TakeDamageNextFrame)
		{
			TakeDamage(1);
			TakeDamageNextFrame = false;
		}
	}

	public bool IsAtMaxHealth()
	{
		return CurrentHealth == MaxHealth;
	}

	/// <summary>
	/// Adjusts health directly, without cooldown, modifiers or dealer tracking; e.g. CurrentHealth
	/// 2, MaxHealth 3, amountBy +5 gives 7, clamped to 3.
	/// </summary>
	public void ChangeHealth(int amountBy)
	{
		CurrentHealth += amountBy;
		// Clamping an immortal object to 1 before the death check keeps the death branch from
		// firing.
		if (CurrentHealth <= 0 && IsImmortal)
		{
			CurrentHealth = 1;
		}
		if (CurrentHealth > MaxHealth)
		{
			CurrentHealth = MaxHealth;
		}
		// Fires for every negative change that leaves health at or below zero, including when the
		// object was already dead.
		if (amountBy < 0 && CurrentHealth <= 0)
		{
			if (DeathSounds.Length > 0)
			{
				AudioClip clip = DeathSounds[UnityEngine.Random.Range(0, DeathSounds.Length)];
				// Stopping the source first cuts off any clip still playing so the new one is
				// heard on its own.
				Audio.Stop();
				Audio.PlayOneShot(clip);
			}
			if (OnDeathHandler != null)
			{
				OnDeathHandler();
			}
		}
		if (amountBy < 0 && CurrentHealth > 0)
		{
			if (DamageSounds.Length > 0)
			{
				AudioClip clip2 = DamageSounds[UnityEngine.Random.Range(0, DamageSounds.Length)];
				Audio.Stop();
				Audio.PlayOneShot(clip2);
			}
			if (OnDamageHandler != null)
			{
				OnDamageHandler();
			}
		}
	}

	/// <summary>
	/// Returns false when the collider is in no area or no areas are set.
	/// </summary>
	public bool IsCriticalArea(Collider hitCollider)
	{
		if (DamageModifiedAreas == null)
		{
			return false;
		}
		DamageModifiedArea[] damageModifiedAreas = DamageModifiedAreas;
		foreach (DamageModifiedArea damageModifiedArea in damageModifiedAreas)
		{
			Collider[] collisionAreas = damageModifiedArea.CollisionAreas;
			foreach (Collider collider in collisionAreas)
			{
				if (collider == hitCollider)
				{
					return damageModifiedArea.IsCritArea;
				}
			}
		}
		return false;
	}

	public bool OnDamageCoolDown()
	{
		// With InvincibilityCoolDown 0 this is false at once, because the comparison is strictly
		// greater.
		return TimeAtLastDamage + InvincibilityCoolDown > Time.realtimeSinceStartup;
	}

	/// <summary>
	/// E.g. damage 1 on the third dart (DartsTaken 2) calls TakeDamage(3); the counter rises even
	/// if that hit was ignored.
	/// </summary>
	public void TakeDartDamage(int damage, Collider hitCollider = null, GameObject damageDealer = null, bool neverLessThanDefault = false)
	{
		TakeDamage(damage + DartsTaken, hitCollider, damageDealer, neverLessThanDefault);
		DartsTaken = Mathf.Min(DartsTaken + 1, MaxDartDamage);
	}

	public void TakeDamage(int damage, Collider hitCollider = null, GameObject damageDealer = null, bool neverLessThanDefault = false)
	{
		// For the player, the god-mode setting skips everything, and an active shield absorbs the
		// whole hit, shows the broken helmet and starts the cooldown.
		if (base.gameObject.CompareTag("Player"))
		{
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.IMMORTAN)
			{
				return;
			}
			if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ShieldPowerupEffect.activeSelf)
			{
				Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ShieldPowerupEffect.SetActive(false);
				Singleton<GlobalGameInfo>.Instance.GameControllerInstance.BrokenHelmetEffect.SetActive(true);
				TimeAtLastDamage = Time.realtimeSinceStartup;
				return;
			}
		}
		// The per-hit cap is applied to the raw damage, before area, difficulty and weapon
		// modifiers.
		if (EnableMaxDamagePerHit && damage > MaxDamagePerHit)
		{
			damage = MaxDamagePerHit;
		}
		if (CurrentHealth <= 0 || damage <= 0)
		{
			return;
		}
		if (OnDamageCoolDown())
		{
			return;
		}
		// The cooldown starts here, before the dealer check, so a repeat hit later discarded still
		// restarts it.
		TimeAtLastDamage = Time.realtimeSinceStartup;
		float damageModifierFor = GetDamageModifierFor(hitCollider);
		// neverLessThanDefault stops a weak area from lowering the multiplier below
		// DefaultDamageModifier.
		damageModifierFor = ((neverLessThanDefault && damageModifierFor < DefaultDamageModifier) ? DefaultDamageModifier : damageModifierFor);
		int difficultyBonus = 0;
		if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Easy && !base.gameObject.CompareTag("Player"))
		{
			damageModifierFor *= 2f;
		}
		if (Singleton<GlobalGameInfo>.Instance.GetDifficulty() == GlobalGameInfo.Difficulty.Medium && !base.gameObject.CompareTag("Player"))
		{
			difficultyBonus = 1;
		}
		// E.g. damage 2 on a 1.5 area on Medium gives (2+1)*1.5 = 4.5, truncated to 4; on Easy the
		// same hit gives 2*3.0 = 6.
		int finalDamage = (int)((damage + difficultyBonus) * damageModifierFor);
		if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.DamageAmplifier)
		{
			// Under this mutator the hit equals MaxHealth, though the weapon multipliers below can
			// still lower it.
			finalDamage = MaxHealth;
		}
		if (damageDealer != null)
		{
			BulletController bullet = damageDealer.GetComponent<BulletController>();
			Explosion explosion = damageDealer.GetComponent<Explosion>();
			HitscanBulletController hitscanBullet = damageDealer.GetComponent<HitscanBulletController>();
			// The reflected multiplier stacks with the one weapon multiplier picked by the chain
			// below; revolver is recognised by the object's name prefix.
			if (bullet != null && bullet.HasBeenReflected)
			{
				finalDamage = (int)(finalDamage * ReflectedDamageModifier);
			}
			if (bullet != null && bullet.gameObject.name.StartsWith("Revolver"))
			{
				finalDamage = (int)(finalDamage * RevolverDamageModifier);
			}
			else if (explosion != null)
			{
				finalDamage = (int)(finalDamage * ExplosionDamageModifier);
			}
			else if (hitscanBullet != null)
			{
				if (hitscanBullet.GetType() == typeof(LaserBulletController))
				{
					finalDamage = (int)(finalDamage * LaserDamageModifier);
				}
				else
				{
					finalDamage = (int)(finalDamage * RailDamageModifier);
				}
			}
			else if (bullet != null && bullet.Penetrates)
			{
				finalDamage = (int)(finalDamage * ArrowDamageModifier);
			}
			// Truncation floor only applies when a dealer is given; without one, damage 2 at a 0.4
			// multiplier truncates to 0 and takes no health.
			if (damage >= 1 && finalDamage < 1)
			{
				finalDamage = 1;
			}
		}
		// E.g. the same dealer hits for 3 then 5: the second hit deals only 2 and records 5, and a
		// later hit of 5 or less returns here.
		if (damageDealer != null && PreviousDamageDealer != damageDealer)
		{
			PreviousDamageDealer = damageDealer;
			PreviousDamage = finalDamage;
		}
		else if (damageDealer != null && damageDealer == PreviousDamageDealer)
		{
			if (finalDamage > PreviousDamage)
			{
				int totalDamage = finalDamage;
				finalDamage -= PreviousDamage;
				PreviousDamage = totalDamage;
			}
			else
			{
				return;
			}
		}
		// Immortal objects lose no health, and since health was above zero they get only the
		// damage sound and handler.
		if (!IsImmortal)
		{
			CurrentHealth -= finalDamage;
		}
		if (CurrentHealth <= 0)
		{
			if (DeathSounds != null && Audio != null && DeathSounds.Length > 0)
			{
				AudioClip clip = DeathSounds[UnityEngine.Random.Range(0, DeathSounds.Length)];
				Audio.Stop();
				Audio.PlayOneShot(clip);
			}
			if (OnDeathHandler != null)
			{
				OnDeathHandler();
			}
		}
		// Damage sounds and the damage handler run only when the object survived the hit.
		if (damage <= 0 || CurrentHealth <= 0)
		{
			return;
		}
		if (Audio != null && DamageSounds.Length > 0)
		{
			AudioClip clip2 = DamageSounds[UnityEngine.Random.Range(0, DamageSounds.Length)];
			Audio.Stop();
			Audio.PlayOneShot(clip2);
		}
		if (OnDamageHandler != null)
		{
			OnDamageHandler();
		}
	}

	public bool IsDead()
	{
		if (CurrentHealth > 0)
		{
			return false;
		}
		return true;
	}

	public void Revive()
	{
		CurrentHealth = MaxHealth;
	}

	public int GetCurrentHealth()
	{
		return CurrentHealth;
	}

	/// <summary>
	/// Each call rescales MaxHealth from its current value, then refills CurrentHealth.
	/// </summary>
	public void Reset()
	{
		Start();
	}

	private void Start()
	{
		if (!MaxHealthImmutable)
		{
			if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.PeoplePopulator && !base.gameObject.CompareTag("Player"))
			{
				// E.g. MaxHealth 3 halves to 1 (1.5 truncated); the floor of 1 keeps a 1-health
				// target from dropping to 0.
				MaxHealth = (int)(MaxHealth * 0.5f);
				if (MaxHealth < 1)
				{
					MaxHealth = 1;
				}
			}
			else if (BossScaleHealth && Singleton<GlobalGameInfo>.Instance.GetDifficulty() >= GlobalGameInfo.Difficulty.Hard)
			{
				// Bosses on Hard or above keep 75%, e.g. 10 becomes 7.
				MaxHealth = (int)(MaxHealth * 0.75f);
			}
		}
		CurrentHealth = MaxHealth;
		if (Audio == null)
		{
			// Falls back to an AudioSource on the same object.
			Audio = GetComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Uses the same first-match search as IsCriticalArea, returning that area's multiplier or
	/// DefaultDamageModifier.
	/// </summary>
	private float GetDamageModifierFor(Collider hitCollider)
	{
		if (DamageModifiedAreas == null)
		{
			return DefaultDamageModifier;
		}
		DamageModifiedArea[] damageModifiedAreas = DamageModifiedAreas;
		foreach (DamageModifiedArea damageModifiedArea in damageModifiedAreas)
		{
			Collider[] collisionAreas = damageModifiedArea.CollisionAreas;
			foreach (Collider collider in collisionAreas)
			{
				if (collider == hitCollider)
				{
					return damageModifiedArea.DamageModifier;
				}
			}
		}
		return DefaultDamageModifier;
	}
}
