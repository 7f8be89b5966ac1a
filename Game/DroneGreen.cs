/*
 * A kamikaze drone enemy. It chases and turns toward the player. Within 1.5 units it plays a
 * blowup sound, spins faster and faster for two seconds, then damages itself, and on death it
 * swaps in a wreck object, spawns drops and deactivates. Like Drone, it hovers at random heights,
 * spins idly when unaware and bobs its HoverSection. Its Update handles sight, turning and sounds
 * itself rather than calling base.Update.
 */
using UnityEngine;

public class DroneGreen : EnemyController

{
    public float MaxHeight = 1.5f;

    public GameObject HoverSection;
    public GameObject DeadDrone;
    public AudioClip BlowupSound;


    private float TargetHeight;
    private float RotationSpeed;
    private float TimeUntilNextHeightChange;
    private float TimeUntilNextRotationChange;
    private float MapHeight;
    private bool GoingToBlowup = false;
    private float BlowupTime = 0;
    private float TimeUntilNextIdleSound = 0;
    private float SpinSpeed;
    private float TimeSinceStart;
    private MapNavigator MapNav;
    private bool Died;



    protected override void Start()
    {
      
        // A random first delay keeps idle sounds of several drones from playing together.
        TimeUntilNextIdleSound = Random.value * 2;
        MapNav = GetComponent<MapNavigator>();
        base.Start();
        // Both handlers rely on DamageableComponent being assigned by base.Start above.
        DamageableComponent.OnDeathHandler += OnDeath;
        DamageableComponent.OnDamageHandler += OnDamage;
        TimeUntilNextHeightChange = Random.value * 1 + 2;
        TimeUntilNextRotationChange = Random.value * 3;
        TimeSinceStart = Random.value * 2;
        MapHeight = Singleton<GlobalGameInfo>.Instance.Map.transform.position.y;
        TargetHeight = MapHeight + 1;
    }

