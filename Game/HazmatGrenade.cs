/*
 * On impact the grenade plays its sound, removes its Rigidbody so it stops, settles on the mean
 * contact point and starts its disappear countdown.
 */
using UnityEngine;

public class HazmatGrenade : MonoBehaviour {

	void OnCollisionEnter(Collision collision) {
		GetComponent<AudioSource> ().Play ();
		Destroy (GetComponent<Rigidbody> ());
		Vector3 point = Vector3.zero;
		Vector3 normal = Vector3.zero;
		foreach(ContactPoint cp in collision.contacts){
			point += cp.point;
			normal += cp.normal;
		}

		point /= collision.contacts.Length;
		normal /= collision.contacts.Length;

		// Averaged point pushed 0.05 units along the averaged normal, e.g. two contacts at y 0 and
		// 0.2 with up normals give y 0.15.
		transform.position = point + normal * 0.05f;

		GetComponent<DisappearWithTime> ().IsCountingDown = true;

	}

}
