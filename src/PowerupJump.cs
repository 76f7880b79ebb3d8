/*
 * A jump pickup that the player collects by coming within 60 units of it. The pickup is reported
 * once through a callback and then hidden by clearing its sprite until Init shows it again.
 */
using UnityEngine;
using System;

public class PowerupJump : Poolable, PowerupInterface
{
	bool visible = true;
	Sprite sprite;
	public void Collision ()
	{
	}

	public void Reset ()
	{	
	}

	public void Init(Vector3 position){
		visible = true;
		// A pickup taken from the pool had its sprite cleared when it was collected.
		if (sprite == null) {
			sprite = this.gameObject.GetComponent<SpriteRenderer> ().sprite;
		}
		this.gameObject.GetComponent<SpriteRenderer> ().sprite = sprite;
		this.gameObject.transform.position = position;
		this.gameObject.SetActive (true);
	}

	public override void Remove ()
	{
		GameController.Instance.RemovePowerup (this);
		PoolManager.Instance.Return (this);
	}

	/// <summary>
	/// Once collected, visible stays false, so later calls return false without calling back until
	/// Init sets it again.
	/// </summary>
	bool PowerupInterface.IsCollision(Vector3 position, Action<CollisionType> callback){
		if (!visible) {
			return false;
		}
		if ((position - this.gameObject.transform.position).magnitude < 60f) {
			callback(CollisionType.POWERUP_JUMP);
			visible = false;
			this.gameObject.GetComponent<SpriteRenderer> ().sprite = null;
			return true;
		}

		return false;
	}
}
