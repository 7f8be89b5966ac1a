using UnityEngine;

/// <summary>
/// Spins this object about SpinAxis (local space) at a speed that drifts randomly between targets
/// from the modulator.
/// </summary>
public class HelicopterBlades : MonoBehaviour
{	
	public Vector3 SpinAxis;
	public RandomSpeedModulator BladesSpeedModulator;

    // Start is called before the first frame update
    void Start()
    {
		BladesSpeedModulator.Initialize();
    }

    // Update is called once per frame
    void Update()
    {        
		BladesSpeedModulator.Tick(Time.deltaTime);
		
		transform.Rotate(SpinAxis * BladesSpeedModulator.CurrentSpeed * Time.deltaTime, Space.Self);
    }
}
