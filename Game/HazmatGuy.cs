/*
 * An enemy that closes in on the player, throws a grenade from mid range and sprays from its right
 * side up close. Update adjusts spray volume, stops on death, then picks one of three actions:
 * throw, move toward the player, or stand and turn its right side to the player. Frozen, the
 * previous right-side sight and the previous-range flags carry over between frames. Public methods
 * such as ShowGrenade, ThrowGrenade, VirusOn and Freeze change state read by Update. Death
 * disables the animator and switches the body into a ragdoll.
 */
using UnityEngine;

public class HazmatGuy : EnemyController
{
	/// <summary>
	/// Starts at -10 so the first sighting always passes the 4-second agro check.
	/// </summary>
	float TimeAtLastAgro = -10f;

    public GameObject GrenadeModel;
    public GameObject GrenadePrefab;

    public ParticleSystem[] Virus;
    public Material DeathMaterial;

	public AudioSource SprayAudio;

	public Transform RightSide;

    public AudioClip[] PainOverrideSounds;

    /// <summary>
    /// Range hysteresis flag, set from WithinGrenadeRange at the end of each frame.
    /// </summary>
    bool WasCloseEnoughToShootLastFrame = false;

	protected Animator	AnimatorComponent;

    bool HasPlayedPainAnim = false;

    /// <summary>
    /// Whether the right side saw the player last frame; it moves the next test's origin inward.
    /// </summary>
    bool previousVisibleFromRight = false;

	// Use this for initialization
	protected override void Start () {
        base.Start();
        HideGrenade();
        VirusOff();
        // The body starts as an animated, upright capsule with the ragdoll parts kinematic.
        SetRagdollEnableState (false);
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponent<Animator>();
    }

    bool frozen = false;
    bool spraying = false;

