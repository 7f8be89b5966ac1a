/*
 * Drives one VR hand's picking up, holding and dropping of objects. Each frame Update scans a
 * small sphere around the hand for the best Grabbable. With a held object it runs trigger
 * callbacks, drop input and a pose update chosen by grip kind (one hand, two hands, bow grip or
 * physics-driven); with an empty hand it grabs or spawns ammo. Grab saves the rigidbody's gravity
 * and kinematic flags, subscribes to the object's Release and LoadIntoGun events and parents it to
 * the hand. UnGrab restores physics, throws the object with smoothed hand velocity, stores or
 * drops ammo and unsubscribes. The two hands' Grabbers reference each other to hand two-grip items
 * over, and share the weapon menu state through static fields.
 */
using UnityEngine;

/// <summary>
/// One instance per hand. Update does nothing until OtherGrabber points at the opposite hand's
/// instance.
/// </summary>
public class Grabber : MonoBehaviour
{
    public GameObject TriggerTutorial;
    /// <summary>
    /// Turned off while something is held and back on when it is released, so the item's own grip
    /// hand is shown instead.
    /// </summary>
    public GameObject HandModel;
    /// <summary>
    /// While true, Update only sets the pointing pose and skips scanning, grabbing and dropping.
    /// </summary>
    [HideInInspector] public bool IsPointing;
    /// <summary>
    /// Filled in by ConfirmOtherGrabber when left unset, and used to share grips and saved physics
    /// flags between hands.
    /// </summary>
    public Grabber OtherGrabber;
    /// <summary>
    /// Found in the parents at Start; supplies handedness, input queries and hand poses.
    /// </summary>
    private SteamVRWrapper VRWrapper;
    /// <summary>
    /// Null means the hand is empty; this choice selects GrabModeUpdate or EmptyHandModeUpdate
    /// every frame.
    /// </summary>
    private GrabbableObject CurrentGrabbedObject;
    /// <summary>
    /// One clip is picked at random on each pickup.
    /// </summary>
    public AudioClip[] PickupSounds;
    public AudioClip WeaponDropSound;
    public AudioClip SnatchSound;
    public AudioClip ReleaseSound;
    private AudioSource GrabberAudioSource;
    /// <summary>
    /// Added at Start; its smoothed velocities are given to objects when they are released, so they
    /// fly off at the hand's speed.
    /// </summary>
    private TrackedObjectPhysicsCalculator PhysicsCalculator;
    public GameObject WeaponMenuPrefab;
    public Transform WeaponMenuSpawnLocation;

    /// <summary>
    /// Per-grab record of the touched object, its components, the rigidbody flags saved at grab
    /// time and the grab offsets. During a hand-over the same record can be passed to the other
    /// hand's Grab.
    /// </summary>
    private class GrabbableObject
    {
        /// <summary>
        /// The object carrying the Grabbable, which may be a grip part; GrabbableData.MasterObject
        /// is the whole item that gets moved and parented.
        /// </summary>
        public GameObject GrabbedObject;
        public Grabbable GrabbableData;
        public GunController GrabbableGun;
        public Loadable GrabbableLoadable;
        public Rigidbody GrabbableRigidBody;
        public DisappearWithTime DisappearComponent;
        /// <summary>
        /// Saved flags restored on release. When a second hand grabs, they are copied from the
        /// first hand's record, because the rigidbody's live values were already overwritten.
        /// </summary>
        public bool UsesGravity;
        public bool IsKinematic;
        /// <summary>
        /// Set only for physics-based grabs: the hand's pose expressed in the grabbed object's
        /// local space at the moment of the grab.
        /// </summary>
        public Vector3 localGrabLocation;
        public Quaternion localGrabRotation;
        /// <summary>
        /// True from Grab until the first GrabModeUpdate, so one-hand snapping happens on that one
        /// frame only.
        /// </summary>
        public bool JustGrabbed;
        /// <summary>
        /// Ranks candidates in ScanForClosestGrabbale: gun 2, loadable 1, anything else 0. A gun 9
        /// cm away beats a magazine 2 cm away.
        /// </summary>
        public uint Importance
        {
            get
            {
                if ( GrabbableGun != null )
                {
                    return 2;
                }
                if ( GrabbableLoadable != null )
                {
                    return 1;
                }
                return 0;
            }
        }
    }

    public Loadable GetGrabbedAmmo()
    {
        if (CurrentGrabbedObject == null)
        {
            return null;
        }
        return CurrentGrabbedObject.GrabbableLoadable;
    }
    
    /// <summary>
    /// Looks on the object first, then its children, then its parents; the first hit wins, and null
    /// comes back if all three miss.
    /// </summary>
    private DisappearWithTime GetDisappearWithTimeComponentOf( GameObject grabbedObject )
    {
        DisappearWithTime disappear = grabbedObject.GetComponent<DisappearWithTime>();
        if ( disappear == null )
        {
            disappear = grabbedObject.GetComponentInChildren<DisappearWithTime>();
        }
        if ( disappear == null )
        {
            disappear = grabbedObject.GetComponentInParent<DisappearWithTime>();
        }
        return disappear;
    }
    
    /// <summary>
    /// Static, so both hands see one menu. The state is "Closed", "OpenLeft" or "OpenRight".
    /// </summary>
    private static GameObject WeaponMenuObject = null;
    private static string WeaponMenuState = "Closed";

    public bool IsWeaponMenuClosed
    {
        get
        {
            return WeaponMenuState == "Closed";
        }
    }

    public bool IsWeaponMenuOpen
    {
        get
        {
            // Matches both "OpenLeft" and "OpenRight".
            return WeaponMenuState.StartsWith("Open");
        }
    }

    private bool IsWeaponMenuOpenInThishand
    {
        get
        {
            return (VRWrapper.IsLeftHand && WeaponMenuState == "OpenLeft") ||
                (!VRWrapper.IsLeftHand && WeaponMenuState == "OpenRight");
        }
    }
    
    private bool IsWeaponMenuOpenInOtherHand
    {
        get
        {
            return (VRWrapper.IsLeftHand && WeaponMenuState == "OpenRight") ||
                (!VRWrapper.IsLeftHand && WeaponMenuState == "OpenLeft");
        }
    }

    /// <summary>
    /// Also hooked to the menu's OnShutdown in OpenOldSchoolerWeaponMenu, so closing the menu
    /// resets the shared state.
    /// </summary>
    public void CloseWeaponMenu()
    {
        WeaponMenuState = "Closed";
    }

    public void OpenWeaponMenuInThisHand()
    {
        if (VRWrapper.IsLeftHand)
        {
            WeaponMenuState = "OpenLeft";
        }
        if (!VRWrapper.IsLeftHand)
        {
            WeaponMenuState = "OpenRight";
        }
    }

    public bool HasWeaponWithActionInHand
    {
        get
        {
            // Compares exact runtime types. A held gun counts as having an action unless its type
            // is exactly one of the three listed, so subclasses of those types still count.
            return HasWeaponInHand && CurrentGrabbedObject.GrabbableGun.GetType() != typeof(PistolController) &&
                CurrentGrabbedObject.GrabbableGun.GetType() != typeof(LaserPistol) && CurrentGrabbedObject.GrabbableGun.GetType() != typeof(RocketLauncher);
        }
    }

