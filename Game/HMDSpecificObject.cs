using UnityEngine;

// A gameobject that will only exist if it's the correct HMD being used.  Will destroy itself if it's the wrong HMD.  Example: disable the vive controllers if oculus is selected 
public class HMDSpecificObject : MonoBehaviour
{
    public Settings.HeadMountedDisplay HMD;

	// Use this for initialization
	void Start ()
    {
        if (Singleton<GlobalGameInfo>.Instance.GameSettings.HMD != HMD)
        {
            // Destroyed at once so other Start methods this frame no longer see it.
            DestroyImmediate(gameObject);
        }
	}
}
