/*
 * Scene singleton that spawns a copy of the collision particle prefab next to a hit point, offset
 * and rotated according to the side that was hit.
 */
using UnityEngine;

public class ParticleSystemManager : MonoBehaviour 
{
	public static ParticleSystemManager Instance;

	public GameObject ParticleSystemCollision;

	void Awake()
	{
		Instance = this;
	}

	public void InitParticleSystemCollisionAt(Vector3 position, Direction direction)
	{
		Vector3 relativePosition = Vector3.zero;
		Vector3 eulerAngles = Vector3.zero;

		switch (direction) 
		{
		// The offsets are 0.9 column widths sideways and a third of a row down; for example, x =
		// -54/2*1.8 = -48.6 and y = -160/3 ≈ -53.3.
		case Direction.LEFT:
			relativePosition = new Vector3(-MyScreen.COLUMN_WIDTH / 2 * 1.8f, -MyScreen.ROW_HEIGHT / 3);
			eulerAngles = new Vector3 (180, 90, 0);
			break;
		case Direction.RIGHT:
			relativePosition = new Vector3(MyScreen.COLUMN_WIDTH / 2 * 1.8f, -MyScreen.ROW_HEIGHT / 3);
			eulerAngles = new Vector3 (0f, 90, 0);;
			break;
		case Direction.BOTTOM:
			// Bottom hits spawn nothing.
			return;
		}

		GameObject particleSystem = Instantiate(ParticleSystemCollision);
		particleSystem.transform.position = position + relativePosition;
		particleSystem.transform.eulerAngles = eulerAngles;
		particleSystem.SetActive(true);
	}
}
