/*
 * Shows a downward-curving arc of markers from this controller while the teleport button is held,
 * and when the button is released moves the VR rig to where the arc landed if that spot passed the
 * standing checks. Update rebuilds the arc from nothing each frame: it walks a parabola in short
 * segments, raycasts each one against a fixed layer mask, and classifies the first hit as Good or
 * Bad. It then creates one marker per segment plus a reused destination marker. Teleport only
 * records the start, target and a progress value of zero; MovePlayerTowardsDistination then moves
 * the rig over the following frames while IsMoving is set. Objects held by hand spawners in
 * GrabMiscMode are let go, shifted with the rig and grabbed again so they travel along.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vector3 helpers: nearest point on a finite segment, distance to it, and dropping the height.
/// </summary>
public static class VectorExtensions
{
    public static Vector3 GetClosestPointToLineSegment(this Vector3 v3, Vector3 start, Vector3 end)
    {
        // Projects v3 onto the line through start and end and clamps the projection to the
        // segment. Example: start (0,0,0), end (4,0,0), v3 (6,2,0) gives a dot of 6, which is
        // clamped to 4, so the result is (4,0,0).
        Vector3 difference12 = end - start;

        var length = difference12.magnitude;
        // Normalize turns a near-zero vector into zero, so when start equals end the result is
        // simply start.
        difference12.Normalize();

        float distanceFromLine1 = Vector3.Dot(v3 - start, difference12);

        // Clamping to 0..length keeps the answer on the segment; points past either end snap to
        // that endpoint.
        distanceFromLine1 = Mathf.Clamp(distanceFromLine1, 0, length);

        return start + difference12 * distanceFromLine1;
    }

    // this function returns distance to a straight SEGMENT
    public static float GetDistanceToLineSegment(this Vector3 v3, Vector3 start, Vector3 end)
    {
        Vector3 closestPoint = v3.GetClosestPointToLineSegment(start, end);
        // For the example above, the distance from (6,2,0) to (4,0,0) is sqrt(8), about 2.83.
        return (v3 - closestPoint).magnitude;
    }

    public static Vector3 Flattened(this Vector3 v3, float height = 0f)
    {
        // Keeps x and z and replaces y with the given height, which is 0 by default.
        return new Vector3(v3.x, height, v3.z);
    }
}

// Draws an arc that shows the player the destination
public class ArcTeleporter : MonoBehaviour
{
    /// <summary>
    /// None means no usable arc this frame, Good a valid landing spot, Bad a hit that failed the
    /// checks.
    /// </summary>
    public enum Destinations { None, Good, Bad }

    public GameObject goodArcMarkerPrefab;
    public GameObject badArcMarkerPrefab;
    public GameObject destinationMarkerPrefab;
    public GameObject badDestinationMarkerPrefab;
    public GameObject PlayerHead;
    public GameObject VRSpace;
    public VRPlayerCapsule PlayerCapsule;
    /// <summary>
    /// markerSpacing is the forward step per arc segment and markerGravity the downward pull that
    /// is scaled by the step count squared.
    /// </summary>
    public float markerLength = 4.0f;
    public float markerSpacing = 0.75f;
    public float markerGravity = -0.05f;

    private List<GameObject> arcMarkers; // What the arc is drawn with
    private GameObject destinationMarker, badDestinationMarker; // What the destination is drawn with
    private List<TeleportArcSegment> arcSegments; // Collection of line segments that make up the arc
    /// <summary>
    /// Read on release to decide whether Teleport moves the player, and at the end of Update to
    /// decide which destination marker to keep.
    /// </summary>
    private Destinations destinationType = Destinations.None;
    private Vector3 destination; // Where the player is trying to go
    /// <summary>
    /// Set by Teleport and cleared by MovePlayerTowardsDistination once DashFactor reaches 1.
    /// </summary>
    private bool IsMoving;
    /// <summary>
    /// Lerp progress from DashOrigin to DashDestination. Update adds deltaTime*7 each frame, so a
    /// dash lasts about 1/7 second; values above 1 are clamped by Vector3.Lerp.
    /// </summary>
    private float DashFactor = 1.0f;
    public bool IsDashing { get { return DashFactor < 1; } }
    private Vector3 DashOrigin, DashDestination;
    private bool PrevComfortModeSetting;
    /// <summary>
    /// Set when the component is enabled while the button is already held, so that press draws no
    /// arc until it is released.
    /// </summary>
    private bool DisableTeleportUntilRelease;
    private SteamVRWrapper VRWrapper;

    private void OnEnable()
    {
        // On the first activation OnEnable runs before Start, so VRWrapper is still null and this
        // check is skipped.
        if (VRWrapper != null)
        {
            if (VRWrapper.IsTeleportDown())
            {
                DisableTeleportUntilRelease = true;
            }
        }
    }

    private void Start()
    {
        arcMarkers = new List<GameObject>();
        arcSegments = new List<TeleportArcSegment>();
        DisableTeleportUntilRelease = false;
        // SteamVRWrapper is searched for on this object and its parents; Update calls it without a
        // null check.
        VRWrapper = GetComponentInParent<SteamVRWrapper>();
        if (VRWrapper == null)
        {
            Debug.LogError("No VRWrapper found in ArtificialLocomotor parent tree");
        }
    }

    private Vector3 PlayerOffset
    {
        get
        {
            // Horizontal offset of the head from the rig origin. Subtracting it from the target
            // puts the head, not the rig origin, over the destination.
            Vector3 offset = PlayerHead.transform.position - VRSpace.transform.position;
            offset.y = 0;
            return offset;
        }
    }
    private void MovePlayerTowardsDistination()
    {
        // With dash mode off, progress is forced to 1, so the Lerp below jumps straight to the end
        // in a single frame.
        if (!Singleton<GlobalGameInfo>.Instance.GameSettings.DashMode)
        {
            DashFactor = 1.0f; // Force movement finished
        }


        MagazineSpawner handWeaponSpawner = null, handWeaponSpawner2 = null;
        GameObject grabbedHandWeapon = null, grabbedHandWeapon2 = null;
        // Includes inactive spawners. Matching spawners are let go before the rig moves so their
        // held objects can be moved by hand and grabbed again afterwards.
        MagazineSpawner[] spawners = Singleton<GlobalGameInfo>.Instance.VRSpaceObject.GetComponentsInChildren<MagazineSpawner>(true);
        int looper = 0;

        foreach (MagazineSpawner spawner in spawners)
        {
            if (spawner.HandControlMode == MagazineSpawner.ControlMode.GrabMiscMode)
            {
                // looper counts every spawner in the array, not only matching ones, so only the
                // spawner at index 0 fills the first pair; any later match fills the second pair,
                // replacing an earlier one.
                if (looper == 0)
                {
                    handWeaponSpawner = spawner;
                    grabbedHandWeapon = spawner.GrabbedObject;
                    spawner.UnGrab();
                }
                else
                {
                    handWeaponSpawner2 = spawner;
                    grabbedHandWeapon2 = spawner.GrabbedObject;
                    spawner.UnGrab();
                }
            }
            looper++;
        }

        // Rig position before the move, used to carry each held object by the same displacement.
        Vector3 origPosVR = VRSpace.transform.position;

        // Example: DashOrigin (0,0,0), destination (10,0,0), head 0.5 m east of the rig, and
        // DashFactor 0.5 put the rig at (4.75,0,0).
        VRSpace.transform.position = Vector3.Lerp(DashOrigin, DashDestination - PlayerOffset, DashFactor);
        PlayerCapsule.Reset();

        if (grabbedHandWeapon != null)
        {
            // The topmost object in the joint chain is moved, keeping its offset from the rig, so
            // the jointed bodies follow it.
            GameObject foundObject = FindTopJointObject(grabbedHandWeapon);
            Vector3 diff = foundObject.transform.position - origPosVR;
            foundObject.transform.position = VRSpace.transform.position + diff;
            handWeaponSpawner.Grab(grabbedHandWeapon);
        }
        if (grabbedHandWeapon2 != null)
        {
            GameObject foundObject = FindTopJointObject(grabbedHandWeapon2);
            Vector3 diff = foundObject.transform.position - origPosVR;
            foundObject.transform.position = VRSpace.transform.position + diff;
            handWeaponSpawner2.Grab(grabbedHandWeapon2);
        }

        // The move finishes only once progress reaches 1, which happens at once when dash mode is
        // off.
        if (DashFactor >= 1)
        {
            IsMoving = false;
        }
        
    }

    private void Teleport()
    {
        // Bad and None destinations start no movement.
        if (destinationType == ArcTeleporter.Destinations.Good)
        {
            IsMoving = true;
            DashOrigin = VRSpace.transform.position;
            DashDestination = destination;
            DashFactor = 0;
        }
    }

    private GameObject FindTopJointObject(GameObject gameObject)
    {
        // Follows Joint.connectedBody links until an object has no joint or no connected body, and
        // returns that object.
        Joint joint = gameObject.GetComponent<Joint>();
        if (joint == null || joint.connectedBody == null)
        {
            return gameObject;
        }

        return FindTopJointObject(joint.connectedBody.gameObject);
    }

    private Transform reference
    {
        get
        {
            return gameObject.transform.root;
        }
    }

    private bool IsNotOverrided()
    {
        // A hand assigned to snap turning cannot teleport; IsOverrided is simply the negation of
        // this.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode == Settings.SnapTurningMode.LeftHandRotates && VRWrapper.IsLeftHand)
        {
            return false;
        }
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.CurrentSnapTurningMode == Settings.SnapTurningMode.RightHandRotates && VRWrapper.IsRightHand)
        {
            return false;
        }
        return true;
    }

    private bool IsOverrided()
    {
        return !IsNotOverrided();
    }

    private void Update()
    {
        // Grows every frame, even when not moving; Teleport resets it to 0 to start a new dash.
        DashFactor += Time.deltaTime * 7;
        // Cleanup previous arc visual
        foreach (GameObject marker in arcMarkers)
        {
            if (marker != null)
            {
                // Arc markers are destroyed and rebuilt every frame rather than moved.
                Destroy(marker);
            }
        }
        arcMarkers.Clear();
        arcSegments.Clear();

        // Clearing the type here removes both destination markers at the end of Update.
        if (IsOverrided())
        {
            destinationType = Destinations.None;
        }

        // Clears the block on the frame of release, before the held-button check below runs.
        if (VRWrapper.JustTeleportReleased())
        {
            DisableTeleportUntilRelease = false;
        }

        // The arc cleanup above has already run, so switching away from teleport style leaves no
        // stale arc.
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.PreferredMovementStyle != Settings.MovementStyle.Teleport)
        {
            return;
        }

        // Update position
        if (IsMoving)
        {
            MovePlayerTowardsDistination();
        }

        if (VRWrapper.IsTeleportDown() && !DisableTeleportUntilRelease && IsNotOverrided())
        {
            // Per-step forward displacement; its length equals markerSpacing when
            // transform.forward has unit length.
            Vector3 segmentDisplacement = transform.forward * markerSpacing;
            // Per-step-squared vertical drop. Example: spacing 0.75 and gravity -0.05 give -0.0375
            // per i², so at step 10 the arc is 7.5 m out and 3.75 m lower.
            Vector3 arcDisplacement = new Vector3(0, segmentDisplacement.magnitude * markerGravity, 0.0f);

            destinationType = Destinations.None;

            // Generate arc destination
            for (int i = 1; i < 100; i++)
            {
                int a = i - 1;

                TeleportArcSegment segment = new TeleportArcSegment();
                // Each segment joins the parabola points for steps i-1 and i, up to 99 segments.
                segment.nextPosition = transform.position + segmentDisplacement * i + arcDisplacement * i * i;
                segment.previousPosition = transform.position + segmentDisplacement * a + arcDisplacement * a * a;
                segment.direction = segment.nextPosition - segment.previousPosition;
                segment.length = segment.direction.magnitude;

                arcSegments.Add(segment);

                Ray ray = new Ray(segment.previousPosition, segment.direction);

                RaycastHit hit;

                int mask = (1 << 10) | (1 << 13) | (1 << 28);

                // The ray may reach 100 m, but only a hit inside the current segment's length
                // counts, so the first segment that strikes something ends the search.
                if (Physics.Raycast(ray, out hit, 100f, mask) && hit.distance <= segment.length && !hit.collider.isTrigger) // Layer filter: only layers 10, 13 and 28
                {
                    // Hit an object within this segment, check if it can be stood on
                    Vector3 capsule0 = new Vector3(hit.point.x, hit.point.y + 1.5f, hit.point.z);
                    // Checks a capsule from 0.5 m to 1.5 m above the hit point, radius 0.2, for
                    // overlap with the same layers, to make sure there is room to stand.
                    Vector3 capsule1 = new Vector3(hit.point.x, hit.point.y + 0.5f, hit.point.z);
                    float capsule_scale = 0.2f;
                    // A dot above 0.5 means the surface normal is within 60° of straight up.
                    if (hit.collider.gameObject.tag == "TeleportPlane" && !Physics.CheckCapsule(capsule0, capsule1, capsule_scale, mask) && Vector3.Dot(Vector3.up, hit.normal) > 0.5f)
                    {
                        // Item is a teleport plane facing up with no barriers, so it's a good destination
                        destinationType = Destinations.Good;
                    } else
                    {
                        // Go forward a little bit (relative to hit surface normal) to not hit our own collider, then
                        // cast a ray downwards that will check for a floor
                        RaycastHit hit1;
                        // Steps 0.3 m (0.2 × 1.5) away from the surface along its normal and looks
                        // straight down for a floor; this covers hits on walls or edges.
                        bool floor_found = Physics.Raycast(new Ray(hit.point + hit.normal * capsule_scale * 1.5f, Vector3.down), out hit1, 100f, mask);

                        // When nothing is found, hit1 keeps its default values, but floor_found is
                        // tested first below so they are never used.
                        capsule0 = new Vector3(hit1.point.x, hit1.point.y + 1.5f, hit1.point.z);
                        capsule1 = new Vector3(hit1.point.x, hit1.point.y + 0.5f, hit1.point.z);
                        // alternative detection method if our normal has failed us
                        if (floor_found && hit1.collider.gameObject.tag == "TeleportPlane" && !Physics.CheckCapsule(capsule0, capsule1, capsule_scale, mask))
                        {
                            destinationType = Destinations.Good;
                            // since we did a raycast anyways, lets just use it for our destination
                            hit.point = hit1.point;
                        } else
                        {
                            // We could not confirm that the surface allows teleportation
                            destinationType = Destinations.Bad;
                        }
                    }
                    // For Bad hits this is still set, so the red destination marker shows where
                    // the arc struck.
                    destination = hit.point;

                    // Stops the walk, so markers are drawn only up to and including the segment
                    // that hit.
                    break;
                }
            }

            
            // Without any hit, destinationType stays None and all 99 segments get the bad-arc
            // prefab.
            foreach (TeleportArcSegment segment in arcSegments)
            {
                GameObject markerInstance;
                // Evaluate arc destination
                if (destinationType == Destinations.Good)
                {
                    // Good destination
                    markerInstance = Instantiate(goodArcMarkerPrefab);
                }
                else
                {
                    // Bad destination
                    markerInstance = Instantiate(badArcMarkerPrefab);
                }

                // (Temporarily) create arc visual piece
                markerInstance.transform.position = (segment.previousPosition + segment.nextPosition) * 0.5f;
                // Each marker sits at the middle of its segment, pointing along it.
                markerInstance.transform.forward = segment.direction;

                arcMarkers.Add(markerInstance);
            }

            if (destinationType == Destinations.Good)
            {
                // Create destination visual if it doesn't exist yet
                if (destinationMarker == null)
                {
                    destinationMarker = Instantiate(destinationMarkerPrefab);
                }

                // Position destination
                destinationMarker.transform.position = destination;
            }
            if (destinationType == Destinations.Bad)
            {
                // Create destination visual if it doesn't exist yet
                if (badDestinationMarker == null)
                {
                    badDestinationMarker = Instantiate(badDestinationMarkerPrefab);
                }

                // Position destination
                badDestinationMarker.transform.position = destination;
            }
        }
        else // Not holding down trigger
        {
            // Releasing starts a move only if the last arc was Good; the type is then cleared so
            // the markers go away.
            if (VRWrapper.JustTeleportReleased() && IsNotOverrided())
            {
                Teleport();
                destinationType = Destinations.None;
            }
        }

        // The destination markers are made once and reused; this end-of-frame cleanup keeps only
        // the one that matches the current type.
        if (destinationType == Destinations.Bad && destinationMarker != null)
        {
            Destroy(destinationMarker);
            destinationMarker = null;
        }
        if (destinationType == Destinations.Good && badDestinationMarker != null)
        {
            Destroy(badDestinationMarker);
            badDestinationMarker = null;
        }
        if (destinationType == Destinations.None)
        {
            if (destinationMarker != null)
            {
                Destroy(destinationMarker);
                destinationMarker = null;
            }
            if (badDestinationMarker != null)
            {
                Destroy(badDestinationMarker);
                badDestinationMarker = null;
            }
        }
    }
}
