/*
 * Makes a held syringe a one-shot item. Grab and release events set and clear the holding
 * controller, and Update watches that controller for a trigger or weapon-action press. Inject then
 * plays the animation, particles and sound, sets the game's active mutator and shows its name in
 * the effect attached to the VR camera. After the first injection, further presses do nothing.
 */
using UnityEngine;

public class SyringeController : MonoBehaviour
{
    public Mutator Mutation;

    public ParticleSystem SquirtAnim;
    public Material SplatMaterial;
    public AudioClip ActivateClip;
    public AudioClip SquirtClip;
    AudioSource SyringeAudioSource;
    Animator SyringeAnimator;
    Grabbable Grabdata;
    SteamVRWrapper Controller;

    /// <summary>
    /// Set after the first injection and never cleared, so each syringe injects only once.
    /// </summary>
    bool Used;

    /// <summary>
    /// Set by OnGrab and cleared at the end of every Update, so a press that arrives in the grab's
    /// frame does not also inject.
    /// </summary>
    bool GrabbedLastFrame;

    TriggerFinger SyringeThumb;

    // Start is called before the first frame update
    void Start()
    {
        SyringeAnimator = GetComponent<Animator>();
        Grabdata = GetComponent<Grabbable>();
        if (Grabdata != null)
        {
            Grabdata.OnGrab += OnGrab;
            Grabdata.OnRelease += OnRelease;
        }

        SyringeAudioSource = GetComponent<AudioSource>();

        SyringeThumb = GetComponentInChildren<TriggerFinger>(true);
    }

    void OnGrab()
    {
        Controller = GetComponentInParent<SteamVRWrapper>();
        GrabbedLastFrame = true;
    }

    void OnRelease()
    {
        // With Controller null, Update ignores all input until the next grab.
        Controller = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Used && (Controller != null))
        {
            if (Controller.JustTriggerPulled() && !GrabbedLastFrame)
            {
                Inject();
                Used = true;
            }
            else if (Controller.JustWeaponActionPressed() && !GrabbedLastFrame)
            {
                Inject();
                Used = true;
            }
        }
        GrabbedLastFrame = false;
    }

    void Inject()
    {
        SyringeAnimator.SetTrigger("Inject");
        SquirtAnim.Play();

        if (SyringeThumb != null)
        {
            SyringeThumb.SetTriggerDown();
        }

        GlobalGameInfo.Instance.GameSettings.ActiveMutator = Mutation;

        Transform T = GlobalGameInfo.Instance.VRCameraEye.transform.Find("MutatorEffect");
        // Disabling and then enabling the object makes its enable-time behaviour run again, even
        // when it is still active from an earlier injection.
        T.gameObject.SetActive(false);
        T.gameObject.SetActive(true);
        T.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = SplatMaterial;
        ASCIIText MutatorText = T.gameObject.GetComponentInChildren<ASCIIText>();
        // The mutator's enum name goes through the camel-case converter before it is displayed.
        MutatorText.DisplayText = "Mutation: # " + CamelbackConverter.ConvertFromCamelback(Mutation.ToString());
        MutatorText.CreateBackground = false;
        MutatorText.UpdateDisplay();

        SyringeAudioSource.PlayOneShot(ActivateClip);

        // ChangeDifficulty is called with the unchanged current difficulty, only after
        // ActiveMutator has been replaced.
        GlobalGameInfo.Instance.ChangeDifficulty(GlobalGameInfo.Instance.GetDifficulty());
    }
}
