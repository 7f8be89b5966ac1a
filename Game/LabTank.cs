/*
 * Turns damage on a tank's glass into staged breakage. Update advances DamageState one stage at a
 * time, with a random 0.15 to 0.3 second pause between stages, so one heavy hit plays out as
 * several cracks. Stages 1 to 3 crack the glass. Stage 4 smashes the tank, swaps the floating
 * figure for a spawned slime prefab and removes this component.
 */
using UnityEngine;

public class LabTank : MonoBehaviour
{
    public GameObject Top;
    public AnimatedTexture GlassCracks;
    public GameObject[] GlassObjects;
    public ParticleSystem[] SmashParticles;

    public Animator LiquidAnimator;

    public Damageable GlassDamageable;
    public CapsuleCollider TankCollider;

    public AudioSource SmashSound;
    public GameObject FloatingGuy;
    public GameObject SlimeGuyPrefab;

    public RandomClipPlayer RCP;
    public PitchRandomizer PR;

    /// <summary>
    /// Starts at infinity so the first stage change is not held back by the pause.
    /// </summary>
    private float TimeSinceLastDamageUpdate = Mathf.Infinity;

    private int DamageState = 0;
    private float TimeToNextDamageState = 0;

    // Start is called before the first frame update
    void Start()
    {
        SetNextDamageStateTime();
    }

    // Update is called once per frame
    void Update()
    {
        TimeSinceLastDamageUpdate += Time.deltaTime;
        // Damage taken is MaxHealth minus current health. For example, MaxHealth 10 and health 7
        // give 3, so stages 1, 2 and 3 follow each other with pauses between them, and stage 4
        // waits for more damage.
        if ((GlassDamageable.MaxHealth - GlassDamageable.GetCurrentHealth() > DamageState) && (TimeSinceLastDamageUpdate > TimeToNextDamageState))
        {
            DamageState++;
            TimeSinceLastDamageUpdate = 0;
            SetNextDamageStateTime();

            if (DamageState == 4)
            {
                Smash();
            }
            else
            {
                Crack();
            }
        }
    }

    void Smash()
    {
        LiquidAnimator.SetTrigger("Smash");

        foreach (GameObject go in GlassObjects)
        {
            go.active = false;
        }

        foreach (ParticleSystem ps in SmashParticles)
        {
            ps.Play();
        }

        FlipTop();

        TankCollider.enabled = false;

        SmashSound.Play();

        FloatingGuy.SetActive(false);
        GameObject slimeGuy = GameObject.Instantiate(SlimeGuyPrefab);
        slimeGuy.transform.position = transform.position;
        slimeGuy.transform.forward = transform.forward;
        slimeGuy.transform.parent = this.transform;

        // Destroys only this component, not the GameObject, so Update stops and no stage can fire
        // again.
        GameObject.DestroyImmediate(this);
    }

    void FlipTop()
    {
        Rigidbody rb = Top.AddComponent<Rigidbody>();
        Top.AddComponent<DisappearWithTime>();
        
        // Integer overloads of Random.Range exclude the maximum, so each component is a whole
        // number, such as -3 to 2 sideways and 0 to 5 upward.
        rb.velocity = new Vector3(Random.Range(-3, 3), Random.Range(0, 6), Random.Range(-3, 3));
        rb.angularVelocity = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-100, 100));
    }

    void Crack()
    {
        GlassCracks.SetFrame(DamageState);

        PR.RandomizePitch();
        RCP.PlayRandomClip();
    }

    void SetNextDamageStateTime()
    {
        TimeToNextDamageState = Random.Range(0.15f, 0.3f);
    }
}
