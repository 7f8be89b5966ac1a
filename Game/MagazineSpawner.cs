/*
 * Holds the state of one VR hand: lists for nearby weapons, ammo and misc objects, the hand's
 * control mode, the grabbed object, hand renderer and sound references, menu flags, and stored
 * positions and rotations. Other scripts read the mode through HandControlMode and can reach
 * GrabbedObject. OtherHand links this hand to its partner.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class MagazineSpawner : MonoBehaviour
{
    /// <summary>
    /// The MagazineSpawner on the opposite hand, settable in the inspector.
    /// </summary>
    public MagazineSpawner OtherHand;
    public Collider HandCollider;

    /// <summary>
    /// These four lists are created with the component, so they are empty, not null, before
    /// anything fills them.
    /// </summary>
    private List<GameObject> Grabbables = new List<GameObject>();
    private List<GameObject> GrabbableWeapons = new List<GameObject>();
    private List<GameObject> GrabbableAmmo = new List<GameObject>();
    private List<GameObject> GrabbableMisc = new List<GameObject>();

    /// <summary>
    /// Each hand begins in FreeMode, and PreviousControlMode, which has no initializer, starts
    /// there too.
    /// </summary>
    private ControlMode CurrentControlMode = ControlMode.FreeMode;
    private ControlMode PreviousControlMode;

    public GameObject HandObject;
    private Renderer HandRenderer;
    private Animator HandAnimator;

    private AudioSource HandSoundSource;

    public AudioClip[] PickupSounds;
    public AudioClip DropSound;
    public AudioClip EmptyHandSound;
    public AudioClip GrabSound;

    public GameObject Locomotor;

    private bool HandsBecameVisibleLastFrame = false;


    /// <summary>
    /// HideInInspector keeps this public field out of the Unity inspector while other scripts can
    /// still read and write it.
    /// </summary>
    [HideInInspector]
    public GameObject GrabbedObject;
    /// <summary>
    /// Unlike the lists above, this one has no initializer and stays null until assigned.
    /// </summary>
    private List<GameObject> GrabbableCandidates;

    private Vector3 currentPosition;
    private Vector3 previousPosition;

    private Quaternion currentRotation;
    private Quaternion previousRotation;

    private Vector3 localGrabLocation;
    private Quaternion localGrabRotation;

    private AudioSource AmmoGetSoundSource;

    private float PreviousLinearDrag;
    private float PreviousAngularDrag;

    private bool GrabbedItemIsWeapon = false;

    public GameObject MenuPrefab;
    private GameObject Menu;
    private bool MenuButtonDown;
    private bool IgnoreMenuButtonOnce;
    private float TimeAtLastPress;
    private bool IsDominantHand;

    /// <summary>
    /// A read-only view of CurrentControlMode, so other scripts can check the mode but not change
    /// it.
    /// </summary>
    public ControlMode HandControlMode
    {
        get { return CurrentControlMode; }
    }

    private bool IsPointing = false;
    public void SetPointing(bool pointing)
    {
    }

    /// <summary>
    /// Values are numbered from zero in declaration order, so FreeMode is the default value of any
    /// ControlMode field.
    /// </summary>
    public enum ControlMode
    {
        FreeMode,
        GrabMiscMode,
        GrabWeaponMode,
        PointMode,
        MenuMode
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    void PlayNoAmmoEffect()
    {

    }

    void UpdatePhysicsInfo()
    {
    }

    void UpdateGrabbedObjectPhysics()
    {
    }

    public void ScanForGrabbableObjects()
    {
    }

    void FixedUpdate()
    {
    }

    public void HideMenu()
    {
    }

    void ToggleMenu()
    {
    }

    void StoreObject(GameObject storable)
    {
        

    }

    void SwitchWeapon()
    {
       
    }

    void SortGrabbableCandidateData()
    {
    }
    
    bool GrabbablesInRange()
    {
        return false;
    }

    GameObject GetClosestGrabbable()
    {
        return null;
    }

    bool IsWeapon(GameObject possibleWeapon)
    {
        return false;
    }

    void GrabAsRegularObject(GameObject grabbed, bool playGrabSound = true)
    {
    }

    void GrabAsWeapon(GameObject weapon)
    {
    }

    void SpawnAmmoInHand()
    {
    }

    public void Grab(GameObject closestObject, bool playGrabSound = true)
    {
    }

    public void DetachMagazine()
    {
    }

    void ReleaseObjectFromHand()
    {
    }

    public void UnGrab()
    {
    }

    void SetControlMode(ControlMode newControlMode)
    {
    }

    void SetHandVisible(bool visible)
    {
    }

    void SetLocomotionOptionsAvailable(bool available)
    {

    }
}
