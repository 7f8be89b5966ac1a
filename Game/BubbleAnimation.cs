/*
 * Scales a child object with a damped spring towards Size while IsOn is true, and towards 70% of
 * Size when off, hiding it once it shrinks below that.
 */
using UnityEngine;

public class BubbleAnimation : MonoBehaviour {
  public GameObject AnimationObject;
  public float Size = 1.1f;
  float GrowthRate;
  bool _IsOn = true;
  public bool IsOn {
    get { return _IsOn; }
    set { _IsOn = value; }
  }

  // Update is called once per frame
  void Update() {
    if (_IsOn) {
      if (!AnimationObject.activeSelf) {
        AnimationObject.SetActive(true);
      }
      Vector3 CurSize = AnimationObject.transform.localScale;
      // GrowthRate acts as a velocity: it decays by five times delta each frame and is pushed by
      // 300 times the gap to the target, so the scale may overshoot before settling.
      GrowthRate = GrowthRate - GrowthRate * Time.deltaTime * 5 + (Size - CurSize.x) * Time.deltaTime * 300;
      AnimationObject.transform.localScale =
        new Vector3(CurSize.x + GrowthRate * Time.deltaTime,
        CurSize.x + GrowthRate * Time.deltaTime,
        CurSize.x + GrowthRate * Time.deltaTime);
    } else {
      if (AnimationObject.activeSelf) {
        Vector3 CurSize = AnimationObject.transform.localScale;
        GrowthRate = GrowthRate - GrowthRate * Time.deltaTime * 5 + (Size * 0.7f - CurSize.x) * Time.deltaTime * 300;
        AnimationObject.transform.localScale =
          new Vector3(CurSize.x + GrowthRate * Time.deltaTime,
          CurSize.x + GrowthRate * Time.deltaTime,
          CurSize.x + GrowthRate * Time.deltaTime);
        if (CurSize.x < Size * 0.7f && AnimationObject.activeSelf) {
          // Snapping to exactly 70% before hiding means the next switch on grows from that size.
          AnimationObject.transform.localScale = new Vector3(Size * 0.7f, Size * 0.7f, Size * 0.7f);
          AnimationObject.SetActive(false);
        }
      }
    }
  }
}
