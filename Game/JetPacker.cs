using System;
using UnityEngine;

/// <summary>
/// Hovering enemy that fires a set number of shots, then reloads; it bobs vertically and becomes a
/// ragdoll when it dies.
/// </summary>
public class JetPacker : EnemyController
{
	/// <summary>
	/// A value of 0 or less turns reloading off entirely (see NeedsToReload).
	/// </summary>
	public int ReloadAfterShots = 0;
	int ShotsRemainingUntilReload;
		
	public AudioClip ReloadSound;
	float OriginalFov;
	
	public GameObject Weapon;
	public GameObject SleepAnimation;
	
	public JetPack AttachedJetPack;
	
	//required to access animator bool and triggers
	protected Animator AnimatorComponent;
	
	bool WasCloseEnoughToShootLastFrame = false;
	
	bool IsInPain = false;
	
	float TargetHeight;
	public float MaxHeight = 2.0f;
	
	float RotationSpeed;
	float TimeUntilNextHeightChange;
	float TimeSinceLastHeightChange;
	float MapHeight;
	public RandomSpeedModulator HeightModulator;
	float TimeSinceStart;
	MapNavigator MapNav;

	public void PlayReloadSound()
	{
		if (ReloadSound == null || VoiceAudio == null)
		{
			return;
		}
		VoiceAudio.PlayOneShot(ReloadSound);
	}
	
	protected bool NeedsToReload
	{
		get
		{
			return (ReloadAfterShots > 0 && ShotsRemainingUntilReload <= 0);
		}
	}
	
	/// <summary>
	/// Expected to be called at the end of the reload animation; it restores the field of view that
	/// was widened during the reload.
	/// </summary>
	public void FinishReloading()
	{		
		ShotsRemainingUntilReload = ReloadAfterShots;
		AnimatorComponent.ResetTrigger("Reload");
		field_of_view = OriginalFov;
	}
	
	protected override bool TakeShot()
	{
		bool TookShot = base.TakeShot();	

		//did we actually take a shot? Decrement shots remaining
		if(TookShot)
		{
			// Counts down only on shots that were actually fired; the counter may go negative when
			// reloading is off.
			ShotsRemainingUntilReload--;
			AnimatorComponent.SetTrigger("Fire");
		}
		
		return TookShot;
	}

	protected override void Start()
	{
		GenerateUniqueID();
		OriginalFov = field_of_view;
		ShotsRemainingUntilReload = ReloadAfterShots;
		
		// Sets value for the player
		GameObject playerModel = GameObject.FindGameObjectWithTag("Player");
		Player = playerModel.GetComponentInParent<PlayerController> ();
		
		//get component
		DamageableComponent = GetComponent<Damageable>();
		
		//register events
		DamageableComponent.OnDamageHandler += OnDamage;
		DamageableComponent.OnDeathHandler += UpdateDeathStats;
		DamageableComponent.OnDeathHandler += OnDeath;
		
		//get components
		AnimatorComponent = GetComponent<Animator>();
		MapNavigatorComponent = GetComponent<MapNavigator>();
		
		// The body starts as a driven rig, and its limbs become physical only on death.
		SetRagdollEnableState(false);
		
		// This field, TimeSinceLastHeightChange and TimeSinceStart are set here but are not read
		// in this class.
		TimeUntilNextHeightChange = UnityEngine.Random.value * 1.0f + 2.0f;
		TimeSinceLastHeightChange = 0;

		TimeSinceStart = UnityEngine.Random.value * 2.0f;
		MapHeight = Singleton<GlobalGameInfo>.Instance.Map.transform.position.y;
		TargetHeight = MapHeight + 1.5f;

		MapNav = GetComponent<MapNavigator>();
	}
	
	
	void OnDamage()
	{
		AlertAllWithinRange(7.5f);
		AlertAllWithinVisibleRange();
		IsAwareOfPlayer = true;
		AnimatorComponent.SetBool("IsAwareOfPlayer", true);
		
		if(UnityEngine.Random.value < 0.5f)
		{
			AnimatorComponent.SetTrigger("TakeDamage1");
		}
		else
		{
			AnimatorComponent.SetTrigger("TakeDamage2");
		}
		
	}
	
	void SetRagdollEnableState(bool isEnabled)
	{
		// Limbs can be grabbed only while the body is a ragdoll.
		foreach(Grabbable g in gameObject.GetComponentsInChildren<Grabbable>()) {
			g.Disabled = !isEnabled;
		}
		// Every rigidbody except for the one on the first node needs to be set like this
		Rigidbody RigidbodyExclusion = GetComponent<Rigidbody>();
		// We don't need the weapon anymore, we're out of gum!
		if(isEnabled)
		{
			// The weapon is destroyed before the layer loop, so its children are not relayered.
			Destroy(Weapon);
		}
		
		// Set all the joints on the jetpack-wearing monstrosity to some weird layer he can interact with
		if (isEnabled)
		{
			foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>())
			{
				transform.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
			}
		}
		
