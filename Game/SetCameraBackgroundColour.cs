/*
 * At Start, sets the background colour of every camera under the VR camera rig to
 * BackgroundColour.
 */
using UnityEngine;


public class SetCameraBackgroundColour : MonoBehaviour {

	public Color BackgroundColour;

	// Use this for initialization
	void Start () {
		foreach( Camera c in Singleton<GlobalGameInfo>.Instance.VRCameraRig.GetComponentsInChildren<Camera>() ) {
			c.backgroundColor = BackgroundColour;
		}
	}
}