	protected override void Update () {
		if(spraying){
			// Volume moves 5 per second, so a full fade in or out takes 0.2 seconds.
			SprayAudio.volume = Mathf.Clamp01(SprayAudio.volume + Time.deltaTime*5f);
		}else{
			SprayAudio.volume = Mathf.Clamp01(SprayAudio.volume - Time.deltaTime*5f);
		}

		if(Player.IsDead() || DamageableComponent.IsDead()){
			if(MapNavigatorComponent != null){
				MapNavigatorComponent.StopMovement();
			}
            AnimatorComponent.SetBool("IsWalking", false);
            AnimatorComponent.SetBool("IsRunning", false);
            AnimatorComponent.SetBool("IsReady", false);
            HideGrenade();
            VirusOff();
            return;
		}

        Vector3 dif = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - this.transform.position;

		// Squared distance: 36 means 6 units, and FarAway means beyond 10 units.
		float maxGrenadeDistance = 36f;
		float playerDist = dif.sqrMagnitude;
		// playerDist was taken before the height was cleared, so it includes vertical distance;
		// dif is used flat for turning.
		dif.y = 0;

        bool WithinGrenadeRange = playerDist < maxGrenadeDistance;
		bool FarAway = playerDist > (10f*10f);

        if(PlayerIsCurrentlyVisible)
        {
            // The eye sits 0.15 units to the side while the player is in sight and returns to
            // centre when sight is lost.
            EyePosition.localPosition = new Vector3(0.15f, EyePosition.localPosition.y, EyePosition.localPosition.z);
        }
        else
        {
            EyePosition.localPosition = new Vector3(0f, EyePosition.localPosition.y, EyePosition.localPosition.z);
        }

        UpdatePlayerVisibility(field_of_view);

		bool rightSideVisible = false;

		if(PlayerIsCurrentlyVisible){
			// After a right-side sighting the test origin moves 0.15 units inward, so sight is
			// held until the view is clearly blocked.
			Vector3 rightSideOrigin = previousVisibleFromRight ? RightSide.position - transform.right*0.15f : RightSide.position;
			rightSideVisible = CheckIfPlayerIsVisibleFrom(rightSideOrigin);
		}

		if(!PlayerWasVisiblePreviousFrame && PlayerIsCurrentlyVisible && TimeAtLastAgro < Time.realtimeSinceStartup - 4f && !IsAwareOfPlayer)
        {
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
        }

		if(!WithinGrenadeRange && WasCloseEnoughToShootLastFrame){
			// Once close, the range widens to a squared 52 (about 7.2 units) before the guy counts
			// as out of range.
			WithinGrenadeRange = playerDist < (maxGrenadeDistance + 4*4);
		}

        if(PlayerIsCurrentlyVisible)
        {
			TimeAtLastAgro = Time.realtimeSinceStartup;
            IsAwareOfPlayer = true;
            LastKnownPlayerPosition = Player.transform.position;
            // The throw timer only runs while the player is in sight.
            timeToThrow -= Time.deltaTime;
        }

        // Grenades are thrown only between 6 and 10 units, and never on Easy; the next throw waits
        // 1.5 to 3.5 seconds.
        if(PlayerIsCurrentlyVisible && !WithinGrenadeRange && !FarAway && timeToThrow < 0f && Singleton<GlobalGameInfo>.Instance.GetDifficulty() != GlobalGameInfo.Difficulty.Easy){
            // A 3.14-radian step turns the body to face the player at once.
            transform.forward = Vector3.RotateTowards(transform.forward, dif, 3.14f, 0f);
            AnimatorComponent.SetTrigger("Throw");
            timeToThrow = Random.Range(1.5f, 3.5f);
        }else if((IsAwareOfPlayer && (!PlayerIsCurrentlyVisible || !rightSideVisible)) || (IsAwareOfPlayer  && !WithinGrenadeRange)){

			// Re-rolled every moving frame, so the shot timer only counts down while the guy is
			// standing still.
			TimeUntilNextShot = GenerateRandomShotTime();

            AnimatorStateInfo currState = AnimatorComponent.GetCurrentAnimatorStateInfo(0);
            bool justExitedReady = false;

            // Movement is held while the Ready pose is past 10% or the Unready pose is under 90%,
            // so the guy does not walk while raising or lowering its sprayer.
            if(currState.shortNameHash == Animator.StringToHash("Ready") && currState.normalizedTime > 0.1f){
                justExitedReady = true;
            }

            if(currState.shortNameHash == Animator.StringToHash("Unready") && currState.normalizedTime < 0.9f){
                justExitedReady = true;
            }

            if(frozen || justExitedReady){
                MapNavigatorComponent.StopMovement();
                AnimatorComponent.SetBool("IsWalking", false);
                AnimatorComponent.SetBool("IsRunning", false);
            }else{
                MapNavigatorComponent.SetDestination(Player.transform.position);

                if(FarAway)
                {
                    // Beyond 10 units the guy runs at 5.895; closer it walks at 2.108271.
                    MapNavigatorComponent.TravelSpeed = 5.895f;
                    AnimatorComponent.SetBool("IsWalking", false);
                    AnimatorComponent.SetBool("IsRunning", true);
                }
                else
                {
                    MapNavigatorComponent.TravelSpeed = 2.108271f;
                    AnimatorComponent.SetBool("IsWalking", true);
                    AnimatorComponent.SetBool("IsRunning", false);
                }
            }

            AnimatorComponent.SetBool("IsReady", false);
        }
        else
        {
            AnimatorComponent.SetBool("IsWalking", false);
            AnimatorComponent.SetBool("IsRunning", false);

            if(PlayerIsCurrentlyVisible && rightSideVisible)
            {
                // The aim is the player direction turned about 5 degrees (0.087265 radians) toward
                // the left side, then applied at once.
                Vector3 rightRot = Vector3.RotateTowards(dif, -transform.right, 0.087265f, 0f);
                transform.forward = Vector3.RotateTowards(transform.forward, rightRot, 3.14f, 0f);
                AnimatorComponent.SetBool("IsReady", true);
            }

            MapNavigatorComponent.StopMovement();
        }

        // Spraying always stops once the player leaves close range.
        if(!WithinGrenadeRange){
            VirusOff();
        }
        
        TimeUntilNextShot -= Time.deltaTime;

        WasCloseEnoughToShootLastFrame = WithinGrenadeRange;
		previousVisibleFromRight = rightSideVisible;
    }

    /// <summary>
    /// First throw can happen after one second of seeing the player.
    /// </summary>
    float timeToThrow = 1f;

    public void VirusOn()
    {
		spraying = true;
		foreach(ParticleSystem p in Virus)
        {
            p.Play();
        }
    }
    public void VirusOff()
    {
		spraying = false;
        foreach (ParticleSystem p in Virus)
        {
            p.Stop();
        }
    }

