/*
 * A wall or base tile that breaks after it is hit. SetType picks the tile's sprite and the
 * collision kind it acts as. SetPosition records the start position and registers the tile as a
 * special unit. MyUpdate advances the fade while the tile is breaking. When the timer ends, the
 * tile reports Empty, and Reset restores it to the active state at its start position.
 */
using UnityEngine;
using System;

public class UnitBreakable : UnitController, SpecialUnitInterface {

	public Sprite LeftBreakableSprite;
	public Sprite RightBreakableSprite;
	public Sprite BaseBreakableSprite;
	public Sprite BaseBreakableLeftSprite;
	public Sprite BaseBreakableRightSprite;

	/// <summary>
	/// Seconds spent breaking so far, clamped to Constants.BREAKABLE_BREAK_TIME and set to zero by
	/// Reset.
	/// </summary>
	[SerializeField] float breakingTimer;

	UnitType unitType;
	Sprite mySprite;
	UnitType collisionUnit;
	Color baseColor;
	Vector3 startPosition;

	enum STATE{
		ACTIVE, BEING_DESTROYED, INACTIVE
	}
	STATE currentState;

	/// <summary>
	/// Base-type breakables start breaking but invoke no callback. A broken unit is gone, so
	/// rolling over its cell does not make it a wall again.
	/// </summary>
	override public void Collision(Action<CollisionType> callback){
		if (currentState == STATE.INACTIVE) {
			return;
		}
		currentState = STATE.BEING_DESTROYED;
		if (collisionUnit == UnitType.RightWall) {
			callback (CollisionType.RIGHT_WALL);
		} else if (collisionUnit == UnitType.LeftWall) {
			callback (CollisionType.LEFT_WALL);
		}
	}

	/// <summary>
	/// While breaking, the tile still reports its wall or base kind; it reads as Empty only after
	/// the timer finishes.
	/// </summary>
	override public UnitType GetCollisionType(){
		if (currentState == STATE.INACTIVE) {
			return UnitType.Empty;
		} else {
			return collisionUnit;
		}
	}

	override public UnitType GetUnitType(){
		return unitType;
	}

	public void MyUpdate(){
		switch (currentState) {
		case STATE.ACTIVE:
			break;
		case STATE.BEING_DESTROYED:
			updateBeingDestroyed ();
			break;
		}
	}

	void updateBeingDestroyed(){
		breakingTimer += Time.deltaTime;
		if (breakingTimer >= Constants.BREAKABLE_BREAK_TIME) {
			breakingTimer = Constants.BREAKABLE_BREAK_TIME;
			currentState = STATE.INACTIVE;
		}
		// Multiplies baseColor by the remaining time over .5, which scales every channel, alpha
		// included, down to zero when the timer reaches the limit.
		GetComponent<SpriteRenderer> ().color = baseColor * (Constants.BREAKABLE_BREAK_TIME - breakingTimer) / .5f;
	}

	public void Reset(){
		this.gameObject.GetComponent<SpriteRenderer> ().sprite = mySprite;
		baseColor = UnlockManager.Instance.GetActiveBackground ().GetSpriteColor ();
		GetComponent<SpriteRenderer> ().color = baseColor;
		this.gameObject.transform.position = startPosition;
		currentState = STATE.ACTIVE;
		breakingTimer = 0;
	}

	/// <summary>
	/// Reset runs first and shows the previous mySprite, and the switch then picks the new one, so
	/// the renderer is set again at the end. An unlisted type keeps the previous sprite and
	/// collision kind.
	/// </summary>
	public void SetType(UnitType type){
		Reset ();
		unitType = type;
		switch (type) {
		case UnitType.LeftWallBreakable:
			mySprite = LeftBreakableSprite;
			collisionUnit = UnitType.LeftWall;
			break;
		case UnitType.RightWallBreakable:
			mySprite = RightBreakableSprite;
			collisionUnit = UnitType.RightWall;
			break;
		case UnitType.BaseBreakable:
			mySprite = BaseBreakableSprite;
			collisionUnit = UnitType.Base;
			break;
		case UnitType.BaseBreakableLeft:
			mySprite = BaseBreakableLeftSprite;
			collisionUnit = UnitType.Base;
			break;
		case UnitType.BaseBreakableRight:
			mySprite = BaseBreakableRightSprite;
			collisionUnit = UnitType.Base;
			break;
		}

		this.gameObject.GetComponent<SpriteRenderer> ().sprite = mySprite;
	}

	override public void SetPosition(Vector3 position){
		this.gameObject.transform.position = position;
		startPosition = position;
		GameController.Instance.AddSpecialUnit (this);
	}

	override public void Remove (){		
		PoolManager.Instance.Return (this);
	}
}
