/*
 * Makes an object rise for 0.75 seconds and then deactivate itself.
 */
using UnityEngine;

public class CritController : MonoBehaviour
{
    private float LifeTimeRemaining = 0.75f;
    
    private float LifeTimeRemainingActual = 0.75f;
    
    private void OnEnable()
    {
        // Resetting the timer here lets a deactivated object be enabled again for another full
        // run.
        LifeTimeRemainingActual = LifeTimeRemaining;
    }

    private void Update()
    {
        LifeTimeRemainingActual -= Time.deltaTime;

        if (LifeTimeRemainingActual < 0.0f)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // The upward speed is 1.3 times the time remaining, from about 0.98 units per second
            // down to zero, for a total rise of about 0.37 units.
            transform.position = transform.position +
                                 new Vector3(0.0f, LifeTimeRemainingActual * Time.deltaTime * 1.3f, 0.0f);
        }
    }
}
