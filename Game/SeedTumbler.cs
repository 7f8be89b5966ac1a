/*
 * Shows and edits one character of the seed at SeedIndex, with the previous and next characters
 * displayed above and below it. A press starts an animator roll and marks it pending. The value
 * steps when SwitchNumberUp or SwitchNumberDown runs, or when the next press arrives first. After
 * each step, UpdateText decodes PreferredRandomSeed to text, replaces this tumbler's character,
 * encodes the result back, and copies it to RandomSeed while random seeds are enabled.
 */
using UnityEngine;

public class SeedTumbler : MonoBehaviour {

	public Mesh InactiveTumberMesh;
	public Mesh ActiveTumberMesh;

	public ASCIIText UpperText;
	public ASCIIText MidText;
	public ASCIIText LowerText;

	Animator TumberAnimator;
	SkinnedMeshRenderer TumblerRenderer;
	bool IsRollingUp;
	bool IsRollingDown;

	byte displayCode = (byte)'A';
	public int SeedIndex;

	// Use this for initialization
	void Start () {
		TumberAnimator = GetComponent<Animator>();
		TumblerRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		string SeedString = TextToNumber.ConvertFromSeedNumber(Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredRandomSeed);
		// A seed string shorter than SeedIndex + 1 leaves the default 'A'.
		if( SeedString.Length > SeedIndex ) {
			displayCode = (byte)SeedString[SeedIndex];
		}
		UpdateText();
	}

	void UpdateText() {
		// Byte arithmetic wraps 0 to 255 before MakeValidCode normalises the neighbouring codes.
		UpperText.DisplayText = new string( (char)TextToNumber.MakeValidCode( (byte)( displayCode - 1 ) ), 1);
		UpperText.UpdateAfterFrames = 1;
		MidText.DisplayText = new string( (char)displayCode, 1);
		MidText.UpdateAfterFrames = 1;
		LowerText.DisplayText = new string( (char)TextToNumber.MakeValidCode( (byte)( displayCode + 1 ) ),1);
		LowerText.UpdateAfterFrames = 1;

		string OldString = TextToNumber.ConvertFromSeedNumber( Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredRandomSeed);
		// The string is padded out to this tumbler's index: an old string "XY" with SeedIndex 3
		// gives length 4, filled as X, Y, A and then the new digit.
		int NeededLength = Mathf.Max( OldString.Length, SeedIndex+1 );
		char[] Chars = new string('A',NeededLength).ToCharArray();
		for( int i = 0; i < NeededLength; ++i ) {
			// This tumbler's own digit is always written; other positions are copied from the old
			// string, and added positions stay 'A'.
			if( i == SeedIndex ) {
				Chars[i] = MidText.DisplayText[0];
			} else if( i < OldString.Length ) {
				Chars[i] = OldString[i];
			}
		}
		// The whole seed is written back, so each tumbler keeps the others' characters taken from
		// the current preferred seed.
		Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredRandomSeed = TextToNumber.ConvertToSeedNumber(new string(Chars));
		if( Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled ) {
			Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeed = Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredRandomSeed;
		}
	}

	public void SetTumblerActive( bool active ) {
		if( active ) {
			// Activating also calls UpdateText, which writes this tumbler's current digit into the
			// seed.
			TumblerRenderer.sharedMesh = ActiveTumberMesh;
			UpdateText();
		} else {
			TumblerRenderer.sharedMesh = InactiveTumberMesh;
		}
		UpperText.gameObject.SetActive(active);
		MidText.gameObject.SetActive(active);
		LowerText.gameObject.SetActive(active);
	}

	public void RollUp() {
		// A roll still pending from a previous press is completed first, so rapid presses never
		// skip a step.
		if( IsRollingUp ) {
			SwitchNumberUp();
		}
		if( IsRollingDown ) {
			SwitchNumberDown();
		}
		// Only this roll's trigger is left set, so stale triggers cannot fire afterwards.
		TumberAnimator.ResetTrigger("RollDown");
		TumberAnimator.ResetTrigger("RollUp2");
		TumberAnimator.ResetTrigger("RollDown2");
		TumberAnimator.SetTrigger("RollUp");
		IsRollingUp = true;
		IsRollingDown = false;
	}

	public void RollDown() {
		if( IsRollingUp ) {
			SwitchNumberUp();
		}
		if( IsRollingDown ) {
			SwitchNumberDown();
		}
		TumberAnimator.ResetTrigger("RollUp");
		TumberAnimator.ResetTrigger("RollUp2");
		TumberAnimator.ResetTrigger("RollDown2");
		TumberAnimator.SetTrigger("RollDown");
		IsRollingUp = false;
		IsRollingDown = true;
	}

	public void SwitchNumberUp() {
		IncreaseValue();
		// Clearing both flags marks the pending roll as done, so a later press does not step it
		// again.
		IsRollingUp = false;
		IsRollingDown = false;
	}

	public void SwitchNumberDown() {
		DecreaseValue();
		IsRollingUp = false;
		IsRollingDown = false;
	}

	/// <summary>
	/// Only the normalised code is stored; the labels and seed stay unchanged until UpdateText
	/// runs.
	/// </summary>
	public void SetValue( byte code ) {
		displayCode = TextToNumber.MakeValidCode(code);
	}

	public void IncreaseValue() {
		TumberAnimator.SetTrigger("RollUp2");
		displayCode = TextToNumber.MakeValidCode( (byte)( displayCode + 1 ) );
		UpdateText();
	}

	public void DecreaseValue() {
		TumberAnimator.SetTrigger("RollDown2");
		displayCode = TextToNumber.MakeValidCode( (byte)( displayCode - 1 ) );
		UpdateText();
	}
}
