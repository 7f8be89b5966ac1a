/*
 * Base for trophies that recolour their renderer by rank: 3 gold, 2 silver, 1 bronze, and any
 * other value grey.
 */
using UnityEngine;

public class RankedTrophy : Trophy
{
	public Material[] GreyMaterials;

	public Material[] BronzeMaterials;

	public Material[] SilverMaterials;

	public Material[] GoldMaterials;

	protected override void Start()
	{
		// The base start-up runs first; the materials are chosen after it, from the rank the
		// subclass computes.
		base.Start();
		Renderer trophyRenderer = GetComponent<Renderer>();
		int rank = GetRank();
		switch (rank)
		{
		case 3:
			trophyRenderer.materials = GoldMaterials;
			break;
		case 2:
			trophyRenderer.materials = SilverMaterials;
			break;
		case 1:
			trophyRenderer.materials = BronzeMaterials;
			break;
		default:
			trophyRenderer.materials = GreyMaterials;
			break;
		}
	}

	/// <summary>
	/// Returns 0, so a subclass that does not override this always shows grey.
	/// </summary>
	public virtual int GetRank()
	{
		return 0;
	}
}
