using UnityEngine;

public class AnimatedDoorOpener : MonoBehaviour {
  public Animator[] DoorAnimators;

  bool Opened = false;

  Collider SensorTrigger;

  // Start is called before the first frame update
  void Start() {
    // The collider's bounds mark the area where pathfinding is switched off and on.
    SensorTrigger = GetComponent<Collider>();
    // Delayed by half a second, not run at once in Start.
    this.Invoke("DisablePathfinding", 0.5f);
  }

  void DisablePathfinding() {
    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetPathfinding(SensorTrigger.bounds, false);
  }

  void EnablePathfinding() {
    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetPathfinding(SensorTrigger.bounds, true);
  }

  void OnTriggerStay(Collider collider) {
    if (Opened) {
      return;
    }

    // Opened is set here, so this runs only on the first frame a collider stays inside the trigger.
    Opened = true;
    foreach (Animator DoorAnimator in DoorAnimators) {
      DoorAnimator.SetTrigger("OpenDoor");
      EnablePathfinding();
    }
  }
}
