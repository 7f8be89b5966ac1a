/*
 * Starts the helicopter boss when the object named PlayerBodyCapsule enters, then destroys the
 * start-area container.
 */
using UnityEngine;

public class HeliStartArea : MonoBehaviour {

    public Helicopter HeliBoss;
    public GameObject StartAreaContainer;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name != "PlayerBodyCapsule")
        {
            return;
        }

        HeliBoss.TriggerStart();
        Destroy(StartAreaContainer);
    }
}
