/*
 * Runs a rat enemy that chases the player, stops to vomit acid at close range, and collapses into
 * a ragdoll on death. If it never notices the player within 8 s, it starts hunting anyway and the
 * hunted message is shown. Damage drives alerts and, with gore enabled, staged wound materials.
 * Voice clips go through PlayVoiceSound, where only high-priority clips can cut off one already
 * playing.
 */
using UnityEngine;

public class SewerRat : EnemyController
{
	
    public GameObject[] PipeBases;

    public AudioClip[] VomitSounds;

    public GameObject SleepAnimation;

    public GameObject InnerMouth;

    private Animator AnimatorComponent;

    private VomitController AcidVomit;

    private bool IsVomiting;

    private PitchRandomizer VoicePitchRandomizer;

    private float TimeToNextIdle;

    /// <summary>
    /// MakeAwareOfPlayer sets this to infinity, so the hunted message fires only if the countdown
    /// runs out before the rat first notices the player.
    /// </summary>
    private float TimeUntilBeginHunt = 8f;

    /// <summary>
    /// Gore stage from 0 to 3; it only rises, one step per threshold.
    /// </summary>
    private int DamageLevel;

    private SkinnedMeshRenderer RatRenderer;

    public Material DamageLevel1;

    public Material DamageLevel2;

    public Material DamageLevel3;

    public Material BloodDrool;

    public ParticleSystem[] DroolParticles;

    /// <summary>
    /// Low-priority clips are skipped while the voice is playing. High-priority ones stop the
    /// current clip, and the pitch is re-randomized before each play.
    /// </summary>
    private void PlayVoiceSound(AudioClip clip, bool highPriority)
    {
        if (highPriority || !VoiceAudio.isPlaying)
        {
            VoiceAudio.Stop();
            VoicePitchRandomizer.RandomizePitch();
            VoiceAudio.PlayOneShot(clip);
        }
    }

    private void PlayDeathClip()
    {
        PlayVoiceSound(DamageableComponent.DeathSounds[Random.Range(0, DamageableComponent.DeathSounds.Length)], true);
    }

    private void PlayIdleClip()
    {
        PlayVoiceSound(IdleSounds[Random.Range(0, IdleSounds.Length)], false);
    }

    public void PlayVomitClip()
    {
        PlayVoiceSound(VomitSounds[Random.Range(0, VomitSounds.Length)], true);
    }

