/*
 * A single-use grabbable: after it has been held for at least one frame, a trigger or
 * weapon-action press pops it. Popping sets the active mutator and swaps the removable parts for
 * the pop animation. It also restarts the MutatorEffect under the camera with the splat material
 * and the mutation name, plays the activation clip and reapplies the current difficulty. The hand
 * wrapper is found on grab and cleared on release.
 */
using UnityEngine;

public class PopperController : MonoBehaviour
{
    public Mutator Mutation;
    public GameObject PopAnim;
    public Material SplatMaterial;
    public GameObject RemovableParts;
    public AudioClip ActivateClip;
    AudioSource PopperAudioSource;
    Grabbable Grabdata;
    SteamVRWrapper Controller;
    bool Used;
    bool GrabbedLastFrame;

    // Start is called before the first frame update
    void Start()
    {
        Grabdata = GetComponent<Grabbable>();
        if(Grabdata != null)
        {
            // Plain assignment replaces any handlers already set on the grabbable.
            Grabdata.OnGrab = new Grabbable.GrabHandler(OnGrab);
            Grabdata.OnRelease = new Grabbable.GrabHandler(OnRelease);
        }
        PopperAudioSource = GetComponent<AudioSource>();
    }

    void OnGrab()
    {
        // The wrapper is looked up through this object's parents, and a null result leaves the
        // popper unable to fire.
        Controller = GetComponentInParent<SteamVRWrapper>();
        // This flag makes Update ignore input on the same frame as the grab.
        GrabbedLastFrame = true;
    }

    void OnRelease()
    {
        Controller = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Used makes the pop happen at most once, and both input branches act the same.
        if(!Used && Controller != null && Controller.JustTriggerPulled() && !GrabbedLastFrame)
        {
            Pop();
            Used = true;
        }
        else if(!Used && Controller != null && Controller.JustWeaponActionPressed() && !GrabbedLastFrame)
        {
            Pop();
            Used = true;
        }
        // The flag is cleared after each check, so only the grab frame itself is skipped.
        GrabbedLastFrame = false;
    }

    void Pop()
    {
        RemovableParts.SetActive(false);
        PopAnim.SetActive(true);
        Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator = Mutation;
        Transform EffectObject = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.Find("MutatorEffect");
        EffectObject.gameObject.SetActive(false);
        EffectObject.gameObject.SetActive(true);
        EffectObject.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = SplatMaterial;

        ASCIIText text = EffectObject.gameObject.GetComponentInChildren<ASCIIText>();
        // The text is "Mutation: # " followed by the mutator's name converted from camel case.
        text.DisplayText = "Mutation: # " + CamelbackConverter.ConvertFromCamelback(Mutation.ToString());
        text.UpdateDisplay();
        
        PopperAudioSource.PlayOneShot(ActivateClip);
        // The difficulty is reapplied at its current value so that it takes the new mutator into
        // account.
        Singleton<GlobalGameInfo>.Instance.ChangeDifficulty(Singleton<GlobalGameInfo>.Instance.GetDifficulty());
    }
}
