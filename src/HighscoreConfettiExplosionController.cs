/*
 * Plays a one-shot confetti burst under a high-score marker. Init places it 60 units below the
 * given point and widens every emitter to the given width, and Play starts all emitters only on
 * its first call.
 */
using UnityEngine;

public class HighscoreConfettiExplosionController : MonoBehaviour
{
    public ParticleSystem[] ParticleSystems;
    private bool played;

    public void Init(Vector3 position, float width)
    {
        position.y -= 60;
        gameObject.transform.position = position;
        foreach (ParticleSystem particleSystem in ParticleSystems)
        {
            var shape = particleSystem.shape;
            shape.radius = width / 2f;
        }

        gameObject.SetActive(true);
    }

    public void Play()
    {
        if (!played)
        {
            played = true;
            foreach (ParticleSystem particleSystem in ParticleSystems)
            {
                particleSystem.Play();
            }
        }
    }
}