    protected override void Start()
    {
        GenerateUniqueID();
        GameObject gameObject = GameObject.FindGameObjectWithTag("Player");
        Player = gameObject.GetComponentInParent<PlayerController>();
        AcidVomit = GetComponentInChildren<VomitController>();
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        DamageableComponent.OnDeathHandler += OnDeath;
        AnimatorComponent = GetComponentInChildren<Animator>();
        MapNavigatorComponent = GetComponent<MapNavigator>();
        SetRagdollEnableState(false);
        VoicePitchRandomizer = VoiceAudio.gameObject.GetComponent<PitchRandomizer>();
        // The first idle sound comes 2 to 5 s after spawn, and Update redraws the same range after
        // each one.
        TimeToNextIdle = Random.value * 3f + 2f;
        RatRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    private void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        MakeAwareOfPlayer();
        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled)
        {
            return;
        }
        // The checks run in order and each tests the stage just set, so a hit from full health to
        // 20% steps the stage 0 to 1 to 2 to 3 in one call.
        if (DamageableComponent.GetCurrentHealth() < (float)DamageableComponent.MaxHealth * 0.75f && DamageLevel == 0)
        {
            DamageLevel = 1;
            RatRenderer.material = DamageLevel1;
        }
        if (DamageableComponent.GetCurrentHealth() < (float)DamageableComponent.MaxHealth * 0.5f && DamageLevel == 1)
        {
            DamageLevel = 2;
            RatRenderer.material = DamageLevel2;
        }
        if (DamageableComponent.GetCurrentHealth() < (float)DamageableComponent.MaxHealth * 0.25f && DamageLevel == 2)
        {
            DamageLevel = 3;
            RatRenderer.material = DamageLevel3;
            ParticleSystem[] droolParticles = DroolParticles;
            for (int i = 0; i < droolParticles.Length; i++)
            {
                droolParticles[i].gameObject.GetComponent<ParticleSystemRenderer>().material = BloodDrool;
            }
        }
    }

    /// <summary>
    /// Fetches the Animator if Start has not yet assigned it. Vomiting keeps the running animation
    /// off, and every call cancels the hunt countdown.
    /// </summary>
    public override void MakeAwareOfPlayer()
    {
        base.MakeAwareOfPlayer();
        if (!IsVomiting)
        {
            if (AnimatorComponent == null)
            {
                AnimatorComponent = GetComponentInChildren<Animator>();
            }
            AnimatorComponent.SetBool("IsRunning", true);
        }
        TimeUntilBeginHunt = float.PositiveInfinity;
    }

    private void OnDeath()
    {
        Object.DestroyImmediate(InnerMouth);
        AcidVomit.StopVomit();
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        AnimatorComponent.enabled = false;
        // Includes inactive children, so every TransformResetter restores its pose before physics
        // takes over.
        foreach (TransformResetter transformResetter in gameObject.GetComponentsInChildren<TransformResetter>(true))
        {
            transformResetter.ResetTransform();
        }
        SetRagdollEnableState(true);
        GetComponent<SphereCollider>().enabled = false;
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);
        GameObject[] pipeBases = PipeBases;
        foreach (GameObject gameObject in pipeBases)
        {
            gameObject.transform.localScale = Vector3.zero;
        }
        // With gore disabled, the optional sleep animation is shown in place of a gory death.
        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled && SleepAnimation != null)
        {
            SleepAnimation.SetActive(true);
        }
        PlayDeathClip();
    }

    /// <summary>
    /// Unlike the alive state, ragdoll mode makes the root body kinematic without gravity, while
    /// child bodies become dynamic with gravity; all transforms move to the EnemyCollider layer.
    /// </summary>
    private void SetRagdollEnableState(bool isEnabled)
    {
        foreach (Grabbable grabbable in gameObject.GetComponentsInChildren<Grabbable>())
        {
            grabbable.Disabled = !isEnabled;
        }
        Rigidbody rootRigidbody = GetComponent<Rigidbody>();
        if (isEnabled)
        {
            foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>())
            {
                transform.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
        }
        foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>())
        {
            if (rigidbody == rootRigidbody)
            {
                rigidbody.useGravity = !isEnabled;
                rigidbody.isKinematic = isEnabled;
                continue;
            }
            rigidbody.useGravity = isEnabled;
            rigidbody.isKinematic = !isEnabled;
        }
    }

    /// <summary>
    /// Public entry point that clears the vomiting state. Update then resumes the chase, and a
    /// fresh spit can start once the player is within 3 units.
    /// </summary>
    public void ResumeHunt()
    {
        IsVomiting = false;
        AnimatorComponent.SetBool("IsRunning", true);
    }

    protected override void Update()
    {
        if (DamageableComponent.IsDead())
        {
            return;
        }
        if (Player.IsDead())
        {
            AcidVomit.StopVomit();
            MapNavigatorComponent.StopMovement();
            AnimatorComponent.SetBool("IsRunning", false);
            AnimatorComponent.SetBool("PlayerDead", true);
            return;
        }
        // This countdown reaches zero only if nothing has made the rat aware; MakeAwareOfPlayer
        // then sets it to infinity, so the message fires at most once.
        TimeUntilBeginHunt -= Time.deltaTime;
        if (TimeUntilBeginHunt < 0f)
        {
            Singleton<GlobalGameInfo>.Instance.GameControllerInstance.ActivateHuntedMessage();
            MakeAwareOfPlayer();
        }
        TimeToNextIdle -= Time.deltaTime;
        if (TimeToNextIdle < 0f)
        {
            TimeToNextIdle = Random.value * 3f + 2f;
            PlayIdleClip();
        }
        UpdatePlayerVisibility(field_of_view);
        if (PlayerIsCurrentlyVisible)
        {
            MakeAwareOfPlayer();
            LastKnownPlayerPosition = Player.transform.position;
            float magnitude = (Player.transform.position - EyePosition.position).magnitude;
            // Spitting starts when the player is within 3 units of the eye and lasts until
            // ResumeHunt. Meanwhile the rat stops navigating and only turns.
            if (!IsVomiting && magnitude < 3f)
            {
                IsVomiting = true;
                AnimatorComponent.SetBool("IsRunning", false);
                AnimatorComponent.SetTrigger("Spit");
            }
        }
        // On losing sight, SuppressingFireCoolDown is reset from GenerateRandomAggroTime.
        if (PlayerWentOutOfSight())
        {
            SuppressingFireCoolDown = GenerateRandomAggroTime();
        }
        if (IsAwareOfPlayer && !IsVomiting)
        {
            MapNavigatorComponent.SetDestination(Player.transform.position);
        }
        else
        {
            MapNavigatorComponent.StopMovement();
        }
        if (IsVomiting)
        {
            // The direction is flattened and renormalized so the rat turns only around the
            // vertical axis, at 2.5 radians per second.
            Vector3 normalized = (Player.transform.position - base.transform.position).normalized;
            normalized.y = 0f;
            normalized.Normalize();
            base.transform.forward = Vector3.RotateTowards(base.transform.forward, normalized, 2.5f * Time.deltaTime, 0f);
        }
    }
}
