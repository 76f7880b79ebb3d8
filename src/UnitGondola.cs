/*
 * A lift platform that carries the ball up floors. init sets the floor range, which ends on the
 * last floor before the next multiple of Constants.SAFETY_INCREMENT, and registers the platform as
 * a special unit. A collision below that top floor plays the animation and reports GONDOLA.
 * FinishedAnimation then raises the platform, tells FloorManager the new floor, and plays the clip
 * backwards. SetPosition offsets the platform by RADIUS toward its side and calls Reset, which
 * puts it back on its start floor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belravio;
using Belravio.Audio;

public class UnitGondola : UnitController, SpecialUnitInterface {

	public bool Left;
	/// <summary>
	/// Shared by all gondolas and never lowered in this class, so only the first two Reset calls
	/// create a hint arrow.
	/// </summary>
	public static int GondolaCounter = 0;
	public GameObject LeftArrow, RightArrow;

	int currentFloor;
	int maxFloor;
	int startFloor;
	Vector3 startPosition;
	List<int> jumpData;
	int jumpIndex;
	bool moving;

	GameObject arrow;
	Animation animation;
	const float RADIUS = 50;
	const string animationName = "GondolaAnimation";

	public void init(int currentFloor, List<int> jumpData){
		// Example: if SAFETY_INCREMENT were 10 and currentFloor 23, the sum 10 - 3 - 1 + 23 would
		// give a maxFloor of 29.
		this.maxFloor = (Constants.SAFETY_INCREMENT - (currentFloor % Constants.SAFETY_INCREMENT) - 1) + currentFloor;
		this.startFloor = this.currentFloor = currentFloor;
		this.jumpData = jumpData;

		GameController.Instance.AddSpecialUnit (this);
		animation = GetComponent<Animation> ();
	}

	override public UnitType GetCollisionType(){	
		return Left ? UnitType.GondolaLeft : UnitType.GondolaRight;
	}

	override public UnitType GetUnitType(){
		return Left ? UnitType.GondolaLeftPlatform : UnitType.GondolaRightPlatform;
	}

	override public void SetPosition(Vector3 position){
		if (Left) {
			position -= new Vector3 (RADIUS, 0, 0);
		} else {
			position += new Vector3 (RADIUS, 0, 0);
		}
		this.gameObject.transform.position = position;
		startPosition =  position;
		Reset ();
	}

	void setArrowPosition(){
		Vector3 position = gameObject.transform.position;
		float x = Left ? 160 : -160;
		arrow.transform.position = new Vector3 (position.x + x, position.y, position.z);
	}

	override public bool IsCollisionFromLeft(float xPosition){
		return xPosition + Constants.PLAYER_RADIUS - 13f <= gameObject.transform.position.x - RADIUS 
			&& xPosition + Constants.PLAYER_RADIUS > gameObject.transform.position.x - RADIUS;
	}

	override public bool IsCollisionFromRight(float xPosition){
		return xPosition - Constants.PLAYER_RADIUS + 13f >= gameObject.transform.position.x + RADIUS 
			&& xPosition - Constants.PLAYER_RADIUS < gameObject.transform.position.x + RADIUS;
	}

	/// <summary>
	/// At the top floor only a wall sound plays and the callback is not called, so the ball gets no
	/// gondola response.
	/// </summary>
	override public void Collision(Action<CollisionType> callback){
		if (currentFloor == maxFloor) {
			AudioManager.Instance.PlaySE (SE.se_game_wall);
		} else {
			if (arrow != null) {
				arrow.SetActive (false);
			}
			moving = true;
			animation [animationName].speed = 1;
			animation.Play ();
			callback (CollisionType.GONDOLA);
		}
	}

	public void FinishedAnimation(){
		// Returns at once unless Collision started a move, so a second call for the same move does
		// nothing.
		if (!moving) {
			return;
		}
		moving = false;
		// Jumps come from jumpData in order, with two floors used when the list is null or used
		// up. The count is always capped so currentFloor never passes maxFloor; for example, at
		// floor 27 with a max of 29 and an entry of 3, count is 2.
		int count = 2;
		if (jumpData == null || jumpIndex >= jumpData.Count) {
			count = Mathf.Min (maxFloor - currentFloor, 2);
		} else {
			count = Mathf.Min (maxFloor - currentFloor, jumpData [jumpIndex++]);
		}
		gameObject.transform.position += new Vector3 (0, MyScreen.ROW_HEIGHT * count, 0);
		FloorManager.Instance.MoveGondola (this, currentFloor, currentFloor + count);
		currentFloor += count;
		if (arrow != null) {		
			setArrowPosition ();
			arrow.SetActive (true);
		}
		animation [animationName].speed = -1;
		// Setting time to the clip length with speed -1 plays the clip backwards from its end.
		animation [animationName].time = animation[animationName].length;
		animation.Play (animationName);
	}

	/// <summary>
	/// FloorManager is told of the move back before currentFloor is reset, because the call needs
	/// the floor the gondola is leaving.
	/// </summary>
	public void Reset(){
		Destroy (arrow);
		arrow = null;
		gameObject.transform.position = startPosition;
		FloorManager.Instance.MoveGondola (this, currentFloor, startFloor);
		currentFloor = startFloor;
		jumpIndex = 0;
		if (GondolaCounter++ < 2) {
			if (Left) {
				arrow = Instantiate (LeftArrow);
			} else {
				arrow = Instantiate (RightArrow);
			}
			setArrowPosition ();
			arrow.SetActive (true);
		}
	}

	public override void Remove (){
		Destroy (arrow);
		arrow = null;
		GameController.Instance.RemoveSpecialUnit (this);
		PoolManager.Instance.Return (this);
	}

	public void MyUpdate(){
	}
}
