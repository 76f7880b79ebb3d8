/*
 * Sweeps a confetti emitter from left to right across a high-score marker, jumping back to the
 * left edge each time it passes the right one, until Destroy removes its game object. Init sets
 * the sweep range and the emitter settings and activates the object.
 */
using UnityEngine;

public class HighscoreConfettiPerpetualController : MonoBehaviour
{
    public ParticleSystem[] ParticleSystems;
    public float SPEED;
    private Vector3 position;
    private float startingPosition;
    private float endingPosition;
    public float ParticleEmissionOverTime = .001f;

    public void Init(Vector3 position, float width)
    {
        this.startingPosition = position.x - width / 2f;
        this.endingPosition = position.x + width / 2f;
        // Widths over 300 extend the sweep by 100 on each side and double the emission value.
        // Example: x 500 and width 400 give a range of 300 to 700, widened to 200 to 800.
        if (width > 300)
        {
            this.startingPosition -= 100;
            this.endingPosition += 100;
            ParticleEmissionOverTime *= 2;
        }
        position.y -= 60;
        this.position = position;
        gameObject.transform.position = position;

        foreach (ParticleSystem particleSystem in ParticleSystems)
        {
            var shape = particleSystem.shape;
            shape.radius = 30f;
            var emission = particleSystem.emission;
            emission.rateOverDistance = ParticleEmissionOverTime;
        }

        gameObject.SetActive(true);
    }

    void Update()
    {
        // Past the right end the emitter jumps back to the start at the height and depth stored by
        // Init; otherwise it moves right by SPEED units per second.
        if (gameObject.transform.position.x > endingPosition)
        {
            gameObject.transform.position = new Vector3(startingPosition, position.y, position.z);
        }
        else
        {
            gameObject.transform.position += new Vector3(SPEED * Time.deltaTime, 0, 0);
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
