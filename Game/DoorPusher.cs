/*
 * Pushes PushTarget directly away from this object with PushForce while anything stays in its
 * trigger; with KeepPushingOnceTriggered, the first contact makes it push every physics step
 * after.
 */
using UnityEngine;

public class DoorPusher : MonoBehaviour
{
	public float PushForce = 10f;

	public Rigidbody PushTarget;

	public bool KeepPushingOnceTriggered;

	private bool Triggered;

	private void OnTriggerStay()
	{
		Push();
		Triggered = true;
	}

	private void FixedUpdate()
	{
		if (Triggered && KeepPushingOnceTriggered)
		{
			Push();
		}
	}

	private void Push()
	{
		if (PushTarget != null)
		{
			PushTarget.AddForce((PushTarget.transform.position - base.transform.position).normalized * PushForce);
		}
	}
}
