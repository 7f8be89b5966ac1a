using UnityEngine;

/// <summary>
/// Swaps this object's renderer material on demand.
/// </summary>
public class MaterialChanger : MonoBehaviour {
    public Material NewMaterial;
    private Renderer _renderer;

    // Start is called before the first frame update
    void Start() {
        _renderer = GetComponent<Renderer>();
    }

    public void ChangeMaterial() {
        // Needs Start to have run first, or _renderer is still null.
        _renderer.material = NewMaterial;
    }
}
