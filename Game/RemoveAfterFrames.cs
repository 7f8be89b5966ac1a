using UnityEngine;

public class RemoveAfterFrames : MonoBehaviour
{
	public int FrameToWait = 2;

	// Update is called once per frame
	void Update ()
	{
		// Removes the object after this many Update calls; 0 or less removes it on the first.
		this.FrameToWait -= 1;
		if (this.FrameToWait <= 0)
		{
			Destroy(this.gameObject);
		}
	}
}
