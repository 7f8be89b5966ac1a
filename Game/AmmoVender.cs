/*
 * Stocks three spawn points with magazines the player's weapons can use, and restocks once all
 * have been taken. UpdateMagTypes picks up to three distinct magazine prefabs at random from the
 * player's inventory, and SpawnAmmo places one under each point. Update uses the points' child
 * counts to tell when they are empty and counts down to a restock. Under the GunMagnet mutator,
 * weapon drops are spawned in place of magazines and restocking runs twice as fast.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmmoVender : MonoBehaviour {
  public Transform AmmoSpawnLocation1;
  public Transform AmmoSpawnLocation2;
  public Transform AmmoSpawnLocation3;

  float SpawnTimer = 0;

  GameObject MagType1;
  GameObject MagType2;
  GameObject MagType3;

  // Start is called before the first frame update
  void Start() {
    SpawnAmmo();
  }

    void UpdateMagTypes() {
        MagType1 = MagType2 = MagType3 = null;
        GunController[] AllWeaponControllers = Singleton<GlobalGameInfo>.Instance.PlayerControllerInstance.Inventory.AllWeaponControllers;
        List<GameObject> LoadableWeapons = new List<GameObject>();
        foreach (GunController gc in AllWeaponControllers) {
            // Duplicates are skipped so two guns sharing a magazine don't make it likelier, and
            // null slots or guns without a magazine are ignored.
            if (gc != null && gc.MagazinePrefab != null && !LoadableWeapons.Contains(gc.MagazinePrefab))
                LoadableWeapons.Add(gc.MagazinePrefab);
        }
        for (int i = 0; i < 3; ++i) {
            if (LoadableWeapons.Count == 0) 
                break;
            // Removing the chosen prefab keeps the picks distinct; with fewer than three
            // candidates the later slots stay null and SpawnAmmo skips them.
            GameObject target = LoadableWeapons[Random.Range(0, LoadableWeapons.Count)];
            LoadableWeapons.Remove(target);
            if (MagType1 == null) MagType1 = target;
            else if (MagType2 == null) MagType2 = target;
            else if (MagType3 == null) { MagType3 = target; break; }
        }
    }

  // Update is called once per frame
  void Update() {
    // The timer advances only while all three points have no children, which is how taken pickups
    // are detected.
    if (AmmoSpawnLocation1.childCount == 0 && AmmoSpawnLocation2.childCount == 0 && AmmoSpawnLocation3.childCount == 0) {
      SpawnTimer += Time.deltaTime;
      if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSettings.ActiveMutator == Mutator.GunMagnet) {
        // Adding delta twice halves the wait, so under GunMagnet a restock comes after 15 seconds
        // rather than 30.
        SpawnTimer += Time.deltaTime;
      }
    }
    if (SpawnTimer > 30f && AmmoSpawnLocation1.childCount == 0) {
      SpawnAmmo();
      SpawnTimer = 0;
    }
  }

  void SpawnAmmo() {
    UpdateMagTypes();
    if (Singleton<GlobalGameInfo>.Instance.GameControllerInstance.GameSettings.ActiveMutator == Mutator.GunMagnet) {
      // Both drops sit just below the middle point, half a unit to either side; parenting them
      // under the first and third points lets the child counts in Update see them.
      GameObject NewAmmo = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(100f, 1, AmmoSpawnLocation2.position - AmmoSpawnLocation2.up + AmmoSpawnLocation2.right * 0.5f, true);
      NewAmmo.transform.parent = AmmoSpawnLocation1;
      NewAmmo.GetComponent<WeaponPickup>().CustomLocation = true;
      GameObject NewAmmo2 = Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SpawnDrops(100f, 1, AmmoSpawnLocation2.position - AmmoSpawnLocation2.up - AmmoSpawnLocation2.right * 0.5f, true);
      NewAmmo2.transform.parent = AmmoSpawnLocation3;
      NewAmmo2.GetComponent<WeaponPickup>().CustomLocation = true;
      return;
    }

    if (MagType1 != null) {
      GameObject Ammo1 = GameObject.Instantiate(MagType1);
      Ammo1.transform.position = AmmoSpawnLocation1.position;
      Ammo1.transform.eulerAngles = new Vector3(0, Random.value * 360, 0);
      Ammo1.transform.parent = AmmoSpawnLocation1;
      Ammo1.GetComponent<Loadable>().NewPickup = true;
    }

    if (MagType2 != null) {
      GameObject Ammo2 = GameObject.Instantiate(MagType2);
      Ammo2.transform.position = AmmoSpawnLocation2.position;
      Ammo2.transform.eulerAngles = new Vector3(0, Random.value * 360, 0);
      Ammo2.transform.parent = AmmoSpawnLocation2;
      Ammo2.GetComponent<Loadable>().NewPickup = true;
    }

    if (MagType3 != null) {
      GameObject Ammo3 = GameObject.Instantiate(MagType3);
      Ammo3.transform.position = AmmoSpawnLocation3.position;
      Ammo3.transform.eulerAngles = new Vector3(0, Random.value * 360, 0);
      Ammo3.transform.parent = AmmoSpawnLocation3;
      Ammo3.GetComponent<Loadable>().NewPickup = true;
    }
  }
}
