/*
 * A lever among the children switches seed entry on and off. Engaging sets RandomSeedEnabled and
 * enables every digit row; disengaging clears the flag and disables the rows.
 */
using UnityEngine;

public class SeedPanel : MonoBehaviour {

	public SeedDigitRow[] SeedDigitRows;

	private BasicLever SeedActivationLever;

	// Use this for initialization
	void Start () {
		SeedActivationLever = gameObject.GetComponentInChildren<BasicLever>();
		SeedActivationLever.OnEngage += new BasicLever.LeverEventHandler( ActivatePanel );
		SeedActivationLever.OnDisengage += new BasicLever.LeverEventHandler( DeactivatePanel );
		// If random seeds were enabled on arrival, the lever's target is moved to a fixed local
		// position and forced to update before the flag is cleared.
		if( Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled ) {
			SeedActivationLever.TargetObject.transform.localPosition = new Vector3( -34.0f, -40.0f, -45.0f );
			SeedActivationLever.ForceUpdateTarget();
		}
		// The flag is cleared unconditionally, and in this code only ActivatePanel sets it again.
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled = false;
	}

	void ActivatePanel() {
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled = true;

		foreach( SeedDigitRow Row in SeedDigitRows ) {
			Row.SetButtonsActive(true);
		}
	}

	void DeactivatePanel() {
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled = false;

		foreach( SeedDigitRow Row in SeedDigitRows ) {
			Row.SetButtonsActive(false);
		}
	}
}
