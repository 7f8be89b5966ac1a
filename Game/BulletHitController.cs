/*
 * Cleans up a hit effect once its particles have stopped and any attached sound has finished,
 * destroying the object or only deactivating it depending on DestroySelfOnEnd.
 */
using UnityEngine;

public class BulletHitController : MonoBehaviour {
  public bool DestroySelfOnEnd = true;

  ParticleSystem HitEffect;
  AudioSource audioSource;

  // Use this for initialization
  void Start() {
    HitEffect = GetComponent<ParticleSystem>();
    audioSource = GetComponent<AudioSource>();
  }

  // Update is called once per frame
  void Update() {
    if (HitEffect.isStopped) {
      if (audioSource == null || !audioSource.isPlaying) {
        if (DestroySelfOnEnd) {
          Destroy(gameObject);
        } else {
          gameObject.SetActive(false);
        }
      }
    }
  }
}
