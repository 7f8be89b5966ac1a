/*
 * Opens and closes the door while anything is inside its trigger box, and plays door sounds
 * through one shared audio source. The trigger callbacks keep a counter that Update reads every
 * frame to set the animator's IsOpen flag and resize the box.
 */
using UnityEngine;

public class HQDoor : MonoBehaviour
{

    public AudioSource DoorAudioSource;
    public PitchRandomizer DoorPitchRandomizer;
    public AudioClip OpenClip;
    public AudioClip SqueakClip;
    public AudioClip BumpClip;

    Animator DoorAnimator;
    BoxCollider DoorSensor;

    Vector3 OriginalSensorSize;

    /// <summary>
    /// Trigger entries minus trigger exits; above zero means something is in the doorway.
    /// </summary>
    int Overlaps = 0;

    // Start is called before the first frame update
    void Start()
    {
        DoorAnimator = GetComponent<Animator>();
        DoorSensor = GetComponent<BoxCollider>();
        OriginalSensorSize = DoorSensor.size;
    }

    private void OnTriggerEnter(Collider other)
    {
        Overlaps++;
    }
    private void OnTriggerExit(Collider other)
    {
        Overlaps--;
    }

    public void PlayOpenSound()
    {
        DoorPitchRandomizer.RandomizePitch();
        DoorAudioSource.volume = 1;
        DoorAudioSource.PlayOneShot(OpenClip);
    }
    public void PlaySqueakSound()
    {
        // Volume goes back to 1 because PlayBumpSound leaves its own volume on the shared source.
        DoorAudioSource.volume = 1;
        DoorAudioSource.PlayOneShot(SqueakClip);
    }
    public void PlayBumpSound(float volume)
    {
        DoorPitchRandomizer.RandomizePitch();
        DoorAudioSource.volume = volume;
        DoorAudioSource.PlayOneShot(BumpClip);
    }

    // Update is called once per frame
    void Update()
    {
        if (Overlaps > 0)
        {
            DoorAnimator.SetBool("IsOpen", true);
            // Growing the box by 4 per axis while open means an occupant must move well clear
            // before the count drops, so the door does not flap at the box edge.
            DoorSensor.size = OriginalSensorSize + new Vector3(4, 4, 4);
        }
        else
        {
            DoorAnimator.SetBool("IsOpen", false);
            DoorSensor.size = OriginalSensorSize;
        }
    }
}
