/*
 * The button toggles the MutatorDisabler object along with the shower particles. Each frame the
 * sound fades in at 5 per second while that object is active and out at 3 per second otherwise,
 * clamped to between 0 and 1, so a full-volume shower goes silent in about a third of a second.
 */
using UnityEngine;

public class Shower : MonoBehaviour
{
    public ParticleSystem[] ShowerParticles;
    public GameObject MutatorDisabler;
    public Pressable ShowerButton;
    public AudioSource ShowerSound;
    void Start()
    {
        foreach(ParticleSystem Particle in ShowerParticles)
        {
            Particle.Stop(false);
        }
        // ToggleShower runs on every press of the button.
        ShowerButton.OnPress += ToggleShower;
    }

    void Update()
    {
        if(MutatorDisabler.activeInHierarchy)
        {
            ShowerSound.volume += 5 * Time.deltaTime;
        }
        else
        {
            ShowerSound.volume -= 3 * Time.deltaTime;
        }
        ShowerSound.volume = Mathf.Clamp(ShowerSound.volume, 0, 1);
    }

    void ToggleShower()
    {
        // The particles follow the new active state that results from the toggle.
        MutatorDisabler.SetActive(!MutatorDisabler.activeInHierarchy);
        if(MutatorDisabler.activeInHierarchy)
        {
            foreach(ParticleSystem Particle in ShowerParticles)
            {
                Particle.Play();
            }
        }
        else
        {
            foreach(ParticleSystem Particle in ShowerParticles)
            {
                Particle.Stop(false);
            }
        }
    }
}
