/*
 * Wraps the GameObject's Animator so its current state can be read and set, initialising lazily on
 * first use.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationStateManager : MonoBehaviour {
  Animator AnimatorComponent;
  float SavedNormalizedTime;
  bool Initialized = false;
  int SavedHash = -1;

  void Start() {
    CheckInitialized();
  }

  public float GetNormalisedTime() {
    CheckInitialized();

    return AnimatorComponent.GetCurrentAnimatorStateInfo(0).normalizedTime;
  }

  void CheckInitialized() {
    if (Initialized) {
      return;
    }
    AnimatorComponent = GetComponent<Animator>();
    Initialized = true;

    if (AnimatorComponent == null) {
      Debug.Log("Warning: Animation State Manager could not find an Animator component to save from");
      return;
    }

    // Keeps the Animator's state when the object is disabled, so disabling and re-enabling doesn't
    // reset it.
    AnimatorComponent.keepAnimatorControllerStateOnDisable = true;
  }

  public void SetAnimationState(string state, float time) {
    CheckInitialized();

    // A layer of -1 lets the Animator find the named state on any layer, and time is the
    // normalised start point.
    AnimatorComponent.Play(state, -1, time);
  }

  public void SaveAnimationState() {
  }

  public void LoadAnimationState() {
  }
}
