/*
 * Keeps a crate's lid hinged shut until Open is called, then throws off the two clips, frees the
 * lid and plays effects and sound. Start saves the hinge's configured limits and replaces them
 * with 0 to 0, which holds the lid closed. Open restores the saved limits once, guarded by
 * HasOpened. After opening, Update runs the hinge motor only while the lid is more than 2 degrees
 * past its lower limit.
 */
using UnityEngine;

public class LootCrateController : MonoBehaviour
{
    public GameObject Lid;
    public GameObject ClipLeft;
    public GameObject ClipRight;

    public HingeJoint LidHinge;
    public Rigidbody ClipLeftRB;
    public Rigidbody ClipRightRB;

    public ParticleSystem[] ParticleEffects;

    private JointLimits OriginalLimits;

    private bool HasOpened = false;

    private AudioSource OpenSound;

    // Start is called before the first frame update
    void Start()
    {
        OriginalLimits = LidHinge.limits;
        JointLimits lockedJoint = new JointLimits();
        lockedJoint.min = 0;
        lockedJoint.max = 0;
        LidHinge.limits = lockedJoint;

        foreach (ParticleSystem ps in ParticleEffects)
        {
            ps.Stop();
        }

        OpenSound = GetComponent<AudioSource>();
    }

    public void Open()
    {
        if (HasOpened)
        {
            return;
        }

        foreach (ParticleSystem ps in ParticleEffects)
        {
            ps.Play();
        }

        // Each clip is detached from the crate and handed to physics, then pushed and spun by
        // random amounts.
        ClipLeftRB.transform.parent = null;
        ClipLeftRB.isKinematic = false;
        ClipLeftRB.AddRelativeForce(new Vector3(Random.Range(-10, 10), Random.Range(-25, -40), Random.Range(-10, 10)));
        ClipLeftRB.AddRelativeTorque(new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), Random.Range(-200, 200)));

        ClipRightRB.transform.parent = null;
        ClipRightRB.isKinematic = false;
        ClipRightRB.AddRelativeForce(new Vector3(Random.Range(-10, 10), Random.Range(-25, -40), Random.Range(-10, 10)));
        ClipRightRB.AddRelativeTorque(new Vector3(Random.Range(-200, 200), Random.Range(-200, 200), Random.Range(-200, 200)));

        LidHinge.limits = OriginalLimits;

        HasOpened = true;

        // The crate may have no AudioSource, in which case GetComponent left this null.
        if (OpenSound != null)
        {
            OpenSound.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (HasOpened == true)
        {
            // For example, with a lower limit of -10, the motor runs while the angle is above -8
            // and switches off once the lid is within 2 degrees of the limit.
            if (LidHinge.angle > LidHinge.limits.min + 2)
            {
                LidHinge.useMotor = true;
                return;
            }
        }

        LidHinge.useMotor = false;
    }
}
