/*
 * Destroys the object once it falls below DeleteHeight on the world Y axis.
 */
using UnityEngine;

public class DestroyIfOutOfLevel : MonoBehaviour
{
	public float DeleteHeight = -300f;

	private void Update()
	{
		if (base.transform.position.y < DeleteHeight)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
