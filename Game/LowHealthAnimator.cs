/*
 * After each enable the element stays large for TimeAtMaxSize seconds. Then, over TransitionTime,
 * it moves down, shrinks and lowers its _Transparency from 1 to 0.5.
 */
using UnityEngine;

public class LowHealthAnimator : MonoBehaviour {

	const float TimeAtMaxSize = 3;
	const float TransitionTime = 0.5f;

	float TimeSinceEnable;
	Renderer HPRenderer;

	void Start () {
		HPRenderer = GetComponent<Renderer>();
	}
	
	void OnEnable () {
		TimeSinceEnable = 0;
	}

	void Update () {
		TimeSinceEnable += Time.deltaTime;

		// Stays 0 until 3 s after enable, then rises to 1 by 3.5 s; at 3.25 s it is 0.5.
		float transition = Mathf.Clamp01((TimeSinceEnable - TimeAtMaxSize) / TransitionTime);

		Vector3 newPosition = transform.localPosition;
		newPosition.y = Mathf.Lerp(-0.228f, -0.475f, transition);
		transform.localPosition = newPosition;

		Vector3 newScale = transform.localScale;
		newScale.x = newScale.y = newScale.z = Mathf.Lerp(0.1854888f, 0.1123802f, transition);
		transform.localScale = newScale;

		HPRenderer.material.SetFloat("_Transparency", Mathf.Lerp(1, 0.5f, transition));
	}
}
