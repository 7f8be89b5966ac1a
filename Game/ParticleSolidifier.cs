using UnityEngine;

//This component makes particle effect effectively have colliders by creating colliders for each particle based on its size
public class ParticleSolidifier : MonoBehaviour
{
    ParticleSystem Effect;
    ParticleSystem.Particle[] Particles;
    SphereCollider[] Colliders;

    // Start is called before the first frame update
    void Start()
    {
        Effect = GetComponent<ParticleSystem>();
        if (Effect == null)
        {
            return;
        }
        // One collider per possible particle, all on this object, so every one is allocated up
        // front.
        Colliders = new SphereCollider[Effect.main.maxParticles];
        Particles = new ParticleSystem.Particle[Effect.main.maxParticles];
        for (int i = 0; i < Effect.main.maxParticles; i++)
        {
            Colliders[i] = this.gameObject.AddComponent<SphereCollider>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Effect == null)
        {
            return;
        }

        int partsGrabbed = Effect.GetParticles(Particles);

        // Colliders past the live particle count are disabled rather than destroyed, so they can
        // be reused.
        for (int i = 0; i < Effect.main.maxParticles; i++)
        {
            //Early-out and disable remaining colliders
            if (i >= partsGrabbed)
            {
                Colliders[i].enabled = false;
                continue;
            }

            Colliders[i].enabled = true;
            //Update collider position and size
            Colliders[i].center = transform.InverseTransformPoint(Particles[i].position);
            // A radius of 0.3 times the particle size; for example, a size of 2 gives a radius of
            // 0.6.
            Colliders[i].radius = 0.3f * Particles[i].GetCurrentSize(Effect);
        }
    }
}
