using UnityEngine;

public class SaveLeverHider : MonoBehaviour {

	/// <summary>
	/// Once the children are shown they stay shown, even if enemies later count as alive again.
	/// </summary>
	bool Activated;

	// Use this for initialization
	void Start () {
		foreach( Transform T in transform ) {
			T.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Uses the check that includes the helicopter, unlike the sign sensor's plain enemy check.
		if( !Activated && Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDeadIncludingHeli() ) {
			foreach( Transform T in transform ) {
				T.gameObject.SetActive(true);
			}
			Activated = true;
		}
	}
}
