using UnityEngine;

public class HeliBomb : MonoBehaviour {

    AudioSource BeepAudioSource;
    DisappearWithTime BombTimer;
    bool HasPlayedBeep = false;


    // Use this for initialization
	void Start () {
        BeepAudioSource = GetComponent<AudioSource>();
        BombTimer = GetComponent<DisappearWithTime>();
	}
	
	// Update is called once per frame
	void Update () {
	    // Beeps once when under 1.25 s remain.
	    if(BombTimer.GetRemainingTime() < 1.25f && !HasPlayedBeep)
        {
            BeepAudioSource.Play();
            HasPlayedBeep = true;
        }
	}
}
