/*
 * Each frame shows the ready button only while a map is loaded, all its enemies are dead and
 * Grower is at full size; otherwise it shows the not-ready button. Start subscribes to the ready
 * button's Pressable, and a press resets the player position and spawns TeleportEffect at the
 * player.
 */
using UnityEngine;

public class ElevatorButton : MonoBehaviour {

	public GameObject ButtonNotReady;
	public GameObject ButtonReady;
	public GrowWhenFacing Grower;

	public GameObject TeleportEffect;

	Pressable TeleportButton;

	void Start () {
		TeleportButton = ButtonReady.GetComponent<Pressable>();
		
		TeleportButton.OnPress += TeleportToElevator;
	}
	
	void Update () {
		if (GlobalGameInfo.Instance.Map != null && GlobalGameInfo.Instance.Map.AllEnemiesDead() && Grower.IsFullSize()) {
			ButtonNotReady.SetActive(false);
			ButtonReady.SetActive(true);
		} else {
			ButtonNotReady.SetActive(true);
			ButtonReady.SetActive(false);
		}
	}

	void TeleportToElevator() {
		GlobalGameInfo.Instance.GameControllerInstance.ResetPlayerPosition(true);
		Instantiate(TeleportEffect).transform.position = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position;
	}
}
