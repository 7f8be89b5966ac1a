/*
 * Fades the object's sound against the remaining time of the DisappearWithTime component cached in
 * Start. Above three seconds, volume and pitch rise one unit per second up to 1; after that,
 * volume falls toward 0 and pitch toward 0.1.
 */
using UnityEngine;

public class PoisonGasAudio : MonoBehaviour
{
	AudioSource GasAudioSource;
	DisappearWithTime GasTimer;
	
    // Start is called before the first frame update
    void Start()
    {
        GasAudioSource = GetComponent<AudioSource>();
		GasTimer = GetComponent<DisappearWithTime>();
    }

    // Update is called once per frame
    void Update()
    {
        if(GasTimer.GetRemainingTime() > 3.0f)
		{
			GasAudioSource.volume += Time.deltaTime * 1.0f;
			GasAudioSource.pitch += Time.deltaTime * 1.0f;
			
			if(GasAudioSource.volume > 1.0f)
			{
				GasAudioSource.volume = 1.0f;
			}
			
			if(GasAudioSource.pitch > 1.0f)
			{
				GasAudioSource.pitch = 1.0f;
			}
		}
		else
		{
			// From 1, volume loses 0.9 in three seconds, so about 0.1 is left when the remaining
			// time reaches zero.
			GasAudioSource.volume -= Time.deltaTime * 0.3f;
			GasAudioSource.pitch -= Time.deltaTime * 0.1f;
			
			if(GasAudioSource.volume < 0.0f)
			{
				GasAudioSource.volume = 0.0f;
			}
			
			if(GasAudioSource.pitch < 0.1f)
			{
				GasAudioSource.pitch = 0.1f;
			}
		}
    }
}
