/*
 * Drives a screen-glitch shader by writing five float properties to this renderer's material every
 * frame. The tear and two warp offsets start negative and climb back to zero at seven units per
 * second, so each glitch fades out by itself. A countdown timer of 0 to 4 seconds randomly
 * restarts some of them, and ChangeScreen forces a fresh glitch at once.
 */
using UnityEngine;

public class GlitchScreen : MonoBehaviour
{
	Material ScreenMaterial;
	float ScreenTear;
	float ScreenWarpOffsetL;
	float ScreenWarpOffsetS;
	float ScreenWarpOffsetMagL = 1.0f;
	float ScreenWarpOffsetMagS = 1.0f;
	float timer;
	Renderer screenRenderer;

	void Start ()
	{
		screenRenderer = GetComponent<Renderer> ();
		ScreenMaterial = screenRenderer.material;
		ScreenTear = (Random.Range (-4, -1));
		ScreenWarpOffsetL = (Random.Range (-4, -1));
		ScreenWarpOffsetS = (Random.Range (-4, -1));
		ScreenWarpOffsetMagL = 1;
		ScreenWarpOffsetMagS = 1;
	}

	/// <summary>
	/// Unlike the timer path in Update, this always resets the tear and both magnitudes, but
	/// restarts each warp offset only by chance: about 30% for the large one and 50% for the small
	/// one.
	/// </summary>
	public void ChangeScreen ()
	{
		// The renderer is cached in Start, so a call that arrives before Start skips the material
		// refresh here.
		if (screenRenderer != null)
		{
			ScreenMaterial = screenRenderer.material;
		}
		timer = Random.Range (0.0f, 4.0f);
		ScreenTear = Random.Range (-0.7f, -0.4f);
		if (Random.value > 0.7f)
		{
			ScreenWarpOffsetL = Random.Range (-2, -1);
		}
		if (Random.value > 0.5f)
		{
			ScreenWarpOffsetS = Random.Range (-2, -1);
		}

		ScreenWarpOffsetMagL = Random.value; 
		ScreenWarpOffsetMagS = Random.value;
	}

	void Update ()
	{
		// Re-fetches the material whenever the renderer's reference has changed, so the property
		// writes below reach the current material after a swap.
		if (ScreenMaterial != screenRenderer.material)
		{
			ScreenMaterial = screenRenderer.material;
		}
		timer -= Time.deltaTime;
		if (timer < 0)
		{
			timer = Random.Range (0.0f, 4.0f);
			if (Random.value < 0.1f)
			{
				ScreenTear = Random.Range (-1.0f, -0.5f);
			}
			if (Random.value < 0.4f)
			{
				ScreenWarpOffsetMagL = Random.value;
				ScreenWarpOffsetL = (Random.Range (-2, -1));
			}
			if (Random.value < 0.4f)
			{
				ScreenWarpOffsetMagS = Random.value;
				ScreenWarpOffsetS = (Random.Range (-2, -1));
			}
		}
		// Worked example: a tear of -0.7 gains 7 per second and reaches 0 after 0.1 s, about six
		// frames at 60 fps, then is clamped there.
		ScreenTear = ScreenTear + 7 * Time.deltaTime;
		if (ScreenTear > 0)
		{
			ScreenTear = 0;
		}
		ScreenWarpOffsetL = ScreenWarpOffsetL + 7 * Time.deltaTime;
		if (ScreenWarpOffsetL > 0)
		{
			ScreenWarpOffsetL = 0;
		}
		ScreenWarpOffsetS = ScreenWarpOffsetS + 7 * Time.deltaTime;
		if (ScreenWarpOffsetS > 0)
		{
			ScreenWarpOffsetS = 0;
		}
		ScreenMaterial.SetFloat ("_ScreenTear", ScreenTear);
		ScreenMaterial.SetFloat ("_ScreenWarpLarge", ScreenWarpOffsetL);
		// The magnitude is the offset's distance from zero times a random factor, so it shrinks
		// together with the offset as it ramps back to 0.
		ScreenMaterial.SetFloat ("_ScreenWarpLargeMag", Mathf.Abs(ScreenWarpOffsetL) * ScreenWarpOffsetMagL);
		ScreenMaterial.SetFloat ("_ScreenWarpSmall", ScreenWarpOffsetS);
		ScreenMaterial.SetFloat ("_ScreenWarpSmallMag", Mathf.Abs(ScreenWarpOffsetS) * ScreenWarpOffsetMagS);
	}
}
