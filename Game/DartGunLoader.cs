/*
 * Fills the sibling DartGun with darts when this object starts.
 */
using UnityEngine;

public class DartGunLoader : MonoBehaviour
{
	private void Start()
	{
		gameObject.GetComponent<DartGun>().Reload();
	}
}
