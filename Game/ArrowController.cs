/*
 * Rolls the arrow about its forward axis each frame, using the player's direction with its forward
 * part removed as the up vector.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {

    // Update is called once per frame
    void Update() {
    Vector3 toPlayer = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - transform.position;
    toPlayer = toPlayer - transform.forward * Vector3.Dot(toPlayer, transform.forward);
    transform.LookAt(transform.position + transform.forward, toPlayer.normalized);
  }
}
