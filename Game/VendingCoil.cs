/*
 * Runs one slot of a vending machine for a mutator. Start checks the save file, picks the normal
 * or alternative prefab, and places three display copies stripped of physics, grabbing and
 * colliders. A button press starts a half-second spin in Update that slides those copies down and
 * turns the coil once. At the end of the spin it spawns a full product at the front position.
 * Locked slots do nothing in Start or Update and never subscribe to the button.
 */
using UnityEngine;

public class VendingCoil : MonoBehaviour
{
    public SaveFile.MutatorUnlockFlags Mutator;

    public Pressable ActivateButton;

    public GameObject ProductPrefab;
    public GameObject AltPrefab;

    public Transform Pos1;
    public Transform Pos2;
    public Transform Pos3;

    public AudioSource MotorAudio;
    public AudioClip StartMotor;
    public AudioClip StopMotor;

    GameObject Product1;
    GameObject Product2;
    GameObject Product3;

    bool IsAnimating;
    /// <summary>
    /// Runs from 0 to just over 1 during a spin, and 0 also marks the first spin frame, which plays
    /// the start sound.
    /// </summary>
    float AnimationFactor;

    Vector3 StartEuler;

    bool Unlocked;
    public bool IsUnlocked
    {
        get { return Unlocked; }
    }

    // Start is called before the first frame update
    void Start()
    {
        //check unlocked
        Unlocked = GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.IsUnlocked(Mutator);

        if (!Unlocked)
        {
            // Returning here leaves the button unsubscribed and the products null, so Update must
            // check Unlocked first.
            return;
        }

        // determine if we are using normal or alt world prefab
        if (GlobalGameInfo.Instance.GameSettings.NoNeedles && AltPrefab != null)
        {
            ProductPrefab = AltPrefab;
        }
        ActivateButton.OnPress += StartSpin;

        StartEuler = transform.localEulerAngles;

        Product1 = Object.Instantiate(ProductPrefab);
        Product1.transform.position = Pos1.position;
        Product1.transform.rotation = Pos1.rotation;
        Product1.transform.parent = transform.parent;

        // Display copies lose their rigidbody, grab component and every collider so they stay in
        // place and cannot be picked up. DestroyImmediate removes these at once instead of at
        // frame end.
        Object.DestroyImmediate(Product1.GetComponent<Rigidbody>());
        Object.DestroyImmediate(Product1.GetComponent<Grabbable>());
        foreach (Collider Col in Product1.GetComponentsInChildren<Collider>())
        {
            Object.DestroyImmediate(Col);
        }

        Product2 = Object.Instantiate(ProductPrefab);
        Product2.transform.position = Pos2.position;
        Product2.transform.rotation = Pos2.rotation;
        Product2.transform.parent = transform.parent;

        Object.DestroyImmediate(Product2.GetComponent<Rigidbody>());
        Object.DestroyImmediate(Product2.GetComponent<Grabbable>());
        foreach (Collider Col in Product2.GetComponentsInChildren<Collider>())
        {
            Object.DestroyImmediate(Col);
        }

        Product3 = Object.Instantiate(ProductPrefab);
        Product3.transform.position = Pos3.position;
        Product3.transform.rotation = Pos3.rotation;
        Product3.transform.parent = transform.parent;

        Object.DestroyImmediate(Product3.GetComponent<Rigidbody>());
        Object.DestroyImmediate(Product3.GetComponent<Grabbable>());
        foreach (Collider Col in Product3.GetComponentsInChildren<Collider>())
        {
            Object.DestroyImmediate(Col);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!Unlocked)
        {
            return;
        }

        bool SpawnProduct = false;

        if (IsAnimating)
        {
            if (AnimationFactor == 0f)
            {
                MotorAudio.Stop();
                MotorAudio.PlayOneShot(StartMotor);
            }

            // Doubling deltaTime makes a spin last about 0.5 seconds: at 60 fps each frame adds
            // about 0.033, so the factor passes 1 after 30 frames.
            AnimationFactor += Time.deltaTime * 2f;
            if (AnimationFactor > 1f)
            {
                // Resetting to 0 before the positions and angle below are written snaps the copies
                // back to their slots and the coil's x angle back to 0 on the final frame.
                AnimationFactor = 0f;
                IsAnimating = false;
                SpawnProduct = true;

                MotorAudio.Stop();
                MotorAudio.PlayOneShot(StopMotor);
            }


            // Copies drop along the coil's up axis by up to 0.125 units, for example 0.0625 at
            // factor 0.5.
            Product1.transform.position = Pos1.position - transform.up * 0.125f * AnimationFactor;
            Product2.transform.position = Pos2.position - transform.up * 0.125f * AnimationFactor;
            Product3.transform.position = Pos3.position - transform.up * 0.125f * AnimationFactor;

            if (SpawnProduct)
            {
                // The spawned product keeps the prefab's physics and grab components. It appears
                // where the front copy sat at the bottom of its travel.
                GameObject Prod = Object.Instantiate(ProductPrefab);
                Prod.transform.position = Pos1.position - transform.up * 0.125f;
                Prod.transform.rotation = Pos1.rotation;
                Prod.transform.parent = transform.parent;
            }


            // The x angle goes from 0 to -360 over the spin, one full turn, while y and z keep
            // their start values.
            transform.localEulerAngles = new Vector3(AnimationFactor * -360f, StartEuler.y, StartEuler.z);

        }


    }

    void StartSpin()
    {
        // Pressing again mid-spin leaves the current spin running unchanged.
        IsAnimating = true;
    }

}
