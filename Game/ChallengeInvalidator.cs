using UnityEngine;

public class ChallengeInvalidator : MonoBehaviour {
  public bool IsSaveInvalidator = true;

  Renderer InvalidatorRenderer;

  // Start is called before the first frame update
  void Start() {
    InvalidatorRenderer = GetComponent<Renderer>();
    if (!Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode) {
      // Outside monthly challenge mode the marker is removed at once.
      DestroyImmediate(gameObject);
    }
  }

  // Update is called once per frame
  void Update() {
    // A save invalidator is shown only while a save is due on the next map change. Other
    // invalidators are always shown.
    if (IsSaveInvalidator && !Singleton<GlobalGameInfo>.Instance.GameControllerInstance.TriggerSaveOnNextMapChange) {
      InvalidatorRenderer.enabled = false;
    } else {
      InvalidatorRenderer.enabled = true;
    }
  }
}