    public bool JustTriedToReleaseWeapon()
    {
        // When a dedicated release-weapon input is bound, only that press counts. Otherwise the
        // ordinary ungrab input is used.
        return (VRWrapper.IsReleaseWeaponBound() && VRWrapper.JustPressedReleaseWeapon()) ||
            (!VRWrapper.IsReleaseWeaponBound() && VRWrapper.JustUngrabbed());
    }

    public bool HasWeaponInHand
    {
        get
        {
            return CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableGun != null;
        }
    }

    public bool HasAmmoInHand
    {
        get
        {
            return CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableLoadable != null;
        }
    }

    /// <summary>
    /// Returns the whole item (MasterObject). GrabbedObjectActual below returns the grip object
    /// that was actually touched.
    /// </summary>
    public GameObject GrabbedObject
    {
        get
        {
            if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableData != null )
            {
                return CurrentGrabbedObject.GrabbableData.MasterObject;
            }
            return null;
        }
    }

    public GameObject GrabbedObjectActual
    {
        get
        {
            if ( CurrentGrabbedObject != null )
            {
                return CurrentGrabbedObject.GrabbedObject;
            }
            return null;
        }
    }

    /// <summary>
    /// Snap offset with individual axes negated when this is the right hand and the matching flag
    /// is set. For example, SnapPosition (0.02, -0.05, 0.1) with LeftHandReverseXPos gives (-0.02,
    /// -0.05, 0.1) in the right hand and is unchanged in the left.
    /// </summary>
    private Vector3 CorrectedSnapPositionOfCurrentGrabbedObject
    {
        get
        {
            if ( CurrentGrabbedObject != null )
            {
                return new Vector3(
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseXPos) ? -CurrentGrabbedObject.GrabbableData.SnapPosition.x : CurrentGrabbedObject.GrabbableData.SnapPosition.x,
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseYPos) ? -CurrentGrabbedObject.GrabbableData.SnapPosition.y : CurrentGrabbedObject.GrabbableData.SnapPosition.y,
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseZPos) ? -CurrentGrabbedObject.GrabbableData.SnapPosition.z : CurrentGrabbedObject.GrabbableData.SnapPosition.z
                );
            }
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Same mirroring for the snap Euler angles. With LeftHandReverseY, a y of 30 becomes -30 in
    /// the right hand.
    /// </summary>
    private Vector3 CorrectedSnapRotationOfCurrentGrabbedObject
    {
        get
        {
            if ( CurrentGrabbedObject != null )
            {
                return new Vector3(
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseX) ? -CurrentGrabbedObject.GrabbableData.SnapRotation.x : CurrentGrabbedObject.GrabbableData.SnapRotation.x,
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseY) ? -CurrentGrabbedObject.GrabbableData.SnapRotation.y : CurrentGrabbedObject.GrabbableData.SnapRotation.y,
                    (VRWrapper.IsRightHand && CurrentGrabbedObject.GrabbableData.LeftHandReverseZ) ? -CurrentGrabbedObject.GrabbableData.SnapRotation.z : CurrentGrabbedObject.GrabbableData.SnapRotation.z
                );
            }
            return Vector3.zero;
        }
    }

    /// <summary>
    /// The audio source may be missing; PlaySound checks for that. The physics calculator is added
    /// at runtime rather than expected on the prefab.
    /// </summary>
    private void Start()
    {
        VRWrapper = GetComponentInParent<SteamVRWrapper>();
        GrabberAudioSource = GetComponent<AudioSource>();
        PhysicsCalculator = gameObject.AddComponent<TrackedObjectPhysicsCalculator>();
    }

    /// <summary>
    /// Only acts when the shared menu is closed. Any held item is released silently, and a held gun
    /// goes to the inventory. The menu is then spawned facing the player, tied to this hand and
    /// told which gun was held.
    /// </summary>
    private void OpenOldSchoolerWeaponMenu()
    {
        if ( IsWeaponMenuClosed )
        {
            GunController grabbedGunController = null;
            if ( CurrentGrabbedObject != null )
            {
                grabbedGunController = CurrentGrabbedObject.GrabbableGun;
                // Releasing the secondary grip first makes the other hand let go as well before
                // this hand drops the item.
                if ( CurrentGrabbedObject.GrabbableData.SecondaryGripLocation != null && CurrentGrabbedObject.GrabbableData.SecondaryGripLocation.Release != null )
                {
                    CurrentGrabbedObject.GrabbableData.SecondaryGripLocation.Release();
                }
                UnGrab(true);
                if ( grabbedGunController != null )
                {
                    Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MoveToInventory(grabbedGunController.gameObject);
                }
            }
            WeaponMenuObject = Instantiate<GameObject>(WeaponMenuPrefab);
            WeaponMenuObject.transform.position = WeaponMenuSpawnLocation.position;
            // The direction from the hand to the camera eye, used as the menu's forward.
            Vector3 viewForward = Singleton<GlobalGameInfo>.Instance.VRCameraEye.transform.position - transform.position;
            WeaponMenuObject.transform.forward = viewForward;
            // Parented to the camera rig so the menu moves with the play space.
            WeaponMenuObject.transform.parent = Singleton<GlobalGameInfo>.Instance.VRCameraRig.transform;
            if (VRWrapper.IsLeftHand)
            {
                WeaponMenuState = "OpenLeft";
            }
            else
            {
                WeaponMenuState = "OpenRight";
            }
            WeaponMenu menu = WeaponMenuObject.GetComponent<WeaponMenu>();
            menu.WeaponHeldOnMenuSpawn = grabbedGunController;
            // Lets the menu reset the shared static state when it shuts down.
            menu.OnShutdown += CloseWeaponMenu;
            menu.IsLeftHand = VRWrapper.IsLeftHand;
        }
    }

    /// <summary>
    /// Order matters: partner lookup, pointing short-cut, a fresh scan and hand pose, the held or
    /// empty update, then the weapon-store button. The scan runs even while holding, so the hand
    /// pose reflects what is in reach.
    /// </summary>
    void Update()
    {
        ConfirmOtherGrabber();
        if ( OtherGrabber == null )
        {
            return;
        }
        if ( IsPointing )
        {
            VRWrapper.SetHandPosePointing();
            return;
        }
        // Refreshed every frame so AttemptGrab always uses this frame's best candidate.
        ClosestGrabbaleObject = ScanForClosestGrabbale();
        if ( ClosestGrabbaleObject == null )
        {
            VRWrapper.SetHandPoseFist();
        }
        else
        {
            VRWrapper.SetHandPoseOpen();
        }
        JustTriedToReleaseWeapon();
        if ( CurrentGrabbedObject != null )
        {
            GrabModeUpdate();
        }
        else
        {
            EmptyHandModeUpdate();
        }
        // Normal switching wins. The OldSchooler menu is only the fallback when switching is
        // blocked and that mutator is active.
        if ( VRWrapper.JustPressedWeaponStoreButton() )
        {
            if ( CanSwitchWeaponsNormally() )
            {
                SwitchWeaponsNormally();
            }
            else if ( Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.OldSchooler )
            {
                OpenOldSchoolerWeaponMenu();
            }
        }
    }

    /// <summary>
    /// Looks under the opposite controller from GlobalGameInfo, inactive objects included. If the
    /// wrapper reports neither hand, the field stays null and Update keeps returning early.
    /// </summary>
    private void ConfirmOtherGrabber()
    {
        if ( OtherGrabber == null )
        {
            if ( VRWrapper.IsLeftHand )
            {
                OtherGrabber = Singleton<GlobalGameInfo>.Instance.RightController.GetComponentInChildren<Grabber>(true);
            }
            else if ( VRWrapper.IsRightHand )
            {
                OtherGrabber = Singleton<GlobalGameInfo>.Instance.LeftController.GetComponentInChildren<Grabber>(true);
            }
        }
    }

    /// <summary>
    /// Drives the rigidbody by velocity instead of parenting: the recorded grab point is given
    /// enough velocity to reach the hand in one frame. A 5 cm gap at a deltaTime of 0.02 gives 2.5
    /// m/s.
    /// </summary>
    private void PhysicsBasedGrabModeUpdate()
    {
        GameObject grabbed = CurrentGrabbedObject.GrabbableData.MasterObject;
        Vector3 grabbedSpacePosition = grabbed.transform.TransformPoint(CurrentGrabbedObject.localGrabLocation);
        CurrentGrabbedObject.GrabbableRigidBody.velocity = (transform.position - grabbedSpacePosition) / Time.deltaTime;
        Quaternion grabbedSpaceRotation = grabbed.transform.rotation * CurrentGrabbedObject.localGrabRotation;
        Quaternion deltaRotation = transform.rotation * Quaternion.Inverse(grabbedSpaceRotation);
        // DeltaAngle maps each Euler component into -180..180, so 350° becomes -10°. The result is
        // then turned into radians per second for one frame and doubled below.
        CurrentGrabbedObject.GrabbableRigidBody.angularVelocity = new Vector3(
            Mathf.DeltaAngle(0, deltaRotation.eulerAngles.x),
            Mathf.DeltaAngle(0, deltaRotation.eulerAngles.y),
            Mathf.DeltaAngle(0, deltaRotation.eulerAngles.z)
        ) * Mathf.Deg2Rad / Time.deltaTime;
        CurrentGrabbedObject.GrabbableRigidBody.angularVelocity *= 2;
    }

    /// <summary>
    /// Reparents to the hand every frame. It snaps hard only on the first frame, and not when the
    /// other grip is already held, so taking an item from the other hand does not make it jump.
    /// After that the item is eased toward the snap pose.
    /// </summary>
    private void OneHandGrabModeUpdate(bool wasJustGrabbed)
    {
        GameObject grabbed = CurrentGrabbedObject.GrabbableData.MasterObject;
        grabbed.transform.parent = transform;
        if ( wasJustGrabbed && !CurrentGrabbedObject.GrabbableData.IsOtherGripGrabbed )
        {
            SnapGrabbedObjectToPositionAndRotation(grabbed);
        }
        SmoothlyMoveTowardsGrabPosition();
    }
    
    /// <summary>
    /// Bow secondary grip: the grip object is snapped to the hand on every frame with no easing.
    /// </summary>
    private void BowGrabModeUpdate()
    {
        SnapGrabbedObjectToPositionAndRotation(CurrentGrabbedObject.GrabbedObject);
    }

    /// <summary>
    /// Two-handed aim. It finds where the handle's up would point in the snap pose, eases the item
    /// toward the hand, and then points the grip object's forward along the line from the other
    /// hand to this hand, rolled so its up matches that handle up.
    /// </summary>
    private void TwoHandGrabModeUpdate()
    {
        GameObject grabbed = CurrentGrabbedObject.GrabbableData.MasterObject;
        // The snap rotation is applied only briefly to read the handle's up direction, and the
        // original rotation is restored right after.
        Quaternion originalRotation = grabbed.transform.rotation;
        grabbed.transform.parent = transform;
        grabbed.transform.localEulerAngles = CorrectedSnapRotationOfCurrentGrabbedObject;
        Vector3 handleUp = CurrentGrabbedObject.GrabbedObject.transform.up;
        grabbed.transform.rotation = originalRotation;
        SmoothlyMoveTowardsGrabPosition();
        Vector3 primaryGripLocation = VRWrapper.GetComponentInChildren<SmoothLocationTracker>().SmoothedLocation;
        // Smoothed positions of both hands; the other hand's tracker is looked up including
        // inactive objects.
        Vector3 secondaryGripLocation = VRWrapper.OtherHandVRWrapper.GetComponentInChildren<SmoothLocationTracker>(true).SmoothedLocation;
        // Shifts the other hand's point along the handle's up by the grip's configured offset.
        secondaryGripLocation += handleUp * CurrentGrabbedObject.GrabbableData.SecondaryGripLocation.SecondaryGripOffset;
        Vector3 targetForward = (primaryGripLocation - secondaryGripLocation).normalized;
        if ( CurrentGrabbedObject.GrabbableData.ReverseSecondaryGripDirection )
        {
            targetForward = -targetForward;
        }
        CurrentGrabbedObject.GrabbedObject.transform.forward = targetForward;
        // Projects handleUp onto the plane perpendicular to targetForward, then measures the roll
        // about forward from the current up to that projection; the Rotate below removes the
        // difference.
        float upAngleOffset = Vector3.SignedAngle(CurrentGrabbedObject.GrabbedObject.transform.up, handleUp - Vector3.Dot(handleUp, targetForward) * targetForward, CurrentGrabbedObject.GrabbedObject.transform.forward);
        CurrentGrabbedObject.GrabbedObject.transform.Rotate(targetForward, upAngleOffset, Space.World);
    }

    /// <summary>
    /// A gun held by its main grip (no parent grip), or a heavy gun, is released by the
    /// release-weapon rule. Every other grip uses the plain ungrab input.
    /// </summary>
    public bool JustTookContextUngrabInput()
    {
        if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableGun != null )
        {
            if ( CurrentGrabbedObject.GrabbableData.ParentGripLocation == null || CurrentGrabbedObject.GrabbableData.Heavy )
            {
                return JustTriedToReleaseWeapon();
            }
        }
        return VRWrapper.JustUngrabbed();
    }

    /// <summary>
    /// Realtime seconds of the last drop press. Starting at -100, and being reset on every Grab,
    /// means a first press can never count as the second tap.
    /// </summary>
    private float LastDropPressAt = (float) -100;

    /// <summary>
    /// Per-frame handling of a held item. A trigger pull and a release in the same frame only fire
    /// OnTriggerDown. Drop input returns early, and the pose update only runs when the item is
    /// still held.
    /// </summary>
    private void GrabModeUpdate()
    {
        if ( VRWrapper.JustTriggerPulled() && CurrentGrabbedObject.GrabbableData.OnTriggerDown != null )
        {
            CurrentGrabbedObject.GrabbableData.OnTriggerDown();
        }
        else if ( VRWrapper.JustTriggerReleased() && CurrentGrabbedObject.GrabbableData.OnTriggerUp != null )
        {
            CurrentGrabbedObject.GrabbableData.OnTriggerUp();
        }
        if ( JustTookContextUngrabInput() )
        {
            // A held loadable that is not a new pickup is not dropped by this input and falls
            // through to the pose update.
            if ( CurrentGrabbedObject.GrabbableLoadable == null || CurrentGrabbedObject.GrabbableLoadable.NewPickup )
            {
                float frameStartedAt = Time.realtimeSinceStartup;
                // Double-tap window: 0.215 s by default, 0.375 s for Medium and 0.5 s for Slow.
                float maxInterval = 0.215f;
                if ( Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity == Settings.SpeedSetting.Medium )
                {
                    maxInterval = 0.375f;
                }
                else if ( Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapSensitivity == Settings.SpeedSetting.Slow )
                {
                    maxInterval = 0.5f;
                }
                // Drops at once unless the item is a gun held by its main grip (or a heavy gun),
                // double-tap drop is on and release is bound. In that case it needs a second press
                // inside the window. On Slow, presses at 10.0 s and 10.4 s drop the gun; presses
                // at 10.0 s and 10.6 s do not, and 10.6 becomes the new first press.
                if ( CurrentGrabbedObject.GrabbableGun == null ||
                    ( CurrentGrabbedObject.GrabbableData.ParentGripLocation != null && !CurrentGrabbedObject.GrabbableData.Heavy ) ||
                    (
                        !Singleton<GlobalGameInfo>.Instance.GameSettings.DoubleTapDrop ||
                        !VRWrapper.IsReleaseWeaponBound() ||
                        ( frameStartedAt - LastDropPressAt ) < maxInterval
                    ) )
                {
                    UnGrab();
                }
                // Recorded even when nothing was dropped, so the next press is measured from this
                // one.
                LastDropPressAt = frameStartedAt;
                return;
            }
        }
        // A held loadable is let go as soon as the spawn-ammo button is released, so spawned ammo
        // stays in hand only while the button is held.
        if ( VRWrapper.JustReleasedSpawnAmmoButton() && CurrentGrabbedObject.GrabbableLoadable != null )
        {
            UnGrab();
            return;
        }
        // Read and cleared here, so only the first update after Grab sees true.
        bool wasJustGrabbed = CurrentGrabbedObject.JustGrabbed;
        CurrentGrabbedObject.JustGrabbed = false;
        // Parent-grip holds: a full-control grip breaks once the hand is more than 0.35 m from the
        // grip object, and the grip named "BowSecondaryGripLocation" is snapped. Other parent-grip
        // holds get no pose update from this method.
        if ( CurrentGrabbedObject.GrabbableData.IsParentGripGrabbed )
        {
            if ( CurrentGrabbedObject.GrabbableData.ParentGripLocation.AlwaysFullControl )
            {
                float grabDistance = (transform.position - CurrentGrabbedObject.GrabbedObject.transform.position).magnitude;
                if ( grabDistance > 0.35f )
                {
                    UnGrab();
                    return;
                }
            }
            else if ( CurrentGrabbedObject.GrabbedObject.name == "BowSecondaryGripLocation" )
            {
                BowGrabModeUpdate();
                return;
            }
        }
        else
        {
            // Priority: physics-based; then one-hand when the other hand is not on the secondary
            // grip or the item is AlwaysFullControl; otherwise two-hand aiming.
            if ( CurrentGrabbedObject.GrabbableData.IsPhysicsBased )
            {
                PhysicsBasedGrabModeUpdate();
            }
            else if ( !CurrentGrabbedObject.GrabbableData.IsSecondaryGripGrabbed || CurrentGrabbedObject.GrabbableData.AlwaysFullControl )
            {
                OneHandGrabModeUpdate(wasJustGrabbed);
            }
            else
            {
                TwoHandGrabModeUpdate();
            }
        }
    }

    /// <summary>
    /// Requires finished setup and no OldSchooler mutator. The CompoundBow mutator blocks switching
    /// only while a map is loaded (Map not null).
    /// </summary>
    private bool CanSwitchWeaponsNormally()
    {
        return Singleton<GlobalGameInfo>.Instance.GameSettings.SetupComplete &&
            ( Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.CompoundBow || Singleton<GlobalGameInfo>.Instance.Map == null ) &&
            Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.OldSchooler;
    }

    /// <summary>
    /// Swaps the held gun with the stored one. An empty hand, or a hand holding a non-gun, does
    /// nothing when no weapon is stored. A held non-gun is dropped silently and is not stored.
    /// </summary>
    private void SwitchWeaponsNormally()
    {
        InventoryManager inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;
        if ( CurrentGrabbedObject == null || CurrentGrabbedObject.GrabbableGun == null )
        {
            if ( !inventory.HasWeaponStored )
            {
                return;
            }
        }
        if ( CurrentGrabbedObject != null )
        {
            GameObject objectToMoveToInventory = null;
            if ( CurrentGrabbedObject.GrabbableGun != null )
            {
                objectToMoveToInventory = CurrentGrabbedObject.GrabbableData.MasterObject;
            }
            // If the other hand holds the same item, it lets go too, so the gun is fully free
            // before it is stored.
            if ( OtherGrabber.CurrentGrabbedObject != null &&
                OtherGrabber.CurrentGrabbedObject.GrabbableData.MasterObject == CurrentGrabbedObject.GrabbableData.MasterObject )
            {
                OtherGrabber.UnGrab(true);
            }
            UnGrab(true);
            if ( inventory.HasWeaponStored )
            {
                GameObject storedWeapon = inventory.TakeStoredWeaponFromInventory();
                storedWeapon.transform.position = transform.position;
                Grab(storedWeapon);
                SnapGrabbedObjectToPositionAndRotation(storedWeapon);
            }
            // The previous gun goes into the inventory only after the stored weapon has been taken
            // out.
            if ( objectToMoveToInventory != null )
            {
                inventory.MoveToInventory(objectToMoveToInventory);
            }
        }
        else
        {
            // Reached only when a weapon is stored, because of the early return above.
            GameObject storedWeapon = inventory.TakeStoredWeaponFromInventory();
            storedWeapon.transform.position = transform.position;
            Grab(storedWeapon);
            SnapGrabbedObjectToPositionAndRotation(storedWeapon);
        }
    }

    /// <summary>
    /// Grab and spawn can both fire in one frame; AttemptToSpawnAmmoInHand returns at once if the
    /// grab succeeded, so grabbing wins.
    /// </summary>
    private void EmptyHandModeUpdate()
    {
        if ( VRWrapper.JustGrabbed() )
        {
            AttemptGrab();
        }
        if ( VRWrapper.JustPressedSpawnAmmoButton() )
        {
            AttemptToSpawnAmmoInHand();
        }
    }

    /// <summary>
    /// Reads the snap data from CurrentGrabbedObject, so it must run after Grab has set it. If Grab
    /// rejected the object, the snap values fall back to zero.
    /// </summary>
    private void SnapGrabbedObjectToPositionAndRotation( GameObject objectToAffect )
    {
        objectToAffect.transform.parent = transform;
        objectToAffect.transform.localPosition = CorrectedSnapPositionOfCurrentGrabbedObject;
        objectToAffect.transform.localEulerAngles = CorrectedSnapRotationOfCurrentGrabbedObject;
    }

    /// <summary>
    /// Best candidate from the most recent scan, replaced on every Update.
    /// </summary>
    private GrabbableObject ClosestGrabbaleObject = null;

    private void AttemptGrab()
    {
        if ( ClosestGrabbaleObject != null )
        {
            Grab(ClosestGrabbaleObject);
        }
    }

    /// <summary>
    /// Returns null for anything that may not be grabbed now. It uses the Grabbable on the object,
    /// or the one in its parents when that is missing or disabled. Full-control and "CompoundBow"
    /// parent grips are refused while IsParentGripGrabbed is false, and guns or loadables that are
    /// already held are refused. A second grip must lie within the item's tolerance.
    /// </summary>
    private GrabbableObject MakeGrabbableObject( GameObject otherObject )
    {
        Grabbable grabbableData = otherObject.GetComponent<Grabbable>();
        if ( grabbableData == null || grabbableData.Disabled )
        {
            grabbableData = otherObject.GetComponentInParent<Grabbable>();
        }
        if ( grabbableData == null || grabbableData.Disabled )
        {
            return null;
        }
        if (  grabbableData.ParentGripLocation != null && grabbableData.ParentGripLocation.AlwaysFullControl && !grabbableData.IsParentGripGrabbed )
        {
            return null;
        }
        if (  grabbableData.ParentGripLocation != null && grabbableData.ParentGripLocation.name == "CompoundBow" && !grabbableData.IsParentGripGrabbed )
        {
            return null;
        }
        // From here on, the record refers to the Grabbable's object rather than the collider's
        // object that was hit.
        otherObject = grabbableData.gameObject;
        Loadable loadableData = grabbableData.GetComponent<Loadable>();
        GunController gunData = grabbableData.MasterObject.GetComponent<GunController>();
        
        if ( grabbableData.IsGrabbed && (
            loadableData != null || gunData != null
        ) )
        {
            return null;
        }
        float grabDistance = (transform.position - grabbableData.transform.position).magnitude;
        // With a tolerance of 0.15, a hand 0.2 m from a grip whose other grip is held is refused.
        if ( grabbableData.IsOtherGripGrabbed && grabDistance > grabbableData.SecondaryGripLocationTolerance )
        {
            return null;
        }
        return new GrabbableObject() {
            GrabbedObject = otherObject,
            GrabbableData = grabbableData,
            GrabbableGun = gunData,
            GrabbableLoadable = loadableData,
        };
    }

    /// <summary>
    /// Does nothing when MakeGrabbableObject rejects the object.
    /// </summary>
    private void Grab( GameObject otherObject )
    {
        GrabbableObject objectToGrab = MakeGrabbableObject(otherObject);
        if ( objectToGrab == null )
        {
            return;
        }
        Grab(objectToGrab);
    }

    /// <summary>
    /// Checks every collider within 0.1 m of the hand. A higher Importance always wins; among equal
    /// Importance the Grabbable closest to the hand wins. Distance is measured to the Grabbable's
    /// transform, not to the collider, and an item with several colliders simply appears several
    /// times.
    /// </summary>
    private GrabbableObject ScanForClosestGrabbale()
    {
        GrabbableObject closestGrabbableObject = null;
        float smallestDistance = Mathf.Infinity;
        foreach ( Collider collider in Physics.OverlapSphere(transform.position, 0.1f) )
        {
            var otherObject = collider.gameObject;
            var grabbableObject = MakeGrabbableObject(otherObject);
            if ( grabbableObject != null )
            {
                float grabDistance = (transform.position - grabbableObject.GrabbableData.transform.position).magnitude;
                // The first valid candidate is always taken, whatever its distance.
                if ( closestGrabbableObject == null || grabbableObject.Importance > closestGrabbableObject.Importance )
                {
                    closestGrabbableObject = grabbableObject;
                    smallestDistance = grabDistance;
                }
                else if ( grabbableObject.Importance == closestGrabbableObject.Importance && grabDistance < smallestDistance )
                {
                    closestGrabbableObject = grabbableObject;
                    smallestDistance = grabDistance;
                }
            }
        }
        return closestGrabbableObject;
    }

    private void Grab( GrabbableObject objectToGrab )
    {
        if ( objectToGrab.GrabbableData.IsGrabbed && objectToGrab.GrabbableData.Release != null ) // just in case - can happen with low res / high speed grabs
        {
            objectToGrab.GrabbableData.Release();
        }
        CurrentGrabbedObject = objectToGrab;
        // The master object must have a Rigidbody; every later step uses it.
        CurrentGrabbedObject.GrabbableRigidBody = CurrentGrabbedObject.GrabbableData.MasterObject.GetComponent<Rigidbody>();
        // When another hand already holds the item, its rigidbody flags were overwritten by that
        // hand's Grab, so the originals are copied from that hand's record.
        if ( !CurrentGrabbedObject.GrabbableData.IsOtherGripGrabbed )
        {
            CurrentGrabbedObject.UsesGravity = CurrentGrabbedObject.GrabbableRigidBody.useGravity;
            CurrentGrabbedObject.IsKinematic = CurrentGrabbedObject.GrabbableRigidBody.isKinematic;
        }
        else
        {
            PlaySnatchSound();
            CurrentGrabbedObject.UsesGravity = OtherGrabber.CurrentGrabbedObject.UsesGravity;
            CurrentGrabbedObject.IsKinematic = OtherGrabber.CurrentGrabbedObject.IsKinematic;
        }
        // This subscribes to the object's Release and LoadIntoGun events. UnGrab unsubscribes
        // both again, so every grab has to be matched by an UnGrab or the handler is subscribed
        // twice.
        CurrentGrabbedObject.GrabbableData.Release += UnGrab;
        CurrentGrabbedObject.GrabbableData.LoadIntoGun += LoadIntoGun;
        CurrentGrabbedObject.GrabbableData.IsGrabbed = true;
        CurrentGrabbedObject.GrabbableData.SetLeftHand(VRWrapper.IsLeftHand);
        // Gravity is off while held. Physics-based items stay dynamic and are moved by velocity;
        // all others become kinematic and follow their parent.
        CurrentGrabbedObject.GrabbableRigidBody.useGravity = false;
        if ( CurrentGrabbedObject.GrabbableData.IsPhysicsBased )
        {
            CurrentGrabbedObject.GrabbableRigidBody.isKinematic = false;
            // Captures the hand's pose relative to the grip object; PhysicsBasedGrabModeUpdate
            // drives toward it every frame.
            CurrentGrabbedObject.localGrabLocation = CurrentGrabbedObject.GrabbedObject.transform.InverseTransformPoint(transform.position);
            CurrentGrabbedObject.localGrabRotation = (Quaternion.Inverse(CurrentGrabbedObject.GrabbedObject.transform.rotation) * transform.rotation);
        }
        else
        {
            CurrentGrabbedObject.GrabbableRigidBody.isKinematic = true;
        }
        // Pauses a despawn countdown while held; UnGrab restarts it from the beginning.
        CurrentGrabbedObject.DisappearComponent = GetDisappearWithTimeComponentOf(CurrentGrabbedObject.GrabbableData.MasterObject);
        if ( CurrentGrabbedObject.DisappearComponent != null )
        {
            CurrentGrabbedObject.DisappearComponent.SetVisibleState(true);
            CurrentGrabbedObject.DisappearComponent.IsCountingDown = false;
        }
        CurrentGrabbedObject.JustGrabbed = true;
        // Runs after CurrentGrabbedObject is set, so the item's own grip hand is displayed.
        HideHand();
        if ( CurrentGrabbedObject.GrabbableGun != null )
        {
            if ( CurrentGrabbedObject.GrabbableData.ParentGripLocation != null ) // This gun is being held secondarily
            {
                CurrentGrabbedObject.GrabbableGun.SetSecondaryVRWrapper(VRWrapper);
            }
            else // This gun is being held primarily
            {
                CurrentGrabbedObject.GrabbableGun.SetPrimaryVRWrapper(VRWrapper);
            }
            CurrentGrabbedObject.GrabbableGun.enabled = true;
            // Registers the whole item as this hand's equipped weapon; UnGrab clears it through
            // UnEquipWeapon.
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.SetEquippedWeapon(VRWrapper.IsLeftHand, CurrentGrabbedObject.GrabbableData.MasterObject);
        }
        else if ( CurrentGrabbedObject.GrabbableLoadable != null )
        {
            CurrentGrabbedObject.GrabbableLoadable.enabled = true;
            // The loadable is told about the other hand's wrapper.
            CurrentGrabbedObject.GrabbableLoadable.OtherHandVRWrapper = VRWrapper.OtherHandVRWrapper;
            if ( CurrentGrabbedObject.GrabbableLoadable.NewPickup )
            {
                PlaySnatchSound();
            }
        }
        else
        {
            PlaySnatchSound();
        }
        // Physics-based items are not parented; they keep their own parent and are driven by
        // velocity.
        if ( !CurrentGrabbedObject.GrabbableData.IsPhysicsBased )
        {
            CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent = transform;
        }
        if ( CurrentGrabbedObject.GrabbableData.OnGrab != null )
        {
            CurrentGrabbedObject.GrabbableData.OnGrab();
        }
        // Holding the bow by its main grip enables a special trigger grab on the other hand;
        // UnGrab turns it off.
        if ( IsHoldingBow() )
        {
            VRWrapper.OtherHandVRWrapper.SpecialTriggerGrabEnabled = true;
        }
        // A fresh grab starts the double-tap timing over.
        LastDropPressAt = (float) -100;
    }

    /// <summary>
    /// Non-silent release, also used as the handler for the Grabbable's Release event.
    /// </summary>
    public void UnGrab()
    {
        UnGrab(false);
    }

    private bool IsHoldingBow()
    {
        return CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableGun != null && CurrentGrabbedObject.GrabbableData.ParentGripLocation == null &&
            CurrentGrabbedObject.GrabbableGun.GetType() == typeof(CompoundBow);
    }

    private bool IsHoldingArrow()
    {
        return CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableGun != null && CurrentGrabbedObject.GrabbableData.SecondaryGripLocation == null &&
            CurrentGrabbedObject.GrabbableGun.GetType() == typeof(CompoundBow);
    }

    /// <summary>
    /// Safe with an empty hand: it only shows the hand model and returns. Silent suppresses only
    /// the weapon drop sound. The order is release physics, release callbacks, gun and inventory
    /// updates, ammo storage, unsubscribe, then hand-over to the other hand.
    /// </summary>
    public void UnGrab( bool silent )
    {
        // Runs while CurrentGrabbedObject is still set, so the item's grip hand is hidden again.
        ShowHand();
        if ( IsHoldingBow() )
        {
            VRWrapper.OtherHandVRWrapper.SpecialTriggerGrabEnabled = false;
        }
        if ( CurrentGrabbedObject == null )
        {
            return;
        }
        CurrentGrabbedObject.GrabbableData.IsGrabbed = false;
        // The grip object is reattached to its master instead of being released into the world.
        if ( IsHoldingArrow() ) // Holding Arrow of Compound Bow
        {
            CurrentGrabbedObject.GrabbedObject.transform.parent = CurrentGrabbedObject.GrabbableData.MasterObject.transform;
        }
        else if ( !CurrentGrabbedObject.GrabbableData.IsOtherGripGrabbed || IsHoldingBow() )
        {
            // MakePhysicalAfterGrab forces a dynamic body with gravity, ignoring the flags saved
            // at grab time.
            if (CurrentGrabbedObject.GrabbableData.MakePhysicalAfterGrab)
            {
                CurrentGrabbedObject.GrabbableRigidBody.useGravity = true;
                CurrentGrabbedObject.GrabbableRigidBody.isKinematic = false;
            }
            else
            {
                CurrentGrabbedObject.GrabbableRigidBody.useGravity = CurrentGrabbedObject.UsesGravity;
                CurrentGrabbedObject.GrabbableRigidBody.isKinematic = CurrentGrabbedObject.IsKinematic;
            }
            // Only items that are unparented or attached to either hand go to the drop container;
            // an item nested somewhere else keeps its parent. Outside a map, the container is
            // found by its name.
            if ( CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent == null || CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent == transform || CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent == OtherGrabber.transform )
            {
                if ( Singleton<GlobalGameInfo>.Instance.Map != null )
                {
                    CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
                }
                else
                {
                    CurrentGrabbedObject.GrabbableData.MasterObject.transform.parent = GameObject.Find("DropContainer").transform;
                }
            }
            // Throws the item with this hand's smoothed linear and angular velocity.
            CurrentGrabbedObject.GrabbableRigidBody.velocity = PhysicsCalculator.GetSmoothedLinearVelocity();
            CurrentGrabbedObject.GrabbableRigidBody.angularVelocity = PhysicsCalculator.GetSmoothedAngularVelocity();
            if ( CurrentGrabbedObject.GrabbableGun != null && !silent )
            {
                PlayWeaponDropSound();
            }
            if ( WeaponShouldFloat(CurrentGrabbedObject.GrabbableGun) )
            {
                MakeWeaponFloat(CurrentGrabbedObject.GrabbableData.MasterObject);
            }
        }
        if ( CurrentGrabbedObject.GrabbableData.OnRelease != null )
        {
            CurrentGrabbedObject.GrabbableData.OnRelease();
        }
        if ( CurrentGrabbedObject.GrabbableGun != null )
        {
            // The gun stays enabled while the other hand still holds its other grip.
            if ( !CurrentGrabbedObject.GrabbableData.IsOtherGripGrabbed )
            {
                CurrentGrabbedObject.GrabbableGun.enabled = false;
            }
            if ( CurrentGrabbedObject.GrabbableData.ParentGripLocation != null ) // This gun is being held secondarily
            {
                CurrentGrabbedObject.GrabbableGun.ClearSecondaryVRWrapper();
            }
            else // This gun is being held primarily
            {
                CurrentGrabbedObject.GrabbableGun.ClearPrimaryVRWrapper();
            }
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.UnEquipWeapon(VRWrapper.IsLeftHand);
        }
        else if ( CurrentGrabbedObject.GrabbableLoadable == null || CurrentGrabbedObject.GrabbableLoadable.NewPickup )
        {
            if ( !Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.HasWeaponEquipped(VRWrapper.IsLeftHand) )
            {
                PlayReleaseSound();
            }
        }
        // Ammo goes back into the inventory and its object is destroyed. When that ammo type is
        // full and the loadable carries ammo, it is left in the world instead, and becomes a drop
        // except on the two named maps. Spawned ammo with AmmoPerLoad 0 is therefore always stored
        // back.
        if ( CurrentGrabbedObject.GrabbableLoadable != null )
        {
            if (
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.IsMaxAmmo(CurrentGrabbedObject.GrabbableLoadable.UsedAmmoType) &&
                CurrentGrabbedObject.GrabbableLoadable.AmmoPerLoad > 0
            )
            {
                CurrentGrabbedObject.GrabbableLoadable.enabled = false;
                if ( Singleton<GlobalGameInfo>.Instance.Map != null )
                {
                    CurrentGrabbedObject.GrabbedObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
                }
                else
                {
                    CurrentGrabbedObject.GrabbedObject.transform.parent = GameObject.Find("DropContainer").transform;
                }
                if ( Singleton<GlobalGameInfo>.Instance.CurrentMapName != "map08_bossbattle" && Singleton<GlobalGameInfo>.Instance.CurrentMapName != "practice_area" )
                {
                    Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MakeIntoDrop(CurrentGrabbedObject.GrabbedObject);
                }
            }
            else
            {
                if ( CurrentGrabbedObject.GrabbableLoadable.NewPickup )
                {
                    PlayPickupSound();
                }
                Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MoveToInventory(CurrentGrabbedObject.GrabbableLoadable);
                DestroyImmediate(CurrentGrabbedObject.GrabbedObject);
            }
        }
        else if ( (
            CurrentGrabbedObject.GrabbableGun == null && CurrentGrabbedObject.GrabbedObject.GetComponent<Food>() != null
        ) )
        {
            if ( Singleton<GlobalGameInfo>.Instance.Map != null )
            {
                CurrentGrabbedObject.GrabbedObject.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
            }
            else
            {
                CurrentGrabbedObject.GrabbedObject.transform.parent = GameObject.Find("DropContainer").transform;
            }
        }
        // Undoes the two subscriptions made in Grab.
        CurrentGrabbedObject.GrabbableData.Release -= UnGrab;
        CurrentGrabbedObject.GrabbableData.LoadIntoGun -= LoadIntoGun;
        // When the other hand is on the secondary grip of an AlwaysFullControl item, it drops that
        // grip and takes over this record, so the item moves into the remaining hand.
        if ( CurrentGrabbedObject.GrabbableData.IsSecondaryGripGrabbed && CurrentGrabbedObject.GrabbableData.AlwaysFullControl )
        {
            OtherGrabber.UnGrab(true);
            OtherGrabber.Grab(CurrentGrabbedObject);
        }
        // Checked before CurrentGrabbedObject is cleared: dropping the bow also makes the other
        // hand drop the arrow.
        if ( IsHoldingBow() && OtherGrabber.IsHoldingArrow() )
        {
            OtherGrabber.UnGrab(true);
        }
        // Restarts the despawn countdown paused in Grab.
        if ( CurrentGrabbedObject.DisappearComponent != null )
        {
            CurrentGrabbedObject.DisappearComponent.IsCountingDown = true;
            CurrentGrabbedObject.DisappearComponent.Reset();
        }
        CurrentGrabbedObject = null;
    }

    /// <summary>
    /// Skipped when there is no audio source or no clip; PlayOneShot lets several clips overlap.
    /// </summary>
    private void PlaySound( AudioClip clip )
    {
        if ( GrabberAudioSource != null && clip != null )
        {
            GrabberAudioSource.PlayOneShot(clip);
        }
    }
    
    public void PlayPickupSound()
    {
        if ( PickupSounds == null || PickupSounds.Length == 0 )
        {
            return;
        }
        // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
        // be picked.
        PlaySound(PickupSounds[Random.Range(0, PickupSounds.Length)]);
    }

    private void PlayWeaponDropSound()
    {
        PlaySound(WeaponDropSound);
    }

    private void PlaySnatchSound()
    {
        PlaySound(SnatchSound);
    }

    private void PlayReleaseSound()
    {
        PlaySound(ReleaseSound);
    }

    /// <summary>
    /// Drops the current item with sound, then grabs the stored weapon. There is no explicit snap
    /// here; the first one-hand update snaps it because JustGrabbed is set.
    /// </summary>
    public void GrabWeaponFromInventory( string weaponType )
    {
        GameObject storedWeapon = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.GetStoredWeapon(weaponType);
        if ( storedWeapon != null )
        {
            UnGrab();
            Grab(storedWeapon);
        }
    }

    private void ShowHand()
    {
        HandModel.SetActive(true);
        if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableData != null )
        {
            CurrentGrabbedObject.GrabbableData.HideGrabHand();
        }
    }

    private void HideHand()
    {
        HandModel.SetActive(false);
        if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableData != null )
        {
            CurrentGrabbedObject.GrabbableData.DisplayGrabHand();
        }
    }

    /// <summary>
    /// Eases the held item toward its target. Heavy items turn toward a fixed pose built from world
    /// up and the hand's forward, ignoring the snap rotation. Others turn toward the snap rotation
    /// relative to their parent. The position closes 15·deltaTime of the remaining gap each frame,
    /// about 16.5% at a deltaTime of 0.011.
    /// </summary>
    private void SmoothlyMoveTowardsGrabPosition()
    {
        if ( CurrentGrabbedObject == null )
        {
            return;
        }
        GameObject grabbed = CurrentGrabbedObject.GrabbableData.MasterObject;
        if ( CurrentGrabbedObject.GrabbableData.Heavy )
        {
            Quaternion targetRotation;
            if ( CurrentGrabbedObject.GrabbableData.ParentGripLocation != null )
            {
                // For a heavy item held by a parent grip, the look direction is -2·world up +
                // 2·hand up - hand forward, with world up kept as up.
                targetRotation = Quaternion.LookRotation(-Vector3.up * 2 + transform.up * 2 - transform.forward * 1, Vector3.up);
            }
            else
            {
                targetRotation = Quaternion.LookRotation(Vector3.up * 2 - transform.forward, Vector3.up);
            }
            float angleDistance = Quaternion.Angle(CurrentGrabbedObject.GrabbableData.MasterObject.transform.rotation, targetRotation);
            // The turn speed grows with the error: 20° off gives 20·5+10 = 110°/s.
            CurrentGrabbedObject.GrabbableData.MasterObject.transform.rotation = Quaternion.RotateTowards(CurrentGrabbedObject.GrabbableData.MasterObject.transform.rotation, targetRotation,
                ( angleDistance * 5f + 10f ) * Time.deltaTime
            );
        }
        else
        {
            Quaternion targetRotation = Quaternion.Euler(CorrectedSnapRotationOfCurrentGrabbedObject);
            if ( grabbed.transform.parent != null )
            {
                targetRotation = grabbed.transform.parent.rotation * targetRotation;
            }
            float angleDistance = Quaternion.Angle(grabbed.transform.rotation, targetRotation);
            // 20° off gives 20·15+30 = 330°/s, about 3.6° in an 11 ms frame.
            grabbed.transform.rotation = Quaternion.RotateTowards(grabbed.transform.rotation, targetRotation,
                ( angleDistance * 15f + 30f ) * Time.deltaTime
            );
        }
        // The snap offset is rotated back out of the snap rotation, then laid along the item's
        // current right, up and forward from the hand.
        Vector3 positionDelta = Quaternion.Inverse(Quaternion.Euler(CorrectedSnapRotationOfCurrentGrabbedObject)) * CorrectedSnapPositionOfCurrentGrabbedObject;
        Vector3 targetPosition = transform.position + positionDelta.x * grabbed.transform.right + positionDelta.y * grabbed.transform.up + positionDelta.z * grabbed.transform.forward;
        float positionDistance = (targetPosition - grabbed.transform.position).magnitude;
        grabbed.transform.position = Vector3.MoveTowards(grabbed.transform.position, targetPosition, positionDistance * Time.deltaTime * 15f);
    }

    /// <summary>
    /// Only with an empty hand, and never under ExtraArms or under CompoundBow while a map is
    /// loaded. Ammo is for the weapon equipped in the other hand. With no ammo, the no-ammo effect
    /// plays only when that weapon uses a magazine prefab.
    /// </summary>
    public void AttemptToSpawnAmmoInHand()
    {
        if ( CurrentGrabbedObject != null )
        {
            return;
        }
        if ( Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.ExtraArms || (
            Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator == Mutator.CompoundBow && Singleton<GlobalGameInfo>.Instance.Map != null
        ) )
        {
            return;
        }
        InventoryManager inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;
        if ( inventory.HasAmmoForEquippedWeapon(!VRWrapper.IsLeftHand) )
        {
            SpawnAmmoInHand();
        }
        else
        {
            if ( inventory.HasWeaponEquipped(!VRWrapper.IsLeftHand) )
            {
                if ( inventory.EquippedWeaponController(!VRWrapper.IsLeftHand).MagazinePrefab != null )
                {
                    PlayNoAmmoEffect();
                }
            }
        }
    }

    private void PlayNoAmmoEffect()
    {
        // Searches under the hand's parent and plays only the first effect named "NoAmmoEffect".
        ParticleAndSoundEffect[] particleEffects = transform.parent.gameObject.GetComponentsInChildren<ParticleAndSoundEffect>();
        for ( int i = 0; i < particleEffects.Length; ++i )
        {
            if ( particleEffects[i].gameObject.name == "NoAmmoEffect" )
            {
                particleEffects[i].PlayEffects();
                return;
            }
        }
    }

    /// <summary>
    /// Instantiates the loadable prefab of the other hand's equipped weapon, draws ammo from the
    /// inventory and grabs the new object. The record is built by hand; Grab fills in the rigidbody
    /// and the saved flags.
    /// </summary>
    private void SpawnAmmoInHand()
    {
        InventoryManager inventory = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory;
        GameObject loadablePrefab = inventory.EquippedWeaponLoadablePrefab(!VRWrapper.IsLeftHand);
        GameObject loadableObject = Instantiate<GameObject>(loadablePrefab);
        Loadable loadable = loadableObject.GetComponent<Loadable>();
        loadable.OtherHandVRWrapper = VRWrapper.OtherHandVRWrapper;
        inventory.TakeAmmoFromInventory(loadable);
        GrabbableObject objectToGrab = new GrabbableObject();
        objectToGrab.GrabbableData = loadableObject.GetComponent<Grabbable>();
        objectToGrab.GrabbedObject = loadableObject;
        objectToGrab.GrabbableLoadable = loadable;
        Grab(objectToGrab);
        // Applied after Grab, so a free-reload loadable carries zero ammo and UnGrab always stores
        // it back rather than leaving it as a drop.
        if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.FreeReloadPowerupEffect.activeSelf)
        {
            loadable.AmmoPerLoad = 0;
        }
    }

    /// <summary>
    /// Handler for the Grabbable's LoadIntoGun event. The loadable is moved to the inventory and
    /// cleared from the record first, so the UnGrab that follows does not store or destroy it.
    /// </summary>
    public void LoadIntoGun()
    {
        if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableData != null && CurrentGrabbedObject.GrabbableData.OnRelease != null )
        {
            CurrentGrabbedObject.GrabbableData.OnRelease();
        }
        if ( CurrentGrabbedObject != null && CurrentGrabbedObject.GrabbableLoadable != null )
        {
            Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.MoveToInventory(CurrentGrabbedObject.GrabbableLoadable, true);
            CurrentGrabbedObject.GrabbableLoadable = null;
        }
        UnGrab();
    }

    /// <summary>
    /// Wraps the dropped weapon in a new "Weapon Pickup" object with an empty "Dummy Sparkles"
    /// child, placed in the drop container. The weapon's rigidbody becomes kinematic, so it stays
    /// in place instead of keeping the throw velocity.
    /// </summary>
    private void MakeWeaponFloat( GameObject weaponObject )
    {
        GameObject weaponFloater = new GameObject("Weapon Pickup");
        GameObject dummySparkles = new GameObject("Dummy Sparkles");
        WeaponPickup pickup = weaponFloater.AddComponent<WeaponPickup>();
        pickup.CustomLocation = true;
        pickup.OldWeapon = true;
        weaponFloater.transform.position = weaponObject.transform.position;
        weaponObject.transform.parent = weaponFloater.transform;
        dummySparkles.transform.parent = weaponFloater.transform;
        if ( Singleton<GlobalGameInfo>.Instance.Map != null )
        {
            weaponFloater.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
        }
        else
        {
            weaponFloater.transform.parent = GameObject.Find("DropContainer").transform;
        }
        Rigidbody rigidBody = weaponObject.GetComponent<Rigidbody>();
        rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        rigidBody.isKinematic = true;
    }

    /// <summary>
    /// Floats only a gun when the GunsFloat setting is on and the gun is not NeverFloat. Under the
    /// GunMagnet mutator, the gun must also not be empty.
    /// </summary>
    private bool WeaponShouldFloat( GunController cgc )
    {
        return cgc != null && Singleton<GlobalGameInfo>.Instance.GameSettings.GunsFloat && !cgc.NeverFloat &&
            ((
                Singleton<GlobalGameInfo>.Instance.GameSettings.ActiveMutator != Mutator.GunMagnet
            ) || !cgc.IsEmpty);
    }
}
