using UnityEngine;

public class ClaymoreTrap : MonoBehaviour
{
    public GameObject BulletPrefab;
    public GameObject MuzzleFlashPrefab;
    public GameObject MuzzleFlashPrefabAudio;
    public AudioSource HumSound;
    public GameObject BrokenEffect1;
    public GameObject BrokenEffect2;

    public Transform[] Trap1ExitPoints;
    public Transform[] Trap2ExitPoints;

    public GameObject LaserPrefab;
    public Transform LaserExit;
    public Transform LaserStart;
    public Transform LaserEnd;

    public GameObject BaseModelOK1;
    public GameObject BaseModelOK2;
    public GameObject BaseModelBroken1;
    public GameObject BaseModelBroken2;
    public Damageable TrapDamageable1;
    public Damageable TrapDamageable2;
    public AnimatedTexture LaserLight1;
    public AnimatedTexture LaserLight2;

    GameObject Laser;
    LaserBeam Beam;

    bool HasPlayedFireSound;

    CapsuleCollider LaserCollider;

    private bool IsActive = true;

    int LaserLayerMask;

    // Start is called before the first frame update
    void Start()
    {
        // this trap should only be active in 30% of the mines
        if(UnityEngine.Random.value < 0.7f)
        {
            Destroy(gameObject);
            // Destroy only takes effect after this frame, so returning here keeps a removed mine
            // from spawning a laser or subscribing to death events.
            return;
        }

        // activate laser
        Laser = Instantiate(LaserPrefab);
        Laser.transform.position = LaserExit.position;
        Laser.transform.rotation = LaserExit.rotation;
        Beam = Laser.GetComponent<LaserBeam>();
        Beam.ProjectBeam();

        // subscribe to death event
        TrapDamageable1.OnDeathHandler += OnDeath1;
        TrapDamageable2.OnDeathHandler += OnDeath2;

        LaserCollider = GetComponentInChildren<CapsuleCollider>();

        LaserLayerMask = 1682689;
    }

    private void OnDestroy()
    {
        // This also runs for mines removed in Start. Laser is still null then, so only the lights
        // and hum are reset.
        DeactivateLaser();
    }

    /// <summary>
    /// Can be called repeatedly: a death, the trigger and destruction may each call it for the same
    /// mine.
    /// </summary>
    void DeactivateLaser()
    {
        LaserLight1.SetFrame(1);
        LaserLight2.SetFrame(1);

        if (Laser != null)
        {
            Destroy(Laser);
        }

        Laser = null;

        HumSound.Stop();
    }



    void OnDeath1()
    {
        BaseModelOK1.SetActive(false);
        BaseModelBroken1.SetActive(true);
        // If TrapDamageable1 already reports dead here, FireShots1 fires nothing and only the
        // other half shoots.
        DeactivateLaser();

        // death of either one half of the claymore triggers the entire claymore
        TriggerTrap();

        BrokenEffect1.SetActive(true);
    }

    void OnDeath2()
    {
        BaseModelOK2.SetActive(false);
        BaseModelBroken2.SetActive(true);
        DeactivateLaser();

        // death of either one half of the claymore triggers the entire claymore
        TriggerTrap();

        BrokenEffect2.SetActive(true);
    }

    void TriggerTrap()
    {
        // IsActive is cleared after the first trigger, so later deaths or laser hits fire nothing
        // more.
        if(!IsActive)
        {
            return;
        }

        FireShots1();
        FireShots2();
        DeactivateLaser();
        IsActive = false;
    }

    void FireShots1()
    {
        if (TrapDamageable1.IsDead())
        {
            return;
        }

        // fire a shot from each trap exit point
        foreach (Transform exitPoint in Trap1ExitPoints)
        {
            // Only the exit point named "Middle" uses the audio flash, giving one firing sound per
            // half.
            if(exitPoint.gameObject.name == "Middle")
            {
                FireFrom(exitPoint, true, true);
                continue;
            }
            FireFrom(exitPoint, true, false);
        }

        
    }

    void FireShots2()
    {
        if (TrapDamageable2.IsDead())
        {
            return;
        }

        // fire a shot from each trap exit point
        foreach (Transform exitPoint in Trap2ExitPoints)
        {
            if (exitPoint.gameObject.name == "Middle")
            {
                FireFrom(exitPoint, false, true);
                continue;
            }
            FireFrom(exitPoint, false, false);
        }
    }

    /// <summary>
    /// Each pellet flies along t.forward plus a random offset from -0.15 to 0.15 on every axis,
    /// scaled by 25: forward (0,0,1) with offset (0.15,0,-0.1) gives velocity (3.75,0,22.5).
    /// </summary>
    void FireFrom(Transform t, bool isOne, bool hasAudio)
    {
        // instanciate muzzle flash at specific point in space
        GameObject muzzleFlash;
        if(hasAudio)
        {
            muzzleFlash = Instantiate(MuzzleFlashPrefabAudio);
            HasPlayedFireSound = true;
        }
        else
        {
            muzzleFlash = Instantiate(MuzzleFlashPrefab);
        }
        muzzleFlash.transform.position = t.position;
        muzzleFlash.transform.rotation = t.rotation;

        // instanciate bullet and set its position to exit point and direction
        GameObject bullet = Instantiate(BulletPrefab);
        bullet.transform.position = t.position;
        bullet.transform.forward = t.forward;

        // retrieve rb and controller
        Rigidbody bulletRb = bullet.GetComponent<Rigidbody>();
        BulletController bc = bullet.GetComponent<BulletController>();

        // set owner
        if(isOne)
        {
            bc.Owner = TrapDamageable1;
        }
        else
        {
            bc.Owner = TrapDamageable2;
        }

        // set velocity in forward direction
        bulletRb.velocity = (t.forward.normalized +
            new Vector3(Random.value * 0.15f * 2 - 0.15f, Random.value * 0.15f * 2 - 0.15f, Random.value * 0.15f * 2 - 0.15f)) * 25f;
    }

    void Update()
    {
        if(!IsActive)
        {
            return;
        }

        // Tests a capsule of radius 0.018 from LaserStart to LaserEnd every frame until spent.
        if (Physics.CheckCapsule(LaserStart.position, LaserEnd.position, 0.018f, LaserLayerMask))
        {
            TriggerTrap();
        }
    }
}
