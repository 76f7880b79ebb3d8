/*
 * A plain tile that acts as a left wall, a right wall or a base, chosen by SetType, which also
 * sets its sprite; the corner and side-base variants all collide as Base. Side walls adjust the
 * shared geometry: their side hit tests use the opposite column edge from the base class, and
 * GetBottom raises the surface to 95% of a row when the ball straddles the wall's edge. Collision
 * calls back only for side walls; a base takes hits without reporting anything.
 */
using UnityEngine;
using System;

public class UnitWall : UnitController {

	public Sprite LeftWallSprite;
	public Sprite RightWallSprite;
	public Sprite BaseSprite;
	public Sprite BaseLeftSprite;
	public Sprite BaseRightSprite;

	UnitType collisionType;
	UnitType unitType;
	Sprite mySprite;

	override public UnitType GetCollisionType(){
		return collisionType;
	}

	override public UnitType GetUnitType(){
		return unitType;
	}

	override public void Collision (Action<CollisionType> callback)
	{
		if (unitType == UnitType.RightWall) {
			callback (CollisionType.RIGHT_WALL);
		} else if (unitType == UnitType.LeftWall) {
			callback (CollisionType.LEFT_WALL);
		}
	}

	/// <summary>
	/// Example: when the ball's span crosses GetLeft of a left wall, the landing height is the
	/// wall's y plus 0.95 rows instead of y, so the ball stands on top of the wall.
	/// </summary>
	override public float GetBottom(float xPosition){
		if (collisionType == UnitType.LeftWall) {
			if ((xPosition - Constants.PLAYER_RADIUS) < GetLeft () && (xPosition + Constants.PLAYER_RADIUS) > GetLeft ()) {
				return gameObject.transform.position.y + MyScreen.ROW_HEIGHT * .95f;
			}
		} else if (collisionType == UnitType.RightWall) {
			if ((xPosition + Constants.PLAYER_RADIUS) > GetRight () && (xPosition - Constants.PLAYER_RADIUS) < GetRight ()) {
				return gameObject.transform.position.y + MyScreen.ROW_HEIGHT * .95f;
			}
		}
		return base.GetBottom (xPosition);
	}

	/// <summary>
	/// A left wall is hit when the ball's right side is within 13 units before the wall's left
	/// edge, approaching from the left.
	/// </summary>
	override public bool IsCollisionFromLeft(float xPosition){
		if (collisionType == UnitType.LeftWall) {
			return xPosition + Constants.PLAYER_RADIUS <= GetLeft() && xPosition + Constants.PLAYER_RADIUS + 13f > GetLeft();
		}
		return base.IsCollisionFromLeft (xPosition);
	}

	override public bool IsCollisionFromRight(float xPosition){
		if (collisionType == UnitType.RightWall) {
			return xPosition - Constants.PLAYER_RADIUS >= GetRight() && xPosition - Constants.PLAYER_RADIUS - 13f < GetRight();
		}
		return base.IsCollisionFromRight (xPosition);
	}

	/// <summary>
	/// The returned test uses GetBottom, so over a side wall's edge the hit band sits near the top
	/// of the wall.
	/// </summary>
	override public bool IsCollisionFromTop(Vector3 position){
		if (collisionType == UnitType.LeftWall) {
			leftWallIsCollisionFromTop (position);
		} else if (collisionType == UnitType.RightWall) {
			rightWallIsCollisionFromTop (position);
		}
		return base.IsCollisionFromTop (position);
	}

	bool leftWallIsCollisionFromTop(Vector3 position){
		if (position.y >= gameObject.transform.position.y + MyScreen.ROW_HEIGHT * .6f) {		
			if (position.y <= gameObject.transform.position.y + MyScreen.ROW_HEIGHT) {
				return true;
			}
		}
		return false;
	}

	bool rightWallIsCollisionFromTop(Vector3 position){
		if (position.y >= gameObject.transform.position.y + MyScreen.ROW_HEIGHT * .6f) {		
			if (position.y <= gameObject.transform.position.y + MyScreen.ROW_HEIGHT) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Types not in the switch keep the previous sprite and collision type.
	/// </summary>
	public void SetType(UnitType type)
	{
		unitType = type;
		switch (type) {
		case UnitType.LeftWall:
			mySprite = LeftWallSprite;
			collisionType = UnitType.LeftWall;
			break;
		case UnitType.RightWall:
			mySprite = RightWallSprite;
			collisionType = UnitType.RightWall;
			break;
		case UnitType.Base:
			mySprite = BaseSprite;
			collisionType = UnitType.Base;
			break;
		case UnitType.BaseRight:
			mySprite = BaseRightSprite;
			collisionType = UnitType.Base;
			break;
		case UnitType.BaseLeft:
			mySprite = BaseLeftSprite;
			collisionType = UnitType.Base;
			break;
		case UnitType.CornerLeft:
			mySprite = BaseLeftSprite;
			collisionType = UnitType.Base;
			break;
		case UnitType.CornerRight:
			mySprite = BaseRightSprite;
			collisionType = UnitType.Base;
			break;	

		}
		GetComponent<SpriteRenderer> ().sprite = mySprite;
	}

	public override void Remove (){
		PoolManager.Instance.Return (this);
	}
}
