/*
 * Fires a one-shot pulse from Start: each sphere object in PulseCollisionSpheres is sampled with
 * an overlap query, and every collider found is resolved to a Damageable and a Rigidbody,
 * searching children first and then parents. The two lists are shared across all spheres, so a
 * target caught by several overlapping spheres is damaged and pushed only once. A weapon kill is
 * credited only when this hit is what turns a living target dead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConePulse : MonoBehaviour
{
	public GameObject[] PulseCollisionSpheres;

	private List<Damageable> Damageables;

	private List<Rigidbody> Rigidbodies;

	private void Start()
	{
		this.Damageables = new List<Damageable>();
		this.Rigidbodies = new List<Rigidbody>();
		foreach (GameObject gameObject in this.PulseCollisionSpheres)
		{
			// The radius is half the object's world x scale, so a sphere scaled to 2 gets radius
			// 1.
			Collider[] hits = Physics.OverlapSphere(gameObject.transform.position, gameObject.transform.lossyScale.x / 2f, 1158657);
			for (int j = 0; j < hits.Length; j++)
			{
				// The offset is measured from the pulse origin and is used only for the distance
				// falloff on non-layer-9 bodies.
				Vector3 offset = hits[j].transform.position - base.transform.position;
				Damageable damageable = hits[j].gameObject.GetComponentInChildren<Damageable>();
				if (damageable == null)
				{
					damageable = hits[j].gameObject.GetComponentInParent<Damageable>();
				}
				if (damageable != null && !this.Damageables.Contains(damageable))
				{
					bool wasAlive = !damageable.IsDead();
					damageable.TakeDamage(1, null, base.gameObject, false);
					this.Damageables.Add(damageable);
					if (wasAlive && damageable.IsDead() && damageable.AddToWeaponKillCount)
					{
						Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSaveFile.AddKill(SaveFile.WeaponUnlockFlags.SonicPulseGenerator);
					}
				}
				Rigidbody rigidbody = hits[j].gameObject.GetComponentInChildren<Rigidbody>();
				if (rigidbody == null)
				{
					rigidbody = hits[j].gameObject.GetComponentInParent<Rigidbody>();
				}
				if (rigidbody != null && !this.Rigidbodies.Contains(rigidbody))
				{
					if (hits[j].gameObject.layer == 9)
					{
						// Flattening the up vector keeps only its horizontal part, then a fixed 10
						// upward is added back.
						Vector3 push = base.transform.up * 30f;
						push.y = 0f;
						rigidbody.velocity += push + Vector3.up * 10f;
					}
					else
					{
						// Falloff example: at distance 1 the factor is (3-1)/3+0.25 ≈ 0.92, giving
						// about 18.3; at distance 0 it clamps to 1 (20); at 3.75 or more it
						// reaches 0.
						rigidbody.velocity += base.transform.up * 20f * Mathf.Clamp((3f - offset.magnitude) / 3f + 0.25f, 0f, 1f);
					}
					this.Rigidbodies.Add(rigidbody);
				}
			}
		}
	}
}
