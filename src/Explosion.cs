/*
 * Plays a one-off coloured particle burst and removes itself: Start destroys the whole object four
 * seconds after it appears, whatever Explode does, while Explode tints and starts the particles
 * and can switch on child attractors.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public ParticleSystem particle;

    private void Start()
    {
        Invoke("Finish", 4f);
    }

    public void Explode(Color c, bool attract = false)
    {
        // MainModule is a handle onto the particle system, so setting startColor on this local
        // copy changes the system itself.
        ParticleSystem.MainModule main = particle.main;
        main.startColor = c;
        particle.gameObject.SetActive(true);
        particle.Play();
        if (attract)
        {
            ParticleAttractor[] attractors = transform.GetComponentsInChildren<ParticleAttractor>();
            if (attractors != null)
            {
                foreach (ParticleAttractor attractor in attractors)
                {
                    attractor.CanMove();
                    attractor.AttractionEnabled = true;
                }
            }
        }
    }

    private void Finish()
    {
        Destroy(gameObject);
    }
}
