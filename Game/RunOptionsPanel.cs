/*
 * Connects a child lever to the run-options panel. Engaging the lever turns monthly challenge mode
 * on, spins the panel, flips the sign and activates MutatorDisabler, and disengaging it reverses
 * each of these. Start also clears monthly challenge mode and the random seed on the game
 * controller, so the panel begins in the off state.
 */
using UnityEngine;

public class RunOptionsPanel : MonoBehaviour {

	private AudioSource SpinAudio;
	private Animator SpinAnimator;
	public Animator FlipSignAnimator;
	private BasicLever SeedActivationLever;
	public ParticleSystem[] SmokeEffects;
	public GameObject MutatorDisabler;
	// Use this for initialization
	void Start () {
		SpinAudio = this.GetComponent<AudioSource>();
		SpinAnimator = this.GetComponent<Animator>();
		// A BasicLever must exist among this object's children; both handlers are subscribed here
		// once.
		SeedActivationLever = this.gameObject.GetComponentInChildren<BasicLever>();
		SeedActivationLever.OnEngage += new BasicLever.LeverEventHandler(ActivatePanel);
		SeedActivationLever.OnDisengage += new BasicLever.LeverEventHandler(DeactivatePanel);

		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode = false;
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.RandomSeedEnabled = false;
	}

	void SpitSmoke() {
		foreach(ParticleSystem NextParticle in SmokeEffects) {
			NextParticle.Play();
		}
	}

	void ActivatePanel() {
		SpinAnimator.SetBool("LeaderBoardModeOn", true);
		FlipSignAnimator.SetBool("IsFlipped", true);
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode = true;
		MutatorDisabler.SetActive(true);
	}

	void DeactivatePanel() {
		SpinAnimator.SetBool("LeaderBoardModeOn", false);
		FlipSignAnimator.SetBool("IsFlipped", false);
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MonthlyChallengeMode = false;
		MutatorDisabler.SetActive(false);
	}

	public void PlaySpinSound() {
		// Stopping first makes the clip restart from the beginning if it is already playing.
		SpinAudio.Stop();
		SpinAudio.Play();
	}
}
