/*
 * A fading afterimage of the player's ball. Start copies the active ball sprite, and each frame
 * Update shrinks the object by 4 and lowers its alpha by 3 per second. The object is destroyed
 * once alpha reaches zero, about a third of a second after it appears.
 */
using UnityEngine;

public class ShadowImageController : MonoBehaviour
{
	public Transform SpriteTransform;

	SpriteRenderer sprite;
	Color color;
	float alpha;
	float scale = 1;

	void Start(){
		sprite = GetComponentInChildren<SpriteRenderer> ();
		sprite.sprite = UnlockManager.Instance.GetActiveBall().GetSprite();
		scale = 1;
		color = sprite.color;
		alpha = 1;
	}

	public void Init(Vector3 position, Quaternion rotation){
		this.gameObject.transform.position = position;
		this.SpriteTransform.rotation = rotation;
		this.gameObject.SetActive (true);
	}

	void Update () {
		scale -= UnityEngine.Time.deltaTime * 4f;
		alpha -= UnityEngine.Time.deltaTime * 3f;
		if (alpha <= 0) {
			this.gameObject.SetActive (false);
			Destroy (this.gameObject);
		} else {
			color.a = alpha;
			sprite.color = color;
			this.transform.localScale = new Vector3 (scale, scale, scale);	
		}
	}
}
