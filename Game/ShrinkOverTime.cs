using UnityEngine;

public class ShrinkOverTime : MonoBehaviour {
    public float ShinkageFactorPerSecond = 1f;
    private float StartScale = 1f;
    private float TimeSinceStart = 0f;
    // Start is called before the first frame update
    void Start() {
        // Only x is read, so the scale is treated as uniform.
        StartScale = this.transform.localScale.x;
    }

    // Update is called once per frame
    void Update() {
        TimeSinceStart += Time.deltaTime;
        // Linear shrink clamped at zero. With a factor of 0.5, the object reaches zero size after
        // 2 seconds.
        float CurrentUniformScale = Mathf.Max(StartScale - ShinkageFactorPerSecond * StartScale * TimeSinceStart, 0f);
        this.transform.localScale = new Vector3(CurrentUniformScale, CurrentUniformScale, CurrentUniformScale);

    }
}