    private void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        var deadDrone = Instantiate(DeadDrone);
        deadDrone.transform.position = HoverSection.transform.position;
        deadDrone.transform.rotation = HoverSection.transform.rotation;
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);
        // The object is deactivated rather than destroyed. The separately instantiated wreck stays
        // in its place.
        gameObject.SetActive(false);
    }

    private void OnDamage()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        // Any hit makes the drone aware, even if it never saw the player.
        IsAwareOfPlayer = true;
    }

    protected override void Update()
    {
        // Stops all movement and sound once either side is dead.
        if (Player.IsDead() || DamageableComponent.IsDead())
        {
            return;
        }
        // After the blowup starts, sight, chasing and idle sounds all stop and only the spin-up
        // runs.
        if (!GoingToBlowup)
        {
            UpdatePlayerVisibility(field_of_view);

            if (PlayerIsCurrentlyVisible)
            {
                MakeAwareOfPlayer();
                LastKnownPlayerPosition = Player.transform.position;
                Vector3 playerPos = LastKnownPlayerPosition;
                playerPos.y = transform.position.y;
                Vector3 d = (playerPos - transform.position).normalized;
                // Turn rate grows as the player moves off the nose: facing them (dot 1) 100 deg/s,
                // side-on (dot 0) 1000, directly behind (dot -1) 1900.
                var scale_Speed = 1000 - (900 * Vector3.Dot(transform.forward, d));
                // This is true when the player lies on the left half, so the turn is made
                // negative, i.e. to the left.
                if (Vector3.Dot(transform.right, d) < Vector3.Dot(-transform.right, d))
                {
                    scale_Speed = -scale_Speed;
                }
                transform.Rotate(new Vector3(0, scale_Speed * Time.deltaTime, 0));


                // While aware, TimeUntilReaction is restored to ReactionTime a few lines below on
                // every frame.
                TimeUntilReaction -= Time.deltaTime;
                // The trigger distance is measured in 3D, including height, unlike the flattened
                // turning direction.
                if ((Player.transform.position - transform.position).magnitude < 1.5f)
                {
                    VoiceAudio.PlayOneShot(BlowupSound);
                    GoingToBlowup = true;
                }
            }
            else
            {
                // The cooldown keeps falling while the player is out of sight. Tracking the last
                // known position lasts only while it is above zero.
                SuppressingFireCoolDown -= Time.deltaTime;
                if (SuppressingFireCoolDown > 0 && IsAwareOfPlayer)
                {
                    Vector3 playerPos = LastKnownPlayerPosition;
                    playerPos.y = transform.position.y;
                    Vector3 d = (playerPos - transform.position).normalized;
                    // Slower search turn: 0.5 deg/s when already facing the last known position,
                    // up to 1000.5 when it is behind.
                    var scale_Speed = 500.5f - (500 * Vector3.Dot(transform.forward, d));
                    if (Vector3.Dot(transform.right, d) < Vector3.Dot(-transform.right, d))
                    {
                        scale_Speed = -scale_Speed;
                    }
                    transform.Rotate(new Vector3(0, scale_Speed * Time.deltaTime, 0));
                }
            }

            if (IsAwareOfPlayer)
            {
                TimeUntilReaction = ReactionTime;
            }

            if (IsAwareOfPlayer)
            {
                TimeUntilNextIdleSound -= Time.deltaTime;
            }
            else
            {
                // Unaware, the timer runs at 75% speed, so idle sounds come about every 2.67 s
                // instead of 2 s.
                TimeUntilNextIdleSound -= Time.deltaTime * 0.75f;
            }


            if (TimeUntilNextIdleSound < 0)
            {
                TimeUntilNextIdleSound = 2f;
                if (IsAwareOfPlayer)
                {
                    // Random.Range with int bounds excludes the upper bound, so any index is valid
                    // for a non-empty array.
                    var clip = AngryIdleSounds[Random.Range(0, AngryIdleSounds.Length)];
                    VoiceAudio.PlayOneShot(clip);
                }
                else
                {
                    var clip = IdleSounds[Random.Range(0, IdleSounds.Length)];
                    VoiceAudio.PlayOneShot(clip);
                }
            }

            if (PlayerWentOutOfSight())
            {
                // A fresh search period starts each time sight of the player is lost.
                SuppressingFireCoolDown = GenerateRandomAggroTime();
            }
            if (IsAwareOfPlayer)
            {
                // Chases the player's true position, not LastKnownPlayerPosition, for as long as
                // it is aware.
                MapNavigatorComponent.SetDestination(Player.transform.position);
            }
        }
        else
        {
            MapNav.SmoothMovementSpeed = false;
            BlowupTime += Time.deltaTime;
            // The spin rate rises by 700 deg/s each second, so it reaches about 1400 deg/s when
            // the two seconds run out.
            SpinSpeed += Time.deltaTime * 700;
            transform.Rotate(new Vector3(0, SpinSpeed * Time.deltaTime, 0));
            if (BlowupTime > 2)
            {
                // Applied every frame after two seconds. The death check at the top of Update ends
                // the loop once the drone counts as dead.
                DamageableComponent.TakeDamage(99, null, null, false);
            }
        }

        
        // The hover, idle spin and bob below run in both normal and blowup states.
        TimeUntilNextHeightChange -= Time.deltaTime;
        if (TimeUntilNextHeightChange < 0)
        {
            TimeUntilNextHeightChange = Random.value * 3 + 1;
            TargetHeight = MapHeight + Random.value * MaxHeight + 0.1f;
        }
        this.transform.Translate(Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, TargetHeight, transform.position.z), Time.deltaTime) - transform.position);

        TimeUntilNextRotationChange -= Time.deltaTime;
        if (TimeUntilNextRotationChange < 0)
        {
            TimeUntilNextRotationChange = Random.value * 3 + 1;
            RotationSpeed = Random.value * 140 - 70;
        }
        if (!IsAwareOfPlayer)
        {
            transform.Rotate(new Vector3(0, RotationSpeed * Time.deltaTime, 0));
        }
        if (PlayerIsCurrentlyVisible)
        {
            MapNav.NoRotation = true;
        }
        else
        {
            MapNav.NoRotation = false;
        }

        TimeSinceStart += Time.deltaTime;
        HoverSection.transform.localPosition = new Vector3(0, Mathf.Cos(TimeSinceStart * 4) * 0.2f, 0);
        HoverSection.transform.localEulerAngles = new Vector3(Mathf.Cos(TimeSinceStart * 4.29f) * 5, Mathf.Cos(TimeSinceStart * 3.53f) * 5, 0);


    }

}
