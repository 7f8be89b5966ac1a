using UnityEngine;

public class LeaderShield : MonoBehaviour {

    public Material[] ShieldAnimMaterials;
    private Renderer ShieldRenderer;

    // Use this for initialization
    void Start () {
        ShieldRenderer = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
        // Cycles at 15 frames per second in real time, so it keeps animating while the game is
        // paused; the modulo wraps around the array.
        ShieldRenderer.materials[1].mainTexture = ShieldAnimMaterials[(int)(Time.realtimeSinceStartup * 15) % ShieldAnimMaterials.Length].mainTexture;

    }
}
