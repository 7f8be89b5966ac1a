/*
 * Runs a single-shot break-action launcher whose round sits in CurrentMagazine, with open and
 * closed flags set by Closed, BeginOpen, BeginClose and Eject. Firing swaps the round for a spent
 * shell, fully opening ejects a spent shell, and Load inserts a new round. State and the
 * indicators track each of these steps. The barrel toggles on the action button after a debounce,
 * closes when the gun is flicked while open, or cycles on AutoreloadTimer under ExtraArms.
 */
using UnityEngine;

public class GrenadeLaucher : GunController
{
	protected override bool PlayReloadTutorialAnim()
	{
		return TutorialAnimIsValid() && IsEmpty && IsCompletelyOpen && CurrentMagazine == null;
	}

	protected override bool PlayPressButtonAnim()
	{
		return PressButtonAnimIsValid() && (((State == BarrelState.Spent || State == 0)&& IsCompletelyClosed) || (State == BarrelState.Loaded && IsCompletelyOpen));
	}

	public override int GetCurrentlyLoadedAmmoCount()
	{
		if(State != BarrelState.Loaded)
		{
			return 0;
		}
		return 1;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		PhysicsCalculator = GetComponent<TrackedObjectPhysicsCalculator>();
	}

	protected override bool AttemptToFire()
	{
		if (!base.AttemptToFire())
		{
			return false;
		}
		// The spent shell takes the fired round's pose and parent. DestroyImmediate removes the
		// round at once, before CurrentMagazine is repointed to the shell.
		GameObject b = Instantiate(SpentShellPrefab);
		b.transform.position = CurrentMagazine.transform.position;
		b.transform.rotation = CurrentMagazine.transform.rotation;
		b.transform.parent = CurrentMagazine.transform.parent;
		DestroyImmediate(CurrentMagazine);
		CurrentMagazine = b;
		SetAmmoIndicator(false);
		State = BarrelState.Spent;
		return true;
	}

	private void Eject()
	{
		IsCompletelyClosed = false;
		IsCompletelyOpen = true;
		// Only a spent shell is thrown out here, on a fixed velocity with a small random jitter
		// and strong random spin. A live round stays in the barrel.
		if (CanReleaseMagazine)
		{
			State = BarrelState.Empty;
			UnloadMagazine(new Vector3(1, 0, -3) + new Vector3(Random.Range(-.2f, .2f), Random.Range(-.2f, .2f), Random.Range(-.2f, .2f)), new Vector3(Random.Range(-3000, 3000), Random.Range(-3000, 3000), Random.Range(-3000, 3000)));
		}
	}

	public override void Load(GameObject loadedAmmo)
	{
		base.Load(loadedAmmo);
		State = BarrelState.Loaded;
		SetAmmoIndicator(true);
	}

	private void Update()
	{
		base.Update();
		// Counts time spent at rest in either end position and resets whenever the barrel moves;
		// the action button below is debounced against it.
		if (IsCompletelyOpen || IsCompletelyClosed)
		{
			TimeFullyOpenOrClosed += Time.deltaTime;
		}
		else
		{
			TimeFullyOpenOrClosed = 0;
		}
		if (GlobalGameInfo.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms)
		{
			// A closed barrel without a live round opens once the timer expires, an open barrel in
			// the zero-valued state starts the auto reload, and a loaded open barrel closes after
			// the timer. Clearing the end-position flag stops the trigger from being set again
			// every frame.
			if (IsCompletelyClosed && State != BarrelState.Loaded)
			{
				AutoreloadTimer -= Time.deltaTime;
				if (AutoreloadTimer < 0)
				{
					IsCompletelyClosed = false;
					AnimatorComponent.SetTrigger("OpenClose");
				}
			}
			else if (IsCompletelyOpen && State == 0 && !IsAnimObjectActive())
			{
				StartAutoReload();
			}
			else if (IsCompletelyOpen && State == BarrelState.Loaded)
			{
				AutoreloadTimer -= Time.deltaTime;
				if (AutoreloadTimer < 0)
				{
					IsCompletelyOpen = false;
					AnimatorComponent.SetTrigger("OpenClose");
				}
			}
		}
		else
		{
			// Spin about the gun's right axis closes an open barrel when it exceeds 12 with a
			// round loaded, or 25 without one.
			float dot = Vector3.Dot(transform.right, PhysicsCalculator.GetSmoothedAngularVelocity());

			float threshold = State == BarrelState.Loaded ? 12 : 25;

			if (JustWeaponActionPressed)
			{
				if (TimeFullyOpenOrClosed > GlobalGameInfo.Instance.GameSettings.WeaponActionDebounceTime)
				{
					AnimatorComponent.SetTrigger("OpenClose");
				}
			}
			else if (IsCompletelyOpen && Mathf.Abs(dot) > threshold)
			{
				AnimatorComponent.SetTrigger("OpenClose");
			}
		}
	}

	private void SetAmmoIndicator(bool onState)
	{
		FullIndicator.SetActive(onState);
		EmptyIndicator.SetActive(!onState);
	}

	private void Closed()
	{
		IsCompletelyClosed = true;
		IsCompletelyOpen = false;
	}

	private void BeginOpen()
	{
		if (ActionSoundSource != null && OpenSound != null)
		{
			ActionSoundSource.PlayOneShot(OpenSound);
		}
		IsCompletelyClosed = false;
		IsCompletelyOpen = false;
	}

	private void BeginClose()
	{
		if (ActionSoundSource != null && CloseSound != null)
		{
			ActionSoundSource.PlayOneShot(CloseSound);
		}
		IsCompletelyClosed = false;
		IsCompletelyOpen = false;
	}

	public override bool IsReadyToRecieveAmmo
	{
		get
		{
			return CurrentMagazine == null && IsCompletelyOpen;
		}
	}

	protected override bool CanReleaseMagazine
	{
		get
		{
			return CurrentMagazine != null && IsCompletelyOpen && State == BarrelState.Spent;
		}
	}

	protected override bool CanFire
	{
		get
		{
			return IsCompletelyClosed && State == BarrelState.Loaded;
		}
	}

	public override bool IsEmpty
	{
		get
		{
			return State != BarrelState.Loaded;
		}
	}

	private bool IsCompletelyOpen;
	private bool IsCompletelyClosed = true;
	private BarrelState State = BarrelState.Loaded;
	public GameObject SpentShellPrefab;
	public GameObject FullIndicator;
	public GameObject EmptyIndicator;
	public AudioClip OpenSound;
	public AudioClip CloseSound;
	private TrackedObjectPhysicsCalculator PhysicsCalculator;
	private float TimeFullyOpenOrClosed;
}
