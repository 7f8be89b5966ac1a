/*
 * Drives the barrel Animator and click audio from a three-state machine set through SetState.
 * SPINNING holds the speed at 1. SLOWING_DOWN clears IsFiring, lowers the speed by 0.5 per second
 * and plays clicks that spread out as the speed drops. Below 0.15 it triggers Stop, plays the stop
 * sound and returns to NOT_MOVING. Animator.speed copies SpinSpeed every frame.
 */
using UnityEngine;

public class MinigunBarrelAnimator : MonoBehaviour
{
	private float SpinSpeed = 1f;

	public AudioSource ClickAudio;

	public AudioClip Click;

	public AudioClip StopSpin;

	private MinigunBarrelAnimator.BarrelState CurrentBarrelState;

	private float NextClick;

	private Animator BattelAnimator;

	private void OnEnable()
	{
		// On the first enable this runs before Start, while BattelAnimator is still unset, but the
		// state is then NOT_MOVING, so the branch is skipped.
		if (this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SPINNING || this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SLOWING_DOWN)
		{
			this.BattelAnimator.speed = this.SpinSpeed;
			this.BattelAnimator.SetBool("IsFiring", true);
		}
	}

	private void Start()
	{
		this.BattelAnimator = base.GetComponent<Animator>();
		this.BattelAnimator.SetTrigger("Stop");
	}

	public bool BarrelIsNotStopped
	{
		get
		{
			return this.CurrentBarrelState != MinigunBarrelAnimator.BarrelState.NOT_MOVING;
		}
	}

	private bool BarrelIsSpinning
	{
		get
		{
			return this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SPINNING || this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SLOWING_DOWN;
		}
	}

	public void SetState(MinigunBarrelAnimator.BarrelState barrelState)
	{
		this.CurrentBarrelState = barrelState;
		// IsFiring is set only when it is not already true.
		if (this.BarrelIsSpinning && !this.BattelAnimator.GetBool("IsFiring"))
		{
			this.BattelAnimator.SetBool("IsFiring", true);
		}
	}

	private void Update()
	{
		if (this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SPINNING)
		{
			this.SpinSpeed = 1f;
		}
		else if (this.CurrentBarrelState == MinigunBarrelAnimator.BarrelState.SLOWING_DOWN)
		{
			this.BattelAnimator.SetBool("IsFiring", false);
			// Dropping from 1 to below 0.15 takes about 1.7 seconds.
			this.SpinSpeed -= Time.deltaTime * 0.5f;
			this.ClickAudio.volume = this.SpinSpeed;
			// The timer drains at the current speed, so the 0.05 interval lasts 0.05 s at speed 1
			// and 0.1 s at speed 0.5.
			this.NextClick -= Time.deltaTime * this.SpinSpeed;
			if (this.NextClick < 0f)
			{
				this.NextClick = 0.05f;
				this.ClickAudio.PlayOneShot(this.Click);
			}
			if (this.SpinSpeed < 0.15f)
			{
				// The speed is reset to 1 so the next spin-up starts at full speed.
				this.SpinSpeed = 1f;
				this.BattelAnimator.SetTrigger("Stop");
				this.ClickAudio.PlayOneShot(this.StopSpin);
				this.CurrentBarrelState = MinigunBarrelAnimator.BarrelState.NOT_MOVING;
			}
		}
		this.BattelAnimator.speed = this.SpinSpeed;
	}

	public enum BarrelState
	{
		NOT_MOVING,
		SPINNING,
		SLOWING_DOWN
	}
}
