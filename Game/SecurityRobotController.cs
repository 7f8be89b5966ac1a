/*
 * Controls a tracked turret robot that sweeps its turret at random speeds while idle and, once it
 * sees the player or takes damage, chases the player while aiming and firing. Start hooks the
 * damage and death callbacks on the Damageable component. OnDamage forces awareness and a minimum
 * reaction delay. OnDeath scatters physics gibs, spawns drops, removes the robot from the map's
 * enemy list and destroys it. Update scrolls the track texture with forward motion, yaws the
 * turret base and pitches the gun within fixed elevation limits.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecurityRobotController : EnemyController
{
    public GameObject TurretBase;
    public GameObject TurretGun;
    /// <summary>
    /// Each entry pairs a gib prefab with the transform that sets its spawn position and rotation
    /// on death.
    /// </summary>
    public RobotGib[] RobotGibs;
    public ParticleSystem Electricity;
    public Renderer[] TracksRenderers;
    private float TurretRotationSpeed;  // Radians per second
    /// <summary>
    /// Counts down to choosing a new random sweep speed, which happens every 1 to 4 seconds.
    /// </summary>
    private float TimeUntilNextRotationChange;
    protected float TimeUntilNextIdleSound = 2.0f;

    [System.Serializable]
    public class RobotGib
    {
        public Transform SpawnTransform;
        public GameObject GibObject;
    }

    private Vector3 PreviousPosition;

    // Use this for initialization
	override protected void Start ()
    {
        GenerateUniqueID();
        GameObject PlayerControllerObject = GameObject.FindGameObjectWithTag("Player");
        Player = PlayerControllerObject.GetComponentInParent<PlayerController>();
        DamageableComponent = GetComponent<Damageable>();
        DamageableComponent.OnDeathHandler += OnDeath;
        DamageableComponent.OnDamageHandler += OnDamage;
        DamageableComponent.OnDeathHandler += UpdateDeathStats;
        MapNavigatorComponent = GetComponent<MapNavigator>();
        TimeUntilReaction = InitialReactionTime;
        TimeUntilNextIdleSound = 2.0f + Random.value;
        TimeUntilNextRotationChange = Random.value * 3.0f;
    }

    /// <summary>
    /// Alerts nearby enemies, then launches each gib at a random speed of up to 2 units/s sideways
    /// and 0 to 4 upward, spinning up to 5 rad/s on each axis. Gibs are parented to the robot's
    /// parent, so destroying the robot does not take them with it.
    /// </summary>
    void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        foreach (RobotGib Gib in RobotGibs)
        {
            GameObject GibbedObject = Instantiate(Gib.GibObject);
            GibbedObject.transform.position = Gib.SpawnTransform.position;
            GibbedObject.transform.rotation = Gib.SpawnTransform.rotation;
            GibbedObject.transform.parent = transform.parent;
            Rigidbody GibbedObjectRigidbody = GibbedObject.GetComponent<Rigidbody>();
            GibbedObjectRigidbody.velocity = new Vector3(Random.value * 4.0f - 2.0f, Random.value * 4.0f, Random.value * 4.0f - 2.0f);
            GibbedObjectRigidbody.angularVelocity = new Vector3(Random.value * 10.0f - 5.0f, Random.value * 10.0f - 5.0f, Random.value * 10.0f - 5.0f);
        }
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position);
        Singleton<GlobalGameInfo>.Instance.Map.Enemies.Remove(gameObject.GetComponent<Damageable>());
        Destroy(gameObject);
    }
    /// <summary>
    /// A hit makes the robot aware even when it cannot see the player. The aggro voice plays only
    /// on the hit that first makes it aware.
    /// </summary>
    private void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        if (IsAwareOfPlayer == false)
        {
            AudioClip agro = AgroSounds[Random.Range(0, AgroSounds.Length)];
            VoiceAudio.PlayOneShot(agro);
        }
        IsAwareOfPlayer = true;
        transform.Rotate(0, 10.0f, 0);
        Electricity.Play();
        // A pending delay shorter than 0.5 s is raised to 0.5 s, so a hit postpones return fire;
        // longer delays are left as they are.
        if(TimeUntilReaction < 0.5f) {
            TimeUntilReaction = 0.5f;       // Forces reaction delay for being struck
        }
    }

    // Update is called once per frame
    override protected void Update()
    {
        if( Player.IsDead() || DamageableComponent.IsDead()) {
            MapNavigatorComponent.StopMovement();
            return;
        }

        // Signed forward displacement: the length of the movement times the cosine to the facing.
        // It is negative when reversing, so the tread texture scrolls backward, and zero when
        // standing still.
        Vector3 DisplacementVector = transform.position - PreviousPosition;
        float Displacement = DisplacementVector.magnitude * Vector3.Dot(DisplacementVector.normalized, transform.forward);
        PreviousPosition = transform.position;

        foreach(Renderer TracksRenderer in TracksRenderers)
        {
            // Only the second material of each track renderer scrolls; renderers with a single
            // material are skipped.
            if( TracksRenderer.materials.Length > 1 )
            {
                TracksRenderer.materials[1].mainTextureOffset += new Vector2(0, Displacement);
            }
        }

        if (IsAwareOfPlayer == false) {
            TimeUntilReaction = ReactionTime * reactionModifier;
        }

        // Voice lines play every 2 seconds, but only while aware, because the timer is decremented
        // only in the aware branch at the end of Update.
        if(TimeUntilNextIdleSound < 0) {
            // Aggravated, angry sounds
            TimeUntilNextIdleSound = 2.0f;
            if (IsAwareOfPlayer) {
                // These are very, very loud, and are constantly going off
                AudioClip clip = IdleSounds[Random.Range(0, IdleSounds.Length)];
                VoiceAudio.PlayOneShot(clip);
            }
        }

        TimeUntilNextShot -= Time.deltaTime;
        // Unit vector from the gun to the player; the 0.99 firing check below allows about 8
        // degrees of misalignment.
        Vector3 direction = (Player.transform.position - TurretGun.transform.position).normalized;

        UpdatePlayerVisibility(field_of_view);

        if (IsAwareOfPlayer == false && PlayerIsCurrentlyVisible == true)
        {
            AlertAllWithinRange(7.5f);
            AlertAllWithinVisibleRange();
            IsAwareOfPlayer = true;
            LastKnownPlayerPosition = Player.transform.position;
        }

        if(IsAwareOfPlayer && PlayerIsCurrentlyVisible) {
            field_of_view = 1.0f;           // Grim, resolute focus
            LastKnownPlayerPosition = Player.transform.position;

            TimeUntilReaction -= Time.deltaTime;

            if (TimeUntilNextShot < 0 && (TimeUntilReaction < 0) && Vector3.Dot(TurretGun.transform.forward, direction) > 0.99f) {
                TakeShot();
            }

            // The base turns toward the player at up to 200 degrees per second. Its local y
            // component is then zeroed, so it only yaws about its own up axis.
            var idealTurretBaseForward = Vector3.RotateTowards(TurretBase.transform.forward, direction, 200.0f * Mathf.Deg2Rad * Time.deltaTime, 0);
            var localTurretBaseForward = TurretBase.transform.InverseTransformDirection(idealTurretBaseForward);
            localTurretBaseForward.y = 0;
            idealTurretBaseForward = TurretBase.transform.TransformDirection(localTurretBaseForward);
            TurretBase.transform.forward = idealTurretBaseForward;

            var idealGunForward = Vector3.RotateTowards(TurretGun.transform.forward, direction, 200.0f * Mathf.Deg2Rad * Time.deltaTime, 0);
            // If the base still faces more than 60 degrees away, the gun turns back toward the
            // base's forward at 100 degrees per second instead of pitching at the player.
            if(Vector3.Dot(TurretBase.transform.forward, direction) < 0.5f) {
                idealGunForward = Vector3.RotateTowards(TurretGun.transform.forward, TurretBase.transform.forward, 100.0f * Mathf.Deg2Rad * Time.deltaTime, 0);
            }
            var localGunForward = TurretGun.transform.InverseTransformDirection(idealGunForward);
            localGunForward.x = 0;
            // In the gun's local frame, x is zeroed so the gun only pitches, and y is clamped to
            // between -0.2 and 0.4 while z is scaled by the same ratio. For example y 0.6, z 0.8
            // becomes y 0.4, z 1.2, which after normalizing points about 18 degrees up instead of
            // 37.
            if(localGunForward.y > 0.4f) {
                float ForwardRadiusModifier = localGunForward.y / 0.4f;
                localGunForward.y = 0.4f;
                localGunForward.z *= ForwardRadiusModifier;
            }
            if(localGunForward.y < -0.2f) {
                float ForwardRadiusModifier = localGunForward.y / -0.2f;
                localGunForward.y = -0.2f;
                localGunForward.z *= ForwardRadiusModifier;
            }

            localGunForward.Normalize();
            idealGunForward = TurretGun.transform.TransformDirection(localGunForward);
            TurretGun.transform.forward = idealGunForward;
        }
        else if (IsAwareOfPlayer) {    // Assume the player escaped
            TimeUntilReaction = ReactionTime * reactionModifier;
            // After losing sight, the reaction delay is reset so reacquiring the player means
            // waiting again, and the base yaw and gun pitch ease back to zero at 100 degrees per
            // second.
            TurretBase.transform.localEulerAngles = new Vector3(0, Mathf.MoveTowardsAngle(TurretBase.transform.localEulerAngles.y, 0, Time.deltaTime * 100.0f), 0);
            TurretGun.transform.localEulerAngles = new Vector3(Mathf.MoveTowardsAngle(TurretGun.transform.localEulerAngles.x, 0, Time.deltaTime * 100.0f), 0, 0);
        }
        else {      // No known player
            TurretBase.transform.Rotate(new Vector3(0,TurretRotationSpeed * Time.deltaTime,0));
        }

        TimeUntilNextRotationChange -= Time.deltaTime;
        if (TimeUntilNextRotationChange < 0)
        {
            TimeUntilNextRotationChange = Random.value * 3.0f + 1.0f;
            // The idle sweep speed is drawn between -100 and 100, so the sweep direction can also
            // reverse.
            TurretRotationSpeed = Random.value * 200.0f - 100.0f;
        }

        // Security robot is the most motile thing
        if (IsAwareOfPlayer)
        {
            TimeUntilNextIdleSound -= Time.deltaTime;
            // While aware, the robot chases the player's live position, even when the player is
            // out of sight.
            MapNavigatorComponent.SetDestination(Player.transform.position);
            return;
        }
    }
}
