/*
 * Runs a fixed turret camera that scans until the player shows up in a cone in front of its eye,
 * then tracks the player with two rotators and fires three-shot bursts while the player stays in a
 * narrower cone. It drops back to scanning after five seconds without that narrow sight.
 * AwareOfPlayer drives the whole cycle. The CameraEyeActual and BulletExitPointActual transforms
 * hold the pose used for sight tests and shooting. They are copied from the animated CameraEye and
 * BulletExitPoint every frame while the camera is unaware, but only when a camera rotation
 * completes while it is aware.
 */
using UnityEngine;

public class GunCamera : DummyEnemy {
    public Transform CameraEye; // Position and direction of camera to use
    public Transform CameraEyeActual; // Position and direction of current camera eye

    public Transform BulletExitPointActual; // Position and direction of current bullet exit point

    // Material applied on death
    public Material DeathMaterial;

    // object prefabs
    public GameObject MuzzleFlash;

    // Sounds
    public AudioClip TurnSound;
    public AudioClip EndOfTravelSound;
    public AudioClip UnawareIdleSound;
    public AudioClip AwareIdleSound;
    public AudioClip NoticeSound;
    public AudioClip DeathSound;
    public AudioSource GunCameraAudio;
    public AudioSource GunCameraAlarm;

    public RotateTowards PivotRotator; // Script for rotating the enemy
    public RotateTowards CameraRotator; // Script for rotating the enemy
    public Renderer GunCameraRenderer;
    public Renderer GreenLightRenderer;
    public Renderer RedLightRenderer;
    public ParticleSystem FlashingLight;
    public ParticleSystem Smoke;
    public ParticleSystem Sparks;
    public ParticleSystem Electricity;
    Animator GunCameraAnimator;
    AnimationStateManager ASM; // Animation State Manager
    Damageable GunCameraDamageable;

    /// <summary>
    /// Counts down to the next idle or aware-idle sound.
    /// </summary>
    float timeUntilNextIdleSound = 0f;
    bool AwareOfPlayer = false;
    const float UnawareIdleTime = 2.5f;
    const float AwareIdleTime = 1.5f;

    /// <summary>
    /// Normalised time in the Scan animation at the moment the player was noticed; it is reapplied
    /// every aware frame to hold that pose.
    /// </summary>
    float IdleAnimPauseTime = 0f;
    /// <summary>
    /// Despite its name, this counts down to the next shot; a shot fires once it drops below zero.
    /// </summary>
    float TimeSinceLastShot = 0.5f;
    float TimeSinceLastSeen = 0f;
    /// <summary>
    /// Position within the current three-shot burst: 0, 1 or 2.
    /// </summary>
    int ShotsTaken = 0;

    void Start() {
        GenerateUniqueID();
        GunCameraAnimator = GetComponent<Animator>();
        ASM = GetComponent<AnimationStateManager>();
        GunCameraDamageable = GetComponent<Damageable>();
        // Each camera starts at a random point in its scan cycle.
        ASM.SetAnimationState("Scan", UnityEngine.Random.value);
        GunCameraDamageable.OnDeathHandler += OnDeath;
        // Also re-syncs the Actual transforms each time the camera rotator finishes a turn. This
        // matters while aware, because LateUpdate stops syncing them then.
        CameraRotator.OnCompleteRotation += UpdateActual;

        // Destroy ourselves if we are in the spawn room
        if (Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.IsInsideSpawnRoom(transform.position)) {
            Destroy(gameObject);
        }

        // The first idle sound comes after a random delay in [0, 2.5) seconds.
        timeUntilNextIdleSound = UnityEngine.Random.value * UnawareIdleTime;
        UpdateActual();

        GreenLightRenderer.enabled = true;
        RedLightRenderer.enabled = false;

        if (Singleton<GlobalGameInfo>.Instance.Map != null) {
            Singleton<GlobalGameInfo>.Instance.Map.BonusEnemies.Add(GunCameraDamageable);
        }
    }

    /// <summary>
    /// Copies the animated eye and muzzle pose into the transforms that sight checks and TakeShot
    /// read.
    /// </summary>
    void UpdateActual() {
        CameraEyeActual.position = CameraEye.position;
        CameraEyeActual.rotation = CameraEye.rotation;

        BulletExitPointActual.position = BulletExitPoint.position;
        BulletExitPointActual.rotation = BulletExitPoint.rotation;
    }

