/*
 * Blocks pathfinding over the trigger's bounds half a second after start. When something first
 * stays in the trigger, it opens every linked door and unblocks pathfinding there, then ignores
 * further contact.
 */
using UnityEngine;

public class DoorSensor : MonoBehaviour
{
	public SlidingDoor[] Doors;

	private Collider SensorTrigger;

	private bool Triggered;

	private void Start()
	{
		SensorTrigger = GetComponent<Collider>();
		Invoke("DisablePathfinding", 0.5f);
	}

	private void DisablePathfinding()
	{
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetPathfinding(SensorTrigger.bounds, enable: false);
	}

	private void EnablePathfinding()
	{
		Singleton<GlobalGameInfo>.Instance.GameControllerInstance.SetPathfinding(SensorTrigger.bounds, enable: true);
		Triggered = true;
	}

	private void OnTriggerStay(Collider collider)
	{
		if (Triggered)
		{
			return;
		}
		SlidingDoor[] doors = Doors;
		foreach (SlidingDoor slidingDoor in doors)
		{
			slidingDoor.Open();
			// Runs once per door inside the loop; with no doors Triggered stays false.
			EnablePathfinding();
		}
	}
}
