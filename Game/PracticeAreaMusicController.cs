using UnityEngine;

/// <summary>
/// Fades a high-intensity music layer in or out over the always-playing base track.
/// </summary>
public class PracticeAreaMusicController : MonoBehaviour {

	public void SetIntensity(bool intensityOn){
		IntensityOn = intensityOn;
	}

	void Update(){
		if (IntensityOn) {
			// Intensity moves at 1 per second, so a full fade in or out takes one second.
			Intensity += Time.deltaTime;
		} else {
			Intensity -= Time.deltaTime;
		}
		Intensity = Mathf.Clamp01(Intensity);
		float MusicVolume = Singleton<GlobalGameInfo>.Instance.GameSettings.MusicVolume;
		//these two cues actually need to share the same file - that allows for overlapping while being seamless, but since they're duplicated in memory
		//we want to reduce the volume of the base track if and only if the vibrant one is over a certain point. However, we cannot mute, since you can hear
		//the lull of the base noise even when the main stuff is blasting
		BaseMusic.volume = (float)MusicVolume * 0.002f;
		//this one might get messed up but we need them nice and loud too
		HighIntensityOverlay.volume = ((float)MusicVolume) * Intensity * 0.0025f;
	}

	public AudioSource BaseMusic;
	public AudioSource HighIntensityOverlay;
	bool IntensityOn = false;
	float Intensity = 0.0f;
}