    void LateUpdate() {
        if (!AwareOfPlayer) {
            UpdateActual();
        }
    }

    void Update() {
        if (Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.IsDead()) {
            return;
        }

        // Check whether the player has been noticed
        if (!AwareOfPlayer && CheckIfPlayerIsVisible(-0.75f)) {
            AwareOfPlayer = true;
            PlayAlertSoundAndResetTime();
            // Freezes the scan animation at its current point instead of letting it keep sweeping
            // while the rotators track the player.
            IdleAnimPauseTime = ASM.GetNormalisedTime();
            PivotRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            CameraRotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
            TimeSinceLastSeen = 0f;
        }

        if (AwareOfPlayer) {
            // Flash the light
            if (Mathf.RoundToInt(Time.realtimeSinceStartup * 4.5f) % 2 == 0) {
                GreenLightRenderer.enabled = true;
                RedLightRenderer.enabled = false;
            } else {
                GreenLightRenderer.enabled = false;
                RedLightRenderer.enabled = true;
            }

            ASM.SetAnimationState("Scan", IdleAnimPauseTime);

            PivotRotator.AssignTarget(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position);
            CameraRotator.AssignTarget(Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position);

            // Firing needs the player within about 11.5 degrees of the eye (acos 0.98). Outside
            // that, the player counts as unseen, even inside the wider notice cone.
            if (CheckIfPlayerIsVisible(-0.98f)) {
                // Update the time until the next shot
                TimeSinceLastShot -= Time.deltaTime;
                TimeSinceLastSeen = 0f;
                if (TimeSinceLastShot < 0f) {
                    TakeShot();
                    // Trace from 0: shot one sets the count to 1 with a 0.075 s wait; shot two
                    // sets 2 with 0.075 s. Shot three wraps the count to 0 and waits 1.5 s.
                    ShotsTaken++;
                    if (ShotsTaken >= 3) {
                        ShotsTaken = 0;
                    }
                    if (ShotsTaken == 0) {
                        TimeSinceLastShot = AwareIdleTime;
                    } else {
                        TimeSinceLastShot = 0.075f;
                    }
                }
            } else {
                // Losing narrow sight restarts the burst and delays the next shot by the full 1.5
                // s.
                ShotsTaken = 0;
                TimeSinceLastShot = AwareIdleTime;
                TimeSinceLastSeen += Time.deltaTime;
                // After more than 5 s of continuous lost sight, the rotators relax and the lights
                // return to steady green.
                if (TimeSinceLastSeen > 5f) {
                    AwareOfPlayer = false;
                    PivotRotator.CurrentRotationMode = RotateTowards.RotatorMode.Relax;
                    CameraRotator.CurrentRotationMode = RotateTowards.RotatorMode.Relax;
                    TimeSinceLastSeen = 0f;
                    GreenLightRenderer.enabled = true;
                    RedLightRenderer.enabled = false;
                }
            }
        }

        // Idle sounds run whether or not the camera is aware; only their clip and interval change.
        timeUntilNextIdleSound -= Time.deltaTime;
        if (timeUntilNextIdleSound < 0f) {
            PlayIdleSoundAndResetTime();
        }
    }

    /// <summary>
    /// Aims straight at the player's current position from BulletExitPointActual, with no leading
    /// and no check for allies in the way, and fires one bullet.
    /// </summary>
    void TakeShot() {
        GunCameraAnimator.SetTrigger("Fire");

        float bulletSpeed = GetDifficultyBulletSpeedModifier();

        if (Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler) {
            bulletSpeed *= 1.4f; // Faster bullets in Old Schooler mode
        }

        // Direction from the bullet exit point towards the player
        Vector3 targetDirection = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position - BulletExitPointActual.position;

        if (MuzzleFlash != null) {
            GameObject muzzleFlash = Object.Instantiate(MuzzleFlash);
            muzzleFlash.transform.position = BulletExitPointActual.position;
            muzzleFlash.transform.rotation = BulletExitPointActual.rotation;
        }

        GameObject newBullet = Instantiate(BulletObject);
        newBullet.transform.position = BulletExitPointActual.position;

        // Point new bullet into the target direction
        newBullet.transform.forward = targetDirection.normalized;

        // Get the rigidbody and set its velocity
        Rigidbody newBulletRigidbody = newBullet.GetComponent<Rigidbody>();
        BulletController newBulletController = newBullet.GetComponent<BulletController>();

        newBulletController.Owner = GunCameraDamageable;

        // Each axis of the unit direction gets a random offset in [-MissFactor, MissFactor). The
        // result is scaled by BulletSpeed and the difficulty and mutator modifier; the Old
        // Schooler mutator adds a factor of 1.4.
        newBulletRigidbody.velocity = (targetDirection.normalized + new Vector3(Random.value * MissFactor * 2 - MissFactor, Random.value * MissFactor * 2 - MissFactor, Random.value * MissFactor * 2 - MissFactor)) * BulletSpeed * bulletSpeed;

    }

