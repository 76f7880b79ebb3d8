/*
 * Scene singleton that exposes a collision particle system and color-changing text meshes; Awake
 * assigns Instance.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
	public static DataManager Instance;

	public ParticleSystem ParticleSystemCollision;
	public TextMesh[] ColorChangingText;

	void Awake()
	{
		DataManager.Instance = this;
	}
}
