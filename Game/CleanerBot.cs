/*
 * Drives a wandering robot enemy through three movement phases: drive forward until a box check in
 * front of it hits something, reverse for about a second, then slow to a stop and turn to a random
 * heading before driving forward again. Update runs the phase logic each frame, steering the
 * Rigidbody by setting its velocity and the transform by rotating it. The commanded speed is
 * carried between frames in PrevSpeed so that speed changes ramp at a fixed acceleration. The
 * Damageable's death event plays the death animation and sounds, and the speaker adds idle
 * chatter.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CleanerBot : DummyEnemy
{
    public BoxCollider ScannerBox;

    public GameObject BrokenSelf;

    public AudioSource SpeakerAudio;

    public AudioSource CleanerAudio;

    public AudioClip[] BumpSounds;

    public AudioClip SpeakerDeath;

    public AudioClip CleanerDeath;
    
    private enum Phases
    {
        MovingForward,
        MovingBack,
        Turning
    }

    private void Start()
    {
        MovementPhase = Phases.MovingForward;
        CleanerRB = GetComponent<Rigidbody>();
        CleanerBotDamageable = GetComponent<Damageable>();
        CleanerBotAnimator = GetComponent<Animator>();

        CleanerBotDamageable.OnDeathHandler += OnDeath;
        
        DesiredHeading = transform.rotation.eulerAngles.y;

        CurrentTurnSpeed = 0.0f;
        PrevSpeed = 0.0f;

        // Layers that the forward box check tests against; the value is used as given.
        LaserLayerMask = 1699073;

        TimeInPhase = 0.0f;
        
        // The first idle line comes 5 to 8 seconds after spawning, counted only while turning.
        ResetIdleSoundTime();
        // Starting far above the 5 second throttle lets the first bump sound play at once.
        timeSinceLastBumpSound = 100.0f;
        
        // The bot joins the map's BonusEnemies only when a map exists, so a bot placed outside a
        // map still runs.
        if (Singleton<GlobalGameInfo>.Instance.Map != null)
        {
            Singleton<GlobalGameInfo>.Instance.Map.BonusEnemies.Add(CleanerBotDamageable);
        }
    }
    
    
    void ResetIdleSoundTime()
    {
        // Gives a random wait in the range 5 to 8 seconds.
        timeUntilNextIdleSound = 5.0f + Random.value * 3.0f;
    }
    
    
    void PlayIdleSound()
    {
        SpeakerAudio.PlayOneShot(IdleSounds[Random.Range(0, IdleSounds.Length)]);
        ResetIdleSoundTime();
    }
    
    
    void PlayBumpSound()
    {
        // Bump sounds are throttled to at most one every 5 seconds.
        if (timeSinceLastBumpSound < 5.0f)
        {
            return;
        }
        
        // Stopping first cuts off any idle line so the bump sound is not layered over it.
        SpeakerAudio.Stop();
        SpeakerAudio.PlayOneShot(BumpSounds[Random.Range(0, BumpSounds.Length)]);
        // Pushing the idle timer back keeps an idle line from following straight after the bump.
        ResetIdleSoundTime();
        timeSinceLastBumpSound = 0.0f;
    }
    
    
    void PlayDeathSound()
    {
        SpeakerAudio.Stop();
        SpeakerAudio.PlayOneShot(SpeakerDeath);
        CleanerAudio.Stop();
        // Turning off looping keeps the cleaner source from restarting its clip after death.
        CleanerAudio.loop = false;
        CleanerAudio.PlayOneShot(CleanerDeath);
        
        ResetIdleSoundTime();
    }

    void Explode()
    {
        GameObject burstCleaner = Instantiate(BrokenSelf);
        burstCleaner.transform.position = transform.position;
        burstCleaner.transform.rotation = transform.rotation;
        // Position and rotation are set before the parent, and scale after it, so the broken copy
        // ends up with the same pose and local scale as this bot under the same parent.
        burstCleaner.transform.parent = transform.parent;
        burstCleaner.transform.localScale = transform.localScale;

        Destroy(gameObject);
    }

    void OnDeath()
    {
        CleanerBotAnimator.SetTrigger("Die");

        PlayDeathSound();
    }

    private float GetSignedSpeed()
    {
        // Takes the size of last frame's commanded speed and the sign of the real velocity along
        // forward; if physics has pushed the bot the other way, the ramp starts from the opposite
        // sign. Zero velocity counts as forward.
        return Mathf.Abs(PrevSpeed) * Mathf.Sign(Vector3.Dot(CleanerRB.velocity, transform.forward));
    }

    private void Update()
    {
        TimeInPhase += Time.deltaTime;
        
        float currentSpeed = 0.0f;

        if (MovementPhase == Phases.MovingForward)
        {
            CurrentTurnSpeed = 0.0f;

            // Ramps toward 1.0 at 2 units per second squared, so from rest full speed takes 0.5 s.
            currentSpeed = Mathf.MoveTowards(GetSignedSpeed(), MoveForwardSpeed, Time.deltaTime * Acceleration);
            
            CleanerRB.velocity = transform.forward * currentSpeed;
        }
        else if (MovementPhase == Phases.MovingBack)
        {
            CurrentTurnSpeed = 0.0f;

            // Ramps toward -1.65; coming from +1.0 it loses 2 units per second, so it reaches only
            // about -1.0 when the phase ends after 1 s.
            currentSpeed = Mathf.MoveTowards(GetSignedSpeed(), MoveBackSpeed, Time.deltaTime * Acceleration);
            
            CleanerRB.velocity = transform.forward * currentSpeed;
        }
        else if (MovementPhase == Phases.Turning)
        {
            currentSpeed = Mathf.MoveTowards(GetSignedSpeed(), 0.0f, Time.deltaTime * Acceleration);
            
            CleanerRB.velocity = transform.forward * Mathf.MoveTowards(GetSignedSpeed(), 0.0f, Time.deltaTime * Acceleration);
            
            float angDelta = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, DesiredHeading);
            // Target turn rate is 250 degrees per second scaled by the remaining angle over 180,
            // plus 5; with 90 degrees left that is 130. The rate itself changes by at most 100
            // degrees per second each second.
            CurrentTurnSpeed = Mathf.MoveTowards(CurrentTurnSpeed, TurnSpeed * (Mathf.Abs(angDelta) / 180.0f) + 5.0f, Time.deltaTime * 100.0f);
            // The step toward the target heading, taken as the change in yaw, is applied with
            // Rotate below.
            float angDeltaFrame = Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.y, DesiredHeading, CurrentTurnSpeed * Time.deltaTime) - transform.rotation.eulerAngles.y;
            
            transform.Rotate(new Vector3(0.0f, angDeltaFrame, 0.0f));

            // Turning ends within 1 degree of the target heading, and forward driving resumes with
            // the phase timer reset.
            if (Mathf.Abs(angDelta) < 1.0f)
            {
                MovementPhase = Phases.MovingForward;
                TimeInPhase = 0.0f;
            }
            
            // Both sound timers advance only during the Turning phase.
            timeSinceLastBumpSound += Time.deltaTime;
            
            // Handle idle sounds here
            
            timeUntilNextIdleSound -= Time.deltaTime;
            
            if (timeUntilNextIdleSound < 0.0f)
            {
                PlayIdleSound();
            }
        }

        PrevSpeed = currentSpeed;
        
        // Checked after the movement step. An obstacle inside the scanner box switches to
        // reversing. The half-extents are the collider size halved and then scaled by 0.02, and
        // the box uses the bot's rotation.
        if (MovementPhase == Phases.MovingForward && Physics.CheckBox(ScannerBox.transform.position, ScannerBox.size * 0.5f * 0.02f, transform.rotation, LaserLayerMask))
        {
            MovementPhase = Phases.MovingBack;
            TimeInPhase = 0.0f;
        }
        else if (MovementPhase == Phases.MovingBack && TimeInPhase > 1.0f)
        {
            MovementPhase = Phases.Turning;
            // A new heading is picked uniformly from 0 to 360 degrees.
            DesiredHeading = Random.value * 360.0f;
            TimeInPhase = 0.0f;
        }
    }

    private const float MoveForwardSpeed = 1.0f;

    private const float MoveBackSpeed = -1.65f;
    
    private const float TurnSpeed = 250.0f;

    private const float Acceleration = 2.0f;

    private Phases MovementPhase;

    private Rigidbody CleanerRB;

    private Damageable CleanerBotDamageable;

    private Animator CleanerBotAnimator;

    private float DesiredHeading;

    private int LaserLayerMask;

    private float TimeInPhase;
    private float CurrentTurnSpeed;

    private float PrevSpeed;


    private float timeUntilNextIdleSound;
    private float timeSinceLastBumpSound;
}
