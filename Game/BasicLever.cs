/*
 * Drives a lever from a grabbable handle: a RotateTowards component turns the lever towards the
 * handle while it is held, and the handle snaps back to the lever when released. LateUpdate then
 * turns the lever's rotation angle into engage and disengage events with sounds and particle
 * effects. Start or ForceUpdateTarget must run before LateUpdate, since both set up the rotator.
 */
using UnityEngine;

public class BasicLever : MonoBehaviour {
  public delegate void LeverEventHandler();

  public float EngagedAngle = -60.0f;
  public float DisengagedAngle = -40.0f;
  public LeverEventHandler OnEngage;
  public LeverEventHandler OnDisengage;
  public ParticleSystem[] ConnectEffects;

  public Grabbable TargetObject;
  public Transform LeverTransform;
  public AudioClip OnSound;
  public AudioClip OffSound;

  protected AudioSource OnOffSource;

  protected bool IsActive = false;

  protected RotateTowards Rotator;

  public void ForceUpdateTarget() {
    Rotator = GetComponent<RotateTowards>();
    Rotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
    Rotator.AssignTarget(TargetObject.transform.position);
  }

  // Start is called before the first frame update
  protected virtual void Start() {
    OnOffSource = GetComponent<AudioSource>();
    Rotator = GetComponent<RotateTowards>();
    Rotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
    Rotator.AssignTarget(TargetObject.transform.position);
  }

  protected void LateUpdate() {
    // Pulling the handle more than 0.3 units from the lever forces a release.
    if (TargetObject.IsGrabbed && Vector3.Distance(TargetObject.transform.position, LeverTransform.transform.position) > 0.3f) {
      TargetObject.Release.Invoke();
    }

    if (!TargetObject.IsGrabbed) {
      // Freeze rotation for the sake of the physical mode
      if (Rotator.RotationAngle < 0.1f) {
        Rotator.CurrentRotationMode = RotateTowards.RotatorMode.Freeze;
      }
      TargetObject.transform.position = LeverTransform.position;
      TargetObject.transform.rotation = LeverTransform.rotation;
    } else {
      Rotator.CurrentRotationMode = RotateTowards.RotatorMode.TargetAssignment;
      Rotator.AssignTarget(TargetObject.transform.position);
    }

    // The two thresholds form a hysteresis band: with the defaults the lever engages below -60 and
    // only disengages at -40 or more, so an angle of -50 keeps whatever state it had.
    if (!IsActive && Rotator.RotationAngle < EngagedAngle) {
      OnOffSource.PlayOneShot(OnSound);
      IsActive = true;
      if (OnEngage != null) {
        OnEngage();
      }

      foreach (ParticleSystem Effect in ConnectEffects) {
        Effect.Play(true);
      }
    } else if (IsActive && Rotator.RotationAngle >= DisengagedAngle) {
      OnOffSource.PlayOneShot(OffSound);
      IsActive = false;
      if (OnDisengage != null) {
        OnDisengage();
      }
    }
  }
}
