/*
 * Runs a melee slime enemy as a small state machine: it walks to the player, turns to face them
 * once within 1.5 units, and then swings. Only the public SlideForward, StopSliding and EndSwing
 * move it on from WindingUpSwing, through sliding and wind-down, and back to hunting. While
 * sliding, physics pushes the body forward, and it damages the player on contact. On death the
 * animator is switched off and the child rigidbodies take over as a ragdoll.
 */
using UnityEngine;

public class SlimeGuy : EnemyController
{
    private enum SlimeGuyState
    {
        Hunting,
        WindingUpSwing,
        SlidingForward,
        WindingDownSwing
    }
    public GameObject SleepAnimation;
    private Rigidbody rb;
    /// <summary>
    /// Starts as Hunting; only TakeASwing and the three public transition methods change it.
    /// </summary>
    private SlimeGuyState CurrentState;
    private Animator AnimatorComponent;
    private CapsuleCollider NavigationCollider;

    override protected void Start()
    {
        base.Start();
        // With the ragdoll off, the root rigidbody moves under gravity and the limb rigidbodies
        // stay kinematic.
        SetRagdollEnableState(false);
        rb = GetComponent<Rigidbody>();
        CurrentState = SlimeGuyState.Hunting;
        AnimatorComponent = GetComponent<Animator>();
        PlayAgroSound();
        DamageableComponent.OnDeathHandler += Die;
        DamageableComponent.OnDamageHandler += Pain;
        NavigationCollider = GetComponent<CapsuleCollider>();
        // The slime is registered as a bonus enemy only when a map exists.
        if (Singleton<GlobalGameInfo>.Instance.Map != null)
        {
            Singleton<GlobalGameInfo>.Instance.Map.BonusEnemies.Add(DamageableComponent);
        }
    }
    /// <summary>
    /// Alerts nearby enemies, removes the navigation capsule and disables the animator so it no
    /// longer poses the limbs, then hands the body to the ragdoll and spawns drops. When gore is
    /// off, the optional SleepAnimation object is shown. Every TransformResetter in the children is
    /// reset.
    /// </summary>
    void Die()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        NavigationCollider.enabled = false;
        DestroyImmediate(NavigationCollider);
        AnimatorComponent.enabled = false;
        SetRagdollEnableState(true);
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position);
        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.GoreEnabled && SleepAnimation != null)
        {
            SleepAnimation.SetActive(true);
        }
        TransformResetter[] TransformResetters = GetComponentsInChildren<TransformResetter>();
        foreach(TransformResetter Resetter in TransformResetters) {
            Resetter.ResetTransform();
        }
    }
    void Pain()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
    }
    /// <summary>
    /// Enabling moves every body onto the EnemyCollider layer and swaps roles: the root becomes
    /// kinematic without gravity, and the limbs fall freely. Disabling does the reverse but leaves
    /// the layers as they are.
    /// </summary>
    void SetRagdollEnableState(bool isEnabled)
    {
        Rigidbody baseRigidbody = GetComponent<Rigidbody>();
        foreach( Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>()) {
            if(isEnabled) {
                rigidbody.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
            }
            if (rigidbody == baseRigidbody) {
                rigidbody.useGravity = !isEnabled;
                rigidbody.isKinematic = isEnabled;
            }
            else {
                rigidbody.useGravity = isEnabled;
                rigidbody.isKinematic = !isEnabled;
            }

        }
    }

    protected override void PlayAgroSound() {
        // Shifts TimeAtLastAgroSound by up to 1.5 s either way before the busy check, so the shift
        // applies even when no sound plays. This breaks up the fixed 3.5 s rhythm of the check in
        // Update.
        TimeAtLastAgroSound += Random.Range(-1.5f, 1.5f);
        if(VoiceAudio.isPlaying) {
            return;
        }
        base.PlayAgroSound();
    }

    public void SlideForward()
    {
        // Stops any voice that is playing so the attack cry is heard.
        VoiceAudio.Stop();
        AudioClip agro = AgroSounds[Random.Range(0, AgroSounds.Length)];
        VoiceAudio.PlayOneShot(agro);
        CurrentState = SlimeGuyState.SlidingForward;
    }
    public void StopSliding()
    {
        CurrentState = SlimeGuyState.WindingDownSwing;
    }
    public void EndSwing()
    {
        CurrentState = SlimeGuyState.Hunting;
    }
    void TakeASwing()
    {
        CurrentState = SlimeGuyState.WindingUpSwing;
        AnimatorComponent.SetTrigger("Swing");
    }
    // Update is called once per frame
    override protected void Update()
    {
        if (Player.IsDead() || DamageableComponent.IsDead()) {
            AnimatorComponent.SetTrigger("Idle");
            return;
        }
        if( Time.realtimeSinceStartup - TimeAtLastAgroSound > 3.5f ) {
            PlayAgroSound();
        }

        UpdatePlayerVisibility(field_of_view);
        if (CurrentState == SlimeGuyState.Hunting) {
            Vector3 Target = Player.transform.position.Flattened();
            Vector3 CurrentPosition = transform.position.Flattened();
            Vector3 direction = Target - CurrentPosition;
            float distance = direction.magnitude;
            Vector3 directionNormalized = direction / distance;

            // Within 1.5 units the slime stops and turns at about 180 degrees per second, and it
            // swings once it faces the player within about 18 degrees.
            if (distance < 1.5f) {
                MapNavigatorComponent.StopMovement();
                transform.forward = Vector3.RotateTowards(transform.forward, directionNormalized, 3.14f * Time.deltaTime, 1.0f);
                if(Vector3.Dot(transform.forward, directionNormalized) > 0.95f) {
                    TakeASwing();
                }
                return;
            }

            MapNavigatorComponent.SetDestination(Player.transform.position);
            return;
        }
        // While swinging, the enemy does not move
        else if (CurrentState == SlimeGuyState.WindingUpSwing || CurrentState == SlimeGuyState.WindingDownSwing) {
            MapNavigatorComponent.StopMovement();
            return;
        }
        else if (CurrentState == SlimeGuyState.SlidingForward) {
            // While sliding, the navigator hands the body to physics, and the root rigidbody moves
            // at 3.5 units per second along its facing.
            MapNavigatorComponent.SetPhysicsFree();
            // Tests a capsule 1.8 units tall, just ahead of the slime, against layer mask 256; a
            // hit deals 1 damage to the player.
            if(Physics.CheckCapsule(transform.position + transform.forward*0.1f, transform.position + transform.forward * 0.1f + new Vector3(0, 1.8f, 0), NavigationCollider.radius, 256)) {
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.DamageableComponent.TakeDamage(1, null);
                rb.velocity = Vector3.zero;     // Attack once per cycle
            }
            else {
                rb.velocity = transform.forward * 3.5f;
            }
            
        }
    }
}
