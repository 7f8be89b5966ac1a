/*
 * Turns the object each frame to face the player; with VerticalBillboard it stays upright and only
 * turns horizontally.
 */
using UnityEngine;

public class AlwaysFacePlayer : MonoBehaviour {
  public bool VerticalBillboard = false;

  void Update() {
    Vector3 playerPosition = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position;
    if (VerticalBillboard) {
      playerPosition.y = transform.position.y;
    }
    transform.LookAt(playerPosition);
  }
}