    /// <summary>
    /// Stops spray and grenade, alerts neighbours, removes navigation, then hands the body to
    /// physics as a ragdoll before resetting child transforms.
    /// </summary>
    public void OnDeath()
    {
        HideGrenade();
        VirusOff();
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MapNavigatorComponent.StopMovement();
        Destroy(MapNavigatorComponent);
        // The animator is disabled before the ragdoll is enabled, so animation no longer poses the
        // bones.
        AnimatorComponent.enabled = false;
        SetRagdollEnableState(true);
		foreach(TransformResetter re in gameObject.GetComponentsInChildren<TransformResetter>(true)){
			re.ResetTransform ();
		}
        GetComponent<CapsuleCollider>().enabled = false;
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position);
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled)
        {
            GetComponentInChildren<SkinnedMeshRenderer>().material = DeathMaterial;
        }
    }

    public void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        IsAwareOfPlayer = true;

		// The pain reaction plays only once, the first time health falls below half; it interrupts
		// any voice line, grenade and spray.
		if(!HasPlayedPainAnim && DamageableComponent.GetCurrentHealth() < DamageableComponent.MaxHealth*0.5f)
        {
            HideGrenade();
            VirusOff();
            VoiceAudio.Stop();
            AudioClip clip = PainOverrideSounds[Random.Range(0, PainOverrideSounds.Length)];
            VoiceAudio.PlayOneShot(clip);

            if (Random.value < 0.5f)
            {
                AnimatorComponent.SetTrigger("Damage1");
            }
            else
            {
                AnimatorComponent.SetTrigger("Damage2");
            }
            HasPlayedPainAnim = true;

        }
    }

    public void Freeze()
    {
        frozen = true;
    }

    public void Unfreeze()
    {
        frozen = false;
    }

    public void ShowGrenade()
    {
        GrenadeModel.SetActive(true);
    }

    void HideGrenade()
    {
        GrenadeModel.SetActive(false);
    }

    public void ThrowGrenade()
    {
        HideGrenade();
        GameObject go = Instantiate(GrenadePrefab);
        go.transform.parent = transform.parent;
        go.transform.position = GrenadeModel.transform.position;

        // Fall time from the hand height, with 9.8 as gravity and y 0 as the ground; from 1.6
        // units that is about 0.571 seconds.
        float t = Mathf.Sqrt((2f*go.transform.position.y)/9.8f);
        Vector3 d = LastKnownPlayerPosition - go.transform.position;
        d.y = 0;
        // The horizontal speed covers 75 to 100 percent of the flat distance to the last known
        // position in that time; 8 units gives 10.5 to 14.
        float speed = d.magnitude*Random.Range(0.75f,1f)/t;

        go.GetComponent<Rigidbody>().velocity = d.normalized*speed;
    }

    /// <summary>
    /// Switches between the animated capsule (false) and a physics ragdoll (true); the Grabbable
    /// parts can only be grabbed while it is a ragdoll.
    /// </summary>
    void SetRagdollEnableState(bool isEnabled)
    {
        Grabbable[] grabbables = gameObject.GetComponentsInChildren<Grabbable>();
        foreach(Grabbable g in grabbables)
        {
            g.Disabled = !isEnabled;
        }

        Rigidbody parentRigid = GetComponent<Rigidbody>();

        if (isEnabled)
        {
            Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
            foreach(Transform t in transforms)
            {
                // Ragdoll parts move to the EnemyCollider layer; turning the ragdoll off does not
                // restore their layers.
                t.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }

        FixedJoint fj = GetComponentInChildren<FixedJoint>();

        if (isEnabled)
        {
			// The joint is only connected when the ragdoll turns on.
			fj.connectedBody = parentRigid;
        }

        Rigidbody[] rigiBodies = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rigidBody in rigiBodies)
        {
            // Limb rigidbodies follow the flag; the root body does the reverse: its capsule and
            // gravity are on and rotation frozen while it is animated.
            if (rigidBody != parentRigid)
            {
                rigidBody.useGravity = isEnabled;
                rigidBody.isKinematic = !isEnabled;
            }
            else
            {
                CapsuleCollider cc = rigidBody.gameObject.GetComponent<CapsuleCollider>();
                if (isEnabled)
                {
                    cc.enabled = false;
                    rigidBody.constraints = RigidbodyConstraints.None;
                }
                else
                {
                    cc.enabled = true;
                    rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                }
                rigidBody.useGravity = !isEnabled;
                rigidBody.isKinematic = false;
            }
            
        }
    }
}
