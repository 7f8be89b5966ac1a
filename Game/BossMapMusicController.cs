/*
 * Keeps music at the player's chosen volume until the Boss object is destroyed, then fades it out
 * at 0.2 per second, reaching silence after five seconds.
 */
using UnityEngine;

public class BossMapMusicController : MonoBehaviour {
  public GameObject Boss;
  
  float MusicVolumeModifier = 1;

  void Update() {
    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ChangeMusicVolume((int)(Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume * MusicVolumeModifier));

    if (Boss == null) {
      MusicVolumeModifier -= 0.2f * Time.deltaTime;
      if (MusicVolumeModifier < 0) {
        MusicVolumeModifier = 0;
      }
    }
  }
}
