/*
 * A tile that combines a side wall and a base in one cell. SetType builds each part as a child
 * UnitWall or UnitBreakable clone. The IsCollisionFrom methods test the children and record which
 * one was hit in two flags; the next Collision call forwards the callback to those children and
 * clears the flags. The parent reports the wall's collision type unless the wall has broken to
 * Empty, in which case it reports the base's. SetType must run before any other member, because
 * all of them use the two child controllers.
 */
using UnityEngine;
using System;

public class UnitComplexWall : UnitController {

	public GameObject WallPrefab;
	public GameObject BreakableWallPrefab;

	UnitType unitType;
	UnitController wallController;
	UnitController baseController;
	bool wallCollision, baseCollision;

	/// <summary>
	/// Passes the callback to each flagged child once; when both flags are set, the wall receives
	/// it first and then the base.
	/// </summary>
	override public void Collision(Action<CollisionType> callback){
		if (wallCollision) {
			wallCollision = false;
			wallController.Collision (callback);
		}
		if (baseCollision) {
			baseCollision = false;
			baseController.Collision (callback);
		}
	}

	override public UnitType GetCollisionType(){
		if (wallController.GetCollisionType () == UnitType.Empty) {
			return baseController.GetCollisionType ();
		}
		return wallController.GetCollisionType ();
	}

	override public UnitType GetUnitType(){
		return unitType;
	}

	/// <summary>
	/// A broken wall reports Empty and is not tested from above, so only the base can register a
	/// top hit then.
	/// </summary>
	override public bool IsCollisionFromTop (Vector3 position)
	{
		bool retVal = false;
		if (wallController.GetCollisionType () != UnitType.Empty && wallController.IsCollisionFromTop (position)) {
			wallCollision = true;
			retVal = true;
		}
		if (baseController.IsCollisionFromTop (position)) {
			baseCollision = true;
			retVal = true;
		}
		return retVal;
	}

	/// <summary>
	/// A side hit on the wall flags both children, so the next Collision also lets a breakable base
	/// start breaking.
	/// </summary>
	override public bool IsCollisionFromLeft(float xPosition){
		if (wallController.IsCollisionFromLeft (xPosition)) {
			wallCollision = true;
			baseCollision = true;
			return true;
		}
		return false;
	}

	override public bool IsCollisionFromRight(float xPosition){
		if (wallController.IsCollisionFromRight (xPosition)) {
			wallCollision = true;
			baseCollision = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Example: LeftWallBreakableBase gives a breakable left wall and a plain left base. An
	/// unlisted type leaves both parts Empty, and the else branches then build breakable children
	/// set to Empty.
	/// </summary>
	public void SetType(UnitType type)
	{
		unitType = type;
		UnitType wall = UnitType.Empty, baseType = UnitType.Empty;

		switch (type) {
		case UnitType.LeftWallBase:
			wall = UnitType.LeftWall;
			baseType = UnitType.BaseLeft;
			break;
		case UnitType.LeftWallBaseBreakable:
			wall = UnitType.LeftWall;
			baseType = UnitType.BaseBreakableLeft;
			break;
		case UnitType.LeftWallBreakableBase:
			wall = UnitType.LeftWallBreakable;
			baseType = UnitType.BaseLeft;
			break;
		case UnitType.LeftWallBreakableBaseBreakable:
			wall = UnitType.LeftWallBreakable;
			baseType = UnitType.BaseBreakableLeft;
			break;
		case UnitType.RightWallBase:
			wall = UnitType.RightWall;
			baseType = UnitType.BaseRight;
			break;
		case UnitType.RightWallBaseBreakable:
			wall = UnitType.RightWall;
			baseType = UnitType.BaseBreakableRight;
			break;
		case UnitType.RightWallBreakableBase:
			wall = UnitType.RightWallBreakable;
			baseType = UnitType.BaseRight;
			break;
		case UnitType.RightWallBreakableBaseBreakable:
			wall = UnitType.RightWallBreakable;
			baseType = UnitType.BaseBreakableRight;
			break;
		}
				
		//WALL TYPES
		if (wall == UnitType.LeftWall || wall == UnitType.RightWall) {
			GameObject newWall = Instantiate (WallPrefab);
			newWall.transform.SetParent (this.gameObject.transform);
			wallController = newWall.GetComponent<UnitWall> ();
			newWall.GetComponent<UnitWall> ().SetType (wall);
			newWall.SetActive (true);
		} else {
			GameObject newWall = Instantiate (BreakableWallPrefab);
			newWall.transform.SetParent (this.gameObject.transform);
			wallController = newWall.GetComponent<UnitBreakable> ();
			newWall.GetComponent<UnitBreakable> ().SetType (wall);
			newWall.SetActive (true);
		}

		//BASE TYPES
		if (baseType == UnitType.Base || baseType == UnitType.BaseLeft || baseType == UnitType.BaseRight) {
			GameObject newWall = Instantiate (WallPrefab);
			newWall.transform.SetParent (this.gameObject.transform);
			baseController = newWall.GetComponent<UnitWall> ();
			newWall.GetComponent<UnitWall> ().SetType (baseType);
			newWall.SetActive (true);
		} else {
			GameObject newWall = Instantiate (BreakableWallPrefab);
			newWall.transform.SetParent (this.gameObject.transform);
			baseController = newWall.GetComponent<UnitBreakable> ();
			newWall.GetComponent<UnitBreakable> ().SetType (baseType);
			newWall.SetActive (true);
		}
	}

	/// <summary>
	/// Each child's SetPosition runs first, so breakable children record this position as their
	/// start and register as special units. Their local positions are then zeroed so they sit on
	/// this object, which is now at the same point.
	/// </summary>
	override public void SetPosition(Vector3 position){
		wallController.SetPosition (position);
		baseController.SetPosition (position);
		this.gameObject.transform.position = position;
		wallController.gameObject.transform.localPosition = Vector3.zero;
		baseController.gameObject.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Both children go back to their own pools before this object returns to its pool.
	/// </summary>
	override public void Remove (){		
		wallController.Remove ();
		baseController.Remove ();
		PoolManager.Instance.Return (this);
	}
}
