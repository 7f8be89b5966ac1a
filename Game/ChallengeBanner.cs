/*
 * Deactivates the banner's whole GameObject whenever EndAnim is called.
 */
using UnityEngine;

public class ChallengeBanner : MonoBehaviour {
  void EndAnim() {
    gameObject.SetActive(false);
  }
}
