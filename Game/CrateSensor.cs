/*
 * Opens the linked loot crate while any collider stays inside this trigger.
 */
using UnityEngine;

public class CrateSensor : MonoBehaviour
{
    public LootCrateController LootCrate;
    
    private void OnTriggerStay(Collider collider)
    {
        // Called on every physics step for each collider that stays inside, so Open runs
        // repeatedly.
        LootCrate.Open();
    }
}
