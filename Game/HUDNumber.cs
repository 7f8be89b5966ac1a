/*
 * Shows one decimal digit of a value by shifting the material's horizontal texture offset to that
 * digit's tile in a row of 16. ColumnIndex 0 picks the units digit, 1 the tens digit, and so on;
 * tile 10 follows the digits. The material is fetched on first use, so either setter works before
 * Start.
 */
using UnityEngine;

public class HUDNumber : MonoBehaviour {

	public int ColumnIndex;
	
	const int textureTileLength = 16;
    const float TileOffset = 1 / 16f;

    Material material;

	public void SetToValue(int value)
    {
        if (material == null)
        {
            GetMatrial();
        }

		material.mainTextureOffset = new Vector2(GetModifiedValue(value) * TileOffset, 0);
	}

    protected void SetToNA()
    {
        if (material == null)
        {
            GetMatrial();
        }

        material.mainTextureOffset = new Vector2(10 * TileOffset, 0); //Set to 'N/A'
    }

	int GetModifiedValue (int value) {
		// ColumnIndex 2 gives 100 and 1000, which picks the hundreds digit.
		int firstRightValue = (int)Mathf.Pow(10, ColumnIndex);
		int firstLeftValue = (int)Mathf.Pow(10, ColumnIndex + 1);
		// Example: 472 with ColumnIndex 1 keeps 72, drops to 70, then 7 % 100 = 7, the tens digit.
		int roundedNumber = value % firstLeftValue - value %  firstRightValue;
		int discardedRightOfDecimal = roundedNumber / firstRightValue;
		return discardedRightOfDecimal  % firstLeftValue;
	}

    void GetMatrial()
    {
        Renderer renderer = GetComponent<Renderer>();
        material = renderer.material;
    }
}
