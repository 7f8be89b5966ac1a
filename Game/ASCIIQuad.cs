/*
 * Shows one character on a quad by moving the texture offset of the renderer's material to that
 * character's tile in a 16 by 16 atlas. Start fetches the material, so SetDisplayChar needs Start
 * to have run first.
 */
using UnityEngine;

public class ASCIIQuad : MonoBehaviour {
	public char StartChar;
	private const int textureTileLength = 16;
	private const float TileOffset = 1 / 16f;

	Material material;

	void Start () {
		Renderer renderer = GetComponent<Renderer>();
		material = renderer.material;

		SetDisplayChar(StartChar);
	}

	public void SetDisplayChar (char character) {
		material.mainTextureOffset = new Vector2(ModifiedX(character) * TileOffset, -ModifiedY(character) * TileOffset);
	}

	float ModifiedX (char character) {
		return character % textureTileLength;
	}

	float ModifiedY (char character) {
		return ((character - ModifiedX(character)) / 16);
	}
}
