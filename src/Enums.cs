using System;
using UnityEngine;
using UnityEngine.UI;

public class Enums
{
}

public enum GameState
{
	RUNNING,
	PAUSED,
	INSTANT_RESTART,
	PRE_GAME_OVER,
	GAME_OVER,
	GAME_OVER_ACHIEVEMENTS,
	WATCHING_ADS
}

/// <summary>
/// Empty comes first, so a default UnitType is no unit.
/// </summary>
public enum UnitType
{
	Empty,
	Base,
	BaseLeft,
	BaseRight,
	BaseBreakable,
	BaseBreakableLeft,
	BaseBreakableRight,
	LeftWall,
	RightWall,
	LeftWallBreakable,
	RightWallBreakable,
	LeftWallBase,
	RightWallBase,
	LeftWallBaseBreakable,
	RightWallBaseBreakable,
	LeftWallBreakableBase,
	RightWallBreakableBase,
	LeftWallBreakableBaseBreakable,
	RightWallBreakableBaseBreakable,
	GondolaLeft,
	GondolaRight,
	GondolaLeftPlatform,
	GondolaRightPlatform,
	JumpPowerup,
	CornerLeft,
	CornerRight
}

public enum CollisionType
{
	LEFT_WALL,
	RIGHT_WALL,
	GONDOLA,
	SPIKES,
	ENEMY,
	POWERUP_JUMP
}

/// <summary>
/// DEFAULT comes first, so a level without a camera header uses the default camera.
/// </summary>
public enum CameraMovement
{
	DEFAULT,
	PAN,
	FOLLOW,
	PAN_LEFT_RIGHT,
	POWERUP_JUMP_FOLLOW,
	BOOST_START
}

public enum CopyType
{
	DEFAULT,
	MIRROR,
	MIRROR_COPY
}

public enum Direction
{
	LEFT,
	RIGHT,
	BOTTOM
}

/// <summary>
/// A unit that the game controller drives each physics step and resets on a restart.
/// </summary>
public interface SpecialUnitInterface
{
	void MyUpdate();
	void Reset();
}

/// <summary>
/// A pickup that tests the ball's position each physics step and reports a hit through the callback.
/// </summary>
public interface PowerupInterface
{
	bool IsCollision(Vector3 position, Action<CollisionType> callback);
}

/// <summary>
/// A skin that unlocks by thresholds: a ball or a background.
/// </summary>
public interface IUnlockable
{
	string GetId();
	Sprite GetSprite();
	Color GetSpriteColor();
	Color GetBackgroundColor();
	string GetUnlockText();
}
