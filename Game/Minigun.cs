/*
 * Adds minigun behaviour on top of GunController. Each fired round randomizes the shot pitch and
 * throws a pooled empty case out from MagazineSnapLocation. Update spins the barrel while the
 * trigger is held and lets it wind down otherwise. OnEnable caches the helper components, moves
 * the rigidbody's centre of mass to CenterOfGravity and marks in the game controller that the
 * minigun has been touched.
 */
using UnityEngine;

public class Minigun : GunController
{
    private TrackedObjectPhysicsCalculator TOPC;
    private PitchRandomizer MinigunPitchRandomizer;
    private MinigunBarrelAnimator BarrelAnimator;
    public Transform CenterOfGravity;

    protected override void SendHapticPulse()
    {
        if (VRWrapper != null)
        {
            // Both hands get the same short pulse.
            VRWrapper.SendHapticPulse(0.01f, 1000f, 0.5f);
        }
        if (SecondaryVRWrapper != null)
        {
            SecondaryVRWrapper.SendHapticPulse(0.01f, 1000f, 0.5f);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        TOPC = GetComponent<TrackedObjectPhysicsCalculator>();
        BarrelAnimator = GetComponent<MinigunBarrelAnimator>();
        MinigunPitchRandomizer = GunAudioSource.gameObject.GetComponent<PitchRandomizer>();

        // Converts CenterOfGravity into the gun's local space and multiplies by the x component of
        // lossyScale.
        GetComponent<Rigidbody>().centerOfMass = transform.InverseTransformPoint(CenterOfGravity.position) * transform.lossyScale.x;
        Singleton<GlobalGameInfo>.Instance.GameControllerInstance.MinigunTouched = true;
    }

    protected override void OnDisable()
    {

    }

    protected override void Fire()
    {
        MinigunPitchRandomizer.RandomizePitch();
        base.Fire();
        // A case is thrown for every round that goes through Fire.
        SpitOutEmptyShell();
    }

    protected override void Update()
    {
        base.Update();

        if (IsTriggerDown && !TriggerStillDownFromGrab)
        {
            BarrelAnimator.SetState(MinigunBarrelAnimator.BarrelState.SPINNING);
        }
        else
        {
            // A barrel that has already stopped is not put back into the slowing state.
            if (BarrelAnimator.BarrelIsNotStopped)
            {
                BarrelAnimator.SetState(MinigunBarrelAnimator.BarrelState.SLOWING_DOWN);
            }
        }
    }

    private void SpitOutEmptyShell()
    {
        GameObject smg = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameObjectPooler.GetPooledObject(ObjectPooler.PooledObjectID.MinigunEmptyCase);

        smg.transform.position = MagazineSnapLocation.position;
        smg.transform.rotation = MagazineSnapLocation.rotation;
        Rigidbody smgRB = smg.GetComponent<Rigidbody>();
        // Random speed upward, right and slightly forward from the muzzle, so cases scatter.
        smgRB.velocity = BulletSpawnPoint.up * (1.5f + Random.value) + BulletSpawnPoint.right * (3f + Random.value * 2f) + BulletSpawnPoint.forward * Random.value * 1f;
        // Half of the gun's own smoothed motion is added so cases follow a swung gun instead of
        // hanging in place.
        smgRB.velocity += TOPC.GetSmoothedLinearVelocity() * 0.5f;
        smgRB.angularVelocity = new Vector3(30f - 60f * Random.value, 30f - 60f * Random.value, 30f - 60f * Random.value);
        smgRB.angularVelocity += TOPC.GetSmoothedAngularVelocity() * 0.5f;
    }
}
