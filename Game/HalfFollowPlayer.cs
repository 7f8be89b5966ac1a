/*
 * Each frame places the object halfway between its start position and the player, keeping its
 * starting height.
 */
using UnityEngine;

public class HalfFollowPlayer : MonoBehaviour {

	Vector3 StartPosition;

	void Start () {
		StartPosition = transform.position;
	}
	
	void Update () {
		Vector3 PlayerPosition = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position;
		PlayerPosition.y = StartPosition.y;
		
		transform.position = (StartPosition + PlayerPosition) * 0.5f;
	}
}
