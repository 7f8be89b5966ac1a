/*
 * Once more than a second has passed, the map has finished loading and all its enemies are dead,
 * opens the elevator doors, shows the arrow and tags the floor as a teleport plane, a single time.
 */
using UnityEngine;

public class ElevatorDoorOpener : MonoBehaviour
{
	public SlidingDoor[] Doors;

	public GameObject Arrow;

	public GameObject ElevatorFloor;

	private bool DoorsClosed = true;

	private float TimeSinceCreation;

	private void Update()
	{
		if (DoorsClosed && TimeSinceCreation > 1f && Singleton<GlobalGameInfo>.Instance.Map != null && Singleton<GlobalGameInfo>.Instance.Map.AllEnemiesDead() && Singleton<GlobalGameInfo>.Instance.Map.FinishedLoading)
		{
			DoorsClosed = false;
			if (Arrow != null)
			{
				Arrow.SetActive(value: true);
			}
			SlidingDoor[] doors = Doors;
			foreach (SlidingDoor slidingDoor in doors)
			{
				slidingDoor.Open();
			}
			if (ElevatorFloor != null)
			{
				ElevatorFloor.tag = "TeleportPlane";
			}
		}
		else
		{
			// The timer only advances while the doors are still closed.
			TimeSinceCreation += Time.deltaTime;
		}
	}
}
