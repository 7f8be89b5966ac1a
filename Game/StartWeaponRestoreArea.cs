/*
 * Returns the starting pistol to where it began if it is left, not held, inside this trigger.
 * Start records the pistol's position and rotation and names the current map StartArea. While the
 * pistol stays in the trigger and is not grabbed, each physics step puts it back in place, clears
 * its motion and resets the player's inventory.
 */
using UnityEngine;

public class StartWeaponRestoreArea : MonoBehaviour {

    public GameObject StartPistol;

    private Vector3 StartPosition, StartEuler;

    // Use this for initialization
    void Start () {
        // The pose is read once in Start, so the pistol goes back to where it sat when the scene
        // started, not where it was later.
        StartPosition = StartPistol.transform.position;
        StartEuler = StartPistol.transform.eulerAngles;
        GlobalGameInfo.Instance.CurrentMapName = "StartArea";
    }

    /// <summary>
    /// Each check returns early, so the pistol is reset only when it exists, is the collider in the
    /// trigger, has a Grabbable that is not held and has a Rigidbody.
    /// </summary>
    private void OnTriggerStay(Collider collider)
    {       
        if (StartPistol == null)
        {
             return;
        }
        if(collider.gameObject != StartPistol)
        {
            return;
        }
        Grabbable grabbable = StartPistol.GetComponent<Grabbable>();
        if(grabbable == null)
        {
            return;
        }
        if(grabbable.IsGrabbed)
        {
            return;
        }
        Rigidbody rigidbody = StartPistol.GetComponent<Rigidbody>();
        if (rigidbody == null)
        {
            return;
        }
        // Clearing both velocities before moving the pistol stops it drifting or spinning away
        // from its restored pose.
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        collider.gameObject.transform.position = StartPosition;
        collider.gameObject.transform.eulerAngles = StartEuler;
        // The inventory is reset on every step that restores the pistol, not just once.
        GlobalGameInfo.Instance.GameControllerInstance.player.Inventory.Reset();
    }
}
