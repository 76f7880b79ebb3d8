using UnityEngine;

public class UnlockCanvasConfettiController : MonoBehaviour
{
	public static UnlockCanvasConfettiController Instance;

	public ParticleSystem[] ParticleSystems;

	void Awake ()
	{
		Instance = this;
	}

	public void InitParticleSystems ()
	{
		foreach (ParticleSystem particleSystem in ParticleSystems )
		{
			if (particleSystem != null)
			{
				particleSystem.Play ();
			}
		}
	}

	public void StopParticleSystems ()
	{
		foreach (ParticleSystem particleSystem in ParticleSystems )
		{
			// Entries can be destroyed objects, so nulls are skipped here as in InitParticleSystems.
			if (particleSystem != null)
			{
				particleSystem.Clear ();
				particleSystem.Stop ();
			}
		}
	}
}
