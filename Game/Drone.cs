/*
 * A hovering drone enemy on the EnemyController base. While alive it drifts to random heights
 * above the map, spins idly until it notices the player, and bobs its HoverSection. On death it
 * becomes a physics wreck that can be grabbed, and it spawns drops.
 */
using UnityEngine;

public class Drone : EnemyController

{
    public float MaxHeight = 1.5f;
    public GameObject HoverSection;
    public GameObject DeadDrone;
    private float TargetHeight;
    private float RotationSpeed;
    private float TimeUntilNextHeightChange;
    private float TimeUntilNextRotationChange;
    private float MapHeight;
    private float TimeSinceStart;
    private MapNavigator MapNav;
    private bool Died;



    protected override void Start()
    {
        // MapNav is fetched before base.Start so it is set before any base setup runs.
        MapNav = GetComponent<MapNavigator>();
        base.Start();
        // DamageableComponent is used after base.Start, which is where it must be assigned.
        DamageableComponent.OnDeathHandler += OnDeath;
        // Randomised first timers and bob phase keep drones spawned together from moving in step.
        TimeUntilNextHeightChange = Random.value * 1 + 2;
        TimeUntilNextRotationChange = Random.value * 3;
        TimeSinceStart = Random.value * 2;
        MapHeight = Singleton<GlobalGameInfo>.Instance.Map.transform.position.y;
        // Starts one unit above the map until the first height change.
        TargetHeight = MapHeight + 1;
    }

    private void OnDeath()
    {
        AlertAllWithinRange(7.5f);
        AlertAllWithinVisibleRange();
        var deadDrone = Instantiate(DeadDrone);
        deadDrone.transform.position = HoverSection.transform.position;
        deadDrone.transform.rotation = HoverSection.transform.rotation;
        // The wreck model is parented to the drone, so it falls with the freed rigidbody.
        deadDrone.transform.parent = transform;
        var rb = GetComponent<Rigidbody>();
        rb.useGravity = true;
        // Gravity and unfrozen rotation let the body tumble as a physics object once hovering
        // stops.
        rb.constraints = RigidbodyConstraints.None;
        Destroy(HoverSection);
        Destroy(gameObject.GetComponent<SphereCollider>());
        Destroy(gameObject.GetComponent<MapNavigator>());
        gameObject.AddComponent<Grabbable>();
        SetIDAsSeed();
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(DropChanceModifier, NumberOfDrops, transform.position, false);
        // The loop below only reaches direct children, not deeper descendants.
        transform.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
        foreach (Transform b in transform)
        {
            b.gameObject.layer = LayerMask.NameToLayer("EnemyCollider");
        }
    }

    protected override void Update()
    {
        // After death the wreck is left to physics. Skipping base.Update and the hover code stops
        // it being steered.
        if (DamageableComponent.IsDead())
        {
            return;
        }
        base.Update();
        TimeUntilNextHeightChange -= Time.deltaTime;
        if (TimeUntilNextHeightChange < 0)
        {
            TimeUntilNextHeightChange = Random.value * 3 + 1;
            // New target lies between MapHeight+0.1 and MapHeight+MaxHeight+0.1, e.g. 0.1 to 1.6
            // above the map with the default 1.5.
            TargetHeight = MapHeight + Random.value * MaxHeight + 0.1f;
        }
        // Moves only vertically, by at most one unit per second toward TargetHeight, and is passed
        // to Translate as a delta.
        this.transform.Translate(Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, TargetHeight, transform.position.z), Time.deltaTime)-transform.position);

        TimeUntilNextRotationChange -= Time.deltaTime;
        if (TimeUntilNextRotationChange < 0)
        {
            TimeUntilNextRotationChange = Random.value * 3 + 1;
            // Idle spin rate between -70 and 70 degrees per second, re-rolled every 1 to 4
            // seconds.
            RotationSpeed = Random.value * 140 - 70;
        }
        if (!IsAwareOfPlayer)
        {
            transform.Rotate(new Vector3(0, RotationSpeed * Time.deltaTime, 0));
        }
        // While the player is visible, the navigator is told not to rotate the drone, leaving
        // facing to other code.
        if (PlayerIsCurrentlyVisible)
        {
            MapNav.NoRotation = true;
        }
        else
        {
            MapNav.NoRotation = false;
        }

        TimeSinceStart += Time.deltaTime;
        // Bob of ±0.2 units plus ±5 degree tilts at different frequencies, so the wobble does not
        // repeat in a short, plain cycle.
        HoverSection.transform.localPosition = new Vector3(0, Mathf.Cos(TimeSinceStart * 4) * 0.2f, 0);
        HoverSection.transform.localEulerAngles = new Vector3(Mathf.Cos(TimeSinceStart*4.29f) * 5, Mathf.Cos(TimeSinceStart * 3.53f) * 5, 0);
      

    }

}