		//enable or disable rigidbodies
		Rigidbody[] Rigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in Rigidbodies)
		{
			// The root body stays gravity-free and turns kinematic on death, so only the child
			// limbs fall; while alive, the situation is reversed.
			if(rb == RigidbodyExclusion)
			{				
				rb.useGravity = false;
				rb.isKinematic = isEnabled;
			}else{
				//the rest of the Rigidbodies...
                rb.useGravity = isEnabled;
                rb.isKinematic = !isEnabled;
			}
		}
	}
	
	
	void OnDeath()
	{
		AlertAllWithinRange(7.5f);
		AlertAllWithinVisibleRange();
		
		//stop moving
		MapNavigatorComponent.StopMovement();
		
		//disable animator
		AnimatorComponent.enabled = false;
		
		//reset TransformResetter components
		foreach(TransformResetter TransformResetterComponent in gameObject.GetComponentsInChildren<TransformResetter>(true)) 
		{
			TransformResetterComponent.ResetTransform();
		}
		
		SetRagdollEnableState(true);
		
		// We *don't* want to collide with our own collider
		CapsuleCollider CapsuleColliderComponent = GetComponent<CapsuleCollider>();
		// The root capsule would otherwise overlap the ragdoll limbs.
		CapsuleColliderComponent.enabled = false;
		
		//set seed to ID in case we weren't awake
		SetIDAsSeed();
		
		//Include Jetpacker in the item drop calculation
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);
		
		//Instead of Entrails, let's have the Jetpacker lie down if the user doesn't want Gore
		if(!Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled && this.SleepAnimation != null){
			this.SleepAnimation.SetActive(true);
		}

		// Must come after ragdoll enable: the pack's thrust acts on the now-physical bodies.
		AttachedJetPack.StartDelayedShutDown();
		
		AchievementWrapper.SubmitAchievementAsComplete(AchievementWrapper.AchievementName.OutOfGum);
	}
	
	/// <summary>
	/// True if any layer is far enough through a shoot, fire or reload state; a hit reaction in the
	/// current or next state on any layer vetoes this immediately.
	/// </summary>
	protected override bool IsReadyToShoot()
	{
		bool ready = false;
		for(int i = 0; i < AnimatorComponent.layerCount; i++)
		{			
			AnimatorStateInfo CurrentState = AnimatorComponent.GetCurrentAnimatorStateInfo(i);
			// normalizedTime above 1 means the state has looped past its end, here 20% into a
			// second pass.
			if(CurrentState.shortNameHash == Animator.StringToHash("ShootReadyPistol") && CurrentState.normalizedTime > 1.2f)
			{
				ready = true;
			}
			if(CurrentState.shortNameHash == Animator.StringToHash("FirePistol") && CurrentState.normalizedTime > 0.1f)
			{
				ready = true;
			}
			if(CurrentState.shortNameHash == Animator.StringToHash("Reload") && CurrentState.normalizedTime > 0.95f)
			{
				ready = true;
			}
			if(CurrentState.shortNameHash == Animator.StringToHash("TakeDamage1"))
			{
				return false;
			}
			if(CurrentState.shortNameHash == Animator.StringToHash("TakeDamage2"))
			{
				return false;
			}
			AnimatorStateInfo NextState = AnimatorComponent.GetNextAnimatorStateInfo(i);
			if(NextState.shortNameHash == Animator.StringToHash("TakeDamage1"))
			{
				return false;
			}
			
			if(NextState.shortNameHash == Animator.StringToHash("TakeDamage2"))
			{
				return false;
			}
		}
		return ready;
	}
		
	protected override void Update()
	{
		if(DamageableComponent.IsDead())
		{
			return;
		}
		if(NeedsToReload)
		{
			// Stays widened until FinishReloading restores OriginalFov.
			field_of_view = 1.0f;//increase field of view to increase awareness
			
			UpdatePlayerVisibility(field_of_view);
			
			if(PlayerIsCurrentlyVisible)
			{
				LastKnownPlayerPosition = Player.transform.position;
			}
			
			AnimatorComponent.SetBool("IsReady", true);
			
			if(IsReadyToShoot())
			{
				// Reload is only triggered once a shot or state has reached its ready point, so it
				// never cuts a fire animation short.
				AnimatorComponent.SetTrigger("Reload");
			}
		}
		else
		{
			//has not emptied his load, shoot at the player
			base.Update();
		}
		// Go Up and Down
		HeightModulator.Tick(Time.deltaTime);
		
		// Get distances, stop if closer than 5 or 6
		Vector3 XZPosition = new Vector3(transform.position.x, 0, transform.position.z);
		Vector3 XZPlayerPosition = new Vector3(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.x, 0, Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position.z);
		float XZSquaredDistance = (XZPosition - XZPlayerPosition).sqrMagnitude;
		// Compares squared distance on the horizontal plane: 25 is a radius of 5, and 34 gives
		// about 5.83 of hysteresis once in range.
		bool IsCloseEnoughToShoot = XZSquaredDistance < 25.0f;
		if(!IsCloseEnoughToShoot && WasCloseEnoughToShootLastFrame)
		{
			// If we were close enough to shoot, give some buffer
			IsCloseEnoughToShoot = XZSquaredDistance < 34.0f;
		}
		// The modulator's value is used directly as the world Y, so Speed should be set to the
		// hover height in world units.
		Vector3 monstrosityPosition = new Vector3(transform.position.x, HeightModulator.CurrentSpeed, transform.position.z);
		Vector3 TranslationAmount = monstrosityPosition - transform.position;//vertical change
		// Translate uses local space by default, so the world offset lands on world Y only while
		// the body stays upright.
		transform.Translate(TranslationAmount);
		
		
		// Stop moving if we can sustain shooting here
		if(IsCloseEnoughToShoot && PlayerIsCurrentlyVisible)
		{
			MapNavigatorComponent.StopMovement();
		}
		
		if(PlayerIsCurrentlyVisible)
		{
			AnimatorComponent.SetBool("IsReady", true);
			// Stop rotating so the animation can look cool
			MapNav.NoRotation = true;
		}
		else
		{
			AnimatorComponent.SetBool("IsReady", false);
			MapNav.NoRotation = false;
		}
		
		// Save for hysteresis
		WasCloseEnoughToShootLastFrame = IsCloseEnoughToShoot;
		
	}
}
