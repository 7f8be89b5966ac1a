/*
 * Each frame, sets the attached AudioSource's volume from the global music-volume setting, scaled
 * by a constant.
 */
using UnityEngine;

public class GhettoBlaster : MonoBehaviour
{
	AudioSource MusicSource;
	
	void Start()
	{
		MusicSource = GetComponent<AudioSource> ();

	}

	void Update()
	{
		MusicSource.volume = 0.00525f * Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume;
	}
}
