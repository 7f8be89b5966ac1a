/*
 * Replaces an object with a broken version, after an optional delay, when its Damageable dies or
 * it takes a strong enough collision. Start attaches a one-health Damageable if none exists and
 * hooks its death event to StartBreak.
 */
using UnityEngine;

public class Breakable : MonoBehaviour {
  public float BreakForce = 0.0f;
  public GameObject BrokenVersion;
  public bool NotPhysical;
  public float BreakDelay = 0.0f;
  public bool BreakOnDeath = true;
  public bool InheritScale = true;
  public bool ForceParentless = false;

  bool Broken = false;

  // Start is called before the frame update
  void Start() {
    Damageable DA_Sys = GetComponent<Damageable>();
    if (DA_Sys == null) {
      DA_Sys = gameObject.AddComponent<Damageable>();
      DA_Sys.MaxHealth = 1;
    }
    DA_Sys.OnDeathHandler += StartBreak;
  }

  private void OnCollisionEnter(Collision collision) {
    // A collision breaks the object only if its impulse reaches BreakForce; with the default of
    // zero, any contact does.
    if (collision.impulse.magnitude < BreakForce || BrokenVersion == null || NotPhysical) {
      return;
    }

    StartBreak();
  }

  // Used to dodge CS0428
  public void StartBreak() {
    Invoke("Break", BreakDelay);
  }

  void Break() {
    if (Broken) {
      return;
    }

    if (BrokenVersion != null) {
      GameObject NewBreakable = GameObject.Instantiate(BrokenVersion);
      Grabbable GrabSys = GetComponent<Grabbable>();
      // When held or forced parentless, the pieces go to the map's drop container rather than the
      // object's current parent, falling back to a GameObject named DropContainer when no map is
      // set.
      if (!ForceParentless && (GrabSys == null || !GrabSys.IsGrabbed)) {
        NewBreakable.transform.parent = transform.parent;
      } else {
        if (Singleton<GlobalGameInfo>.Instance.Map != null) {
          NewBreakable.transform.parent = Singleton<GlobalGameInfo>.Instance.Map.DropContainer.transform;
        } else {
          NewBreakable.transform.parent = GameObject.Find("DropContainer").transform;
        }
      }
      NewBreakable.transform.position = transform.position;
      NewBreakable.transform.rotation = transform.rotation;
      if (InheritScale) {
        NewBreakable.transform.localScale = transform.localScale;
      }

      if (GrabSys != null && GrabSys.IsGrabbed) {
        GrabSys.Release();
      }
      if (ForceParentless) {
        // ForceParentless overrides the inherited scale with the prefab's own scale.
        NewBreakable.transform.localScale = BrokenVersion.transform.localScale;
      }

      Destroy(gameObject);
    } else if (GetComponent<Rigidbody>() == null) {
      Rigidbody RB = gameObject.AddComponent<Rigidbody>();
      // Without a broken version the object itself tumbles away, at up to 5 units per second
      // sideways and vertically and 0.25 along z, with strong spin about x and y.
      RB.velocity = new Vector3(Random.Range(-1f, 1f) * 5.0f, Random.Range(-1f, 1f) * 5.0f, Random.Range(-1f, 1f) * 0.25f);
      RB.angularVelocity = new Vector3(Random.Range(-1f, 1f) * 200, Random.Range(-1f, 1f) * 200, Random.Range(-1f, 1f) * 5);
    } else {
      Debug.Log("Don't know what to do on death");
    }

    Broken = true;
  }
}
