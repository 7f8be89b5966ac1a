/*
 * A lever that mirrors its engaged state into the game controller's TriggerSaveOnNextMapChange
 * flag, hooking its handlers after the base Start runs.
 */
using UnityEngine;

public class SaveLever : Lever {
	protected override void Start () {
		base.Start();
		OnEngage += new BasicLever.LeverEventHandler( Engage );
		OnDisengage += new BasicLever.LeverEventHandler( Disengage );
	}


	void Engage() {
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = true;
	}

	void Disengage() {
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange = false;
	}
} 
