/*
 * Destroys its own GameObject as soon as the attached ParticleSystem stops being alive, checked
 * once per frame.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{

    ParticleSystem ps;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();

    }

    void Update()
    {
        if (!ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