    void OnDeath() {
        PlayDeathSound();
        GunCameraAnimator.SetTrigger("Die");
        GreenLightRenderer.enabled = true;
        RedLightRenderer.enabled = false;
        GunCameraRenderer.material = DeathMaterial;
        GreenLightRenderer.material = DeathMaterial;
        FlashingLight.Stop();
        Smoke.Play();
        Sparks.Play();
        Electricity.Play();
        // Removing both rotators and this component ends tracking and Update. The GameObject stays
        // in place with the death material and effects.
        Destroy(PivotRotator);
        Destroy(CameraRotator);
        Destroy(this);
    }

    /// <summary>
    /// The ray is cast from the player toward the eye, only against the four listed layers. The
    /// player counts as visible only when the first hit is this camera's own GameObject.
    /// </summary>
    bool CheckIfPlayerIsVisible(float fov_as_dot) {
        Vector3 playerPosition = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.transform.position;
        // Get the direction towards the player
        Vector3 dir = CameraEyeActual.position - playerPosition;
        dir.Normalize();
        // The dot of the player-to-eye direction with the eye's forward is near -1 when the player
        // is straight ahead, so values above the threshold fail.
        if (Vector3.Dot(dir, CameraEyeActual.forward) > fov_as_dot) { return false; }
        Ray ray = new Ray(playerPosition, dir);
        RaycastHit rayHit;
        int raycast_ignore = (1 << LayerMask.NameToLayer("MapPathSolid")) |
                             (1 << LayerMask.NameToLayer("MapPathInvisible")) |
                             (1 << LayerMask.NameToLayer("SightBlocker")) |
                             (1 << LayerMask.NameToLayer("NavigationCollider"));

        float distToPlayer = 2000;

        if (Physics.Raycast(ray, out rayHit, distToPlayer, raycast_ignore)) {
            if (rayHit.transform.gameObject == this.gameObject) {
                return true;
            }
        }

        return false;
    }

    void PlayIdleSoundAndResetTime() {
        if (AwareOfPlayer) {
            PlayAwareIdleSound();
            // While aware, the aware-idle clip repeats every 1.5 s; otherwise the unaware branch
            // runs every 2.5 s.
            timeUntilNextIdleSound = AwareIdleTime;
        } else {
            PlayUnawareIdleSound();
            timeUntilNextIdleSound = UnawareIdleTime;
        }
    }

    void PlayAlertSoundAndResetTime() {
        PlayAlertSound();
        // Noticing the player pushes the next idle sound 1.5 s past the alarm.
        timeUntilNextIdleSound = AwareIdleTime;
    }

    public void PlayTurnSound() {
        GunCameraAudio.Stop();
        GunCameraAudio.PlayOneShot(TurnSound);
    }

    public void PlayEndOfTravelSound() {
        GunCameraAudio.Stop();
        GunCameraAudio.PlayOneShot(EndOfTravelSound);
    }

    private void PlayAlertSound() {
        GunCameraAlarm.Stop();
        GunCameraAlarm.PlayOneShot(NoticeSound);
    }

    private void PlayDeathSound() {
        GunCameraAlarm.Stop();
        GunCameraAlarm.PlayOneShot(DeathSound);
    }

    private void PlayAwareIdleSound() {
        // Unlike the alert and death sounds, this clip plays without stopping the alarm source
        // first.
        GunCameraAlarm.PlayOneShot(AwareIdleSound);
    }

    private void PlayUnawareIdleSound() {

    }
}
