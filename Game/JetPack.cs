/*
 * Pushes a Rigidbody upward for 2.5 seconds, then silences the engine. StartDelayedShutDown sets
 * the flag that makes Update add the force each frame and schedules ShutDown, which stops the
 * looping audio, plays the shut-down clip once, stops each child particle system and clears the
 * flag.
 */
using UnityEngine;

public class JetPack : MonoBehaviour
{
	public AudioClip ShutDownClip;
	
	AudioSource EngineAudio;
	
	ParticleSystem[] EngineParticles;
	
	bool IsShuttingDown = false;
	
	Rigidbody EngineRB;
	
    // Start is called before the first frame update
    void Start()
    {
        EngineAudio = GetComponent<AudioSource>();
		EngineParticles = GetComponentsInChildren<ParticleSystem>();
		EngineRB = GetComponent<Rigidbody>();
    }
	
	public void StartDelayedShutDown()
	{
		IsShuttingDown = true;
		Invoke("ShutDown", 2.5f);
	}

    // Update is called once per frame
    void Update()
    {
        if(IsShuttingDown)
		{
			EngineRB.AddForce(transform.up * 1500.0f + Vector3.up * 1500.0f);
		}
    }
	
	void ShutDown()
	{
		EngineAudio.Stop();
		EngineAudio.loop = false;
		EngineAudio.PlayOneShot(ShutDownClip);
		
		foreach(ParticleSystem ps in EngineParticles)
		{
			ps.Stop();
		}
		
		IsShuttingDown = false;
	}
}
