/*
 * Base class for level tiles. Subclasses state their unit and collision types and how they respond
 * to a hit. The default geometry treats a tile as one column wide, centered on its x position,
 * with its bottom at its y position.
 */
using UnityEngine;
using System;

public abstract class UnitController : Poolable {
	public abstract UnitType GetCollisionType ();
	public abstract UnitType GetUnitType ();
	public abstract void Collision (Action<CollisionType> callback);

	/// <summary>
	/// Widens the column by 25 on each side, so a ball centered up to 25 units past either edge
	/// still counts as within bounds.
	/// </summary>
	public bool WithinBounds(float xPosition){
		return xPosition + 25f >= GetLeft() && xPosition <= GetRight() + 25f;
	}

	public float GetLeft(){
		return gameObject.transform.position.x - MyScreen.COLUMN_WIDTH / 2;
	}

	public float GetRight(){
		return gameObject.transform.position.x + MyScreen.COLUMN_WIDTH / 2;
	}

	public virtual float GetBottom(float xPosition){
		return gameObject.transform.position.y;
	}

	/// <summary>
	/// Hit only within a 13-unit band just past the edge, with the ball's half-width taken as
	/// PLAYER_RADIUS.
	/// </summary>
	public virtual bool IsCollisionFromLeft(float xPosition){
		return xPosition + Constants.PLAYER_RADIUS <= GetRight() && xPosition + Constants.PLAYER_RADIUS + 13f > GetRight();
	}

	public virtual bool IsCollisionFromRight(float xPosition){
		return xPosition - Constants.PLAYER_RADIUS >= GetLeft() && xPosition - Constants.PLAYER_RADIUS - 13f < GetLeft();
	}

	public virtual bool IsCollisionFromTop(Vector3 position){
		float yPosition = GetBottom (position.x);
		return position.y <= yPosition + 13f && position.y >= yPosition - MyScreen.ROW_HEIGHT/3;
	}

	public virtual void SetPosition(Vector3 position){
		gameObject.transform.position = position;
	}
}
