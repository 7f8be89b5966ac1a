using UnityEngine;

public class SlidingTexture : MonoBehaviour {

    public Vector2 SlideOffset;
    public int Materialindex = 0;

    private Renderer textureRenderer;

    // Use this for initialization
    void Start () {
        textureRenderer = this.gameObject.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update () {
        // Renderer.materials gives per-renderer material instances, so the scroll affects only
        // this object. Materialindex must be in range.
        var mat = textureRenderer.materials[Materialindex];
        mat.mainTextureOffset += SlideOffset * Time.deltaTime;
    }
}
