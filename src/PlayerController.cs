/*
 * Moves a ball that rolls sideways across stacked floors, climbs them when tapped, and runs two
 * scripted flights. MyFixedUpdate is called from outside on each step and dispatches on a private
 * State. The ordinary states adjust vertical speed, then a shared step uses up any queued jump,
 * moves the ball, resolves floor landings, checks bounds and bounces off side walls. POWERUP_JUMP
 * and BOOST_START instead run SubState phases (grow, shrink, fly) and return early. Floors and
 * powerups report contacts back through CollisionCallback. Init must run before anything else,
 * since it sets floorManager, which ContinueAtFloor and every update step use.
 */
using System;
using Belravio;
using Belravio.Audio;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// IDLE rests or rolls on a floor, and JUMPING applies GRAVITY without a limit. LANDING,
    /// FALLING and FREE_FALLING cap downward speed at -JumpSpeed. POWERUP_JUMP and BOOST_START are
    /// scripted flights that skip the shared movement step.
    /// </summary>
    private enum State
    {
        IDLE,
        LANDING,
        JUMPING,
        FREE_FALLING,
        FALLING,
        POWERUP_JUMP,
        BOOST_START
    }

    /// <summary>
    /// Phases shared by both scripted flights. The growing and shrinking phases each last about
    /// half a second, because their timers advance at twice deltaTime and switch once they pass 1.
    /// </summary>
    public enum SubState
    {
        GROWING,
        SHRINKING,
        JUMPING,
        LANDED,
    }

    /// <summary>
    /// Expected to be negative: every launch speed is Sqrt(distance * 2 * -GRAVITY), which is a
    /// real number only when GRAVITY is below zero and distance is not negative.
    /// </summary>
    public float GRAVITY;
    public float HorizontalSpeed;
    public float JumpSpeed;
    public float RotationSpeed;

    public GameObject ParticleSystemObject;
    public GameObject ParticleSystemShrinking;
    public GameObject ParticleSystemBoost;
    public GameObject ShadowImagePrefab;
    public Transform SpriteTransform;
    public SpriteRenderer BallSprite;

    private Vector2 startPosition;
    /// <summary>
    /// x holds the rolling direction as plus or minus HorizontalSpeed, and y holds the vertical
    /// speed; z stays 0.
    /// </summary>
    private Vector3 speed;
    private FloorController floorController;

    private State currentState;
    private SubState currentSubState;

    private int maxFloor;

    /// <summary>
    /// Target of a powerup flight or super jump. Its x is reached through SmoothStep and its y
    /// (plus an offset) limits the climb.
    /// </summary>
    private Vector3 jumpToPosition;
    private Vector3 powerupJumpStartPosition;
    /// <summary>
    /// Runs from 0 to 1 in each powerup phase. In the flight phase it is scaled by
    /// powerupJumpJumpingTime.
    /// </summary>
    private float powerupJumpTimer;
    private float powerupJumpJumpingTime;
    private int powerupJumpToFloorNumber;
    private bool powerupJumpLeftDirection;

    /// <summary>
    /// Absolute height that the boost flight climbs to, set by InitBoostStart.
    /// </summary>
    private float boostToPositionY;
    private float boostStartTimer;
    private float boostStartSpeedY;
    private int boostToFloor;
    /// <summary>
    /// Ball x minus camera x when the boost flight begins; it is faded to 0 so the ball drifts to
    /// the camera centre.
    /// </summary>
    private float boostStartHorizontalDifference;
    
    /// <summary>
    /// Indexed by the consecutive jump count and clamped to the last entry, so jump 10 uses Min(10,
    /// 7) = 7, the se_game_jump_7 sound.
    /// </summary>
    private static readonly SE[] consecutiveJumpSoundEffects = new SE[]
    {
        SE.se_game_jump_0, SE.se_game_jump_1, SE.se_game_jump_2, SE.se_game_jump_3, SE.se_game_jump_4,
        SE.se_game_jump_5, SE.se_game_jump_6, SE.se_game_jump_7,
    };
    
    /// <summary>
    /// Floor of the last landing from above. A later landing more than one floor lower counts as a
    /// big fall.
    /// </summary>
    private int AchievementLastFloorArrival;

    private FloorManager floorManager;
    private GameController gameController;
    #region main jumping state

    /// <summary>
    /// Set by Jump and used up at the start of the next shared update step.
    /// </summary>
    private bool jumpQueued;

    private FloorController currentFloor;
    private FloorController nextFloor;
    /// <summary>
    /// Floor that the current jump is aiming at. Each chained mid-air jump moves it up one floor.
    /// </summary>
    private FloorController speedJumpFloor;
    /// <summary>
    /// Floor number of the last take-off. A jump needs a higher floor than this, so a second jump
    /// from the same floor is blocked until a landing resets it to -1.
    /// </summary>
    private int lastJumpFloor;
    private int consecutiveJumpCount;

    /// <summary>
    /// -1 means idle. A jump sets it to 0, and updateShadowImageCounter then spawns images until it
    /// counts to 3.
    /// </summary>
    private int shadowImageCounter;

    #endregion

    /// <summary>
    /// Counts time since the last wall sound, so wall hits closer together than 0.2 s stay silent.
    /// </summary>
    private float wallCollisionSoundTimer;

    /// <summary>
    /// Resets all run state and places the ball at the centre of platform 0 on floor 0, resting on
    /// the bottom wall height; that spot is kept as startPosition.
    /// </summary>
    public void Init(GameController gameController, FloorManager floorManager)
    {
        this.gameController = gameController;
        this.floorManager = floorManager;
        transform.position = startPosition;
        BallSprite.sprite = UnlockManager.Instance.GetActiveBall().MySprite;
        currentFloor = floorManager.GetFloor(0);
        nextFloor = floorManager.GetFloor(1);
        lastJumpFloor = -1;
        speed = new Vector2(HorizontalSpeed, 0);
        maxFloor = 0;
        currentState = State.IDLE;
        consecutiveJumpCount = 0;
        AchievementLastFloorArrival = 0;
        shadowImageCounter = -1;
        float bottomWallYPos = currentFloor.GetBottomWallPos();
        float center = currentFloor.GetCenterOfPlatform(0);
        transform.position = new Vector3(center, bottomWallYPos, 0);
        startPosition = transform.position;
    }

    /// <summary>
    /// Resets the same state as Init, but at the given floor and on the side
    /// floorManager.ContinueSide. maxFloor and the big-fall baseline start at that floor. The
    /// sprite and startPosition are left unchanged.
    /// </summary>
    public void ContinueAtFloor(int floor)
    {
        currentFloor = floorManager.GetFloor(floor);
        nextFloor = floorManager.GetFloor(floor + 1);
        lastJumpFloor = -1;
        speed = new Vector2(HorizontalSpeed, 0);
        maxFloor = floor;
        currentState = State.IDLE;
        AchievementLastFloorArrival = floor;
        consecutiveJumpCount = 0;
        shadowImageCounter = -1;
        float bottomWallYPos = currentFloor.GetBottomWallPos();
        float center = currentFloor.GetCenterOfPlatform(floorManager.ContinueSide);
        transform.position = new Vector3(center, bottomWallYPos, 0);
    }

    public void MyFixedUpdate()
    {
        // No movement at all during game over, the achievements screen or ads.
        if (GameController.CurrentState == GameState.GAME_OVER || GameController.CurrentState == GameState.GAME_OVER_ACHIEVEMENTS || GameController.CurrentState == GameState.WATCHING_ADS)
        {
            return;
        }
        switch (currentState)
        {
            case State.POWERUP_JUMP:
                updatePowerupJump();
                // Scripted flights set the position themselves, so they return before the shared
                // step runs.
                return;
            case State.IDLE:
                break;
            case State.JUMPING:
                updateJumping();
                break;
            case State.LANDING:
                updateLanding();
                break;
            case State.FALLING:
                updateFalling();
                break;
            case State.FREE_FALLING:
                updateFreeFalling();
                break;
            case State.BOOST_START:
                updateBoostStart();
                return;
        }

        // The order matters. The jump queue is read before moving, so a new speed.y takes effect
        // this same step, and bottom collisions are checked after moving, against the new
        // position.
        wallCollisionSoundTimer += Time.deltaTime;
        
        checkJumpQueue();
        transform.position += speed * Time.deltaTime;
        checkBottomCollisions();

        Vector3 currentPos = transform.position;
        int currentFloorNum = floorManager.GetFloorNumberByPosition(currentPos.y);
        // Out of bounds when no floor matches the height, or when the ball is more than 15 units
        // below the lower edge of the camera view (camera y minus orthographicSize).
        if (currentFloorNum < 0 || currentPos.y < CameraController.Instance.gameObject.transform.position.y - Camera.main.orthographicSize - 15)
        {
            gameController.PlayerOutOfBounds();
            return;
        }

        FloorController currentFloor = floorManager.GetFloor(currentFloorNum);
        // Only the wall on the side the ball is moving toward is checked, and the sprite spins
        // clockwise when moving right and counter-clockwise when moving left.
        if (speed.x > 0)
        {
            checkRightCollisions(currentPos, currentFloor);
            SpriteTransform.Rotate(new Vector3(0, 0, -RotationSpeed * Time.deltaTime));
        }
        else
        {
            checkLeftCollisions(currentPos, currentFloor);
            SpriteTransform.Rotate(new Vector3(0, 0, RotationSpeed * Time.deltaTime));
        }

        updateShadowImageCounter();
    }

    /// <summary>
    /// Gravity here has no limit, unlike the falling states. Landing is decided later in
    /// checkBottomCollisions.
    /// </summary>
    private void updateJumping()
    {
        speed.y += GRAVITY * Time.deltaTime;
    }

    /// <summary>
    /// Falls under GRAVITY, clamped at -JumpSpeed, and refreshes currentFloor from the height so
    /// bottom checks use the floor the ball is now in.
    /// </summary>
    private void updateLanding()
    {
        speed.y = Mathf.Max(speed.y + GRAVITY * Time.deltaTime, -JumpSpeed);
        int currentFloorNum = floorManager.GetFloorNumberByPosition(transform.position.y);
        currentFloor = floorManager.GetFloor(currentFloorNum);
    }

    /// <summary>
    /// Uses a fixed 8000 units/s² pull instead of GRAVITY, clamped at -JumpSpeed.
    /// </summary>
    private void updateFalling()
    {
        speed.y = Mathf.Max(speed.y - 8000 * Time.deltaTime, -JumpSpeed);
        int currentFloorNum = floorManager.GetFloorNumberByPosition(transform.position.y);
        currentFloor = floorManager.GetFloor(currentFloorNum);
        // Once the floor at this height has a unit under the ball's x, the state becomes LANDING.
        if (currentFloor.IsUnitBelow(transform.position.x))
        {
            FloorController previousFloor = floorManager.GetPreviousFloor(currentFloor);
            if (previousFloor != null)
            {
                if (previousFloor.IsUnitBelow(transform.position.x))
                {
                    currentState = State.LANDING;
                }
            }
            currentState = State.LANDING;
        }
    }

    /// <summary>
    /// Same fall as updateFalling, but it never leaves the state by itself; only
    /// checkBottomCollisions ends it with a landing.
    /// </summary>
    private void updateFreeFalling()
    {
        speed.y = Mathf.Max(speed.y - 8000 * Time.deltaTime, -JumpSpeed);
        int currentFloorNum = floorManager.GetFloorNumberByPosition(transform.position.y);
        currentFloor = floorManager.GetFloor(currentFloorNum);
    }

    private void updatePowerupJump()
    {
        switch (currentSubState)
        {
            case SubState.GROWING:
                updatePowerupJumpGrowing();
                break;
            case SubState.SHRINKING:
                updatePowerupJumpShrinking();
                break;
            case SubState.JUMPING:
                updatePowerupJumpJumping();
                break;
            case SubState.LANDED:
                updatePowerupJumpLanded();
                break;
        }

        // Gives the sprite a random rotation each step while a flight runs.
        SpriteTransform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
    }

    private void updatePowerupJumpGrowing()
    {
        powerupJumpTimer += Time.deltaTime * 2;

        // The target floor may not exist yet, so floors are appended before GetFloor is called for
        // it when this phase ends.
        if (floorManager.GetMaxFloorNumber() < powerupJumpToFloorNumber)
        {
            floorManager.AutoAppendFloors();
        }

        // Grows the particle x and z scale from 100 to 300, while the search light widens from 250
        // to 1800 screen units.
        float scale = Mathf.Lerp(100, 300, powerupJumpTimer);
        ParticleSystemObject.transform.localScale = new Vector3(scale, 100, scale);

        float lightSize = Mathf.Lerp(250 * MyScreen.MULTIPLIER, 1800 * MyScreen.MULTIPLIER, powerupJumpTimer);
        SearchLightController.Instance.SetSize(lightSize);

        // Fixes the landing spot at the centre of the platform side that floorManager picks for
        // the target floor, at that floor's bottom wall height.
        if (powerupJumpTimer > 1)
        {
            FloorController floor = floorManager.GetFloor(powerupJumpToFloorNumber);
            jumpToPosition = new Vector3(
                floor.GetCenterOfPlatform(floorManager.GetPowerupJumpSide(powerupJumpToFloorNumber)),
                floor.GetBottomWallPos(), transform.position.z);
            powerupJumpStartPosition = transform.position;
            powerupJumpTimer = 0;
            currentSubState = SubState.SHRINKING;
            CameraController.Instance.SetPowerupState(SubState.SHRINKING);
        }
    }

    private void updatePowerupJumpShrinking()
    {
        // Mirror of the growing phase: scale and light shrink back over about half a second.
        powerupJumpTimer += Time.deltaTime * 2;
        float scale = Mathf.Lerp(300, 100, powerupJumpTimer);
        ParticleSystemObject.transform.localScale = new Vector3(scale, 100, scale);

        float lightSize = Mathf.Lerp(1800 * MyScreen.MULTIPLIER, 250 * MyScreen.MULTIPLIER, powerupJumpTimer);
        SearchLightController.Instance.SetSize(lightSize);

        if (powerupJumpTimer > 1)
        {
            powerupJumpTimer = 0;
            currentSubState = SubState.JUMPING;
            CameraController.Instance.SetPowerupState(SubState.JUMPING);
            AudioManager.Instance.PlaySE(SE.se_game_boost);
            ParticleSystemObject.SetActive(false);
            ParticleSystemShrinking.SetActive(true);
            // d is the rise plus one extra row. The launch speed v = Sqrt(2·|g|·d) climbs exactly
            // d, and 2d/v is the time at the average speed v/2. For example, with d = 1000 and
            // GRAVITY = -2000, v is 2000 and the time is 1 s.
            float distance = (jumpToPosition.y - powerupJumpStartPosition.y) + MyScreen.ROW_HEIGHT;
            speed.y = Mathf.Sqrt(distance * 2.0f * -GRAVITY);
            powerupJumpJumpingTime = 2 * distance / speed.y;
            powerupJumpLeftDirection = jumpToPosition.x < powerupJumpStartPosition.x;
        }
    }

    private void updatePowerupJumpJumping()
    {
        // Normalised so that the SmoothStep on x reaches the target x after powerupJumpJumpingTime
        // seconds.
        powerupJumpTimer += Time.deltaTime / powerupJumpJumpingTime;
        // Height left to a point a third of a row above the target. Recomputing speed from this
        // each step slows the ball the way gravity would, and stops it within 1 unit.
        float yDif = jumpToPosition.y - transform.position.y + MyScreen.ROW_HEIGHT / 3;

        if (yDif <= 1)
        {
            speed.y = 0;
        }
        else
        {
            speed.y = Mathf.Sqrt(Mathf.Max(yDif * 2.0f * -GRAVITY, 0f));
        }

        transform.position = new Vector3(
            Mathf.SmoothStep(powerupJumpStartPosition.x, jumpToPosition.x, powerupJumpTimer),
            transform.position.y + speed.y * Time.deltaTime, transform.position.z);
        int currentFloorNum = floorManager.GetFloorNumberByPosition(transform.position.y);
        currentFloor = floorManager.GetFloor(currentFloorNum);
        // A light haptic pulse plays when the ball enters or passes the tracked next floor.
        if (currentFloor.FloorNumber >= nextFloor.FloorNumber)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
        }

        // Keeps the floor tracking and the game's current floor in step with the flight.
        // lastJumpFloor is cleared so a jump is allowed after landing.
        nextFloor = floorManager.GetFloor(currentFloor.FloorNumber + 1);
        lastJumpFloor = -1;
        gameController.SetFloor(currentFloor, jumpToPosition.x);
        // When the climb stops, the ball keeps moving in the flight's sideways direction, drops as
        // FALLING, and the effects and camera are reset.
        if (speed.y <= 0)
        {
            float horizontalSpeed = powerupJumpLeftDirection ? -HorizontalSpeed : HorizontalSpeed;
            speed = new Vector3(horizontalSpeed, 0, 0);
            currentState = State.FALLING;
            currentSubState = SubState.GROWING;
            AudioManager.Instance.PlaySE(SE.se_game_boostend);
            CameraController.Instance.SetPowerupState(SubState.LANDED);
            ParticleSystemShrinking.SetActive(false);
            ParticleSystemObject.SetActive(false);
            CameraController.Instance.ResetCameraToDefault();
            FloorManager.Instance.FinishedPowerupJump();
        }
    }

    private void updatePowerupJumpLanded()
    {
    }

    /// <summary>
    /// Boost version of the powerup flight, with the same grow and shrink timing. It does not
    /// append floors or change the camera's powerup state.
    /// </summary>
    private void updateBoostStart()
    {
        switch (currentSubState)
        {
            case SubState.GROWING:
                updateBoostStartGrowing();
                break;
            case SubState.SHRINKING:
                updateBoostStartShrinking();
                break;
            case SubState.JUMPING:
                updateBoostStartJumping();
                break;
        }

        SpriteTransform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
    }

    private void updateBoostStartGrowing()
    {
        boostStartTimer += Time.deltaTime * 2;

        float scale = Mathf.Lerp(100, 300, boostStartTimer);
        ParticleSystemObject.transform.localScale = new Vector3(scale, 100, scale);

        float lightSize = Mathf.Lerp(250 * MyScreen.MULTIPLIER, 1800 * MyScreen.MULTIPLIER, boostStartTimer);
        SearchLightController.Instance.SetSize(lightSize);

        if (boostStartTimer > 1)
        {
            boostStartTimer = 0;
            currentSubState = SubState.SHRINKING;
        }
    }

    private void updateBoostStartShrinking()
    {
        boostStartTimer += Time.deltaTime * 2;
        float scale = Mathf.Lerp(300, 100, boostStartTimer);
        ParticleSystemObject.transform.localScale = new Vector3(scale, 100, scale);

        float lightSize = Mathf.Lerp(1800 * MyScreen.MULTIPLIER, 250 * MyScreen.MULTIPLIER, boostStartTimer);
        SearchLightController.Instance.SetSize(lightSize);

        if (boostStartTimer > 1)
        {
            boostStartTimer = 0;
            currentSubState = SubState.JUMPING;
            AudioManager.Instance.PlaySE(SE.se_game_boost);
            ParticleSystemObject.SetActive(false);
            ParticleSystemBoost.SetActive(true);
            float distance = (jumpToPosition.y - powerupJumpStartPosition.y) + MyScreen.ROW_HEIGHT;
            speed.y = Mathf.Sqrt(distance * 2.0f * -GRAVITY);
            // Stores the horizontal offset from the camera so that updateBoostStartJumping can
            // fade it to zero.
            boostStartHorizontalDifference = transform.position.x - CameraController.Instance.gameObject.transform
                .position.x;
        }
    }

    private void updateBoostStartJumping()
    {
        // The climb slows as in the powerup flight, with speed taken from the height left to
        // boostToPositionY.
        float yDif = boostToPositionY - transform.position.y;

        if (yDif <= 1)
        {
            speed.y = 0;
        }
        else
        {
            speed.y = Mathf.Sqrt(Mathf.Max(yDif * 2.0f * -GRAVITY, 0f));
        }

        // Over 3 s the offset fades, so x moves to the camera centre while the camera follows.
        boostStartTimer += Time.deltaTime / 3;
        float xDif = Mathf.Lerp(boostStartHorizontalDifference, 0, boostStartTimer);
        transform.position = new Vector3(
            CameraController.Instance.gameObject.transform.position.x + xDif, speed.y * Time.deltaTime + transform.position.y, 0);

        // The floor is clamped to boostToFloor, so the game and camera are never given a floor
        // above the target. The flight ends on reaching it or once upward speed is 0.
        int currentFloorNum = Mathf.Min(FloorManager.Instance.GetFloorNumberByPosition(transform.position.y), boostToFloor);
        if (currentFloorNum >= boostToFloor || speed.y == 0)
        {
            EndBoostStart();
        }
        else
        {
            FloorController floor = FloorManager.Instance.GetFloor(currentFloorNum);
            GameController.Instance.BoostStartSetFloor(floor);
            CameraController.Instance.UpdateBoostStart(floor);
        }
    }

    /// <summary>
    /// After a jump sets the counter to 0, the same step raises it to 1 and spawns an image; the
    /// next steps spawn at 2 and at 3, then it returns to -1. With the spawn in checkJumpQueue,
    /// that gives four images over three steps.
    /// </summary>
    private void updateShadowImageCounter()
    {
        if (shadowImageCounter >= 0 && ++shadowImageCounter == 3)
        {
            spawnShadowImage();
            shadowImageCounter = -1;
        }
        else if (shadowImageCounter == 1 || shadowImageCounter == 2)
        {
            spawnShadowImage();
        }
    }

    /// <summary>
    /// On a hit, the direction flips and the ball is moved back by 0.02 × HorizontalSpeed in the
    /// new direction.
    /// </summary>
    private void checkRightCollisions(Vector3 currentPos, FloorController floor)
    {
        if (floor.GetRightCollision(currentPos.x, CollisionCallback))
        {
            speed = new Vector2(-HorizontalSpeed, speed.y);
            transform.position -= new Vector3(HorizontalSpeed * 0.02f, 0);
        }
    }

    private void checkLeftCollisions(Vector3 currentPos, FloorController floor)
    {
        if (floor.GetLeftCollision(currentPos.x, CollisionCallback))
        {
            speed = new Vector2(HorizontalSpeed, speed.y);
            transform.position += new Vector3(HorizontalSpeed * 0.02f, 0);
        }
    }

    /// <summary>
    /// True when the ball is at or above the floor's bottom wall and the floor has a unit under its
    /// x.
    /// </summary>
    private bool checkIfPlatformBelowPlayer(FloorController floor)
    {
        return transform.position.y >= floor.GetBottomWallPos() && floor.IsUnitBelow(transform.position.x);
    }

    private void checkBottomCollisions()
    {
        Vector3 currentPos = transform.position;

        // During a jump, rising past the bottom wall of the targeted next floor ends the climb:
        // LANDING if a unit is under the ball, otherwise FALLING.
        if (currentState == State.JUMPING && currentPos.y > nextFloor.GetBottomWallPos() && speedJumpFloor == nextFloor)
        {
            if (nextFloor.IsUnitBelow(currentPos.x))
            {
                currentState = State.LANDING;
            }
            else
            {
                currentState = State.FALLING;
            }
        }
        
        // Reaching the next floor over a unit makes it current. At most one floor is promoted per
        // call.
        if (currentPos.y >= nextFloor.GetBottomWallPos() && nextFloor.IsUnitBelow(currentPos.x))
        {
            currentFloor = nextFloor;
            nextFloor = floorManager.GetFloor(currentFloor.FloorNumber + 1);
            maxFloor = currentFloor.FloorNumber;
            gameController.SetFloor(currentFloor, currentPos.x);
        }
        else if (currentFloor.IsUnitBelow(currentPos.x))
        {
            // The ball lands only while moving down and when the floor reports a hit from the top.
            // It then stops, ends the jump chain, and is snapped to the wall height at its x.
            if (speed.y < 0 && currentFloor.IsCollisionFromTop(currentPos, CollisionCallback))
            {
                speed = new Vector2(speed.x, 0);
                currentState = State.IDLE;
                consecutiveJumpCount = 0;
                ParticleSystemManager.Instance.InitParticleSystemCollisionAt(transform.position, Direction.BOTTOM);
                if (AchievementLastFloorArrival - currentFloor.FloorNumber > 1)
                {
                    UnlockManager.Instance.IncrementBigFallCount();
                }

                AchievementLastFloorArrival = currentFloor.FloorNumber;
                lastJumpFloor = -1;
                gameController.SetFloor(currentFloor, currentPos.x);
                transform.position = new Vector3(currentPos.x, currentFloor.GetBottomWallPos(currentPos.x), currentPos.z);
            }

            // While resting, the floor checks for contacts under the ball and reports them through
            // CollisionCallback.
            if (currentState == State.IDLE)
            {
                currentFloor.CollisionWithBottom(currentPos.x, CollisionCallback);
            }
        }
        else if (floorManager.GetPreviousFloor(currentFloor) != null && floorManager.GetPreviousFloor(currentFloor).IsCollisionFromTop(currentPos, CollisionCallback))
        {
            speed = new Vector2(speed.x, 0);
            currentState = State.IDLE;
            consecutiveJumpCount = 0;
            lastJumpFloor = -1;
            gameController.SetFloor(currentFloor, currentPos.x);
            transform.position = new Vector3(currentPos.x, currentFloor.GetBottomWallPos(currentPos.x), currentPos.z);
        }
        else if (currentState == State.IDLE)
        {
            speed.y = -JumpSpeed / 2;
            currentState = State.FREE_FALLING;
        }
    }

    private void checkJumpQueue()
    {
        // The flag is cleared and a shadow is spawned even when no jump results.
        if (jumpQueued)
        {
            spawnShadowImage();
            shadowImageCounter = 0;
            jumpQueued = false;
            if (currentState != State.JUMPING && currentState != State.FALLING && currentState != State.FREE_FALLING)
            {
                // A ground jump aims 50 units above the next floor's wall. With ROW_HEIGHT 200 and
                // the ball 10 above its own wall, distance is 200 + 50 - 10 = 240.
                if (checkIfPlatformBelowPlayer(currentFloor) && currentFloor.FloorNumber > lastJumpFloor)
                {
                    currentState = State.JUMPING;
                    float distance = MyScreen.ROW_HEIGHT + 50 - (transform.position.y - currentFloor.GetBottomWallPos());
                    speed.y = Mathf.Sqrt(distance * 2 * -GRAVITY);
                    nextFloor = floorManager.GetFloor(currentFloor.FloorNumber + 1);
                    lastJumpFloor = currentFloor.FloorNumber;
                    speedJumpFloor = nextFloor;
                    performJump(consecutiveJumpCount++);
                }

                // When the ball already stands at the next floor's level over a unit there, the
                // game is told about that floor.
                if (checkIfPlatformBelowPlayer(nextFloor))
                {
                    gameController.SetFloor(nextFloor, transform.position.x);
                }
            }
            else if (currentState == State.JUMPING)
            {
                Vector3 currentPos = transform.position;

                // A mid-air jump chains only when the aimed floor has a unit under the ball and is
                // above the last take-off. It then aims one floor higher, 50 units above that
                // floor's wall.
                if (speedJumpFloor.IsUnitBelow(currentPos.x) && speedJumpFloor.FloorNumber > lastJumpFloor)
                {
                    lastJumpFloor = speedJumpFloor.FloorNumber;
                    speedJumpFloor = floorManager.GetFloor(speedJumpFloor.FloorNumber + 1);
                    float distance = speedJumpFloor.GetBottomWallPos() + 50 - transform.position.y;
                    speed.y = Mathf.Sqrt(distance * 2 * -GRAVITY);
                    gameController.SetFloor(nextFloor, currentPos.x);
                    performJump(consecutiveJumpCount++);
                }
            }
        }
    }

    private void performJump(int jumpIndex)
    {
        AudioManager.Instance.PlaySE(consecutiveJumpSoundEffects[Mathf.Min(jumpIndex, consecutiveJumpSoundEffects.Length - 1)]);
    }
    
    
    /// <summary>
    /// Each call creates a new prefab instance, posed at the ball's current position and sprite
    /// rotation.
    /// </summary>
    private void spawnShadowImage()
    {
        GameObject shadowImage = Instantiate(ShadowImagePrefab);
        shadowImage.GetComponent<ShadowImageController>().Init(transform.position, SpriteTransform.rotation);
    }

    #region collision stuff

    /// <summary>
    /// Contact handler passed to floors and powerups. Contacts are ignored during both scripted
    /// flights.
    /// </summary>
    private void CollisionCallback(CollisionType type)
    {
        if (currentState == State.BOOST_START || currentState == State.POWERUP_JUMP)
        {
            return;
        }

        switch (type)
        {
            case CollisionType.LEFT_WALL:
            case CollisionType.RIGHT_WALL:
                // The light wall haptic plays only while the top screen is hidden.
                if (!GameController.Instance.TopScreenVisible())
                {
                    TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
                }

                if (!IsMovingRight())
                {
                    ParticleSystemManager.Instance.InitParticleSystemCollisionAt(transform.position, Direction.LEFT);
                    // Particles appear on every wall hit, but the sound is throttled to one per
                    // 0.2 s.
                    if (wallCollisionSoundTimer >= 0.2f)
                    {
                        wallCollisionSoundTimer = 0;
                        AudioManager.Instance.PlaySE(SE.se_game_wall);
                    }
                }
                else
                {
                    ParticleSystemManager.Instance.InitParticleSystemCollisionAt(transform.position, Direction.RIGHT);
                    if (wallCollisionSoundTimer >= 0.2f)
                    {
                        wallCollisionSoundTimer = 0;
                        AudioManager.Instance.PlaySE(SE.se_game_wall);
                    }
                }
                break;
            case CollisionType.GONDOLA:
                TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
                AudioManager.Instance.PlaySE(SE.se_game_godra);
                break;
            case CollisionType.SPIKES:

                break;
            case CollisionType.ENEMY:

                break;
            case CollisionType.POWERUP_JUMP:
                // Random.Range with whole numbers excludes the upper bound, so this is 40 or 50
                // floors. For example, a next safety floor of 20 gives a target of 60 or 70.
                int distance = UnityEngine.Random.Range(4, 6) * 10;
                powerupJumpToFloorNumber = Helper.GetNextSafetyFloorNumber(currentFloor.FloorNumber) + distance;
                powerupJumpTimer = 0;
                ParticleSystemObject.SetActive(true);
                currentState = State.POWERUP_JUMP;
                AudioManager.Instance.PlaySE(SE.se_game_boostget);
                currentSubState = SubState.GROWING;
                CameraController.Instance.SetPowerupState(SubState.GROWING);
                CameraController.Instance.SetCameraToPowerupFollow();
                UnlockManager.Instance.IncrementPowerupJumpCount();
                TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Heavy);
                break;
        }
    }

    /// <summary>
    /// The powerup tests the ball's position and, on contact, calls CollisionCallback with its own
    /// type.
    /// </summary>
    public void checkPowerupCollisions(PowerupInterface powerup)
    {
        powerup.IsCollision(transform.position, CollisionCallback);
    }

    #endregion

    /// <summary>
    /// Ignored during scripted flights. An accepted tap is counted even when the queued jump later
    /// does nothing.
    /// </summary>
    public void Jump()
    {
        if (currentState != State.POWERUP_JUMP && currentState != State.BOOST_START)
        {
            jumpQueued = true;
            UnlockManager.Instance.IncrementSmallJumpCount();
        }
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public bool IsMovingRight()
    {
        return speed.x > 0;
    }

    /// <summary>
    /// True for the whole POWERUP_JUMP state, in every phase.
    /// </summary>
    public bool PowerupJumpingSideways()
    {
        return currentState == State.POWERUP_JUMP;
    }

    public float PowerupJumpJumpingTime()
    {
        return powerupJumpJumpingTime;
    }

    public SubState GetPowerupJumpSubstate()
    {
        return currentSubState;
    }

    /// <summary>
    /// Starts a powerup flight straight in its flying phase, skipping grow and shrink. The target
    /// is 800 rows above the current height, at the centre of platform 0 of the base floor. The
    /// launch maths is the same as in updatePowerupJumpShrinking.
    /// </summary>
    public void SuperJump()
    {
        powerupJumpToFloorNumber = 800;
        powerupJumpTimer = 0;
        ParticleSystemObject.SetActive(true);
        currentState = State.POWERUP_JUMP;
        AudioManager.Instance.PlaySE(SE.se_game_boostget);
        currentSubState = SubState.JUMPING;
        CameraController.Instance.SetPowerupState(SubState.JUMPING);
        CameraController.Instance.SetCameraToPowerupFollow();
        UnlockManager.Instance.IncrementPowerupJumpCount();

        powerupJumpStartPosition = transform.position;
        jumpToPosition = powerupJumpStartPosition;
        jumpToPosition.y = powerupJumpToFloorNumber * MyScreen.ROW_HEIGHT + jumpToPosition.y;
        jumpToPosition.x = FloorManager.Instance.GetBaseFloor(currentFloor).GetCenterOfPlatform(0);
        Debug.Log("jumptoposition: " + jumpToPosition);
        powerupJumpTimer = 0;
        AudioManager.Instance.PlaySE(SE.se_game_boost);
        float distance = (jumpToPosition.y - transform.position.y) + MyScreen.ROW_HEIGHT;
        speed.y = Mathf.Sqrt(distance * 2.0f * -GRAVITY);
        powerupJumpJumpingTime = 2 * distance / speed.y;
        powerupJumpLeftDirection = jumpToPosition.x < powerupJumpStartPosition.x;
    }

    /// <summary>
    /// Starts the boost flight. The target height is y + (boostToFloor + 0.5) × ROW_HEIGHT, so with
    /// boostToFloor 10 and ROW_HEIGHT 200 it is y + 2100. The flight phase recomputes speed.y each
    /// step from the height left.
    /// </summary>
    public void InitBoostStart()
    {
        currentState = State.BOOST_START;
        SearchLightController.Instance.SetSize(250);
        SearchLightController.Instance.FollowTransform(transform);
        ParticleSystemObject.SetActive(true);
        currentSubState = SubState.GROWING;
        boostStartTimer = 0;
        boostToFloor = Helper.GetBoostStartFloorNumber(UnlockManager.Instance.gameData.HighScore);
        boostToPositionY = transform.position.y + boostToFloor * MyScreen.ROW_HEIGHT + MyScreen.ROW_HEIGHT * 0.5f;
        float distance = (boostToPositionY - transform.position.y);
        speed.y = Mathf.Sqrt(distance * 2.0f * -GRAVITY);
        powerupJumpJumpingTime = 2 * distance / speed.y;
    }

    /// <summary>
    /// Sends the ball toward the camera's centre horizontally, keeps its vertical speed, and hands
    /// control back as FALLING.
    /// </summary>
    public void EndBoostStart()
    {
        if (transform.position.x > CameraController.Instance.gameObject.transform.position.x)
        {
            speed = new Vector3(-HorizontalSpeed, speed.y);
        }
        else
        {
            speed = new Vector3(HorizontalSpeed, speed.y);
        }
        
        AudioManager.Instance.PlaySE(SE.se_game_boostend);
        currentState = State.FALLING;
        SearchLightController.Instance.ExpandThenDismiss();
        ParticleSystemBoost.SetActive(false);
        GameController.Instance.EndBoostStart();
    }
}
