using UnityEngine;

public class Bobbing : MonoBehaviour {
  public float BobAmount = 0.05f;
  public float BobSpeed = 4.0f;

  float Bob;
  float OriginalHeight;

  // Start is called before the first frame update
  void Start() {
    // A random phase keeps several bobbing objects out of step.
    Bob = Random.value * 100;
    OriginalHeight = transform.localPosition.y;
  }

  // Update is called once per frame
  void Update() {
    Bob += Time.deltaTime * BobSpeed;
    // The offset runs from 0 to 2 × BobAmount, so the object only moves above its starting height.
    float bobVal = BobAmount + Mathf.Sin(Bob) * BobAmount;
    transform.localPosition = new Vector3(transform.localPosition.x, OriginalHeight + bobVal, transform.localPosition.z);
  }
}
