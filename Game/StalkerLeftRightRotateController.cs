/*
 * Plays the left or right turn clip on TurnSource when TurnLeft or TurnRight is called.
 */
using UnityEngine;

public class StalkerLeftRightRotateController : MonoBehaviour
{
    public AudioSource TurnSource;

    public AudioClip LeftTurnSound;

    public AudioClip RightTurnSound;
    
    void TurnLeft()
    {
        TurnSource.PlayOneShot(LeftTurnSound);
    }

    void TurnRight()
    {
        TurnSource.PlayOneShot(RightTurnSound);
    }
}
